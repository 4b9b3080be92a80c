/*
 * Runs the same timed question-and-recording flow for another AR character, using particle
 * restarts and a fish tween for its three effects. The character pops up talking. After 3 seconds
 * Question swaps the cloud for a smoke effect, and StartRecord then opens a 60-second window
 * driven by Invoke timers. After EndRecord and a 5-second wait in Update, a tap on Box001 starts
 * the coroutine chain: a toy car, a swimming fish, then a spray of triangles, ending with a replay
 * request to the UI. Update reads the shared state integer for animation loops. ResetAll returns
 * every object, the fish and the camera anchor to their start.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class WindAR : ARLogicBase
{
    public AudioClip[] playVoice = new AudioClip[20] ;
    /// <summary>
    /// Gates tap handling in Update; it is set while recording and again after the wait that
    /// follows recording.
    /// </summary>
    private bool canClick=false;
    public GameObject Click;
    /// <summary>
    /// Values here: 0 start, 1 question, 2 recording, 3 awaiting a tap, 5 triangle spray; the
    /// coroutine and the fish tween also set 7 and 10, which no switch case handles.
    /// </summary>
    private int state=0;
    private Vector3 CameraPos;
    private bool IsRecive=false;
    /// <summary>
    /// Set by EndRecord; with timer it delays the Click hint and tap enabling by just over 5
    /// seconds.
    /// </summary>
    private bool SpeakIsOver=false;
    private float timer=0;
    public GameObject Toy_1;
    public GameObject HuaTong;
    public GameObject Star;
    public GameObject Starhb;
    public GameObject HuaBi;
    public GameObject Yan;
    public GameObject Yun;
    public GameObject YanY;
    public GameObject Toy_2;
    public GameObject yu;
    public GameObject shuidi;
    public GameObject FixdedPosition; //虚拟相机位置
    void Awake()
    {
        state=0;
        //音源组件初始化
        script=GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(playVoice[19],1,true);
        Toy_1.SetActive(false);
        Toy_2.SetActive(false);
        Star.SetActive(false);
        HuaTong.SetActive(false);
        Yan.SetActive(false);
        YanY.SetActive(false);
        shuidi.SetActive(false);
        yu.SetActive(false);
        // The cloud is the only effect shown at start; Question hides it.
        Yun.SetActive(true);
        Starhb.SetActive(false);
        // Captured before any phase moves the anchor, so EndRecord, ShowAnimation3 and ResetAll
        // can restore it.
        CameraPos=FixdedPosition.transform.localPosition;
        IsRecive=false;
        Click.SetActive(false);
    }
    void Start ()
    {
        state=0;
        canClick=false;
        Click.SetActive(false);
        //重置物体状态
        this.transform.localPosition=new Vector3(0,-0.1f,0);
        this.transform.localScale=new Vector3(1,0.1f,1);
        this.transform.DOLocalMoveY(0,1).SetEase(Ease.OutBack);
        this.transform.DOScaleY(1,1).SetEase(Ease.OutBack);
        this.GetComponent<Animation>().Play("talk_02");
        // Question fires after 3 seconds unless cancelled first.
        Invoke("Question",3);
    }
    //3.虚拟物体位置确定
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // Assumes a parent transform; the flag is forwarded only if the parent has a
        // MoveModelToCamera.
        MoveModelToCamera moveModelToCamera=transform.parent.GetComponent<MoveModelToCamera>();
        if(moveModelToCamera)moveModelToCamera.SetFix(fix);
    }
    // Update is called once per frame
    void Update()
    {
        #region 语音提示时间超过5秒，点击特效显示
        if(SpeakIsOver)
        {
            // On the first frame past 5 seconds the hint shows and taps are enabled; clearing the
            // flag makes this run once per EndRecord.
            timer+=Time.deltaTime;
            if(timer>5)
            {
                Click.SetActive(true);
                timer=0;
                canClick=true;
                SpeakIsOver=false;
            }
        }
        #endregion

        switch(state)
        {
            #region 语音提示----代替UI和回合，不写入背景音
            case 1://语音提示
                // In state 1, whenever talk_02 is not playing, the pose is sampled at 1.5 seconds
                // and the clip is played again.
                if(!this.GetComponent<Animation>().IsPlaying("talk_02"))
                {
                    AnimationReset("talk_02",1.5f);
                    this.GetComponent<Animation>().Play("talk_02");
                }
                //动画播放完毕----当语音用，判断语音播放开始
                break;
                #endregion
            case 2:
                break;
            case 3://第一次录制
                break;
            case 4:
                #region 技能3--游动
                if(!yu.transform.GetChild(0).GetComponent<Animation>().IsPlaying("Take 001"))
                {
                    yu.transform.GetChild(0).GetComponent<Animation>().IsPlaying("Take 001");
                    yu.transform.GetChild(1).GetComponent<Animation>().IsPlaying("Take 001");
                    yu.transform.GetChild(2).GetComponent<Animation>().IsPlaying("Take 001");
                    yu.transform.GetChild(3).GetComponent<Animation>().IsPlaying("Take 001");
                    yu.transform.GetChild(4).GetComponent<Animation>().IsPlaying("Take 001");
                }
                break;
            case 5://技能3--喷出三角形
                // In state 5, once rian_01 has stopped, san_01 plays and the water drops are
                // hidden; this repeats each frame until ShowAnimation3 sets state 7.
                if(!this.GetComponent<Animation>().IsPlaying("rian_01"))
                {
                    this.GetComponent<Animation>().Play("san_01");
                    shuidi.SetActive(false);
                }
                break;
                #endregion
            case 6:
                break;
        }
        #region 点击开始互动事件
        if(canClick)
        {
            // Accepts a mouse press or the first touch ending; the ray always comes from
            // Input.mousePosition.
            if(Input.GetMouseButtonDown(0)||(Input.touchCount>0&&Input.GetTouch(0).phase==TouchPhase.Ended))
            {
                Ray ray=Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if(Physics.Raycast(ray,out hit))
                {
                    // Called before the name check, so any hit during recording can trigger the
                    // prompt.
                    NoVoice();
                    if(hit.transform.name=="Box001")
                    {
                        
                        // Only a hit on Box001 in state 3 starts the chain; canClick is cleared so
                        // it cannot start twice.
                        if(state==3)
                        {
                            Click.SetActive(false);
                            canClick=false;
                            StartCoroutine("ShowAnimation1");
                        }
                    }
                }
            }
        }
        #endregion
    }
    #region 检测个人语音
    private void NoVoice()
    {
        
        // During recording with nothing received, plays prompt voice 1 and asks the UI for its
        // Skill2 prompt; reached from a tap or the 30-second timer.
        if(state==2&&(!IsRecive))
        {
            script.PlayAudioClip(playVoice[1],0,false);
            GameObject ARScreen=GameObject.Find("UIScreen(Clone)");
            if(ARScreen) ARScreen.SendMessage("Skill2",true);
        }
    }
    #endregion
    private void ReceiveVoice()
    {
        // EndRecord calls this only when IsRecive is already true.
        IsRecive=true;
        script.PlayAudioClip(playVoice[2],0,false);
        this.GetComponent<Animation>().Play("fa04_talk01");
    }
    public override void OnGameShow()
    {
        
    }
    #region 结束录制
    private void EndRecord()
    {
        state=3;
        //关闭UI个人语音提示
        GameObject ARScreen=GameObject.Find("UIScreen(Clone)");
        if(ARScreen)
        {
            ARScreen.SendMessage("Skill2",false);
            ARScreen.SendMessage("ProgressBar",false);
        }

        if(IsRecive)ReceiveVoice();
        //关闭花筒
        HuaTong.SetActive(false);
        //关闭星星特效
        PlayParticle(Star);
        FixdedPosition.transform.localPosition=CameraPos;
        this.GetComponent<Animation>().Play("talk_01");
        script.PlayAudioClip(playVoice[3],0,false);

        // Starts the 5-second wait in Update; taps stay off until it ends.
        SpeakIsOver=true;
        canClick=false;
    }
    #endregion
    /// <summary>
    /// Activates an inactive effect; if it is already active, Stop then Play restarts its
    /// ParticleSystem, which must sit on that same object.
    /// </summary>
    private void PlayParticle(GameObject se)
    {
        if(!se.activeSelf)
        {
            se.SetActive(true);
        }
        else{
            se.GetComponent<ParticleSystem>().Stop();
            se.GetComponent<ParticleSystem>().Play();
        }
    }
    #region 话题提问
    private void Question()
    {
        // Hides the cloud and plays the smoke, clears pending timers, enters state 1 and schedules
        // StartRecord 12 seconds later.
        Yun.SetActive(false);
        PlayParticle(YanY);
        CancelInvoke();
        state=1;
        //播放动画
        this.GetComponent<Animation>().Play("talk_01");
        //播放声音
        script.PlayAudioClip(playVoice[0],0,false);
        //触发个人语音录制指令
        Invoke("StartRecord",12);
    }
    #endregion
    #region 开始倒数计时
    private void StartRecord()
    {
        //状态改变，激活UI
        state=2;
        canClick=true;
        HuaTong.SetActive(true);
        PlayParticle(Star);
        PlayParticle(Starhb);
        // Hidden for the rest of the round; only ResetAll shows it again.
        HuaBi.SetActive(false);
        FixdedPosition.transform.localPosition=new Vector3(0,0.7f,-1);
        this.GetComponent<Animation>().Play("gave_01");
        GameObject ARScreen=GameObject.Find("UIScreen(Clone)");
        if(ARScreen)
        {
            ARScreen.SendMessage("ProgressBar",true);
        }
        // Timeline from this call: NoVoice at 30 s, TimeDown at 54 s, EndRecord at 60 s, unless
        // Skill ends recording early and cancels them.
        Invoke("NoVoice",30);
        //60秒结束,调用结束录制指令
        Invoke("EndRecord",60);
        Invoke("TimeDown",54);
    }
    #endregion
    #region 倒计时提醒
    private void TimeDown()
    {
        // Scheduled 54 seconds into recording, 6 seconds before EndRecord.
        script.PlayAudioClip(playVoice[15],0,false);
    }
    #endregion
    #region 技能1--出现玩具车
    /// <summary>
    /// Chain timing: 7 s here (1 + 6), 9 s in ShowAnimation2, 9.5 s in ShowAnimation3, then EndGame
    /// 2 s later.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        Click.SetActive(false);
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(playVoice[5],0,false);
        // The star effect restarts when the car appears and again when it leaves.
        Toy_1.SetActive(true);PlayParticle(Star);
        this.GetComponent<Animation>().Play("talk_03");
        yield return new WaitForSeconds(6);
        PlayParticle(Star);
        Toy_1.SetActive(false);
        //技能2
        StartCoroutine("ShowAnimation2");
    }
    #endregion
    #region 技能2--弹出鱼
    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(1);
        this.GetComponent<Animation>().Play("talk_01");
        //播放声音
        script.PlayAudioClip(playVoice[6],0,false);
        yield return new WaitForSeconds(3);
        yu.SetActive(true);
        //鱼转场后鱼消失，角色转状态
        yu.transform.DOLocalMoveX(-1,5).OnComplete(() => {
              state=10;
            yu.SetActive(false);
         });
        this.GetComponent<Animation>().Play("swimming_01");
        yield return new WaitForSeconds(5);
        //技能3
        StartCoroutine("ShowAnimation3");
    }
    #endregion
    #region 技能3--喷出三角形
    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1);
        // Moves the camera anchor for the triangle spray; ResetAll restores it.
        FixdedPosition.transform.localPosition=new Vector3(0,0.951f,-1.464f);
        //播放声音
        script.PlayAudioClip(playVoice[7],0,false);
        this.GetComponent<Animation>().Play("talk_03");
        yield return new WaitForSeconds(3);
        //激活三角形
        Toy_2.SetActive(true);
        shuidi.SetActive(true);
        this.GetComponent<Animation>().Play("rian_01");
        // Enables the state 5 branch in Update, which switches to san_01 once rian_01 ends.
        state=5;
        yield return new WaitForSeconds(5.5f);
        Toy_2.SetActive(false);   
        PlayParticle(Yan);
        // EndGame runs 2 seconds later; state 7 stops the state 5 branch.
        Invoke("EndGame",2);
        state=7;
    }
    #endregion
    /// <summary>
    /// Poses the model at the given clip time: enabling the state lets Sample apply that frame, and
    /// disabling it leaves the pose without playback.
    /// </summary>
    private void AnimationReset(string name ,float time)
    {
        this.GetComponent<Animation>()[name].time=time;
        this.GetComponent<Animation>()[name].enabled=true;
        this.GetComponent<Animation>().Sample();
        this.GetComponent<Animation>()[name].enabled=false;
    }
    /// <summary>
    /// 技能
    /// </summary>
    public override void Skill()
    {
       // Ends recording at once; the CancelInvoke after it removes the pending NoVoice, TimeDown
       // and EndRecord calls.
       EndRecord();
       CancelInvoke();
    }

    private void EndGame()
    {
        // Drops all pending timers and coroutines before the UI is asked to offer a replay.
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(playVoice[9],0,false);
        GameObject ARScreen=GameObject.Find("UIScreen(Clone)");
        if(ARScreen)
        {
            ARScreen.SendMessage("ReGame",true);
        }
    }
    /// <summary>
    /// Returns every effect and the camera anchor to their start, cancels timers and coroutines,
    /// enters state 0 and schedules Question after 3 seconds as Start does.
    /// </summary>
    public override void ResetAll()
    {
        GameObject ARScreen=GameObject.Find("UIScreen(Clone)");
        if(ARScreen)
        {
            ARScreen.SendMessage("ReGame",false);
        }
        FixdedPosition.transform.localPosition=CameraPos;
        Toy_1.SetActive(false);
        Toy_2.SetActive(false);
        Star.SetActive(false);
        HuaTong.SetActive(false);
        Yan.SetActive(false);
        Starhb.SetActive(false);
        // Restores the object that StartRecord hid.
        HuaBi.SetActive(true);
        YanY.SetActive(false);
        Yun.SetActive(true);
        Click.SetActive(false);
        yu.SetActive(false);
        // Puts the fish back at its start so the tween in ShowAnimation2 moves it from here again.
        yu.transform.localPosition=new Vector3(1,0.56f,-0.67f);
        CancelInvoke();
        StopAllCoroutines();
        state=0;
        canClick=false;
        this.GetComponent<Animation>().Play("talk_02");
        Invoke("Question",3);
        IsRecive=false;
    }

}
