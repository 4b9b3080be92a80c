/*
 * Runs a staged AR scene as a timed chain. Start grows the fk02_01 model in and queues Drawing,
 * whose tween callbacks move an effect to effectPos, show TheGreatWall while the model turns, and
 * then call Question. Question queues StartRecord, and the recording window closes through
 * EndRecord at 60 s or earlier through Skill. Once the reply clip stops, Update shows Ring and
 * sets index 2. A tap on shaxiaopi_01 then runs ShowAnimation1, 2 and 3, which swap pic through
 * mat[0] to mat[2] and finish with EndGame.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class AR02_04WhatIsLove : ARLogicBase
{

    public GameObject Ring;
    /// <summary>
    /// Indexed by fixed position: 0 by Question, 1 by EndRecord and Skill, 3–5 by the stage
    /// coroutines, 6 in Awake, 7 by EndGame, 8 by TimeDown and 9 by NoVoice, so at least ten
    /// entries are needed.
    /// </summary>
    public AudioClip[] clips;
    public GameObject TheGreatWall;
    public GameObject huatong;
    public GameObject huabi;
    public GameObject huaBan;

    private bool canClick = false;
    private bool isSpeaking = false;
    /// <summary>
    /// Tap stage: 0 before recording, 1 after a tap during recording, 2 once the reply clip stops
    /// and 3–6 while the staged sequence runs; taps act only at 0 and 2, so values 3–6 keep them
    /// inert.
    /// </summary>
    private int index = 0;
    Animation Anim;


    Transform FixedPostion;
    Vector3 PreFixedPos;

    GameObject Effect;
    /// <summary>
    /// Captured in Awake so that ResetAll can move Effect back after Drawing has carried it to
    /// EffectPos.
    /// </summary>
    Vector3 effectPrePos;
    /// <summary>
    /// Looked up by name across the whole scene, not under this object; Drawing tweens Effect
    /// toward its world position.
    /// </summary>
    GameObject EffectPos;
    GameObject pic;
    /// <summary>
    /// pic shows mat[0], mat[1] and mat[2] in turn, so three entries are needed.
    /// </summary>
    public Material[] mat;
    
    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        // Started with arguments 1 and true, unlike the 0 and false that every other clip here
        // uses.
        script.PlayAudioClip(clips[6], 1, true);
        Anim = transform.Find("fk02_01").GetComponent<Animation>();
        Effect = Anim.transform.Find("effect").gameObject;
        effectPrePos = Effect.transform.localPosition;
        EffectPos = GameObject.Find("effectPos");

        FixedPostion = transform.parent.parent.Find("FixdedPosition");
        PreFixedPos = FixedPostion.localPosition;

        pic = transform.Find("pic").gameObject;
    }

	// Use this for initialization
	void Start () {
        pic.SetActive(false);
        canClick = false;
        Ring.SetActive(false);
        
        Effect.SetActive(false);
        TheGreatWall.SetActive(false);
        huabi.SetActive(true);
        huaBan.SetActive(true);

        // Only the fk02_01 child grows in: it rises from 0.1 below rest and a tenth of its height,
        // and both 1 s OutBack tweens overshoot slightly before settling.
        Anim.transform.localPosition = new Vector3(0, -0.1f, 0);
        Anim.transform.localScale = new Vector3(1, 0.1f, 1);
        
        Anim.transform.DOLocalMoveY(0, 1.0f).SetEase(Ease.OutBack);
        Anim.transform.DOScaleY(1, 1.0f).SetEase(Ease.OutBack);
        Anim.Play("fk02_huahua");

        // Timeline: Drawing starts at 3 s, and its move and turn take 3 s each, so Question runs
        // about 9 s after Start, with StartRecord 12 s after that.
        Invoke("Drawing", 3.0f);
	}

    void Drawing()
    {
        Effect.SetActive(true);
        // Nested callbacks fix the order: the effect travels for 3 s, then the wall appears with z
        // scale 0 and springs to full depth in 1 s while the model turns for 3 s; Question runs
        // only after the turn completes.
        Effect.transform.DOMove(EffectPos.transform.position, 3.0f).OnComplete( () =>
        {
            TheGreatWall.SetActive(true);
            Effect.SetActive(false);
            TheGreatWall.transform.localScale = new Vector3(1, 1, 0);
            TheGreatWall.transform.DOScaleZ(1, 1.0f).SetEase(Ease.OutBack);
            Anim.transform.DORotate(new Vector3(0, 180, 0), 3.0f).OnComplete(() =>
            {
                TheGreatWall.SetActive(false);
                Question();
            });
        });
    }


    void Question()
    {
        // Shows huatong and hides huabi and huaBan; ResetAll swaps them back.
        huatong.SetActive(true);
        huabi.SetActive(false);
        huaBan.SetActive(false);
        Anim.Play("fk02_talk");
        script.PlayAudioClip(clips[0], 0, false);
        Invoke("StartRecord", 12.0f);
    }

    // Update is called once per frame
    void Update () {
        // index moves to 2 only here, on the first frame the reply clip from EndRecord or Skill
        // has stopped, so taps stay off until then.
        if (isSpeaking)
        {
            if (!script.IsPlaying(0))
            {
                Ring.SetActive(true);
                isSpeaking = false;
                index = 2;
                canClick = true;
            }
        }

        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit))
            {
                if (hit.transform.name == "shaxiaopi_01" && canClick)
                {
                    // A tap at index 0 sends Skill2 true and moves index to 1; further taps do
                    // nothing until Update sets index to 2.
                    if (index == 0)
                    {

                        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");

                        if (uiScreen)
                        {
                            uiScreen.SendMessage("Skill2", true);
                        }
                        index = 1;

                    }
                    // Clearing canClick and setting index to 3 lets the staged sequence start only
                    // once.
                    if (index == 2)
                    {
                        Ring.SetActive(false);
                        canClick = false;
                        StartCoroutine("ShowAnimation1");
                        index = 3;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Worked from the tap: clips[3] at 1 s, pic with mat[0] at 6.6 s, clips[4] at 8.6 s, mat[1] at
    /// 10.6 s, clips[5] at 14.6 s, mat[2] at 16.6 s, FixedPostion restored and pic hidden at 19.6
    /// s, and EndGame at 20.6 s.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        yield return new WaitForSeconds(1.0f);
        script.PlayAudioClip(clips[3], 0, false);
        index = 4;
        yield return new WaitForSeconds(5.6f);
        // Holds this set point while pic is shown; ShowAnimation3 restores PreFixedPos before
        // EndGame.
        FixedPostion.localPosition = new Vector3(2.856f, 1.078f, -2.18f);
        pic.SetActive(true);
        pic.GetComponent<Renderer>().material = mat[0];
        StartCoroutine("ShowAnimation2");
    }

    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(2.0f);
        index = 5;
        script.PlayAudioClip(clips[4], 0, false);
        yield return new WaitForSeconds(2.0f);
        pic.GetComponent<Renderer>().material = mat[1];
        yield return new WaitForSeconds(3.0f);
        StartCoroutine("ShowAnimation3");
    }

    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1.0f);
        script.PlayAudioClip(clips[5], 0, false);
        yield return new WaitForSeconds(2.0f);
        index = 6;
        pic.GetComponent<Renderer>().material = mat[2];
        yield return new WaitForSeconds(3.0f);
        
        FixedPostion.localPosition = PreFixedPos;
        pic.SetActive(false);
        yield return new WaitForSeconds(1.0f);

        // Called directly; its StopAllCoroutines also ends this coroutine, which has nothing left
        // to run.
        EndGame();

    }

    /// <summary>
    /// Timers fire NoVoice at 30 s, TimeDown at 54 s and EndRecord at 60 s after this call;
    /// EndRecord or Skill cancels any that are still pending.
    /// </summary>
    void StartRecord()
    {
        canClick = true;
        Anim.Play("fk02_give");
        Anim.PlayQueued("xunhuan");
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");

        if (uiScreen)
        {
            uiScreen.SendMessage("ProgressBar", true);
        }

        Invoke("NoVoice", 30.0f);
        Invoke("EndRecord", 60.0f);
        Invoke("TimeDown", 54);
    }

    public void NoVoice()
    {
        script.PlayAudioClip(clips[9], 0, false);
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");

        if (uiScreen)
        {
            uiScreen.SendMessage("Skill2", true);
        }
    }

    /// <summary>
    /// Leaves index unchanged; Update sets it to 2 once clips[1] has stopped, which is when taps
    /// come back on.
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
        Anim.Play("fk02_talk");
        script.PlayAudioClip(clips[1], 0, false);
        CancelInvoke();

    }

    void TimeDown()
    {
        script.PlayAudioClip(clips[8], 0, false);
    }

    /// <summary>
    /// Reached from ShowAnimation3 about 20.6 s after the final tap, and tells the UI ReGame true.
    /// </summary>
    void EndGame()
    {
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(clips[7], 0, false);

        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("ReGame", true);
        }

    }



    /// <summary>
    /// Ends recording early with EndRecord's steps; CancelInvoke removes whichever of the NoVoice,
    /// TimeDown and EndRecord timers are still pending.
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
        Anim.Play("fk02_talk");
        script.PlayAudioClip(clips[1], 0, false);
        CancelInvoke();
    }

    /// <summary>
    /// Cancelling first keeps a pending Invoke, such as StartRecord, or a running stage coroutine
    /// from acting on the rewound scene.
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

        Ring.SetActive(false);
        huatong.SetActive(false);
        canClick = false;
        isSpeaking = false;
        
        huabi.SetActive(true);
        huaBan.SetActive(true);

        // Back to the local rest spot the grow-in tween in Start ends on, with a fixed -60 degree
        // turn; Drawing is queued again as in Start.
        Anim.transform.localPosition = Vector3.zero;

        Anim.transform.eulerAngles = new Vector3(0, -60.0f, 0);
        // Returns Effect to where Awake found it, so Drawing's 3 s move starts from the same
        // point.
        Effect.transform.localPosition = effectPrePos;
        TheGreatWall.SetActive(false);

        Anim.Play("fk02_huahua");

        // Restarts at Drawing after 3 s as Start does, and index 0 makes the first-tap branch live
        // again.
        Invoke("Drawing", 3.0f);


        index = 0;
    }



    /// <summary>
    /// Passes the flag to the base class, then to a MoveModelToCamera on the parent if one is
    /// present.
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        
        MoveModelToCamera moveModelToCamera = transform.parent.GetComponent<MoveModelToCamera>();

        if(moveModelToCamera)
        {
            moveModelToCamera.SetFix(fix);
        }
    }
}
