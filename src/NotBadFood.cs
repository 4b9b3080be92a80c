/*
 * Runs a short food-freshness lesson. Tapping a desk makes germs appear, tapping a fish reveals a
 * lamp, and dragging the lamp past x 0.5 clears the germs and swaps the food models. An optional
 * intro movie on a sibling "Plane" plays before the looping background clip. index counts the
 * steps. Taps move it forward, and Update moves it on whenever the VoiceManager's slot 0 goes
 * quiet. Start stores the germ positions and the lamp position so ResetAll can restore them.
 */
using UnityEngine;
using DG.Tweening;
using DG;
public class NotBadFood : ARLogicBase {

    public AudioClip[] clips;
    public GameObject[] rings;
    public GameObject[] colorFoods;
    public Animator[] xijunAnim;
    public GameObject[] newfoods;
    /// <summary>
    /// Germ starting positions captured in Start. They are needed because the finishing step shifts
    /// each germ sideways.
    /// </summary>
    private Vector3[] xijunPrePos;
    private ControllerCup freshLight;
    private Vector3 preLightPos;
    private Animator sheepAnim;
    private PlayMovie plane;
    private GameObject screen;
    private Transform PlanePosition;

    /// <summary>
    /// Steps: 1 desk tap, 2 desk clip playing, 3 fish tap, 4 fish clip playing, 5 lamp drag, 6/7
    /// finishing, then back to 1 once the closing clip is queued.
    /// </summary>
    private int index = 1;
    private GetMovieData MovieData = new GetMovieData();

    void Awake()
    {
        freshLight = transform.Find("mesh/freshLight").GetComponent<ControllerCup>();
        sheepAnim = transform.Find("mesh/ar02_juanjuanyang_02").GetComponent<Animator>();
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        screen = GameObject.Find("UIScreen(Clone)");
        PlanePosition = transform.parent.Find("PlanePosition");
    }

    // Use this for initialization
    void Start () {
        foreach (GameObject food in colorFoods)
        {
            food.SetActive(true);
        }
        foreach (GameObject food in newfoods)
        {
            food.SetActive(false);
        }
        xijunPrePos = new Vector3[xijunAnim.Length];
        for (int i = 0; i < xijunAnim.Length; i++)
        {
            // Germs start at zero scale. The desk tap later grows them to 0.5 over 1 s.
            xijunAnim[i].transform.localScale = new Vector3(0, 0, 0);
            xijunPrePos[i] = xijunAnim[i].transform.localPosition;
        }
        preLightPos = freshLight.transform.localPosition;
        freshLight.gameObject.SetActive(false);
        index = 1;
        foreach (GameObject ring in rings)
        {
            ring.SetActive(false);
        }
        rings[0].SetActive(true);

        // 插视频，开始
        if (transform.parent.FindChild("Plane"))
        {
            hasMovie = true;
            plane = transform.parent.Find("Plane").GetComponent<PlayMovie>();
            // Fills the base-class moviePosition and duration from the shared JSON by file name
            // and key, and passes both to the player before it starts.
            MovieData.GetData(GetMovieData.Jsoncontent, "BS0211MK2017NMNY.mp4", "zhuxiaopang",
                out moviePosition, out duration);
            plane.position = moviePosition;
            plane.duration = duration;
            plane.StartPlay();
        }
        else
        {
            script.PlayAudioClip(clips[4], 1, true);
        }
    }

    void Update()
    {
        //插视频，开始
        if (hasMovie && !isLose)
        {
            plane.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            plane.transform.localPosition = new Vector3(0.1f, 0.1f, 0f);
        }
        if (hasMovie && isLose)
        {
            plane.transform.rotation = PlanePosition.rotation;
            plane.transform.localPosition = PlanePosition.localPosition;
        }
        if (hasMovie && plane.isFinish)
        {
            // The flag is cleared first so the background clip starts only once per finished
            // movie.
            plane.isFinish = false;
            script.PlayAudioClip(clips[4], 1, true);
        }
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if(Physics.Raycast(ray,out hit))
            {
                if (hit.collider.name == "desk" && index == 1)
                {
                    rings[0].SetActive(false);
                    sheepAnim.Play("naotou");
                    foreach (Animator xijun in xijunAnim)
                    {
                        xijun.transform.DOScale(0.5f, 1f);
                    }
                    script.PlayAudioClip(clips[0],0,false);
                    index = 2;
                }
                if (hit.collider.name == "fish" && index == 3)
                {
                    freshLight.gameObject.SetActive(true);
                    script.PlayAudioClip(clips[1],0,false);
                    rings[1].SetActive(false);
                    index = 4;
                }
                if (hit.collider.name == "freshLight" && index == 5)
                {
                    // Tapping the lamp at step 5 brightens it to 8 and enables dragging. Repeated
                    // taps only reapply the same values.
                    freshLight.gameObject.GetComponentInChildren<Light>().intensity = 8f;
                    freshLight.canDrag = true;
                    freshLight.dragcup = true;
                }
            }
        }
        if(index == 2 && !script.IsPlaying(0))
        {
            rings[1].SetActive(true);
            index = 3;
        }
        if (index == 4 && !script.IsPlaying(0))
        {
            rings[2].SetActive(true);
            index = 5;
        }
        // Checked every frame at step 5. It fires once the dragged lamp's local x passes 0.5, for
        // example at 0.51 but not at exactly 0.5.
        if (freshLight && freshLight.transform.localPosition.x > 0.5f && index == 5)
        {
            rings[2].SetActive(false);
            foreach (Animator xijun in xijunAnim)
            {
                xijun.transform.DOScale(0,1f);
                // The offset is random within plus or minus 0.1.
                xijun.transform.DOLocalMoveX(xijun.transform.localPosition.x + Random.Range(-0.1f,0.1f),1f);
            }
            // Setting isFinish here lets the next check in this same Update run the swap at once.
            // The step therefore goes from 6 to 7 within one frame.
            freshLight.isFinish = true;
            freshLight.canDrag = false;
            freshLight.dragcup = false;
            index = 6;
        }
        if(freshLight && freshLight.isFinish)
        {
            foreach (GameObject food in newfoods)
            {
                food.SetActive(true);
            }
            foreach (GameObject food in colorFoods)
            {
                food.SetActive(false);
            }
            script.PlayAudioClip(clips[2],0,false);
            freshLight.isFinish = false;
            // The lamp returns to its stored position but stays visible, and dragging remains off.
            freshLight.transform.localPosition = preLightPos;
            index = 7;
        }
        // Step 7 waits for the freshness clip on slot 0 to end. It then sends ReGame true, plays
        // the closing clip and stops slot 1's background loop.
        if (index == 7 && !script.IsPlaying(0))
        {
            if (screen) { screen.SendMessage("ReGame", true); };
            script.PlayAudioClip(clips[3],0,false);
            script.Stop(1);
            // Returning to 1 means a later desk tap starts the lesson again.
            index = 1;
        }
    }

    // 玩家失败要执行的恢复默认值的操作
    public override void ResetAll()
    {
        if (screen) { screen.SendMessage("ReGame", false); };
        // In movie mode it re-shows the plane, sets the "Hide" layer from the parent's first child
        // and restarts playback. Otherwise it restarts the background loop directly.
        if (hasMovie)
        {
            plane.gameObject.SetActive(true);
            plane.SetAllLayer(transform.parent.GetChild(0), "Hide");
            plane.StartPlay();
        }
        else
        {
            script.PlayAudioClip(clips[4], 1, true);
        }

        index = 1;
        foreach (GameObject ring in rings)
        {
            ring.SetActive(false);
        }
        rings[0].SetActive(true);
        freshLight.transform.localPosition = preLightPos;
        freshLight.gameObject.SetActive(false);
        // Puts the lamp back to intensity 1, undoing the 8 set by the lamp tap.
        freshLight.gameObject.GetComponentInChildren<Light>().intensity = 1f;
        for (int i = 0; i < xijunAnim.Length; i++)
        {
            xijunAnim[i].transform.localScale = new Vector3(0, 0, 0);
            xijunAnim[i].transform.localPosition = xijunPrePos[i];
        }
        foreach (GameObject food in newfoods)
        {
            food.SetActive(false);
        }
        foreach (GameObject food in colorFoods)
        {
            food.SetActive(true);
        }
    }

    // 拖动屏幕时，调用的函数
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera follow = transform.parent.GetComponent<MoveModelToCamera>();
        if (follow) { follow.SetFix(fix); }
    }
}
