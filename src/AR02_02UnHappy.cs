/*
 * Runs one staged AR scene as a timed chain. Awake caches child objects and the VoiceManager found
 * on ARVoice, and Start grows the model in and queues Question, which queues StartRecord. The
 * recording window closes through EndRecord at 60 s, or earlier through Skill. Once the reply clip
 * stops, Update shows Ring, and a tap on zhuxiaopang_01 runs ShowAnimation1, 2 and 3 in turn and
 * then EndGame. The fields canClick, isSpeaking and index gate the taps, and the UI object
 * UIScreen(Clone) is driven by SendMessage whenever it exists.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class AR02_02UnHappy : ARLogicBase
{

    public GameObject Ring;
    /// <summary>
    /// Indexed by fixed position: 0 by Question, 1 by EndRecord and Skill, 3–5 by the stage
    /// coroutines, 6 by EndGame, 7 by TimeDown, 8 in Awake and 9 by NoVoice, so at least ten
    /// entries are needed.
    /// </summary>
    public AudioClip[] clips;
    public GameObject cake0;
    bool canClick = false;
    bool isSpeaking = false;
    /// <summary>
    /// Tap stage: 0 before recording, 1 after a tap during recording, 2 once recording has ended
    /// and 3 after the staged sequence has started; taps act only at 0 and 2.
    /// </summary>
    int index = 0;
    Animation Anim;
    Animator Cake;
    GameObject caiHong;
    Animator moShuShi;
    GameObject rabbit;

    /// <summary>
    /// Filled with the children of fk01 in child order; indices 0, 2, 6 and 7 are toggled, so fk01
    /// needs at least eight children.
    /// </summary>
    public GameObject[] objs;


    /// <summary>
    /// ShowAnimation1 moves this to a set point, and ResetAll puts it back to PreFixedPos, which is
    /// captured once in Awake.
    /// </summary>
    Transform FixedPostion;
    Vector3 PreFixedPos;

    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        // Started with arguments 1 and true, unlike the 0 and false that every other clip in this
        // class uses.
        script.PlayAudioClip(clips[8], 1, true);
        Anim = transform.Find("fk01").GetComponent<Animation>();
        Cake = transform.Find("dangao").GetComponent<Animator>();
        caiHong = transform.Find("caihong").gameObject;
        moShuShi = transform.Find("moshushi").GetComponent<Animator>();
        rabbit = moShuShi.transform.Find("fk02_02_tuzi").gameObject;

        // Only sized here; Start and ResetAll fill it.
        objs = new GameObject[Anim.transform.childCount];

        Ring.SetActive(false);
        FixedPostion = transform.parent.parent.Find("FixdedPosition");
        PreFixedPos = FixedPostion.localPosition;
    }

    // Use this for initialization
    void Start()
    {
        Cake.gameObject.SetActive(false);
        cake0.SetActive(false);

        caiHong.SetActive(false);
        moShuShi.gameObject.SetActive(false);
        rabbit.SetActive(false);
        canClick = false;
        Ring.SetActive(false);

        // Activating every child and then hiding 0, 2 and 6 gives the same starting set that
        // ResetAll rebuilds.
        for (int i = 0; i < objs.Length; i++)
        {
            objs[i] = Anim.transform.GetChild(i).gameObject;
            objs[i].SetActive(true);
        }
        objs[0].SetActive(false);

        objs[2].SetActive(false);
        objs[6].SetActive(false);

        // Starts 0.1 below rest and squashed to a tenth of its height; both 1 s OutBack tweens
        // overshoot slightly before settling at y 0 and scale 1.
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);

        transform.DOLocalMoveY(0, 1.0f).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1.0f).SetEase(Ease.OutBack);
        Anim.Play("fk01_eat01");
        Invoke("Question", 2.7f);
    }

    void Question()
    {
        objs[7].SetActive(false);
        Anim.Play("fk01_talk01");
        Anim.PlayQueued("talk");
        script.PlayAudioClip(clips[0], 0, false);
        Invoke("StartRecord", 13.0f);
    }

    // Update is called once per frame
    void Update()
    {
        // isSpeaking is set by EndRecord or Skill; on the first frame the reply clip is no longer
        // playing, Ring appears and taps reach the index 2 branch.
        if (isSpeaking)
        {
            if (!script.IsPlaying(0))
            {
                Ring.SetActive(true);
                isSpeaking = false;
                canClick = true;
            }
        }

        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            // A touch end also aims the ray with Input.mousePosition, and only the first touch's
            // phase is checked.
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit))
            {
                if (hit.transform.name == "zhuxiaopang_01" && canClick)
                {
                    // The first tap during recording sends Skill2 true and moves index to 1, which
                    // matches no branch, so taps are inert until index becomes 2.
                    if (index == 0)
                    {

                        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");

                        if (uiScreen)
                        {
                            uiScreen.SendMessage("Skill2", true);
                        }
                        index = 1;

                    }
                    // Setting index to 3 keeps the sequence from restarting, even though canClick
                    // stays true.
                    if (index == 2)
                    {
                        Ring.SetActive(false);
                        StartCoroutine("ShowAnimation1");
                        index = 3;

                    }

                }

            }
        }
    }

    /// <summary>
    /// Worked from the tap: clips[3] at 1 s, Cake at 6 s, TakeDown at 7 s and cake0 at 7.28 s;
    /// ShowAnimation2 plays clips[4] at 9.28 s and shows caiHong at 11.28 s; ShowAnimation3 starts
    /// at 16.28 s, shows rabbit at 23.88 s and runs EndGame at 31.88 s.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        yield return new WaitForSeconds(1.0f);
        script.PlayAudioClip(clips[3], 0, false);
        yield return new WaitForSeconds(5.0f);
        FixedPostion.localPosition = new Vector3(1.776f, 0.78f, -1.43f);
        Cake.gameObject.SetActive(true);
        yield return new WaitForSeconds(1.0f);
        Cake.SetBool("TakeDown", true);
        yield return new WaitForSeconds(0.28f);
        cake0.SetActive(true);
        StartCoroutine("ShowAnimation2");

    }

    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(2.0f);
        script.PlayAudioClip(clips[4], 0, false);
        Cake.SetBool("TakeDown", false);
        Cake.gameObject.SetActive(false);
        yield return new WaitForSeconds(2.0f);

        caiHong.SetActive(true);
        yield return new WaitForSeconds(5.0f);
        StartCoroutine("ShowAnimation3");
    }

    IEnumerator ShowAnimation3()
    {
        script.PlayAudioClip(clips[5], 0, false);
        caiHong.SetActive(false);
        moShuShi.gameObject.SetActive(true);
        moShuShi.SetBool("ToChange", true);
        yield return new WaitForSeconds(7.6f);
        rabbit.SetActive(true);
        // EndGame is queued with Invoke, so it fires 8 s after rabbit appears even though this
        // coroutine has already finished.
        Invoke("EndGame", 8.0f);

        
    }

    /// <summary>
    /// Timers fire NoVoice at 30 s, TimeDown at 54 s and EndRecord at 60 s after this call; the
    /// order they are scheduled in does not matter.
    /// </summary>
    void StartRecord()
    {
        objs[0].SetActive(true);
        canClick = true;
        Anim.Play("fk01_give");
        Anim.PlayQueued("xunhuan");
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");

        if (uiScreen)
        {
            uiScreen.SendMessage("ProgressBar", true);
        }

        Invoke("NoVoice", 30.0f);
        Invoke("EndRecord", 60.0f);
        Invoke("TimeDown", 54);


    }

    /// <summary>
    /// Prompts at the 30 s mark and sends the same Skill2 true message as the first tap.
    /// </summary>
    public void NoVoice()
    {
        script.PlayAudioClip(clips[9], 0, false);
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");

        if (uiScreen)
        {
            uiScreen.SendMessage("Skill2", true);
        }
    }

    /// <summary>
    /// Clears the UI, starts the reply clip and sets isSpeaking so that Update reveals Ring when
    /// the clip ends; CancelInvoke drops any timer of this component that is still pending.
    /// </summary>
    void EndRecord()
    {
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");

        if (uiScreen)
        {
            uiScreen.SendMessage("Skill2", false);
            uiScreen.SendMessage("ProgressBar", false);
        }

        objs[0].SetActive(false);
        canClick = false;
        isSpeaking = true;
        Anim.Play("fk01_talk01");
        Anim.PlayQueued("talk");
        script.PlayAudioClip(clips[1], 0, false);
        index = 2;
        CancelInvoke();

    }

    void TimeDown()
    {
        script.PlayAudioClip(clips[7], 0, false);
    }

    void EndGame()
    {
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(clips[6], 0, false);


        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("ReGame", true);
        }

    }



    /// <summary>
    /// Ends recording early with the same steps as EndRecord; its CancelInvoke removes whichever of
    /// the NoVoice, TimeDown and EndRecord timers are still pending.
    /// </summary>
    public override void Skill()
    {
        objs[0].SetActive(false);
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");

        if (uiScreen)
        {
            uiScreen.SendMessage("Skill2", false);
            uiScreen.SendMessage("ProgressBar", false);
        }

        canClick = false;
        isSpeaking = true;
        Anim.Play("fk01_talk01");
        Anim.PlayQueued("talk");
        script.PlayAudioClip(clips[1], 0, false);
        index = 2;
        CancelInvoke();
    }

    /// <summary>
    /// Hides the staged objects, rebuilds objs as Start does, sets index back to 0, returns
    /// FixedPostion to PreFixedPos and restarts the chain with Question after 2.7 s, without the
    /// grow-in tween.
    /// </summary>
    public override void ResetAll()
    {
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");

        if (uiScreen)
        {
            uiScreen.SendMessage("ReGame", false);
        }

        cake0.SetActive(false);
        caiHong.SetActive(false);
        moShuShi.gameObject.SetActive(false);
        rabbit.SetActive(false);
        Ring.SetActive(false);
        canClick = false;

        for (int i = 0; i < objs.Length; i++)
        {
            objs[i] = Anim.transform.GetChild(i).gameObject;
            objs[i].SetActive(true);
        }
        objs[0].SetActive(false);
        index = 0;
        objs[2].SetActive(false);
        objs[6].SetActive(false);

        FixedPostion.localPosition = PreFixedPos;

        Anim.Play("fk01_eat01");
        Invoke("Question", 2.7f);
    }


    /// <summary>
    /// Passes the flag to the base class, then to a MoveModelToCamera on the parent if one is
    /// present.
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);

        MoveModelToCamera moveModelToCamera = transform.parent.GetComponent<MoveModelToCamera>();

        if (moveModelToCamera)
        {
            moveModelToCamera.SetFix(fix);
        }
    }

}
