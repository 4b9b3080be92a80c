/*
 * Runs a timed AR scene in which the model pops up, the DaWeiLang character eats, asks a question,
 * then holds a microphone while the UI shows a progress bar for up to 60 seconds. Invoke timers
 * chain Start to Question to StartRecord, which arms NoVoice, TimeDown and EndRecord. EndRecord,
 * also reached through Skill, cancels any timers still pending, and Update shows the Ring once the
 * spoken reply ends. A tap on the character at index 2 starts three chained coroutines: a picture,
 * a tree recolour, then four baby models in turn, ending in EndGame. ResetAll restores positions,
 * visibility and tree colour and restarts the eat and Question cycle.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class AR02_05Moon : ARLogicBase
{
    public GameObject Ring;
    /// <summary>
    /// Indexed by position: 9 loops on channel 1 from Awake, 1 and 2 are the question and the
    /// reply, 0 the no-voice prompt, 8 the countdown, and 4 to 7 the closing steps. The array needs
    /// at least ten entries.
    /// </summary>
    public AudioClip[] clips;
    Animation DaWeiLang;
    Animator drink;
    Animator paXing;
    Animator studyWalk;
    Animator walk;
    GameObject tree;
    Color treeColor;
    GameObject leaf;
    /// <summary>
    /// Local start positions of the four baby models, captured in Start and written back in
    /// ResetAll, because Update moves three of them while isPlayingAnim is set.
    /// </summary>
    Vector3[] babysPosition;
    private Transform FixedPostion;
    private Vector3 PreFixedPos;
    GameObject pic;
    public GameObject huaTong;
    /// <summary>
    /// Children of DaWeiLang in child order. Question leaves only the first three active, and
    /// ResetAll turns them all back on.
    /// </summary>
    GameObject[] objs;
    void Awake()
    {
        // Channel 0 carries the spoken lines whose end Update polls, and channel 1 carries the
        // looping clips[9].
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(clips[9], 1, true);
        Ring.SetActive(false);
        // Looked up two levels up, so the grandparent must have a child named FixdedPosition, or
        // reading its localPosition below throws a NullReferenceException.
        FixedPostion = transform.parent.parent.Find("FixdedPosition");
        pic = transform.Find("pic").gameObject;
        DaWeiLang = transform.Find("fk12_01").GetComponent<Animation>();
        drink = transform.Find("fk02_05_bady01").GetComponent<Animator>();
        paXing = transform.Find("fk02_05_bady01_paxin").GetComponent<Animator>();
        studyWalk = transform.Find("fk02_05_bady02").GetComponent<Animator>();
        walk = transform.Find("fk02_05_boy01").GetComponent<Animator>();
        tree = transform.Find("Tree_01").gameObject;
        leaf = transform.Find("leaf_05_01").gameObject;
        objs = new GameObject[DaWeiLang.transform.childCount];

        for (int i = 0; i < objs.Length; i++)
        {
            objs[i] = DaWeiLang.transform.GetChild(i).gameObject;
        }
        PreFixedPos = FixedPostion.localPosition;
    }
    private bool canClick = false;
    private bool isSpeaking = false;
    /// <summary>
    /// The scene step: 0 before the first tap during recording, 1 after it, 2 once EndRecord plays
    /// the reply, and 3 once the ending has started. Only 0 and 2 react to taps.
    /// </summary>
    private int index = 0;
    // Use this for initialization
    void Start()
    {
        babysPosition = new Vector3[4];
        babysPosition[0] = drink.transform.localPosition;
        babysPosition[1] = paXing.transform.localPosition;
        babysPosition[2] = studyWalk.transform.localPosition;
        babysPosition[3] = walk.transform.localPosition;
        canClick = false;
        Ring.SetActive(false);
        drink.gameObject.SetActive(false);
        paXing.gameObject.SetActive(false);
        studyWalk.gameObject.SetActive(false);
        walk.gameObject.SetActive(false);
        tree.SetActive(false);
        leaf.SetActive(false);
        pic.SetActive(false);
        huaTong.SetActive(false);
        // Material slot 1's colour is saved so ResetAll can undo the two DOColor tweens in
        // ShowAnimation2. The renderer needs at least two materials.
        treeColor = tree.GetComponent<Renderer>().materials[1].color;
        // The model starts 0.1 below and squashed to a tenth of its height. The two one-second
        // OutBack tweens then lift it to y 0 and full height.
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        this.transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        this.transform.DOScaleY(1, 1).SetEase(Ease.OutBack);
        DaWeiLang.Play("eat");
        // Question runs 5.4 s after the eat animation starts.
        this.Invoke("Question", 5.4f);
    }

    void Question()
    {
        for (int i = 0; i < objs.Length; i++)
        {
            objs[i].SetActive(false);
        }
        // All children are hidden first, then only the first three are shown again, so objs needs
        // at least three children.
        objs[0].SetActive(true);
        objs[1].SetActive(true);
        objs[2].SetActive(true);
        DaWeiLang.Play("talk");
        script.PlayAudioClip(clips[1], 0);
        // StartRecord fires 12.3 s after the question clip starts.
        this.Invoke("StartRecord", 12.3f);
    }
    bool isPlayingAnim = false;
    // Update is called once per frame
    void Update()
    {
        // After EndRecord sets isSpeaking, this waits for channel 0 to go silent, then shows the
        // Ring and enables taps for the ending.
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
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.transform.name == "daweilang_01" && canClick)
                {
                    // At index 2 a tap hides the Ring and starts the ending. Moving to 3 stops
                    // later taps from restarting it.
                    if (index == 2)
                    {
                        Ring.SetActive(false);
                        StartCoroutine("ShowAnimation1");
                        index = 3;
                    }
                    // The first tap during recording asks the UI to show Skill2 and moves to 1, so
                    // it happens only once.
                    if (index == 0)
                    {
                        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
                        if (uiScreen)
                        {
                            uiScreen.SendMessage("Skill2", true);
                        }
                        index = 1;
                    }
                }
            }

        }

        //播放动画的时候物体往前动
        if (isPlayingAnim)
        {
            // Each active model moves along -transform.forward at one unit per second, and the
            // walker at two. For example, in its 2 s before EndGame the walker covers 4 units.
            if (paXing.gameObject.activeInHierarchy)
            {
                paXing.transform.position -= this.transform.forward * Time.deltaTime;
            }
            if (studyWalk.gameObject.activeInHierarchy)
            {
                studyWalk.transform.position -= this.transform.forward * Time.deltaTime;
            }
            if (walk.gameObject.activeInHierarchy)
            {
                walk.transform.position -= this.transform.forward * Time.deltaTime * 2;
            }
        }
    }

    /// <summary>
    /// Arms three timers from now: NoVoice at 30 s, TimeDown at 54 s and EndRecord at 60 s. An
    /// early Skill call reaches EndRecord, whose CancelInvoke drops whichever timers remain.
    /// </summary>
    void StartRecord()
    {
        canClick = true;
        huaTong.SetActive(true);
        DaWeiLang.Play("fk12_dihuatong01");
        // The loop clip is queued to start when the first microphone clip finishes.
        DaWeiLang.PlayQueued("fk12_dihuatong02");
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("ProgressBar", true);
        }
        this.Invoke("NoVoice", 30);
        this.Invoke("EndRecord", 60);
        this.Invoke("TimeDown", 54);
    }

    public void NoVoice()
    {
        script.PlayAudioClip(clips[0], 0);
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("Skill2", true);
        }

    }
    void TimeDown()
    {
        script.PlayAudioClip(clips[8], 0);
    }
    /// <summary>
    /// Hides the UI bar and Skill2, plays the reply on channel 0 and sets isSpeaking so Update
    /// shows the Ring when the reply ends. Index 2 arms the ending tap.
    /// </summary>
    void EndRecord()
    {

        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("Skill2", false);
            uiScreen.SendMessage("ProgressBar", false);
        }
        canClick = false;
        isSpeaking = true;
        DaWeiLang.Play("fk12_dihuatong03");
        DaWeiLang.PlayQueued("talk");
        huaTong.SetActive(false);
        script.PlayAudioClip(clips[2], 0);
        index = 2;
        this.CancelInvoke();
    }

    /// <summary>
    /// 1 s after the tap, the chain runs 1 + 9 + 7.5 = 17.5 s through the three coroutines, then
    /// EndGame follows 2 s later, 19.5 s in total.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(clips[4], 0);
        pic.SetActive(true);
        StartCoroutine("ShowAnimation2");
    }

    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(6);
        script.PlayAudioClip(clips[5], 0);
        pic.SetActive(false);
        tree.SetActive(true);
        // Two one-second colour tweens on material slot 1 start 1.5 s apart.
        tree.GetComponent<Renderer>().materials[1].DOColor(new Color(14.0f / 255, 143.0f / 255, 41.0f / 255, 1), 1);

        yield return new WaitForSeconds(1.5f);
        tree.GetComponent<Renderer>().materials[1].DOColor(new Color(1, 8.0f / 255, 75.0f / 255, 1), 1);

        yield return new WaitForSeconds(1.5f);
        leaf.SetActive(true);
        StartCoroutine("ShowAnimation3");
    }

    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(3);
        script.PlayAudioClip(clips[6], 0);
        leaf.SetActive(false);
        tree.SetActive(false);
        // Hides DaWeiLang itself; ResetAll reactivates it.
        DaWeiLang.gameObject.SetActive(false);

        drink.gameObject.SetActive(true);
        drink.Play("drink");

        yield return new WaitForSeconds(1.5f);
        drink.gameObject.SetActive(false);
        paXing.gameObject.SetActive(true);
        // Turning isPlayingAnim on here makes Update start moving whichever model is active.
        isPlayingAnim = true;
        paXing.Play("paxing");

        yield return new WaitForSeconds(1.5f);
        paXing.gameObject.SetActive(false);
        studyWalk.gameObject.SetActive(true);
        studyWalk.Play("Study Walk");

        yield return new WaitForSeconds(1.5f);
        studyWalk.gameObject.SetActive(false);
        walk.gameObject.SetActive(true);
        walk.Play("walk");
        this.Invoke("EndGame", 2);
    }

    /// <summary>
    /// Stops movement and the walker, cancels timers and coroutines, plays clips[7] and tells the
    /// UI to offer a replay.
    /// </summary>
    void EndGame()
    {
        isPlayingAnim = false;
        walk.Stop();
        this.CancelInvoke();
        this.StopAllCoroutines();
        script.PlayAudioClip(clips[7], 0);
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("ReGame", true);
        }
    }

    public override void Skill()
    {
        EndRecord();
    }

    /// <summary>
    /// Restores the pre-question state and replays the eat intro, with Question due again in 5.4 s.
    /// </summary>
    public override void ResetAll()
    {
        DaWeiLang.gameObject.SetActive(true);
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("ReGame", false);
        }
        for (int i = 0; i < objs.Length; i++)
        {
            objs[i].SetActive(true);
        }
        drink.transform.localPosition = babysPosition[0];
        paXing.transform.localPosition = babysPosition[1];
        studyWalk.transform.localPosition = babysPosition[2];
        walk.transform.localPosition = babysPosition[3];
        drink.gameObject.SetActive(false);
        paXing.gameObject.SetActive(false);
        studyWalk.gameObject.SetActive(false);
        walk.gameObject.SetActive(false);
        tree.SetActive(false);
        leaf.SetActive(false);
        index = 0;
        tree.GetComponent<Renderer>().materials[1].color = treeColor;
        Ring.SetActive(false);
        canClick = false;
        huaTong.SetActive(false);
        pic.SetActive(false);
        FixedPostion.localPosition = PreFixedPos;
        DaWeiLang.Play("eat");
        this.Invoke("Question", 5.4f);
    }

    /// <summary>
    /// Passes the fix flag to the base class and, when the parent has one, to its
    /// MoveModelToCamera.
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
