/*
 * Runs a timed voice-and-animation sequence on an AR model. Start pops the model up and schedules
 * Question. Question leads into StartRecord, and StartRecord leads into EndRecord, each step on an
 * Invoke timer; Skill can call EndRecord early. After EndRecord and a 5-second wait, a tap on the
 * object named miaoxiaomei_01 starts ShowAnimation1, which chains into ShowAnimation2,
 * ShowAnimation3 and EndGame. Update reads the shared state field to choose the looping clip each
 * frame, and ResetAll returns everything to the pre-Question setup.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class ListenAndThinkAR : ARLogicBase
{
    //0：跳舞，等待问题
    //1：说话，xx想不想玩
    //2：听学生想玩的游戏
    public AudioClip[] playVoice = new AudioClip[20];

    private bool canClick = false;
    public GameObject Click;

    private int state = 0;
    private bool IsRecive = false;
    private bool SpeakIsOver = false;
    /// <summary>
    /// This is FixdedPosition's local position captured in Awake; EndRecord and ResetAll restore it
    /// after the sequence has moved it.
    /// </summary>
    private Vector3 CameraPos;

    public GameObject huatong;
    public GameObject stareffect;
    public GameObject shuizuguan;
    public GameObject youyongchi;
    public GameObject zhuozi;
    public GameObject FixdedPosition;
    public Animation[] fishes;

    /// <summary>
    /// Counts seconds after EndRecord, and only while SpeakIsOver is set.
    /// </summary>
    float timer = 0;

    void Awake()
    {
        state = 0;
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        // Index 19 is played with different arguments from every other clip in this file.
        script.PlayAudioClip(playVoice[19], 1, true);

        shuizuguan.transform.GetChild(3).gameObject.SetActive(false);
        shuizuguan.transform.GetChild(4).gameObject.SetActive(false);
        huatong.SetActive(false);
        shuizuguan.SetActive(false);
        youyongchi.SetActive(false);
        zhuozi.SetActive(false);
        stareffect.SetActive(false);

        CameraPos = FixdedPosition.transform.localPosition;
        IsRecive = false;
        Click.SetActive(false);
    }

    void Start()
    {
        state = 0;
        canClick = false;
        Click.SetActive(false);
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        // This tweens from the values set above: y grows from -0.1 to 0 and scale y from 0.1 to 1
        // over 1 second, with an OutBack overshoot.
        transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1).SetEase(Ease.OutBack);
        GetComponent<Animation>().Play("tiaowu_01");
        // This 10-second delay matches the one ResetAll schedules, so a reset replays the same
        // opening.
        Invoke("Question", 10);
    }

    public override void SetObjFix(bool fix)
    {
        // After the base call, the flag is forwarded to a MoveModelToCamera on the parent, if one
        // is present.
        base.SetObjFix(fix);
        MoveModelToCamera moveModelToCamera = transform.parent.GetComponent<MoveModelToCamera>();
        if (moveModelToCamera)
        {
            moveModelToCamera.SetFix(fix);
        }
    }

    void Update()
    {
        // After EndRecord, the tap prompt appears once about 5 seconds of frame time have built up
        // (roughly 300 frames at 60 fps). SpeakIsOver is then cleared so this runs only once.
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
            case 0:
                {
                    // Start already plays tiaowu_01, so state 0 waits for that clip to end, then
                    // replays it once and moves to state 4.
                    if (!GetComponent<Animation>().IsPlaying("tiaowu_01"))
                    {
                        GetComponent<Animation>().Play("tiaowu_01");
                        state = 4;
                    }
                    break;
                }
            case 1:
                {
                    if (!GetComponent<Animation>().IsPlaying("shuohua_01"))
                    {
                        GetComponent<Animation>().Play("shuohua_01");
                    }
                    break;
                }
            case 2:
                {
                    if (!GetComponent<Animation>().IsPlaying("dihuatong_01"))
                    {
                        // Before dihuatong_01 is replayed, the pose is sampled at 1 second into
                        // the clip.
                        AnimationReset("dihuatong_01", 1);
                        GetComponent<Animation>().Play("dihuatong_01");
                    }
                    break;
                }
            case 3:
                {
                    // State 3 has no clip of its own; the idle fallback below covers it.
                    break;
                }
            case 4:
                {
                    if (!GetComponent<Animation>().IsPlaying("tiaowu_01"))
                    {
                        GetComponent<Animation>().Play("zhuanquan_01");
                    }
                    break;
                }
            case 5:
                {
                    if (!GetComponent<Animation>().IsPlaying("zoulu_01"))
                    {
                        GetComponent<Animation>().Play("zoulu_01");
                    }
                    break;
                }
            case 6:
                {
                    if (!GetComponent<Animation>().IsPlaying("shenlanyao_01"))
                    {
                        GetComponent<Animation>().Play("xilian_01");
                        // State -1 matches no case, so afterwards only the idle fallback drives
                        // the model.
                        state = -1;
                    }
                    break;
                }
        }

        // When no clip is playing, for example in state 3 or -1, daiji_01 is used as the idle
        // clip.
        if (!GetComponent<Animation>().isPlaying)
        {
            GetComponent<Animation>().Play("daiji_01");
        }

        if (canClick)
        {
            // The ray is built from Input.mousePosition even when the trigger is a touch ending.
            if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.transform.name == "miaoxiaomei_01")
                    {
                        // Only state 3, reached through EndRecord, starts the showcase. A hit on
                        // any collider still falls through to NoVoice.
                        if (state == 3)
                        {
                            Click.SetActive(false);
                            canClick = false;
                            StartCoroutine("ShowAnimation1");
                        }
                    }
                    NoVoice();
                }
            }
        }
    }

    void NoVoice()
    {
        // This acts only during recording (state 2) and only if ReceiveVoice has not run. It is
        // reached from a tap or from the 30-second Invoke.
        if (state == 2 && !IsRecive)
        {
            script.PlayAudioClip(playVoice[1], 0, false);
            GameObject obj = GameObject.Find("UIScreen(Clone)");
            if (obj)
            {
                obj.SendMessage("Skill2", true);
            }
        }
    }

    void ReceiveVoice()
    {
        // Setting IsRecive suppresses the NoVoice prompt and makes EndRecord replay this response.
        IsRecive = true;
        script.PlayAudioClip(playVoice[2], 0, false);
        GetComponent<Animation>().Play("shuohua_01");
    }

    public override void OnGameShow()
    {

    }

    void TimeDown()
    {
        script.PlayAudioClip(playVoice[15], 0, false);
    }

    void EndRecord()
    {
        state = 3;
        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            obj.SendMessage("Skill2", false);
            obj.SendMessage("ProgressBar", false);
        }
        if (IsRecive)
        {
            ReceiveVoice();
        }
        huatong.SetActive(false);
        stareffect.SetActive(false);
        // Turning stareffect off and then on again restarts it rather than leaving it as it was.
        stareffect.SetActive(true);

        FixdedPosition.transform.localPosition = CameraPos;
        GetComponent<Animation>().Play("daiji_01");

        script.PlayAudioClip(playVoice[3], 0, false);

        // Starts the 5-second countdown in Update. canClick stays false until the countdown ends.
        SpeakIsOver = true;
        canClick = false;
    }

    void Question()
    {
        // Clears every pending Invoke, so a Question already scheduled elsewhere does not fire a
        // second time.
        CancelInvoke();
        state = 1;
        GetComponent<Animation>().Play("shuohua_01");
        script.PlayAudioClip(playVoice[0], 0, false);

        // Recording starts 12 seconds after the question clip begins.
        Invoke("StartRecord", 12);
    }

    void StartRecord()
    {
        state = 2;
        canClick = true;
        huatong.SetActive(true);
        stareffect.SetActive(true);

        // Moves the camera anchor closer for recording; EndRecord puts back CameraPos.
        FixdedPosition.transform.localPosition = new Vector3(0, 0.7f, -1f);
        GetComponent<Animation>().Play("dihuatong_01");

        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            obj.SendMessage("ProgressBar", true);
        }

        // Timeline from this point: a no-voice prompt at 30 s, a warning clip at 54 s and the end
        // of recording at 60 s. Skill ends recording early and cancels all three.
        Invoke("NoVoice", 30);
        Invoke("EndRecord", 60);

        Invoke("TimeDown", 54);
    }

    IEnumerator ShowAnimation1()
    {
        Click.SetActive(false);
        yield return new WaitForSeconds(1);

        script.PlayAudioClip(playVoice[5], 0, false);

        GetComponent<Animation>().Play("zhuanquan_01");
        zhuozi.SetActive(true);
        zhuozi.transform.localPosition = new Vector3(0, -0.1f, 0);
        zhuozi.transform.localScale = new Vector3(1, 0.1f, 1);
        zhuozi.transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        zhuozi.transform.DOScaleY(1, 1).SetEase(Ease.OutBack);
        // The zhuozi tween takes 1 second, so it has finished within this 3-second wait.
        yield return new WaitForSeconds(3);

        // State 6 lets Update switch to xilian_01 once shenlanyao_01 ends.
        state = 6;
        GetComponent<Animation>().Play("shenlanyao_01");

        yield return new WaitForSeconds(7);

        zhuozi.SetActive(false);
        StartCoroutine("ShowAnimation2");
    }

    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(1);

        script.PlayAudioClip(playVoice[6], 0, false);

        GetComponent<Animation>().Play("zhuanquan_01");
        yield return new WaitForSeconds(3);

        FixdedPosition.transform.localPosition = new Vector3(0, 3.78f, -10.11f);

        youyongchi.SetActive(true);
        youyongchi.transform.localPosition = new Vector3(0, 0, 2.287f);
        youyongchi.transform.localScale = Vector3.zero;
        // Each nested step takes 2 seconds: first a scale-up, then walking with zoulu_01 while the
        // object moves z from 2.287 to 1.589. Both finish inside the 5-second wait below, and
        // state -1 then hands control back to the idle fallback.
        youyongchi.transform.DOScale(Vector3.one, 2).SetEase(Ease.OutBack).OnComplete(() =>
         {
             state = 5;
             GetComponent<Animation>().Play("zoulu_01");
             youyongchi.transform.DOLocalMoveZ(1.589f, 2f).OnComplete(() =>
             {
                 state = -1;
             });
         });

        yield return new WaitForSeconds(5);

        youyongchi.SetActive(false);
        StartCoroutine("ShowAnimation3");
    }

    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1);

        GetComponent<Animation>().Play("zhuanquan_01");
        script.PlayAudioClip(playVoice[7], 0, false);

        FixdedPosition.transform.localPosition = new Vector3(0, 1.6f, -3.58f);

        shuizuguan.SetActive(true);
        shuizuguan.transform.localPosition = new Vector3(0, -0.6f, 0.6f);
        shuizuguan.transform.localScale = new Vector3(1, 0.1f, 1);
        shuizuguan.transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        // The children and fish are shown only after the 1-second pop-up finishes. The fish are
        // set to loop so they keep going through the 20-second wait.
        shuizuguan.transform.DOScaleY(1, 1).SetEase(Ease.OutBack).OnComplete(() =>
          {
              GetComponent<Animation>().Play("kanxiaoyu_01");
              shuizuguan.transform.GetChild(3).gameObject.SetActive(true);
              shuizuguan.transform.GetChild(4).gameObject.SetActive(true);

              foreach (Animation fish in fishes)
              {
                  fish.wrapMode = WrapMode.Loop;
                  fish.Play("idle");
              }
          });

        yield return new WaitForSeconds(20);

        shuizuguan.SetActive(false);
        // Invoke is used because EndGame stops all coroutines, this one included.
        Invoke("EndGame", 5f);
    }

    void AnimationReset(string name, float time)
    {
        // The clip is enabled just long enough for Sample to apply the pose at the given time in
        // seconds. It is then disabled again so it does not keep blending.
        GetComponent<Animation>()[name].time = time;
        GetComponent<Animation>()[name].enabled = true;
        GetComponent<Animation>().Sample();
        GetComponent<Animation>()[name].enabled = false;
    }

    void EndGame()
    {
        // Stops any pending timers and showcase coroutines before the closing clip.
        CancelInvoke();
        StopAllCoroutines();

        script.PlayAudioClip(playVoice[9], 0, false);
        GetComponent<Animation>().Play("daiji_01");

        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            obj.SendMessage("ReGame", true);
        }
    }

    public override void Skill()
    {
        // EndRecord runs first. CancelInvoke then removes the pending NoVoice, TimeDown and
        // EndRecord calls, so recording does not end a second time at 60 s.
        EndRecord();
        CancelInvoke();
    }

    public override void ResetAll()
    {
        // The timers and coroutines must stop first, or a pending step would reopen objects hidden
        // below.
        CancelInvoke();
        StopAllCoroutines();
        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            obj.SendMessage("ReGame", false);
        }

        FixdedPosition.transform.localPosition = CameraPos;
        shuizuguan.transform.GetChild(3).gameObject.SetActive(false);
        shuizuguan.transform.GetChild(4).gameObject.SetActive(false);
        Click.SetActive(false);
        huatong.SetActive(false);
        shuizuguan.SetActive(false);
        youyongchi.SetActive(false);
        zhuozi.SetActive(false);
        stareffect.SetActive(false);
        state = 0;
        canClick = false;
        SpeakIsOver = false;
        timer = 0;
        GetComponent<Animation>().Play("tiaowu_01");
        // This repeats what Start and Awake set up, so the sequence begins again from state 0.
        Invoke("Question", 10);
        IsRecive = false;
    }
}
