/*
 * Runs a timed AR scene: the model grows in, a prompt plays, a recording window opens, and a click
 * on Box001 then plays three chained reveal steps before the game ends. Start and ResetAll both
 * queue Question. Question queues StartRecord. StartRecord queues NoVoice, TimeDown and EndRecord,
 * and the Skill override can reach EndRecord early. EndRecord sets isSpeaking, and once channel 0
 * falls silent Update sets index to 2 and enables clicks. From there ShowAnimation1, 2 and 3 run
 * in turn and finish in EndGame. The fields canClick, isSpeaking and index are how Update and the
 * timed callbacks hand control to each other.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class AR02_16MysteryWater : ARLogicBase
{
    public GameObject Ring;
    public AudioClip[] clips;
    public GameObject huaTong;
    public Material[] mat;

    private Animator MaiKeHou;
    private GameObject huaBi;
    private GameObject cloud;
    private GameObject huaban;
    private Renderer huaZhi;

    private GameObject fish;
    private GameObject konglong;
    private GameObject tree;
    private ParticleSystem particle;

    private bool canClick = false;
    private bool isSpeaking = false;

    private int index = 0;
    private Transform FixedPostion;
    private Vector3 PreFixedPos;
    /// <summary>
    /// Child lookups use fixed paths; if a path is missing, Find returns null and the chained
    /// GetComponent or gameObject call throws. The looping clip uses channel 1, while every other
    /// clip and the IsPlaying check in Update use channel 0.
    /// </summary>
    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(clips[8], 1, true);

        MaiKeHou = transform.Find("fk02_08_maikehou").GetComponent<Animator>();
        huaBi = MaiKeHou.transform.Find("huabi_01").gameObject;
        cloud = MaiKeHou.transform.Find("clound_02").gameObject;

        huaban = transform.Find("fk02_16").gameObject;
        huaZhi = huaban.transform.Find("fk02_16_zhi").GetComponent<Renderer>();

        fish = transform.Find("fk02_16_fish").gameObject;
        konglong = transform.Find("fk02_16_konglong").gameObject;
        tree = transform.Find("fk02_16_tree").gameObject;

        particle = transform.Find("BulkGrey").GetComponent<ParticleSystem>();

        // The starting local position of FixedPostion is saved so that ResetAll can put it back.
        FixedPostion = this.transform.parent.parent.Find("FixdedPosition");
        PreFixedPos = FixedPostion.localPosition;
    }

    void Start()
    {
        huaTong.SetActive(false);
        canClick = false;
        Ring.SetActive(false);
        huaban.SetActive(false);
        fish.SetActive(false);
        konglong.SetActive(false);
        tree.SetActive(false);

        // The model starts at a tenth of its height and 0.1 below its rest point, then tweens to
        // full size over 1 s. OutBack makes it overshoot slightly before settling.
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);

        transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1).SetEase(Ease.OutBack);

        MaiKeHou.SetBool("toPlay", true);

        // Question runs 3 s after the intro animation starts; ResetAll uses 3.33 s for the same
        // step.
        Invoke("Question", 3f);
    }

    void Question()
    {
        MaiKeHou.SetBool("toPlay", false);
        cloud.SetActive(false);
        huaBi.SetActive(false);
        script.PlayAudioClip(clips[0], 0, false);
        // The recording window opens 18 s after the prompt clip starts.
        Invoke("StartRecord", 18f);
    }

    void Update()
    {
        // EndRecord sets isSpeaking. Once the reply on channel 0 stops, this block runs a single
        // time: it shows Ring and sets index to 2, so the next Box001 click starts the reveal.
        if (isSpeaking)
        {
            if (!script.IsPlaying(0))
            {
                Ring.SetActive(true);
            
                isSpeaking = false;
                canClick = true;
                index=2;
            }
        }

        // A click is either a mouse press or the first touch ending. Either way the ray is cast
        // from Input.mousePosition.
        if (Input.GetMouseButtonDown(0) || (Input.touchCount>0&& Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);

            RaycastHit hit;
            if (Physics.Raycast(r, out hit))
            {
                // Only a hit on an object named Box001 counts, and only while canClick is true.
                if (hit.transform.name == "Box001"&&canClick)
                {
                    // Setting index to 3 makes later clicks do nothing, because neither branch
                    // tests for 3.
                    if (index == 2)
                    {
                        Ring.SetActive(false);
                        StartCoroutine("ShowAnimation1");
                        index = 3;
                    }
                    // While recording with index 0, the first click sends Skill2 true to the UI
                    // and moves index to 1, so that message goes out only once.
                    if (index == 0)
                    {
                        GameObject uiscreen = GameObject.Find("UIScreen(Clone)");
                        if (uiscreen)
                        {
                            uiscreen.SendMessage("Skill2", true);
                        }
                        index = 1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// This runs 30 s into the recording window unless EndRecord has already cancelled it.
    /// </summary>
    void NoVoice()
    {
        script.PlayAudioClip(clips[9], 0, false);

        GameObject uiscreen = GameObject.Find("UIScreen(Clone)");
        if (uiscreen)
        {
            uiscreen.SendMessage("Skill2", true);
        }
    }

    /// <summary>
    /// CancelInvoke removes the pending NoVoice, TimeDown and EndRecord calls, so ending early
    /// through Skill stops the remaining timers.
    /// </summary>
    void EndRecord()
    {
        GameObject uiscreen = GameObject.Find("UIScreen(Clone)");
        if (uiscreen)
        {
            uiscreen.SendMessage("Skill2", false);
            uiscreen.SendMessage("ProgressBar", false);
        }
        MaiKeHou.SetBool("toTalk", true);
        MaiKeHou.SetBool("toGive", false);
        huaTong.SetActive(false);
        canClick = false;
        isSpeaking = true;
        script.PlayAudioClip(clips[1], 0, false);
        CancelInvoke();
    }

    /// <summary>
    /// All three delays count from here: NoVoice at 30 s, TimeDown at 54 s (6 s before the end) and
    /// EndRecord at 60 s.
    /// </summary>
    void StartRecord()
    {
        huaTong.SetActive(true);
        canClick = true;
        MaiKeHou.SetBool("toTalk", false);
        MaiKeHou.SetBool("toGive", true);

        GameObject uiscreen = GameObject.Find("UIScreen(Clone)");
        if (uiscreen)
        {
            uiscreen.SendMessage("ProgressBar", true);
        }
        Invoke("NoVoice", 30f);
        Invoke("EndRecord", 60f);
        Invoke("TimeDown", 54f);
    }
    void TimeDown()
    {
        script.PlayAudioClip(clips[7], 0, false);
    }

    /// <summary>
    /// Each reveal step shows huaban with a new material on huaZhi for 2 s, then plays the particle
    /// burst and shows a model. From the click to EndGame the timings are 6 s + 8 s + 3 s + 2 s,
    /// about 19 s in total.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        yield return new WaitForSeconds(1f);
        script.PlayAudioClip(clips[3], 0, false);
        yield return new WaitForSeconds(3f);
        MaiKeHou.gameObject.SetActive(false);
        huaban.SetActive(true);
        huaZhi.material = mat[0];
        yield return new WaitForSeconds(2f);
        huaban.SetActive(false);
        particle.Play();
        konglong.SetActive(true);
        StartCoroutine("ShowAnimation2");
    }
    /// <summary>
    /// This step swaps konglong out for fish, using mat[1].
    /// </summary>
    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(3f);
        script.PlayAudioClip(clips[4], 0, false);
        konglong.SetActive(false);
        huaban.SetActive(true);
        huaZhi.material = mat[1];
        yield return new WaitForSeconds(2f);
        huaban.SetActive(false);
        particle.Play();
        fish.SetActive(true);
        yield return new WaitForSeconds(3f);
        StartCoroutine("ShowAnimation3");
    }
    /// <summary>
    /// This step swaps fish out for tree, using mat[2], and then schedules EndGame.
    /// </summary>
    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1f);
        script.PlayAudioClip(clips[5], 0, false);
        fish.SetActive(false);
        huaban.SetActive(true);
        huaZhi.material = mat[2];
        yield return new WaitForSeconds(2f);
        huaban.SetActive(false);
        particle.Play();
        tree.SetActive(true);
        Invoke("EndGame",2f);
    }
    /// <summary>
    /// Stopping all invokes and coroutines first means no reveal step or timer can fire after the
    /// closing clip.
    /// </summary>
    void EndGame()
    {
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(clips[6], 0, false);
        GameObject uiscreen = GameObject.Find("UIScreen(Clone)");
        if (uiscreen)
        {
            uiscreen.SendMessage("ReGame",true);
        }
    }

    /// <summary>
    /// Ends recording at once instead of waiting for the 60 s timer.
    /// </summary>
    public override void Skill()
    {
        EndRecord();
    }

    /// <summary>
    /// Puts back what Question and the reveal changed, returns index to 0 and FixedPostion to its
    /// saved spot, then replays the intro and queues Question again.
    /// </summary>
    public override void ResetAll()
    {
        GameObject uiscreen = GameObject.Find("UIScreen(Clone)");
        if (uiscreen)
        {
            uiscreen.SendMessage("ReGame",false);
        }
        tree.SetActive(false);
        cloud.SetActive(true);
        huaBi.SetActive(true);
        Ring.SetActive(false);
        canClick = false;
        index = 0;
        FixedPostion.localPosition = PreFixedPos;
        MaiKeHou.gameObject.SetActive(true);
        MaiKeHou.SetBool("toPlay", true);
        Invoke("Question",3.33f);
    }
    /// <summary>
    /// Passes the fix flag on to MoveModelToCamera on the parent, if one is there.
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera moveModelToCamera = transform.parent.GetComponent<MoveModelToCamera>();
        if(moveModelToCamera)
            moveModelToCamera.SetFix(fix);
    }
}
