/*
 * Runs an AR demo of an electric shock in a room scene. Start saves the car's starting pose, hides
 * the effect objects, plays clip 0, starts the car's looping path and shows the pointer after 7
 * seconds. While the pointer is visible, a click on the collider named "light_08_01" blacks out
 * the materials, hides the appliances, stops the car loop and starts timed coroutines. Those
 * coroutines show stars, then the tear, spotlight and looping clip 2, then notify the UI screen
 * and play clip 3. ResetAll stops the coroutines, rewinds the car tweens and calls PlayAgin, which
 * restores this state and dims the scene to grey.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

//AR触电演示
public class ElectricityAR : ARLogicBase
{
    private float angled;

    /// <summary>
    /// Becomes true 3 seconds after the Close coroutine starts.
    /// </summary>
    public bool close = false;     //镜头是否靠近完毕
    public GameObject room;        //屋子

    public GameObject sofa1;       //沙发
    public GameObject sofa2;
    public GameObject sofa2_1;
    public GameObject footcloth;   //小地毯

    public GameObject car;         //小车
    public GameObject juanjuanyang; //卷卷和羊

    public GameObject toy1;        //玩具
    public GameObject toy2;
    public GameObject basketfall;  //篮子

    public GameObject candle;      //蜡烛
    public GameObject frame;       //相框

    public GameObject table;       //桌子
    public GameObject refrigerato; //冰箱
    public GameObject light;       //灯
    public GameObject television; //电视
    /// <summary>
    /// Must hold at least four clips, since indices 0 to 3 are played.
    /// </summary>
    public AudioClip[] audClip;
    private AudioSource audElrct;

    public GameObject zhishi;      //指示针
    public GameObject star;       //庆祝小星星
    public GameObject tear;      //小羊悲伤的泪水

    public GameObject airconditioner;  //空调

    public GameObject followSpot;       //聚光灯
    /// <summary>
    /// Filled by Closercamera with the pose it has just applied to the Augmenter object.
    /// </summary>
    public Vector3 recposition;         //记录镜头位置
    public Quaternion recration;        //记录镜头旋转
    private Animator aniYang;
    private Animator aniCar;   

    /// <summary>
    /// Gates Car1Move. Once it is false, the running lap still finishes, but its last callback no
    /// longer starts a new lap.
    /// </summary>
    private bool car1Move = true;

    //小车开始时的位置
    private Vector3 carPosition;
    private Vector3 carRoation;

    // Use this for initialization
    private void Start()
    {
        //刚进入AR界面时
        carPosition = car.transform.localPosition;
        carRoation = car.transform.localEulerAngles;  
        tear.SetActive(false);
        followSpot.SetActive(false);
        //动画和材质
        aniYang = juanjuanyang.GetComponent<Animator>();
        aniCar = car.GetComponent<Animator>();
        aniYang.SetBool("weep", false);
        //设置相框和小星星状态为false
        frame.SetActive(false);
        star.SetActive(false);
        zhishi.SetActive(false);
        //牌掏音效      
        gameObject.AddComponent<AudioSource>();
        audElrct = GetComponent<AudioSource>();
        audElrct.clip = audClip[0];
        audElrct.Play();
        //启动协程
        StartCoroutine("WaitTimes",7f);
        Car1Move();
    }

    /// <summary>
    /// 再玩一次，场景复位
    /// </summary>
    private void PlayAgin()
    {
        car.transform.localEulerAngles = carRoation;
        car.transform.localPosition = carPosition;
        tear.SetActive(false);
        followSpot.SetActive(false);
        frame.SetActive(false);
        star.SetActive(false);
        car.SetActive(true);
        aniYang.SetBool("weep", false);
        aniYang.Play("play_01");
        // ReNew runs synchronously up to its first yield, so the frame that was just hidden is
        // shown again at once.
        StartCoroutine("ReNew");
        car1Move = true;
        Car1Move();
        // Update turns this collider off after the click. Re-enabling it lets the light be clicked
        // again in the new round.
        light.GetComponent<Collider>().enabled = true;
        // PlaySound3 sets loop to true, so it is cleared here before the intro clip plays again.
        audElrct.loop = false;
        audElrct.clip = audClip[0];
        audElrct.Play();
        StartCoroutine("WaitTimes", 7f);
    }

    /// <summary>
    /// 播放时间
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    IEnumerator WaitTimes(float time)
    {
        yield return new WaitForSeconds(time);
        zhishi.SetActive(true);
    }

    /// <summary>
    /// 重新开始
    /// </summary>
    public override void ResetAll()
    {
        // The UI screen is optional. Without it, the reset still runs and only the notification is
        // skipped.
        GameObject uiScreen =GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("ReGame", false);
        }
        StopAllCoroutines();
        // Rewinds the tweens on the car's transform so the loop from the previous round does not
        // keep moving it after PlayAgin restores the pose.
        car.transform.DORewind();
        PlayAgin();
       
    }


    /// <summary>
    /// 小车动画
    /// </summary>
    public void Car1Move()
    {
        // One lap is a nested chain of tweens. It moves to (-0.8,0,-0.9) in 3 s. Next it turns to
        // y=-300 while moving to (0.6,0,-1.0) in 3 s, then moves to (-0.5,0,0.8) in 3 s. Last it
        // turns to 240 in 2 s and then to 300 in 1 s, while moving to (0.08,0,0.6) in 3 s. That is
        // 12 s of movement per lap.
        if (car1Move)
        {
            car.transform.DOLocalMove(new Vector3(-0.8f, 0, -0.9f), 3f).OnComplete(() =>
        {
            car.transform.DOLocalRotate(new Vector3(0, -300f, 0), 3f);
            car.transform.DOLocalMove(new Vector3(0.6f, 0, -1.0f), 3f).OnComplete(() =>
            {
                car.transform.DOLocalMove(new Vector3(-0.5f, 0, 0.8f), 3f).OnComplete(() =>
                {
                    car.transform.DOLocalRotate(new Vector3(0, 240, 0), 2f).OnComplete(() =>
                    {
                        car.transform.DOLocalRotate(new Vector3(0, 300, 0), 1f);
                    });
                    car.transform.DOLocalMove(new Vector3(0.08f, 0, 0.6f), 3f).OnComplete(() =>
                    {
                        // Calls itself recursively to loop, and the flag check above is
                        // re-evaluated on each lap.
                        Car1Move();
                    });
                });
            });
        });
        }
       
    }
    /// <summary>
    /// 场景的颜色复原
    /// </summary>
    public void Recover()
    {
        // Fades only these five objects to white over 3 seconds. The toys, table, basket, car and
        // sheep keep whatever color they have.
        room.GetComponent<Renderer>().material.DOColor(new Color(1f, 1f, 1f), 3);
        sofa1.GetComponent<Renderer>().material.DOColor(new Color(1f, 1f, 1f), 3);
        sofa2.GetComponent<Renderer>().material.DOColor(new Color(1f, 1f, 1f), 3);
        sofa2_1.GetComponent<Renderer>().material.DOColor(new Color(1f, 1f, 1f), 3);
        footcloth.GetComponent<Renderer>().material.DOColor(new Color(1f, 1f, 1f), 3);
    }

    /// <summary>
    /// **重新开始
    /// </summary>
    ///
    IEnumerator ReNew()
    {
        // Runs during the StartCoroutine call in PlayAgin, before control returns there.
        frame.SetActive(true);
        yield return new WaitForSeconds(0);
        // Brings back the appliances that Update's blackout hid.
        refrigerato.SetActive(true);
        light.SetActive(true);
        television.SetActive(true);
        airconditioner.SetActive(true);
        // Tweens every blacked-out material to grey 0.59 over 0.1 s, matching the list of objects
        // that Update sets to black.
        room.GetComponent<Renderer>().material.DOColor(new Color(0.59f, 0.59f, 0.59f), 0.1f);
        sofa1.GetComponent<Renderer>().material.DOColor(new Color(0.59f, 0.59f, 0.59f), 0.1f);
        sofa2.GetComponent<Renderer>().material.DOColor(new Color(0.59f, 0.59f, 0.59f), 0.1f);
        sofa2_1.GetComponent<Renderer>().material.DOColor(new Color(0.59f, 0.59f, 0.59f), 0.1f);
        footcloth.GetComponent<Renderer>().material.DOColor(new Color(0.59f, 0.59f, 0.59f), 0.1f);
        toy1.GetComponent<Renderer>().material.DOColor(new Color(0.59f, 0.59f, 0.59f), 0.1f);
        toy2.GetComponent<Renderer>().material.DOColor(new Color(0.59f, 0.59f, 0.59f), 0.1f);
        car.transform.GetChild(1).gameObject.GetComponent<Renderer>().material.DOColor(new Color(0.59f, 0.59f, 0.59f), 0.1f);
        juanjuanyang.transform.GetChild(1).gameObject.GetComponent<Renderer>().material.DOColor(new Color(0.59f, 0.59f, 0.59f), 0.1f); 
        juanjuanyang.transform.GetChild(2).gameObject.GetComponent<Renderer>().material.DOColor(new Color(0.59f, 0.59f, 0.59f), 0.1f);

        table.GetComponent<Renderer>().material.DOColor(new Color(0.59f, 0.59f, 0.59f), 0.1f);
        basketfall.GetComponent<Renderer>().material.DOColor(new Color(0.59f, 0.59f, 0.59f), 0.1f);

    }
    IEnumerator WaitTime()
    {
        yield return new WaitForSeconds(4);
       
    }
    IEnumerator PlaySound3()
    {
        // Counted from the click. At 14 s the tear, spotlight and looping clip 2 appear, and
        // WaitPlay follows 8 s later, at 22 s.
        yield return new WaitForSeconds(14);
        tear.SetActive(true);
        audElrct.clip = audClip[2];
        followSpot.SetActive(true);
        juanjuanyang.transform.GetChild(1).gameObject.GetComponent<Renderer>().material.DOColor(new Color(0.3f, 0.24f, 0.24f), 1f);
        juanjuanyang.transform.GetChild(2).gameObject.GetComponent<Renderer>().material.DOColor(new Color(0.3f, 0.24f, 0.24f), 1f);
        audElrct.loop = true;
        audElrct.Play();
        StartCoroutine("WaitPlay",8f);

    }

    IEnumerator WaitPlay(float time)
    {
        yield return new WaitForSeconds(time);
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            // Passes true after the sequence ends. ResetAll passes false to the same "ReGame"
            // message.
            uiScreen.SendMessage("ReGame", true);
        }
        audElrct.clip = audClip[3];
        audElrct.loop = false;
        audElrct.Play();
    }

    IEnumerator Deng()
    {
        //灯灭了
        yield return new WaitForSeconds(11);

        car.SetActive(false);
        star.SetActive(true);
        StartCoroutine("WaitStart");

    }

    IEnumerator WaitStart()
    {

        yield return new WaitForSeconds(3f);
        star.SetActive(false);


    }
    IEnumerator Close()
    {
        yield return new WaitForSeconds(3f);
        close = true;

    }

    IEnumerator CloseCamera()
    {
        yield return new WaitForSeconds(3f);
        Closercamera();
     }

    /// <summary>
    /// Forwards the fix state to a MoveModelToCamera on the parent when one exists. The object must
    /// have a parent for this lookup.
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera mmtc = transform.parent.GetComponent<MoveModelToCamera>();
        if (mmtc)
        {
            mmtc.SetFix(fix);
        }
    }
    /// <summary>
    /// Returns true when the Augmenter's local position lies within 0.01 units of the position that
    /// Closercamera assigns. An active object named "Augmenter" must exist, because Find returns
    /// null otherwise.
    /// </summary>
    bool DistanceCamera()
    {
        GameObject obj = GameObject.Find("Augmenter");
        if (Vector3.Distance(obj.transform.localPosition, new Vector3(1.31f, -162.09f, -7.08f)) < 0.01f)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void  Closercamera()
    {
        // Applies a fixed local pose to the Augmenter and stores it in recposition and recration.
        GameObject obj = GameObject.Find("Augmenter");
        obj.transform.localPosition = new Vector3(1.31f, -162.09f, -7.08f);
        obj.transform.localRotation = Quaternion.Euler(new Vector3(9.099459f, 355.7203f, 88.18872f));
        recposition = obj.transform.localPosition;
        recration = obj.transform.localRotation;
      }

    /// <summary>
    /// 点击灯，场景断电
    /// </summary>
    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // The pointer acts as the arming flag. It is hidden on a valid hit, so further clicks
            // do nothing until it is shown again.
            if (zhishi.activeSelf)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.collider.name == "light_08_01")
                    {
                        zhishi.SetActive(false);
                        StartCoroutine("Deng");
                        audElrct.clip = audClip[1];
                        audElrct.Play();
                        StartCoroutine("PlaySound3");
                        // Zero-duration tweens give an immediate blackout, applied on DOTween's
                        // update rather than on this line.
                        room.GetComponent<Renderer>().material.DOColor(new Color(0f, 0f, 0f), 0f);
                        // The appliances are hidden in this completion callback, so they disappear
                        // together with the blackout.
                        sofa1.GetComponent<Renderer>().material.DOColor(new Color(0f, 0f, 0f), 0f).OnComplete(() =>
                        {
                            refrigerato.SetActive(false);
                            light.SetActive(false);
                            television.SetActive(false);
                            airconditioner.SetActive(false);
                        });
                        sofa2.GetComponent<Renderer>().material.DOColor(new Color(0f, 0f, 0f), 0f);
                        sofa2_1.GetComponent<Renderer>().material.DOColor(new Color(0f, 0f, 0f), 0f);
                        footcloth.GetComponent<Renderer>().material.DOColor(new Color(0f, 0f, 0f), 0f);
                        toy1.GetComponent<Renderer>().material.DOColor(new Color(0f, 0f, 0f), 0f);
                        toy2.GetComponent<Renderer>().material.DOColor(new Color(0f, 0f, 0f), 0f);
                        car.transform.GetChild(1).gameObject.GetComponent<Renderer>().material.DOColor(new Color(0f, 0f, 0f), 0f);
                        juanjuanyang.transform.GetChild(1).gameObject.GetComponent<Renderer>().material.DOColor(new Color(0f, 0f, 0f), 0f);
                        juanjuanyang.transform.GetChild(2).gameObject.GetComponent<Renderer>().material.DOColor(new Color(0f, 0f, 0f), 0f);
                        table.GetComponent<Renderer>().material.DOColor(new Color(0f, 0f, 0f), 0f);
                        basketfall.GetComponent<Renderer>().material.DOColor(new Color(0f, 0f, 0f), 0f);
                        aniYang.SetBool("weep", true);
                        // Stops the car loop after its current lap. aniCar.Stop halts only the
                        // Animator, not the DOTween path.
                        car1Move = false;
                        aniCar.Stop();
                        // Disables the light's collider so the same light cannot start the
                        // sequence twice. PlayAgin turns it back on.
                        hit.collider.gameObject.GetComponent<Collider>().enabled = false;
                        StartCoroutine("WaitTime");
                    }
                }
            }
        }
    }
}
