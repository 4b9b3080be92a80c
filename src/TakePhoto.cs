/*
 * Runs a photo lesson. The player taps a character, which talks and swings the model to a preset
 * spot and back, and then taps a camera, which shows a photo with a brief flash. An optional intro
 * movie on a sibling "Plane" comes first. Until it finishes, index stays 0 and taps are ignored.
 * Update drives the steps from taps, one-frame flags and whether the VoiceManager's slot 0 is
 * still playing.
 */
using UnityEngine;
using DG.Tweening;
public class TakePhoto : ARLogicBase {

    public AudioClip[] clips;
    public GameObject[] rings;
    public Animator[] anims;
    public GameObject photo;

    private GetMovieData MovieData = new GetMovieData();

    private Light photoLight;
    /// <summary>
    /// 0 while the intro movie plays, 1 for the character tap, 2 for the camera tap, 3 while the
    /// photo clip plays and 4 when done.
    /// </summary>
    private int index = 0;
    /// <summary>
    /// One-frame flag set by the camera tap. Update turns it into a single delayed TakePhotos call.
    /// </summary>
    private bool appear = false;
    private PlayMovie plane;
    private GameObject screen;
    /// <summary>
    /// One-frame flag set by the character tap. The move it triggers is started in Update.
    /// </summary>
    private bool ChangeModel;
    private Vector3 TransformPos;
    private Transform PlanePosition;

    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        photoLight = photo.GetComponentInChildren<Light>();
        screen = GameObject.Find("UIScreen(Clone)");
        PlanePosition = transform.parent.Find("PlanePosition");
    }
    // Use this for initialization
    void Start () {
        photo.SetActive(false);
        // Stored before any tween so the delayed return tween has the resting position to go back
        // to.
        TransformPos = transform.localPosition;
        foreach (GameObject ring in rings)
        {
            ring.SetActive(false);
        }
        rings[0].SetActive(true);

        // 插视频，开始
        if (transform.parent.FindChild("Plane"))
        {
            hasMovie = true;
            plane = transform.parent.Find("Plane").GetComponent<PlayMovie>();
            MovieData.GetData(GetMovieData.Jsoncontent, "BS0216MK2017FGHJ.mp4", "zhuxiaopang",
                out moviePosition, out duration);
            plane.position = moviePosition;
            plane.duration = duration;
            plane.StartPlay();
        }
        else
        {
            script.PlayAudioClip(clips[4], 1, true);
            foreach (Animator anim in anims)
            {
                anim.Play("laugh");
            }
            // With no movie, step 1 is open from the first frame.
            index = 1;
        }
    }

	void Update () {
        //插视频，开始
        if (hasMovie && !isLose)
        {
            plane.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            plane.transform.localPosition = new Vector3(0.1f, 0.1f, 0f);
        }
        if (hasMovie && isLose)
        {
            plane.transform.rotation = PlanePosition.rotation;
            plane.transform.localPosition = PlanePosition.localPosition;
        }
        // When the movie ends, the background loop and laugh animations start and the character
        // tap is enabled.
        if (hasMovie && plane.isFinish)
        {
            plane.isFinish = false;
            script.PlayAudioClip(clips[4], 1, true);
            foreach (Animator anim in anims)
            {
                anim.Play("laugh");
            }
            index = 1;
        }

        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray,out hit))
            {
                if (hit.collider.name == "tumeimei_01" && index == 1)
                {
                    ChangeModel = true;
                    rings[0].SetActive(false);
                    anims[0].Play("talk");
                    script.PlayAudioClip(clips[0],0,false);
                    // The return tween waits 6 s and then runs 2 s. Meanwhile the ChangeModel move
                    // started this same frame reaches the preset spot in 2 s, so the model rests
                    // there until 6 s and is back by 8 s, when Rings[1] appears.
                    transform.DOLocalMove(TransformPos, 2f).SetDelay(6f).OnComplete(delegate(){
                        rings[1].SetActive(true);
                    });
                    index = 2;
                }
                if (hit.collider.name == "ar16_zhaoxiangji" && index == 2)
                {
                    rings[1].SetActive(false);
                    photo.SetActive(true); appear = true;
                    // Slot 0 is stopped first so the photo clip is not mixed with the talk clip.
                    script.Stop(0);
                    script.PlayAudioClip(clips[1],0,false);
                    index = 3;
                }
            }
        }
        if (appear)
        {
            // Delays the flash by 0.8 s after the photo appears.
            Invoke("TakePhotos",0.8f);
            appear = false;
        }
        if (ChangeModel)
        {
            transform.DOLocalMove(new Vector3(-0.0258f, 0.39f, -0.736f), 2f);
            ChangeModel = false;
        }
        if (index == 3 && !script.IsPlaying(0))
        {
            if (screen) { screen.SendMessage("ReGame", true); };
            script.PlayAudioClip(clips[3], 0, false);
            script.Stop(1);
            index = 4;
        }
        // At steps 1 and 2, whenever slot 0 falls silent, clip 2 is started with loop set. This
        // also happens after the talk clip ends.
        if ((index == 1 || index == 2) && !script.IsPlaying(0))
        {
            script.PlayAudioClip(clips[2], 0, true);
        }
	}
    /// <summary>
    /// Sets the flash once from the frame time. For example, at deltaTime 0.02 the factor is 0.6,
    /// and Lerp from 1.5 toward -1 gives 0. Any factor above 0.2, meaning deltaTime above about
    /// 0.0067 s, lands below 1 and is forced to 0.
    /// </summary>
    public void TakePhotos()
    {
        photoLight.intensity = Mathf.Lerp(1.5f, -1f, Time.deltaTime * 30f);
        if (photoLight.intensity < 1f) { photoLight.intensity = 0f; }
    }
    // 玩家失败要执行的恢复默认值的操作
    public override void ResetAll()
    {
        if (screen) { screen.SendMessage("ReGame", false); };

        if (hasMovie)
        {
            // In movie mode the step goes back to 0 so taps wait for the restarted movie to
            // finish.
            index = 0;
            script.Stop(0);
            plane.gameObject.SetActive(true);
            plane.SetAllLayer(transform.parent.GetChild(0), "Hide");
            plane.StartPlay();
        }
        else
        {
            script.PlayAudioClip(clips[4], 1, true);
            foreach (Animator anim in anims)
            {
                anim.Play("laugh");
            }
            index = 1;
        }

        foreach (GameObject ring in rings)
        {
            ring.SetActive(false);
        }
        rings[0].SetActive(true);
        photo.SetActive(false);
        // Restores the flash light's intensity to 2 for the next photo.
        photoLight.intensity = 2f;
    }

    // 当成功或常识时，暂停播放视频
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera follow = transform.parent.GetComponent<MoveModelToCamera>();
        if (follow) { follow.SetFix(fix); }
    }

    // 游戏结束时，关闭音乐
    public void OnDestroy()
    {
        script.StopAll();
        print("**************音乐暂停");
    }
}
