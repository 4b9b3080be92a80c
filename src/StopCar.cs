/*
 * Runs an AR scene in which cars drive in, a tap calls the father, and a second tap ends with a
 * car put away and the father walking off. Start, or the movie's end, sets StartToMove. The cars
 * then advance until cars[0] passes local x 0, which stops them and shows ZhuFather and ring 0. A
 * tap on "Line001" at index 1 moves the father and plays a clip. When that clip ends, ring 1
 * appears. A tap on "zhuxiaopang_01" starts step 4, which shrinks cars[0], turns both characters
 * and then plays "PutIn". In step 5 the father walks right until local x passes 2.5, which ends
 * the scene.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using EasyAR;
public class StopCar : ARLogicBase
{
    public AudioClip[] clips;
    public GameObject[] rings;
    public Animator[] cars;
    public GameObject ZhuFather;
    public GameObject FatherPhoto;
    bool StartToMove = false;
    int index = 1;
    /// <summary>
    /// Local start positions of the cars, captured in Start and written back in ResetAll.
    /// </summary>
    Vector3[] carsPrePos = new Vector3[2];
    /// <summary>
    /// True while the father moves forward after the first tap; cleared once local z passes 0.8.
    /// </summary>
    bool fatherMove;
    Vector3 car0PreScale;
    Vector3 zhuFatherPrePos;
    Quaternion zhuFatherPreRotation;
    Vector3 xiaopangPrePos;
    Quaternion xiaopangPreRotation;
    Animator fatherAnim;
    Animator xiaoPangAnim;
    /// <summary>
    /// Seconds spent in step 4. Both the shrink and the PutIn step wait until it is above 2.
    /// </summary>
    float waitTimer = 0;
    GetMovieData MovieData = new GetMovieData();
    PlayMovie plane;
    GameObject screen;
    Transform PlanePosition;
    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        fatherAnim = transform.Find("mesh/zhubaba_01").GetComponent<Animator>();
        xiaoPangAnim = transform.Find("mesh/ar11_zhuxiaopang01").GetComponent<Animator>();
        screen = GameObject.Find("UIScreen(Clone)");
        PlanePosition = transform.parent.Find("PlanePosition");
    }
    void Start()
    {
        for (int i = 0; i < cars.Length; i++)
            carsPrePos[i] = cars[i].transform.localPosition;
        car0PreScale = cars[0].transform.localScale;
        zhuFatherPrePos = ZhuFather.transform.localPosition;
        zhuFatherPreRotation = ZhuFather.transform.localRotation;
        xiaopangPrePos = xiaoPangAnim.transform.localPosition;
        xiaopangPreRotation = xiaoPangAnim.transform.localRotation;
        // The photo is shown and ZhuFather hidden until the cars stop; the first tap then hides
        // the photo.
        FatherPhoto.SetActive(true);
        ZhuFather.SetActive(false);
        foreach (var ring in rings)
            ring.SetActive(false);
        // With a sibling "Plane", the cars wait for the movie's end in Update; without it, they
        // start driving here.
        if (transform.parent.FindChild("Plane"))
        {
            hasMovie = true;
            plane = transform.parent.Find("Plane").GetComponent<PlayMovie>();
            MovieData.GetData(GetMovieData.Jsoncontent, "BS0210MK2017CGKL.mp4", "zhuxiaopang", out moviePosition, out duration);
            plane.position = moviePosition;
            plane.duration = duration;
            plane.StartPlay();
        }
        else
        {
            script.PlayAudioClip(clips[5], 1, true);
            StartToMove = true;
            xiaoPangAnim.Play("NaoTou");
            script.PlayAudioClip(clips[3], 0, false);
        }
        index = 1;
    }

    // Update is called once per frame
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
        // isFinish is cleared at once, so the cars and the intro clips start only once for each
        // movie end.
        if (hasMovie && plane.isFinish)
        {
            plane.isFinish = false;
            script.PlayAudioClip(clips[5], 1, true);
            script.PlayAudioClip(clips[3], 0, false);
            StartToMove = true;
        }
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.collider.name == "Line001" && index == 1)
                {
                    FatherPhoto.SetActive(false);
                    rings[0].SetActive(false);
                    fatherAnim.Play("fachou");
                    fatherMove = true;
                    xiaoPangAnim.Play("Talk");
                    script.PlayAudioClip(clips[0], 0, false);
                    // Moving to 2 lets the check below wait for this clip on 0 to end before ring
                    // 1 appears.
                    index = 2;
                }
                if (hit.collider.name == "zhuxiaopang_01" && index == 3)
                {
                    rings[1].SetActive(false);
                    xiaoPangAnim.Play("ToSmall");
                    script.PlayAudioClip(clips[1], 0, false);
                    // ToRotate runs 3 seconds later, so both characters turn during step 4.
                    Invoke("ToRotate", 3);
                    index = 4;
                }
            }
        }
        if (index == 2 && script.IsPlaying(0) == false)
        {
            rings[1].SetActive(true);
            index = 3;
        }
        if (StartToMove)
        {
            // Each car moves one world unit per second along this object's right; only cars[0]'s
            // position stops them all.
            foreach (Animator car in cars)
            {
                car.Play("move");
                car.transform.position = car.transform.position + transform.right * Time.deltaTime;
            }
        }
        // This check runs every frame at any step. When cars[0] passes local x 0, it is pulled
        // back to -0.1, so the check does not fire again and replay the idle and NaoTou animations
        // each frame.
        if (cars[0].transform.localPosition.x > 0)
        {
            cars[0].transform.localPosition = new Vector3(-0.1f, cars[0].transform.localPosition.y, cars[0].transform.localPosition.z);
            StartToMove = false;
            foreach (Animator car in cars)
            {
                car.Play("idle");
            }
            ZhuFather.SetActive(true);
            xiaoPangAnim.Play("NaoTou");
            rings[0].SetActive(true);
        }
        if (index == 4)
        {
            waitTimer += Time.deltaTime;
            // After 2 seconds in step 4, cars[0] is tweened toward scale 0.1 over one second while
            // its scale z is not yet 0.1.
            if (waitTimer > 2 && cars[0].transform.localScale.z != 0.1f)
            {
                cars[0].transform.DOScale(new Vector3(0.1f, 0.1f, 0.1f), 1);
            }
            // PutIn needs both the 2 seconds and the end of the clip on 0. The car is then hidden,
            // waitTimer is reset, and index 5 enables the walk rule below.
            if (waitTimer > 2 && script.IsPlaying(0) == false)
            {
                fatherAnim.Play("PutIn");
                cars[0].gameObject.SetActive(false);
                script.PlayAudioClip(clips[2], 0, false);
                index = 5;
                waitTimer = 0;
            }
        }
        if (fatherMove)
        {
            // Moves the father along forward at one unit per second until local z passes 0.8.
            fatherAnim.transform.position = fatherAnim.transform.position + transform.forward * Time.deltaTime;
            if (fatherAnim.transform.localPosition.z > 0.8f)
                fatherMove = false;
        }
        // Walking here follows the animator state. The father moves right only while his layer 0
        // state is "walk" and index is 5. xiaoPang moves whenever his state is "Walk", at any
        // step.
        if (fatherAnim.GetCurrentAnimatorStateInfo(0).IsName("walk") && index == 5)
            fatherAnim.transform.position = fatherAnim.transform.position + transform.right * Time.deltaTime;
        if (xiaoPangAnim.GetCurrentAnimatorStateInfo(0).IsName("Walk"))
            xiaoPangAnim.transform.position = xiaoPangAnim.transform.position + transform.right * Time.deltaTime;
        // Once the father passes local x 2.5, he is pinned at 2.49 so this closing block does not
        // run on the next frame. It then sends ReGame with true, plays the closing clip and stops
        // the loop on 1.
        if (fatherAnim.transform.localPosition.x > 2.5f)
        {
            fatherAnim.transform.localPosition = new Vector3(2.49f, fatherAnim.transform.localPosition.y, fatherAnim.transform.localPosition.z);
            if (screen != null)
                screen.SendMessage("ReGame", true);
            fatherAnim.Play("idle");
            xiaoPangAnim.Play("idle");
            script.PlayAudioClip(clips[4], 0, false);
            script.Stop(1);
            index = 6;
        }
    }
    /// <summary>
    /// Invoked 3 seconds after the second tap; turns xiaoPang by -90 and the father by +90 degrees
    /// about Y.
    /// </summary>
    void ToRotate()
    {
        xiaoPangAnim.transform.rotation = xiaoPangAnim.transform.rotation * Quaternion.Euler(new Vector3(0, -90, 0));
        fatherAnim.transform.rotation = fatherAnim.transform.rotation * Quaternion.Euler(new Vector3(0, 90, 0));
    }
    /// <summary>
    /// Returns to step 1. It replays the movie or starts the cars again, reactivates cars[0] hidden
    /// in step 5, restores the saved positions, rotations and cars[0] scale, and shows the photo
    /// again.
    /// </summary>
    public override void ResetAll()
    {
        if (screen != null)
            screen.SendMessage("ReGame", false);
        if (hasMovie)
        {
            plane.gameObject.SetActive(true);
            plane.SetAllLayer(transform.parent.GetChild(0), "Hide");
            plane.StartPlay();
        }
        else
        {
            script.PlayAudioClip(clips[5], 1, true);
            StartToMove = true;
            xiaoPangAnim.Play("NaoTou");
            script.PlayAudioClip(clips[3], 0, false);
        }
        index = 1;
        cars[0].gameObject.SetActive(true);
        for (int i = 0; i < cars.Length; i++)
            cars[i].transform.localPosition = carsPrePos[i];
        cars[0].transform.localScale = car0PreScale;
        ZhuFather.transform.localPosition = zhuFatherPrePos;
        ZhuFather.transform.localRotation = zhuFatherPreRotation;
        xiaoPangAnim.transform.localPosition = xiaopangPrePos;
        xiaoPangAnim.transform.localRotation = xiaopangPreRotation;
        FatherPhoto.SetActive(true);
        ZhuFather.SetActive(false);
        foreach (var ring in rings)
            ring.SetActive(false);
    }
    /// <summary>
    /// Passes the fix state to the base class and to the parent's MoveModelToCamera, if the parent
    /// has one.
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera mtc = transform.parent.GetComponent<MoveModelToCamera>();
        if (mtc != null) mtc.SetFix(fix);
    }
}
