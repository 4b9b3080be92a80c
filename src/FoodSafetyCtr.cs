/*
 * Runs a tap-to-eat food game on an animated model. Start plays a watch-food narration with the
 * food colliders off and turns them on after two seconds. Update then raycasts each mouse press,
 * and a hit on a food object hides it and plays the eating animation and sound. ResetAnimator then
 * either plays an unwell reaction for expired food or returns to idle. An expired pick also blocks
 * further taps and, after 12 seconds, asks the UI screen to offer a replay; ResetAll and PlayAgain
 * restore foods, flags and animation and restart the narration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class FoodSafetyCtr : ARLogicBase
{

    [SerializeField]
    private Animator ani;

    [SerializeField]
    private AudioSource adu;

    public AudioClip againClip;
    public AudioClip watchfoodClip;
    public GameObject[] foods;

    bool isOnce = true;
    /// <summary>
    /// Set once expired food is eaten, so later taps are ignored; only PlayAgain clears it.
    /// </summary>
    bool isplaying = false;

    /// <summary>
    /// Looked up by name on the first click and cached.
    /// </summary>
    Camera myCamera;

    // Use this for initialization
    void Start()
    {
        if (ani == null)
        {
            Debug.LogError("ani is null!!");
        }
        if (adu == null)
        {
            // RequireComponent ensures an AudioSource exists here to fall back on.
            adu = GetComponent<AudioSource>();
        }
        StartCoroutine(WaitWatchFood(2));
        ani.SetBool("Good", false);
        ani.SetBool("Bad", false);
    }

    //等待观察食物
    IEnumerator WaitWatchFood(float time)
    {
        foreach (GameObject food in foods)
        {
            // Physics.Raycast only hits colliders, so taps cannot pick food until the narration
            // delay ends.
            food.GetComponent<Collider>().enabled = false; //刚开始关掉碰撞器
        }
        //播放观察食物讲解
        adu.clip = watchfoodClip;
        adu.Play();
        yield return new WaitForSeconds(time);
        // Replaces the narration clip after the delay, cutting it off if it is still playing.
        adu.clip = SoundPreloadMgr.GetInstance().GetSoundPrefabs(SoundPreloadMgr.SoundType.common, SoundPreloadMgr.SoundName.dianyixia) as AudioClip;
        adu.Play();
        foreach (GameObject food in foods)
        {
            food.GetComponent<Collider>().enabled = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (myCamera == null)
            {
                myCamera = GameObject.Find("Camera").GetComponent<Camera>();
            }

            Ray ray = myCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                //当点击食物
                if (hit.transform.name.Contains("food_15") && isplaying == false)
                {
                    Debug.Log("11:" + hit.transform.name);
                    // Hiding the food stops it being tapped again; PlayAgain reactivates it.
                    hit.transform.gameObject.SetActive(false);
                    ani.Play("eating_15_01");
                    adu.clip = SoundPreloadMgr.GetInstance().GetSoundPrefabs(SoundPreloadMgr.SoundType.FoodSafety, SoundPreloadMgr.SoundName.eat_15) as AudioClip;
                    adu.Play();
                    //判断食物是不是过期
                    if (hit.transform.name.Contains("03") || hit.transform.name.Contains("05"))
                    {
                        // The match is by substring, so a name such as food_15_05 counts as
                        // expired.
                        Debug.Log("过期食品");
                        isOnce = false;
                        isplaying = true;
                         
                        // The 12-second wait lets the eating and unwell reactions play before the
                        // replay prompt.
                        StartCoroutine(WaitPlay(12));
                        StartCoroutine(ResetAnimator(true));
                    }
                    else
                    {
                        // For good food isplaying stays false, so each further tap starts another
                        // ResetAnimator.
                        StartCoroutine(ResetAnimator(false));
                        Debug.Log("不过期食品");
                    }
                }
            }
        }

    }

    /// <summary>
    /// 重新观察食物
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    IEnumerator WaitPlay(float time)
    {
        yield return new WaitForSeconds(time);

        GameObject tip = GameObject.Find("UIScreen(Clone)");
        // The prompt is skipped if no UI screen exists, but againClip still plays.
        if (tip) tip.SendMessage("ReGame", true);
        adu.clip = againClip;
        adu.Play();
    }

    /// <summary>
    /// 最外部控制游戏重置按钮
    /// </summary>
    public override void ResetAll()
    {
        GameObject tip = GameObject.Find("UIScreen(Clone)");
        // Sends false, where WaitPlay sends true.
        if (tip) tip.SendMessage("ReGame", false);

        PlayAgain();
    }

    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera moveSys = transform.parent.GetComponent<MoveModelToCamera>();
        // The fix state is forwarded only when the parent carries a MoveModelToCamera.
        if (moveSys)
        {
            moveSys.SetFix(fix);
        }


    }

    void PlayAgain()
    {
        ani.Play("New State");
        isOnce = true;
        isplaying = false;
        foreach (var item in foods)
        {
            if (item.gameObject.activeSelf == false)
            {
                item.SetActive(true);
            }
        }
        
        // Stopping first keeps a pending WaitPlay or ResetAnimator from firing the prompt or
        // unwell reaction after the reset.
        StopAllCoroutines();
        StartCoroutine(WaitWatchFood(2));
    }


    /// <summary>
    /// Polls every frame until the eating state has passed its end, plays its branch once and
    /// stops; each tap starts its own copy, and StopAllCoroutines in PlayAgain ends any copy still
    /// waiting.
    /// </summary>
    IEnumerator ResetAnimator(bool isOver)
    {
        for (; ; )
        {
            AnimatorStateInfo stateInfo = ani.GetCurrentAnimatorStateInfo(0);
            // Values above 1 mean the clip has played past its end; the name check waits until the
            // eating state is current.
            if (stateInfo.normalizedTime > 1 && stateInfo.IsName("eating_15_01"))
            {
                if (isOver)
                {
                    Debug.Log("11" + isOver);
                    ani.Play("hungry_15_01");
                    adu.Stop();
                    adu.clip = SoundPreloadMgr.GetInstance().GetSoundPrefabs(SoundPreloadMgr.SoundType.FoodSafety, SoundPreloadMgr.SoundName.unWell_15) as AudioClip;
                    adu.Play();
                }
                else
                {
                    
                    ani.Play("New State");
                }
                yield break;
            }
            // Checks again once per frame.
            yield return new WaitForEndOfFrame();
        }
    }
}
