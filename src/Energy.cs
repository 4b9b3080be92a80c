/*
 * Runs an AR scene where a vehicle drives along local x while the user taps four buttons (thunder,
 * rain, haze, rubbish) that trigger effects and clips. Start either plays an intro movie on a
 * sibling "Plane" and waits for it to finish, or begins at once; both paths place the vehicle at x
 * = -3.75, play clips[0] on channel 0 and looping clips[7] on channel 1. index is the step
 * counter: 1 runs a 16 s timer and then becomes 2, each tapped button adds one, and at 6 the run
 * ends once the vehicle reaches x = 3.2. The end sends "ReGame" true to the UI screen; ResetAll
 * sends false and undoes every change the run made.
 */
using UnityEngine;
using DG.Tweening;
using SimpleJSON;

public class Energy : ARLogicBase
{

    public AudioClip[] clips;
    /// <summary>
    /// Particle systems whose color-over-lifetime gradient is black at the start and switched to
    /// white by the haze button.
    /// </summary>
    public GameObject[] gases = new GameObject[2];
    /// <summary>
    /// Slot 0 is replaced in Awake by the scene's "Directional light"; it is dimmed to 0.3 and
    /// raised to 1 by haze, while the other lights are switched on by thunder.
    /// </summary>
    public GameObject[] lights;
    public GameObject[] rings;
    public GameObject[] rubbish;
    public GameObject waterPrefab;
    public GameObject manurePrefab;
    public ParticleSystem Lighting;
    public GameObject[] threeAnim;
    public GameObject rubbishTarget;
    public SphereCollider[] buttons;
    /// <summary>
    /// Local positions saved in Start so ResetAll can move the rubbish back under rubbishParent.
    /// </summary>
    private Vector3[] rubbishPos;
    private Transform rubbishParent;
    private Transform bus;
    private Animator anim;
    private PlayMovie plane;
    private Vector3 carPrePos;
    private GameObject screen;
    private Transform PlanePosition;
    private float timer = 0;
    /// <summary>
    /// 0 while the movie plays or after the run ends, 1 during the timer, then 2 to 6 as buttons
    /// are tapped.
    /// </summary>
    private int index = 0;
    /// <summary>
    /// While true, Update restarts clips[1] on channel 0 whenever that channel is idle.
    /// </summary>
    private bool canFillerPlay = false;
    /// <summary>
    /// Slot 0 holds the water instance riding on the vehicle and slot 1 the manure instance;
    /// ResetAll destroys both.
    /// </summary>
    private GameObject[] waterAndfeiliao = new GameObject[2];
    private bool canMove = true;
    /// <summary>
    /// Set by the rain button so later buttons, which hide all threeAnim items, show item 1 again.
    /// </summary>
    private bool waterAppear = false;

    // 数据读取工具类
    GetMovieData MovieData = new GetMovieData();

    private void Awake()
    {
        // These scene paths must exist, and lights needs at least one element because slot 0 is
        // overwritten here.
        bus = transform.Find("color mesh/ar04_che");
        lights[0] = GameObject.Find("Directional light");
        anim = bus.GetComponent<Animator>();
        screen = GameObject.Find("UIScreen(Clone)");
        // Sibling transform that supplies the movie plane's pose while the model is fixed.
        PlanePosition = transform.parent.Find("PlanePosition");
    }

    private void Start()
    {
        // Assigned directly here, without the lazy lookup in PlayVoice; a missing "ARVoice" object
        // throws.
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        lights[0].GetComponent<Light>().intensity = 0.3f;
        for (int i = 1; i < lights.Length; i++)
        {
            lights[i].GetComponent<Light>().enabled = false;
        }
        rubbishPos = new Vector3[rubbish.Length];
        for (int i = 0; i < rubbish.Length; i++)
        {
            rubbishPos[i] = rubbish[i].transform.localPosition;
        }
        rubbishParent = rubbish[0].transform.parent;
        canFillerPlay = false;
        foreach (GameObject gas in gases)
        {
            Gradient grad = new Gradient();
            ParticleSystem.ColorOverLifetimeModule col = gas.GetComponent<ParticleSystem>().colorOverLifetime;
            // Both colour keys sit at time 0, so colour stays black, and alpha fades from 1 to 0
            // over each particle's life.
            grad.SetKeys(new GradientColorKey[] { new GradientColorKey(Color.black, 0.0f), new GradientColorKey(Color.black, 0.0f)}, new GradientAlphaKey[] { new GradientAlphaKey(1f, 0.0f), new GradientAlphaKey(0f, 1f) });
            col.color = grad;
        }
        carPrePos = bus.localPosition;
        // 2.4 is the resting height; the rain button tweens this item to 3.29.
        threeAnim[1].transform.localPosition = new Vector3(threeAnim[1].transform.localPosition.x, 2.4f, threeAnim[1].transform.localPosition.z);
        foreach (GameObject item in threeAnim)
        {
            item.SetActive(false);
        }
        anim.Play("move");
        // A sibling named "Plane" selects movie mode; the vehicle then stays still until the movie
        // reports it is finished.
        if (transform.parent.FindChild("Plane"))
        {
            hasMovie = true;
            canMove = false;
            plane = transform.parent.Find("Plane").GetComponent<PlayMovie>();

            // If no entry matches, both out values stay -1 and are passed to the plane unchanged.
            MovieData.GetData(GetMovieData.Jsoncontent, "BS0204MK2017SXGH.mp4", "zhuxiaopang", out moviePosition, out duration);

            //计下该播放视频开始时间
            plane.position = moviePosition;
            plane.duration = duration;
            plane.StartPlay();
        }
        else
        {
            // Same start sequence as the movie-finished branch in Update and the non-movie branch
            // in ResetAll; the three must stay in step.
            index = 1;
            canMove = true;
            bus.localPosition = new Vector3(-3.75f, 0, -1.56f);
            script.PlayAudioClip(clips[0], 0, false);
            Lighting.Play();
            canFillerPlay = true;
            script.PlayAudioClip(clips[7], 1, true);
        }
        foreach (SphereCollider but in buttons)
        {
            but.enabled = true;
        }
        foreach (GameObject item in rings)
        {
            item.SetActive(true);
        }
        RenderSettings.fog = true;
        RenderSettings.fogDensity = 0.01f;
    }

    private void Update()
    {
        // While not lost, the plane keeps a fixed local offset with no rotation; once
        // SetObjFix(true) marks the model lost, it copies PlanePosition's rotation and local
        // position every frame.
        if (hasMovie&&!isLose)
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
            index = 1;
            canMove = true;
            bus.localPosition = new Vector3(-3.75f, 0, -1.56f);
            script.PlayAudioClip(clips[0], 0,false);
            Lighting.Play();
            // Clearing the flag makes this start sequence run once per finished movie.
            plane.isFinish = false;
            canFillerPlay = true;
            script.PlayAudioClip(clips[7], 1, true);
        }
        // Polled every frame, so clips[1] follows clips[0] and then replays each time channel 0
        // falls idle.
        if (canFillerPlay && !script.IsPlaying(0))
        {
            script.PlayAudioClip(clips[1], 0,false);
        }
        if (canMove)
        {
            // At 0.1 units per second, the trip from -3.75 to 3.2 takes 69.5 s, and to the 3.5
            // cut-off 72.5 s.
            bus.localPosition += new Vector3(1, 0, 0) * Time.deltaTime * 0.1f;
        }
        // The timer runs only while index is 1, so tapping a button earlier moves index past 1 and
        // skips this step.
        if (index == 1)
        {
            timer += Time.deltaTime;
            if (timer > 16)
            {
                foreach (GameObject item in rings)
                {
                    item.SetActive(true);
                }
                timer = 0;
                // After the timer index is 2, so four taps bring it to 6.
                index = 2;//激活index
            }

        }
        // A single raycast from the pointer, matched by collider name; each button disables its
        // own collider, so it cannot be hit again and counts once per run.
        if (Input.GetMouseButtonDown(0))
        {
            Ray mRay = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(mRay, out hit))
            {
                if (hit.collider.name == "thunderButton")
                {
                    foreach (GameObject item in threeAnim)
                    {
                        item.SetActive(false);
                    }
                    // All three items were just hidden, so the water item is shown again if rain
                    // was already tapped.
                    if (waterAppear)
                    {
                        threeAnim[1].SetActive(true);
                    }
                    threeAnim[0].SetActive(true);
                    //启动雷
                    script.PlayAudioClip(clips[2], 0,false);
                    rings[0].SetActive(false);
                    Lighting.Play();
                    for (int i = 1; i < lights.Length; i++)
                    {
                        lights[i].GetComponent<Light>().enabled = true;
                    }
                    buttons[0].enabled = false;
                    index++;
                }
                else if (hit.collider.name == "rainButton")
                {
                    foreach (GameObject item in threeAnim)
                    {
                        item.SetActive(false);
                    }
                    threeAnim[1].SetActive(true);
                    // DOTween moves the item up to 3.29 over 3 seconds.
                    threeAnim[1].transform.DOLocalMoveY(3.29f, 3);
                    waterAppear = true;
                    //启动水
                    script.PlayAudioClip(clips[3], 0,false);
                    rings[1].SetActive(false);

                    //在两个棉花糖车顶加载水冰块
                    waterAndfeiliao[0] = GameObject.Instantiate(waterPrefab);
                    // Parented to the vehicle so the water rides along, rising from 2.32 to 3.29
                    // over 3 s.
                    waterAndfeiliao[0].transform.parent = bus;
                    waterAndfeiliao[0].transform.localPosition = new Vector3(0, 2.32f, 0);
                    waterAndfeiliao[0].transform.DOLocalMoveY(3.29f, 3);
                    buttons[1].enabled = false;
                    index++;
                }
                else if (hit.collider.name == "hazeButton")
                {
                    foreach (GameObject item in threeAnim)
                    {
                        item.SetActive(false);
                    }
                    if (waterAppear)
                    {
                        threeAnim[1].SetActive(true);
                    }
                    threeAnim[2].SetActive(true);
                    //启动气
                    script.PlayAudioClip(clips[4], 0,false);
                    RenderSettings.fogDensity = 0;
                    RenderSettings.fog = false;
                    lights[0].GetComponent<Light>().intensity = 1f;
                    rings[2].SetActive(false);
                    foreach (GameObject gas in gases)
                    {
                        Gradient grad = new Gradient();
                        ParticleSystem.ColorOverLifetimeModule col = gas.GetComponent<ParticleSystem>().colorOverLifetime;
                        grad.SetKeys(new GradientColorKey[] { new GradientColorKey(Color.white, 0.0f), new GradientColorKey(Color.white, 0.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(1f, 0.0f), new GradientAlphaKey(0f, 1f) });
                        col.color = grad;
                    }
                    buttons[2].enabled = false;
                    index++;
                }
                else if (hit.collider.name == "rubbishButton")
                {
                    // Unlike the other buttons, only the haze item is hidden here.
                    threeAnim[2].SetActive(false);
                    //加载化肥
                    script.PlayAudioClip(clips[5], 0,false);
                    foreach (GameObject item in rubbish)
                    {
                        // Each rubbish object is reparented and tweened to the target's origin
                        // over 1 s; ResetAll puts it back.
                        item.transform.parent = rubbishTarget.transform;
                        item.transform.DOLocalMove(new Vector3(0, 0, 0), 1);
                    }
                    rings[3].SetActive(false);

                    //在两个棉花糖车尾部加载化肥冰块
                    waterAndfeiliao[1] = GameObject.Instantiate(manurePrefab);
                    // Parented to this object, not the vehicle, so it stays where it spawns: with
                    // the vehicle at x = 0 it appears at x = -1.5.
                    waterAndfeiliao[1].transform.parent = transform;
                    waterAndfeiliao[1].transform.localPosition = new Vector3(bus.transform.localPosition.x - 1.5f, 0.01f, -1.52f);
                    buttons[3].enabled = false;
                    index++;
                }
            }
        }
        //右侧的棉花糖卡车开到x=3.2处
        if ((index == 6 && bus.localPosition.x >= 3.2) || (canMove && bus.localPosition.x > 3.5))
        {
            script.PlayAudioClip(clips[6], 0,false);
            script.Stop(1);
            canFillerPlay = false;
            canMove = false;
            anim.Play("idle");
            // Snapping to 3.4 with canMove false and index 0 keeps both conditions false, so the
            // ending runs once.
            bus.localPosition = new Vector3(3.4f, bus.localPosition.y, bus.localPosition.z);
            if (screen)
            {
                screen.gameObject.SendMessage("ReGame", true);
            }
            index = 0;//用于状态停止
        }
    }
    public override void ResetAll()
    {
        if (screen)
        {
            screen.gameObject.SendMessage("ReGame", false);
        }
        canFillerPlay = false;
        // Only movie mode keeps this saved position; the other branch moves the vehicle to the
        // start point.
        bus.localPosition = carPrePos;
        if (hasMovie)
        {
            index = 0;
            plane.gameObject.SetActive(true);
            // Hides the parent's first child under the layer "Hide" while the movie replays.
            plane.SetAllLayer(transform.parent.GetChild(0), "Hide");
            plane.isFinish = false;
            plane.StartPlay();
        }    
        else {
            canMove = true;
            bus.localPosition = new Vector3(-3.75f, 0, -1.56f);
            script.PlayAudioClip(clips[0], 0, false);
            Lighting.Play();
            index = 1;
            script.PlayAudioClip(clips[7], 1, true);
            canFillerPlay = true;
        }
        foreach (GameObject gas in gases)
        {
            Gradient grad = new Gradient();
            ParticleSystem.ColorOverLifetimeModule col = gas.GetComponent<ParticleSystem>().colorOverLifetime;
            grad.SetKeys(new GradientColorKey[] { new GradientColorKey(Color.black, 0.0f), new GradientColorKey(Color.black, 0.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(1f, 0.0f), new GradientAlphaKey(0f, 1f) });
            col.color = grad;
        }
        foreach (SphereCollider but in buttons)
        {
            but.enabled = true;
        }
        RenderSettings.fog = true;
        RenderSettings.fogDensity = 0.01f;
        foreach (GameObject item in waterAndfeiliao)
        {
            if (item != null)
            {
                Destroy(item);
            }
        }
        lights[0].GetComponent<Light>().intensity = 0.3f;
        for (int i = 1; i < lights.Length; i++)
        {
            lights[i].GetComponent<Light>().enabled = false;
        }
        // Movie mode keeps the vehicle still until the movie finishes, matching Start.
        canMove = !hasMovie;
        // Restores the water item to its resting height before hiding it, so the next rain tap
        // rises from 2.4 again.
        threeAnim[1].transform.localPosition = new Vector3(threeAnim[1].transform.localPosition.x, 2.4f, threeAnim[1].transform.localPosition.z);
        foreach (GameObject item in threeAnim)
        {
            item.SetActive(false);
        }
        for (int i = 0; i < rubbish.Length; i++)
        {
            rubbish[i].transform.parent = rubbishParent;
            rubbish[i].transform.localPosition = rubbishPos[i];
        }
        waterAppear = false;
        anim.Play("move");
    }

    public override void SetObjFix(bool fix)
    {
        // The base call updates Coloring3D fixing and isLose before the parent's
        // MoveModelToCamera, if present, gets the same flag.
        base.SetObjFix(fix);
        MoveModelToCamera moveModelToCamera = transform.parent.GetComponent<MoveModelToCamera>();
        if (moveModelToCamera)
        {
            moveModelToCamera.SetFix(fix);
        }
    }
}
