/*
 * Runs an AR lesson in which a machine model drives across the scene while the user clicks through
 * a fixed sequence of objects. Start either plays an intro movie on a sibling "Plane" or starts
 * the lesson at once; when the movie reports isFinish, Update runs the same start steps. The field
 * index is the step counter: each click handler checks it, ActiveRing advances it after a delay,
 * and reaching the end or calling ResetAll sets it back to 1. ResetAll needs the leaf transforms
 * that Start records, so Start must have run first.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class PhysicalMachine : ARLogicBase
{
    /// <summary>
    /// Indexed by position: 0 is the repeating prompt on channel 0, 1 to 3 answer the three clicks,
    /// 4 is the finishing clip and 5 loops on channel 1.
    /// </summary>
    public AudioClip[] clips;
    public GameObject[] rings;
    public GameObject[] leaves;
    public GameObject leafPrefab;
    public Transform targetPos;
    public GameObject[] manures;
    /// <summary>
    /// While true, Update replays clips[0] whenever channel 0 goes quiet.
    /// </summary>
    bool canFillerPlay = false;
    bool canMove = false;
    /// <summary>
    /// Start records the local position and rotation of each leaf so ResetAll can return them after
    /// the clean step moves them to targetPos.
    /// </summary>
    Vector3[] leavesPos;
    Quaternion[] leaveaRotate;
    Transform leafParent;
    Animator anim;
    WindZone windZone;
    /// <summary>
    /// Step counter: 1 waits for the tree, 2 waits for the delayed ActiveRing, 3 waits for
    /// rubbishButton, 4 waits for container, 5 means all clicks are done.
    /// </summary>
    int index = 1;
    PlayMovie plane;
    GetMovieData MovieData = new GetMovieData();
    GameObject screen;
    float timer = 0;
    Vector3 prePos;
    Transform PlanePosition;
    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        anim = transform.Find("color mesh/AR08_che_00").GetComponent<Animator>();
        windZone = GetComponent<WindZone>();
        screen = GameObject.Find("UIScreen(Clone)");
        PlanePosition = transform.parent.parent.Find("PlanePosition");
    }
    void Start()
    {
        canFillerPlay = false;
        windZone.windMain = 0;
        leavesPos = new Vector3[leaves.Length];
        leaveaRotate = new Quaternion[leaves.Length];
        for (int i = 0; i < leavesPos.Length; i++)
        {
            leavesPos[i] = leaves[i].transform.localPosition;
            leaveaRotate[i] = leaves[i].transform.localRotation;
        }
        leafParent = leaves[0].transform.parent;
        foreach (var item in rings)
        {
            item.SetActive(false);
        }
        foreach (var item in manures)
        {
            item.SetActive(false);
        }
        // A child named "Plane" under the grandparent means an intro movie exists; without one,
        // the lesson starts straight away.
        if (transform.parent.parent.FindChild("Plane"))
        {
            canMove = false;
            hasMovie = true;
            plane = transform.parent.parent.Find("Plane").GetComponent<PlayMovie>();
            MovieData.GetData(GetMovieData.Jsoncontent, transform.parent.name + ".mp4", "zhuxiaopang", out moviePosition, out duration);
            plane.position = moviePosition;
            plane.duration = duration;
            plane.StartPlay();
        }
        else
        {
            script.PlayAudioClip(clips[5], 1, true);
            canMove = true;
            GameObject leaf = GameObject.Instantiate(leafPrefab);
            leaf.transform.parent = transform;
            // These are Random.Range's integer overload with an exclusive maximum, so x and z come
            // out as whole numbers from -5 to 4 and y as 3 or 4.
            leaf.transform.localPosition = new Vector3(UnityEngine.Random.Range(-5, 5), UnityEngine.Random.Range(3, 5), UnityEngine.Random.Range(-5, 5));
            script.PlayAudioClip(clips[0], 0, false);
            rings[0].SetActive(true);
            canFillerPlay = true;
        }
        // This is the machine's start pose, which ResetAll puts back after the drive in Update has
        // moved it along x.
        prePos = anim.transform.localPosition;
    }

    void Update()
    {
        if (canFillerPlay && !script.IsPlaying(0)) 
        {
            script.PlayAudioClip(clips[0], 0, false);
        }
        // While tracking holds (isLose false), the movie plane is pinned at a fixed local offset;
        // once tracking is lost, it follows the PlanePosition marker instead.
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
        // This does the same steps as the no-movie branch of Start. Clearing isFinish makes it run
        // only once per movie.
        if (hasMovie&&plane.isFinish)
        {
            GameObject leaf = GameObject.Instantiate(leafPrefab);
            leaf.transform.parent = transform;
            leaf.transform.localPosition = new Vector3(UnityEngine.Random.Range(-3, 3), UnityEngine.Random.Range(5, 10), UnityEngine.Random.Range(-5, 5));
            script.PlayAudioClip(clips[0], 0, false);
            script.PlayAudioClip(clips[5], 1, true);
            canMove = true;
            rings[0].SetActive(true);
            plane.isFinish = false;
            canFillerPlay = true;
        }
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.collider.name == "ar08_shu" && index == 1)
                {
                    rings[0].SetActive(false);
                    canFillerPlay = false;
                    // Spawns three extra leaves and turns the wind up to 0.5. Setting index to 2
                    // ignores further tree clicks until ActiveRing moves the step to 3 six seconds
                    // later.
                    for (int i = 0; i < 3; i++)
                    {
                        GameObject leaf = GameObject.Instantiate(leafPrefab);
                        leaf.transform.parent = transform;
                        leaf.transform.localPosition = new Vector3(UnityEngine.Random.Range(-3, 3), UnityEngine.Random.Range(5, 10), UnityEngine.Random.Range(-5, 5));
                    }
                    windZone.windMain = 0.5f;
                     script.PlayAudioClip(clips[1],0,false );
                    index = 2;
                    Invoke("ActiveRing", 6);
                }
                else if (hit.collider.name == "rubbishButton" && index == 3)
                {
                    rings[1].SetActive(false);
                    anim.SetBool("ToClean", true);
                    script.PlayAudioClip(clips[2], 0, false);
                    index = 4;
                }
                else if (hit.collider.name == "container" && index == 4)
                {
                    rings[2].SetActive(false);
                    script.PlayAudioClip(clips[3], 0, false);
                    foreach (var item in manures)
                    {
                        item.SetActive(true);
                    }
                    index = 5;
                }
            }
        }
        // The machine moves while every click step is under way, at 0.5 units per second along
        // local x, so each unit takes 2 seconds. Passing x = 6 ends the lesson whichever step has
        // been reached.
        if (canMove)
        {
            anim.transform.localPosition += new Vector3(1, 0, 0) * Time.deltaTime * 0.5f;
            anim.Play("move");
            if (anim.transform.localPosition.x > 6)
            {
                canMove = false;
                script.PlayAudioClip(clips[4], 0, false);
                script.Stop(1);
                canFillerPlay = false;
                index = 1;
                if (screen)
                {
                    screen.SendMessage("ReGame", true);
                }
            }
        }
        // Checks animator layer 1. The timer counts only while "clean" is the current state. After
        // 2 seconds the leaves are reparented to targetPos and tweened to its origin; after 8
        // seconds the container ring appears and the timer restarts. Clearing ToClean every frame
        // lets the trigger fire once.
        if (anim.GetCurrentAnimatorStateInfo(1).IsName("clean"))
        {
            timer += Time.deltaTime;
            if (timer > 2)
            {
                foreach (var item in leaves)
                {
                    item.transform.parent = targetPos;
                    item.transform.DOLocalMove(Vector3.zero, 1);
                }
            }
            if (timer > 8)
            {
                rings[2].SetActive(true);
                timer = 0;
            }
            anim.SetBool("ToClean", false);
        }
    }
    /// <summary>
    /// Called by Invoke six seconds after the tree click. It shows the rubbish ring and opens step
    /// 3.
    /// </summary>
    void ActiveRing()
    {
        rings[1].SetActive(true);
        index = 3;
    }
    /// <summary>
    /// Passes the fix flag to the base class and also to a MoveModelToCamera on the parent, if one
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
    public override void ResetAll()
    {
        if (screen) 
        {
            screen.gameObject.SendMessage("ReGame", false);
        }
        canFillerPlay = false;
        // Cancels a pending ActiveRing, which would otherwise show a ring and set index to 3 after
        // the reset.
        CancelInvoke();
        index = 1;
        foreach (var item in rings)
        {
            item.SetActive(false);
        }
        if (hasMovie)
        {
            canMove = false;
            plane.gameObject.SetActive(true);
            plane.SetAllLayer(transform.parent.GetChild(0).GetChild(0),"Hide");
            plane.isFinish = false;
            plane.StartPlay();
        }
        else
        {
            canFillerPlay = true;
            canMove = true;
            GameObject leaf = GameObject.Instantiate(leafPrefab);
            leaf.transform.parent = transform;
            leaf.transform.localPosition = new Vector3(UnityEngine.Random.Range(-5, 5), UnityEngine.Random.Range(3, 5), UnityEngine.Random.Range(-5, 5));
            script.PlayAudioClip(clips[0], 0, false);
            script.PlayAudioClip(clips[5], 1, true);
            rings[0].SetActive(true);
        }
        foreach (var item in manures)
        {
            item.SetActive(false);
        }
        // Returns each recorded leaf to its original parent, local position and rotation, undoing
        // the move to targetPos.
        for (int i = 0; i < leavesPos.Length; i++)
        {
            print("树叶恢复原位");
            leaves[i].transform.parent = leafParent;
            leaves[i].transform.localPosition = leavesPos[i];
            leaves[i].transform.localRotation = leaveaRotate[i];
        }
        anim.SetBool("ToClean", false);
        anim.transform.localPosition = prePos;
        windZone.windMain = 0;
        timer = 0;
    }
}
