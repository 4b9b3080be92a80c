/*
 * Runs a two-tap AR story scene with timed audio, animation and prompts. At start it plays
 * background sound and, after a delay, shows the prompt zhishi. Tapping ClickPosition while it is
 * visible brings out the tools and later shows a second prompt, and tapping ClickPosition1 while
 * that is visible sends three cars across with DOTween. When the last car arrives, the cars are
 * reset and UIScreen(Clone) is told to offer a replay; ResetAll returns the scene to its opening
 * state.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class WorryAR : ARLogicBase {
    public GameObject tumeimei;
    public GameObject car1;
    public GameObject car2;
    public GameObject car3;
    public GameObject drill;
    public GameObject brick;
    public GameObject wood;
    public GameObject zhishi;
    public GameObject zhishi1;

    public AudioClip streamClip;

    public GameObject ease;

    public AudioClip bgClip;
    public AudioClip clickClip;
    public AudioClip decorateClip;
    public AudioClip carClip;
    public AudioClip againClip;
    public AudioClip worry05;
    public AudioClip worry06;
    public GameObject tu;
    public GameObject anger;

    private AudioSource audBg;
    private AudioSource audWorry;
    private AudioSource audstream;

    private Animator aniTu;
    private Animator aniCar1;
    private Animator aniCar2;
    private Animator aniCar3;

    private Vector3 drillPosition;

    private bool islow = false;

    void Start() {
        Init();
        InitSound();
    }

    private void InitSound() {
        // Three sources are added and then read back by index; if the object already carries an
        // AudioSource, sources[0..2] shift and the roles land on the wrong sources.
        gameObject.AddComponent<AudioSource>();
        gameObject.AddComponent<AudioSource>();
        gameObject.AddComponent<AudioSource>();
        AudioSource[] sources = gameObject.GetComponents<AudioSource>();
        audBg = sources[0];
        audWorry = sources[1];
        audstream = sources[2];
        audBg.clip = bgClip;
        audBg.Play();
        zhishi.gameObject.SetActive(false);
        StartCoroutine(AddSound());
        anger.SetActive(false);
    }

    /// <summary>
    /// After 2.5 s plays the click sound and shows zhishi, but keeps its parent's box collider
    /// disabled for 3 s more, so the first tap can register from 5.5 s.
    /// </summary>
    IEnumerator AddSound() {
        audWorry.clip = worry05;
        audWorry.Play();
        yield return new WaitForSeconds(2.5f);
        audWorry.clip = clickClip;
        audWorry.Play();
        zhishi.gameObject.SetActive(true);
        zhishi.transform.parent.GetComponent<BoxCollider>().enabled = false;
        yield return new WaitForSeconds(3f);
        zhishi.transform.parent.GetComponent<BoxCollider>().enabled = true;
    }

    /// <summary>
    /// Saves the drill's starting local position so PlayAgain can put it back.
    /// </summary>
    void Init() {
        aniTu = tumeimei.GetComponent<Animator>();
        aniCar1 = car1.GetComponent<Animator>();
        aniCar2 = car2.GetComponent<Animator>();
        aniCar3 = car3.GetComponent<Animator>();
        aniTu.Play("art_13_01");
        aniCar1.Play("run_01");
        aniCar2.Play("run_01");
        aniCar3.Play("run_01");
        zhishi1.gameObject.SetActive(false);
        car1.SetActive(false);
        car2.SetActive(false);
        car3.SetActive(false);
        drill.SetActive(false);
        brick.SetActive(false);
        wood.SetActive(false);
        drillPosition = drill.transform.localPosition;
    }

    IEnumerator WaitTu() {
        yield return new WaitForSeconds(31f);
        tu.SetActive(false);
    }

    /// <summary>
    /// Swaps the background to worry06 and starts the timers: second prompt after 5 s, tu hidden
    /// after 31 s.
    /// </summary>
    public void FirstClick() {
        audWorry.clip = decorateClip;
        audWorry.Play();
        audBg.Stop();
        audBg.clip = worry06;
        audBg.Play();
        tu.SetActive(true);
        StartCoroutine(WaitTu());
        drill.SetActive(true);
        brick.SetActive(true);
        wood.SetActive(true);
        StartCoroutine(PlaySecondClick());
        aniTu.Play("crazy_13_01");
        StartCoroutine("WaitforTime");
    }

    IEnumerator PlaySecondClick() {
        yield return new WaitForSeconds(5f);
        zhishi1.gameObject.SetActive(true);
    }

    IEnumerator ClickWait() {
        yield return new WaitForSeconds(31f);
        zhishi1.gameObject.SetActive(true);
        aniTu.Play("art_13_01");
    }

    IEnumerator WaitforTime() {
        yield return new WaitForSeconds(3f);
    }

    /// <summary>
    /// Shows anger at once and switches to the crazy animation after 3 s.
    /// </summary>
    IEnumerator WaitForTimes() {
        anger.SetActive(true);
        yield return new WaitForSeconds(3f);
        aniTu.Play("crazy_13_01");
    }

    /// <summary>
    /// Hiding zhishi1 first makes Update ignore further ClickPosition1 taps until the prompt is
    /// shown again.
    /// </summary>
    public void SecondClick() {
        zhishi1.gameObject.SetActive(false);
        CarMove();
        StartCoroutine("WaitForTimes");
    }

    /// <summary>
    /// The background clip changes only if nothing is playing there, so worry06 from FirstClick
    /// keeps going. All cars head to x = -3 with durations of 6, 12 and 20 s; from the
    /// Orginposition starts that is 4.67, 7.44 and 10.5 units, so they spread out as they go.
    /// </summary>
    void CarMove() {
        car1.SetActive(true);
        car2.SetActive(true);
        car3.SetActive(true);
        if (!audBg.isPlaying) {
            audBg.clip = carClip;
            audBg.volume = 0.6f;
            audBg.Play();
        }
        StartCoroutine("WaitMonment");
        car1.transform.DOLocalMove(new Vector3(-3f, 0f, 0.64f), 6).OnComplete(delegate () {
            car1.SetActive(false);
        });
        car2.transform.DOLocalMove(new Vector3(-3f, 0f, 0.64f), 12).OnComplete(delegate () {
            car2.SetActive(false);
        });

        // Car 3 finishes last, so its completion ends the run: idle animation, cars back to their
        // start, replay prompt after 2 s.
        car3.transform.DOLocalMove(new Vector3(-3f, 0f, 0.64f), 20).OnComplete(delegate () {
            car3.SetActive(false);
            aniTu.Play("New State 0");
            anger.SetActive(false);
            Orginposition();
            StartCoroutine(WaitPlay(2f));
        });
    }

    /// <summary>
    /// Hides zhishi so AddSound can show it again after 2.5 s, as at startup.
    /// </summary>
    void PlayAgain() {
        drill.transform.localPosition = drillPosition;
        drill.SetActive(false);
        brick.SetActive(false);
        wood.SetActive(false);
        zhishi.SetActive(false);
        audBg.clip = bgClip;
        audBg.Play();
        StartCoroutine(AddSound());
        aniTu.Play("art_13_01");
    }

    public override void ResetAll() {
        GameObject UIScreen = GameObject.Find("UIScreen(Clone)");
        if (UIScreen) {
            UIScreen.SendMessage("ReGame", false);
        }
        PlayAgain();
    }

    /// <summary>
    /// Tells the UI to offer a replay, then plays againClip.
    /// </summary>
    IEnumerator WaitPlay(float time) {
        yield return new WaitForSeconds(time);
        GameObject UIScreen = GameObject.Find("UIScreen(Clone)");
        if (UIScreen) {
            UIScreen.SendMessage("ReGame", true);
        }
        audWorry.clip = againClip;
        audWorry.Play();
    }

    IEnumerator WaitMonment() {
        yield return new WaitForSeconds(2f);
        audstream.clip = streamClip;
        audstream.Play();
    }

    /// <summary>
    /// Also forwards the fix state to a MoveModelToCamera on the parent, when one exists.
    /// </summary>
    public override void SetObjFix(bool fix) {
        base.SetObjFix(fix);
        MoveModelToCamera models = transform.parent.GetComponent<MoveModelToCamera>();
        if (models) {
            models.SetFix(fix);
        }
    }

    /// <summary>
    /// Staggered x starts: 1.67, 4.44 and 7.5.
    /// </summary>
    void Orginposition()
    {
        car1.transform.localPosition = new Vector3(1.67f, 0f, 0.64f);
        car2.transform.localPosition = new Vector3(4.44f, 0f, 0.64f);
        car3.transform.localPosition = new Vector3(7.5f, 0f, 0.64f);     
    }

    /// <summary>
    /// Mouse-down raycasts from Camera.main; both name checks run on the same hit, and each acts
    /// only while its prompt is visible, so repeat taps are ignored.
    /// </summary>
    void Update() {

        if (Input.GetMouseButtonDown(0)) {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit)) {
                if (hit.collider.name == "ClickPosition" && zhishi.activeSelf) {                  
                    zhishi.SetActive(false);
                    FirstClick();
                }
                if (hit.collider.name == "ClickPosition1 ") {
                    if (zhishi1.activeSelf) {
                        SecondClick();
                    }
                }
            }

        }
    }
}
