/*
 * Runs an AR lesson in which the user clicks a character, drags a hat into place, clicks the hat
 * and then clicks a ball that tweens to targetPos. Start or the end of the intro movie starts the
 * opening animations and audio; eight seconds later the first ring appears. The field index is the
 * step counter: clicks and two delayed Invoke callbacks move it from 1 to 7. Step 3 waits on the
 * isFinish flag of a child ControllerCup, and Update sets that flag itself when hat[1] passes a z
 * threshold. At step 7 the lesson ends as soon as the ball clip finishes on channel 0.
 */
using UnityEngine;
using DG.Tweening;

public class Secret : ARLogicBase
{
    public AudioClip[] clips;
    public GameObject[] rings;
    public Transform[] hat;
    public GameObject targetPos;
    public GameObject Arrow;
    bool canFillerPlay = false;
    int index = 1;
    Animator animBaby;
    /// <summary>
    /// Holds local positions for two hats, so hat may have at most two entries.
    /// </summary>
    Vector3[] prePos_Hat = new Vector3[2];
    Animator animShipi;
    Transform ball;
    Vector3 prePos_Ball;
    GameObject baby;
    ControllerCup ctrlHat;
    GetMovieData MovieData = new GetMovieData();
    PlayMovie plane;
    GameObject screen;
    Transform PlanePosition;
    /// <summary>
    /// True during the intro: it holds back the filler clip and runs the 8-second timer that shows
    /// rings[0].
    /// </summary>
    bool isStartPlay = false;
    float timer = 0;
    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        ctrlHat = GetComponentInChildren<ControllerCup>();
        baby = transform.Find("mesh/ar06_baby").gameObject;
        animBaby = baby.GetComponent<Animator>();
        animShipi = transform.Find("mesh/ar6_shapi").GetComponent<Animator>();
        ball = transform.Find("color mesh/ar06_qiu");
        screen = GameObject.Find("UIScreen(Clone)");
        PlanePosition = transform.parent.Find("PlanePosition");
    }
    void Start()
    {
        index = 1;
        if (transform.parent.FindChild("Plane"))
        {
            hasMovie = true;
            plane = transform.parent.Find("Plane").GetComponent<PlayMovie>();
            MovieData.GetData(GetMovieData.Jsoncontent, "BS0206MK2017CXEY.mp4", "zhuxiaopang", out moviePosition, out duration);
            plane.position = moviePosition;
            plane.duration = duration;
            plane.StartPlay();
        }
        else
        {
            script.PlayAudioClip(clips[0], 0, false);
            canFillerPlay = true;
            isStartPlay = true;
            animShipi.Play("fachou");
            animBaby.Play("ku");
            script.PlayAudioClip(clips[6], 1, true);
        }
        prePos_Ball = ball.position;
        for (int i = 0; i < hat.Length; i++)
        {
            prePos_Hat[i] = hat[i].localPosition;
        }
        foreach (var item in rings)
        {
            item.SetActive(false);
        }
    }
    void Update()
    {
        if (hasMovie && !isLose)
        {
            plane.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            plane.transform.localPosition = new Vector3(0.1f, 0.1f, 0);
        }
        else if (hasMovie && isLose)
        {
            plane.transform.rotation = PlanePosition.rotation;
            plane.transform.localPosition = PlanePosition.localPosition;
        }
        if (hasMovie && plane.isFinish)
        {
            script.PlayAudioClip(clips[0], 0, false );
            isStartPlay = true;
            animShipi.Play("fachou");
            animBaby.Play("ku");
            script.PlayAudioClip(clips[6], 1, true );
            plane.isFinish = false;
            canFillerPlay = true;
        }
        // Counts the intro time. Eight seconds after start, the first ring appears and the filler
        // clip may begin.
        if (isStartPlay)
        {
            timer += Time.deltaTime;
            if (timer > 8)
            {
                isStartPlay = false;
                rings[0].SetActive(true);
                timer = 0;
            }
        }
        // Once the intro is over, clips[4] is replayed each time channel 0 goes quiet, until the
        // ball click clears canFillerPlay.
        if (!isStartPlay && canFillerPlay && !script.IsPlaying(0))
        {
            print("没有其他音乐播放");
            script.PlayAudioClip(clips[4], 0, false);
        }
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.collider.name == "shaxiaopi_01" && index == 1)
                {
                    rings[0].SetActive(false);
                    // Moves both hats, enables dragging on the ControllerCup and, after 5 seconds,
                    // moves to step 3 through ActiveRing.
                    hat[0].DOLocalMove(new Vector3(-0.188f, -0.03f, 0), 1);
                    hat[1].DOLocalMoveY(0.36f, 1);
                    ctrlHat.canDrag = true;
                    ctrlHat.dragcup = true;
                    script.PlayAudioClip(clips[1], 0, false);
                    index = 2;
                    Invoke("ActiveRing", 5);
                }
                if (hit.collider.name == "hat" && index == 4)
                {
                    rings[1].SetActive(false);
                    script.PlayAudioClip(clips[2], 0, false);
                    index = 5;
                    Invoke("ActiveBallRing", 5);
                }
                // After the ball click, index 7 waits for clips[3] to finish on channel 0. The
                // check further down then plays the finishing clip.
                if (hit.collider.name == "ar06_qiu" && index == 6)
                {
                    rings[2].SetActive(false);
                    ball.DOMove(targetPos.transform.position, 1);
                    script.PlayAudioClip(clips[3], 0, false);
                    canFillerPlay = false;
                    animBaby.Play("play");
                    animShipi.Play("OK");
                    index = 7;
                }
            }
        }
        // The drag result is taken only at step 3. A finish flagged during step 2 waits here until
        // ActiveRing opens step 3, then hat[1] is placed at its fixed final spot.
        if (index == 3 && ctrlHat.isFinish)
        {
            Arrow.SetActive(false);
            hat[1].localPosition = new Vector3(-0.171f, -0.027f, 0);
            index = 4;
            rings[1].SetActive(true);
            ctrlHat.isFinish = false;
        }
        // Until the hat is placed, once hat[1]'s local z passes -0.05, the drag is treated as done
        // and the hat is pinned just below that threshold, at z -0.051.
        if (index > 0 && index < 4 && hat[1].localPosition.z > -0.05f)
        {
            ctrlHat.isFinish = true;
            hat[1].localPosition = new Vector3(0, 0.36f, -0.051f);
        }
        // Setting index to 0 makes this finishing block run once.
        if (index == 7 && !script.IsPlaying(0))
        {
            index = 0;
            script.PlayAudioClip(clips[5], 0, false);
            script.Stop(1);
            if (screen)
            {
                screen.SendMessage("ReGame", true);
            }
        }
    }
    /// <summary>
    /// Called by Invoke 5 seconds after the character click.
    /// </summary>
    void ActiveRing()
    {
        rings[1].SetActive(true);
        index = 3;
    }
    /// <summary>
    /// Called by Invoke 5 seconds after the hat click. It makes the ball clickable.
    /// </summary>
    void ActiveBallRing()
    {
        rings[2].SetActive(true);
        index = 6;
    }
    public override void ResetAll()
    {
        if (screen)
        {
            screen.SendMessage("ReGame", false);
        }
        // Cancels any pending ActiveRing or ActiveBallRing so they cannot move index forward after
        // the reset.
        CancelInvoke();
        if (hasMovie)
        {
            plane.SetAllLayer(transform.parent.GetChild(0), "Hide");
            plane.isFinish = false;
            plane.StartPlay();
        }
        else
        {
            script.PlayAudioClip(clips[0], 0, false);
            canFillerPlay = true;
            isStartPlay = true;
            animShipi.Play("fachou");
            animBaby.Play("ku");
            script.PlayAudioClip(clips[6], 1, true);
        }
        index = 1;
        ctrlHat.isFinish = false;
        // Returns the hats to their local start positions and the ball to its world start
        // position, all recorded in Start.
        for (int i = 0; i < hat.Length; i++)
        {
            hat[i].localPosition = prePos_Hat[i];
        }
        ball.position = prePos_Ball;
        canFillerPlay = false;
        foreach (var item in rings)
        {
            item.SetActive(false);
        }
        Arrow.SetActive(true);
    }
    /// <summary>
    /// Passes the fix flag to the base class and to a MoveModelToCamera on the parent, if one
    /// exists.
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera movemodel = transform.parent.GetComponent<MoveModelToCamera>();
        if (movemodel)
        {
            movemodel.SetFix(fix);
        }
    }
}
