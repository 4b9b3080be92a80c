/*
 * Runs a timed, one-pass AR scene: the model rises into view, a question plays, a recording window
 * opens, and after the reply a click starts a chain of coroutines that swap props and animator
 * states before asking the UI to offer a replay. Control moves through Invoke timers and
 * coroutines, while index and canClick decide what a click does and isSpeaking lets Update wait
 * for a voice clip to end. The UI is reached by name lookup and SendMessage, and each message is
 * skipped when that object is absent. Skill performs the same steps as EndRecord, and ResetAll
 * replays the intro from Start.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
public class AR02_03LovelyFeces : ARLogicBase
{
    public GameObject Ring;
    public AudioClip[] clips;
    public GameObject huaTong;
    
    private Animator Anim;
    private Animator chuchang;
    private GameObject cake;
    private GameObject maTong;
    private GameObject cup;
    private GameObject fruit1;
    private GameObject fruit2;
    private GameObject fruit3;
    private GameObject milk;
    private GameObject desk;
    /// <summary>
    /// Gates the click handler in Update; it is enabled when recording starts and again once the
    /// post-recording clip has finished.
    /// </summary>
    private bool canClick = false;
    private bool isSpeaking = false;
    /// <summary>
    /// Click stage: 0 before the first click, 1 after it, 2 once recording has ended, 3 after the
    /// prop sequence starts; clicks at stage 1 and 3 do nothing.
    /// </summary>
    private int index = 0;
    /// <summary>
    /// Found two levels up under the grandparent; PreFixedPos keeps its starting local position so
    /// ShowAnimation4 can put it back after ShowAnimation3 moves it.
    /// </summary>
    private Transform FixedPostion;
    private Vector3 PreFixedPos;


    private GameObject pic;
    private Animator xijun;

    /// <summary>
    /// Caches every child by name; if a name is missing, Find returns null and the following
    /// GetComponent or .gameObject throws, so renaming a child in the prefab breaks this method.
    /// </summary>
    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(clips[6],1,true);
        Anim = this.transform.Find("tianxinmao").GetComponent<Animator>();
		chuchang = this.transform.Find("tianxinmaochuchang").GetComponent<Animator>();
        cake = Anim.transform.Find("fk02_03_dangao").gameObject;
        maTong = Anim.transform.Find("fk02_03_matong").gameObject;
        cup = Anim.transform.Find("fk02_03_shuibei").gameObject;
        fruit1 = Anim.transform.Find("fk02_03_shuiguo_00").gameObject;
        fruit2 = Anim.transform.Find("fk02_03_shuiguo_01").gameObject;
        fruit3 = Anim.transform.Find("fk02_03_shuiguo_02").gameObject;
        milk = Anim.transform.Find("fk02_03_suannai").gameObject;
        desk = Anim.transform.Find("fk02_03_zhuozi").gameObject;
        FixedPostion = transform.parent.parent.Find("FixdedPosition");
        PreFixedPos = FixedPostion.localPosition;
        pic = transform.Find("pic").gameObject;
        xijun = transform.Find("xijun").GetComponent<Animator>();
        Ring.SetActive(false);
    }

    void Start()
    {
        pic.SetActive(false);
        xijun.gameObject.SetActive(false);
        canClick=false;
        Ring.SetActive(false);
		Anim.gameObject.SetActive (false);
        cake.SetActive(false);
        maTong.SetActive(false);
        cup.SetActive(false);
        fruit1.SetActive(false);
        fruit2.SetActive(false);
        fruit3.SetActive(false);
        milk.SetActive(false);
        desk.SetActive(false);
        huaTong.SetActive(false);
		// Starting at y -0.1 with a y scale of 0.1, the two one-second OutBack tweens raise the
		// model to y 0 and stretch it to full height, overshooting slightly before settling.
		this.transform.localPosition = new Vector3(0, -0.1f, 0);
		this.transform.localScale= new Vector3(1, 0.1f, 1);
		this.transform.DOLocalMoveY(0f, 1f).SetEase(Ease.OutBack);
		this.transform.DOScaleY(1f, 1f).SetEase(Ease.OutBack);
		chuchang.SetBool ("ToStart", true);
		// Question runs 8 s after Start and schedules StartRecord 12.5 s later, so recording opens
		// about 20.5 s in.
		Invoke ("Question",8f);
    }

	void Question()
	{
		this.script.PlayAudioClip(this.clips[0], 0, false);
		Invoke("StartRecord",12.5f);
	}

    void Update()
    {
		if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch (0).phase == TouchPhase.Ended))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
				// Only hits on the object named miaoxiaomei_01 count, and only while canClick is
				// set.
				if (hit.transform.name == "miaoxiaomei_01" && canClick)
                {					
					if(index==0)
					{                        
                        GameObject obj = GameObject.Find("UIScreen(Clone)");
                        if (obj)
                        {
                            obj.SendMessage("Skill2", true);
                        }
						index = 1;   
					}
                   
                    // Deliberately not an else: the branch above sets index to 1, which this test
                    // then rejects, so one click can never jump from stage 0 to the sequence.
                    if (index == 2)
                    {
                        Ring.SetActive(false);
                        canClick = false;
                        StartCoroutine("ShowAnimation1");
						index = 3;
                    }
                }
               
               
            }
        }
        // Polled every frame after recording ends; when script.IsPlaying(0) turns false, the Ring
        // appears and the next click can start the sequence.
        if (isSpeaking)
        {
            if (!script.IsPlaying(0))
            {
                Ring.SetActive(true);
                isSpeaking = false;
                canClick = true;
            }
        }
    }

	void StartRecord()
	{
        huaTong.SetActive(true);
		chuchang.SetBool ("ToDiHuaTong", true);
		canClick = true;
        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            obj.SendMessage("ProgressBar", true);
        }
		// Measured from recording start: NoVoice at 30 s, TimeDown at 54 s, EndRecord at 60 s.
		this.Invoke("NoVoice", 30f);
		this.Invoke("EndRecord", 60f);
		this.Invoke("TimeDown", 54f);     

	}
    public void NoVoice()
    {
        this.script.PlayAudioClip(this.clips[10], 0, false);
        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            obj.SendMessage("Skill2", true);
        }
    }
	void EndRecord()
	{
        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            obj.SendMessage("Skill2", false);
            obj.SendMessage("ProgressBar", false);
        }
        huaTong.SetActive(false);
		this.isSpeaking = true;
		this.canClick = false;
		chuchang.SetBool ("ToTalk", true);
		chuchang.SetBool ("ToDiHuaTong", false);
		this.script.PlayAudioClip(this.clips[1], 0, false);
		this.index = 2;
		CancelInvoke ();
	}

	void TimeDown()
	{
		this.script.PlayAudioClip(this.clips[8], 0, false);
	}
	
    /// <summary>
    /// Each coroutine starts the next one by name, so EndGame's StopAllCoroutines halts whichever
    /// is running. From the click to EndGame takes 1+6+3+13+6+3+7+4+7 = 50 s.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        yield return new WaitForSeconds(1f);
        script.PlayAudioClip(clips[3], 0, false);
		// Hides the intro animator's object and shows the main animator, with desk and cup as the
		// first props.
		this.chuchang.gameObject.SetActive (false);
		Anim.gameObject.SetActive (true);
        desk.SetActive(true);
        cup.SetActive(true);
        yield return new WaitForSeconds(6f);
        Anim.SetBool("ToPlay1", true);
		StartCoroutine("ShowAnimation2");
    }
    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(3f);
        script.PlayAudioClip(clips[4], 0, false);
        // Each step clears the previous animator bool before setting the next, so only one ToPlay
        // flag is true at a time.
        Anim.SetBool("ToPlay1", false);
        Anim.SetBool("ToPlay2", true);
        cup.SetActive(false);
        cake.SetActive(true);
        fruit1.SetActive(true);
        fruit2.SetActive(true);
        fruit3.SetActive(true);
        StartCoroutine("ShowAnimation3");
    }
    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(13f);
        script.PlayAudioClip(clips[5], 0, false);
        Anim.SetBool("ToPlay2", false);
        Anim.SetBool("ToPlay3", true);
        cake.SetActive(false);
        fruit1.SetActive(false);
        fruit2.SetActive(false);
        fruit3.SetActive(false);
        milk.SetActive(true);
        yield return new WaitForSeconds(6f);
        pic.SetActive(true);
        // While pic is visible, FixedPostion is moved to a hard-coded local offset; ShowAnimation4
        // restores PreFixedPos.
        FixedPostion.localPosition = new Vector3(1.91f, 0.795f, -1.488f);
        yield return new WaitForSeconds(3f);
        pic.SetActive(false);
        xijun.gameObject.SetActive(true);
        xijun.SetBool("toplay", true);
        StartCoroutine("ShowAnimation4");
    }
    IEnumerator ShowAnimation4()
    {
        yield return new WaitForSeconds(7f);
        // Hides xijun and clears its bool so the next time it is shown, toplay starts from false.
        xijun.gameObject.SetActive(false);
        xijun.SetBool("toplay", false);
        milk.SetActive(false);        
        desk.SetActive(false);
        maTong.SetActive(true);
        // Returns FixedPostion to the position saved in Awake.
        FixedPostion.localPosition = PreFixedPos;
       
        Anim.SetBool("ToPlay3", false);
        Anim.SetBool("ToBianBian", true);
        yield return new WaitForSeconds(4f);
        script.PlayAudioClip(clips[9], 0, false);
        Invoke("EndGame", 7f);
    }
    void EndGame()
    {
        // Clears any remaining Invoke timers and coroutines so nothing from this run fires after
        // the replay message.
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(clips[7], 0, false);
        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            obj.SendMessage("ReGame", true);
        }
    }
    /// <summary>
    /// Repeats EndRecord's steps; because CancelInvoke drops every pending timer on this component,
    /// calling it before 60 s also cancels the scheduled NoVoice, TimeDown and EndRecord.
    /// </summary>
    public override void Skill()
    {
        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            obj.SendMessage("Skill2", false);
            obj.SendMessage("ProgressBar", false);
        }
        huaTong.SetActive(false);
        isSpeaking = true;
        canClick = false;
        chuchang.SetBool("ToTalk", true);
        chuchang.SetBool("ToDiHuaTong", false);
        script.PlayAudioClip(clips[1], 0, false);
        index = 2;
        CancelInvoke();
    }
    /// <summary>
    /// Replays Start's intro rise and Question timer; chuchang's object is reactivated because
    /// ShowAnimation1 hid it, and its local position is set explicitly.
    /// </summary>
    public override void ResetAll()
    {       
        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            obj.SendMessage("ReGame", false);
        }
        Anim.gameObject.SetActive(false);
        Ring.SetActive(false);
        cake.SetActive(false);
        maTong.SetActive(false);
        cup.SetActive(false);
        fruit1.SetActive(false);
        fruit2.SetActive(false);
        fruit3.SetActive(false);
        milk.SetActive(false);
        desk.SetActive(false);
        huaTong.SetActive(false);
        canClick = false;
        index = 0;
        chuchang.gameObject.SetActive(true);
        this.transform.localPosition = new Vector3(0, -0.1f, 0);
        this.transform.localScale = new Vector3(1, 0.1f, 1);
        this.transform.DOLocalMoveY(0f, 1f).SetEase(Ease.OutBack);
        this.transform.DOScaleY(1f, 1f).SetEase(Ease.OutBack);
        chuchang.transform.localPosition = new Vector3(-0.0059f, 0, 0.14f);
        chuchang.SetBool("ToStart", true);
        Invoke("Question", 8f);
    }
    /// <summary>
    /// After the base handling, passes the fix flag on to a MoveModelToCamera on the parent when
    /// one is attached.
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
