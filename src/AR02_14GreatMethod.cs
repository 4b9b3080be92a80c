/*
 * Runs a timed AR scene through Invoke timers and coroutines. Start plays the entrance and then
 * Question, StartRecord opens a 60-second recording window, and EndRecord closes it on its timer
 * or when Skill is called. Update waits for the reply clip to end and shows Ring, and a tap on the
 * "tumeimei_01" collider starts ShowAnimation1, which chains through ShowAnimation2 and
 * ShowAnimation3 into EndGame. canClick, isSpeaking and index decide what a tap does, and ResetAll
 * restores the objects the show changed and replays the entrance.
 */
using UnityEngine;
using System.Collections;
using EasyAR;
using DG.Tweening;

public class AR02_14GreatMethod : ARLogicBase
{
    public GameObject Ring;
    public AudioClip[] clips;
    public GameObject huaTong;
    private Animation TuMeiMei;
    private GameObject footBall;
    private Animator TuMeiMei_Model;
    private GameObject buWaWa;
    private GameObject kouZiChuan;
    private GameObject Tree;
    private bool canClick = false;
    private bool isSpeaking = false;
    /// <summary>
    /// Tap stage: 0 while recording is open, 1 after the first tap, 2 once the reply ends and Ring
    /// shows, and 3 once the show runs.
    /// </summary>
    private int index = 0;
    private Transform FixedPostion;
    /// <summary>
    /// Holds the local position of FixdedPosition as it was in Awake, which ResetAll writes back.
    /// </summary>
    private Vector3 PreFixedPos;

    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(clips[8], 1, true);
        TuMeiMei = transform.Find("fk13_tumeimei").GetComponent<Animation>();
        footBall = TuMeiMei.transform.Find("Hedra01").gameObject;
        TuMeiMei_Model = transform.Find("fk02_14_00").GetComponent<Animator>();
        buWaWa = TuMeiMei_Model.transform.Find("fk02_14_wawa").gameObject;
        kouZiChuan = TuMeiMei_Model.transform.Find("fk02_14_kouzichuan").gameObject;
        Tree = transform.Find("fk02_14_tree").gameObject;

        // Needs a grandparent with a FixdedPosition child, or Awake throws.
        FixedPostion = transform.parent.parent.Find("FixdedPosition");
        PreFixedPos = FixedPostion.localPosition;
    }
	void Start ()
    {
        huaTong.SetActive(false);
        Ring.SetActive(false);
        canClick = false;
        TuMeiMei_Model.gameObject.SetActive(false);
        buWaWa.SetActive(false);
        kouZiChuan.SetActive(false);
        Tree.SetActive(false);
        // Pops up from a tenth of its height and 0.1 below rest to full size at y 0 over 1 second.
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1).SetEase(Ease.OutBack);

        TuMeiMei.Play("chuchang");
        // Question plays the prompt 2.7 s after chuchang starts, and StartRecord follows 15 s
        // later, about 17.7 s after Start.
        Invoke("Question", 2.7f);
    }

    void Question()
    {
        TuMeiMei.Play("talk");
        script.PlayAudioClip(clips[0], 0, false);
        Invoke("StartRecord", 15);
    }

    // Update is called once per frame
    void Update ()
    {
        // Once the reply clip ends, it switches to the idle clip, hides footBall and arms the
        // second tap stage.
        if (isSpeaking)
        {
            if (!script.IsPlaying(0))
            {
                Ring.SetActive(true);
                TuMeiMei.Play("fk13_tumeimei_idel01");
                index = 2;
                footBall.SetActive(false);
                isSpeaking = false;
                canClick = true;
            }
           
        }
        if(Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;
            if(Physics.Raycast(ray, out hitInfo))
            {
                if(hitInfo.transform.name == "tumeimei_01" && canClick)
                {
                    // Checked before index 0 and moved to 3, so one tap advances at most one
                    // stage.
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

    void NoVoice()
    {
        // Fired 30 s into recording, it sends the same Skill2 true message as a first tap.
        script.PlayAudioClip(clips[9], 0, false);
        GameObject game = GameObject.Find("UIScreen(Clone)");
        if (game)
        {
            game.SendMessage("Skill2", true);
        }
    }

    void EndRecord()
    {
        GameObject game = GameObject.Find("UIScreen(Clone)");
        if (game)
        {
            game.SendMessage("Skill2", false);
            game.SendMessage("ProgressBar", false);
        }
        huaTong.SetActive(false);
        canClick = false;
        TuMeiMei.Play("fk13_tumeimei_dihuatong03");
        TuMeiMei.PlayQueued("talk");
        footBall.SetActive(true);
        isSpeaking = true;
        script.PlayAudioClip(clips[1], 0, false);
        // Cancels all pending Invokes, so an early Skill call also drops the NoVoice and TimeDown
        // timers.
        CancelInvoke();
    }

    void StartRecord()
    {
        huaTong.SetActive(true);
        // footBall is hidden while recording, and EndRecord shows it again.
        footBall.SetActive(false);
        canClick = true;
        TuMeiMei.Play("fk13_tumeimei_dihuatong01");
        TuMeiMei.PlayQueued("fk13_tumeimei_dihuatong02");
        GameObject game = GameObject.Find("UIScreen(Clone)");
        if (game)
        {
            game.SendMessage("ProgressBar", true);
        }
        // Timers are measured from this call: NoVoice at 30 s, TimeDown at 54 s and a forced
        // EndRecord at 60 s.
        Invoke("NoVoice", 30);
        Invoke("EndRecord", 60);
        Invoke("TimeDown", 54);
    }

    void TimeDown()
    {
        script.PlayAudioClip(clips[7], 0, false);
    }

    /// <summary>
    /// Timeline traced from the tap: clips[3] at 1 s, then the model swap with buWaWa at 4 s, and
    /// clips[4] with kouZiChuan at 7.4 s. At 12.4 s the model hides, clips[5] plays and Tree starts
    /// growing, and EndGame runs at 17.4 s.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(clips[3], 0, false);
        TuMeiMei.Play("talk");
        footBall.SetActive(true);
        yield return new WaitForSeconds(3);
        TuMeiMei.gameObject.SetActive(false);
        TuMeiMei_Model.gameObject.SetActive(true);
        buWaWa.SetActive(true);
        TuMeiMei_Model.SetBool("ToPlay", true);
        StartCoroutine("ShowAnimation2");
    }

    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(3.4f);
        script.PlayAudioClip(clips[4], 0, false);
        TuMeiMei_Model.SetBool("ToPlay", false);
        buWaWa.SetActive(false);
        kouZiChuan.SetActive(true);
        yield return new WaitForSeconds(4);
        StartCoroutine("ShowAnimation3");
    }

    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1);
        TuMeiMei_Model.gameObject.SetActive(false);
        script.PlayAudioClip(clips[5], 0, false);
        Tree.SetActive(true);
        // Grows Tree from its current scale to 11 on every axis. ResetAll sets it back to
        // Vector3.one, so a rerun grows from 1 again.
        Tree.transform.DOScale(new Vector3(11,11,11), 3);
        // EndGame runs 2 s after the 3-second tree tween ends.
        Invoke("EndGame", 5);
    }

    void EndGame()
    {
        // Clears leftover timers and coroutines before sending ReGame true.
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(clips[6], 0, false);
        GameObject game = GameObject.Find("UIScreen(Clone)");
        if (game)
        {
            game.SendMessage("ReGame", true);
        }
    }

    public override void Skill()
    {
        // Ends recording at once, taking the same path as the 60-second timer.
        EndRecord();
    }

    public override void ResetAll()
    {
        // Undoes the show's changes: hides Ring, Tree and kouZiChuan, shows TuMeiMei and footBall,
        // and resets the Tree scale and FixdedPosition. It then replays the entrance with the same
        // 2.7-second Question timer as Start.
        GameObject game = GameObject.Find("UIScreen(Clone)");
        if (game)
        {
            game.SendMessage("ReGame", false);
        }
        Ring.SetActive(false);
        canClick = false;
        index = 0;
        TuMeiMei.gameObject.SetActive(true);
        footBall.SetActive(true);
        Tree.SetActive(false);
        Tree.transform.localScale = Vector3.one;
        kouZiChuan.SetActive(false);

        FixedPostion.localPosition = PreFixedPos;

        TuMeiMei.Play("chuchang");
        Invoke("Question", 2.7f);
        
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
