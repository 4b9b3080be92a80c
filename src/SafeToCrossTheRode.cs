/*
 * Runs an AR road-crossing lesson. Two cars drive in opposite directions along x and loop back to
 * their start; clicking the light box switches the lights and fences, stops the crossing traffic
 * and starts a third car; clicking the floor makes the pedestrians walk. Start records the start
 * positions of the cars, pedestrians and roads, and ResetAll restores them. The field index gates
 * the clicks (1 for the light box, 2 for the floor) and is set to 0 when the pedestrians reach the
 * far side. Each frame, several position thresholds on cars[0] and anims[0] switch the motion
 * flags on and off.
 */
using UnityEngine;
using DG.Tweening;

public class SafeToCrossTheRode : ARLogicBase
{
    /// <summary>
    /// clips[3] loops on channel 1 as background; clips[1] plays on channel 0 while cars drive;
    /// clips[0] plays on the floor click; clips[2] marks the finish.
    /// </summary>
    public AudioClip[] clips;
    public GameObject[] rings;
    public GameObject[] lights;
    public GameObject[] cars;
    public Animator[] anims;
    public GameObject[] Fences;
    public GameObject[] Roads;
    int index = 1;
    GetMovieData MovieData = new GetMovieData();
    /// <summary>
    /// Holds car world positions from 0 and pedestrian positions after them, at cars.Length + i.
    /// With seven slots, cars plus anims may total at most seven.
    /// </summary>
    Vector3[] prePos = new Vector3[7];
    Vector3[] preRoadPos = new Vector3[2];
    /// <summary>
    /// Each flag drives one per-frame motion in Update: the roads, cars 0 and 1 along x, car 2
    /// along local z, and the four pedestrians.
    /// </summary>
    bool roadCanMove = false;
    bool carCanMoveleft = false;
    bool carCannMoveforward = false;
    bool PeoPleCanMove = false;
    PlayMovie plane;
    GameObject screen;
    Transform PlanePosition;
    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        screen = GameObject.Find("UIScreen(Clone)");
        PlanePosition = transform.parent.Find("PlanePosition");
    }
    void Start()
    {
        for (int i = 0; i < cars.Length; i++)
        {
            prePos[i] = cars[i].transform.position;
        }
        // Pedestrian j is stored at cars.Length + j, so with three cars, anims[0] goes into
        // prePos[3].
        for (int i = cars.Length; i < cars.Length + anims.Length; i++)
        {
            print(i + "     " + (i - cars.Length));
            prePos[i] = anims[i - cars.Length].transform.position;
        }
        for (int i = 0; i < Roads.Length; i++)
        {
            preRoadPos[i] = Roads[i].transform.position;
        }
        // A child named "Plane" means an intro movie plays first. Without one, the background loop
        // and the side-to-side traffic start at once.
        if (transform.parent.FindChild("Plane"))
        {
            hasMovie = true;
            plane = transform.parent.Find("Plane").GetComponent<PlayMovie>();
            MovieData.GetData(GetMovieData.Jsoncontent, "BS0213MK2017VKPO.mp4", "zhuxiaopang", out moviePosition, out duration);
            plane.position = moviePosition;
            plane.duration = duration;
            plane.StartPlay();
        }
        else
        {
            script.PlayAudioClip(clips[3], 1, true);
            carCanMoveleft = true;
            carCannMoveforward = false;
        }
        // A ring is clickable only while its parent's BoxCollider is on, so hiding a ring also
        // turns off that collider.
        foreach (var item in rings)
        {
            item.SetActive(false);
            item.transform.parent.GetComponent<BoxCollider>().enabled = false;
        }
        foreach (var item in lights)
        {
            item.SetActive(false);
        }
        // Turns on this fixed set of eight lights as the starting state. The light-box click swaps
        // to the other eight, and ResetAll restores this set.
        lights[1].SetActive(true);
        lights[5].SetActive(true);
        lights[9].SetActive(true);
        lights[12].SetActive(true);
        lights[3].SetActive(true);
        lights[6].SetActive(true);
        lights[10].SetActive(true);
        lights[14].SetActive(true);
        Fences[1].transform.DOLocalMoveY(0.3f, 1);
        foreach (var item in anims)
        {
            item.Play("idle");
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
        // When the movie finishes, the traffic and the background loop start, as in the no-movie
        // branch of Start. Clearing isFinish keeps this from running again.
        if (hasMovie && plane.isFinish)
        {
            script.PlayAudioClip(clips[1], 0, false );
            carCanMoveleft = true;
            carCannMoveforward = false;
            PeoPleCanMove = false;
            script.PlayAudioClip(clips[3], 1, true);
            plane.isFinish = false;
        }
        if (carCanMoveleft)
        {
            cars[0].GetComponent<Animator>().Play("move");
            cars[1].GetComponent<Animator>().Play("move");
            // Car 0 moves toward +x and car 1 toward -x, each at 0.9 units per second.
            cars[0].transform.localPosition += new Vector3(1, 0, 0) * Time.deltaTime * 0.9f;
            cars[1].transform.localPosition -= new Vector3(1, 0, 0) * Time.deltaTime * 0.9f;
            if (!script.IsPlaying(0)) script.PlayAudioClip(clips[1], 0, true);
        }
        if (carCannMoveforward)
        {
            cars[2].GetComponent<Animator>().Play("move");
            cars[2].transform.localPosition += Vector3.forward * Time.deltaTime * 0.9f;
        }
        // The pedestrians move in world space along the lesson's forward axis at 0.3 units per
        // second: 0 and 1 forward, 2 and 3 back.
        if (PeoPleCanMove)
        {
            for (int i = 2; i < 4; i++)
            {
                anims[i].transform.position -= transform.forward * Time.deltaTime * 0.3f;
            }
            for (int i = 0; i < 2; i++)
            {
                anims[i].transform.position += transform.forward * Time.deltaTime * 0.3f;
            }
        }
        if (roadCanMove)
        {
            Roads[0].transform.position += transform.forward * Time.deltaTime * 0.3f;
            Roads[1].transform.position -= transform.forward * Time.deltaTime * 0.3f;
        }
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                // Leaves only ring 4 clickable, starts car 2, swaps the lit set, raises fence 0
                // and lowers fence 1, then waits at step 2 for the floor click.
                if (hit.collider.name == "lightBox" && index == 1)
                {
                    foreach (var item in rings)
                    {
                        item.SetActive(false);
                        item.transform.parent.GetComponent<BoxCollider>().enabled = false;
                    }
                    rings[4].SetActive(true);
                    rings[4].transform.parent.GetComponent<BoxCollider>().enabled = true;
                    carCannMoveforward = true;
                    foreach (var item in lights)
                    {
                        item.SetActive(false);
                    }
                    lights[2].SetActive(true);
                    lights[7].SetActive(true);
                    lights[11].SetActive(true);
                    lights[15].SetActive(true);
                    lights[4].SetActive(true);
                    lights[8].SetActive(true);
                    lights[13].SetActive(true);
                    lights[0].SetActive(true);
                    Fences[0].transform.DOLocalMoveY(0.3f, 1);
                    Fences[1].transform.DOLocalMoveY(-0.41f, 1);
                    script.PlayAudioClip(clips[1], 0, false);
                    index = 2;
                }
                else if (hit.collider.name == "floor" && index == 2)
                {
                    rings[4].SetActive(false);
                    script.PlayAudioClip(clips[0], 0, false);
                    foreach (var item in anims)
                    {
                        item.Play("walk");
                    }
                    PeoPleCanMove = true;
                }
            }
        }
        // While anims[0]'s local z is between -1.9 and 2.0, the pedestrians play idle and the
        // roads move. PeoPleCanMove stays true, so the pedestrians keep advancing through this
        // window.
        if (PeoPleCanMove && anims[0].gameObject.transform.localPosition.z > -1.9f && anims[0].gameObject.transform.localPosition.z < 2.0f)
        {
            foreach (var item in anims)
            {
                item.Play("idle");
            }
            roadCanMove = true;
        }
        // This check does not test PeoPleCanMove. Any time anims[0]'s local z is between 2 and
        // 2.8, walking resumes and the roads stop.
        if (anims[0].gameObject.transform.localPosition.z > 2f && anims[0].gameObject.transform.localPosition.z < 2.8f)
        {
            PeoPleCanMove = true;
            foreach (var item in anims)
            {
                item.Play("walk");
            }
            roadCanMove = false;
        }
        // Ends the lesson. Snapping anims[0] to z 2.81 puts it just past 2.8 and outside the 2 to
        // 2.8 window above, so walking does not start again.
        if (PeoPleCanMove && anims[0].gameObject.transform.localPosition.z >= 2.8f)
        {
            script.PlayAudioClip(clips[2], 0, false);
            script.Stop(1);
            foreach (var item in anims)
            {
                item.Play("idle");
            }
            PeoPleCanMove = false;
            carCannMoveforward = false;
            carCanMoveleft = false;
            index = 0;
            cars[0].GetComponent<Animator>().Play("idle");
            cars[1].GetComponent<Animator>().Play("idle");
            cars[2].GetComponent<Animator>().Play("idle");
            anims[0].gameObject.transform.localPosition = new Vector3(anims[0].gameObject.transform.localPosition.x, anims[0].gameObject.transform.localPosition.y, 2.81f);
            if (screen)
            {
                screen.SendMessage("ReGame", true);
            }
        }
        // This runs before the hide check below, so when car 0's x is in the 0.09 to 0.26 overlap
        // the rings end the frame hidden. At step 1 the rings are clickable only when x is above
        // 13.7 or at most 0.09; for example, x = 0.05 shows them.
        if (index == 1 && carCanMoveleft && (cars[0].transform.localPosition.x > 13.7f || cars[0].transform.localPosition.x < 0.26f))
        {
            foreach (var item in rings)
            {
                item.SetActive(true);
                item.transform.parent.GetComponent<BoxCollider>().enabled = true;
            }
            rings[4].SetActive(false);
            rings[4].transform.parent.GetComponent<BoxCollider>().enabled = false;
        }
        if (cars[0].transform.localPosition.x < 13.7f && cars[0].transform.localPosition.x > 0.090f && index == 1)
        {
            foreach (var item in rings)
            {
                item.SetActive(false);
                item.transform.parent.GetComponent<BoxCollider>().enabled = false;
            }
        }
        if (cars[0].transform.localPosition.x > 13.7f)
        {
            carCanMoveleft = true;
        }
        // At step 2, cars 0 and 1 stop once car 0 is between 0.26 and 13.7.
        if (cars[0].transform.localPosition.x > 0.26f && index == 2 && cars[0].transform.localPosition.x < 13.7f)
        {
            carCanMoveleft = false;
            cars[0].GetComponent<Animator>().Play("idle");
            cars[1].GetComponent<Animator>().Play("idle");
        }
        // Once car 0 passes x = 16, both side cars jump back to the world positions recorded in
        // Start, which makes the traffic loop.
        if (carCanMoveleft && cars[0].transform.localPosition.x > 16)
        {
            cars[0].transform.position = prePos[0];
            cars[1].transform.position = prePos[1];
        }
    }
    public override void ResetAll()
    {
        if (screen)
        {
            screen.SendMessage("ReGame", false);
        }
        if (hasMovie)
        {
            carCanMoveleft = false;
            carCannMoveforward = false;
            PeoPleCanMove = false;
            plane.gameObject.SetActive(true);
            plane.SetAllLayer(transform.parent.GetChild(0), "Hide");
            plane.StartPlay();
        }
        else
        {
            carCanMoveleft = true;
        carCannMoveforward = false;
        PeoPleCanMove = false;
            script.PlayAudioClip(clips[3], 1, true);
        }
        // Both branches set index back to 1 and stop the roads, so the light-box click is accepted
        // again.
        index = 1;
        roadCanMove = false;
        foreach (var item in rings)
        {
            item.SetActive(false);
            item.transform.parent.GetComponent<BoxCollider>().enabled = false;
        }
        foreach (var item in lights)
        {
            item.SetActive(false);
        }
        for (int i = 0; i < Roads.Length; i++)
        {
            Roads[i].transform.position = preRoadPos[i];
        }
        lights[1].SetActive(true);
        lights[5].SetActive(true);
        lights[9].SetActive(true);
        lights[12].SetActive(true);
        lights[3].SetActive(true);
        lights[6].SetActive(true);
        lights[10].SetActive(true);
        lights[14].SetActive(true);
        Fences[0].transform.DOLocalMoveY(-0.41f, 1);
        Fences[1].transform.DOLocalMoveY(0.3f, 1);
        foreach (var item in anims)
        {
            item.Play("idle");
        }
        // Puts cars and pedestrians back in world space, using the cars-then-pedestrians layout of
        // prePos.
        for (int i = 0; i < cars.Length; i++)
        {
            cars[i].transform.position = prePos[i];
        }
        for (int i = cars.Length; i < cars.Length + anims.Length; i++)
        {
            anims[i - cars.Length].transform.position = prePos[i];
        }
    }
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera movemodel = transform.parent.GetComponent<MoveModelToCamera>();
        if (movemodel)
        {
            movemodel.SetFix(fix);
        }
    }
    /// <summary>
    /// Stops every audio channel when the lesson object is destroyed.
    /// </summary>
    public void OnDestroy()
    {
        script.StopAll();
        print("**************音乐暂停");
    }
}
