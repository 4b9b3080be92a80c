/*
 * Runs a timed AR scene around an animated model: it bounces into view, a melon is swapped for its
 * peel, a recording phase runs with timed voice prompts, and a tap on the character then starts
 * three chained coroutines that end the game. The integer state holds progress. Update reads it to
 * loop or chain legacy Animation clips. Invoked methods and coroutines change it as the timeline
 * advances. A UI object found by name gets Skill2, ProgressBar and ReGame messages through
 * SendMessage. EndGame and ResetAll cancel pending invokes and coroutines.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

public class WatermeionPeelAR : ARLogicBase {

    public GameObject Click;
    Vector3 CameraPos;

    public GameObject xigua;
    public GameObject suliaodai;
    public GameObject Star;
    public GameObject Star2;
    public GameObject yan;
    public GameObject xiguapi;
    public GameObject tianxinmao;
    public GameObject huatong;
    public GameObject lubiao1, rain, lubiao2, lubiao3;

    public GameObject FixdedPosition;

    /// <summary>
    /// Indices up to 19 are read, so the assigned array needs at least twenty clips.
    /// </summary>
    public AudioClip[] playVoice = new AudioClip[20];
    bool canClick = false;
    /// <summary>
    /// 1 loops the sitting clip, 2 is the recording window, 3 waits for a tap, 4 to 7 chain clips,
    /// and -1 leaves Update idle.
    /// </summary>
    int state = 0;
    bool IsRecive = false;
    bool SpeakIsOver = false;
    /// <summary>
    /// Counts seconds only while SpeakIsOver is true, then resets to zero once it passes five.
    /// </summary>
    float timer = 0;

    void Awake()
    {
        state = 0;
        // Awake runs before Start, so the voice manager is ready when Start plays its first clip.
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(playVoice[19], 1, true);
        // xigua ends active, while suliaodai and huatong are switched on here only to be hidden
        // again a few lines below.
        xigua.SetActive(true);
        suliaodai.SetActive(true);
        huatong.SetActive(true);
        IsRecive = false;
        suliaodai.SetActive(false);
        Star2.SetActive(false);
        huatong.SetActive(false);
        lubiao1.SetActive(false);
        lubiao2.SetActive(false);
        rain.SetActive(false);
        lubiao3.SetActive(false);
        xiguapi.SetActive(false);
        tianxinmao.SetActive(false);
        // The starting position is saved before anything moves it, so EndRecord, ShowAnimation2
        // and ResetAll can put FixdedPosition back.
        CameraPos = FixdedPosition.transform.localPosition;
        Star.SetActive(false);

        Click.SetActive(false);
        // Start runs after this and sets state back to 0.
        state = 3;
    }

    void Start()
    {
        state = 0;
        canClick = false;

        Click.SetActive(false);
        // The model starts 0.1 below its place, flattened to a tenth of its height, and both
        // values bounce back to 0 and 1 over one second.
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBounce);
        transform.DOScaleY(1, 1).SetEase(Ease.OutBounce);
        GetComponent<Animation>().Play("fk09_eat01");
        script.PlayAudioClip(playVoice[12], 0, false);

        // Question runs three seconds later, and the next step is timed from there.
        Invoke("Question", 3);
    }

    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // When the parent has no MoveModelToCamera, only the base call takes effect.
        MoveModelToCamera moveModelToCamera = transform.parent.GetComponent<MoveModelToCamera>();
        if (moveModelToCamera)
        {
            moveModelToCamera.SetFix(fix);
        }
    }

    void Update()
    {
        // After EndRecord, about five seconds of frames pass before the tap prompt appears and
        // taps are accepted again.
        if (SpeakIsOver)
        {
            timer += Time.deltaTime;
            if (timer > 5f)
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
                // Each time sitting ends, the pose is sampled at one second and the clip is played
                // again, so the model keeps sitting while the question plays.
                if (!GetComponent<Animation>().IsPlaying("fk09_sit01"))
                {
                    AnimationReset("fk09_sit01", 1);
                    GetComponent<Animation>().Play("fk09_sit01");
                }
                break;
            case 2:
                break;
            case 3:
                break;
            case 4:
                // States 4 to 7 advance one clip at a time. Each clip starts only once the one
                // before has finished, and run01 then loops until ShowAnimation2 sets state to -1.
                if (!GetComponent<Animation>().IsPlaying("fk09_look01"))
                {
                    GetComponent<Animation>().Play("fk09_jianqi");
                    suliaodai.SetActive(true);
                    state = 5;
                }
                break;
            case 5:
                if (!GetComponent<Animation>().IsPlaying("fk09_jianqi"))
                {
                    GetComponent<Animation>().Play("fk09_dingzainaodaishang");
                    state = 6;
                }
                break;
            case 6:
                if (!GetComponent<Animation>().IsPlaying("fk09_dingzainaodaishang"))
                {
                    GetComponent<Animation>().Play("fk09_run01");
                    state = 7;
                }
                break;
            case 7:
                if (!GetComponent<Animation>().IsPlaying("fk09_run01"))
                {
                    GetComponent<Animation>().Play("fk09_run01");
                }
                break;
        }

        if (canClick)
        {
            //判断是鼠标左键点击move结束
            if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.transform.name == "zhuxiaopang_01")
                    {

                        // Only the waiting state starts the sequence, and clearing canClick blocks
                        // a second tap from starting it twice.
                        if (state == 3)
                        {
                            Click.SetActive(false);
                            canClick = false;
                            StartCoroutine("ShowAnimation1");
                        }
                    }
                    // This runs on any hit, but NoVoice acts only during recording before a voice
                    // has been received.
                    NoVoice();
                }
            }
        }

    }

    void NoVoice()
    {
        // Once IsRecive is true, both the 30-second invoke and later taps leave this silent.
        if (state == 2 && !IsRecive)
        {
            script.PlayAudioClip(playVoice[1], 0, false);
            GameObject go = GameObject.Find("UIScreen(Clone)");
            if (go)
            {
                go.SendMessage("Skill2", true);
            }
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

    //结束当前步骤的录音
    void EndRecord()
    {
        state = 3;
        GameObject go = GameObject.Find("UIScreen(Clone)");
        if (go)
        {
            go.SendMessage("Skill2", false);
            go.SendMessage("ProgressBar", false);
        }
        // ReceiveVoice runs here only when IsRecive was already set, so it replays the received
        // clip and sitting pose.
        if (IsRecive)
        {
            ReceiveVoice();
        }
        PlayParticle(Star2);
        huatong.SetActive(false);
        FixdedPosition.transform.localPosition = CameraPos;

        GetComponent<Animation>().Play("fk09_sit01");
        script.PlayAudioClip(playVoice[3], 0, false);
        // Update's five-second countdown starts here and then turns tapping back on.
        SpeakIsOver = true;
        canClick = false;
    }

    //在录音开始之前2步骤的时候，播放业务对话
    void Question()
    {
        PlayParticle(Star2);
        xigua.SetActive(false);
        xiguapi.SetActive(true);
        xiguapi.transform.localPosition = new Vector3(0, -0.28f, 0);
        xiguapi.transform.localScale = new Vector3(1, 0.1f, 1);
        xiguapi.transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBounce);
        xiguapi.transform.DOScaleY(1, 1).SetEase(Ease.OutBounce).OnComplete(() =>
        {
            // CancelInvoke drops every pending invoke on this component before the 18-second
            // StartRecord is queued.
            CancelInvoke();
            state = 1;
            GetComponent<Animation>().Play("fk09_sit01");
            script.PlayAudioClip(playVoice[0], 0, false);
            Invoke("StartRecord", 18f);
        });
    }

    //播放特效，可以多次播放。如果那个GameObject不是一开始就激活的，激活以后再播放特效
    void PlayParticle(GameObject se)
    {
        // The first call only activates the object, and later calls stop and restart the particle
        // system so it plays again from the start.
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

    void StartRecord()
    {
        state = 2;
        canClick = true;
        PlayParticle(Star2);
        huatong.SetActive(true);
        // The fixed point moves while recording and returns to CameraPos when EndRecord runs.
        FixdedPosition.transform.localPosition = new Vector3(0, 0.7f, -1f);

        GetComponent<Animation>().Play("fk09_give01");
        GameObject go = GameObject.Find("UIScreen(Clone)");
        if (go)
        {
            go.SendMessage("ProgressBar", true);
        }
        // For a recording that starts at t, the prompt comes at t+30, the time cue at t+54 and the
        // end at t+60, unless Skill cancels them.
        Invoke("NoVoice", 30);
        Invoke("EndRecord", 60);
        Invoke("TimeDown", 54);
    }

    void TimeDown()
    {
        script.PlayAudioClip(playVoice[15], 0, false);
    }


    IEnumerator ShowAnimation1()
    {
        Click.SetActive(false);
        yield return new WaitForSeconds(1f);
        script.PlayAudioClip(playVoice[5], 0, false);
        GetComponent<Animation>().Play("fk09_sit01");
        yield return new WaitForSeconds(3f);
        FixdedPosition.transform.localPosition = new Vector3(0.472f, 0.826f, -1.655f);
        tianxinmao.SetActive(true);

        // Scale is set again before each bounce because the shrink below leaves the object at zero
        // scale.
        tianxinmao.transform.localPosition = new Vector3(-1.014f, -0.309f, 0);
        tianxinmao.transform.localScale = new Vector3(1, 0.1f, 1);
        tianxinmao.transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBounce);
        tianxinmao.transform.DOScaleY(1, 1).SetEase(Ease.OutBounce).OnComplete(() =>
        {
            tianxinmao.GetComponent<Animation>().Play("fk09_jianlaji");
        });
        yield return new WaitForSeconds(3f);
        tianxinmao.transform.DOScale(Vector3.zero, 2).OnComplete(() =>
        {
            tianxinmao.SetActive(false);
        });
        yield return new WaitForSeconds(2f);
        // Each sequence starts the next one only after its own waits finish, so the scene runs in
        // order through ShowAnimation3.
        StartCoroutine("ShowAnimation2");

    }
    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(1f);
        FixdedPosition.transform.localPosition = CameraPos;
        script.PlayAudioClip(playVoice[6], 0, false);
        GetComponent<Animation>().Play("fk09_sit01");
        yield return new WaitForSeconds(3f);
        // State 4 hands the clip chain to Update, and these ten seconds are how long it runs
        // before state -1 stops it.
        state = 4;
        rain.SetActive(true);
        script.PlayAudioClip(playVoice[11], 0, false);
        GetComponent<Animation>().Play("fk09_look01");

        yield return new WaitForSeconds(10f);
        state = -1;
        suliaodai.SetActive(false);
        PlayParticle(Star);
        rain.SetActive(false);
        StartCoroutine("ShowAnimation3");

    }
    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1f);
        script.PlayAudioClip(playVoice[7], 0, false);
        GetComponent<Animation>().Play("fk09_sit01");
        yield return new WaitForSeconds(3f);
        lubiao1.SetActive(true);
        lubiao2.SetActive(true);
        lubiao3.SetActive(true);
        // yan is played once as the markers appear and again as they hide, and the second call
        // restarts the particles that are already active.
        PlayParticle(yan);

        GetComponent<Animation>().Play("fk09_jizaiyiqi01");

        yield return new WaitForSeconds(4f);
        lubiao1.SetActive(false);
        lubiao2.SetActive(false);
        lubiao3.SetActive(false);
        PlayParticle(yan);
        Invoke("EndGame", 4);
    }

    //以指定的数值播放某一段动画，播完这一帧以后停止播放
    void AnimationReset(string name, float time)
    {
        //指定动画播放的时间
        GetComponent<Animation>()[name].time = time;
        //播放指定动画
        GetComponent<Animation>()[name].enabled = true;
        //转到指定的关节矩阵
        GetComponent<Animation>().Sample();
        //关闭动画使其静止
        GetComponent<Animation>()[name].enabled = false;
    }

    void EndGame()
    {
        // Pending invokes and coroutines are stopped before the replay message, so nothing from
        // this run can fire after it.
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(playVoice[9], 0, false);
        GameObject go = GameObject.Find("UIScreen(Clone)");
        if (go)
        {
            go.SendMessage("ReGame", true);
        }
    }

    public override void Skill()
    {
        // EndRecord queues nothing, so the CancelInvoke after it clears the pending NoVoice,
        // TimeDown and EndRecord calls from StartRecord.
        EndRecord();
        CancelInvoke();
    }

    public override void ResetAll()
    {
        GameObject go = GameObject.Find("UIScreen(Clone)");
        if (go)
        {
            go.SendMessage("ReGame", false);
        }
        xigua.SetActive(true);
        suliaodai.SetActive(true);
        suliaodai.SetActive(false);
        huatong.SetActive(false);
        lubiao1.SetActive(false);
        lubiao2.SetActive(false);
        lubiao3.SetActive(false);
        rain.SetActive(false);
        xiguapi.SetActive(false);
        tianxinmao.SetActive(false);
        FixdedPosition.transform.localPosition = CameraPos;
        // Old invokes and coroutines are stopped before Question is queued again, this time after
        // five seconds instead of three.
        CancelInvoke();
        StopAllCoroutines();
        state = 0;
        canClick = false;

        GetComponent<Animation>().Play("fk09_eat01");
        script.PlayAudioClip(playVoice[12], 0, false);

        Invoke("Question", 5);
        IsRecive = false;

    }


}
