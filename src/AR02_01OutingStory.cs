/*
 * Runs a timed AR story in which a sheep character asks a question, records the player's spoken
 * answer, and then leads them through tapping the sheep, a phone and a watch in turn. The integer
 * index is the step counter. Taps in Update, Invoke timers and chained coroutines each check it
 * and then move it forward, so a tap only counts at its own step. Rings are the tap hints, shown
 * as each step opens. Spoken clips are checked through the VoiceManager's slot 0, and the screen
 * UI is reached by SendMessage on "UIScreen(Clone)". ResetAll and Skill are the overrides the
 * outer flow calls to restart or to skip the recording.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class AR02_01OutingStory : ARLogicBase
{

    /// <summary>
    /// Tap hints: Rings[0] for the sheep after the reply, Rings[1] for the phone and Rings[2] for
    /// the watch. They are hidden again when their tap is handled.
    /// </summary>
    public GameObject[] Rings;
    public AudioClip[] clips;
    private Animation Anim;
    /// <summary>
    /// Replaced in Awake by the children of "fk07_01". Start and ResetAll use indices 1, 5, 11, 12
    /// and 13, so that object needs at least 14 children.
    /// </summary>
    public GameObject[] objs;
    public Transform huatong;
    private GameObject dianhua;
    private GameObject police;
    private GameObject shoubiao;
    private GameObject map;
    private bool canClick = false;
    /// <summary>
    /// Step counter: 0/1 while recording, 2 while waiting for the sheep tap, 3/4 during the first
    /// coroutines, 5 for the phone, 6 during the third coroutine, 7 for the watch and 8 when
    /// finished.
    /// </summary>
    private int index = 0;
    /// <summary>
    /// Set when the recording ends. Update then waits for slot 0 to go quiet before it shows
    /// Rings[0] and allows taps.
    /// </summary>
    private bool isSpeaking = false;
    private Transform FixedPostion;
    /// <summary>
    /// Starting local position of FixedPostion, stored so the coroutines and ResetAll can put it
    /// back after it has been moved aside.
    /// </summary>
    private Vector3 PreFixedPos;
    private GameObject waitMother;
    public Material[] mat;
    // Use this for initialization
    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();

        // The background clip starts in Awake, before Start's intro, on slot 1 with loop set. That
        // keeps it apart from slot 0, which the step checks watch.
        script.PlayAudioClip(clips[7], 1, true);
        Anim = transform.Find("fk07_01").GetComponent<Animation>();
        objs = new GameObject[Anim.transform.childCount];
        dianhua = transform.Find("fk02_01_dianhua").gameObject;
        police = dianhua.transform.Find("fk02_01_dianhua_02").gameObject;
        shoubiao = transform.Find("fk02_01_shoubiao/fk02_01_shoubiao_00").gameObject;
        map = shoubiao.transform.parent.Find("map").gameObject;
        // The name is looked up exactly as "FixdedPosition" under the grandparent.
        FixedPostion = transform.parent.parent.Find("FixdedPosition");
        waitMother = transform.Find("wait").gameObject;
        for (int i = 0; i < objs.Length; i++)
        {
            objs[i] = Anim.transform.GetChild(i).gameObject;
            objs[i].SetActive(false);
        }
        // Read after the lookups so the value stored is the scene's original position.
        PreFixedPos = FixedPostion.localPosition;
    }
    void Start()
    {
        waitMother.SetActive(false);
        huatong.gameObject.SetActive(false);
        police.SetActive(true);
        dianhua.SetActive(false);
        shoubiao.SetActive(false);
        map.SetActive(false);
        objs[1].SetActive(true);
        objs[5].SetActive(true);
        objs[11].SetActive(true);
        objs[12].SetActive(true);
        objs[13].SetActive(true);
        for (int i = 0; i < Rings.Length; i++)
        {
            Rings[i].SetActive(false);
        }
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        canClick = false;
        index = 0;
        // Begins squashed to a tenth of its height and 0.1 below its resting point. Both tweens
        // run for 1 s with OutBack, so the model pops up and overshoots slightly.
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1).SetEase(Ease.OutBack);
        Anim.Play("kaichang");
        // The 2.2 s delay leaves time for the "kaichang" clip before the question starts.
        Invoke("Question", 2.2f);
    }
    void Question()
    {

        Anim.Play("fk07_talk");
        objs[5].SetActive(false);
        script.PlayAudioClip(clips[0], 0, false);
        // Recording opens 14 s later, which roughly leaves room for the question clip to play
        // first.
        Invoke("StartRecord", 14f);

    }
    void Update()
    {
        // Accepts a mouse press or the end of the first touch. The ray is built from
        // Input.mousePosition in both cases.
        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {

                if (hit.transform.name == "juanjuanyang_01" && canClick)
                {
                    // This check comes before the index == 0 check. A tap at step 2 moves to 3, so
                    // the same tap cannot also trigger the step-0 branch.
                    if (index == 2)
                    {
                        Rings[0].SetActive(false);
                        StartCoroutine("ShowAnimation1");
                        index = 3;
                    }
                    // Only reachable while recording, because canClick is true there. The tap
                    // signals the UI with Skill2 and parks the step at 1.
                    if (index == 0)
                    {
                        GameObject screen = GameObject.Find("UIScreen(Clone)");
                        if (screen) { screen.SendMessage("Skill2", true); };
                        index = 1;
                    }
                }
                if (hit.transform.name == "fk02_01_dianhua_00" && index == 5)
                {
                    script.PlayAudioClip(clips[9], 0, false);
                    // Moves the shared anchor to the same left-hand offset ShowAnimation1 uses,
                    // this time with the second waiting material.
                    FixedPostion.localPosition = new Vector3(-1.7f, 0.66f, -1.1f);
                    waitMother.SetActive(true);
                    waitMother.GetComponent<Renderer>().material = mat[1];
                    Rings[1].SetActive(false);
                    index = 6;
                    StartCoroutine("ShowAnimation3");
                }
                if (hit.transform.name == "fk02_01_shoubiao_00" && index == 7)
                {
                    shoubiao.SetActive(false);
                    script.PlayAudioClip(clips[10], 0, false);
                    map.SetActive(true);
                    Rings[2].SetActive(false);
                    index = 8;
                    Invoke("EndGame", 5f);
                }
            }
        }
        if (isSpeaking)
        {
            if (!script.IsPlaying(0))
            {
                Rings[0].SetActive(true);
                isSpeaking = false;
                canClick = true;
            }
        }
        // Step 3 is held for a single frame. By the next Update it is 4, so nothing else ever
        // waits on 3.
        if (index == 3)
        {
            index = 4;
        }

    }
    /// <summary>
    /// Opens the answer window and arms three timers measured from now: a prompt at 30 s, a
    /// countdown clip at 54 s and EndRecord at 60 s. EndRecord and Skill cancel any of these still
    /// pending.
    /// </summary>
    void StartRecord()
    {
        canClick = true;
        huatong.gameObject.SetActive(true);
        objs[11].SetActive(false);
        Anim.Play("fk07_dihuatong");
        Anim.PlayQueued("fk07_xunhuan");
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen) { screen.SendMessage("ProgressBar", true); };
        Invoke("NoVoice", 30f);
        Invoke("EndRecord", 60f);
        Invoke("TimeDown", 54f);


    }
    public void NoVoice()
    {
        script.PlayAudioClip(clips[11], 0, false);
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen) { screen.SendMessage("Skill2", true); };
    }
    /// <summary>
    /// Closes the recording. It hides the UI bar and microphone, starts the reply clip and sets
    /// step 2. Update then shows Rings[0] once slot 0 is silent.
    /// </summary>
    private void EndRecord()
    {
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen) { screen.SendMessage("Skill2", false); };
        if (screen) { screen.SendMessage("ProgressBar", false); };
        canClick = false;
        isSpeaking = true;
        Anim.Play("fk07_talk");
        huatong.gameObject.SetActive(false);
        script.PlayAudioClip(clips[1], 0, false);
        index = 2;
        // Clears every pending Invoke on this component, including the NoVoice and TimeDown
        // prompts if they have not fired yet.
        CancelInvoke();

    }
    void TimeDown()
    {
        script.PlayAudioClip(clips[8], 0, false);
    }
    /// <summary>
    /// Starts after the sheep tap. After 1 s plus 5.5 s it shows the waiting figure with mat[0],
    /// moves the anchor left and hands off to ShowAnimation2.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        yield return new WaitForSeconds(1f);
        script.PlayAudioClip(clips[3], 0, false);
        yield return new WaitForSeconds(5.5f);
        waitMother.SetActive(true);
        waitMother.GetComponent<Renderer>().material = mat[0];
        FixedPostion.localPosition = new Vector3(-1.7f, 0.66f, -1.1f);
        StartCoroutine("ShowAnimation2");
      
    }
    /// <summary>
    /// After 5 s it puts the anchor back and shows the phone. It opens step 5 three seconds after
    /// the phone clip starts, so taps on the phone are ignored until then.
    /// </summary>
    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(5f);
        waitMother.SetActive(false);
        FixedPostion.localPosition = PreFixedPos;
        script.PlayAudioClip(clips[4], 0, false);
        dianhua.SetActive(true);
        yield return new WaitForSeconds(3f);

        index = 5;
        Rings[1].SetActive(true);

    }
    /// <summary>
    /// Stops the phone-call clip on slot 0 after 10 s and then shows the watch, with the anchor
    /// moved to the right side at x 1.49. Step 7 opens 5 s after clip 5 starts.
    /// </summary>
    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(10f);
        waitMother.SetActive(false);
        script.Stop(0);
        shoubiao.SetActive(true);
        FixedPostion.localPosition = new Vector3(1.49f, 0.66f, -1.1f);

        script.PlayAudioClip(clips[5], 0, false);
        yield return new WaitForSeconds(5f);
        index = 7;
        Rings[2].SetActive(true);

    }
    /// <summary>
    /// Called 5 s after the watch tap. It clears any remaining timers and coroutines before the
    /// ending clip and sends ReGame true to the UI.
    /// </summary>
    void EndGame()
    {
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(clips[6], 0, false);

        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen) { screen.SendMessage("ReGame", true); };

    }
    /// <summary>
    /// Does the same work as EndRecord, for when the outer flow ends the recording instead of the
    /// 60 s timer.
    /// </summary>
    public override void Skill()
    {

        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen) { screen.SendMessage("Skill2", false); };
        if (screen) { screen.SendMessage("ProgressBar", false); };

        canClick = false;
        isSpeaking = true;
        Anim.Play("fk07_talk");
        huatong.gameObject.SetActive(false);
        script.PlayAudioClip(clips[1], 0, false);
        index = 2;
        CancelInvoke();
    }
    // 玩家失败要执行的恢复默认值的操作
    public override void ResetAll()
    {
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen) { screen.SendMessage("ReGame", false); };
        for (int i = 0; i < Rings.Length; i++)
        {
            Rings[i].SetActive(false);
        }
        huatong.gameObject.SetActive(false);
        police.SetActive(true);
        dianhua.SetActive(false);
        shoubiao.SetActive(false);
        map.SetActive(false);
        objs[1].SetActive(true);
        objs[5].SetActive(true);
        objs[11].SetActive(true);
        objs[12].SetActive(true);
        objs[13].SetActive(true);
        canClick = false;
        index = 0;
        FixedPostion.localPosition = PreFixedPos;
        Anim.Play("kaichang");
        Invoke("Question", 2.2f);
    }

    // 当成功或常识时，暂停视频
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        
        MoveModelToCamera follow = transform.parent.GetComponent<MoveModelToCamera>();
        if (follow) { follow.SetFix(fix); }
    }
}
