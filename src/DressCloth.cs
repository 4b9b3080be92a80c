/*
 * Runs an AR scene where tapping a season collider dresses a different player model, shows that
 * season's props by moving them to the "AR" layer, toggles snow, rain or fire, and retints or
 * swaps the ground material. If the parent holds a "Plane" child, a video segment plays first;
 * otherwise the voice clips start at once. index counts season taps. After four taps, Update plays
 * a closing line, waits for the voice to go quiet and sends "ReGame" true to the UI screen.
 * ResetAll restores the starting look and replays the intro.
 */
using UnityEngine;
using EasyAR;

public class DressCloth : ARLogicBase {
    /// <summary>
    /// Starts at 1 and rises by one per season tap. At 5 it triggers clips[1], at 6 it waits, and
    /// at 7 the sequence is finished.
    /// </summary>
    private int index = 1;

    public AudioClip[] clips;
    public GameObject[] Players;
    public GameObject[] Seasons;
    public GameObject Snow;
    public GameObject Rain;
    public GameObject fire;
    public MeshRenderer Plane;
    public Material[] planeMat;
    public SphereCollider[] Button;
    
    /// <summary>
    /// The PlayMovie on the parent's "Plane" child; it is only set when that child exists,
    /// alongside hasMovie.
    /// </summary>
    private PlayMovie plane;
    private GetMovieData MovieData = new GetMovieData();
    private GameObject screen;
    /// <summary>
    /// A sibling of Plane under the same parent, so its local position lies in the same space as
    /// Plane's.
    /// </summary>
    private Transform PlanePosition;
    /// <summary>
    /// Seconds spent at index 6; the closing step needs more than 4 of them.
    /// </summary>
    private float timer = 0f;
    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        // Looked up once here; if the UI screen is not present yet, it stays null and every send
        // is skipped.
        screen = GameObject.Find("UIScreen(Clone)");
        PlanePosition = transform.parent.Find("PlanePosition");
    }
    // Use this for initialization
    void Start()
    {
        index = 1;
        foreach(SphereCollider button in Button)
        {
            button.gameObject.SetActive(true);
        }
        foreach (GameObject g in Players)
        {
            g.SetActive(false);
        }
        Players[0].SetActive(true);

        foreach (GameObject g in Seasons)
        {
            SetAllLayer(g.transform, "Hide");
        }

        Snow.SetActive(false);
        Rain.SetActive(false);
        fire.SetActive(false);

        Plane.material = planeMat[0];

        if (transform.parent.FindChild("Plane"))
        {
            hasMovie = true;
            plane = transform.parent.Find("Plane").GetComponent<PlayMovie>();
            // Reads the start position and duration stored under "zhuxiaopang" and hands them to
            // the player before it starts.
            MovieData.GetData(GetMovieData.Jsoncontent, "BS0211MK2017NMNY.mp4", "zhuxiaopang", out moviePosition, out duration);
            plane.position = moviePosition;
            plane.duration = duration;
            plane.StartPlay();
        }
        else
        {
            // With no video, the looping clip starts on argument 1 and the intro line clips[0]
            // starts on 0, the same pair the end of the video starts.
            script.PlayAudioClip(clips[6], 1, true);
            print("没有视频");
            script.PlayAudioClip(clips[0], 0, false);  
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (hasMovie)
        {
            // While the target is tracked, the video sits at a fixed local offset. When tracking
            // is lost, it takes PlanePosition's world rotation and local position.
            if(!isLose)
            {
                plane.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
                plane.transform.localPosition = new Vector3(0.1f, 0.1f, 0f);
            }
            else
            {                
                plane.transform.rotation = PlanePosition.rotation;
                plane.transform.localPosition = PlanePosition.localPosition;
            }
            
        }
        if (hasMovie && plane.isFinish)
        {
            // Cleared at once so the audio pair starts once per finished video.
            plane.isFinish = false;
            script.PlayAudioClip(clips[6], 1, true);
            script.PlayAudioClip(clips[0], 0, false);
        }
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.collider.name == "spring")
                {
                    index++;
                    script.PlayAudioClip(clips[2], 0, false);
                    foreach (GameObject g in Players)
                    {
                        g.SetActive(false);
                    }
                    Players[0].SetActive(true);

                    foreach (GameObject g in Seasons)
                    {
                        SetAllLayer(g.transform, "Hide");
                    }
                    Snow.SetActive(false);
                    fire.SetActive(false);
                    Rain.SetActive(true);

                    SetAllLayer(Seasons[0].transform, "AR");

                    // planeMat[0] is tinted in place by summer, so spring sets it back to white
                    // before reuse.
                    planeMat[0].color = new Color(255/255f, 255/255f, 255/255f, 255/255f);
                    Plane.material = planeMat[0];

                    // Each season owns four consecutive Button entries (0–3, 4–7, 8–11, 12–15),
                    // which are hidden after its tap, so Button needs at least 16 entries.
                    for (int i = 0; i < 4; i++)
                    {
                        Button[i].gameObject.SetActive(false);
                    }
                }
                if (hit.collider.name == "summer")
                {
                    index++;
                    script.PlayAudioClip(clips[3], 0, false);
                    foreach (GameObject g in Players)
                    {
                        g.SetActive(false);
                    }
                    Players[1].SetActive(true);

                    foreach (GameObject g in Seasons)
                    {
                        SetAllLayer(g.transform, "Hide");
                    }
                    Snow.SetActive(false);
                    Rain.SetActive(false);
                    fire.SetActive(true);

                    SetAllLayer(Seasons[1].transform, "AR");
                    SetAllLayer(Seasons[2].transform, "AR");

                    planeMat[0].color = new Color(145 / 255f, 248 / 255f, 113 / 255f, 255 / 255f);
                    Plane.material = planeMat[0];

                    for (int i = 4; i < 8; i++)
                    {
                        Button[i].gameObject.SetActive(false);
                    }
                }
                if (hit.collider.name == "autumn")
                {
                    index++;
                    script.PlayAudioClip(clips[4], 0, false);
                    foreach (GameObject g in Players)
                    {
                        g.SetActive(false);
                    }
                    Players[2].SetActive(true);

                    foreach (GameObject g in Seasons)
                    {
                        SetAllLayer(g.transform, "Hide");
                    }
                    Snow.SetActive(false);
                    fire.SetActive(false);
                    Rain.SetActive(false);

                    SetAllLayer(Seasons[3].transform, "AR");
                    Plane.material = planeMat[1];

                    for (int i = 8; i < 12; i++)
                    {
                        Button[i].gameObject.SetActive(false);
                    }
                }
                if (hit.collider.name == "winter")
                {
                    index++;
                    script.PlayAudioClip(clips[4], 0, false);
                    foreach (GameObject g in Players)
                    {
                        g.SetActive(false);
                    }
                    Players[3].SetActive(true);

                    foreach (GameObject g in Seasons)
                    {
                        SetAllLayer(g.transform, "Hide");
                    }
                    Snow.SetActive(true);
                    fire.SetActive(false);
                    Rain.SetActive(false);

                    SetAllLayer(Seasons[4].transform, "AR");
                    SetAllLayer(Seasons[5].transform, "AR");
                    Plane.material = planeMat[2];

                    for (int i =12; i < 16; i++)
                    {
                        Button[i].gameObject.SetActive(false);
                    }
                }
            }
        }
        // Reached after four season taps; the closing voice is started and index moves on, so it
        // plays once.
        if (index==5)
        {
            script.PlayAudioClip(clips[1], 0, false);
            index++;
        }
        if (index == 6)
        {
            timer += Time.deltaTime;
            // Both conditions must hold: the voice player is quiet and more than 4 seconds have
            // passed since index reached 6.
            if (!script.IsPlaying(0)&&timer>4f)
            {
                timer = 0;
                if (screen)
                {
                    screen.SendMessage("ReGame", true);//修改按钮
                }
                script.PlayAudioClip(clips[5], 0, false);
                script.Stop(1);
                index++;
            }
        }
    }

    /// <summary>
    /// Depth-first: it sets every descendant's layer before the object's own. Seasons are shown or
    /// hidden by switching layers, not by SetActive.
    /// </summary>
    public void SetAllLayer(Transform trans, string layer)
    {
        for (int i = 0; i < trans.childCount; i++)
            SetAllLayer(trans.GetChild(i), layer);
        trans.gameObject.layer = LayerMask.NameToLayer(layer);
    }

    public override void ResetAll()
    {
        if (screen)
        {
            screen.SendMessage("ReGame", false);//修改按钮
        }
        if (hasMovie)
        {
            plane.gameObject.SetActive(true);
            // Sets the layer of the parent's first child to "Hide" before the video restarts.
            plane.SetAllLayer(transform.parent.GetChild(0), "Hide");
            plane.StartPlay();
        }
        else
        {
            script.PlayAudioClip(clips[6], 1, true);
            script.PlayAudioClip(clips[0], 0, false);
        }
        index = 1;
        // Loops over a fixed 16 entries, matching the four blocks of four that the season taps
        // hide.
        for (int i = 0; i < 16; i++)
        {
            Button[i].gameObject.SetActive(true);
        }
        foreach (GameObject g in Players)
        {
            g.SetActive(false);
        }
        Players[0].SetActive(true);

        foreach (GameObject g in Seasons)
        {
            SetAllLayer(g.transform, "Hide");
        }

        Snow.SetActive(false);
        Rain.SetActive(false);
        fire.SetActive(false);

        // Undoes any summer tint left on the shared planeMat[0].
        planeMat[0].color = new Color(255/255f, 255/255f, 255/255f, 255/255f);
        Plane.material = planeMat[0];
    }
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // Passes the fix state on to a MoveModelToCamera on the parent, when one is present.
        MoveModelToCamera moveModelToCamera = transform.parent.GetComponent<MoveModelToCamera>();
        if (moveModelToCamera)
        {
            moveModelToCamera.SetFix(fix);
        }
    }
}
