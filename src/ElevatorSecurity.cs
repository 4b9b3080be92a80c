/*
 * Runs a tap-driven AR elevator scene as a step counter held in index. Start either plays the
 * movie on a sibling Plane or loops clips[3] with idle animations. Update keeps the movie plane
 * posed, turns mouse-down raycasts that hit the collider named door into state changes, and
 * advances the waiting states by timer or once script.IsPlaying(0) is false. The states run 1
 * through 6, and taps act only in states 1, 2 and 4. ResetAll restores the flags, lights, spring
 * and position for state 1.
 */
using UnityEngine;
using DG.Tweening;

public class ElevatorSecurity : ARLogicBase {
    public AudioClip[] clips;
    public GameObject rings;
    public GameObject[] lights;
    public Animator[] anim;
    public GameObject spring;
    public Transform[] floors;
    /// <summary>
    /// The light the flicker block blinks. It is set to lights[2], lights[1] and lights[0] in turn,
    /// while flicker stays true from the state 1 tap until state 5 ends.
    /// </summary>
    GameObject flickerLight;
    bool flicker = false;
    /// <summary>
    /// Set by the state 1 tap. It makes Update count moveTimer to 2 s before entering state 2, the
    /// same length as the floors' 2 s rise.
    /// </summary>
    bool canWait = false;
    public float flickerTimer = 0f;
    float moveTimer = 0f;
    /// <summary>
    /// 1 waits for the first door tap, 2 for the second and 4 for the third. 3 and 5 wait for audio
    /// slot 0 to go quiet. 6 is final until ResetAll.
    /// </summary>
    int index = 1;
    private Vector3 PrePos;
    private PlayMovie plane;
    private GameObject screen;
    private Transform PlanePosition;
    private GetMovieData MovieData = new GetMovieData();
    protected void Awake() {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        screen = GameObject.Find("UIScreen(Clone)");
        PlanePosition = transform.parent.Find("PlanePosition");
    }

    protected void Start() {
        if (transform.parent.FindChild("Plane")) {
            hasMovie = true;
            plane = transform.parent.Find("Plane").GetComponent<PlayMovie>();
            // Looks up this scene's movie by the parent's name plus .mp4 and fills the inherited
            // moviePosition and duration, which the plane needs before StartPlay.
            MovieData.GetData(GetMovieData.Jsoncontent,
                transform.parent.name + ".mp4", 
                "zhuxiaopang", out moviePosition , out duration);
            plane.position = moviePosition;
            plane.duration = duration;
            plane.StartPlay();
        } else {
            script.PlayAudioClip(clips[3], 1, true);
            foreach (Animator a in anim) {
                a.Play("idle");
            }
        }
        
        foreach (GameObject g in lights) {
            g.SetActive(false);
        }
        spring.SetActive(false);
        PrePos = transform.localPosition;
        rings.SetActive(true);
    }
    
    void Update() {
        // While isLose is false, the plane is pinned at a fixed local offset with zero rotation.
        // Otherwise it copies PlanePosition's world rotation and local position.
        if (hasMovie && !isLose) {
            plane.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            plane.transform.localPosition = new Vector3(0.1f, 0.1f, 0);
        } else if(hasMovie && isLose) {
            plane.transform.rotation  = PlanePosition.rotation;
            plane.transform.localPosition = PlanePosition.localPosition;
        }
        // The flag is cleared before the clip starts, so the looping clips[3] is started once per
        // finished movie rather than every frame.
        if (hasMovie && plane.isFinish) {
            plane.isFinish = false;
            script.PlayAudioClip(clips[3] , 1, true);
        }

        if (Input.GetMouseButtonDown(0)) {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit)) {
                if (hit.collider.name == "door") {
                    // State 1 raises the floors to local y 0.8 over 2 s and starts lights[2]
                    // blinking. The rings stay hidden until canWait's 2 s count ends.
                    if (index == 1) {
                        foreach (Transform f in floors) {
                            f.DOLocalMoveY(0.8f, 2f);
                        }
                        foreach (GameObject g in lights) {
                            g.SetActive(false);
                        }
                        flickerLight = lights[2];
                        flicker = true;
                        canWait = true;
                        rings.SetActive(false);
                    } else if (index == 2) {
                        //状态2
                        rings.SetActive(false);
                        foreach (GameObject g in lights) {
                            g.SetActive(false);
                        }
                        // flicker is still true from state 1, so only the blinking light changes.
                        // All lights are switched off first so the previous one is not left lit.
                        flickerLight = lights[1];
                        foreach (Animator g in anim) {
                            g.Play("talk");
                        }
                        foreach (Transform f in floors) {
                            f.DOShakePosition(1f, new Vector3(0f, 0.2f, 0f), 10 , 90);
                        }
                        script.PlayAudioClip(clips[0]);
                        index = 3;
                    } else if (index == 4) {
                        //状态4
                        floors[0].DOLocalMoveY(0.2f, 2.7f);
                        // The spring appears only after floor 1's 2.7 s descent completes. It then
                        // squashes its Z scale to 0.08 and eases back to 0.1 while both floors
                        // shake.
                        floors[1].DOLocalMoveY(0.2f, 2.7f).OnComplete(() => {
                            spring.SetActive(true);
                            spring.transform.DOScaleZ(0.08f, 0.5f)
                               .OnComplete(() => {
                                   spring.transform.DOScaleZ(0.1f, 0.6f);
                               });
                            foreach(Transform f in floors) {
                                f.DOShakePosition(1f, new Vector3(0, 0.05f, 0), 10 , 90);
                            }
                        });
                        rings.SetActive(false);
                        foreach (Animator g in anim) {
                            g.Play("hug");
                        }
                        foreach (GameObject g in lights) {
                            g.SetActive(false);
                        }
                        flickerLight = lights[0];
                        script.PlayAudioClip(clips[1]);
                        index = 5;
                    }
                }
            }
        }

        // Each cycle lasts 0.5 s. The light is forced on every frame for the first 0.3 s and is
        // off from 0.3 to 0.5 s. At, say, 0.52 s the timer wraps to 0, and the next frame turns
        // the light on again.
        if (flicker) {
            flickerLight.SetActive(true);
            flickerTimer += Time.deltaTime;
            if (flickerTimer > 0.3f) {
                flickerLight.SetActive(false);
            }
            if (flickerTimer > 0.5f) {
                flickerTimer = 0;
            }
        }

        if (canWait) {
            moveTimer += Time.deltaTime;
            if (moveTimer > 2.0f) {
                rings.SetActive(true);
                moveTimer = 0;
                index = 2;
                canWait = false;
            }
        }
        // Door taps in state 3 are ignored. The rings come back only after the state 2 clip has
        // stopped playing in slot 0.
        if (index == 3 && !script.IsPlaying(0)) {
            rings.SetActive(true);
            index = 4;
        }
        // Runs once, because index moves to 6, which no branch handles. It plays the closing clip,
        // tells the UI screen the round is over and stops the blinking.
        if (index == 5 && !script.IsPlaying(0)) {
            //状态5
            index = 6;
            script.PlayAudioClip(clips[2]);
            if (screen) {
                screen.SendMessage("ReGame", true);
            }
            flicker = false;
        }
    }

    /// <summary>
    /// Applies the base fix, then forwards the same flag to the parent's MoveModelToCamera, if the
    /// parent has one.
    /// </summary>
    public override void SetObjFix(bool fix) {
        base.SetObjFix(fix);
        MoveModelToCamera camerafix = transform.parent.GetComponent<MoveModelToCamera>();
        if (camerafix) {
            camerafix.SetFix(fix);
        }
    }

    public override void ResetAll() {
        if (screen) {
            screen.SendMessage("ReGame", false);
        }
        if (hasMovie) {
            plane.SetAllLayer(transform.parent.GetChild(0), "Hide");
            plane.isFinish = false;
            plane.StartPlay();
        } else {
            script.PlayAudioClip(clips[3], 1, true);
        }
        index = 1;
        flicker = false;
        canWait = false;
        moveTimer = 0;
        foreach (GameObject  g in lights) {
            g.SetActive(false);
        }
        // Starts the spring's Z scale tween back toward 0.2 before hiding it, so the state 4
        // squash starts from that size.
        spring.transform.DOScaleZ(0.2f, 0.5f);
        spring.SetActive(false);
        rings.SetActive(true);
        transform.localPosition = PrePos;
    }

}
