/*
 * Runs a timed AR card sequence as a small state machine: an intro line, a listening window, a box
 * the user taps, and three chained cutscenes that end by asking the UI to offer a replay. Invoke
 * timers and coroutines move it forward. Update loops certain clips for the current state and only
 * handles taps while canClick is set. Camera moves go through FixdedPosition, whose starting local
 * pose is saved in Awake so ResetAll can restore it. UI steps are sent by SendMessage to an object
 * found by the name UIScreen(Clone), and each step is skipped when that object is absent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using EasyAR;

/// <summary>
/// 友谊卡的AR逻辑
/// </summary>
public class FriendsAR : ARLogicBase
{
    /// <summary>
    /// 触屏开始交互
    /// </summary>
    public GameObject Click;
    /// <summary>
    /// 相机的初始位置
    /// </summary>
    Vector3 CameraPos;
    /// <summary>
    /// 相机的初始角度
    /// </summary>
    Vector3 CameraRot;

    /// <summary>
    /// 声音列表
    /// </summary>
    public AudioClip[] playVoice = new AudioClip[20];
    /// <summary>
    /// 检测器，判断上一段动画时间是否已经完结
    /// </summary>
    bool canClick = false;
    /// <summary>
    /// 阶段判断
    /// </summary>
    int state = 0;
    /// <summary>
    /// 对话设定
    /// </summary>
    bool IsRecive = false;
    /// <summary>
    /// 说话已完毕，等待选择
    /// </summary>
    bool SpeakIsOver = false;
    /// <summary>
    /// 等待计时
    /// </summary>
    float timer = 0;
    /// <summary>
    /// 足球
    /// </summary>
    public GameObject ball;
    /// <summary>
    /// 地板
    /// </summary>
    public GameObject floor;
    /// <summary>
    /// 土妹妹的模型
    /// </summary>
    public GameObject tumeimei;
    /// <summary>
    /// 猪小胖的模型
    /// </summary>
    public GameObject zhuxiaopang;
    /// <summary>
    /// 跳进画笔
    /// </summary>
    public GameObject HuaBi;
    /// <summary>
    /// 盒子的最终被取代对象
    /// </summary>
    GameObject houzi;
    /// <summary>
    /// 星星特效
    /// </summary>
    public GameObject Star;
    /// <summary>
    /// 位置1
    /// </summary>
    public Transform POS1;
    /// <summary>
    /// 位置2
    /// </summary>
    public Transform POS2;
    /// <summary>
    /// 花童特效
    /// </summary>
    public GameObject HuaTong;
    /// <summary>
    /// 云朵
    /// </summary>
    public GameObject yun;
    /// <summary>
    /// 烟雾
    /// </summary>
    public GameObject yan;
    /// <summary>
    /// 星星+画笔
    /// </summary>
    public GameObject StarHB;
    /// <summary>
    /// 镜头缩放出来的场景
    /// </summary>
    public GameObject Scene;
    /// <summary>
    /// 摄像机的Transform
    /// </summary>
    public GameObject FixdedPosition;
    /// <summary>
    /// 土妹妹的星星
    /// </summary>
    public GameObject StarEffect;

    void Awake()
    {
        state = 0;
        // GameObject.Find returns null when no object named ARVoice exists, so that object must be
        // in the scene before this component wakes.
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(playVoice[19], 1, true);
        houzi = transform.Find("Box001").gameObject;
        zhuxiaopang.SetActive(false);
        yan.SetActive(false);
        Star.SetActive(false);
        HuaTong.SetActive(false);
        StarHB.SetActive(false);
        tumeimei.SetActive(false);
        StarEffect.SetActive(false);
        floor.SetActive(false);
        ball.SetActive(false);
        // The camera's local pose is captured here, before any tween moves it; EndRecord and
        // ResetAll restore from these values.
        CameraRot = FixdedPosition.transform.localEulerAngles;
        CameraPos = FixdedPosition.transform.localPosition;
        IsRecive = false;
        Click.SetActive(false);
    }

    void Start()
    {
        state = 0;
        canClick = false;
        Click.SetActive(false);
        // Starts squashed (scale Y 0.1) just below its rest point. It then grows to Y 0 and scale
        // 1 over one second, and OutBack makes it overshoot slightly before settling.
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1).SetEase(Ease.OutBack);
        GetComponent<Animation>().Play("talk_02");
        // Question runs three seconds later and starts the state 1 to state 3 chain; ResetAll
        // schedules it the same way.
        Invoke("Question", 3);
    }

    /// <summary>
    /// 固定模型
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // transform.parent is used without a null check, so this object needs a parent; the fix
        // flag is only forwarded when the parent has a MoveModelToCamera.
        MoveModelToCamera moveModelToCamera = transform.parent.GetComponent<MoveModelToCamera>();
        if (moveModelToCamera)
        {
            moveModelToCamera.SetFix(fix);
        }
    }

    void Update()
    {
        //等待计时
        if (SpeakIsOver)
        {
            timer += Time.deltaTime;
            // SpeakIsOver is set only by EndRecord, so this is a five-second pause after the
            // closing line before taps are enabled again. The flag is cleared so the delay fires
            // once.
            if (timer > 5)//如果超过某个时间
            {
                //触发全局的触点监听器
                Click.SetActive(true);
                timer = 0;
                SpeakIsOver = false;
                canClick = true;

            }
        }
        //不同的阶段
        switch (state)
        {
            // While state is 1, any frame where talk_02 is not playing samples talk_02 at 1.5
            // seconds and plays it again.
            case 1:
                if (!GetComponent<Animation>().IsPlaying("talk_02"))
                {
                    AnimationReset("talk_02", 1.5f);
                    GetComponent<Animation>().Play("talk_02");
                }
                break;
            case 2:            
                break;
            case 3:
                break;
            case 4:
                // State 4 is set for six seconds inside ShowAnimation2, and the run clip is
                // restarted whenever it stops; ShowAnimation2 sets state to -1 to end the loop.
                if (!Scene.GetComponent<Animation>().IsPlaying("fk11_tumeimei_run"))
                {
                    Scene.GetComponent<Animation>().Play("fk11_tumeimei_run");
                }
                break;
            case 5:
                break;
            case 6:
                break;
        }

        if (canClick)
        {
            Ray ray;
            RaycastHit hit;
            //当鼠标按下或触点抬起时触发射线
            if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                //从屏幕射向AR场景
                ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                // The ray uses Input.mousePosition even for a touch, and any collider hit counts
                // as a tap for NoVoice, not only the box.
                if (Physics.Raycast(ray, out hit))
                {
                    NoVoice();
                    //如果接触到点击物体
                    if (hit.transform.name == "Box001")
                    {
                        //当整轮对话都完成时,点击盒子开始购进过场动画
                        if (state == 3)
                        {
                            // Taps are disabled before the coroutine starts, so a second tap on
                            // the box cannot start the cutscene twice.
                            Click.SetActive(false);
                            canClick = false;
                            StartCoroutine("ShowAnimation1");
                            
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 当玩家没有说话时触发
    /// </summary>
    void NoVoice()
    {
        // This acts only in the listening phase and only while no speech has been received. It is
        // reached both by the 30-second Invoke from StartRecord and by a tap during state 2.
        if (state == 2 && !IsRecive)
        {
            script.PlayAudioClip(playVoice[1], 0, false);
            GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
            if (uiScreen)
            {
                uiScreen.SendMessage("Skill2", true);
            }

        }
    }

    /// <summary>
    /// 当玩家说话时触发，动态改变后续台词
    /// </summary>
    void ReceiveVoice()
    {
        // Marking speech as received stops NoVoice from prompting again and makes EndRecord call
        // this again to replay the response.
        IsRecive = true;
        script.PlayAudioClip(playVoice[2], 0, false);
        GetComponent<Animation>().Play("fa04_talk01");
    }

    public override void OnGameShow()
    {

    }

    /// <summary>
    /// 关闭录音监听后后续的动态变化
    /// </summary>
    void EndRecord()
    {
        // State 3 is the only state in which a tap on Box001 starts ShowAnimation1.
        state = 3;
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("Skill2", false);
            uiScreen.SendMessage("ProgressBar", false);
        }
        if (IsRecive)
        {
            ReceiveVoice();
        }
        HuaTong.SetActive(false);
        PlayParticle(Star);
        // Only the position is restored; StartRecord changed only the position, so the rotation is
        // still the saved one.
        FixdedPosition.transform.localPosition = CameraPos;
        GetComponent<Animation>().Play("talk_01");
        script.PlayAudioClip(playVoice[3], 0, false);
        // canClick stays false until Update's five-second timer sees SpeakIsOver and re-enables
        // taps.
        SpeakIsOver = true;
        canClick = false;

    }

    /// <summary>
    /// 播放特效
    /// </summary>
    void PlayParticle (GameObject se)
    {
        // An inactive effect is switched on. An active one is stopped and replayed, which needs a
        // ParticleSystem on the object.
        if (!se.activeSelf)
        {
            se.SetActive(true);
        }
        else
        {
            se.GetComponent<ParticleSystem>().Stop();
            se.GetComponent<ParticleSystem>().Play();
        }
    }

    /// <summary>
    /// 发出游戏交互语音
    /// </summary>
    void Question()
    {
        yun.SetActive(false);
        PlayParticle(yan);
        // Clears every pending Invoke.
        CancelInvoke();
        // State 1 turns on the talk_02 loop in Update during the 12 seconds before recording
        // starts.
        state = 1;
        GetComponent<Animation>().Play("talk_01");
        script.PlayAudioClip(playVoice[0], 0, false);
        Invoke("StartRecord", 12);
        
    }

    /// <summary>
    /// 启动录音
    /// </summary>
    void StartRecord()
    {
        // canClick is set so that taps during listening reach NoVoice.
        state = 2;
        canClick = true;
        HuaTong.SetActive(true);
        PlayParticle(Star);
        HuaBi.SetActive(false);
        PlayParticle(StarHB);
        // The camera moves to a fixed local offset for the listening view; EndRecord moves it back
        // to CameraPos.
        FixdedPosition.transform.localPosition = new Vector3(0, 0.7f, -1);
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("ProgressBar", true);
        }
        GetComponent<Animation>().Play("gave_01");
        // All three times count from now: the prompt at 30 s, the countdown line at 54 s, and
        // EndRecord at 60 s, so the warning comes six seconds before listening closes.
        Invoke("NoVoice", 30);
        Invoke("EndRecord", 60);
        Invoke("TimeDown", 54);
        
    }

    /// <summary>
    /// 倒数提醒
    /// </summary>
    void TimeDown()
    {
        script.PlayAudioClip(playVoice[15], 0, false);
    }

    /// <summary>
    /// 过场动画之放到跳出球
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        houzi.SetActive(false);
        Click.SetActive(false);
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(playVoice[5], 0, false);
        // Both tweens last one second, and the character and ball only appear once the move
        // finishes. The coroutine waits a total of seven seconds before chaining ShowAnimation2.
        FixdedPosition.transform.DOLocalRotateQuaternion(POS1.rotation, 1);
        FixdedPosition.transform.DOMove(POS1.position, 1).OnComplete(() =>
        {
            tumeimei.SetActive(true);
            ball.SetActive(true);
        });
        GetComponent<Animation>().Play("talk_03");
        yield return new WaitForSeconds(2);
        Scene.GetComponent<Animation>().Play("fk11_tumeimei_run");//土妹妹跑步动画
        yield return new WaitForSeconds(1);
        Scene.GetComponent<Animation>().Play("fk11_tumeimei_football");//土妹妹踢球动画
        yield return new WaitForSeconds(3);
        StartCoroutine("ShowAnimation2");
    }

    /// <summary>
    /// 过场动画之变换运动轨迹
    /// </summary>
    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(1);
        ball.SetActive(false);
        StarEffect.SetActive(true);
        GetComponent<Animation>().Play("talk_03");
        script.PlayAudioClip(playVoice[6], 0, false);
        yield return new WaitForSeconds(3);
        // Setting state 4 before playing the run clip lets Update keep restarting it for the next
        // six seconds.
        state = 4;
        Scene.GetComponent<Animation>().Play("fk11_tumeimei_run");
        yield return new WaitForSeconds(6);
        state = -1;
        //出现第二个彩蛋动画
        StartCoroutine("ShowAnimation3");
    }

    /// <summary>
    /// 过场动画之猪小胖和熊猫
    /// </summary>
    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(playVoice[7], 0, false);
        GetComponent<Animation>().Play("talk_03");
        // Same one-second camera move as ShowAnimation1, aimed at POS2; the floor and second
        // character appear when the move completes.
        FixdedPosition.transform.DOLocalRotateQuaternion(POS2.rotation, 1);
        FixdedPosition.transform.DOMove(POS2.position, 1).OnComplete(() =>
        {
            floor.SetActive(true);
            zhuxiaopang.SetActive(true);
        });
        yield return new WaitForSeconds(3);
        Scene.GetComponent<Animation>().Play("fk11_yongbao");
        yield return new WaitForSeconds(3);
        // EndGame runs two seconds later. Setting state to 7 leaves Update with no clip to loop
        // and no box tap to accept.
        Invoke("EndGame", 2);
        state = 7;
    }

    /// <summary>
    /// 强制重置某动画时间
    /// </summary>
    void AnimationReset(string name, float time)
    {
        // Enabling the state, sampling, then disabling it snaps the model to the pose at the given
        // time without the clip advancing on its own.
        GetComponent<Animation>()[name].time = time;
        GetComponent<Animation>()[name].enabled = true;
        GetComponent<Animation>().Sample();
        GetComponent<Animation>()[name].enabled = false;
    }

    /// <summary>
    /// 当玩家外部触发跳过
    /// </summary>
    public override void Skill()
    {
        // EndRecord jumps straight to state 3. The CancelInvoke afterwards removes the pending
        // NoVoice, TimeDown and EndRecord calls, and StartRecord if skipped earlier.
        EndRecord();
        CancelInvoke();
    }

    void EndGame()
    {
        // Pending timers and coroutines are stopped so that nothing earlier in the sequence fires
        // after the replay prompt.
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(playVoice[9], 0, false);
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("ReGame", true);
        }
    }

    /// <summary>
    /// 恢复原样
    /// </summary>
    public override void ResetAll()
    {
        CancelInvoke();
        StopAllCoroutines();
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("ReGame", false);
        }
        // DORewind is called before the saved pose is applied, so tweens from the cutscenes do not
        // leave the camera at POS1 or POS2.
        FixdedPosition.transform.DORewind();
        FixdedPosition.transform.localPosition = CameraPos;
        FixdedPosition.transform.localEulerAngles = CameraRot;
        zhuxiaopang.SetActive(false);
        yan.SetActive(false);
        Star.SetActive(false);
        houzi.SetActive(true);
        HuaTong.SetActive(false);
        StarHB.SetActive(false);
        HuaBi.SetActive(true);
        yun.SetActive(true);
        tumeimei.SetActive(false);
        StarEffect.SetActive(false);
        floor.SetActive(false);
        ball.SetActive(false);
        // Flags and timer go back to their startup values. Unlike Start, the grow-in tween is not
        // replayed; only the talk_02 pose and the three-second Question timer are.
        state = 0;
        canClick = false;
        SpeakIsOver = false;
        timer = 0;
        GetComponent<Animation>().Play("talk_02");
        Invoke("Question", 3);
        IsRecive = false;
    }
}
