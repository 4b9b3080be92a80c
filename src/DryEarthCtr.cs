/*
 * Walks the shapi_Player character by CharacterController to targetPoint1, then to targetPoint2 by
 * the machine, and turns it to fetch. After that, mouse releases on the character or the machine
 * play animations and hide the particle objects. The taps are gated by the static flags
 * isOver_machine and isStart_machine, which nothing in this class sets to true. Start checks the
 * serialized references first and stops early if one is missing. In that case isNear stays false
 * and Update never handles input.
 */
using UnityEngine; using System.Collections;

public class DryEarthCtr : ARLogicBase
{
    [SerializeField]
    private Transform targetPoint1, targetPoint2;
    [SerializeField]
    private Transform shapi_Player;
    [SerializeField]
    private Animator ani_Machine;
    public float speed = 2.0f;
    bool isNear = false;
    /// <summary>
    /// Static fields are shared by every instance and keep their values across scene loads for as
    /// long as the app runs.
    /// </summary>
    public static bool isForAni = false;
    [SerializeField]
    private GameObject particles_shapi;
    [SerializeField]
    private GameObject particle_machine;
    public static bool isOver_machine = false;
    public static bool isStart_machine = false;
    Animator ani;
    AudioSource aud_shapi;
    CharacterController chara;
    void Start ()
    {
        if (shapi_Player == null)
        {
            Debug.LogError("shapi_Player is null");
            return;
        }
        if(targetPoint1 == null || targetPoint2 == null)
        {
            Debug.LogError("targetPoint1 or targetPoint2 is null");
            return;
        }
        if (ani_Machine == null)
        {
            Debug.LogError("ani_Machine is null");
            return;
        }

        ani = shapi_Player.GetComponent<Animator>();
        aud_shapi = shapi_Player.GetComponent<AudioSource>();
        chara = shapi_Player.GetComponent<CharacterController>();
        // The coroutine walks toward whichever point is current, so it must be set before
        // Walk_callback starts.
        currentTargetPoint = targetPoint1;
        shapi_Player.LookAt(new Vector3(targetPoint1.position.x,
            shapi_Player.position.y, targetPoint1.position.z));
        StartPlaySound_Dryearth();
        StartCoroutine(Walk_callback());
	}

    Transform currentTargetPoint;
    /// <summary>
    /// Runs once per frame, at end of frame, until the character is within 0.1 units of
    /// targetPoint2 on the horizontal plane, then ends for good.
    /// </summary>
    private IEnumerator Walk_callback()
    {
        float distance;
        while (true)
        {
            //需要忽略Y坐标
            distance = IgnoreYDistance(shapi_Player.position, currentTargetPoint.position);
            if (distance <= 0.1f)//如果靠近目标位置
            {
                // Targets are told apart by name, not by reference.
                if (currentTargetPoint.name.Equals(targetPoint1.name))
                {
                    //当前目标点设置为目标点2
                    currentTargetPoint = targetPoint2;
                    shapi_Player.LookAt(new Vector3(targetPoint2.position.x,
                        shapi_Player.position.y, targetPoint2.position.z));
                }
                else
                {//靠近机器就停止播放移动动画
                    ani.Play("fetch_for");

                    // Multiplying on the right turns the character 60 degrees about its own Y
                    // axis, toward negative yaw, after arrival.
                    shapi_Player.transform.rotation *= Quaternion.Euler(new Vector3(0, -60, 0));
                    isNear = true;
                    yield break; ;
                }
            }
            else
            {
                // SimpleMove takes a velocity in units per second and applies gravity itself, so
                // speed 2 moves about 2 units per second along the facing direction.
                chara.SimpleMove(shapi_Player.forward * speed);

            }
            yield return new WaitForEndOfFrame();
        }
    }

    void Update()
    {
        if (!isNear) return;
        if (Input.GetMouseButtonUp(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                // With isForAni false, the tap plays fetch_01_ba. With it true, the tap plays
                // fetch_for and clears the flag. Each accepted tap hides both particle objects.
                if (hit.transform.name.Equals("shaxiaopi_01"))
                {
                    if (!isOver_machine) return;
                    if (!isForAni)
                    {
                        ani.Play("fetch_01_ba");
                    }
                    else
                    {
                        ani.Play("fetch_for");
                        isForAni = false;
                    }
                    //隐藏粒子
                    particles_shapi.SetActive(false);
                    particle_machine.SetActive(false);
                }
                else if (hit.transform.name.Equals("machine"))
                {
                    // A machine tap plays Take on the machine's animator and clears isForAni, so
                    // the next character tap plays fetch_01_ba.
                    if (!isStart_machine) return;
                    ani_Machine.Play("Take");
                    isForAni = false;
                    //隐藏粒子
                    particles_shapi.SetActive(false);
                    particle_machine.SetActive(false);
                }
            }
        }
    }

    //播放砂土喜说话声音
    public void StartPlaySound_Dryearth()
    {
        // If the player has no AudioSource, one on this object is used instead.
        if (aud_shapi == null)
            aud_shapi = GetComponent<AudioSource>();
        aud_shapi.clip = SoundPreloadMgr.GetInstance().GetSoundPrefabs(
            SoundPreloadMgr.SoundType.Dryearth,
            SoundPreloadMgr.SoundName.Dryearth) as AudioClip;
        aud_shapi.Play();
    }

    /// <summary>
    /// 获取两个点的距离，忽略Y坐标
    /// </summary>
    public float IgnoreYDistance(Vector3 v1, Vector3 v2)
    {
        Vector3 v1_ = new Vector3(v1.x, 0, v1.z);
        Vector3 v2_ = new Vector3(v2.x, 0, v2.z);
        return Vector3.Distance(v1_, v2_);
    }
}
