/*
 * Runs a timed AR scene in which a model bounces in, asks a question, opens a recording window,
 * waits for a tap on one named object, plays a chain of reactions and then ends the game. The
 * `state` field links the steps: Update loops an animation in states 1 and 4, accepts the tap only
 * in state 3, and NoVoice acts only in state 2. Steps are scheduled with Invoke delays and
 * coroutines, and the UI object found by name "UIScreen(Clone)" is driven through SendMessage.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
public class CloudAR : ARLogicBase
{

    public GameObject Click;
    /// <summary>
    /// Gates tap raycasts in Update; it turns true in StartRecord and again five seconds after
    /// EndRecord.
    /// </summary>
    private bool canClick = false;
    public GameObject xiguapi;
    public GameObject Toy_1;
    public GameObject Toy_3;
    public GameObject Toy_4;
    public GameObject Star;
    public GameObject putao;
    public GameObject HuaTong;
    private Vector3 CameraPos;
    public GameObject FixdedPosition;
    /// <summary>
    /// The code reads indices up to 19, so the array must keep at least 20 entries or those calls
    /// throw.
    /// </summary>
    public AudioClip[] playVoice = new AudioClip[20];
    /// <summary>
    /// Scene step: 1 is after the question, 2 is recording, 3 waits for the tap, and 4 is while
    /// Toy_3 walks.
    /// </summary>
    private int state = 0;
    private bool IsRecive = false;
    /// <summary>
    /// Together with timer, this forms the five-second wait after EndRecord before the click hint
    /// and taps return.
    /// </summary>
    private bool SpeakIsOver = false;
    private float timer = 0;
    void Awake()
    {
        state = 0;
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(playVoice[19], 1, true);
        putao.SetActive(false);
        Toy_1.SetActive(true);
        Star.SetActive(false);
        Toy_3.SetActive(false);
        Toy_4.SetActive(false);
        HuaTong.SetActive(false);
        // Saved before anything moves the anchor, so that EndRecord and ResetAll can put it back.
        CameraPos = FixdedPosition.transform.localPosition;
        IsRecive = false;
        Click.SetActive(false);
    }

    // Use this for initialization
    void Start ()
    {
        state = 0;
        canClick = false;
        Click.SetActive(false);
        // The model starts squashed to 0.1 height and 0.1 below rest, then bounces to y 0 and
        // scale 1 in one second; Question fires three seconds later.
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        transform.DOLocalMoveY(0, 1.0f).SetEase(Ease.OutBounce);
        transform.DOScaleY(1, 1.0f).SetEase(Ease.OutBounce);
        script.PlayAudioClip(playVoice[13], 0);
        GetComponent<Animation>().Play("eat_02");
        Invoke("Question",3);
    }
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // The fix flag is passed on only when the parent has a MoveModelToCamera.
        MoveModelToCamera moveModelToCamera = transform.parent.GetComponent<MoveModelToCamera>();
        if (moveModelToCamera)
        {
            moveModelToCamera.SetFix(fix);
        }
    }

    // Update is called once per frame
	void Update ()
    {
        if (SpeakIsOver)
        {
            timer += Time.deltaTime;
            // This counts elapsed time, not frames; at 60 frames per second it trips on about the
            // 301st frame.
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
                break;
            case 1:
                // When talk_01 ends, the pose is sampled at 1.0 seconds and the clip replays, so
                // it keeps looping while in state 1.
                if (!GetComponent<Animation>().IsPlaying("talk_01"))
                {
                    AnimationReset("talk_01", 1.0f);
                    GetComponent<Animation>().Play("talk_01");
                }
                break;
            case 2:
                break;
            case 3:
                break;
            case 4:
                if (!Toy_3.GetComponent<Animation>().IsPlaying("walk_01"))
                    Toy_3.GetComponent<Animation>().Play("walk_01");
                break;
            case 5:
                break;
            case 6:
                break;
            default:
                break;
        }
        if (canClick)
        {
            if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                // The ray is built from Input.mousePosition for both the mouse and the touch case.
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit))
                {
                    // Runs on any hit before the name check, but it only acts in state 2.
                    NoVoice();
                    switch (hit.transform.name)
                    {
                        // Only this object, and only in state 3, starts the reaction chain; taps
                        // are shut off first so it cannot start twice.
                        case "zhuxiaopang_01":
                            if (state == 3)
                            {
                                Click.SetActive(false);
                                canClick = false;
                                StartCoroutine("ShowAnimation1");
                            }
                            break;
                        default:
                            break;

                    }


                }
            }
        }
    }
    /// <summary>
    /// Reached both by a tap during recording and by the 30-second Invoke from StartRecord; it
    /// plays clip 1 and asks the UI to show Skill2.
    /// </summary>
    private void NoVoice()
    {
        if (state == 2 && !IsRecive)
        {
            script.PlayAudioClip(playVoice[1], 0);
            GameObject go = GameObject.Find("UIScreen(Clone)");
            if (go)
                go.SendMessage("Skill2", true);
        }
    }
    private void ReceiveVoice()
    {
        IsRecive = true;
        script.PlayAudioClip(playVoice[2], 0);
        GetComponent<Animation>().Play("talk_01");
    }
    /// <summary>
    /// An inactive effect is only activated; an active one is stopped and played again so the
    /// effect restarts.
    /// </summary>
    private void PlayParticle(GameObject se)
    {
        if (!se.activeSelf)
        {
            se.SetActive(true);
            return;
        }
        se.GetComponent<ParticleSystem>().Stop();
        se.GetComponent<ParticleSystem>().Play();
    }

    

    public override void OnGameShow()
    {
    }
    /// <summary>
    /// Reached from the 60-second Invoke or from Skill; it moves to state 3, hides the recording
    /// UI, restores the anchor and starts the five-second countdown.
    /// </summary>
    private void EndRecord()
    {
        state = 3;
        GameObject go = GameObject.Find("UIScreen(Clone)");
        if (go)
        {
            go.SendMessage("Skill2", false);
            go.SendMessage("ProgressBar", false);
        }
        if (IsRecive)
            ReceiveVoice();
        HuaTong.SetActive(false);
        PlayParticle(Star);
        FixdedPosition.transform.localPosition = CameraPos;
        GetComponent<Animation>().Play("talk_01");
        
        script.PlayAudioClip(playVoice[3], 0);
        SpeakIsOver = true;
        canClick = false;
    }
    /// <summary>
    /// Hides Toy_1 and bounces xiguapi up from 0.28 below over one second.
    /// </summary>
    private void Question()
    {
        Toy_1.SetActive(false);
        Star.SetActive(true);
        xiguapi.SetActive(true);
        xiguapi.transform.localPosition = new Vector3(0, -0.28f, 0);
        xiguapi.transform.localScale = new Vector3(1, 0.1f, 1);
        xiguapi.transform.DOLocalMoveY(0, 1.0f).SetEase(Ease.OutBounce);
        xiguapi.transform.DOScaleY(1, 1.0f).SetEase(Ease.OutBounce).OnComplete(()=> {
            // Clears every pending Invoke on this component before the 12-second wait for
            // StartRecord is scheduled.
            CancelInvoke();
            state = 1;
            GetComponent<Animation>().Play("talk_01");
            script.PlayAudioClip(playVoice[0], 0);
            Invoke("StartRecord", 12);
        });
        
    }
    /// <summary>
    /// The timers count from this call: NoVoice at 30 s, the TimeDown clip at 54 s and EndRecord at
    /// 60 s.
    /// </summary>
    private void StartRecord()
    {
        state = 2;
        HuaTong.SetActive(true);
        PlayParticle(Star);
        canClick = true;
        // EndRecord and ResetAll move the anchor back to CameraPos.
        FixdedPosition.transform.localPosition = new Vector3(0, 0.7f, -1f);
        GetComponent<Animation>().Play("give_01");
        GameObject go = GameObject.Find("UIScreen(Clone)");
        if (go)
            go.SendMessage("ProgressBar", true);
        Invoke("NoVoice", 30);
        Invoke("EndRecord", 60);
        Invoke("TimeDown", 54);
    }
    void TimeDown()
    {
        script.PlayAudioClip(playVoice[15], 0);
    }
    /// <summary>
    /// From the tap, this takes 6 s, ShowAnimation2 takes 7 s, and ShowAnimation3 takes 7 s plus a
    /// 2-second EndGame delay, about 22 s in all.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        Click.SetActive(false);
        yield return new WaitForSeconds(1);
        PlayParticle(Star);
        putao.SetActive(true);
        GetComponent<Animation>().Play("talk_01");
        script.PlayAudioClip(playVoice[5], 0);
        yield return new WaitForSeconds(3);
        GetComponent<Animation>().Play("eat_01");
        script.PlayAudioClip(playVoice[12], 0);
        yield return new WaitForSeconds(2);
        putao.SetActive(false);
        StartCoroutine("ShowAnimation2");
    }
    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(1);
        GetComponent<Animation>().Play("talk_01");
        script.PlayAudioClip(playVoice[6], 0);
        yield return new WaitForSeconds(3);
        // Makes Update loop Toy_3's walk for the three seconds it is visible.
        state = 4;
        Toy_3.SetActive(true);
        yield return new WaitForSeconds(3);
        Toy_3.SetActive(false);
        StartCoroutine("ShowAnimation3");
    }
    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1);
        GetComponent<Animation>().Play("talk_01");
        script.PlayAudioClip(playVoice[7], 0);
        PlayParticle(Star);
        Toy_4.SetActive(true);
        yield return new WaitForSeconds(3);
        GetComponent<Animation>().Play("kouzi_01");
        yield return new WaitForSeconds(3);
        Toy_4.SetActive(false);
        Invoke("EndGame", 2);
    }
    /// <summary>
    /// The state is briefly enabled at the given time and sampled, then disabled, so the pose jumps
    /// to that frame without the state staying active.
    /// </summary>
    private void AnimationReset(string name, float time)
    {
        GetComponent<Animation>()[name].time = time;
        GetComponent<Animation>()[name].enabled = true;
        GetComponent<Animation>().Sample();
        GetComponent<Animation>()[name].enabled = false;
    }
    /// <summary>
    /// Stops every timer and coroutine so no scheduled step runs after the end, then sends ReGame
    /// true to the UI.
    /// </summary>
    void EndGame()
    {
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(playVoice[9], 0);//结束语音9
        GameObject go = GameObject.Find("UIScreen(Clone)");
        if (go)
            go.SendMessage("ReGame", true);
    }
    /// <summary>
    /// Ends recording at once; the CancelInvoke that follows drops the pending NoVoice, TimeDown
    /// and EndRecord calls, so EndRecord does not run again at 60 s.
    /// </summary>
    public override void Skill()
    {
        EndRecord();
        CancelInvoke();
    }
    /// <summary>
    /// Returns objects, flags and the anchor to their start values and tells the UI ReGame false.
    /// Unlike Start, it has no bounce-in and waits five seconds before Question.
    /// </summary>
    public override void ResetAll()
    {
        CancelInvoke();
        StopAllCoroutines();
        GameObject go = GameObject.Find("UIScreen(Clone)");
        if (go)
            go.SendMessage("ReGame", false);
        Toy_1.SetActive(true);
        Star.SetActive(false);
        Toy_3.SetActive(false);
        Toy_4.SetActive(false);
        putao.SetActive(false);
        HuaTong.SetActive(false);
        Click.SetActive(false);
        FixdedPosition.transform.localPosition = CameraPos;
        state = 0;
        xiguapi.SetActive(false);
        canClick = false;
        SpeakIsOver = false;
        timer = 0;
        script.PlayAudioClip(playVoice[13], 0);
        GetComponent<Animation>().Play("eat_02");
        Invoke("Question",5);
        IsRecive = false;
    }
}
