/*
 * Runs an AR scene in which the player taps three regions of an earth model: the ocean land, the
 * grass and the farm. Each region reacts only once per reset. A tap starts DOTween scale tweens
 * and a voice clip, grows a house, and hides the region's model when its tween completes. Update
 * plays a closing clip once all three models are hidden. After the third tap, a 15-second
 * coroutine blocks further taps and sends ReGame true to the UI. ResetAll restores every object,
 * cancels that coroutine and re-enables tapping one second later.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class EarthAR : ARLogicBase {
    public GameObject ocean;
    public GameObject grass;
    public GameObject color_tree;
    public GameObject color_farm;
    public GameObject elepahnt;
    public GameObject lion;
    public GameObject impala;
    public GameObject xuanqu1;
    public GameObject xuanqu2;
    public GameObject xuanqu3;
    public GameObject houce_ocean;
    public GameObject houce_grass;
    public GameObject houce_farm;
    GameObject earth_Effect;
    /// <summary>
    /// One flag per region (0 ocean, 1 grass, 2 farm), set to 1 once tapped; SetLockCamera reads it
    /// so a region's xuanqu marker is shown again only while that region is untapped.
    /// </summary>
    int[] clickCount = new int[3];
    [HideInInspector]
    public bool doTreeEffct;
    [HideInInspector]
    public bool doHouseEffect;
    /// <summary>
    /// While true, taps on all three regions are ignored; WaitPlay sets it and WaitIsret clears it
    /// one second after ResetAll.
    /// </summary>
    bool isresetll = false;
    /// <summary>
    /// 0 means the intro has not played yet, -1 that SetLockCamera has started it, 1 that the intro
    /// voice finished, and 9 that clips[3] has played, which stops Update from replaying it until
    /// ResetAll sets 0 again.
    /// </summary>
    int state = 0;
    /// <summary>
    /// Counts accepted region taps since the last reset; each region is accepted once while its
    /// house is inactive, so this reaches 3 at most and IsPlayAgin fires on that third tap.
    /// </summary>
    int time = 0;
    bool isplaysound = false;
    /// <summary>
    /// Indexes used here are 0 to 4, 6 and 7 (Start reads clips[7]), so the array needs at least
    /// eight entries.
    /// </summary>
    public AudioClip[] clips;
    GameObject voiceObj;
    AudioSource aui;
    [HideInInspector]
    void Awake() {
        // Caches the voice object and the earth effect by scene name and clears the per-region tap
        // flags before Start runs.
        voiceObj = GameObject.Find("ARVoice");

        if (voiceObj) {
            script = voiceObj.GetComponent<VoiceManager>();
        }
        doTreeEffct = false;
        doHouseEffect = false;
        earth_Effect = GameObject.Find("Earth_Effect");
        for (int i = 0; i < 3; i++)
            clickCount[i] = 0;
    }
    // Use this for initialization
    void Start() {
        // The added AudioSource is loaded with clips[7] but not started; SetLockCamera plays it
        // together with the intro voice.
        gameObject.AddComponent<AudioSource>();
        aui = GetComponent<AudioSource>();
        aui.playOnAwake = false;
        aui.clip = clips[7];
        // Markers stay hidden until SetLockCamera(true) shows the ones for untapped regions.
        xuanqu1.SetActive(false);
        xuanqu2.SetActive(false);
        xuanqu3.SetActive(false);
    }
    // Update is called once per frame
    void Update() {
        if (hq)//说话结束了吗
        {
            if (script) {

                // Work is done only once the current voice has stopped; hq is then cleared so this
                // branch runs once per finished voice.
                if (!script.IsPlaying()) {
                    // Finishing the intro clip moves state to 1; any other finished clip may
                    // instead trigger the closing clip below.
                    if (playStr == clips[0].name) {
                        state = 1;
                    }
                    else if (state != 9) {
                        // The three models go inactive only from the tween OnComplete callbacks,
                        // so this is true once every region has finished its animation.
                        if (!ocean.activeSelf && !grass.activeSelf && !color_farm.activeSelf) {

                            PlayVoice(clips[3]);
                            state = 9;
                        }
                    }
                    hq = false;
                }

            }
        } else {
            if (state != 9) {
                if (!ocean.activeSelf && !grass.activeSelf && !color_farm.activeSelf) {
                    PlayVoice(clips[3]);
                    state = 9;
                }
            }
        }
        // A left click down or a first touch ending both count as a tap.
        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)) {

            // Taps are processed only while the camera is locked, which SetLockCamera controls.
            if (IsLockCamera()) {
                Ray ray = Camera.main.ScreenPointToRay(UnityEngine.Input.mousePosition);
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit)) {
                    Debug.Log("Raycast Boy:" + hit.transform.name);
                    if (hit.transform.name == "land_di")
                    {
                        // An active house marks the region as already used, making each region a
                        // one-shot until ResetAll hides the house.
                        if (!houce_ocean.activeSelf)
                        {
                            if (!isresetll)//是否可以点击
                            {
                                time++;
                                IsPlayAgin(time);
                                xuanqu1.SetActive(false);
                                clickCount[0] = 1;
                                PlayVoice(clips[4]);
                                // After ResetAll the ocean is at 10.9, so this shrinks it to 10
                                // over 10 seconds and then oceanEnd hides it.
                                ocean.transform.DOScale(new Vector3(10f, 10f, 10f), 10).OnComplete(() => {
                                    oceanEnd();
                                });
                                // Set here and cleared only by ResetAll.
                                doHouseEffect = true;
                                houce_ocean.SetActive(true);
                                // The house grows from 0.5 to full size over 9 seconds.
                                houce_ocean.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                                houce_ocean.transform.DOScale(new Vector3(1f, 1f, 1f), 9);

                            }
                        }
                    } else if (hit.transform.name == "grass")
                    {
                        if (!houce_grass.activeSelf)
                        {
                            if (!isresetll)
                            {
                                xuanqu2.SetActive(false);
                                clickCount[1] = 1;
                                time++;
                                IsPlayAgin(time);
                                PlayVoice(clips[1]);
                                // From the reset scale of 1, the grass shrinks to 0.9 over 20
                                // seconds before grassEnd hides it.
                                grass.transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 20).OnComplete(() => {
                                    grassEnd();
                                });

                                elepahnt.GetComponent<Animation>().Play("run");
                                // Turns each animal toward the point at z = 10 at its own height,
                                // then DOMoveZ moves it to world z = 2: 10 seconds for the
                                // elephant, 5 for the lion and impala.
                                elepahnt.transform.LookAt(new Vector3(elepahnt.transform.position.x, elepahnt.transform.position.y, 10));
                                elepahnt.transform.DOMoveZ(2, 10f);

                                lion.GetComponent<Animation>().Play("run");
                                lion.transform.LookAt(new Vector3(lion.transform.position.x, lion.transform.position.y, 10));
                                lion.transform.DOMoveZ(2, 5f);

                                impala.GetComponent<Animation>().Play("run");
                                impala.transform.LookAt(new Vector3(impala.transform.position.x, impala.transform.position.y, 10));
                                impala.transform.DOMoveZ(2, 5f);
                                // The tree shrinks from its reset scale of 51 to 40 over 3 seconds
                                // and is hidden well before the grass finishes.
                                color_tree.transform.DOScale(new Vector3(40, 40, 40), 3).OnComplete(() => {
                                    treeEnd();
                                });
                                doTreeEffct = true;
                                houce_grass.SetActive(true);
                                // This house starts from 0.1 rather than the 0.5 that ResetAll
                                // leaves, then grows to 1 over 9 seconds.
                                houce_grass.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                                houce_grass.transform.DOScale(new Vector3(1f, 1f, 1f), 9).OnComplete(() => {
                                });
                                // The smoke particle system is looked up by scene name on every
                                // accepted tap.
                                GameObject.Find("smoke_grass").GetComponent<ParticleSystem>().Play();
                            }
                        }
                    } else if (hit.transform.name == "color_farm")
                    {
                        if (!houce_farm.activeSelf) {
                            if (!isresetll) {
                                xuanqu3.SetActive(false);
                                clickCount[2] = 1;
                                time++;
                                IsPlayAgin(time);
                                PlayVoice(clips[2]);
                                // From the reset scale of 55, the farm shrinks to 50 over 20
                                // seconds before farmEnd hides it.
                                color_farm.transform.DOScale(new Vector3(50f, 50f, 50f), 20).OnComplete(() => {
                                    farmEnd();
                                });
                                houce_farm.SetActive(true);
                                houce_farm.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                                houce_farm.transform.DOScale(new Vector3(1f, 1f, 1f), 9).OnComplete(() => {
                                });
                                GameObject.Find("smoke_fram").GetComponent<ParticleSystem>().Play();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The four OnComplete targets only deactivate their model; hiding ocean, grass and farm is
    /// what lets Update detect the end.
    /// </summary>
    void oceanEnd() {
        ocean.SetActive(false);
    }
    void grassEnd() {
        grass.SetActive(false);
    }
    void treeEnd() {
        color_tree.SetActive(false);
    }
    void farmEnd() {
        color_farm.SetActive(false);
    }
    public void PlayBeginVoice() {
        PlayVoice(clips[0]);
    }
    /// <summary>
    /// Locking shows the effect and any markers for untapped regions, and plays the intro plus
    /// clips[7] only while state is 0, so only once per reset; unlocking just hides the effect.
    /// </summary>
    public override void SetLockCamera(bool lockCamera) {
        isLock = lockCamera;
        if (lockCamera)
        {
            if (state == 0) {
                PlayBeginVoice();
                aui.Play();
                state = -1;
            }
            if (clickCount[0] == 0)
                xuanqu1.SetActive(true);
            if (clickCount[1] == 0)
                xuanqu2.SetActive(true);
            if (clickCount[2] == 0)
                xuanqu3.SetActive(true);
            earth_Effect.gameObject.SetActive(true);

        }
        else
        {
            earth_Effect.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Re-enables tapping one second after ResetAll, so a tap in that second is still ignored.
    /// </summary>
    IEnumerator WaitIsret() {
        yield return new WaitForSeconds(1f);//这里的意思是 您可以更改等待的秒数为您需要的等待时间。  
        isresetll = false;
    }
    public override void OnGameShow() {
        xuanqu1.SetActive(false);
        xuanqu2.SetActive(false);
        xuanqu3.SetActive(false);
    }
    /// <summary>
    /// Restores the scene to its starting state: it tells the UI ReGame false, stops pending
    /// coroutines, and resets every flag, counter, scale, position and animation.
    /// </summary>
    public override void ResetAll() {
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui) {
            ui.SendMessage("ReGame", false);
        }

        // Stopping all coroutines first cancels a pending WaitPlay, so it cannot set isresetll
        // again after this reset.
        StopAllCoroutines();
        StartCoroutine(WaitIsret());
        xuanqu1.SetActive(true);
        xuanqu2.SetActive(true);
        xuanqu3.SetActive(true);
        for (int i = 0; i < 3; i++)
            clickCount[i] = 0;
        // Replays the intro only if WaitPlay has already fired at least once.
        if (isplaysound) {
            PlayVoice(clips[0]);
        }
        state = 0;
        time = 0;
        hq = false;
        doTreeEffct = false;
        doHouseEffect = false;
        grass.SetActive(true);
        // DORewind sends the tweens back to their start, and the explicit scales afterwards fix
        // the values the next tweens start from.
        grass.transform.DORewind(true);
        grass.transform.localScale = new Vector3(1f, 1f, 1f);

        color_tree.SetActive(true);
        color_tree.transform.DORewind(true);
        color_tree.transform.localScale = new Vector3(51, 51, 51);

        ocean.SetActive(true);
        ocean.transform.DORewind(true);
        ocean.transform.localScale = new Vector3(10.9f, 10.9f, 10.9f);

        color_farm.SetActive(true);
        color_farm.transform.DORewind(true);
        color_farm.transform.localScale = new Vector3(55f, 55f, 55f);
        houce_ocean.SetActive(false);
        houce_ocean.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        houce_grass.SetActive(false);
        houce_grass.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        houce_farm.SetActive(false);
        houce_farm.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        // Each animal is rewound, put back at its local origin facing forward, and switched to its
        // idle animation.
        elepahnt.transform.DORewind(true);
        elepahnt.transform.localPosition = new Vector3(0, 0, 0);
        elepahnt.transform.localRotation = Quaternion.Euler(0,0,0);
        elepahnt.GetComponent<Animation>().Play("idle");
        lion.transform.DORewind(true);
        lion.transform.localPosition = new Vector3(0, 0, 0);
        lion.transform.localRotation = Quaternion.Euler(0, 0, 0);
        lion.GetComponent<Animation>().Play("idle");
        impala.transform.DORewind(true);
        impala.transform.localPosition = new Vector3(0, 0, 0);
        impala.transform.localRotation = Quaternion.Euler(0, 0, 0);
        impala.GetComponent<Animation>().Play("idle");
    }
    /// <summary>
    /// Triggers only on exactly the third accepted tap; since each region is accepted once per
    /// reset, that is the last one.
    /// </summary>
    void IsPlayAgin(int time)
    {
        if(time==3)//是否玩了三次 如果玩了三次 15秒都不动 那么 再次播放
        {
            StartCoroutine(WaitPlay(15f));
        }
    }
    /// <summary>
    /// After the delay, blocks taps, tells the UI ReGame true, makes ResetAll replay the intro and
    /// plays clips[6]; ResetAll's StopAllCoroutines cancels it if it runs first.
    /// </summary>
    IEnumerator WaitPlay(float time)
    {
        yield return new WaitForSeconds(time);//这里的意思是 您可以更改等待的秒数为您需要的等待时间。  
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui)
        {
            ui.SendMessage("ReGame", true);
        }
        isresetll = true;
        isplaysound = true;
        PlayVoice(clips[6]);
    }

    /// <summary>
    /// Forwards the fix state to a MoveModelToCamera on the parent when one exists;
    /// transform.parent must not be null.
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        var moveObj = transform.parent.GetComponent<MoveModelToCamera>();
        if (moveObj)
        {
            moveObj.SetFix(fix);
        }
    }
}
