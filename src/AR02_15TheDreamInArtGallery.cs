/*
 * Runs a second AR story scene. After the model rises into view, a drawing effect flies to a
 * marker, a wall model grows in and the character turns, and only then does the question clip
 * play. The rest follows a timed pattern: a recording phase ended by timeout or Skill, then a tap
 * that starts chained coroutines showing a creature, birds and a picture, and finally EndGame
 * asking the UI for a replay. canClick, isSpeaking and index gate the taps. ResetAll restores the
 * transforms the intro tweens changed, then replays the intro.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;

public class AR02_15TheDreamInArtGallery : ARLogicBase
{
    public GameObject Ring;
    /// <summary>
    /// Entries 0, 1, 3, 4, 5, 6, 7, 8 and 9 are read, so at least ten clips are needed.
    /// </summary>
    public AudioClip[] clips;
    public GameObject TheGreatWall;
    public GameObject huaTong;
    public GameObject huabi;
    public GameObject huaBan;
    public Material[] mat;

    /// <summary>
    /// Legacy Animation component driven by clip name: fk02_huahua, fk02_talk, fk02_give and the
    /// queued xunhuan.
    /// </summary>
    private Animation ShaPi;

    private GameObject pic;

    //老鹰
    private GameObject birds;

    private GameObject guaiShou;

    private GameObject Effect;

    /// <summary>
    /// Saved so that ResetAll can undo the DOMove in Drawing.
    /// </summary>
    private Vector3 effectPrePos;

    private GameObject EffectPos;

    //固定位置用
    public Transform FixedPostion;

    private Vector3 PreFixedPos;

    private bool canClick = false;

    //标记对话是否播放过
    private bool isSpeaking = false;

    /// <summary>
    /// Tap stage: 0 at first, 1 after the first tap in recording, 2 after EndRecord, and 3 once the
    /// closing sequence starts.
    /// </summary>
    private int index = 0;

    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();

        script.PlayAudioClip(clips[8], 1, true);

        ShaPi = transform.Find ("fk02_01").GetComponent<Animation> ();

        pic = transform.Find ("pic").gameObject;

        birds = transform.Find ("fk02_bird").gameObject;

        guaiShou = transform.Find ("fk02_guaishou").gameObject;

        Effect = ShaPi.transform.Find("effect").gameObject;

        effectPrePos = Effect.transform.localPosition;

        EffectPos = ShaPi.transform.Find ("effectPos").gameObject;

        FixedPostion = transform.parent.parent.Find("FixdedPosition");

        PreFixedPos = FixedPostion.localPosition;
    }

    // Use this for initialization
    void Start ()
    {
        //开始的涂抹场景
        huabi.SetActive(true);

        //花盘
        huaBan.SetActive(true);

        //结束语音花筒
        huaTong.SetActive (false);

        canClick = false;

        Ring.SetActive(false);

        pic.SetActive (false);

        birds.SetActive (false);

        guaiShou.SetActive (false);

        Effect.SetActive (false);

        TheGreatWall.SetActive (false);

        transform.localPosition = new Vector3( 0, -0.1f, 0 );

        transform.localScale = new Vector3(1, 0.1f, 1);

        // Pops the scene up from a tenth of its height at y -0.1 to full size at y 0 over one
        // second.
        transform.DOLocalMoveY (0, 1).SetEase ( Ease.OutBack);

        transform.DOScaleY (1, 1).SetEase (Ease.OutBack);

        ShaPi.Play("fk02_huahua");

        // Drawing starts 3 s in, while fk02_huahua plays.
        Invoke ("Drawing", 3);
    }

    void Drawing()
    {
        Effect.SetActive (true);

        // The effect travels in world space to the effectPos marker over 3 s. On arrival it is
        // hidden, and the wall appears with Z scale 0, growing to 1 over 1 s.
        Effect.transform.DOMove (EffectPos.transform.position, 3).OnComplete(
            ()=>
        {
                TheGreatWall.SetActive(true);

                Effect.SetActive (false);

                TheGreatWall.transform.localScale = new Vector3(1, 1, 0);

                TheGreatWall.transform.DOScaleZ(1, 1).SetEase (Ease.OutBack);

                // Started alongside the wall's growth, so the 3 s turn to Y -180 outlasts it. Only
                // when the turn completes is the wall hidden and Question called, about 6 s after
                // Drawing begins.
                ShaPi.transform.DORotate(new Vector3(0, -180, 0), 3, RotateMode.Fast).OnComplete( () => {

                    TheGreatWall.SetActive(false);

                    Question ();   
                });
            }
        );
    }

    void Question ()
    {
        huabi.SetActive (false);

        huaBan.SetActive (false);

        ShaPi.Play("fk02_talk");

        script.PlayAudioClip(clips[0]);

        // Recording opens 12 s after the question clip starts.
        Invoke("StartRecord", 12);
    }

    void StartRecord()
    {
        huaTong.SetActive (true);

        canClick = true;

        ShaPi.Play("fk02_give");

        // PlayQueued waits for fk02_give to end before xunhuan plays.
        ShaPi.PlayQueued ("xunhuan");

        GameObject gameSet = GameObject.Find("UIScreen(Clone)");
        if (gameSet)
        {
            gameSet.SendMessage("ProgressBar", true);
        }

        // Reminder at 30 s, countdown clip at 54 s and forced end at 60 s into recording.
        Invoke("NoVoice", 30);

        Invoke("EndRecord", 60);

        Invoke ("TimeDown", 54);
    }

    public void NoVoice()
    {
        script.PlayAudioClip(clips[9]);

        GameObject gameSet = GameObject.Find("UIScreen(Clone)");
        if (gameSet)
        {
            gameSet.SendMessage("Skill2", true);
        }
    }

    void TimeDown()
    {
        script.PlayAudioClip(clips[7]);
    }

    /// <summary>
    /// Reached at the 60 s timer or early through Skill. It sets index to 2 and raises isSpeaking
    /// so that Update shows the Ring once clip 1 ends.
    /// </summary>
    void EndRecord()
    {
        GameObject gameSet = GameObject.Find("UIScreen(Clone)");
        if (gameSet)
        {
            gameSet.SendMessage("Skill2", false);
            gameSet.SendMessage("ProgressBar", false);
        }

        huaTong.SetActive(false);

        canClick = false;

        isSpeaking = true;

        ShaPi.Play("fk02_talk");

        script.PlayAudioClip(clips[1]);

        //index 是用于判断是第一次点击开始作画  还是第二次点击结束作画
        index = 2;

        //这里需要取消点击后的语音  防止连语音
        CancelInvoke();
    }

    /// <summary>
    /// Started by the tap at index 2. It plays clip 3 after 1 s; 2 s later the creature appears and
    /// the fixed-position transform jumps to a preset spot.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        yield return new WaitForSeconds(1);

        script.PlayAudioClip(clips[3]);

        yield return new WaitForSeconds(2);

        guaiShou.SetActive (true);

        FixedPostion.localPosition = new Vector3(4.06f,1.078f,-2.1859f );

        StartCoroutine("ShowAnimation2");
    }

    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(3);

        script.PlayAudioClip(clips[4]);

        guaiShou.SetActive (false);

        birds.SetActive (true);

        yield return new WaitForSeconds(3);

        StartCoroutine("ShowAnimation3");
    }

    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1);

        script.PlayAudioClip(clips[5]);

        birds.SetActive (false);

        pic.SetActive(true);

        pic.GetComponent<Renderer>().material = mat[0];

        yield return new WaitForSeconds(3);

        pic.GetComponent<Renderer>().material = mat[1];

        // Adding up the waits, EndGame fires about 16 s after the closing tap: 1+2+3+3+1+3+3.
        Invoke("EndGame", 3);
    }

    /// <summary>
    /// Cancels timers and coroutines, plays clip 6 and sends ReGame true to the UI.
    /// </summary>
    void EndGame()
    {
        CancelInvoke();

        StopAllCoroutines();

        script.PlayAudioClip(clips[6]);

        GameObject gameSet = GameObject.Find("UIScreen(Clone)");
        if (gameSet)
        {
            gameSet.SendMessage("ReGame", true);
        }
    }
    void Update()
    {
        //先播放一段说话 结束后点击后开始花筒电影
        if (isSpeaking && !script.IsPlaying(0)) 
        {
            // Once script.IsPlaying(0) reports false after EndRecord, the prompt shows and taps
            // are enabled. Clearing isSpeaking stops this branch from running every frame.
            Ring.SetActive(true);

            isSpeaking = false;

            canClick = true;
        }

        //点击判断
        if( Input.GetMouseButtonDown(0) || (Input.touchCount>0&&Input.GetTouch(0).phase==TouchPhase.Ended))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if(Physics.Raycast(ray,out hit))
            {
                // Only hits on an object named shaxiaopi_01 count, and only while canClick is set.
                if( hit.transform.name == "shaxiaopi_01" && canClick)
                {
                    // This branch runs first and raises index to 3, so the index 0 branch below
                    // cannot also run on the same tap.
                    if( index == 2)
                    {
                        Ring.SetActive(false);

                        StartCoroutine("ShowAnimation1");

                        index ++;
                    }

                    // First tap in recording: turns Skill2 on in the UI and moves index to 1.
                    if( index == 0)
                    {
                        GameObject gameSet = GameObject.Find("UIScreen(Clone)");
                        if (gameSet)
                        {
                            gameSet.SendMessage("Skill2", true);
                        }

                        index ++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends recording early through EndRecord.
    /// </summary>
    public override void Skill()
    {
        EndRecord ();
    }

    /// <summary>
    /// Restores the intro state and replays it from fk02_huahua and Drawing as Start does, without
    /// the rise tween.
    /// </summary>
    public override void ResetAll()
    {
        GameObject gameSet = GameObject.Find("UIScreen(Clone)");
        if (gameSet)
        {
            gameSet.SendMessage("ReGame", false );
        }

        Ring.SetActive (false);

        huaTong.SetActive (false);

        canClick = false;

        pic.SetActive (false);

        huabi.SetActive (true);

        huaBan.SetActive (true);

        // Undoes the turn made in Drawing: ShaPi returns to the world origin facing Y -60, and the
        // effect returns to its saved local position.
        ShaPi.transform.position = Vector3.zero;

        ShaPi.transform.eulerAngles = new Vector3(0, -60, 0);

        Effect.transform.localPosition = effectPrePos;

        index = 0;

        TheGreatWall.SetActive (false);

        FixedPostion.localPosition = PreFixedPos;

        ShaPi.Play("fk02_huahua");

        Invoke ("Drawing", 3);
    }

    /// <summary>
    /// Applies the base behaviour first, then passes the flag to a MoveModelToCamera on the parent
    /// if one exists.
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);

        MoveModelToCamera transformModel = transform.parent.GetComponent<MoveModelToCamera >();
        if(transformModel)
        {
            transformModel.SetFix(fix);
        }
    }
}
