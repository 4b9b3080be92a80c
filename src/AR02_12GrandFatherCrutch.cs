/*
 * Runs one timed AR scene as a chain of Invoke timers and coroutines. Start plays a pop-up
 * entrance, and Drawing tweens an effect and shows TheGreatWall. Question then plays a prompt and
 * opens a recording window through StartRecord, which EndRecord closes either on its 60-second
 * timer or when Skill is called. Update waits for the reply clip to finish, shows Ring, and on a
 * tap of the "shaxiaopi_01" collider starts ShowAnimation1, which chains into ShowAnimation2,
 * ShowAnimation3 and EndGame. The fields canClick, isSpeaking and index decide what a tap does,
 * and ResetAll cancels pending timers and coroutines and restarts from Drawing.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using EasyAR;

public class AR02_12GrandFatherCrutch : ARLogicBase
{
    /// <summary>
    /// Filled in Awake from four children of the fk02_12_shapi01 model. The show coroutines toggle
    /// them by slot, so the order of the Find calls decides which object each slot holds.
    /// </summary>
    private GameObject[] papers=new GameObject[4];
    public GameObject Ring;
    public AudioClip[] clips;
    public GameObject TheGreatWall;
    public GameObject huaTong;
    public GameObject huabi;
    public GameObject huaBan;
    private Animator shapiModel;
    private GameObject pic;
    private Animation ShaPi;
    private bool canClick = false;
    private bool isSpeaking = false;
    /// <summary>
    /// Tap stage: 0 while recording is open, 1 after the first tap sent Skill2, 2 once the reply
    /// clip ends and Ring is shown, and 3 after the show has started. ResetAll puts it back to 0.
    /// </summary>
    private int index = 0;
    private Transform FixedPostion;
    private Vector3 PreFixedPos;
    private GameObject Effect;
    private Vector3 effectPrePos;
    private GameObject EffectPos;
    void Awake()
    {
        // script is inherited from ARLogicBase, and every later audio call and the IsPlaying poll
        // in Update go through it, so an ARVoice object with a VoiceManager must exist when this
        // runs.
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(clips[8], 1, true);
        shapiModel = transform.Find("fk02_12_shapi01").GetComponent<Animator>();
        pic = transform.Find("pic").gameObject;
        papers[0] = shapiModel.transform.Find("fk02_12_zhi01").gameObject;
        papers[1] = shapiModel.transform.Find("fk02_12_zhi02").gameObject;
        papers[2] = shapiModel.transform.Find("fk02_12_zhibei").gameObject;
        papers[3] = shapiModel.transform.Find("fk02_12_zhichuan").gameObject;
        ShaPi = transform.Find("fk02_01").GetComponent<Animation>();
        Effect = ShaPi.transform.Find("effect").gameObject;
        effectPrePos = Effect.transform.localPosition;
        EffectPos = GameObject.Find("effectPos");

        // Looks two levels up, so this component needs a grandparent with a FixdedPosition child
        // or Awake throws.
        FixedPostion = transform.parent.parent.Find("FixdedPosition");
        PreFixedPos = FixedPostion.localPosition;
    }
	void Start ()
    {
        huaTong.SetActive(false);
        canClick = false;
        Ring.SetActive(false);
        shapiModel.gameObject.SetActive(false);
        pic.SetActive(false);
        Effect.SetActive(false);
        TheGreatWall.SetActive(false);
        huabi.SetActive(true);
        huaBan.SetActive(true);
        for (int i = 0; i < papers.Length; i++)
        {
            papers[i].SetActive(false);
        }
        // Starts squashed to a tenth of its height and 0.1 below rest. Both tweens then run for 1
        // second with OutBack, overshooting slightly before settling at y 0 and scale 1.
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1).SetEase(Ease.OutBack);

        ShaPi.Play("fk02_huahua");
        // Drawing starts 3 seconds after fk02_huahua begins, and ResetAll repeats the same two
        // calls.
        Invoke("Drawing", 3);
    }

    void Drawing()
    {
        Effect.SetActive(true);
        // Nested callbacks order the intro: a 3 s effect move, then the wall grows along Z from 0
        // while the character turns for 3 s. The wall is hidden and Question called only when the
        // turn ends, about 6 seconds after Drawing starts.
        Effect.transform.DOMove(EffectPos.transform.position,3).OnComplete(delegate() {
            TheGreatWall.SetActive(true);
            Effect.SetActive(false);
            TheGreatWall.transform.localScale = new Vector3(1, 1, 0);
            TheGreatWall.transform.DOScaleZ(1, 1).SetEase(Ease.OutBack);
            ShaPi.transform.DORotate(new Vector3(0, 180, 0), 3).OnComplete(delegate()
            {
                TheGreatWall.SetActive(false);
                Question();
            });
        });
        
    }

    void Question()
    {
        huaTong.SetActive(true);
        huabi.SetActive(false);
        huaBan.SetActive(false);
        ShaPi.Play("fk02_talk");
        script.PlayAudioClip(clips[0], 0, false);
        // Opens the recording window 12 seconds after the prompt starts.
        Invoke("StartRecord", 12);
    }

    void StartRecord()
    {
        // Allows the first tap, at index 0, while recording is open.
        canClick = true;
        ShaPi.Play("fk02_give");
        ShaPi.PlayQueued("xunhuan");
        GameObject game = GameObject.Find("UIScreen(Clone)");
        if (game)
        {
            game.SendMessage("ProgressBar", true);
        }
        // Three timers are measured from this call: NoVoice at 30 s, TimeDown at 54 s and a forced
        // EndRecord at 60 s.
        Invoke("NoVoice", 30);
        Invoke("EndRecord", 60);
        Invoke("TimeDown", 54);
    }

    void EndRecord()
    {
        GameObject game = GameObject.Find("UIScreen(Clone)");
        if (game)
        {
            game.SendMessage("Skill2", false);
            game.SendMessage("ProgressBar", false);
        }
        // Taps stay blocked until Update sees the reply clip finish.
        canClick = false;
        isSpeaking = true;
        ShaPi.Play("fk02_talk");
        script.PlayAudioClip(clips[1], 0, false);
        // Cancels every pending Invoke on this component. If Skill ends recording early, the
        // NoVoice, TimeDown and EndRecord timers from StartRecord therefore never fire.
        CancelInvoke();
    }

    /// <summary>
    /// Fired 30 s into recording, it sends Skill2 true, the same message a first tap sends.
    /// </summary>
    public void NoVoice()
    {
        script.PlayAudioClip(clips[9], 0, false);
        GameObject game = GameObject.Find("UIScreen(Clone)");
        if (game)
        {
            game.SendMessage("Skill2", true);
        }
    }

    void TimeDown()
    {
        script.PlayAudioClip(clips[7], 0, false);
    }

    void Update()
    {
        // Polls each frame after EndRecord, and once IsPlaying(0) reports the reply has ended, it
        // arms the second tap stage.
        if (isSpeaking)
        {
            if (!script.IsPlaying(0))
            {
                Ring.SetActive(true);
                isSpeaking = false;
                canClick = true;
                index = 2;
            }
        }

        // A mouse press or the end of the first touch both count as a tap.
        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo))
            {
                if (hitInfo.transform.name == "shaxiaopi_01" && canClick)
                {
                    // The index 2 check comes first and moves to 3, so one tap advances at most
                    // one stage, and a tap at index 1 or 3 does nothing.
                    if (index == 2)
                    {
                        Ring.SetActive(false);
                        StartCoroutine("ShowAnimation1");
                        index = 3;
                    }
                    if (index == 0)
                    {
                        GameObject game = GameObject.Find("UIScreen(Clone)");
                        if (game)
                        {
                            game.SendMessage("Skill2", true);
                        }
                        index = 1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Timeline traced from the tap: clips[3] at 1 s, the animated model replaces ShaPi at 4 s, and
    /// papers[0] swaps to papers[3] at 5 s. Then clips[4] and pic come at 9 s, ShowAnimation3
    /// starts at 13 s, papers[1] swaps to papers[2] at 15.5 s, and EndGame runs at 20.5 s.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(clips[3], 0, false);
        yield return new WaitForSeconds(3);
        ShaPi.gameObject.SetActive(false);
        shapiModel.gameObject.SetActive(true);
        // ShowAnimation3 clears ToPlay1 before setting ToPlay2, so the Animator never sees both
        // true.
        shapiModel.SetBool("ToPlay1", true);
        papers[0].SetActive(true);
        yield return new WaitForSeconds(1.0f);
        papers[0].SetActive(false);
        papers[3].SetActive(true);
        StartCoroutine("ShowAnimation2");
    }

    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(4);
        papers[3].SetActive(false);
        script.PlayAudioClip(clips[4], 0, false);
        pic.SetActive(true);
        yield return new WaitForSeconds(4);
        StartCoroutine("ShowAnimation3");
    }

    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(clips[5], 0, false);
        pic.SetActive(false);
        papers[1].SetActive(true);
        shapiModel.SetBool("ToPlay1", false);
        shapiModel.SetBool("ToPlay2", true);
        yield return new WaitForSeconds(1.5f);
        papers[1].SetActive(false);
        papers[2].SetActive(true);
        yield return new WaitForSeconds(4);
        // Because EndGame goes through Invoke, a CancelInvoke from ResetAll in that last second
        // stops it.
        Invoke("EndGame", 1);
    }

    void EndGame()
    {
        // Clears leftover timers and coroutines before sending ReGame true to the UI object.
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(clips[6], 0, false);
        shapiModel.SetBool("ToPlay2", false);
        shapiModel.Stop();
        GameObject game = GameObject.Find("UIScreen(Clone)");
        if (game)
        {
            game.SendMessage("ReGame", true);
        }
    }

    /// <summary>
    /// Ends recording at once, taking the same path as the 60-second timer.
    /// </summary>
    public override void Skill()
    {
        EndRecord();
    }

    public override void ResetAll()
    {
        // Stops a pending Drawing, StartRecord, the recording timers and the show coroutines, so
        // none of them fire into the restarted scene.
        CancelInvoke();
        StopAllCoroutines();
        GameObject game = GameObject.Find("UIScreen(Clone)");
        if (game)
        {
            game.SendMessage("ReGame", false);
        }
        Ring.SetActive(false);
        papers[2].SetActive(false);
        // Swaps back from the animated model to ShaPi, reversing the swap in ShowAnimation1.
        shapiModel.gameObject.SetActive(false);
        ShaPi.gameObject.SetActive(true);
        canClick = false;
        isSpeaking = false;
        huaTong.SetActive(false);
        Effect.SetActive(false);
        huabi.SetActive(true);
        huaBan.SetActive(true);
        // Puts the character back on its local rest spot and undoes the turn in Drawing, so the
        // next turn starts from -60°.
        ShaPi.transform.localPosition = Vector3.zero;
        ShaPi.transform.eulerAngles = new Vector3(0, -60, 0);
        index = 0;
        Effect.transform.localPosition = effectPrePos;
        TheGreatWall.SetActive(false);
        ShaPi.Play("fk02_huahua");
        Invoke("Drawing", 3);
    }

    /// <summary>
    /// Forwards the fix flag to a MoveModelToCamera on the parent, when one is there, after the
    /// base handling.
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera target = transform.parent.GetComponent<MoveModelToCamera>();
        if (target)
        {
            target.SetFix(fix);
        }
    }
}
