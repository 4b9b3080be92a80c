/*
 * Runs an AR scene as a timed script. After a pop-in tween, tumeimei asks a question. A recording
 * phase with huatong follows, and a tap on tumeimei then plays the baoxiang sequence for three
 * characters. The int state chooses the per-frame work in Update, while Invoke timers and
 * coroutines chain the steps: Start, Question, StartRecord, EndRecord, tap, ShowAnimation1 to 3,
 * EndGame. UI changes go by SendMessage to an object named "UIScreen(Clone)", and Skill or
 * ResetAll cut the chain short.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;


public class CupAR : ARLogicBase
{
    /// <summary>
    /// Clips are picked by fixed index (19, 0, 1, 2, 3, 5, 6, 7, 9 and 15), so the inspector array
    /// must hold at least 20 entries.
    /// </summary>
    public AudioClip[] playVoice = new AudioClip[20];

    public GameObject Click;

    /// <summary>
    /// Gates tap handling in Update; StartRecord and the 5-second wait after EndRecord set it, and
    /// an accepted tap, EndRecord and ResetAll clear it.
    /// </summary>
    bool canClick = false;

    /// <summary>
    /// Stage read by Update, the tap check and NoVoice: 1 while the question plays, 2 while
    /// recording, 3 after recording, 0 before Question runs.
    /// </summary>
    int state = 0;

    /// <summary>
    /// Home local position of FixdedPosition, captured in Awake and restored by EndRecord and
    /// ResetAll after the stages move it.
    /// </summary>
    Vector3 CameraPos;

    bool IsRecive = false;

    /// <summary>
    /// Set by EndRecord; while true, Update adds frame time to timer and, once it passes 5 seconds,
    /// shows Click, allows taps and clears both.
    /// </summary>
    bool SpeakIsOver = false;

    float timer = 0;

    public GameObject huatong;
    public GameObject juanjuanyang;
    public GameObject tianxiaomao;
    public GameObject tumeimei;

    public GameObject Star;

    public GameObject[] baoxiang;
    public GameObject zuqiu;
    public GameObject FixdedPosition;

    // Use this for initialization

    void Awake()
    {
        state = 0;
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(playVoice[19], 1, true);
        IsRecive = false;
        Star.SetActive(false);
        huatong.SetActive(false);
        zuqiu.SetActive(true);
        CameraPos = FixdedPosition.transform.localPosition;
        Click.SetActive(false);
        foreach (GameObject se in baoxiang)
        {
            se.SetActive(false);
        }
        // Start runs after Awake and sets state back to 0, so this value does not reach the first
        // frame.
        state = 3;



    }
    void Start()
    {
        state = 0;
        canClick = false;
        Click.SetActive(false);
        this.transform.localPosition = new Vector3(0, -0.1f, 0);
        this.transform.localScale = new Vector3(1, 0.1f, 1);
        // From scale y 0.1 and position y -0.1, both one-second OutBack tweens overshoot slightly
        // before settling at full size.
        this.transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        this.transform.DOScaleY(1, 1).SetEase(Ease.OutBack);
        tianxiaomao.GetComponent<Animation>()["fk13_kaibaoxiang"].speed = 1;
        juanjuanyang.GetComponent<Animation>()["fk13_juanjuanyang_kaibaoxiang"].speed = 1;
        tumeimei.GetComponent<Animation>()["fk13_tumeimei_chuchang"].speed = 1;
        tumeimei.GetComponent<Animation>().Play("fk13_tumeimei_chuchang");

        // Question begins the timed chain 2.1 s after the pop-in starts.
        Invoke("Question", 2.1f);
    }

    // Update is called once per frame
    void Update()
    {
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
        switch (state)
        {
            case 1:
                // In state 1, each time the intro clip stops, tumeimei is posed at 2.5 s into it
                // and the clip is played again, keeping it moving during the question.
                if (!tumeimei.GetComponent<Animation>().IsPlaying("fk13_tumeimei_chuchang"))
                {
                    AnimationReset("fk13_tumeimei_chuchang", 2.5f);
                    tumeimei.GetComponent<Animation>().Play("fk13_tumeimei_chuchang");
                }
                break;
            case 2:
                // In state 2, once dihuatong01 has finished, dihuatong02 is restarted whenever it
                // stops, looping it for the rest of recording.
                if (!tumeimei.GetComponent<Animation>().IsPlaying("fk13_tumeimei_dihuatong01") && !tumeimei.GetComponent<Animation>().IsPlaying("fk13_tumeimei_dihuatong02"))
                {
                    tumeimei.GetComponent<Animation>().Play("fk13_tumeimei_dihuatong02");

                }
                break;
            case 3:

                break;

            case 4:

                break;
            case 5:

                break;
            case 6:

                break;
            case 7:

                break;
        }
        if (canClick)
            if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                // The ray is built from Input.mousePosition for both mouse and touch input.
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    // Only a hit on tumeimei_01 in state 3 starts the sequence; clearing canClick
                    // and Click first keeps later taps from starting it twice.
                    if (hit.transform.name.Equals("tumeimei_01"))
                    {
                        if (state == 3)
                        {
                            Click.SetActive(false);
                            canClick = false;
                            StartCoroutine("ShowAnimation1");
                        }
                    }
                    // Runs on any hit, whatever was struck; NoVoice acts only in state 2.
                    NoVoice();
                }


            }

    }


    void NoVoice()
    {
        // Called both by a tap and by the 30-second timer from StartRecord, and acts only while
        // recording with IsRecive still false.
        if (state == 2 && !IsRecive)
        {
            script.PlayAudioClip(playVoice[1], 0, false);
            GameObject se = GameObject.Find("UIScreen(Clone)");
            if (se)
                se.SendMessage("Skill2", true);
        }

    }
    void ReceiveVoice()
    {
        IsRecive = true;
        script.PlayAudioClip(playVoice[2], 0, false);
       
        GetComponent<Animation>().Play("fk09_sit01");


    }

    public override void OnGameShow()
    {

    }


    void EndRecord()
    {
        // State 3 ends the state-2 loop; the UI bar and Skill2 are switched off, the scene and
        // anchor return to their pre-recording layout, and SpeakIsOver starts the 5-second wait
        // before taps count.
        state = 3;
        GameObject se = GameObject.Find("UIScreen(Clone)");
        if (se)
        {
            se.SendMessage("Skill2", false);
            se.SendMessage("ProgressBar", false);
        }
        if (IsRecive)
            ReceiveVoice();

        huatong.SetActive(false);
        PlayParticle(Star);
        zuqiu.SetActive(true);
        FixdedPosition.transform.localPosition = CameraPos;
        AnimationReset("fk13_tumeimei_chuchang", 2.5f);
        tumeimei.GetComponent<Animation>().Play("fk13_tumeimei_chuchang");
        script.PlayAudioClip(playVoice[3], 0, false);

        SpeakIsOver = true;
        canClick = false;
    }
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // Passes the fix flag to a MoveModelToCamera on the parent when one is present.
        MoveModelToCamera se = transform.parent.GetComponent<MoveModelToCamera>();
        if (se)
        {
            se.SetFix(fix);
        }
    }

    void Question()
    {

        // Clearing pending invokes first keeps a leftover timer from firing into the new run;
        // StartRecord follows 10 s later.
        CancelInvoke();
        state = 1;
        script.PlayAudioClip(playVoice[0], 0, false);
        Invoke("StartRecord", 10f);
    }
    void PlayParticle(GameObject se)
    {
        // An inactive particle object is only activated; an active one is stopped and played again
        // to restart it.
        if (!se.activeSelf)
        {
            se.SetActive(true);
            return;
        }
        se.GetComponent<ParticleSystem>().Stop();
        se.GetComponent<ParticleSystem>().Play();
    }


    void StartRecord()
    {
        state = 2;
        canClick = true;
        zuqiu.SetActive(false);
        huatong.SetActive(true);
        PlayParticle(Star);
        // Moves the FixdedPosition anchor for the recording view; EndRecord puts it back to
        // CameraPos.
        FixdedPosition.transform.localPosition = new Vector3(0, 0.7f, -1);
        tumeimei.GetComponent<Animation>().Play("fk13_tumeimei_dihuatong01");
        GameObject se = GameObject.Find("UIScreen(Clone)");
        if (se)
        {
            se.SendMessage("ProgressBar", true);
        }
        // All three timers count from this call: NoVoice at 30 s, TimeDown at 54 s, EndRecord at
        // 60 s, so TimeDown's clip plays 6 s before recording ends.
        Invoke("NoVoice", 30f);
        Invoke("EndRecord", 60f);
        Invoke("TimeDown", 54);

    }
    void TimeDown()
    {
        script.PlayAudioClip(playVoice[15], 0, false);

    }



    IEnumerator ShowAnimation1()
    {

        // From the tap: voice 5 and the baoxiang objects at 1 s, the tumeimei kaibaoxiang clip at
        // 4 s, ShowAnimation2 at 7 s.
        Click.SetActive(false);
        zuqiu.SetActive(false);
        yield return new WaitForSeconds(1f);
        script.PlayAudioClip(playVoice[5], 0, false);
       
        foreach (GameObject se in baoxiang)
        {
            se.SetActive(true);
        }
        yield return new WaitForSeconds(3f);
        tumeimei.GetComponent<Animation>()["fk13_tumeimei_chuchang"].speed = 1;
        tumeimei.GetComponent<Animation>().Play("fk13_tumeimei_kaibaoxiang");
        yield return new WaitForSeconds(3);
        StartCoroutine("ShowAnimation2");
    }

    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(1f);
        script.PlayAudioClip(playVoice[6], 0, false);
        // This stage and the next move the anchor sideways, x +1 here and -1 in ShowAnimation3, at
        // the same height and depth.
        FixdedPosition.transform.localPosition = new Vector3(1f, 0.837f, -1.64f);
        yield return new WaitForSeconds(3);
        tianxiaomao.GetComponent<Animation>()["fk13_kaibaoxiang"].speed = 1;
        tianxiaomao.GetComponent<Animation>().Play("fk13_kaibaoxiang");
        yield return new WaitForSeconds(3);
        StartCoroutine("ShowAnimation3");
    }

    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1f);
        script.PlayAudioClip(playVoice[7], 0, false);
        FixdedPosition.transform.localPosition = new Vector3(-1f, 0.837f, -1.64f);
        yield return new WaitForSeconds(3);
        juanjuanyang.GetComponent<Animation>()["fk13_juanjuanyang_kaibaoxiang"].speed = 1;
        juanjuanyang.GetComponent<Animation>().Play("fk13_juanjuanyang_kaibaoxiang");
        yield return new WaitForSeconds(3);
        // Each stage takes 7 s, so EndGame fires about 26 s after the tap unless Skill or ResetAll
        // cancels the invoke.
        Invoke("EndGame", 5);

    }
    void AnimationReset(string name, float time)
    {
        // Poses tumeimei at time seconds into the named clip: enabling the state and calling
        // Sample applies that frame once, and disabling it leaves the pose without the clip
        // running.
        tumeimei.GetComponent<Animation>()[name].time = time;
        tumeimei.GetComponent<Animation>()[name].enabled = true;
        tumeimei.GetComponent<Animation>().Sample();
        tumeimei.GetComponent<Animation>()[name].enabled = false;
    }


    void EndGame()
    {
        // Stops every pending timer and coroutine before the closing voice and the ReGame true
        // message.
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(playVoice[9], 0, false);
        GameObject se = GameObject.Find("UIScreen(Clone)");
        if (se)
            se.SendMessage("ReGame", true);
    }

    public override void Skill()
    {
        // EndRecord runs first, then CancelInvoke drops the NoVoice, TimeDown and EndRecord timers
        // so none fire after the skipped recording.
        EndRecord();
        CancelInvoke();
    }


    public override void ResetAll()
    {
        // Cancels every timer and coroutine before restoring the Awake layout, so nothing from the
        // old run fires; Question is rescheduled 2.1 s later, as in Start.
        CancelInvoke();
        StopAllCoroutines();
        GameObject se = GameObject.Find("UIScreen(Clone)");
        if (se)
            se.SendMessage("ReGame", false);
        Star.SetActive(false);
        huatong.SetActive(false);
        zuqiu.SetActive(true);
        FixdedPosition.transform.localPosition = CameraPos;
        Click.SetActive(false);
        foreach (GameObject s in baoxiang)
        {
            s.SetActive(false);
        }
        state = 0;
        canClick = false;
        SpeakIsOver = false;
        timer = 0;
        // Playing the chest clips at speed -1 runs them backwards, closing the chests again; Start
        // and ShowAnimation2/3 set speed back to 1 before playing forward. The intro clip plays
        // forward again, as in Start.
        tianxiaomao.GetComponent<Animation>()["fk13_kaibaoxiang"].speed = -1;
        tianxiaomao.GetComponent<Animation>().Play("fk13_kaibaoxiang");
        juanjuanyang.GetComponent<Animation>()["fk13_juanjuanyang_kaibaoxiang"].speed = -1;
        juanjuanyang.GetComponent<Animation>().Play("fk13_juanjuanyang_kaibaoxiang");
        tumeimei.GetComponent<Animation>()["fk13_tumeimei_chuchang"].speed = 1;
        tumeimei.GetComponent<Animation>().Play("fk13_tumeimei_chuchang");
        Invoke("Question", 2.1f);
        IsRecive = false;
        
    }
}
