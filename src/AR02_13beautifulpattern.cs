/*
 * Runs an AR story scene as a timed sequence. The model rises into view and plays its start
 * animation, then a question clip plays, and fifteen seconds later a recording phase opens with a
 * sixty-second limit. Invoke timers drive the first half and chained coroutines the second, while
 * Update watches the voice channel and taps on the character. The shared fields canClick,
 * isSpeaking and index decide what a tap does. EndRecord, reached by timeout or through Skill,
 * sets index to 2 so that the next tap starts the closing animation, which ends in EndGame;
 * ResetAll restores the props and restarts from Question.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;

public class AR02_13BeautifulPattern : ARLogicBase
{
    /// <summary>
    /// Tap prompt. It is shown only after the post-recording clip finishes and is hidden again when
    /// that tap is taken.
    /// </summary>
    public GameObject Ring;
    /// <summary>
    /// Read by position: entries 0, 1, 3, 4, 5, 8, 9, 10 and 11 are used, so at least twelve clips
    /// are needed.
    /// </summary>
    public AudioClip[] clips;
    public GameObject huaTong;
    /// <summary>
    /// Two materials are swapped onto pic three seconds apart in ShowAnimation3, so at least two
    /// entries are needed.
    /// </summary>
    public Material[] mat;
    private GameObject pic;
    private Animator ZhuXiaoPang;

    //定义对象初识位置
    private Vector3 prePos;
    /// <summary>
    /// Captured in Start and written back in ShowAnimation3, which undoes the pose that
    /// ShowAnimation2 forces on the character.
    /// </summary>
    private Quaternion preRotation;

    //固定位置
    private Transform FixedPostion;
    /// <summary>
    /// Read once in Awake so that ResetAll can undo the move made in ShowAnimation3.
    /// </summary>
    private Vector3 PreFixedPos;

    //此项目中用到的物体
    private GameObject[] gu;
    private GameObject door;
    private GameObject xiGua;
    private GameObject guaPi;

    /// <summary>
    /// While false, taps on the character are ignored. StartRecord and the end of the closing talk
    /// clip set it; EndRecord and ResetAll clear it.
    /// </summary>
    private bool canClick = false;

    //标记对话是否播放过
    private bool isSpeaking = false;

    /// <summary>
    /// Tap stage: 0 before the first tap in recording, 1 after it, 2 once EndRecord runs, and 3
    /// after the closing sequence starts, so later taps do nothing.
    /// </summary>
    private int index = 0;

    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();

        script.PlayAudioClip(clips[10], 1, true);

        pic = transform.Find("pic").gameObject;
        ZhuXiaoPang = transform.Find("fk02_13").GetComponent<Animator>();

        // The drum and two drumsticks, always toggled together by the loops below.
        gu = new GameObject[3];
        gu [0] = ZhuXiaoPang.transform.Find ("fk02_13_gu").gameObject;
        gu [1] = ZhuXiaoPang.transform.Find ("fk02_13_guchui01").gameObject;
        gu [2] = ZhuXiaoPang.transform.Find ("fk02_13_guchui02").gameObject;
        door = ZhuXiaoPang.transform.Find ("fk02_13_men").gameObject;
        xiGua = ZhuXiaoPang.transform.Find ("xigua_01").gameObject;
        guaPi = ZhuXiaoPang.transform.Find ("guapi_01").gameObject;

        Ring.SetActive (false);

        FixedPostion = transform.parent.parent.Find("FixdedPosition");

        PreFixedPos = FixedPostion.localPosition;
    }

    // Use this for initialization
    void Start ()
    {
        //初始化所有模型位置
        pic.SetActive (false);

        huaTong.SetActive (false);

        for (int i = 0; i < gu.Length; i++) 
        {
            gu[i].SetActive(false);
        }

        door.SetActive (false);

        canClick = false;
        Ring.SetActive(false);

        prePos = ZhuXiaoPang.transform.localPosition;
        preRotation = ZhuXiaoPang.transform.localRotation;

        // Starts squashed to a tenth of its height and 0.1 lower. Both tweens then restore y 0 and
        // scale 1 over one second with an OutBack overshoot, so the scene pops up.
        transform.localPosition = new Vector3( 0, -0.1f, 0 );
        transform.localScale = new Vector3(1, 0.1f, 1);

        transform.DOLocalMoveY (0, 1).SetEase (Ease.OutBack);
        transform.DOScaleY (1, 1).SetEase (Ease.OutBack);

        ZhuXiaoPang.SetBool ("ToStart", true);

        // The 2.7 s delay gives the ToStart animation time to play; Question then clears that
        // flag.
        Invoke ("Question", 2.7f);
    }
		
	void Question ()
	{
        xiGua.SetActive (false);

        ZhuXiaoPang.SetBool("ToStart", false);

        script.PlayAudioClip(clips[0]);

        // Recording opens 15 s after the question clip starts, about 17.7 s after Start.
        Invoke("StartRecord", 15);
    }

    void Update()
    {
        //先播放一段说话 结束后点击后开始花筒电影
        if (isSpeaking && !script.IsPlaying(0)) 
        {
            // EndRecord raises isSpeaking. Once script.IsPlaying(0) reports false, the closing
            // clip counts as finished, so the prompt shows, and the flag drops so this branch does
            // not repeat every frame.
            Ring.SetActive(true);

            isSpeaking = false;

            canClick = true;
        }

        //点击判断
        if( Input.GetMouseButtonDown(0) || (Input.touchCount>0&&Input.GetTouch(0).phase==TouchPhase.Ended))
        {
            // Input.mousePosition is used for touch input as well. The tap counts only when the
            // ray hits an object named zhuxiaopang_01 while canClick is set.
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if(Physics.Raycast(ray,out hit))
            {
                if( hit.transform.name == "zhuxiaopang_01" && canClick)
                {
                    // Checked before the index 0 case. Each branch increments index, so one tap
                    // advances one stage only: 2 becomes 3 and the closing sequence starts.
                    if( index == 2)
                    {
                        Ring.SetActive(false);

                        StartCoroutine("ShowAnimation1");

                        index ++;
                    }

                    // First tap during recording: turns Skill2 on in the UI, then index becomes 1,
                    // where taps do nothing until EndRecord sets it to 2.
                    if( index == 0)
                    {
                        GameObject gameSet = GameObject.Find("UIScreen(Clone)");
                        if (gameSet)
                        {
                            gameSet.SendMessage("Skill2", true);
                        }

                        index ++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows huaTong, enables taps and starts the progress bar. It schedules the reminder at 30 s,
    /// the countdown clip at 54 s and the forced end at 60 s.
    /// </summary>
    void StartRecord()
    {
        huaTong.SetActive (true);

        guaPi.SetActive (false);

        canClick = true;

        ZhuXiaoPang.SetBool("ToDiHuaTong", true);

        GameObject gameSet = GameObject.Find("UIScreen(Clone)");
        if (gameSet)
        {
            gameSet.SendMessage("ProgressBar", true);
        }

        Invoke("NoVoice", 30);

        Invoke("EndRecord", 60);

        Invoke ("TimeDown", 54);
    }

    /// <summary>
    /// Runs 30 s into recording. Besides the reminder clip, it turns on Skill2, the same message a
    /// first tap sends.
    /// </summary>
    public void NoVoice()
    {
        script.PlayAudioClip(clips[11]);

        GameObject gameSet = GameObject.Find("UIScreen(Clone)");
        if (gameSet)
        {
            gameSet.SendMessage("Skill2", true);
        }
    }

    void TimeDown()
    {
        script.PlayAudioClip(clips[9]);
    }

    /// <summary>
    /// Reached at the 60 s timer or early through Skill. The final CancelInvoke drops pending calls
    /// on this component, including NoVoice, TimeDown and a second EndRecord, so no timed clip
    /// follows the closing talk.
    /// </summary>
    void EndRecord()
    {
        GameObject gameSet = GameObject.Find("UIScreen(Clone)");
        if (gameSet)
        {
            gameSet.SendMessage("Skill2", false);
            gameSet.SendMessage("ProgressBar", false);
        }

        ZhuXiaoPang.SetBool("ToDiHuaTong", false);

        ZhuXiaoPang.SetBool("ToTalk", true);

        huaTong.SetActive(false);

        canClick = false;

        isSpeaking = true;

        script.PlayAudioClip(clips[1]);

        //index 是用于判断是第一次点击开始作画  还是第二次点击结束作画
        index = 2;

        CancelInvoke();
    }

    /// <summary>
    /// Started by the tap at index 2. It plays clip 3 after 1 s, sets ToQiaoGu for a one-second
    /// window and then shows the drum objects.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        yield return new WaitForSeconds(1);

        script.PlayAudioClip(clips[3]);

        yield return new WaitForSeconds(3);

        ZhuXiaoPang.SetBool("ToTalk", false);

        ZhuXiaoPang.SetBool("ToQiaoGu", true );

        yield return new WaitForSeconds(1);

        for (int i = 0; i < gu.Length; i++) 
        {
            gu[i].SetActive(true);
        }

        ZhuXiaoPang.SetBool("ToQiaoGu", false);

        // Started by name like the other stages, and stopped together with them by
        // StopAllCoroutines in EndGame.
        StartCoroutine("ShowAnimation2");
    }

    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(3);

        script.PlayAudioClip(clips[4]);

        for (int i = 0; i < gu.Length; i++)
        {
            gu[i].SetActive(false);
        }

        yield return new WaitForSeconds(1);

        // Fixed local pose for the door part; ShowAnimation3 restores prePos and preRotation.
        ZhuXiaoPang.transform.localPosition = new Vector3(0.07f, 0, -0.12f);

        ZhuXiaoPang.transform.localRotation = Quaternion.Euler(new Vector3(0, 267, 0));

        door.SetActive (true);

        ZhuXiaoPang.SetBool("ToQiaoMen", true);

        yield return new WaitForSeconds(1);

        ZhuXiaoPang.SetBool("ToQiaoMen", false);

        StartCoroutine("ShowAnimation3");
    }

    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(3);

        ZhuXiaoPang.transform.localPosition = prePos;

        ZhuXiaoPang.transform.localRotation = preRotation;

        script.PlayAudioClip(clips[5]);

        pic.SetActive(true);

        door.SetActive (false);

        pic.GetComponent<Renderer>().material = mat[0];

        // Moves the shared fixed-position transform to a preset spot for the picture; ResetAll
        // puts PreFixedPos back.
        FixedPostion.localPosition = new Vector3(-1.758f,0.77999f,-1.43f );

        yield return new WaitForSeconds(3);

        pic.GetComponent<Renderer>().material = mat[1];

        // Adding up the waits, EndGame runs about 19 s after the closing tap: 1+3+1+3+1+1+3+3+3.
        Invoke("EndGame", 3);
    }

    /// <summary>
    /// Stops timers and coroutines before the ending clip, then sends ReGame true to the UI.
    /// </summary>
    void EndGame()
    {
        CancelInvoke();

        StopAllCoroutines();

        script.PlayAudioClip(clips[8]);

        GameObject gameSet = GameObject.Find("UIScreen(Clone)");
        if (gameSet)
        {
            gameSet.SendMessage("ReGame", true);
        }
    }

    public override void Skill()
    {
        EndRecord ();
    }

    /// <summary>
    /// Sends ReGame false, hides the props and shows the melon objects that Question and
    /// StartRecord hid. It clears the tap state and FixedPostion, then replays ToStart and
    /// reschedules Question as Start does, without the rise tween.
    /// </summary>
    public override void ResetAll()
    {
        GameObject gameSet = GameObject.Find("UIScreen(Clone)");
        if (gameSet)
        {
            gameSet.SendMessage("ReGame", false );
        }

        pic.SetActive (false);

        huaTong.SetActive (false);

        for (int i = 0; i < gu.Length; i++)
        {
            gu[i].SetActive(false);
        }

        door.SetActive (false);

        Ring.SetActive (false);

        xiGua.SetActive (true);

        guaPi.SetActive (true);

        canClick = false;

        index = 0;

        FixedPostion.localPosition = PreFixedPos;

        ZhuXiaoPang.SetBool ("ToStart", true);

        Invoke ("Question", 2.7f);
    }

    /// <summary>
    /// Applies the base behaviour, then passes the same flag to a MoveModelToCamera on the parent
    /// when one is present.
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);

        MoveModelToCamera transformModel = transform.parent.GetComponent<MoveModelToCamera >();
        if(transformModel)
        {
            transformModel.SetFix(fix);
        }
    }
}
