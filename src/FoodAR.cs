/*
 * Drives a timed AR scene in which a character pops in, asks a question, waits through a recording
 * window and then plays a three-part reward sequence. Scene flow: Start schedules Question,
 * Question's tween schedules StartRecord, and StartRecord schedules the reminder, countdown and
 * EndRecord calls. After EndRecord, Update waits about five seconds and then enables a click. A
 * click on the character in state 3 starts ShowAnimation1, which chains into ShowAnimation2, then
 * ShowAnimation3, then EndGame. The state, canClick, IsRecive, SpeakIsOver and timer fields are
 * shared across Update, the Invoke callbacks and the coroutines, and ResetAll puts them back so
 * the flow can run again.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class FoodAR : ARLogicBase
{
    public AudioClip[] playVoice = new AudioClip[20]; 
    public GameObject Click;
    private bool canClick = false;
    private int state = 0;
    private bool IsRecive = false;//是否已经回复
    private bool SpeakIsOver = false;

    private Vector3 CameraPos;

    public GameObject Toy_1;
    public GameObject Toy_2;
    public GameObject Toy_3;
    public GameObject Star;
    public GameObject Smoke;
    public GameObject xiguapi;
    public GameObject huatong;

    public GameObject FixdedPosition;

    private float timer = 0;

    void Awake()
    {

        state = 0;

        // The VoiceManager is fetched here and kept in the inherited script field, so every later
        // PlayAudioClip call depends on an object named ARVoice existing when Awake runs.
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(playVoice[19], 1, true);



        Toy_1.SetActive(false);
        Toy_2.SetActive(true);
        Toy_3.SetActive(false);
        IsRecive = false;
        xiguapi.SetActive(false);

        // Caches the fixed point's starting position so EndRecord and ResetAll can restore it
        // after StartRecord moves it.
        CameraPos = FixdedPosition.transform.localPosition;

        Star.SetActive(false);


        Click.SetActive(false);

        // Start runs after Awake and sets state back to 0, so this value is soon replaced.
        state = 3;
    }

    void Start()
    {
        state = 0;
        canClick = false;
        Click.SetActive(false);

        //初始动画
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        // The body starts at y -0.1 with scale 0.1 and rises to y 0 and scale 1 over one second,
        // overshooting slightly because of OutBack.
        transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1).SetEase(Ease.OutBack);

        huatong.SetActive(false);

        GetComponent<Animation>().Play("fk01_eat01");
        script.PlayAudioClip(playVoice[12], 0, false);
        Invoke("Question", 3.0f);
    }
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);//执行原来的SetObjFix函数
        MoveModelToCamera mot = transform.parent.GetComponent<MoveModelToCamera>();
        if (mot)
        {
            mot.SetFix(fix);
        }
    }
    void Update()
    {
        if (SpeakIsOver)
        {
            timer += Time.deltaTime;
            if (timer > 5)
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
                // While in state 1, the talk clip is re-posed at 1.0 second and played again each
                // time it stops, so it loops until StartRecord or EndRecord changes state.
                if (!GetComponent<Animation>().IsPlaying("fk01_talk01"))
                {
                    AnimationReset("fk01_talk01", 1.0f);
                    GetComponent<Animation>().Play("fk01_talk01");
                }
                ;
                break;
            case 2:
                ;//正在录制语音的状态
                break;
            case 3://等待点击开始
                ;
                break;
            case 4:
                ;
                break;
            case 5:
                ;
                break;
            case 6:
                ;
                break;
        }
        //点击
        if (canClick)
        {
            RaycastHit hit;
            Ray ray;
            // && binds tighter than ||, so this is true for a mouse press or for a touch that has
            // just ended. The ray below uses the mouse position in both cases.
            if (Input.GetMouseButtonDown(0) || Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.transform.name == "zhuxiaopang_01")
                    {
                        if (state == 3)
                        {
                            Click.SetActive(false);
                            canClick = false;
                            StartCoroutine("ShowAnimation1");
                        }
                    }
                    // Runs after any raycast hit, not only on the character. It has an effect only
                    // in state 2, where a tap replays the reminder.
                    NoVoice();
                }
            }
        }
    }
    void NoVoice()
    {
        if (state == 2)//表示正在录制声音
        {
            if (!IsRecive)
            {
                script.PlayAudioClip(playVoice[1], 0, false);

                //语音红色状态提醒
                GameObject Screen = GameObject.Find("UIScreen(Clone)");
                if (Screen)
                {
                    // Sends true to the UI for the duration of the recording. EndRecord sends
                    // false.
                    Screen.SendMessage("Skill2", true);
                }
            }
        }
    }
    void ReceiveVoice()
    {
        IsRecive = true;
        script.PlayAudioClip(playVoice[2], 0, false);
        GetComponent<Animation>().Play("fa04_talk01");
        
    }
    public override void OnGameShow()
    {

    }
    //AR游戏部分
    void EndRecord()
    {
        state = 3;
        GameObject Screen = GameObject.Find("UIScreen(Clone)");
        if (Screen)
        {
            Screen.SendMessage("Skill2", false);
            Screen.SendMessage("ProgressBar", false);
        }

        huatong.SetActive(false);
        if (IsRecive)
        {
            ReceiveVoice();
        }
        // Undoes the move made in StartRecord.
        FixdedPosition.transform.localPosition = CameraPos;
        GetComponent<Animation>().Play("fk01_talk01");
        script.PlayAudioClip(playVoice[3], 0, false);
        // Hands off to Update, which enables clicking about five seconds after this point.
        SpeakIsOver = true;
        canClick = false;
    }
    void Question()
    {
        Toy_2.SetActive(false);
        Star.SetActive(true);
        xiguapi.SetActive(true);

        xiguapi.transform.localPosition = new Vector3(0, -0.28f, 0);
        xiguapi.transform.localScale = new Vector3(1, 0.1f, 1);
        xiguapi.transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        xiguapi.transform.DOScaleY(1, 1).SetEase(Ease.OutBack).OnComplete(() =>
        {
            // CancelInvoke clears every pending Invoke on this component, including Question if it
            // is still queued, before StartRecord is scheduled.
            CancelInvoke();
            state = 1;
            GetComponent<Animation>().Play("fk01_talk01");
            script.PlayAudioClip(playVoice[0], 0, false);
            // Twelve seconds after the question finishes popping in, the recording window opens.
            Invoke("StartRecord", 12);
        });

    }
    void StartRecord()//游戏开始
    {
        state = 2;
        canClick = true;
        //显示UI状态进度条
        huatong.SetActive(true);
        // Moves the fixed point while recording. EndRecord and ResetAll restore it from CameraPos.
        FixdedPosition.transform.localPosition = new Vector3(0, 0.7f, -1);
        GetComponent<Animation>().Play("fk01_give");
        GameObject Screen = GameObject.Find("UIScreen(Clone)");
        if (Screen)
        {
            Screen.SendMessage("ProgressBar", true);
        }
        // Offsets are measured from the start of recording: a reminder at 30 s, a countdown clip
        // at 54 s and the end at 60 s.
        Invoke("NoVoice", 30);
        Invoke("EndRecord", 60);
        Invoke("TimeDown", 54);
    }
    void TimeDown()
    {
        script.PlayAudioClip(playVoice[15], 0, false);
    }
    /// <summary>
    /// The first stage shows Toy_1, then an eating clip, then hides it. It lasts about 11 seconds
    /// before starting the next stage by name, which lets StopAllCoroutines end the whole chain.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        yield return new WaitForSeconds(1);

        Click.SetActive(false);
        huatong.SetActive(false);
        Toy_1.SetActive(true);
        script.PlayAudioClip(playVoice[5], 0, false);
        GetComponent<Animation>().Play("fk01_talk02");
        yield return new WaitForSeconds(3);

        GetComponent<Animation>().Play("fk01_eat02");
        script.PlayAudioClip(playVoice[13], 0, false);
        yield return new WaitForSeconds(3);

        Toy_1.SetActive(false);
        script.PlayAudioClip(playVoice[8], 0, false);
        GetComponent<Animation>().Play("fk01_talk02");
        yield return new WaitForSeconds(4);

        StartCoroutine("ShowAnimation2");
    }
    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(1);

        Toy_2.SetActive(true);
        script.PlayAudioClip(playVoice[6], 0, false);
        Star.SetActive(false);
        // Star is turned off and on again so its enable logic reruns.
        Star.SetActive(true);
        GetComponent<Animation>().Play("fk01_talk02");
        yield return new WaitForSeconds(3);

        GetComponent<Animation>().Play("fk01_eat01");
        script.PlayAudioClip(playVoice[12], 0, false);
        yield return new WaitForSeconds(4);

        Toy_2.SetActive(false);
        Star.SetActive(false);
        Star.SetActive(true);
        script.PlayAudioClip(playVoice[10], 0, false);
        GetComponent<Animation>().Play("fk01_talk02");
        yield return new WaitForSeconds(4);
        StartCoroutine("ShowAnimation3");

    }
    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1);

        Toy_3.SetActive(true);
        script.PlayAudioClip(playVoice[7], 0, false);
        GetComponent<Animation>().Play("fk01_talk02");
        yield return new WaitForSeconds(3);

        // Turns to y 235 over two seconds and starts the kiss clip when the turn completes. The
        // coroutine waits three seconds, so the turn has finished before the smoke appears.
        transform.DORotate(new Vector3(0, 235, 0), 2).OnComplete(() =>
        {
            GetComponent<Animation>().Play("fk01_kiss");
        });
        yield return new WaitForSeconds(3);

        Smoke.SetActive(false);
        Smoke.SetActive(true);
        Toy_3.SetActive(false);
        transform.DORotate(new Vector3(0, 180, 0), 2).OnComplete(() =>
        {
            GetComponent<Animation>().Play("fk01_talk02");
            script.PlayAudioClip(playVoice[11], 0, false);
        });
        yield return new WaitForSeconds(4);

        // EndGame runs about 9 seconds after the turn back begins: a 4-second wait plus a 5-second
        // Invoke.
        Invoke("EndGame", 5.0f);

    }
    /// <summary>
    /// Poses the object at the given time in the named clip. It enables the clip state, samples it
    /// and disables it again, so the pose is applied without the state being left running.
    /// </summary>
    void AnimationReset(string name, float time)
    {
        GetComponent<Animation>()[name].time = time;
        GetComponent<Animation>()[name].enabled = true;
        GetComponent<Animation>().Sample();
        GetComponent<Animation>()[name].enabled = false;
    }

    void EndGame()
    {
        CancelInvoke();
        // Stops any pending Invoke and the coroutine chain before telling the UI the round is
        // over.
        StopAllCoroutines();
        script.PlayAudioClip(playVoice[9], 0, false);

        GameObject Screen = GameObject.Find("UIScreen(Clone)");
        if (Screen)
        {
            Screen.SendMessage("ReGame", true);
        }
    }
    public override void Skill()
    {
        // Ends recording at once. The CancelInvoke afterwards drops the scheduled NoVoice,
        // TimeDown and EndRecord calls so none of them fires later.
        EndRecord();
        CancelInvoke();
    }
    public override void ResetAll()
    {
        // Clears all pending calls and coroutines so no earlier stage can fire into the fresh
        // round.
        CancelInvoke();
        StopAllCoroutines();
        GameObject Screen = GameObject.Find("UIScreen(Clone)");
        if (Screen)
        {
            Screen.SendMessage("ReGame", false);
        }
        Toy_1.SetActive(false);
        Toy_2.SetActive(true);
        Star.SetActive(false);
        Toy_3.SetActive(false);
        Click.SetActive(false);
        xiguapi.SetActive(false);
        state = 0;
        canClick = false;
        SpeakIsOver = false;
        timer = 0;
        huatong.SetActive(false);
        FixdedPosition.transform.localPosition = CameraPos;
        GetComponent<Animation>().Play("fk01_eat01");
        script.PlayAudioClip(playVoice[12], 0, false);
        // Repeats Start's intro without the pop-in tween, and here the question comes after 5
        // seconds instead of 3.
        Invoke("Question", 5.0f);
        IsRecive = false;
    }
}
