/*
 * Runs a tooth-brushing AR round. An intro video plays on a plane while the tooth is passed to
 * SetAllLayer with Hide; 31 seconds later the plane is hidden, a clip plays and the tooth goes
 * back to the AR layer. While reFlesh is set, Update polls for the goal: at least six germ hits
 * counted by TeethMove and no germ still active. Success turns the tooth from yellow to grey-white
 * and plays two clips, the second after 15 seconds. ResetAll replays the video and then restores
 * the brush, the tint, the germs and the polling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TeethAR : ARLogicBase
{
    //牙刷
    private Vector3 toothBrushPosition;
    //视频
    [HideInInspector]
    public GameObject plane;
    [HideInInspector]
    public GameObject tooth;
    private AudioSource teethAudioSource;
    public AudioClip teethClip1;
    public AudioClip teethClip2;
    public AudioClip teethClip3;
    public AudioClip teethClip4;
    private EasyAR.VideoPlayerBaseBehaviour CommonVideo;
    /// <summary>
    /// Gates the per-frame goal check. It is cleared on success, so the tint change and the clips
    /// fire once per round, and WaitPlayVideoAgain sets it again.
    /// </summary>
    private bool reFlesh = true;
    //控制细菌消失事件
    List<GameObject> bacteria = new List<GameObject>();
    private void Awake()
    {
        // Adds its own AudioSource and turns looping off, so each assigned clip plays a single
        // time.
        gameObject.AddComponent<AudioSource>();
        teethAudioSource = this.GetComponent<AudioSource>();
        teethAudioSource.loop = false;
        // The brush's starting local position is cached so WaitPlayVideoAgain can put the brush
        // back after a round.
        toothBrushPosition = GameObject.Find("toothbrush1_02_01").transform.localPosition;
        plane = GameObject.Find("Plane");
        tooth = GameObject.Find("Tooth");
    }
    private void Start()
    {
        Transform trans = GameObject.Find("tooth1_02_01").transform;
        trans.gameObject.GetComponent<Renderer>().material.color = new Color(0.59f, 0.59f, 0.35f);
        FindBacteriaChild();
        CommonVideo = plane.GetComponent<EasyAR.VideoPlayerBaseBehaviour>();
        CommonVideo.Path = Application.persistentDataPath + "/AR/BS0102MK2016WSXD.mp4";
        CommonVideo.Storage = EasyAR.StorageType.Absolute;
        CommonVideo.VideoReachEndEvent += PlayEnd;
    }
    private void PlayEnd(object sender, System.EventArgs e)
    {
    }
    public override void OnGameShow()
    {
        // An active plane means the intro video is still showing, so the tooth stays hidden until
        // the 31-second wait ends; otherwise the tooth is shown at once.
        if (plane.activeSelf)
        {
            StartCoroutine(WaitForTimes());
        }
        else
        {
            SetAllLayer(tooth.transform, "AR");
        }
    }
    /// <summary>
    /// Returns true only when no listed germ is active, so an empty list counts as clean.
    /// </summary>
    bool IsClean()
    {
        foreach (var item in bacteria)
        {
            if(item.activeSelf)
            {
                return false;
            }
        }
        return true;
    }

    public IEnumerator WaitForTimes()
    {
        SetAllLayer(tooth.transform, "Hide");
        yield return new WaitForSeconds(31);
        teethAudioSource.clip = teethClip3;
        teethAudioSource.Play();
        SetAllLayer(tooth.transform, "AR");
        plane.SetActive(false);
    }
    public void BlowUp()
    {
    }
    public void GrowUp()
    {
        if(plane.activeSelf)
        {
        }
    }


    //找到视频播放区域子物体下所有的者细菌
    void FindBacteriaChild()
    {
        // Germs are looked up by name once; a missing name adds null to the list and IsClean would
        // then throw.
        bacteria.Add(GameObject.Find("bacteria_02_01"));
        bacteria.Add(GameObject.Find("bacteria_02_02"));
        bacteria.Add(GameObject.Find("bacteria_02_03"));
        bacteria.Add(GameObject.Find("bacteria_02_04"));
        bacteria.Add(GameObject.Find("bacteria_02_05"));
        bacteria.Add(GameObject.Find("bacteria_02_06"));
    }
    /// <summary>
    /// 播放已经被关闭的视频
    /// </summary>
    public override void ResetAll()
    {
        // An earlier reset or the pending closing clip is stopped first; started by name so it can
        // be stopped by name.
        StopAllCoroutines();
        StartCoroutine("WaitPlayVideoAgain");
    }


    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);

        if (fix)
        {
            plane.transform.parent = GameObject.Find("RealityPlane").transform;

            plane.transform.localRotation = Quaternion.Euler(0 , 90, 0);

            plane.transform.localPosition = Vector3.zero;

            plane.transform.localScale = new Vector3(0.1f, 1, 0.145f);
            print("脱卡");
        }
        else
        {
            // Follow mode puts the plane under this object's grandparent, at its origin, with no
            // rotation and a smaller Z scale than the fixed layout.
            plane.transform.parent = transform.parent.transform.parent;

            plane.transform.localPosition = new Vector3(0 , 0f, 0);

            plane.transform.localRotation = Quaternion.Euler(0, 0, 0);

            plane.transform.localScale = new Vector3(0.1f, 1, 0.06917271f);
            print("ar跟随");
        }
            // The fix flag is forwarded only when the parent has a MoveModelToCamera; Unity's bool
            // test treats a missing or destroyed component as false.
            MoveModelToCamera moveModel = transform.parent.GetComponent<MoveModelToCamera>();
        if (moveModel)
        {
            moveModel.SetFix(fix);
        }
    }

    public IEnumerator WaitPlayVideoAgain()
    {
        plane.SetActive(true);
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
            uiScreen.SendMessage("ReGame",false);
        SetAllLayer(tooth.transform,"Hide");

        plane.GetComponent<EasyAR.VideoPlayerBaseBehaviour>().Play();

        // This is the same 31-second wait as in WaitForTimes. After it, the round state is
        // rebuilt: brush position, yellow tint, interval counters, active germs, the polling flag
        // and the follow-mode plane placement that SetObjFix(false) also uses.
        yield return new WaitForSeconds(31);
        SetAllLayer(tooth.transform, "AR");
        teethAudioSource.clip = teethClip3;
        teethAudioSource.Play();
        plane.SetActive(false);
        GameObject brush = GameObject.Find("toothbrush1_02_01");
        brush.transform.localPosition = toothBrushPosition;
        Transform trans = GameObject.Find("tooth1_02_01").transform;
        trans.gameObject.GetComponent<Renderer>().material.color = new Color(0.59f, 0.59f, 0.35f);
        time = 0;
        times = 0;
        //重置细菌。
        foreach (var item in bacteria)
        {
            item.SetActive(true);
        }
        reFlesh = true;
        plane.transform.parent = transform.parent.transform.parent;
        plane.transform.localPosition = new Vector3(0, 0f, 0);

        plane.transform.localRotation = Quaternion.Euler(0, 0, 0);

        plane.transform.localScale = new Vector3(0.1f, 1, 0.06917271f);
    }

    IEnumerator WaitTimePlay(float time)
    {
        yield return new WaitForSeconds(time);
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
            uiScreen.SendMessage("ReGame",true);
        teethAudioSource.clip = teethClip4;
        teethAudioSource.Play();
    }
    //清除细菌
    public GameObject KillBacteria1()
    {
        // Both conditions must hold. On success the shared hit count is zeroed and reFlesh is
        // cleared, so this body runs once per round; the method always returns null.
        if (TeethMove.count >= 6&& IsClean())
        {
            Transform trans = GameObject.Find("tooth1_02_01").transform;
            trans.gameObject.GetComponent<Renderer>().material.color = new Color(0.59f, 0.59f, 0.59f);
            TeethMove.count = 0;
            teethAudioSource.clip = teethClip2;
            teethAudioSource.Play();
            StartCoroutine("WaitTimePlay",15f);
            reFlesh = false;
        }
        return null;
    }

    void Update()
    {
       if(reFlesh)
        {
            KillBacteria1();
        }


        // Counts 2-second intervals up to nine. After times reaches 9, time keeps growing but
        // times no longer changes; WaitPlayVideoAgain zeroes both.
        time += Time.deltaTime;
        if(time >=2f&&times<9)
        {
           
            time = 0;
            times++;
            }
    }

    private float time = 0;
    private int times = 0;
    void OnDisable()
    {
        plane.transform.parent = transform.parent.transform.parent;
        plane.SetActive(false);

    }
}
