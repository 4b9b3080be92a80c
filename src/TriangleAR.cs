/*
 * Runs a timed AR character sequence. The character pops up and dances, then asks a question and
 * opens a 60-second recording window. It then waits for a tap on itself to play three chained toy
 * and camera effects, and finally hands a replay request to the UI. Invoke timers and coroutines
 * drive the progress, while Update reads the shared state integer to pick animations and to gate
 * the tap. The FixdedPosition camera anchor is moved for each phase and restored from CameraPos,
 * which Awake captures once. ResetAll cancels every timer and coroutine and restarts the cycle
 * from the question.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
public class TriangleAR : ARLogicBase
{
    public AudioClip[] playVoice = new AudioClip[20] ;
    /// <summary>
    /// Gates tap handling in Update; it is set while recording and again after the wait that
    /// follows recording.
    /// </summary>
    private bool canClick=false;
    public GameObject Click;
    /// <summary>
    /// Values used here: 0 pop-up dance, 4 and 5 intro animation chain, 1 question, 2 recording, 3
    /// recording finished and awaiting a tap on the character.
    /// </summary>
    private int state=0;
    private Vector3 CameraPos;
    private bool IsRecive=false;
    /// <summary>
    /// Set by EndRecord; together with timer it makes Update wait just over 5 seconds before
    /// showing the Click hint and enabling taps.
    /// </summary>
    private bool SpeakIsOver=false;
    private float timer=0;
    public GameObject Toy_1;
    public GameObject Toy_2;
    public GameObject Toy_3;
    public GameObject Toy_4;
    public GameObject huatong;
    public GameObject stareffect;
    public GameObject FixdedPosition; //虚拟相机位置
    void Awake()
    {
        state=0;
        //音源组件初始化
        script=GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(playVoice[19],1,true);
        Toy_1.SetActive(false);
        Toy_2.SetActive(false);
        Toy_3.SetActive(false);
        Toy_4.SetActive(false);
        stareffect.SetActive(false);
        // Captured before any phase moves the anchor, so EndRecord, ShowAnimation3 and ResetAll
        // can return it to this local position.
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
        huatong.SetActive(false);
        this.GetComponent<Animation>().Play("fk04_wudao01");
        // Question fires after 10 seconds unless a CancelInvoke or ResetAll drops it first.
        Invoke("Question",10);
    }
    //3.虚拟物体位置确定
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // Assumes the object has a parent transform; the fix flag is forwarded only if that parent
        // carries a MoveModelToCamera.
        MoveModelToCamera moveModelToCamera=transform.parent.GetComponent<MoveModelToCamera>();
        if(moveModelToCamera)moveModelToCamera.SetFix(fix);
    }
    // Update is called once per frame
    void Update()
    {
        #region 语音提示时间超过5秒，点击特效显示
        if(SpeakIsOver)
        {
            // Accumulates frame time; on the first frame past 5 seconds the hint appears, taps are
            // enabled and the flag clears, so this runs once per EndRecord.
            timer+=Time.deltaTime;
            if(timer>5)
            {
                Click.SetActive(true);
                timer=0;
                SpeakIsOver=false;
                canClick=true;
            }
        }
        #endregion

        switch(state)
        {
            case 0://初始
                #region 触发动作
                // If the intro dance has stopped, it is started again and state moves to 4; case 4
                // waits for that run to end before the spin, and case 5 follows with the exit
                // clip.
                if(!this.GetComponent<Animation>().IsPlaying("fk04_wudao01"))
                {
                    this.GetComponent<Animation>().Play("fk04_wudao01");
                    state=4;//待机动作
                }
                break;
                #endregion
            case 1://提问
                #region 提问动作
                if(!this.GetComponent<Animation>().IsPlaying("fa04_talk01"))
                {
                    
                }
                break;
                #endregion
            case 2://触发语音
                #region 语音动作
                // While recording, each time the clip stops, the pose is sampled at 1 second and
                // the clip is played again.
                if(!this.GetComponent<Animation>().IsPlaying("fa04_dihuatong01"))
                {
                    AnimationReset("fa04_dihuatong01",1);
                    this.GetComponent<Animation>().Play("fa04_dihuatong01");
                }
                break;
                #endregion
            case 3:
                break;
            case 4:
                #region 初始触发动作
                if(!this.GetComponent<Animation>().IsPlaying("fk04_wudao01"))
                {
                    this.GetComponent<Animation>().Play("fk04_xuanzhuan01");
                    state=5;//退出动作
                }
                break;
            case 5:
                if(!this.GetComponent<Animation>().IsPlaying("fk04_xuanzhuan01"))
                {
                    this.GetComponent<Animation>().Play("fk04_chuchang01");
                }
                break;
                #endregion
            case 6:
                break;
        }
        // Whenever no clip at all is playing, the idle clip starts so the character does not stand
        // frozen.
        if(!this.GetComponent<Animation>().isPlaying)
        {
            this.GetComponent<Animation>().Play("fa04_idel01");
        }

        if(Toy_3.activeSelf)
        {
            Toy_3.GetComponent<Animation>().Play("fk04_piao01");
        }

        #region 点击开始互动事件
        if(canClick)
        {
            // Accepts a mouse press or the first touch ending; in both cases the ray is built from
            // Input.mousePosition.
            if(Input.GetMouseButtonDown(0)||(Input.touchCount>0&&Input.GetTouch(0).phase==TouchPhase.Ended))
            {
                Ray ray=Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if(Physics.Raycast(ray,out hit))
                {
                    // Only a hit on miaoxiaomei_01 while state is 3 starts the effect chain;
                    // clearing canClick first keeps repeated taps from starting it twice.
                    if(hit.transform.name=="miaoxiaomei_01")
                    {
                        if(state==3)
                        {
                            Click.SetActive(false);
                            canClick=false;
                            StartCoroutine("ShowAnimation1");
                        }
                    }
                    // Runs for any hit, but NoVoice acts only during recording.
                    NoVoice();
                }
            }
        }
        #endregion
    }
    #region 检测个人语音
    private void NoVoice()
    {
        
        // During recording with nothing received, plays prompt voice 1 and asks the UI for its
        // Skill2 prompt; reached from a tap or from the 30-second timer.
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
    #region 倒计时提醒
    private void TimeDown()
    {
        // Scheduled 54 seconds into recording, 6 seconds before EndRecord.
        script.PlayAudioClip(playVoice[15],0,false);
    }
    #endregion
    #region 结束录制
    private void EndRecord()
    {
        // State 3 lets a tap on the character start ShowAnimation1 once Update re-enables clicks.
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
        huatong.SetActive(false);
        //关闭星星特效
        stareffect.SetActive(false);
        // Turning the effect off and on again restarts it.
        stareffect.SetActive(true);
        FixdedPosition.transform.localPosition=CameraPos;
        this.GetComponent<Animation>().Play("fa04_idel02");
        script.PlayAudioClip(playVoice[3],0,false);
        // Starts the 5-second wait in Update; canClick stays false until it ends.
        SpeakIsOver=true;
        canClick=false;
    }
    #endregion
    #region 话题提问
    private void Question()
    {
        // Clears any other pending timers so the question phase starts from a clean schedule, then
        // moves to state 1 and schedules StartRecord 12 seconds later.
        CancelInvoke();
        state=1;
        //播放动画
        this.GetComponent<Animation>().Play("fa04_talk01");
        //播放声音
        script.PlayAudioClip(playVoice[0],0,false);
        //触发个人语音录制指令
        Invoke("StartRecord",12);
    }
    #endregion
    #region 开始倒数计时
    private void StartRecord()
    {
        //激活UI
        state=2;
        canClick=true;
        huatong.SetActive(true);
        stareffect.SetActive(true);
        // Brings the camera anchor closer for the recording view; EndRecord restores it.
        FixdedPosition.transform.localPosition=new Vector3(0,0.7f,-1);
        GameObject ARScreen=GameObject.Find("UIScreen(Clone)");
        if(ARScreen)
        {
            ARScreen.SendMessage("ProgressBar",true);
        }
        this.GetComponent<Animation>().Play("fa04_dihuatong01");
        // Timeline from this call: NoVoice at 30 s, TimeDown at 54 s, EndRecord at 60 s; Skill
        // ends the window early by calling EndRecord and cancelling these.
        Invoke("NoVoice",30);
        //60秒结束,调用结束录制指令
        Invoke("EndRecord",60);
        Invoke("TimeDown",54);
    }
    #endregion
    #region 技能1--弧线抛出玩具
    /// <summary>
    /// Chain timing: this coroutine takes 7.5 s (1 + 5 + 1.5), ShowAnimation2 takes 5 s,
    /// ShowAnimation3 takes 7 s, then EndGame follows 9 s later.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        Click.SetActive(false);
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(playVoice[5],0,false);
        this.GetComponent<Animation>().Play("fk04_xuanzhuan01");
        Toy_1.SetActive(true);
        Toy_2.SetActive(true);
        yield return new WaitForSeconds(5);
        this.GetComponent<Animation>().Play("fk04_dajian01");
        yield return new WaitForSeconds(1.5f);
        Toy_1.SetActive(false);
        Toy_2.SetActive(false);
        //技能2
        StartCoroutine("ShowAnimation2");
    }
    #endregion
    #region 技能2--弹射飞机
    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(playVoice[6],0,false);
        this.GetComponent<Animation>().Play("fk04_xuanzhuan01");
        // Pulls the camera anchor back to frame Toy_3; ShowAnimation3 restores CameraPos.
        FixdedPosition.transform.localPosition=new Vector3(0,1.788f,-3.701f);
        yield return new WaitForSeconds(1);
        Toy_3.SetActive(true);
        yield return new WaitForSeconds(3);
        //技能3
        StartCoroutine("ShowAnimation3");
    }
    #endregion
    #region 技能3--飞天
    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1);
        Toy_3.SetActive(false);
        Toy_4.SetActive(true);
        this.GetComponent<Animation>().Play("fk04_xuanzhuan01");
        FixdedPosition.transform.localPosition=CameraPos;
        script.PlayAudioClip(playVoice[7],0,false);
        yield return new WaitForSeconds(3);
        this.GetComponent<Animation>().Play("fk04_tian01");
        script.PlayAudioClip(playVoice[10],0,false);
        yield return new WaitForSeconds(3);
        Toy_4.SetActive(false);
        stareffect.SetActive(false);
        stareffect.SetActive(true);
        // EndGame runs 9 seconds later unless ResetAll cancels it first.
        Invoke("EndGame",9);
        script.PlayAudioClip(playVoice[8],0,false);
        this.GetComponent<Animation>().Play("fa04_talk01");
    }
    #endregion
    /// <summary>
    /// Poses the model at the given time of the named clip: enabling the state lets Sample apply
    /// that frame, and disabling it again leaves the pose without the clip advancing.
    /// </summary>
    private void AnimationReset(string name ,float time)
    {
        this.GetComponent<Animation>()[name].time=time;
        this.GetComponent<Animation>()[name].enabled=true;
        this.GetComponent<Animation>().Sample();
        this.GetComponent<Animation>()[name].enabled=false;
    }
    private void EndGame()
    {
        // Drops all pending timers and coroutines before the UI is asked to offer a replay.
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(playVoice[9],0,false);
        this.GetComponent<Animation>().Play("fa04_idel01");
        GameObject ARScreen=GameObject.Find("UIScreen(Clone)");
        if(ARScreen)
        {
            ARScreen.SendMessage("ReGame",true);
        }
    }
        /// <summary>
        /// 技能
        /// </summary>
    public override void Skill()
    {
       // Ends recording at once; the CancelInvoke after it removes the pending NoVoice, TimeDown
       // and EndRecord calls so they cannot fire later.
       EndRecord();
       CancelInvoke();
    }

    /// <summary>
    /// Hides every effect, restores the camera anchor, cancels timers and coroutines and returns to
    /// state 0, with the question 8 seconds later instead of the 10 seconds Start uses.
    /// </summary>
    public override void ResetAll()
    {
        GameObject ARScreen=GameObject.Find("UIScreen(Clone)");
        if(ARScreen)
        {
            ARScreen.SendMessage("ReGame",false);
        }
        Toy_1.SetActive(false);
        Toy_2.SetActive(false);
        Toy_3.SetActive(false);
        Toy_4.SetActive(false);
        Click.SetActive(false);
        huatong.SetActive(false);
        stareffect.SetActive(false);
        FixdedPosition.transform.localPosition=CameraPos;
        CancelInvoke();
        StopAllCoroutines();
        state=0;
        canClick=false;
        this.GetComponent<Animation>().Play("fk04_wudao01");
        Invoke("Question",8);
        IsRecive=false;
    }
}
