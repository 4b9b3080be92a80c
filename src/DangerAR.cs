/*
 * Runs a timed AR story scene in two tap-driven stages, sequencing animators, DOTween moves and
 * one shared AudioSource through chains of coroutines that each start the next. Start records the
 * initial local poses and plays an intro clip. Six seconds later it shows the rings that make the
 * ClickPosition object tappable. A tap there brings in the wolf and runs the walk-and-pull chain.
 * A tap on the wolf then runs the break-pull-trip chain, shows the star and asks the UI screen to
 * offer a replay, while PlayAgain stops every coroutine and restores the recorded poses.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class DangerAR : ARLogicBase
{
    public GameObject tumeimei, daweilang, plank, flour, rope;
    private Animator aniTu, aniLang;
    /// <summary>
    /// Local poses captured once and written back by PlayAgain; the character, plank and flour are
    /// moved by tweens, so without these values a replay would start from the moved positions.
    /// </summary>
    private Vector3 tuPosition, tuRoate, plankPosition, plankRoate, flourPosition;       
    public GameObject start;
    public AudioClip clickClip, danger01, danger02, danger03, danger04, danger05, danger06, againClip;
    /// <summary>
    /// Single source added at runtime in Start; each clip change followed by Play replaces whatever
    /// was playing.
    /// </summary>
    AudioSource audDanger;
    public GameObject rings, somobile;
    void Start()
    {
        // Must run before any tween moves these objects, since PlayAgain restores exactly the
        // values recorded here.
        RecordTransform();
        this.gameObject.AddComponent<AudioSource>();
        audDanger = this.GetComponent<AudioSource>();        
        audDanger.clip = danger06;
        audDanger.Play();        
        StartCoroutine("WaitPlaySound");
        Init();
    }
    void RecordTransform()
    {
        tuPosition = tumeimei.transform.localPosition;
        tuRoate = tumeimei.transform.localEulerAngles;
        plankPosition = plank.transform.localPosition;
        plankRoate = plank.transform.localEulerAngles;
        flourPosition = flour.transform.localPosition;
    }

    IEnumerator WaitPlaySound()
    {              
        // Update ignores ClickPosition taps until this wait ends, because it checks
        // rings.activeSelf.
        yield return new WaitForSeconds(6f);
        rings.SetActive(true);
        audDanger.clip = clickClip;
        audDanger.Play();      
    }
    void Init()
    {
        rings.SetActive(false);
        start.SetActive(false);
        this.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 90, 0));
        // The wolf stays untappable until the ClickPosition tap enables this collider, so the
        // second stage cannot start before the first.
        daweilang.GetComponent<Collider>().enabled = false;
        aniLang = daweilang.GetComponent<Animator>();
        aniTu = tumeimei.GetComponent<Animator>();
        // The hint child is hidden here and only shown 11 seconds after the walk ends, by
        // ShowWolfHint.
        daweilang.transform.FindChild("zhishi_01").gameObject.SetActive(false);
        daweilang.SetActive(false);
    }
    /// <summary>
    /// Sends ReGame with false to the UI screen found by that clone name, the opposite of the true
    /// sent by WaitPlay at the end of the story, then restarts.
    /// </summary>
    public override void ResetAll()
    { 
        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {            
            obj.SendMessage("ReGame", false);
        }
        PlayAgain();
    }
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // Also passes the fix state to a MoveModelToCamera on the parent, when one is present.
        MoveModelToCamera move = transform.parent.GetComponent<MoveModelToCamera>();
        if (move)
        {
            move.SetFix(fix);
        }
    }
    void PlayAgain()
    {
        // Coroutines were started by string name, so stopping all of them is what cancels a chain
        // already in progress before the pose is reset; a walk still under way is stopped too.
        StopAllCoroutines();
        // Sends the tumeimei tweens back to their start before the recorded pose is written over
        // them.
        tumeimei.transform.DORewind();
        tumeimei.transform.localEulerAngles = tuRoate;
        tumeimei.transform.localPosition = tuPosition;
        aniTu.Play("reading_11_01");
        aniLang.Play("New State");
        flour.SetActive(true);
        plank.transform.localPosition = plankPosition;
        plank.transform.localEulerAngles = plankRoate;
        flour.transform.localPosition = flourPosition;
        daweilang.SetActive(false);
        rope.SetActive(true);
        somobile.SetActive(false);
        rings.SetActive(false);
        audDanger.clip = danger06;
        audDanger.Play();
        StartCoroutine("WaitPlaySound");

    }
    IEnumerator WaitForTime(float time)
    {
        yield return new WaitForSeconds(time);
        aniTu.Play("walk_11_01");
        // Zero duration turns the character at once, before the six-second move to local (0, 0,
        // 0.9); that move's OnComplete continues the chain.
        tumeimei.transform.DOLocalRotate(new Vector3(0, -135, 0),0);
        tumeimei.transform.DOLocalMove(new Vector3(0f, 0f, 0.9f), 6f).OnComplete(() => OnWalkFinished());
    }
    /// <summary>
    /// Splits into two independent timers: the pull 2 s after the walk ends and the wolf hint 11 s
    /// after. Timed from the ClickPosition tap: walk from 1 s to 7 s, pull at 9 s, plank turns at
    /// 9.5 s, flour moves at 9.6 s and is hidden by 9.8 s, hint at 18 s.
    /// </summary>
    void OnWalkFinished()
    {
        tumeimei.transform.DOLocalRotate(new Vector3(0, 180, 0),.1f);
        StartCoroutine("WaitForScecond", 2f);
        StartCoroutine("ShowWolfHint");
    }
    IEnumerator WaitForScecond(float time)
    {
        yield return new WaitForSeconds(time);
        aniTu.Play("pull_11_02");       
        audDanger.clip = danger04;
        audDanger.Play();
        StartCoroutine("OutFlouer", .5f);
    }
    IEnumerator ShowWolfHint()
    {
        yield return new WaitForSeconds(11f);
        daweilang.transform.FindChild("zhishi_01").gameObject.SetActive(true);
    }
    IEnumerator OutFlouer(float time)
    {
        yield return new WaitForSeconds(time);
        plank.transform.DOLocalRotate(new Vector3(349.81f, 0, 90), 0.3f);
        StartCoroutine("WaitFlouer");
    }
    IEnumerator WaitFlouer()
    {
        yield return new WaitForSeconds(0.1f);     
            flour.transform.DOLocalMove(new Vector3(0f, -0.37f, 0), .2f).OnComplete(() =>
        {
            flour.SetActive(false);
            somobile.SetActive(true);
            aniLang.Play("dizziness_11_01");            
        });
    }
    /// <summary>
    /// Second stage, started by tapping the wolf. Timed from that tap: break at 0.1 s, pull at 2.1
    /// s, trip and rope hidden at 3.1 s, star shown at 5.1 s, hidden at 13.6 s, replay offered at
    /// 16.6 s.
    /// </summary>
    IEnumerator PlaySecond(float time)
    {
        yield return new WaitForSeconds(time);
        aniLang.Play("break_11_01");
        audDanger.clip = danger02;
        audDanger.Play();
        StartCoroutine("PlayThird",2f);       
    }
    IEnumerator PlayThird(float time)
    {
        yield return new WaitForSeconds(time);
        aniTu.Play("pull_11_01 0");
        audDanger.clip = danger05;
        audDanger.Play();
        StartCoroutine("PlayForth", 1f);
    }
    IEnumerator PlayForth(float time)
    {
        yield return new WaitForSeconds(time);
        aniLang.Play("trip_11_02");
        StartCoroutine("ChuStart");
        rope.SetActive(false);
    }
    IEnumerator ChuStart()
    {
        yield return new WaitForSeconds(2);
        start.SetActive(true);
        start.transform.localPosition = new Vector3(0.24f, 0.454f, -0.652f);
        // Started from an IEnumerator rather than a name; StopAllCoroutines in PlayAgain still
        // cancels it.
        StartCoroutine(StarDisAppear(8.5f));
    }
    IEnumerator StarDisAppear(float time)
    {
        yield return new WaitForSeconds(time);
        start.SetActive(false);
        StartCoroutine(WaitPlay(3f));
    }
    IEnumerator WaitPlay(float time)
    {
        yield return new WaitForSeconds(time);
        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            obj.SendMessage("ReGame", true);
        }       
        audDanger.clip = againClip;
        audDanger.Play();
    }
    /// <summary>
    /// Activates the wolf and starts its break animation; Update calls it only from the
    /// ClickPosition tap.
    /// </summary>
    void AppearWolf()
    {
        audDanger.clip = danger03;
        audDanger.Play();
        daweilang.SetActive(true);
        aniLang.Play("break_11_01");        
        audDanger.clip = danger02;
        audDanger.Play();
    }
   
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.collider.name == "ClickPosition" && rings.activeSelf)
                {
                    AppearWolf();                    
                    // The rings are hidden so that another tap here starts nothing until the next
                    // round shows them again.
                    rings.SetActive(false);
                    // Setting danger03 again after AppearWolf leaves it as the clip playing after
                    // this tap, since AppearWolf's last Play was danger02.
                    audDanger.clip = danger03;
                    audDanger.Play();                 
                    daweilang.GetComponent<Collider>().enabled = true;
                    hit.collider.gameObject.transform.FindChild("zhishi_01").gameObject.SetActive(false);
                    StartCoroutine("WaitForTime", 1f);
                   
                }
                if (hit.collider.name == "daweilang_01")
                {
                    StartCoroutine("PlaySecond", .1f);
                    daweilang.transform.FindChild("zhishi_01").gameObject.SetActive(false);
                    // Disabling the collider lets the wolf tap start its chain only once per
                    // round; the next ClickPosition tap enables it again.
                    hit.collider.gameObject.GetComponent<Collider>().enabled = false;
                }
                               
            }
        }
    }
    void OnDestroy()
    {
        // Cancels every pending step of either chain.
        StopAllCoroutines();
    }
}
