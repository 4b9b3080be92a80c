/*
 * Runs a tap-driven AR scene in which a character eats six snacks after a bowl is tapped, then
 * spits the last one out. Start records the snacks' local positions, creates two audio sources and
 * calls Init, which locks the six snacks and plays the intro clip. While that clip plays, Update
 * keeps the bowl from being tapped. Each left click is raycast and handled by collider name: the
 * bowl unlocks the snacks through SecondInit, and each snack is tweened toward the mouth, hidden a
 * second later, and advances the counter times, which PlayAni maps to an animation and a sound.
 * The sixth snack starts the spit and replay coroutines, and ResetAll stops every coroutine and
 * restores the recorded state for a new round.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
/// <summary>
/// 吃零食AR
/// </summary>
public class EatSnacksAR : ARLogicBase
{
    [Header("猪小胖（场景）")]
    public GameObject bed;
    public GameObject room;
    public GameObject zhuxiaopang;
    [Header("零食")]
    public GameObject snacks1;
    public GameObject snacks2;
    public GameObject snacks3;
    public GameObject snacks4;
    public GameObject snacks5;
    public GameObject snacks6;
    public GameObject snacks7;
    /// <summary>
    /// Hidden in Start and in PlayAgain, and shown only when the spit tween in SpitLastFood
    /// completes.
    /// </summary>
    public GameObject yanlei;

    /// <summary>
    /// Local positions captured once in Start by RecordPosition and written back by PlayAgain,
    /// which undoes the tap tweens.
    /// </summary>
    private Vector3 snacks1Position;
    private Vector3 snacks2Position;
    private Vector3 snacks3Position;
    private Vector3 snacks4Position;
    private Vector3 snacks5Position;
    private Vector3 snacks6Position;
    private Vector3 snacks7Position;
    /// <summary>
    /// The chocolate's local rotation is stored because its tap rotates it to (270, 180, 0), and
    /// PlayAgain restores it from here.
    /// </summary>
    private Vector3 snack5Roation;
    private Vector3 tuPosition;
    private Animator aniZhu;
    [Header("零食")]
    public AudioClip eatClip1;
    public AudioClip eatClip2;
    public AudioClip eatClip3;
    public AudioClip eatClip4;
    public AudioClip againClip;
    public AudioClip goodClip;
    /// <summary>
    /// Plays the intro and eating clips. Update reads its clip and isPlaying to decide whether the
    /// bowl can be tapped.
    /// </summary>
    private AudioSource audEat;
    /// <summary>
    /// A second source for goodClip and againClip, so these can sound while audEat plays an eating
    /// clip.
    /// </summary>
    private AudioSource audEat1;
    /// <summary>
    /// Counts taps in this round: 0 before the bowl, 1 after it, then one more per snack. PlayAni
    /// reads it before the increment, so the first snack sees 1 and the sixth sees 6.
    /// </summary>
    private int times = 0;
    /// <summary>
    /// The snack tapped most recently. SpitLastFood brings it back and moves it out of the pig's
    /// mouth.
    /// </summary>
    private GameObject lastfood = null;
    /// <summary>
    /// The snack currently moving to the mouth. Start and ResetAll point it at the bowl.
    /// </summary>
    private GameObject eatingSnack;
    
    void Start ()
    {
        yanlei.SetActive(false);
        RecordPosition();
        // The bowl gets a BoxCollider here so that raycasts can hit it and Update's
        // GetComponent<Collider> finds one.
        snacks7.AddComponent<BoxCollider>();
        aniZhu = zhuxiaopang.GetComponent<Animator>();
        aniZhu.Play("idle_smile_01");
        // Two sources are added and then read back by index: audEat and audEat1 are the first two
        // AudioSource components the object returns.
        base.gameObject.AddComponent<AudioSource>();
        base.gameObject.AddComponent<AudioSource>();
        AudioSource[] auds = base.GetComponents<AudioSource>();
        audEat = auds[0];
        audEat1 = auds[1];
        // Init must run after the sources exist, because it plays eatClip1 on audEat.
        Init();
        eatingSnack = snacks7.gameObject;
    }
    /// <summary>
    /// Must run before any tween moves the snacks, which is why Start calls it first.
    /// </summary>
    private void RecordPosition()
    {
        snacks1Position = snacks1.transform.localPosition;
        snacks2Position = snacks2.transform.localPosition;
        snacks3Position = snacks3.transform.localPosition;
        snacks4Position = snacks4.transform.localPosition;
        snacks5Position = snacks5.transform.localPosition;
        snacks6Position = snacks6.transform.localPosition;
        snacks7Position = snacks7.transform.localPosition;
        snack5Roation = snacks5.transform.localEulerAngles;
    }
    /// <summary>
    /// 全部初始化
    /// </summary>
    private void Init()
    {
        // The six snacks stay untappable, with their hint children hidden, until the bowl tap
        // calls SecondInit.
        snacks1.GetComponent<Collider>().enabled = false;
        snacks2.GetComponent<Collider>().enabled = false;
        snacks3.GetComponent<Collider>().enabled = false;
        snacks4.GetComponent<Collider>().enabled = false;
        snacks5.GetComponent<Collider>().enabled = false;
        snacks6.GetComponent<Collider>().enabled = false;
        snacks1.transform.GetChild(0).gameObject.SetActive(false);
        snacks2.transform.GetChild(0).gameObject.SetActive(false);
        snacks3.transform.GetChild(0).gameObject.SetActive(false);
        snacks4.transform.GetChild(0).gameObject.SetActive(false);
        snacks5.transform.GetChild(0).gameObject.SetActive(false);
        snacks6.transform.GetChild(0).gameObject.SetActive(false);
        // Starting eatClip1 also locks the bowl through Update until the clip ends.
        audEat.clip = eatClip1;
        audEat.Play();
        
    }
    /// <summary>
    /// 二次进行初始化
    /// </summary>
    private void SecondInit()
    {
        // Reverses Init for the six snacks. It is called only from the bowl branch in Update.
        snacks1.GetComponent<Collider>().enabled = true;
        snacks2.GetComponent<Collider>().enabled = true;
        snacks3.GetComponent<Collider>().enabled = true;
        snacks4.GetComponent<Collider>().enabled = true;
        snacks5.GetComponent<Collider>().enabled = true;
        snacks6.GetComponent<Collider>().enabled = true;
        snacks1.transform.GetChild(0).gameObject.SetActive(true);
        snacks2.transform.GetChild(0).gameObject.SetActive(true);
        snacks3.transform.GetChild(0).gameObject.SetActive(true);
        snacks4.transform.GetChild(0).gameObject.SetActive(true);
        snacks5.transform.GetChild(0).gameObject.SetActive(true);
        snacks6.transform.GetChild(0).gameObject.SetActive(true);
    }
    #region 重写方法

    /// <summary>
    /// 重置所有
    /// </summary>
    public override void ResetAll()
    {
        //通过查找ui设定加载页面，在里面重新设定输出,由于会跟预设体增加克隆后缀，注意命名
        GameObject UIScreen = GameObject.Find("UIScreen(Clone)");
        if (UIScreen)
        {
            UIScreen.SendMessage("ReGame", false);
        }
        // Stops any pending Hidden, SpitLastFood, WaitPlay and sound coroutines, so they cannot
        // hide restored snacks or send ReGame after the reset.
        StopAllCoroutines();
        PlayAgain();
        // eatingSnack is pointed back at the bowl, which matches its value after Start.
        eatingSnack = snacks7.gameObject;
        // Back to 0, so the next bowl tap makes it 1 and PlayAni's sequence starts over.
        times = 0;
        Init();
    }
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // Passes the fix flag on to a MoveModelToCamera on the parent, if that component exists.
        MoveModelToCamera moveModelToCamera = transform.parent.GetComponent<MoveModelToCamera>();
        if (moveModelToCamera)
        {
            moveModelToCamera.SetFix(fix);
        }
    }
    #endregion
    #region 方法
    private void PlayAgain()
    {
        // DORewind runs first so the DOTween tweens on these transforms are rewound, and then the
        // recorded positions are written. The snacks and bowl are reactivated because taps and
        // Hidden deactivate them.
        snacks1.transform.DORewind();
        snacks2.transform.DORewind();
        snacks3.transform.DORewind();
        snacks4.transform.DORewind();
        snacks5.transform.DORewind();
        snacks6.transform.DORewind();
        snacks1.SetActive(true);
        snacks2.SetActive(true);
        snacks3.SetActive(true);
        snacks4.SetActive(true);
        snacks5.SetActive(true);
        snacks6.SetActive(true);
        snacks7.SetActive(true);
        snacks1.transform.localPosition = snacks1Position;
        snacks2.transform.localPosition = snacks2Position;
        snacks3.transform.localPosition = snacks3Position;
        snacks4.transform.localPosition = snacks4Position;
        snacks5.transform.localPosition = snacks5Position;
        snacks5.transform.localEulerAngles = snack5Roation;
        snacks6.transform.localPosition = snacks6Position;
        snacks7.transform.localPosition = snacks7Position;
        yanlei.SetActive(false);
    }
    private void PlayAni()
    {
        Debug.Log(times);
        // Each branch matches one value of times. There are six snacks, and each one's collider is
        // turned off after its tap, so a snack tap sees the values 1 through 6. Any other value
        // does nothing.
        if (times == 1)
        {
            aniZhu.SetBool("01", true);
            aniZhu.Play("eating_02");
            StartCoroutine("WaitTimes",1.0f);
        }
        if (times == 2)
        {
            aniZhu.Play("eating_03");
            StartCoroutine("WaitTimes", 1.0f);
        }
        if (times == 3)
        {
            // The third snack also plays goodClip on audEat1, so it can sound together with
            // eatClip4 from WaitTimes.
            aniZhu.Play("eating_04");
            audEat1.clip = goodClip;
            audEat1.Play();
            StartCoroutine("WaitTimes", 1.0f);
        }
        if (times == 4)
        {
            aniZhu.Play("eating_05");
            StartCoroutine("WaitTimes", 1.0f);
        }
        if (times == 5)
        {
            aniZhu.Play("eating_06");
            StartCoroutine(WaitFortime());
        }
        if (times == 6)
        {
            // The sixth snack plays no eating animation here. WaitSecond switches to the spit
            // sequence.
            StartCoroutine("WaitSecond");
        }
    }
    IEnumerator WaitTimes(float time)
    {
        // With the 1 s delay that PlayAni passes, eatClip4 starts as Hidden, started in the same
        // frame, hides the snack.
        yield return new WaitForSeconds(time);
        audEat.clip = eatClip4;
        audEat.Play();
    }
    IEnumerator WaitFortime()
    {
        yield return new WaitForSeconds(0.5f);
        audEat.clip = eatClip2;
        audEat.Play();
    }
    IEnumerator WaitSecond()
    {
        // Timeline from the sixth tap: the spit animation starts at 1 s, the snack reappears and
        // moves at 1.8 s and lands at 3.8 s, and WaitPlay fires at 11 s.
        yield return new WaitForSeconds(1.0f);
        aniZhu.Play("idle_spit_01");
        StartCoroutine("SpitLastFood");
        StartCoroutine("WaitPlay",10.0f);
    }
    IEnumerator WaitPlay(float time)
    {
        yield return new WaitForSeconds(time);
        GameObject UIScreen = GameObject.Find("UIScreen(Clone)");
        if (UIScreen)
        {
            // Sends ReGame with true. ResetAll sends the same message with false.
            UIScreen.SendMessage("ReGame", true);
        }
        audEat1.clip = againClip;
        audEat1.Play();
    }
    IEnumerator SpitLastFood()
    {
        yield return new WaitForSeconds(0.8f);
        // At this point lastfood is the sixth snack, which Hidden deactivated at 1 s, so it is
        // reactivated before it moves out to a fixed local position over 2 s.
        if (lastfood!=null)
        {
            lastfood.SetActive(true);
            lastfood.transform.DOLocalMove(new Vector3(0.009f, 0.7f, -0.2523f), 2.0f).OnComplete(() => {
                audEat.clip = eatClip3;
                audEat.Play();
                yanlei.SetActive(true);
                lastfood.SetActive(true);
            });
        }
    }
    /// <summary>
    /// Hides whatever eatingSnack refers to one second after the call. If another snack is tapped within
    /// that second, the newer snack is the one that gets hidden.
    /// </summary>
    IEnumerator Hidden()
    {
        yield return new WaitForSeconds(1f);
        eatingSnack.SetActive(false);
    }
    

    #endregion
    void Update ()
    {
        // This is checked every frame: while the intro clip eatClip1 is playing, the bowl's hint
        // is hidden and its collider is off. Otherwise the hint is shown and the collider is on.
        if (audEat.clip == eatClip1 && audEat.isPlaying)
        {
            snacks7.transform.GetChild(0).gameObject.SetActive(false);
            snacks7.GetComponent<Collider>().enabled = false;
        }
        else
        {
            snacks7.transform.GetChild(0).gameObject.SetActive(true);
            snacks7.GetComponent<Collider>().enabled = true;
        }
        // Only a left-button press is checked. The ray runs from the main camera through the
        // pointer.
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray =Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                #region 蛋糕
                // Snacks are matched by collider name, so renaming the scene objects stops these
                // branches from running.
                if (hit.collider.name == "snacks_09_01")
                {
                    lastfood = hit.collider.gameObject;
                    // On the first tap, eatingSnack is still the bowl, which may already be inactive.
                    if (eatingSnack.activeSelf)
                    {
                        eatingSnack.SetActive(false);
                    }
                    eatingSnack = hit.collider.gameObject;
                    // Turning off the hint and collider keeps this snack from being tapped twice,
                    // which caps how far times can rise.
                    hit.collider.gameObject.transform.GetChild(0).gameObject.SetActive(false);
                    hit.collider.gameObject.GetComponent<Collider>().enabled = false;
                    // A two-step tween: the snack rises to y 0.6 in 0.5 s, then moves to the mouth
                    // position in 1 s. The callback reads the field eatingSnack when it runs, so
                    // it moves whichever snack is current at that moment.
                    eatingSnack.transform.DOLocalMoveY(0.6f, 0.5f).OnComplete(() => {
                        eatingSnack.transform.DOLocalMove(new Vector3(0.0f, 0.7f, 0.05f),1.0f);
                    });
                    // In every branch PlayAni runs before times++, so it sees the count from
                    // before this snack.
                    PlayAni();
                    StartCoroutine("Hidden");
                    times++;
                }
                #endregion
                #region 香蕉
                if(hit.collider.name == "snacks_09_02")
                {
                    lastfood = hit.collider.gameObject;
                    // Hides the previous snack at once, rather than waiting for its Hidden call.
                    eatingSnack.SetActive(false);
                    eatingSnack = hit.collider.gameObject;
                    hit.collider.gameObject.transform.GetChild(0).gameObject.SetActive(false);
                    hit.collider.gameObject.GetComponent<Collider>().enabled = false;
                    eatingSnack.transform.DOLocalMoveY(0.7f, 0.5f).OnComplete(() => {
                        eatingSnack.transform.DOLocalMove(new Vector3(0.0f, 0.655f, 0.083f), 0.5f);
                    });
                    PlayAni();
                    times++;
                    StartCoroutine("Hidden");
                }
                #endregion
                #region  曲奇饼干
                if (hit.collider.name == "snacks_09_03")
                {
                    lastfood = hit.collider.gameObject;
                    eatingSnack.SetActive(false);
                    eatingSnack = hit.collider.gameObject;
                    hit.collider.gameObject.transform.GetChild(0).gameObject.SetActive(false);
                    hit.collider.gameObject.GetComponent<Collider>().enabled = false;
                    eatingSnack.transform.DOLocalMoveY(0.75f, 0.5f).OnComplete(() => {
                        eatingSnack.transform.DOLocalMove(new Vector3(-0.04f, 0.75f, -0.018f), 0.5f);
                    });
                    PlayAni();
                    StartCoroutine("Hidden");
                    times++;
                }
                #endregion
                #region 蛋挞
                if (hit.collider.name == "snacks_09_04")
                {
                    lastfood = hit.collider.gameObject;
                    eatingSnack.SetActive(false);
                    eatingSnack = hit.collider.gameObject;
                    hit.collider.gameObject.transform.GetChild(0).gameObject.SetActive(false);
                    hit.collider.gameObject.GetComponent<Collider>().enabled = false;
                    eatingSnack.transform.DOLocalMoveY(0.65f, 0.5f).OnComplete(() => {
                        eatingSnack.transform.DOLocalMove(new Vector3(0.079f, 0.65f, 0.063f), 0.5f);
                    });
                    PlayAni();
                    StartCoroutine("Hidden");
                    times++;
                }
                #endregion
                #region 巧克力
                if (hit.collider.name == "snacks_09_05")
                {
                    lastfood = hit.collider.gameObject;
                    eatingSnack.SetActive(false);
                    eatingSnack = hit.collider.gameObject;
                    hit.collider.gameObject.transform.GetChild(0).gameObject.SetActive(false);
                    hit.collider.gameObject.GetComponent<Collider>().enabled = false;
                    eatingSnack.transform.DOLocalMoveY(1.00f, 0.5f).OnComplete(() => {
                        eatingSnack.transform.DOLocalMove(new Vector3(0.0f, 0.84f, -0.109f), 0.5f);
                    });
                    // Only the chocolate is also rotated, over 0.1 s. PlayAgain restores
                    // snack5Roation because of this.
                    eatingSnack.transform.DORotateQuaternion(Quaternion.Euler(new Vector3(270, 180, 0)), 0.1f);
                    PlayAni();
                    times++;
                    StartCoroutine("Hidden");
                }
                #endregion
                #region 豆沙包
                if (hit.collider.name == "snacks_09_06")
                {
                    lastfood = hit.collider.gameObject;
                    eatingSnack.SetActive(false);
                    eatingSnack = hit.collider.gameObject;
                    hit.collider.gameObject.transform.GetChild(0).gameObject.SetActive(false);
                    hit.collider.gameObject.GetComponent<Collider>().enabled = false;
                    eatingSnack.transform.DOLocalMoveY(0.65f, 0.5f).OnComplete(() => {
                        eatingSnack.transform.DOLocalMove(new Vector3(0.087f, 0.65f, 0.020f), 0.1f);
                    });
                    PlayAni();
                    StartCoroutine("Hidden");
                    times++;
                }
                #endregion
                #region 糖碗
                if(hit.collider.name == "snacks_09_07")
                {
                    // The hint child is active only when Update did not find eatClip1 playing, so
                    // this blocks the bowl during the intro. Update also turns off the bowl's
                    // collider during that time.
                    if (snacks7.transform.GetChild(0).gameObject.activeSelf)
                    {
                        SecondInit();
                        audEat.clip = eatClip4;
                        audEat.Play();
                        audEat1.clip = goodClip;
                        audEat1.Play();
                        // The bowl is deactivated so it cannot be hit again this round. times goes
                        // from 0 to 1.
                        hit.collider.gameObject.SetActive(false);
                        lastfood = hit.collider.gameObject;
                        aniZhu.Play("eating_01");
                        times++;
                    }
                }
                #endregion
                
            }
        }
    }
   
}
