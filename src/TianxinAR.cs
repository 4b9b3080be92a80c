/*
 * Runs a timed AR story scene. On start the model grows into place and plays an observing
 * animation, then a question is asked and a recording phase opens with a UI progress bar. Invoke
 * timers and coroutines move an integer state forward, and Update reads that state each frame to
 * loop or hand off animations. UI changes go out by SendMessage to the "UIScreen(Clone)" object.
 * After recording ends, a tap on "juanjuanyang_01" in state 3 starts three chained coroutines that
 * end in EndGame. ResetAll cancels everything and restores the layout so the flow can restart.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class TianxinAR : ARLogicBase
{
    /// <summary>
    /// Clips are picked by fixed index: 0–3, 5–7, 9, 15, 16 and 19 are used, so the inspector array
    /// must keep at least 20 entries or the higher indices throw.
    /// </summary>
    public AudioClip[] playVoice = new AudioClip[20];
    public GameObject Click;
    private bool canClick = false;
    /// <summary>
    /// Values are 1 while the question loops, 2 while recording, 3 while waiting for the tap, and
    /// 4–6 during the later animations; -1 makes Update's switch do nothing.
    /// </summary>
    private int state = 0;
    /// <summary>
    /// Set by EndRecord; Update then counts 5 seconds before showing Click and allowing taps.
    /// </summary>
    private bool SpeakIsOver = false;
    private float timer = 0;
    /// <summary>
    /// True once ReceiveVoice has run; NoVoice then skips its prompt, and EndRecord replays
    /// ReceiveVoice.
    /// </summary>
    private bool IsRecive = false; //收取通信信息

    void Awake()
    {
        state = 0;
        // Fails at startup if no object named "ARVoice" with a VoiceManager exists.
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(playVoice[19], 1, true);
        fangdajing.SetActive(true);

        // Saved so EndRecord, ShowAnimation3 and ResetAll can put the camera anchor back after
        // StartRecord and ShowAnimation2 move it.
        CameraPos = FixdedPosition.transform.localPosition;
        CameraRot = FixdedPosition.transform.localRotation;

        HuaTong.SetActive(false);
        Star.SetActive(false);
        canzhuo.SetActive(false);
        lubo.SetActive(false);
        zhuozi.SetActive(true);
        wugui.SetActive(false);
        IsRecive = false;
        Click.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        state = 0;
        canClick = false;
        Click.SetActive(false);
        // The model starts 0.1 below its place at 10% height, then tweens to full size and
        // position over 1 second, with OutBack overshooting slightly before settling.
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1).SetEase(Ease.OutBack);
        // The backpack's and the tortoise's starting positions are saved here so ResetAll can put
        // them back after the story moves them.
        shubaoPrePos = shubao.transform.localPosition;
        wuguiPrePos = wugui.transform.localPosition;
        GetComponent<Animation>().Play("fk14_guancha");
        Invoke("Question", 2f);
    }

    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);

        // Needs a parent transform; the MoveModelToCamera component on it is optional.
        MoveModelToCamera MoveModel = transform.parent.GetComponent<MoveModelToCamera>();
        if(MoveModel) //固定每个动画出现的位置
        {
            MoveModel.SetFix(fix);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (SpeakIsOver) //两句话说完过5s才能点击屏幕
        {
            timer += Time.deltaTime;
            if (timer > 5)
            {
                Click.SetActive(true);
                // Resetting the timer and clearing SpeakIsOver make this run once per EndRecord.
                timer = 0;
                canClick = true;
                SpeakIsOver = false;
            }
        }

        switch (state)
        {
            // In states 1 and 2 a stopped clip is posed at 1 second by AnimationReset and
            // replayed, so the model keeps looping it.
            case 1:
                if (!GetComponent<Animation>().IsPlaying("fk14_guancha"))
                {
                    AnimationReset("fk14_guancha", 1);
                    GetComponent<Animation>().Play("fk14_guancha");
                }
                break;
            case 2:
                if (!GetComponent<Animation>().IsPlaying("fk14_dihuatong"))
                {
                    AnimationReset("fk14_dihuatong", 1);
                    GetComponent<Animation>().Play("fk14_dihuatong");
                }
                break;
            case 3:
                break;
            // Once the watch clip finishes, the backpack clip is played a single time; state -1
            // stops it from being replayed next frame.
            case 4:
                if (!GetComponent<Animation>().IsPlaying("fk14_kanbiao"))
                {
                    GetComponent<Animation>().Play("fk14_beishubao");
                    state = -1;
                }
                break;
            // Held until the tortoise tween in ShowAnimation3 completes and switches to state 6.
            case 5:
                if (!GetComponent<Animation>().IsPlaying("fk14_paxing"))
                {
                    wugui.GetComponent<Animation>().Play("fk14_paxing");
                }
                break;
            case 6:
                // One second into the poke clip, the tortoise plays its own clip and the switch is
                // left at -1.
                if (GetComponent<Animation>()["fk14_chuowugui"].time >= 1)
                {
                    wugui.GetComponent<Animation>().Play("fk14_suodaokeli");
                    state = -1;
                }
                break;
        }
        if (canClick)
        {
            if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hitinfo;
                if (Physics.Raycast(ray, out hitinfo))
                {
                    if (hitinfo.transform.name == "juanjuanyang_01")
                    {
                        // Only state 3, set by EndRecord, lets this tap start the ending sequence.
                        if (state == 3)
                        {
                            Click.SetActive(false);
                            canClick = false;
                            StartCoroutine("ShowAnimation1");
                        }
                    }
                    // Runs on any hit, whatever object was hit.
                    NoVoice();
                }
            }
        }
    }

    void NoVoice()
    {
        // Reached from a tap or from the 30-second timer in StartRecord; it plays the prompt only
        // while recording and before any voice was received.
        if (state == 2 && !IsRecive)
        {
            script.PlayAudioClip(playVoice[1], 0);
            GameObject imageObj = GameObject.Find("UIScreen(Clone)");
            if (imageObj)
            {
                imageObj.SendMessage("Skill2", true);
            }
        }
    }

    void ReceiveVoice()
    {
        IsRecive = true;
        script.PlayAudioClip(playVoice[2], 0);
        GetComponent<Animation>().Play("fk14_guancha");
    }

    public override void OnGameShow()
    {
    }
    /// <summary>
    /// Ends the recording phase, from the 60-second timer or from Skill.
    /// </summary>
    void EndRecord()
    {
        state = 3;
        GameObject imageObj = GameObject.Find("UIScreen(Clone)");
        if (imageObj)
        {
            imageObj.SendMessage("Skill2", false);
            imageObj.SendMessage("ProgressBar", false);
        }
        FixdedPosition.transform.localPosition = CameraPos;
        if (IsRecive)
        {
            ReceiveVoice();
        }
        PlayParticle(Star);
        HuaTong.SetActive(false);
        GetComponent<Animation>().Play("fk14_guancha");
        script.PlayAudioClip(playVoice[3], 0);
        SpeakIsOver = true;
        // Taps stay off until Update's 5-second delay has passed.
        canClick = false;
    }

    /// <summary>
    /// Restarts an effect: it activates an inactive object, or else stops and replays its
    /// ParticleSystem, which must exist on it.
    /// </summary>
    void PlayParticle(GameObject se)
    {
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

    void Question()
    {
        // Clears any pending Invoke, so Question scheduled twice still leads to just one
        // StartRecord.
        CancelInvoke();
        state = 1;
        GetComponent<Animation>().Play("fk14_guancha");
        script.PlayAudioClip(playVoice[0], 0);
        // Recording starts 12 seconds after the question.
        Invoke("StartRecord", 12);
    }

    void StartRecord()
    {
        state = 2;
        FixdedPosition.transform.localPosition = new Vector3(0, 0.7f, -1);
        canClick = true;
        fangdajing.SetActive(false);
        PlayParticle(Star);
        HuaTong.SetActive(true);
        GetComponent<Animation>().Play("fk14_dihuatong");
        GameObject imageObj = GameObject.Find("UIScreen(Clone)");
        if (imageObj)
        {
            imageObj.SendMessage("ProgressBar", true);
        }
        // Timers run from now: the prompt at 30 seconds, the countdown voice at 54 and the end of
        // recording at 60.
        Invoke("NoVoice", 30);
        Invoke("EndRecord", 60);
        Invoke("TimeDown", 54);
    }

    void TimeDown()
    {
        script.PlayAudioClip(playVoice[15], 0);
    }

    /// <summary>
    /// Over about 7 seconds it swaps the table, shows eating, clears the scene and then chains
    /// ShowAnimation2.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        Click.SetActive(false);
        yield return new WaitForSeconds(1);
        PlayParticle(yan);
        zhuozi.SetActive(false);       //餐桌
        canzhuo.SetActive(true);
        lubo.SetActive(true);
        script.PlayAudioClip(playVoice[5], 0);
        AnimationReset("fk14_guancha", 1);
        GetComponent<Animation>().Play("fk14_guancha");

        yield return new WaitForSeconds(3);
        GetComponent<Animation>().Play("fk14_eat");
        script.PlayAudioClip(playVoice[16], 0);
        yield return new WaitForSeconds(3);
        PlayParticle(yan);
        canzhuo.SetActive(false);
        lubo.SetActive(false);
        StartCoroutine("ShowAnimation2");
    }

    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(1);
        AnimationReset("fk14_guancha", 1);
        GetComponent<Animation>().Play("fk14_guancha");
        script.PlayAudioClip(playVoice[6], 0);

        // Moves the camera anchor for the watch scene; ShowAnimation3 restores it.
        FixdedPosition.transform.localPosition = new Vector3(0, 1.45f, -2.59f);
        yield return new WaitForSeconds(3);
        // From here Update hands the watch clip off to the backpack clip.
        state = 4;
        GetComponent<Animation>().Play("fk14_kanbiao");
        yield return new WaitForSeconds(10);

        StartCoroutine("ShowAnimation3");
    }

    /// <summary>
    /// EndGame runs about 15 seconds after this starts: 1 + 3 + 6 seconds of waits, plus the
    /// 5-second Invoke.
    /// </summary>
    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(playVoice[7], 0);
        FixdedPosition.transform.localPosition = CameraPos;
        shubao.SetActive(false);
        AnimationReset("fk14_guancha", 1);
        GetComponent<Animation>().Play("fk14_guancha");

        wugui.SetActive(true);
        yield return new WaitForSeconds(3);
        state = 5;
        wugui.GetComponent<Animation>().Play("fk14_paxing");
        // The tortoise moves over 2 seconds; on arrival the poke clip starts and state 6 lets
        // Update trigger the tortoise's reaction.
        wugui.transform.DOLocalMove(new Vector3(-0.035f, 0.003f, 0.222f), 2).OnComplete(() =>
        {
            GetComponent<Animation>().Play("fk14_chuowugui");
            state = 6;
        });
        yield return new WaitForSeconds(6);
        Invoke("EndGame", 5);
    }

    /// <summary>
    /// Poses the model at the given time of a clip by sampling it while briefly enabled, then
    /// disables the clip state again.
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
        // Clears every pending timer and coroutine so none of them acts after the end message.
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(playVoice[9], 0);
        GameObject imageObj = GameObject.Find("UIScreen(Clone)");
        if (imageObj)
        {
            imageObj.SendMessage("ReGame", true);
        }
    }

    public override void Skill()
    {
        // EndRecord runs first, then CancelInvoke drops the pending NoVoice, TimeDown and
        // EndRecord timers so recording does not end twice.
        EndRecord();
        CancelInvoke();
    }
    /// <summary>
    /// Restores the same start layout as Awake, plus the camera rotation and the backpack and
    /// tortoise poses saved in Start, then asks the question again after 2 seconds.
    /// </summary>
    public override void ResetAll()
    {
        // Stops timers and coroutines first, so none of them moves objects after the layout is
        // restored.
        CancelInvoke();
        StopAllCoroutines();
        GameObject imageObj = GameObject.Find("UIScreen(Clone)");
        if (imageObj)
        {
            imageObj.SendMessage("ReGame", false);
        }
        fangdajing.SetActive(true);

        FixdedPosition.transform.localPosition = CameraPos;
        FixdedPosition.transform.localRotation = CameraRot;
        HuaTong.SetActive(false);
        Star.SetActive(false);
        canzhuo.SetActive(false);
        lubo.SetActive(false);
        zhuozi.SetActive(true);
        wugui.SetActive(false);
        wugui.transform.localPosition = wuguiPrePos;
        Click.SetActive(false);
        state = 0;
        SpeakIsOver = false;
        timer = 0;
        GetComponent<Animation>().Play("fk14_guancha");
        Invoke("Question", 2f);
        shubao.SetActive(true);
        shubao.transform.localPosition = shubaoPrePos;
        IsRecive = false;
    }

    /// <summary>
    /// Filled in Awake and Start, and read by the restore steps.
    /// </summary>
    Vector3 shubaoPrePos;
    Vector3 wuguiPrePos;
    Vector3 CameraPos;
    Quaternion CameraRot;

    /// <summary>
    /// Scene objects set in the inspector; each is used without a null check, so all must be
    /// assigned.
    /// </summary>
    public GameObject fangdajing;
    public GameObject Star;
    public GameObject HuaTong;
    public GameObject canzhuo;
    public GameObject shubao;
    public GameObject lubo;
    public GameObject zhuozi;
    public GameObject wugui;
    public GameObject yan;
    public GameObject FixdedPosition;
}
