/*
 * Runs one timed AR scene: the model rises in, asks a question, opens a 60-second recording
 * window, then plays a reply. Once the reply ends, a ring appears. A tap on "Box001" then starts a
 * sequence in which the model runs, returns, and is replaced by other objects. index, canClick,
 * isSpeaking and isRun hold the stage and are read in Update each frame. Invoke timers and
 * coroutines started by name move between stages, and EndRecord, whether reached from its timer or
 * through Skill, cancels the pending timers. The UI object is reached by name through SendMessage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class AR02_11Birthday : ARLogicBase {

    public GameObject Ring;
    /// <summary>
    /// Awake reads clips[8] and NoVoice reads clips[9], so at least ten clips are needed.
    /// </summary>
    public AudioClip[] clips;
    public GameObject huaTong;

    private GameObject fengChe;
    private GameObject huaBi;
    private GameObject cloud;
    private GameObject baYinHe;
    private GameObject clock;
    private Animator MaiKeHou;
    private Transform FixedPostion;
    private Vector3 PreFixedPos;
    private Vector3 maiKeHouPos;

    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        //youLeShiKe
        script.PlayAudioClip(clips[8], 1, true);
        // These paths must exist under this object, or Awake throws on .gameObject or on the
        // Animator lookup.
        fengChe = transform.Find("fk02_11/fk02_11_01").gameObject;
        huaBi = transform.Find("fk02_11/huabi_01").gameObject;
        cloud = transform.Find("fk02_11/clound_02").gameObject;
        MaiKeHou = transform.Find("fk02_11").GetComponent<Animator>();
        // The model's start position is saved because the run sequence moves it; ShowAnimation2
        // and ResetAll put it back.
        maiKeHouPos = MaiKeHou.transform.localPosition;
        baYinHe = transform.Find("fk02_11_bayinhe").gameObject;
        clock = transform.Find("fk02_11_zhongbiao").gameObject;
        // The grandparent must have a child named exactly this; its position is saved for
        // ResetAll.
        FixedPostion = transform.parent.parent.Find("FixdedPosition");
        PreFixedPos = FixedPostion.localPosition;
    }

    bool canClick = false;
    bool isSpeaking = false;
    int index = 0;
    /// <summary>
    /// While true, Update moves the model each frame.
    /// </summary>
    bool isRun = false;

    
	void Start () {
        canClick = false;
        Ring.SetActive(false);
        huaTong.SetActive(false);
        fengChe.SetActive(false);
        baYinHe.SetActive(false);
        clock.SetActive(false);
        // The scene starts 0.1 lower and at a tenth of its height, then tweens to y 0 and full
        // height over 1 s with an OutBack overshoot.
        transform.localPosition = new Vector3(0f, -0.1f, 0f);
        transform.localScale = new Vector3(1f, 0.1f, 1f);
        transform.DOLocalMoveY(0f, 1f).SetEase(Ease.OutBack);
        transform.DOScaleY(1f, 1f).SetEase(Ease.OutBack);
        MaiKeHou.Play("talk01");
        Invoke("Question", 3.33f);
    }

    void Question()
    {
        //吹蜡烛是我最喜欢的环节因为……记得那个我刷成彩色的带你到小区游乐场玩的幸福时刻吗
        cloud.SetActive(false);
        huaBi.SetActive(false);
        cloud.SetActive(false);
        script.PlayAudioClip(clips[0], 0, false);
        // The question clip gets 11 s before recording opens.
        Invoke("StartRecord", 11f);
    }

    void StartRecord()
    {
        huaTong.SetActive(true);
        canClick = true;
        MaiKeHou.Play("dihuatong");
        GameObject go = GameObject.Find("UIScreen(Clone)");
        if(go)
        go.SendMessage("ProgressBar", true);
        // Counted from here, the prompt plays at 30 s, the warning at 54 s and the close at 60 s,
        // unless an earlier Skill call cancels them.
        Invoke("NoVoice", 30f);
        Invoke("EndRecord", 60f);
        Invoke("TimeDown", 54f);
    }

    public void NoVoice()
    {
        //让子女按下按钮说……虽然我的记忆能力在固退化退化，但……还记得……你的成长足迹是最安心的植食
        script.PlayAudioClip(clips[9], 0, false);
        GameObject go = GameObject.Find("UIScreen(Clone)");
        if (go)
            go.SendMessage("Skill2", true);
    }

    /// <summary>
    /// Ends recording: hides the microphone and UI bars, plays reply clips[1], and sets index 2 and
    /// isSpeaking so that Update shows the ring once the reply clip stops.
    /// </summary>
    void EndRecord()
    {
        
        GameObject go = GameObject.Find("UIScreen(Clone)");
        if(go)
        {
            go.SendMessage("Skill2", false);
            go.SendMessage("ProgressBar", false);
        }
        MaiKeHou.Play("talk02");
        huaTong.SetActive(false);
        canClick = false;
        isSpeaking = true;
        script.PlayAudioClip(clips[1], 0, false);
        index = 2;
        CancelInvoke();
    }

    void TimeDown()
    {
        script.PlayAudioClip(clips[7], 0, false);
    }
	// Update is called once per frame
	void Update () {
        if(isSpeaking)
        {
            // This waits until the clip played with index 0 has finished; the ring then appears
            // and taps are accepted.
            if(!script.IsPlaying(0))
            {
                //飞环
                Ring.SetActive(true);
                isSpeaking = false;
                canClick = true;
            }
        }

        if(Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if(Physics.Raycast(ray,out hit))
            {
                if(hit.transform.name == "Box001" && canClick)
                {
                    // The index 2 check comes first, and it sets index to 3, so the index 0 branch
                    // below cannot also fire on the same tap.
                    if(index == 2)
                    {
                        //点中飞环
                        Ring.SetActive(false);
                        StartCoroutine("ShowAnimation1");
                        index = 3;
                    }

                    // A tap during recording only sends Skill2 to the UI and moves to 1, so repeat
                    // taps in the window have no effect.
                    if(index == 0)
                    {
                        GameObject go = GameObject.Find("UIScreen(Clone)");
                        if (go)
                            go.SendMessage("Skill2", true);
                        index = 1;
                    }
                }
            }
        }

        if(isRun)
        {
            // The model moves 0.5 units per second along this object's right axis, so the 3 s run
            // in ShowAnimation2 moves it about 1.5 units.
            MaiKeHou.transform.localPosition += transform.right * Time.deltaTime * 0.5f;
        }
    }

    IEnumerator ShowAnimation1()
    {
        yield return new WaitForSeconds(1f);
        //哇好喜欢你的冰雪奇缘主题蛋糕
        script.PlayAudioClip(clips[3], 0, false);
        yield return new WaitForSeconds(3f);
        fengChe.SetActive(true);
        //跟着小公主一起去游乐场度过了一个快乐的生日
        MaiKeHou.transform.localPosition = new Vector3(-0.86f, 0f, 0.92f);
        MaiKeHou.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
        MaiKeHou.Play("run");
        isRun = true;
        StartCoroutine("ShowAnimation2");
    }

    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(3f);
        MaiKeHou.Play("talk02");
        isRun = false;
        fengChe.SetActive(false);
        //祝福你祝福你，祝福你，生活从今天开始由你做主
        script.PlayAudioClip(clips[4], 0, false);
        MaiKeHou.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        // The start rotation and position are restored once the run stops.
        MaiKeHou.transform.localPosition = maiKeHouPos;
        MaiKeHou.Play("look");
        clock.SetActive(true);
        yield return new WaitForSeconds(3f);
        //好时光永流传，时时刻刻都是幸福的，慢
        StartCoroutine("ShowAnimation3");
    }

    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1f);
        script.PlayAudioClip(clips[5], 0, false);
        clock.SetActive(false);
        MaiKeHou.gameObject.SetActive(false);
        MaiKeHou.Stop();
        baYinHe.SetActive(true);
        // From the tap, the sequence takes 1 + 3 + 3 + 3 + 1 + 5 = 16 s before EndGame.
        Invoke("EndGame", 5f);
    }

    void EndGame()
    {
        CancelInvoke();
        // Leftover timers and coroutines are cleared before the closing clip and the end message
        // to the UI.
        StopAllCoroutines();
        //游戏结束
        script.PlayAudioClip(clips[6], 0, false);
        GameObject go = GameObject.Find("UIScreen(Clone)");
        if (go)
            go.SendMessage("ReGame", true);
    }
    

    public override void Skill()
    {
        EndRecord();
    }

    //重播
    public override void ResetAll()
    {
        // Restores the pre-question state: it shows the cloud and huaBi that Question hides, turns
        // the model to −180° about Y, and queues Question again after the same 3.33 s as Start.
        GameObject go = GameObject.Find("UIScreen(Clone)");
        if (go)
            go.SendMessage("ReGame", false);
        baYinHe.SetActive(false);
        clock.SetActive(false);
        MaiKeHou.transform.localPosition = maiKeHouPos;
        MaiKeHou.gameObject.SetActive(true);
        MaiKeHou.transform.localRotation = Quaternion.Euler(0f, -180f, 0f);
        cloud.SetActive(true);
        huaBi.SetActive(true);
        Ring.SetActive(false);
        canClick = false;
        index = 0;
        FixedPostion.localPosition = PreFixedPos;
        MaiKeHou.Play("talk01");
        Invoke("Question", 3.33f);
    }

    public override void SetObjFix(bool fix)
    {
        // The base state is set first; the parent's MoveModelToCamera, if there is one, is then
        // given the same flag.
        base.SetObjFix(fix);
        MoveModelToCamera p = transform.parent.GetComponent<MoveModelToCamera>();
        if (p)
        {
            p.SetFix(fix);
        }
    }
}
