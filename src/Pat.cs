/*
 * Runs a tap-driven AR scene as a step counter held in index, with Invoke delays between steps. A
 * tap on the dog makes it run until local x reaches 1, then fall. A later tap on the character
 * sprays, swaps the first gas object for a stone, starts a slow walk, and after the clip shows
 * arrows and a ring for the cup. When the cup reports isFinish, PlayAgain ends the round after 3
 * s. ResetAll cancels pending invokes and restores positions, wind and objects.
 */
using UnityEngine;

public class Pat : ARLogicBase {
    public AudioClip[] clips;
    public GameObject[] gases;
    public GameObject[] Arrows;
    public GameObject[] stones;
    public GameObject[] rings;
    Animator anim;
    /// <summary>
    /// windMain is kept at 0 while the movie plays and set to 0.5 when there is no movie, the movie
    /// finishes or the scene resets.
    /// </summary>
    WindZone wind;
    /// <summary>
    /// canRun moves the animated model 0.7 units per second along local x. canWalk moves it 0.2
    /// units per second.
    /// </summary>
    bool canRun = false;
    bool canWalk = false;
    int index = 1;
    ControllerCup cup;
    /// <summary>
    /// The cup's local start position and the model's world start position. They are captured in
    /// Awake, before any movement, and restored on finish and reset.
    /// </summary>
    Vector3 PreCupPos;
    Vector3 prePos;
    private PlayMovie plane;
    private GameObject screen;
    private Transform PlanePosition;
    private GetMovieData MovieData = new GetMovieData();
    protected void Awake() {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        anim = transform.Find("color mesh/zhuxiaopang&gou_01").GetComponent<Animator>();
        cup = transform.Find("mesh/ar05_penhu_01").GetComponent<ControllerCup>();
        PreCupPos = cup.transform.localPosition;
        prePos = anim.transform.position;
        wind = GetComponent<WindZone>();
        screen = GameObject.Find("UIScreen(Clone)");
        PlanePosition = transform.parent.Find("PlanePosition");
    }

    protected void Start() {
        foreach (GameObject go in Arrows) {
            go.SetActive(false);
        }
        wind.windMain = 0;
        if (transform.parent.FindChild("Plane")) {
            hasMovie = true;
            plane = transform.parent.Find("Plane").GetComponent<PlayMovie>();
            MovieData.GetData(GetMovieData.Jsoncontent, "BS0205MK2017GDOD.mp4",
                "zhuxiaopang", out moviePosition , out duration);
            plane.position = moviePosition;
            plane.duration = duration;
            plane.StartPlay();
        } else {
            Debug.Log("没有视频");
            script.PlayAudioClip(clips[6], 1, true);
            wind.windMain = 0.5f;
        }
        foreach (GameObject g in stones) {
            g.SetActive(false);
        }
        foreach (GameObject g in gases) {
            g.SetActive(true);
        }
        foreach (GameObject g in rings) {
            g.SetActive(false);
        }

        index = 1;
        canRun = false;
        rings[0].SetActive(true);
    }

    void Update() {
        if (hasMovie && !isLose) {
            plane.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            plane.transform.localPosition = new Vector3(0.1f, 0.1f, 0);
        } else if (hasMovie && isLose) {
            plane.transform.rotation  = PlanePosition.rotation;
            plane.transform.localPosition = PlanePosition.localPosition;
        }
        if (hasMovie && plane.isFinish) {
            wind.windMain = 0.5f;
            plane.isFinish = false;
            script.PlayAudioClip(clips[6] , 1, true);
        }
        // The walk has no end point. It continues until PlayAgain or ResetAll clears canWalk.
        if (canWalk)
            anim.transform.localPosition += new Vector3(1f, 0, 0) * Time.deltaTime * 0.2f;
        if (Input.GetMouseButtonDown(0)) {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit)) {
                if (hit.collider.name == "ar05_gou_01" && index == 1) {
                    anim.Play("run");
                    canRun = true;
                    script.PlayAudioClip(clips[0]);
                    rings[0].SetActive(false);
                    index = 2;
                }
                // The character tap needs canRun to be false, so it is accepted only after the run
                // has ended in the fall. This branch does not change index; the audio check below
                // advances it.
                if (hit.collider.name == "zhuxiaopang_01" && index == 2 && !canRun) {
                    rings[1].SetActive(false);
                    anim.Play("pen");
                    script.PlayAudioClip(clips[2]);
                    // Two clears happen 1.5 s later, after the spray begins. ChangeStone shows
                    // stones[0] and hides gases[0].
                    Invoke("ChangeStone", 1.5f);
                    canWalk = true;
                }
                // In state 3, tapping the cup sets the ControllerCup's canDrag and dragcup flags.
                if (hit.collider.name == "ar05_penhu_01" && index == 3) {
                    cup.canDrag = true;
                    cup.dragcup = true;
                }
            }
        }
        // State 2 ends only when the spray tap has started the walk and slot 0 has stopped
        // playing. It then shows rings[2] and all arrows for the cup step.
        if (index == 2 && !script.IsPlaying(0) && canWalk) {
            rings[2].SetActive(true);
            foreach (GameObject go in Arrows) {
                go.SetActive(true);
            }
            index = 3;
        }
        // From local x 0, for example, the run reaches 1 after about 1.4 s. The fall clip plays
        // and rings[1] appears 3 s later.
        if (canRun) {
            anim.transform.localPosition += new Vector3(1f, 0, 0) * Time.deltaTime * 0.7f;
            if (anim.transform.localPosition.x >= 1) {
                canRun = false;
                anim.Play("fall down");
                script.PlayAudioClip(clips[1]);
                Invoke("DelayRing", 3);
            }
        }
        // Setting index back to 1 here makes a dog tap count again. PlayAgain, 3 s later, stops
        // the walk, stops slot 1 and signals the UI screen.
        if (cup && cup.isFinish && index == 3) {
            index = 1;
            rings[2].SetActive(false);
            cup.isFinish = false;
            cup.transform.localPosition = PreCupPos;
            Invoke("PlayAgain", 3);
        }
    }

    void ChangeStone() {
        stones[0].SetActive(true);
        gases[0].SetActive(false);
    }

    void DelayRing() {
        rings[1].SetActive(true);
    }

    void PlayAgain () {
        canWalk = false;
        anim.Play("Idle");
        script.Stop(1);
        if (screen) {
            screen.gameObject.SendMessage("ReGame" , true);
        }
        script.PlayAudioClip(clips[5]);
    }

    public override void ResetAll () {
        // Cancels any pending ChangeStone, DelayRing or PlayAgain so they cannot fire into the
        // restored scene.
        CancelInvoke();
        canWalk = false;
        anim.transform.position = prePos;
        wind.windMain = 0.5f;
        if (screen) {
            screen.gameObject.SendMessage("ReGame" , false);
        }
        if (hasMovie) {
            plane.StartPlay();
            plane.SetAllLayer(transform.parent.GetChild(0) , "Hide");
            plane.isFinish = false;
        } else {
            Debug.Log("没有视频~~~");
            script.PlayAudioClip(clips[6], 1, true);
            wind.windMain = 0.5f;
        }
        foreach (GameObject g in stones) {
            g.SetActive(false);
        }
        foreach (GameObject g in gases) {
            g.SetActive(true);
        }
        foreach (GameObject g in rings) {
            g.SetActive(false);
        }
        rings[0].SetActive(true);
        index = 1;
        canRun = false;
        // Turns each arrow parent's BoxCollider back on before hiding the arrow.
        foreach (GameObject g in Arrows) {
            g.transform.parent.GetComponent<BoxCollider>().enabled = true;
            g.SetActive(false);
        }

        if (cup)
            cup.transform.localPosition = PreCupPos;
    }

    public override void SetObjFix(bool fix) {
        base.SetObjFix(fix);
        MoveModelToCamera camerafix = transform.parent.GetComponent<MoveModelToCamera>();
        if (camerafix) {
            camerafix.SetFix(fix);
        }
    }
}
