/*
 * Runs a tap-driven AR fire-rescue scene as a step counter held in index. A tap on the building
 * lights the fire and sends the truck driving in. A tap on the truck readies it, and a tap on the
 * button sprays water and shrinks the fire. After 6.5 s the fire goes out and applause plays. Once
 * slot 0 audio ends, the UI screen is told the round is over. Start and ResetAll choose between
 * playing the sibling movie and looping clips[5].
 */
using UnityEngine;

public class Fire : ARLogicBase {
    public AudioClip[] clips;
    public GameObject[] rings;
    public GameObject fire;
    public GameObject Water;
    /// <summary>
    /// Drives the truck only while index is 2. It also guards the truck tap, which is accepted only
    /// once the drive has set this back to false.
    /// </summary>
    bool carCanMove = false;
    Animator carAnim;
    Animator shapiAnim;
    /// <summary>
    /// 1 waits for the building tap and 2 for the drive and truck tap. 3 waits for the button, 4
    /// runs the 6.5 s timer, 5 waits for audio and 0 is final.
    /// </summary>
    int index = 1;
    float waitTimer = 0;
    Vector3 preCarPos;
    /// <summary>
    /// Module handles for the fire and smoke particle systems. Assigning size through them changes
    /// the live systems, which is how the fire shrinks and later regrows.
    /// </summary>
    ParticleSystem.SizeOverLifetimeModule firesize;
    ParticleSystem.SizeOverLifetimeModule smokeSize;
    private PlayMovie plane;
    private GameObject screen;
    private Transform PlanePosition;
    private GetMovieData MovieData = new GetMovieData();
    void Awake() {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        carAnim = transform.Find("color mesh/ar10_xiaofangche").GetComponent<Animator>();
        shapiAnim = transform.Find("mesh/ar10_shapi").GetComponent<Animator>();
        firesize = fire.GetComponent<ParticleSystem>().sizeOverLifetime;
        smokeSize = fire.transform.Find("Smoke PS").GetComponent<ParticleSystem>().sizeOverLifetime;
        screen = GameObject.Find("UIScreen(Clone)");
        PlanePosition = transform.parent.Find("PlanePosition");
    }

    protected void Start() {
        fire.SetActive(false);
        Water.SetActive(false);
        // The truck's starting local position, restored by ResetAll after the drive has moved it.
        preCarPos = carAnim.transform.localPosition;
        if (transform.parent.FindChild("Plane")) {
            hasMovie = true;
            plane = transform.parent.Find("Plane").GetComponent<PlayMovie>();
            // Unlike the elevator scene, this scene's movie is looked up by a fixed file name
            // rather than the parent's name.
            MovieData.GetData(GetMovieData.Jsoncontent, 
                "BS0209MK2017JKGL.mp4" ,
                "zhuxiaopang" , out moviePosition , out duration);
            plane.position = moviePosition;
            plane.duration = duration;
            plane.StartPlay();
        } else {
            script.PlayAudioClip(clips[5], 1, true);
            shapiAnim.Play("idle");
            carAnim.Play("idle");
        }
        foreach (GameObject go in rings) {
            go.SetActive(false);
        }
        rings[0].SetActive(true);
    }

    void Update() {
        if (hasMovie && !isLose) {
            plane.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            plane.transform.localPosition = new Vector3(0.1f, 0.1f, 0);
        } else if(hasMovie && isLose) {
            plane.transform.rotation  = PlanePosition.rotation;
            plane.transform.localPosition = PlanePosition.localPosition;
        }
        if (hasMovie && plane.isFinish) {
            plane.isFinish = false;
            script.PlayAudioClip(clips[5] , 1, true);
        }
        if (Input.GetMouseButtonDown(0)) { 
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit)) {
                // The fire is shown and carCanMove is set in the same tap, so the truck starts
                // driving on the next frame.
                if (hit.collider.name == "loufang" && index == 1) {
                    rings[0].SetActive(false);
                    fire.SetActive(true);
                    carCanMove = true;
                    script.PlayAudioClip(clips[0]);
                    shapiAnim.Play("talk");
                    index = 2;
                }
                // The truck can be tapped only after it has driven in and rings[1] is shown; a tap
                // during the drive is ignored.
                if (hit.collider.name == "che" && index == 2 && !carCanMove) {
                    carAnim.SetBool("isPutOut", true);
                    // Setting carCanMove again does not restart the drive, because index becomes 3
                    // and the drive block runs only at index 2.
                    carCanMove = true;
                    rings[1].SetActive(false);
                    rings[2].SetActive(true);      
                    script.PlayAudioClip(clips[1]);
                    index = 3;
                }

                if (hit.collider.name == "anniu" && index == 3) {
                    carAnim.SetBool("isPutOut", false);
                    rings[2].SetActive(false);
                    carAnim.Play("miehuo");
                    Water.SetActive(true);
                    // The two-constant curve picks each particle's size between 0 and the given
                    // maximum. The fire's maximum falls from 1 after a reset to 0.5 here, then to
                    // 0 in state 5. Smoke goes from 1 to 0.4, then to 0.2.
                    firesize.size = new ParticleSystem.MinMaxCurve(0, 0.5f);
                    smokeSize.size = new ParticleSystem.MinMaxCurve(0, 0.4f);
                    script.PlayAudioClip(clips[2]);
                    index = 4;
                }
            }
        }

        // Moves the truck one world unit per second along this object's negative right axis. The
        // check uses the truck's local x, so it stops once that falls below 1.7, then shows
        // rings[1] to invite the tap.
        if (carCanMove && index == 2) {
            carAnim.transform.position -= transform.right * Time.deltaTime;
            carAnim.Play("move");
            if (carAnim.transform.localPosition.x < 1.7f) {
                carCanMove = false;
                carAnim.Play("idle");
                rings[1].SetActive(true);
            }
        }

        // waitTimer is zeroed when the state ends, so a later round starts its 6.5 s count from 0.
        if (index == 4) {
            waitTimer += Time.deltaTime;
            if (waitTimer > 6.5f) {
                firesize.size = new ParticleSystem.MinMaxCurve(0, 0);
                smokeSize.size = new ParticleSystem.MinMaxCurve(0, 0.2f);
                shapiAnim.Play("applause");
                waitTimer = 0;
                index = 5;
            }
        }
        // Runs once, because index becomes 0 and no branch matches 0. It plays clips[4], stops
        // slot 1, where the looping clip was started, and signals the UI screen.
        if (index == 5 && !script.IsPlaying(0)) {
            index = 0;
            script.PlayAudioClip(clips[4]);
            script.Stop(1);
            if (screen) {
                screen.SendMessage("ReGame", true);
            }
        }
    }

    /// <summary>
    /// Signals the screen first, then restarts either the movie or the looping clip. It resets
    /// index, timer, rings, truck position and particle sizes for state 1.
    /// </summary>
    public override void ResetAll() {
        if (screen) {
            screen.SendMessage("ReGame", false);
        }
        if (hasMovie) {
            plane.gameObject.SetActive(true);
            plane.SetAllLayer(transform.parent.GetChild(0) , "Hide");
            plane.StartPlay();
        } else {
            script.PlayAudioClip(clips[5], 1, true);
            shapiAnim.Play("idle");
            carAnim.Play("idle");
        }
        index = 1;
        waitTimer = 0;
        foreach (GameObject go in rings) {
            go.SetActive(false);
        }
        rings[0].SetActive(true);
        carAnim.transform.localPosition = preCarPos;
        firesize.size = new ParticleSystem.MinMaxCurve(0, 1);

        smokeSize.size = new ParticleSystem.MinMaxCurve(0, 1);
        fire.SetActive(false);
        Water.SetActive(false);
    }

    public override void SetObjFix(bool fix) {
        base.SetObjFix(fix);
        MoveModelToCamera camerafix = transform.parent.GetComponent<MoveModelToCamera>();
        if (camerafix) {
            camerafix.SetFix(fix);
        }
    }
}
