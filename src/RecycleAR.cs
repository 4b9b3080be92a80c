/*
 * Runs a tap game in which seven junk objects each turn into recycled items. A first tap on one
 * plays a boom, shows a grey cloud and hides the object. One second later it reveals the
 * replacement item or items and hides the cloud. Taps stay locked until the opening narration
 * ends; then IsClick unlocks them once and shows each object's zhishi_01 hint. Every conversion
 * adds to times. At seven, four seconds later, the UI screen is told to offer a replay and a
 * closing clip plays. ResetAll restores the starting layout.
 */
using UnityEngine;
using System.Collections;

public class RecycleAR : ARLogicBase {
    /// <summary>
    /// Recycled items that start hidden and are revealed by WaitForTime one second after their
    /// source object is tapped.
    /// </summary>
    public GameObject pumpkin_07_01;
    public GameObject bottle_07_02;
    public GameObject bottle_07_01;
    public GameObject box_07_01;
    public GameObject toy_07_01;
    public GameObject bottle_07_03;
    public GameObject box_07_02;
    public GameObject bulb_07_01;

    /// <summary>
    /// Junk objects that can be tapped. Taps are matched by the hit collider's GameObject name, not
    /// by these references, so scene names must equal the strings in ClickGoods. Each needs a
    /// direct child named zhishi_01 for HideZhi.
    /// </summary>
    public GameObject vase_07_02;
    public GameObject badminton_07_01;
    public GameObject candelabrum_07_01;
    public GameObject vase_07_01;
    public GameObject house_07_01;
    public GameObject carriage_07_01;
    public GameObject robot_07_01;

    /// <summary>
    /// Grey clouds shown for one second per conversion. Their numbers pair with objects as
    /// ClickGoods sets them, not in field order: for example, bulkGrey7 goes with the candelabrum.
    /// </summary>
    public GameObject bulkGrey1;
    public GameObject bulkGrey2;
    public GameObject bulkGrey3;
    public GameObject bulkGrey4;
    public GameObject bulkGrey5;
    public GameObject bulkGrey6;
    public GameObject bulkGrey7;

    /// <summary>
    /// recycleClip1 is the opening narration whose end unlocks taps; againPlay is played once all
    /// seven objects are converted.
    /// </summary>
    public AudioClip recycleClip1;
    public AudioClip recycleClip2;
    public AudioClip boomClip;

    public AudioClip againPlay;

    /// <summary>
    /// A single source added in Start plays narration and effects alike. Each new clip cuts off the
    /// one playing, so a boom can end recycleClip1 early.
    /// </summary>
    AudioSource audRecycle;

    /// <summary>
    /// Per-object tap counters. Only a value of 0 converts, and the object is also hidden on that
    /// tap.
    /// </summary>
    int vaseClick2 = 0;
    int badmintonClick = 0;
    int candelabrumClick = 0;
    int vaseClick1 = 0;
    int houseClick = 0;
    int carriageClick = 0;
    int robotClick = 0;
    /// <summary>
    /// isClick opens tap handling. justone makes the unlock in IsClick run only once per round, so
    /// the hints are not re-shown every frame.
    /// </summary>
    bool isClick = false;
    bool justone = true;
    /// <summary>
    /// Counts converted objects; with seven objects, each counted once, it reaches exactly 7.
    /// </summary>
    int times = 0;
	// Use this for initialization
	void Start () {
        pumpkin_07_01.SetActive(false);
        bottle_07_02.SetActive(false);
        bottle_07_01.SetActive(false);
        box_07_01.SetActive(false);
        toy_07_01.SetActive(false);
        bottle_07_03.SetActive(false);
        box_07_02.SetActive(false);
        bulb_07_01.SetActive(false);

        // The AudioSource is created here, so ResetState and PlaySound must not run before Start.
        gameObject.AddComponent<AudioSource>();
        audRecycle = GetComponent<AudioSource>();
        audRecycle.clip = recycleClip1;
        audRecycle.Play();

        HideZhi(false);
        
	}
    public override void ResetAll() {
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen) {
            screen.SendMessage("ReGame",false);
        }
        // ResetState replays recycleClip1 and re-locks taps, so the hints return only after the
        // narration finishes again.
        ResetState();
        times = 0;
    }

    private void ResetState()
    {
        pumpkin_07_01.SetActive(false);
        bottle_07_02.SetActive(false);
        bottle_07_01.SetActive(false);
        box_07_01.SetActive(false);
        toy_07_01.SetActive(false);
        bottle_07_03.SetActive(false);
        box_07_02.SetActive(false);
        bulb_07_01.SetActive(false);

        vase_07_02.SetActive(true);
        badminton_07_01.SetActive(true);
        candelabrum_07_01.SetActive(true);
        vase_07_01.SetActive(true);
        house_07_01.SetActive(true);
        carriage_07_01.SetActive(true);
        robot_07_01.SetActive(true);

        vaseClick2 = 0;
        badmintonClick = 0;
        candelabrumClick = 0;
        vaseClick1 = 0;
        houseClick = 0;
        carriageClick = 0;
        robotClick = 0;
        audRecycle.clip = recycleClip1;
        audRecycle.Play();

        HideZhi(false);

        justone = true;
        isClick = false;
        
    }

    private void PlaySound()
    {
        audRecycle.clip = recycleClip2;
        audRecycle.Play();
    }

    private void IsPlayAgain(int times)
    {
        // Acts only on the exact count 7. Starting by name lets the 4 s delay pass through as
        // WaitPlay's single argument.
        if (times == 7)
        {
            StartCoroutine("WaitPlay",4f);
        }
    }

    IEnumerator WaitPlay(float time){
        yield return new WaitForSeconds(time);
        // The screen is looked up by its instantiated clone name each time; if it is absent, only
        // the clip plays.
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen) {
            screen.SendMessage("ReGame", true);
        }
        audRecycle.clip = againPlay;
        audRecycle.Play();
        
    }
    /// <summary>
    /// Despite the name, true shows the hints and false hides them. FindChild looks only at direct
    /// children.
    /// </summary>
    public void HideZhi(bool show)
    {
        vase_07_02.transform.FindChild("zhishi_01").gameObject.SetActive(show);
        badminton_07_01.transform.FindChild("zhishi_01").gameObject.SetActive(show);
        candelabrum_07_01.transform.FindChild("zhishi_01").gameObject.SetActive(show);
        vase_07_01.transform.FindChild("zhishi_01").gameObject.SetActive(show);
        house_07_01.transform.FindChild("zhishi_01").gameObject.SetActive(show);
        carriage_07_01.transform.FindChild("zhishi_01").gameObject.SetActive(show);
        robot_07_01.transform.FindChild("zhishi_01").gameObject.SetActive(show);
             
    }

    void ClickGoods()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Taps arriving before IsClick unlocks input are dropped rather than queued.
            if (isClick)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.collider.name == "vase_07_02")//花瓶
                    {
                        if (vaseClick2 == 0)
                        {
                            audRecycle.clip = boomClip;
                            audRecycle.Play();
                            bulkGrey1.SetActive(true);
                            vase_07_02.SetActive(false);
                            // WaitForTime reveals the bulb and WaitBulkGrey hides the cloud, both
                            // after one second. Both coroutines run at once, so the cloud and the
                            // new item swap in the same frame.
                            StartCoroutine(WaitForTime(bulb_07_01));//灯泡
                            StartCoroutine(WaitBulkGrey(bulkGrey1));
                            vaseClick2++;
                            times++; IsPlayAgain(times);
                        }
                        else
                        {
                        }
                    }
                    else if (hit.collider.name == "badminton_07_01")//羽毛球
                    {
                        if (badmintonClick == 0)
                        {
                            bulkGrey3.SetActive(true);
                            badminton_07_01.SetActive(false);
                            audRecycle.clip = boomClip;
                            audRecycle.Play();
                            StartCoroutine(WaitForTime(bottle_07_01));//玻璃瓶
                            StartCoroutine(WaitBulkGrey(bulkGrey3));
                            badmintonClick++;
                            times++; IsPlayAgain(times);
                        }
                        else
                        {
                        }
                    }
                    else if (hit.collider.name == "candelabrum_07_01")//烛台
                    {
                        if (candelabrumClick == 0)
                        {
                            audRecycle.clip = boomClip;
                            audRecycle.Play();
                            bulkGrey7.SetActive(true);
                            candelabrum_07_01.SetActive(false);
                            StartCoroutine(WaitForTime(pumpkin_07_01));//南瓜
                            StartCoroutine(WaitBulkGrey(bulkGrey7));
                            candelabrumClick++;
                            times++; IsPlayAgain(times);
                        }
                        else
                        {
                            Debug.Log("第二次点击还原成废品");
                        }
                    }
                    else if (hit.collider.name == "vase_07_01")//花瓶2
                    {
                        if (vaseClick1 == 0)
                        {
                            audRecycle.clip = boomClip;
                            audRecycle.Play();
                            bulkGrey2.SetActive(true);
                            vase_07_01.SetActive(false);
                            StartCoroutine(WaitForTime(bottle_07_02));//玻璃瓶
                            StartCoroutine(WaitBulkGrey(bulkGrey2));
                            vaseClick1++;
                            times++; IsPlayAgain(times);
                        }
                        else
                        {
                            Debug.Log("第二次点击");
                        }
                    }
                    else if (hit.collider.name == "house_07_01")//房子
                    {
                        if (houseClick == 0)
                        {
                            audRecycle.clip = boomClip;
                            audRecycle.Play();
                            bulkGrey4.SetActive(true);
                            house_07_01.SetActive(false);
                            StartCoroutine(WaitForTime(box_07_01));//盒子
                            StartCoroutine(WaitBulkGrey(bulkGrey4));
                            houseClick++;
                            times++; IsPlayAgain(times);
                        }
                        else
                        {
                            Debug.Log("第二次点击还原成废品");
                        }
                    }
                    else if (hit.collider.name == "carriage_07_01")//马车
                    {
                        if (carriageClick == 0)
                        {
                            audRecycle.clip = boomClip;
                            audRecycle.Play();
                            bulkGrey5.SetActive(true);
                            carriage_07_01.SetActive(false);
                            StartCoroutine(WaitForTime(toy_07_01));//玩具
                            // The carriage is the only object that yields two items, but it still
                            // adds one to times.
                            StartCoroutine(WaitForTime(bottle_07_03));//玻璃瓶
                            StartCoroutine(WaitBulkGrey(bulkGrey5));
                            carriageClick++;
                            times++; IsPlayAgain(times);
                        }
                        else
                        {
                            Debug.Log("第二次点击还原成废品");
                        }
                    }
                    else if (hit.collider.name == "robot_07_01")//机器人
                    {
                        if (robotClick == 0)
                        {
                            audRecycle.clip = boomClip;
                            audRecycle.Play();
                            bulkGrey6.SetActive(true);
                            robot_07_01.SetActive(false);
                            StartCoroutine(WaitForTime(box_07_02));//盒子
                            StartCoroutine(WaitBulkGrey(bulkGrey6));
                            robotClick++;
                            times++; IsPlayAgain(times);
                        }
                        else
                        {
                            Debug.Log("第二次点击还原成废品");
                        }
                    }
                }
            }
        }
    }

    public override void SetObjFix(bool fix) {
        base.SetObjFix(fix);
        MoveModelToCamera model = transform.parent.GetComponent<MoveModelToCamera>();
        if (model) {
            model.SetFix(fix);
        }
    }


    void IsClick()
    {
       
        // The unlock waits while recycleClip1 plays. Once it ends, or another clip has replaced it
        // on the shared source, the next frame unlocks.
        if (audRecycle.clip == recycleClip1&& audRecycle.isPlaying)
        {
            Debug.Log("还在播放clip1");
            return;
        }
        if (justone)
        {
            isClick = true;
            HideZhi(true);
            justone = false;
        }      
    }
    /// <summary>
    /// Hides the given cloud one second after a conversion.
    /// </summary>
    IEnumerator WaitBulkGrey(GameObject obj)
    {
        yield return new WaitForSeconds(1f);
        obj.SetActive(false);
    }

    /// <summary>
    /// Shows the given recycled item one second after a conversion.
    /// </summary>
    IEnumerator WaitForTime(GameObject obj)
    {
        yield return new WaitForSeconds(1f);
        obj.SetActive(true);
    }

	// Update is called once per frame
	void Update () {
        // IsClick runs before ClickGoods, so a tap on the frame taps are unlocked is already
        // handled.
        IsClick();
        ClickGoods();
	}
}
