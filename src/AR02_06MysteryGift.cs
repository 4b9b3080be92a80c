/*
 * Runs an AR scene in which the JuanJuanYang character opens, asks a question, then holds a
 * microphone while the UI shows a progress bar for up to 60 seconds, ended by the EndRecord timer
 * or by Skill. After the spoken reply, a tap on the character and then three taps on the
 * wangYuanJing object move index through even waiting values and odd busy values. Each
 * wangYuanJing tap shows pic with the next of three materials. Coroutines bring wangYuanJing and
 * its ring back after the first two pictures, and the third schedules EndGame. ResetAll cancels
 * timers and coroutines and rebuilds the opening state.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class AR02_06MysteryGift : ARLogicBase
{
    /// <summary>
    /// Rings[0] marks the character once the reply ends, and Rings[1] marks wangYuanJing whenever a
    /// tap on it is awaited.
    /// </summary>
    public GameObject[] Rings;
    /// <summary>
    /// Indexed by position: 7 loops on channel 1, 0 and 1 are the question and the reply, 10 the
    /// no-voice prompt, 8 the countdown, and 3 to 5 and 9 the ending steps. The array needs at
    /// least eleven entries.
    /// </summary>
    public AudioClip[] clips;
    Animation JuanJuanYang;
    /// <summary>
    /// Overwritten in Awake with JuanJuanYang's children, all hidden. Start needs at least fourteen
    /// of them.
    /// </summary>
    public GameObject[] objs;
    /// <summary>
    /// The three pictures shown on pic, one for each wangYuanJing tap, in order.
    /// </summary>
    public Material[] mats;
    public Transform huatong;
    private Transform FixedPostion;
    private Vector3 PreFixedPos;
    GameObject wangYuanJing;
    GameObject pic;
    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(clips[7], 1, true);
        JuanJuanYang = transform.Find("fk07_01").GetComponent<Animation>();
        objs = new GameObject[JuanJuanYang.transform.childCount];

        for (int i = 0; i < objs.Length; i++)
        {
            objs[i] = JuanJuanYang.transform.GetChild(i).gameObject;
            objs[i].SetActive(false);
        }
        FixedPostion = transform.parent.parent.Find("FixdedPosition");
        wangYuanJing = transform.Find("fk02_06_wangyuanjing").gameObject;
        pic = transform.Find("pic").gameObject;
        PreFixedPos = FixedPostion.localPosition;
    }
    private bool canClick = false;
    private bool isSpeaking = false;
    /// <summary>
    /// The scene step: 0 and 1 around the first tap during recording, 2 after the reply, 3 while
    /// ShowAnimation1 runs, then 4, 6 and 8 await a wangYuanJing tap and 5, 7 and 9 cover each
    /// picture.
    /// </summary>
    private int index = 0;
    // Use this for initialization
    void Start()
    {
        canClick = false;
        Rings[0].SetActive(false);
        Rings[1].SetActive(false);
        pic.SetActive(false);
        // Only children 1, 5, 11, 12 and 13 start visible. Question hides 5, and StartRecord hides
        // 11.
        objs[1].SetActive(true);
        objs[5].SetActive(true);
        objs[11].SetActive(true);
        objs[12].SetActive(true);
        objs[13].SetActive(true);
        huatong.gameObject.SetActive(false);
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        this.transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        this.transform.DOScaleY(1, 1).SetEase(Ease.OutBack);
        JuanJuanYang.Play("kaichang");
        // Question is due 2.2 s after the opening animation starts.
        this.Invoke("Question", 2.2f);
    }

    void Question()
    {
        JuanJuanYang.Play("fk07_talk");
        objs[5].SetActive(false);
        script.PlayAudioClip(clips[0], 0);
        // StartRecord fires 14 s after the question clip starts.
        this.Invoke("StartRecord", 14);
    }

    // Update is called once per frame
    void Update()
    {
        if (isSpeaking)
        {
            if (!script.IsPlaying(0))
            {
                Rings[0].SetActive(true);
                isSpeaking = false;
                canClick = true;
            }
        }
        // Taps count only while canClick is set: from StartRecord until EndRecord or Skill, then
        // again once the reply has finished.
        if (canClick)
        {
            if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.transform.name == "juanjuanyang_01" && canClick)
                    {
                        if (index == 2)
                        {
                            Rings[0].SetActive(false);
                            StartCoroutine("ShowAnimation1");
                            index = 3;
                        }
                        if (index == 0)
                        {
                            GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
                            if (uiScreen)
                            {
                                uiScreen.SendMessage("Skill2", true);
                            }
                            index = 1;
                        }
                    }
                    // At 4, 6 and 8 a tap hides Rings[1] and wangYuanJing, shows the next picture
                    // and moves to the odd value, so taps during a picture do nothing.
                    if (hit.transform.name == "fk02_06_wangyuanjing")
                    {
                        if (index == 4)
                        {
                            Rings[1].SetActive(false);
                            wangYuanJing.SetActive(false);
                            pic.SetActive(true);
                            pic.GetComponent<Renderer>().material = mats[0];
                            StartCoroutine("ShowAnimation2");
                            index = 5;
                        }
                        if (index == 6)
                        {
                            Rings[1].SetActive(false);
                            wangYuanJing.SetActive(false);
                            pic.SetActive(true);
                            pic.GetComponent<Renderer>().material = mats[1];
                            StartCoroutine("ShowAnimation3");
                            index = 7;
                        }
                        if (index == 8)
                        {
                            Rings[1].SetActive(false);
                            wangYuanJing.SetActive(false);
                            pic.SetActive(true);
                            pic.GetComponent<Renderer>().material = mats[2];
                            index = 9;
                            // The third picture ends the scene 2 s later instead of starting
                            // another coroutine.
                            this.Invoke("EndGame", 2);
                        }
                    }
                }

            }
        }
    }

    /// <summary>
    /// Arms NoVoice at 30 s, TimeDown at 54 s and EndRecord at 60 s. The CancelInvoke in EndRecord
    /// or Skill drops any of them still pending.
    /// </summary>
    void StartRecord()
    {
        canClick = true;
        huatong.gameObject.SetActive(true);
        objs[11].SetActive(false);
        JuanJuanYang.Play("fk07_dihuatong");
        JuanJuanYang.PlayQueued("fk07_xunhuan");
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("ProgressBar", true);
        }
        this.Invoke("NoVoice", 30);
        this.Invoke("EndRecord", 60);
        this.Invoke("TimeDown", 54);
    }

    public void NoVoice()
    {
        script.PlayAudioClip(clips[10], 0);
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("Skill2", true);
        }

    }
    void TimeDown()
    {
        script.PlayAudioClip(clips[8], 0);
    }
    /// <summary>
    /// Hides the UI bar and Skill2, plays the reply, and sets isSpeaking so Update shows Rings[0]
    /// when the reply ends. Index 2 arms the next tap.
    /// </summary>
    void EndRecord()
    {

        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("Skill2", false);
            uiScreen.SendMessage("ProgressBar", false);
        }
        canClick = false;
        isSpeaking = true;
        JuanJuanYang.Play("fk07_talk");
        huatong.gameObject.SetActive(false);
        script.PlayAudioClip(clips[1], 0);
        index = 2;
        this.CancelInvoke();
    }

    /// <summary>
    /// 1 s after the tap this plays clips[3] and moves FixdedPosition. 3 s later it shows Rings[1]
    /// and sets index 4 so the first wangYuanJing tap counts.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(clips[3], 0);
        FixedPostion.localPosition = new Vector3(1.488f, 0.66f, -1.1f);
        yield return new WaitForSeconds(3);
        Rings[1].SetActive(true);
        index = 4;

    }

    /// <summary>
    /// 4 s after the first picture appears, this plays clips[4], hides pic and restores
    /// wangYuanJing. 3 s later it arms index 6.
    /// </summary>
    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(4);
        script.PlayAudioClip(clips[4], 0);
        wangYuanJing.SetActive(true);
        pic.SetActive(false);
        yield return new WaitForSeconds(3);
        Rings[1].SetActive(true);
        index = 6;

    }

    /// <summary>
    /// The same steps for the second picture, with 5 s waits, ending at index 8.
    /// </summary>
    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(5);
        script.PlayAudioClip(clips[5], 0);
        wangYuanJing.SetActive(true);
        pic.SetActive(false);
        yield return new WaitForSeconds(5);
        Rings[1].SetActive(true);
        index = 8;
    }

    /// <summary>
    /// Cancels timers and coroutines, plays clips[9] and tells the UI to offer a replay.
    /// </summary>
    void EndGame()
    {
        this.CancelInvoke();
        this.StopAllCoroutines();
        script.PlayAudioClip(clips[9], 0);
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("ReGame", true);
        }
    }

    /// <summary>
    /// Runs the same steps as EndRecord inline, so a change to either should be made to both.
    /// </summary>
    public override void Skill()
    {
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("Skill2", false);
            uiScreen.SendMessage("ProgressBar", false);
        }
        canClick = false;
        isSpeaking = true;
        JuanJuanYang.Play("fk07_talk");
        huatong.gameObject.SetActive(false);
        script.PlayAudioClip(clips[1], 0);
        index = 2;
        this.CancelInvoke();
    }

    /// <summary>
    /// Cancels timers and coroutines first, so no earlier ShowAnimation or EndGame can fire into
    /// the new run. It then restores flags, rings, pic, wangYuanJing, the visible children and
    /// FixdedPosition, and replays the intro.
    /// </summary>
    public override void ResetAll()
    {
        this.CancelInvoke();
        this.StopAllCoroutines();
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("ReGame", false);
        }

        Rings[0].SetActive(false);
        Rings[1].SetActive(false);
        index = 0;
        canClick = false;
        isSpeaking = false;
        huatong.gameObject.SetActive(false);
        pic.SetActive(false);
        wangYuanJing.SetActive(true);
        objs[1].SetActive(true);
        objs[5].SetActive(true);
        objs[11].SetActive(true);
        objs[12].SetActive(true);
        objs[13].SetActive(true);
        FixedPostion.localPosition = PreFixedPos;
        JuanJuanYang.Play("kaichang");
        this.Invoke("Question", 2.2f);
    }

    /// <summary>
    /// Passes the fix flag to the base class and, when the parent has one, to its
    /// MoveModelToCamera.
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera moveModelToCamera = transform.parent.GetComponent<MoveModelToCamera>();
        if (moveModelToCamera)
        {
            moveModelToCamera.SetFix(fix);
        }
    }
}
