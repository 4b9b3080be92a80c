/*
 * Runs a timed AR scene as a state machine driven by Invoke timers, coroutines and Update. Start
 * tweens the model in and schedules Question, which leads to StartRecord, a 60-second recording
 * phase that ends in EndRecord, either by its timer or early through Skill. Five seconds after
 * EndRecord, Update enables tapping, and a tap on juanjuanyang_01 in state 3 runs ShowAnimation1,
 * 2 and 3 in turn before EndGame sends ReGame to the UI. The UI is found by name and messaged at
 * each phase, and ResetAll cancels pending work and restores what Awake captured.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class ParkAR : ARLogicBase {
	public GameObject Click;

	/// <summary>
	/// Captured from FixdedPosition in Awake; EndRecord restores only the position, while ResetAll
	/// restores both position and rotation.
	/// </summary>
	private Vector3 CameraPos;
	private Quaternion CameraRot;
	/// <summary>
	/// Starting local position of tianxiaomiao, needed because ShowAnimation3 tweens its Z to 0 and
	/// ResetAll must put it back.
	/// </summary>
	private Vector3 FriendPos;
    public GameObject fangdajing;
    public GameObject Star;
    public GameObject chazi;
    public GameObject huabi;
    public GameObject HuaTong;
    public GameObject Panzi;
    public GameObject tianxiaomiao;
    public GameObject putao01;
    public GameObject putao02;
    public GameObject putao03;
    public GameObject putao04;
    public GameObject bihe;
    public GameObject EffectStar;
    public GameObject zhuozi;
    public GameObject yan;
    /// <summary>
    /// Indices up to 19 are read, so the array must keep at least 20 entries even if resized in the
    /// Inspector.
    /// </summary>
    public AudioClip[] playVoice = new AudioClip[20];
    public GameObject FixdedPosition;
    private bool canClick = false;
    /// <summary>
    /// Phase of the scene: 1 is the question, 2 is recording, 3 waits for the tap, 5 is
    /// tianxiaomiao walking in and 6 is after it arrives.
    /// </summary>
    private int state = 0;
    private bool IsRecive = false;
    private bool SpeakIsOver = false;
    /// <summary>
    /// Seconds counted since SpeakIsOver became true; at 5 the tap prompt appears.
    /// </summary>
    private float timer = 0;
    void Awake()
    {
        state = 0;
        // script is not declared here, so it comes from ARLogicBase; this lookup fails if no
        // object named ARVoice exists.
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(playVoice[19], 1, true);
        fangdajing.SetActive(true);
        tianxiaomiao.SetActive(false);
        // Read before any tween moves tianxiaomiao, so ResetAll can return it to this spot.
        FriendPos = tianxiaomiao.transform.localPosition;
        CameraPos = FixdedPosition.transform.localPosition;
        CameraRot = FixdedPosition.transform.localRotation;
        HuaTong.SetActive(false);
        chazi.SetActive(false);
        huabi.SetActive(false);
        bihe.SetActive(false);
        Star.SetActive(false);
        putao01.SetActive(false);
        putao02.SetActive(false);
        zhuozi.SetActive(true);
        putao03.SetActive(false);
        EffectStar.SetActive(false);
        yan.SetActive(false);
        putao04.SetActive(false);
        IsRecive = false;
        Panzi.SetActive(false);
        Click.SetActive(false);
    }
    void Start()
    {
        state = 0;
        canClick = false;
        Click.SetActive(false);
        // Starts the model 0.1 below its rest point and squashed to 0.1 height; both tweens reach
        // the rest pose in 1 second with an overshoot from OutBack.
        this.transform.localPosition = new Vector3(0, -0.1f, 0);
        this.transform.localScale = new Vector3(1, 0.1f, 1);
        this.transform.DOLocalMoveY(0, 1f).SetEase(Ease.OutBack);
        this.transform.DOScaleY(1, 1f).SetEase(Ease.OutBack);
        this.GetComponent<Animation>().Play("fk07_kaichang");
        this.Invoke("Question", 2f);
    }

    /// <summary>
    /// Passes the fix flag on to a MoveModelToCamera on the parent when one exists; with no parent
    /// this throws.
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera move = this.transform.parent.GetComponent<MoveModelToCamera>();
        if (move)
        {
            move.SetFix(fix);
        }
    }
    
    void Update()
    {
        // Delays the tap prompt: EndRecord sets SpeakIsOver, and about 5 seconds later Click shows
        // and taps are accepted.
        if (SpeakIsOver)
        {
            timer += Time.deltaTime;
            if (timer > 5)
            {
                Click.SetActive(true);
                timer = 0;
                SpeakIsOver = false;
                canClick = true;
            }
        }
        switch(state){
            case 1:
                // Keeps the opening clip looping for the whole question phase by restarting it,
                // posed at 1 second, once it stops.
                if (!this.GetComponent<Animation>().IsPlaying("fk07_kaichang"))
                {
                    AnimationReset("fk07_kaichang", 1f);
                    this.GetComponent<Animation>().Play("fk07_kaichang");
                }
                break;
            case 2:
                // Once the one-shot fk07_dihuatong ends, fk07_xunhuan is played again each time it
                // is not the clip running.
                if (!this.GetComponent<Animation>().IsPlaying("fk07_dihuatong"))
                {
                    this.GetComponent<Animation>().Play("fk07_xunhuan");
                }
                break;
            case 3:
                break;
            case 4:
                break;
            case 5:
                if (!tianxiaomiao.GetComponent<Animation>().IsPlaying("fk07_walk"))
                {
                    tianxiaomiao.GetComponent<Animation>().Play("fk07_walk");
                }
                break;
            case 6:
                break;
        }
        // Whatever the phase, tianxiaomiao falls back to fk07_idel when none of its clips is
        // playing.
        if (!tianxiaomiao.GetComponent<Animation>().isPlaying)
            tianxiaomiao.GetComponent<Animation>().Play("fk07_idel");
        if (canClick)
        {
            if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                // The ray is built from Input.mousePosition in both the mouse and the touch
                // branch.
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.transform.name == "juanjuanyang_01")
                    {
                        if (state == 3)
                        {
                            Click.SetActive(false);
                            canClick = false;
                            StartCoroutine("ShowAnimation1");
                        }
                    }
                    // Runs on any hit, whatever object was struck; NoVoice itself only acts during
                    // recording.
                    NoVoice();
                }
            }
        }
    }
    void NoVoice()
    {
        // Only during recording and before ReceiveVoice has run; it plays a prompt and asks the UI
        // to show Skill2.
        if (state == 2 && IsRecive==false)
        {
            script.PlayAudioClip(playVoice[1], 0, false);
            GameObject gui = GameObject.Find("UIScreen(Clone)");
            if (gui)
            {
                gui.SendMessage("Skill2",true);
            }
        }
    }
    void ReceiveVoice()
    {
        // IsRecive is set to true only here, and EndRecord calls this only when it is already
        // true.
        IsRecive = true;
        script.PlayAudioClip(playVoice[2], 0, false);
        this.GetComponent<Animation>().Play("fk07_kaichang");
    }
    public override void OnGameShow()
    {
    }
    /// <summary>
    /// Reached by the 60-second timer or early by Skill; it closes the recording UI, puts the
    /// camera point back and arms the 5-second tap delay through SpeakIsOver.
    /// </summary>
    void EndRecord()
    {
        state = 3;
        GameObject gui = GameObject.Find("UIScreen(Clone)");
        if (gui)
        {
            gui.SendMessage("Skill2", false);
            gui.SendMessage("ProgressBar", false);
        }
        FixdedPosition.transform.localPosition = CameraPos;
        if(IsRecive){
            ReceiveVoice();
        }
        PlayParticle(Star);
        HuaTong.SetActive(false);
        this.GetComponent<Animation>().Play("fk07_kaichang");
        script.PlayAudioClip(playVoice[3], 0, false);
        SpeakIsOver = true;
        canClick = false;
    }
    /// <summary>
    /// A hidden effect is just activated; an active one is stopped and played so each call restarts
    /// it from the beginning.
    /// </summary>
    void PlayParticle(GameObject se)
    {
        if (se.activeSelf == false)
        {
            se.SetActive(true);
        }
        else
        {
            se.GetComponent<ParticleSystem>().Stop();
            se.GetComponent<ParticleSystem>().Play();
        }
    }
    void Question()
    {
        // Clears pending invokes so a Question scheduled by both Start and ResetAll cannot start
        // two recording timelines.
        this.CancelInvoke();
        state = 1;
        this.GetComponent<Animation>().Play("fk07_kaichang");
        script.PlayAudioClip(playVoice[0], 0, false);
        Invoke("StartRecord", 12f);
    }
    void StartRecord()
    {
        state = 2;
        // Moves the camera point while recording; EndRecord moves it back to CameraPos.
        FixdedPosition.transform.localPosition = new Vector3(0, 0.7f, -1f);
        canClick = true;
        fangdajing.SetActive(false);
        PlayParticle(Star);
        HuaTong.SetActive(true);
        this.GetComponent<Animation>().Play("fk07_dihuatong");
        GameObject gui = GameObject.Find("UIScreen(Clone)");
        if (gui)
        {
            gui.SendMessage("ProgressBar", true);
        }
        // Timeline from now: NoVoice at 30 s, the warning clip in TimeDown at 54 s, so 6 s before
        // EndRecord ends it at 60 s.
        Invoke("NoVoice", 30f);
        Invoke("EndRecord", 60f);
        Invoke("TimeDown", 54f);
    }
    void TimeDown()
    {
        script.PlayAudioClip(playVoice[15], 0, false);
    }
    /// <summary>
    /// About 12 seconds in all (1 + 3 + 3 + 5), then hands off to ShowAnimation2.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        Click.SetActive(false);
        yield return new WaitForSeconds(1f);
        yan.SetActive(true);
        zhuozi.SetActive(false);
        script.PlayAudioClip(playVoice[5], 0, false);
        AnimationReset("fk07_kaichang", 1f);
        this.GetComponent<Animation>().Play("fk07_kaichang");
        FixdedPosition.transform.localPosition = new Vector3(0, 0.7f, -1.2f);
        yield return new WaitForSeconds(3f);
        PlayParticle(Star);
        Panzi.SetActive(true);
        putao01.SetActive(true);
        putao02.SetActive(true);
        putao03.SetActive(true);
        putao04.SetActive(true);
        chazi.SetActive(true);
        // The plate, putao and chazi are shown for the 3-second eating clip and then hidden again.
        this.GetComponent<Animation>().Play("fk07_eat");
        script.PlayAudioClip(playVoice[16], 0, false);
        yield return new WaitForSeconds(3f);
        AnimationReset("fk07_kaichang", 1f);
        EffectStar.SetActive(true);
        this.GetComponent<Animation>().Play("fk07_kaichang");
        script.PlayAudioClip(playVoice[12], 0, false);
        putao01.SetActive(false);
        putao02.SetActive(false);
        putao03.SetActive(false);
        putao04.SetActive(false);
        Panzi.SetActive(false);
        PlayParticle(Star);
        yield return new WaitForSeconds(5f);
        PlayParticle(Star);
        EffectStar.SetActive(false);
        chazi.SetActive(false);
        StartCoroutine("ShowAnimation2");
    }
    /// <summary>
    /// Same 12-second rhythm as ShowAnimation1, showing bihe and huabi, then starts ShowAnimation3.
    /// </summary>
    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(1f);
        PlayParticle(Star);
        bihe.SetActive(true);
        AnimationReset("fk07_kaichang", 1f);
        this.GetComponent<Animation>().Play("fk07_kaichang");
        script.PlayAudioClip(playVoice[6], 0, false);
        yield return new WaitForSeconds(3f);
        this.GetComponent<Animation>().Play("fk07_nahuabi");
        huabi.SetActive(true);
        yield return new WaitForSeconds(3f);
        AnimationReset("fk07_kaichang", 1f);
        this.GetComponent<Animation>().Play("fk07_kaichang");
        script.PlayAudioClip(playVoice[13], 0, false);
        yield return new WaitForSeconds(5f);
        PlayParticle(Star);
        huabi.SetActive(false);
        bihe.SetActive(false);
        StartCoroutine("ShowAnimation3");
    }
    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1f);
        FixdedPosition.transform.localPosition = new Vector3(0.3f, 0.82f, -1.58f);
        script.PlayAudioClip(playVoice[7], 0, false);
        AnimationReset("fk07_kaichang", 1f);
        this.GetComponent<Animation>().Play("fk07_kaichang");
        yield return new WaitForSeconds(3f);
        // State 5 makes Update loop the walk clip while the tweens below bring tianxiaomiao in.
        state = 5;
        tianxiaomiao.SetActive(true);
        tianxiaomiao.transform.localScale = new Vector3(1, 0.1f, 1);
        // Chained tweens: 1 s to grow to full height, then 3 s to slide to Z = 0, after which
        // state becomes 6 and Update stops forcing the walk.
        tianxiaomiao.transform.DOScaleY(1, 1f).SetEase(Ease.OutBack).OnComplete(()=>{
        tianxiaomiao.transform.DOLocalMoveZ(0, 3f).OnComplete(()=>{
            script.PlayAudioClip(playVoice[14], 0, false);
            AnimationReset("fk07_kaichang", 1f);
            this.GetComponent<Animation>().Play("fk07_kaichang");
            state = 6;
        });
        });
        // EndGame fires 6 + 5 = 11 s after the tweens start, about 7 s after they finish.
        yield return new WaitForSeconds(6f);
        Invoke("EndGame", 5f);
    }
    /// <summary>
    /// Poses the model at the given time in the clip by sampling once with the state enabled, then
    /// disables the state; for example time 1 shows the frame 1 second into fk07_kaichang.
    /// </summary>
    void AnimationReset(string name, float time)
    {
        this.GetComponent<Animation>()[name].time = time;
        this.GetComponent<Animation>()[name].enabled = true;
        this.GetComponent<Animation>().Sample();
        this.GetComponent<Animation>()[name].enabled = false;
    }

    void EndGame()
    {
        // Stops any timers and coroutines still pending so nothing plays after the end voice.
        this.CancelInvoke();
        this.StopAllCoroutines();
        script.PlayAudioClip(playVoice[9], 0, false);
        GameObject gui = GameObject.Find("UIScreen(Clone)");
        if (gui)
        {
            gui.SendMessage("ReGame", true);
        }
    }
    public override void Skill()
    {
        // Ends recording at once; cancelling after EndRecord drops the pending NoVoice, TimeDown
        // and EndRecord calls set by StartRecord.
        EndRecord();
        this.CancelInvoke();
    }
    public override void ResetAll()
    {
        this.CancelInvoke();
        this.StopAllCoroutines();
        GameObject gui = GameObject.Find("UIScreen(Clone)");
        if (gui)
        {
            gui.SendMessage("ReGame", false);
        }
        fangdajing.SetActive(true);
        tianxiaomiao.SetActive(false);
        // Rewinds the tweens on tianxiaomiao before its position is set, so a tween left
        // unfinished does not move it again.
        tianxiaomiao.transform.DORewind();
        tianxiaomiao.transform.localPosition = FriendPos;
        FixdedPosition.transform.localPosition = CameraPos;
        FixdedPosition.transform.localRotation = CameraRot;
        HuaTong.SetActive(false);
        chazi.SetActive(false);
        huabi.SetActive(false);
        bihe.SetActive(false);
        Star.SetActive(false);
        putao01.SetActive(false);
        putao02.SetActive(false);
        zhuozi.SetActive(true);
        putao03.SetActive(false);
        yan.SetActive(false);
        putao04.SetActive(false);
        Panzi.SetActive(false);
        EffectStar.SetActive(false);
        Click.SetActive(false);
        SpeakIsOver = false;
        timer = 0;
        state = 0;
        this.GetComponent<Animation>().Play("fk07_kaichang");
        // Restarts the scene as Start does, minus the intro tweens: the question follows 2 seconds
        // later.
        this.Invoke("Question", 2f);
        IsRecive = false;
    }
}
