/*
 * Runs a timed AR scene on a model, using states, Invoke timers and coroutines. Start grows the
 * model into view and calls Question after 3 seconds. Question calls StartRecord 12 seconds later,
 * and EndRecord ends the recording window after 60 seconds or on Skill. Five seconds after
 * EndRecord, a tap on miaoxiaomei_01 starts three chained coroutines, and the last one schedules
 * EndGame. The int field state picks what Update loops on each frame. FixdedPosition is moved per
 * step and put back from the pose saved in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class RedBalloonAR : ARLogicBase {
    //***********gameobject******************
    public GameObject Click;
    /// <summary>
    /// Voice clips by index. The code plays indices 0, 1, 2, 3, 5, 6, 7, 8, 9, 15 and 19, so the
    /// array must reach index 19.
    /// </summary>
    public AudioClip[] playVoice = new AudioClip[20];

    //****************vector3***************
    private Vector3 CameraPos;
    private Vector3 CameraRot;
    //**************true false **********
    bool canClick = false;
    //**********int*********
    int state = 0;
    /// <summary>
    /// Set by EndRecord. Update then counts timer to 5 seconds before showing Click and allowing
    /// taps.
    /// </summary>
    private bool SpeakIsOver = false;
    private float timer = 0f;
    /// <summary>
    /// Gates the prompt in NoVoice and the extra call in EndRecord. ResetAll clears it.
    /// </summary>
    private bool IsRecive = false;
    //*******gameobject*******
    public GameObject xingxing;
    public GameObject mama;
    public GameObject miaoxiaomei;
    public GameObject pos;
    public GameObject jingzi;
    public GameObject HuaTong;
    public GameObject Star;
    public GameObject FixdedPosition;
    void Awake()
    {
        state = 0;
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(playVoice[19], 1, true);
        // Captured before any step moves FixdedPosition, so every later restore returns to this
        // starting pose.
        CameraPos = FixdedPosition.transform.localPosition;
        CameraRot = FixdedPosition.transform.localEulerAngles;
        mama.SetActive(false);
        jingzi.SetActive(false);
        xingxing.SetActive(false);
        HuaTong.SetActive(false);
        IsRecive = false;
        Click.SetActive(false);

    }
    // Use this for initialization
    void Start () {
        state = 0;
        canClick = false;
        Click.SetActive(false);
        // Starts 0.1 units low at 10% height, and the two OutBack tweens grow it to full height at
        // y 0 over 1 second.
        transform.localPosition = new Vector3(0f, -0.1f, 0f);
        transform.localScale = new Vector3(1f, 0.1f, 1f);
        transform.DOLocalMoveY(0f, 1f).SetEase(Ease.OutBack);
        transform.DOScaleY(1f, 1f).SetEase(Ease.OutBack);
        GetComponent<Animation>().Play("fk05_tiaowu01");
        Invoke("Question", 3f);
    }

    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // Assumes the model has a parent. The fix flag is forwarded only if the parent has
        // MoveModelToCamera.
        MoveModelToCamera mtc = transform.parent.GetComponent<MoveModelToCamera>();
        if (mtc)
        {
            mtc.SetFix(fix);
        }
    }

    // Update is called once per frame
    void Update () {
        // Five-second delay after EndRecord, measured in frame time, before the tap prompt
        // appears.
        if (SpeakIsOver)
        {
            timer += Time.deltaTime;
            if (timer > 5f)
            {
                Click.SetActive(true);
                timer = 0f;
                SpeakIsOver = false;
                canClick = true;
            }

        }
        // Each case restarts or chains a clip once it stops. State values that match no case, such
        // as -1 from ShowAnimation2, leave the animation alone.
        switch (state)
        {
            case 0: //初始状态待机
                // When the first dance ends it is replayed once and state moves to 6. Case 6 then
                // waits for that replay to end and starts a spin, and case 7 loops the spin.
                if (!GetComponent<Animation>().IsPlaying("fk05_tiaowu01"))
                {
                    GetComponent<Animation>().Play("fk05_tiaowu01");
                    state = 6;
                }
                break;
            case 1: //问话
                if (!GetComponent<Animation>().IsPlaying("fk05_talk01"))
                {
                }
                break;
            case 2: //录音
                // Loops the microphone clip, posing it at 1 second through AnimationReset before
                // each replay.
                if (!GetComponent<Animation>().IsPlaying("fk05_huatong01"))
                {
                    AnimationReset("fk05_huatong01", 1f);
                    GetComponent<Animation>().Play("fk05_huatong01");
                }
                break;
            case 3: //点击完话筒状态
                break;
            case 4: //下来
                // Plays fk05_zuoxia01 once fk05_zhuanquan01 is no longer playing.
                if (!GetComponent<Animation>().IsPlaying("fk05_zhuanquan01"))
                    GetComponent<Animation>().Play("fk05_zuoxia01");
                break;
            case 5: //拉着妈妈飞
                if (!mama.GetComponent<Animation>().IsPlaying("fk05_zhuanquan01"))
                    mama.GetComponent<Animation>().Play("fk05_daixianglian");
                break;
            case 6: //刚开始飞
                if (!GetComponent<Animation>().IsPlaying("fk05_tiaowu01"))
                {
                    GetComponent<Animation>().Play("fk05_zhuanquan01");
                    state = 7;
                }
                break;
            case 7: //刚要开始录音转圈
                if (!GetComponent<Animation>().IsPlaying("fk05_zhuanquan01"))
                {
                    GetComponent<Animation>().Play("fk05_zhuanquan01");
                }
                break;
            case 8:
                break;
        }
        if (canClick)
        {
            // The ray is built from Input.mousePosition for both mouse clicks and touch releases.
            if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    // Any collider hit calls NoVoice before the name is checked. NoVoice acts only
                    // during recording (state 2).
                    NoVoice();
                    if (hit.transform.name == "miaoxiaomei_01")
                    {
                        // Only counts after EndRecord (state 3). Clearing canClick here keeps the
                        // chain from starting twice.
                        if (state == 3)
                        {
                            Click.SetActive(false);
                            canClick = false;
                            StartCoroutine("ShowAnimation1");
                        }
                    }
                }
            }
        }
    }
    void NoVoice()
    {
        // Runs from a tap during recording or from the 30-second Invoke. It plays the prompt and
        // sets Skill2 on the screen object.
        if (state == 2 && !IsRecive)
        {
            script.PlayAudioClip(playVoice[1], 0, false);
            GameObject screen = GameObject.Find("UIScreen(Clone)");
            if (screen)
            {
                screen.SendMessage("Skill2", true);
            }
        }
    }
    void ReceiveVoice()
    {
        IsRecive = true;
        script.PlayAudioClip(playVoice[2], 0, false);
        GetComponent<Animation>().Play("fk05_talk01");
    }
    void lx()
    {
        mama.SetActive(false);
    }

    public override void OnGameShow()
    {
        
    }
    void EndRecord()
    {
        // Setting state 3 stops the microphone loop in Update and is the state the later tap
        // needs.
        state = 3;
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("Skill2", false);
            screen.SendMessage("ProgressBar", false);
        }
        if (IsRecive)
        {
            ReceiveVoice();
        }
        HuaTong.SetActive(false);
        // Restores the camera pose that StartRecord moved.
        PlayParticle(Star); FixdedPosition.transform.localPosition = CameraPos;
        GetComponent<Animation>().Play("fk05_talk01");
        script.PlayAudioClip(playVoice[3], 0, false);
        SpeakIsOver = true;
        // Taps stay off until Update sees 5 seconds pass after SpeakIsOver.
        canClick = false;
    }
    void Question()
    {
        // Clears leftover Invokes, such as the one from Start or ResetAll, before scheduling
        // StartRecord 12 seconds later.
        CancelInvoke();
        state = 1;
        GetComponent<Animation>().Play("fk05_talk01");
        script.PlayAudioClip(playVoice[0], 0, false);
        Invoke("StartRecord", 12f);
    }
    void StartRecord()
    {
        // canClick goes on so taps reach NoVoice. The three Invokes run at 30 seconds (prompt), 54
        // seconds (warning clip 15) and 60 seconds (EndRecord).
        state = 2;
        canClick = true;
        HuaTong.SetActive(true);
        PlayParticle(Star);
        FixdedPosition.transform.localPosition = new Vector3(0f, 0.7f, -1f);
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("ProgressBar", true);
        }
        GetComponent<Animation>().Play("fk05_huatong01");
        Invoke("NoVoice", 30f);
        Invoke("EndRecord", 60f);
        Invoke("TimeDown", 54f);
    }

    void TimeDown()
    {
        script.PlayAudioClip(playVoice[15], 0, false);
    }
    void PlayParticle(GameObject se)
    {
        // An inactive object is only activated. An active one gets its ParticleSystem stopped and
        // played again to restart it.
        if (se.activeSelf == false)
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
    /// Takes about 8 seconds: 1 second wait, then a 5-second spin with xingxing shown, then 2
    /// seconds in state 4, then ShowAnimation2.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        Click.SetActive(false);
        yield return new WaitForSeconds(1f);
        script.PlayAudioClip(playVoice[5], 0, false);
        xingxing.SetActive(true);
        GetComponent<Animation>().Play("fk05_zhuanquan01");
        yield return new WaitForSeconds(5f);
        state = 4;
        GetComponent<Animation>().Play("fk05_zuoxia01");
        yield return new WaitForSeconds(2f);
        xingxing.SetActive(false);
        StartCoroutine("ShowAnimation2");
    }
    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(1f);
        script.PlayAudioClip(playVoice[6], 0, false);
        FixdedPosition.transform.localPosition = new Vector3(0.65f, 1.016f, -2.065f);
        mama.SetActive(true);
        // State -1 matches no Update case, so the spin started next runs once instead of being
        // looped.
        state = -1;
        mama.transform.localPosition = new Vector3(-0.72f, -0.5f, -0.02f);
        mama.transform.localScale = new Vector3(1f, 0.1f, 1f);
        mama.transform.DOLocalMoveY(0f, 1f).SetEase(Ease.OutBack);
        mama.transform.DOScaleY(1f, 1f).SetEase(Ease.OutBack);
        GetComponent<Animation>().Play("fk05_zhuanquan01");
        yield return new WaitForSeconds(3f);
        state = 5;
        mama.GetComponent<Animation>().Play("fk05_daixianglian");
        yield return new WaitForSeconds(5f);
        // The 1-second shrink runs while ShowAnimation3 starts, and mama is disabled only when the
        // tween completes.
        mama.transform.DOScale(Vector3.zero, 1f).OnComplete(delegate { mama.SetActive(false); }); ;
        StartCoroutine("ShowAnimation3");
    }
    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1f);
        GetComponent<Animation>().Play("fk05_zhuanquan01");
        FixdedPosition.transform.localPosition = CameraPos;
        script.PlayAudioClip(playVoice[7], 0, false);
        jingzi.SetActive(true);
        jingzi.transform.localPosition = new Vector3(0f, -0.25f, 0.4f);
        jingzi.transform.localScale = new Vector3(0.2947976f, 0.4600821f, 0.01f);
        // Rises from y -0.25 to 0 while its Z scale tweens from 0.01 to about 0.32, both over 1
        // second.
        jingzi.transform.DOLocalMoveY(0f, 1f).SetEase(Ease.OutBack);
        jingzi.transform.DOScaleZ(0.3216162f, 1f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(3f);
        GetComponent<Animation>().Play("fk05_zhaojingzi");
        // Moves the camera pose onto pos over 3 seconds. EndGame then follows 2 + 5 = 7 seconds
        // after the tween starts.
        FixdedPosition.transform.DOLocalRotate(pos.transform.localEulerAngles, 3f);
        FixdedPosition.transform.DOLocalMove(pos.transform.localPosition, 3f);
        yield return new WaitForSeconds(2f);
        Invoke("EndGame", 5f);
        script.PlayAudioClip(playVoice[8], 0, false);
    }
    void AnimationReset(string name, float time)
    {
        // Enables the clip at the given time, samples it to apply that pose, then disables it
        // again so the pose holds without advancing the clip.
        GetComponent<Animation>()[name].time = time;
        GetComponent<Animation>()[name].enabled = true;
        GetComponent<Animation>().Sample();
        GetComponent<Animation>()[name].enabled = false;
    }
    void EndGame()
    {
        // Stops any remaining timers and coroutines before signalling ReGame true.
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(playVoice[9], 0, false);
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("ReGame", true);
        }
    }

    public override void Skill()
    {
        // EndRecord schedules no Invokes, so cancelling afterwards removes only the pending
        // NoVoice, TimeDown and EndRecord timers from StartRecord.
        EndRecord();
        CancelInvoke();
    }
    public override void ResetAll()
    {
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("ReGame", false);
        }
        FixdedPosition.transform.localPosition = CameraPos;
        // Unlike the other restores, this also resets rotation, which ShowAnimation3 tweened
        // toward pos.
        FixdedPosition.transform.localEulerAngles = CameraRot;
        mama.SetActive(false);
        jingzi.SetActive(false);
        xingxing.SetActive(false);
        Click.SetActive(false);
        state = 0;
        canClick = false;
        GetComponent<Animation>().Play("fk05_tiaowu01");
        // Restarts the sequence with a 2-second lead instead of the 3 seconds used in Start.
        Invoke("Question", 2f);
        IsRecive = false;

    }
}
