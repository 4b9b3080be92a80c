/*
 * Plays a timed AR health scene. It records the starting transforms of three figures and a car,
 * sets up narration, background and alarm audio, and then runs staggered coroutines and DOTween
 * chains: the two men walk off and vanish, and the woman walks, turns and trips. After she trips,
 * rings appear, and a click on her collider sends the car in to pick her up and drive away.
 * `ResetAll` restores the recorded transforms and restarts the sequence. Every coroutine shares
 * `audHealth`, so each new narration clip replaces whatever it was playing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class HealthAR1 : ARLogicBase
{
    /// <summary>
    /// Scene figures assigned in the inspector; `Init` reads their Animators and the tweens below
    /// move their local transforms.
    /// </summary>
    public GameObject oldman_05_01;
    public GameObject oldman_05_02;
    public GameObject oldwoman_05_01;

    public GameObject car_05_01;

    public GameObject rings;

    public AudioClip auiClip1;
    public AudioClip auiClip2;
    public AudioClip auiClip3;
    public AudioClip auiClip4;
    public AudioClip auiClip5;
    public AudioClip auiClip6;
    public AudioClip bgClip;
    public AudioClip againClip;
    /// <summary>
    /// `audHealth` carries narration, `audHealth1` the looping background, and `audHealth2` the
    /// looping alarm and later `againClip`.
    /// </summary>
    [HideInInspector]
    public AudioSource audHealth;
    [HideInInspector]
    public AudioSource audHealth1;
    [HideInInspector]
    public AudioSource audHealth2;

    private Animator aniOldman1;
    private Animator aniOldman2;
    private Animator aniOldwoman;
    private Animator aniCar;

    /// <summary>
    /// Captured once in `Start`, before any tween moves the objects, so `ResetPosition` can put
    /// them back.
    /// </summary>
    private Vector3 oldman1Position;
    private Vector3 oldman2Position;
    private Vector3 oldwomanPosition;
    private Vector3 carPosition;

    private Vector3 oldman1Roation;
    private Vector3 oldman2Roation;
    private Vector3 oldwomanRoation;
    private Vector3 carRoation;

    // Use this for initialization
    void Start()
    {
        // Must run before `Init`, because `Init` starts the coroutines that move these same
        // transforms.
        RecordTranform();
        Init();
    }
    private void RecordTranform()
    {
        oldman1Position = oldman_05_01.transform.localPosition;
        oldman1Roation = oldman_05_01.transform.localEulerAngles;

        oldman2Position = oldman_05_02.transform.localPosition;
        oldman2Roation = oldman_05_02.transform.localEulerAngles;

        oldwomanPosition = oldwoman_05_01.transform.localPosition;
        oldwomanRoation = oldwoman_05_01.transform.localEulerAngles;

        carPosition = car_05_01.transform.localPosition;
        carRoation = car_05_01.transform.localEulerAngles;
    }
    private void Init()
    {
        aniOldman1 = oldman_05_01.GetComponent<Animator>();
        aniOldman2 = oldman_05_02.GetComponent<Animator>();
        aniCar = car_05_01.GetComponent<Animator>();
        aniCar.Play("run_01");
        aniOldwoman = oldwoman_05_01.GetComponent<Animator>();

        // The indexes below assume these three are the only AudioSources on this object;
        // `GetComponents` returns every AudioSource on it.
        gameObject.AddComponent<AudioSource>();
        gameObject.AddComponent<AudioSource>();
        gameObject.AddComponent<AudioSource>();
        AudioSource[] auds = gameObject.GetComponents<AudioSource>();
        audHealth = auds[0];
        audHealth1 = auds[1];
        audHealth2 = auds[2];
        audHealth1.clip = bgClip;
        audHealth1.loop = true;
        audHealth1.volume = 0.6f;
        audHealth1.Play();

        //播音效
        audHealth = gameObject.GetComponent<AudioSource>();
        audHealth.clip = auiClip1;
        audHealth.Play();
        // Narration timeline: `auiClip1` plays at 0 s and `auiClip6` at 7 s on the same source.
        StartCoroutine("WaitTalk", 7f);
        Exercise();
    }
    IEnumerator WaitTalk(float time)
    {
        yield return new WaitForSeconds(time);
        audHealth.clip = auiClip6;
        // This volume persists until `ResetAll` sets 1 or a click in `Update` sets 0.5.
        audHealth.volume = 2f;
        audHealth.Play();
    }
    private void ResetPosition()
    {
        // The figures are hidden at the end of their walks, so they are reactivated before being
        // repositioned.
        oldman_05_01.SetActive(true);
        oldman_05_02.SetActive(true);
        oldwoman_05_01.SetActive(true);

        oldman_05_01.transform.localPosition = oldman1Position;
        oldman_05_01.transform.localEulerAngles = oldman1Roation;

        oldman_05_02.transform.localPosition = oldman2Position;
        oldman_05_02.transform.localEulerAngles = oldman2Roation;

        oldwoman_05_01.transform.localPosition = oldwomanPosition;
        oldwoman_05_01.transform.localEulerAngles = oldwomanRoation;

        car_05_01.transform.localPosition = carPosition;
        car_05_01.transform.localEulerAngles = carRoation;
    }
    public override void ResetAll()
    {
        // The UI is found by its clone name; it gets `ReGame` false here and true from `WaitPlay`.
        GameObject go = GameObject.Find("UIScreen(Clone)");
        if (go)
        {
            go.SendMessage("ReGame", false);
        }
        ResetPosition();
        audHealth.clip = auiClip1;
        audHealth.volume = 1f;
        audHealth.Play();
        StartCoroutine("WaitTalk", 7f);
        Exercise();
    }
    //大爷走路情况
    private void Exercise()
    {
        // Clearing the walk flags lets the `OldManMove` delay play out from idle on a restart.
        aniOldman1.SetBool("oldman1", false);
        aniOldman2.SetBool("oldman2_1", false);

        StartCoroutine("OldManMove");
        StartCoroutine("OldWomanHome");
    }
    //两个老人走路运动
    IEnumerator OldManMove()
    {
        // Both men start walking at 5 s, facing 170 degrees.
        yield return new WaitForSeconds(5f);
        aniOldman1.SetBool("oldman1", true);
        oldman_05_01.transform.localRotation = Quaternion.Euler(new Vector3(0, 170, 0));
        StartCoroutine("OldMan1Home");

        aniOldman2.SetBool("oldman2_1", true);
        Quaternion q3 = Quaternion.Euler(new Vector3(0, 170, 0));
        oldman_05_02.transform.localRotation = q3;
        // The target equals the rotation just set, so this tween only acts as a 2 s delay before
        // `OldMan2Home` starts.
        oldman_05_02.transform.DOLocalRotateQuaternion(q3, 2f).OnComplete(() =>
         {
             StartCoroutine("OldMan2Home");
         });
    }
    /// <summary>
    /// The first man waits 4.5 s, moves 3 s, turns for 1 s, then walks 9 s to x -7.85 and is
    /// hidden. That is 5 + 4.5 + 3 + 1 + 9 = 22.5 s after start.
    /// </summary>
    IEnumerator OldMan1Home()
    {
        yield return new WaitForSeconds(4.5f);
        Quaternion q2 = Quaternion.Euler(new Vector3(0, 270, 0));
        oldman_05_01.transform.DOLocalMove(new Vector3(0.652f, 0f, -2.0f), 3f).OnComplete(() =>
        {
            oldman_05_01.transform.DOLocalRotateQuaternion(q2, 1f).OnComplete(() =>
            {
                oldman_05_01.transform.DOLocalMove(new Vector3(-7.85f, 0f, -2f), 9f).OnComplete(()=> 
                {
                    oldman_05_01.SetActive(false);
                });
            });
        });
    }
    /// <summary>
    /// The second man follows the same path, but his chain begins 2 s later and his first leg takes
    /// 4 s, so he is hidden at 5 + 2 + 4 + 4 + 1 + 9 = 25 s.
    /// </summary>
    IEnumerator OldMan2Home()
    {
        yield return new WaitForSeconds(4f);
        Quaternion q2 = Quaternion.Euler(new Vector3(0, 270, 0));
        oldman_05_02.transform.DOLocalMove(new Vector3(0.652f, 0f, -2.0f), 4f).OnComplete(() =>
        {
            oldman_05_02.transform.DOLocalRotateQuaternion(q2, 1f).OnComplete(() =>
            {
                oldman_05_02.transform.DOLocalMove(new Vector3(-7.85f, 0f, -2f), 9f).OnComplete(()=> 
                {
                    oldman_05_02.SetActive(false);
                });
            });
        });
    }
    IEnumerator OldWomanHome()
    {
        // The woman starts walking at 15 s; after a 6 s move and a 2 s turn she trips at 23 s.
        yield return new WaitForSeconds(15f);
        
        Quaternion q2 = Quaternion.Euler(new Vector3(0,270, 0));
        aniOldwoman.CrossFade("walk_01", 0);
        oldwoman_05_01.transform.DOLocalMove(new Vector3(0.625f, 0f, -2.0f), 6f).OnComplete(()=> 
        {   
            oldwoman_05_01.transform.DOLocalRotate(new Vector3(0, 270, 0), 2f).OnComplete(() =>
            {
                aniOldwoman.Play("trip_01");
                // With time 2, `auiClip4` plays at 23 + 2 + 1 = 26 s, and the alarm and rings
                // appear at 23 + 2 + 2 = 27 s.
                StartCoroutine("WaitForTime", 2);
            });
        });
        
    }

    IEnumerator WaitForOne()
    {
        yield return new WaitForSeconds(1f);
        audHealth.clip = auiClip4;
        audHealth.Play();
    }
    /// <summary>
    /// Waits twice by `time` seconds; `WaitForOne` adds one more second after the first wait, so
    /// `auiClip4` plays one second before `auiClip2` replaces it.
    /// </summary>
    IEnumerator WaitForTime(int time)
    {
        yield return new WaitForSeconds(time);
        StartCoroutine("WaitForOne");
        yield return new WaitForSeconds(time);
        audHealth.clip = auiClip2;
        audHealth.Play();
        audHealth2.clip = auiClip5;
        audHealth2.loop = true;
        audHealth2.Play();
        rings.SetActive(true);
    }
    /// <summary>
    /// Hides the rings after `time` seconds.
    /// </summary>
    IEnumerator WaitForTimes(int time)
    {
        yield return new WaitForSeconds(time);
        rings.SetActive(false);
        //隐藏箭头
    }
    /// <summary>
    /// Runs once the car reaches the woman. After 2 s she is hidden and the alarm stops, then the
    /// car drives 2 s to x -7.85 and is hidden.
    /// </summary>
    IEnumerator RescuePerson()
    {
        yield return new WaitForSeconds(2f);
        oldwoman_05_01.SetActive(false);
        audHealth2.Stop();
        
        car_05_01.transform.DOLocalMove(new Vector3(-7.85f, 0f, -3.4f), 2f).OnComplete(() =>
        {
             car_05_01.SetActive(false);
            audHealth.loop = false;
            // `WaitPlay` fires 5 s after the car disappears.
            StartCoroutine("WaitPlay", 5f);
        });
    }
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // `transform.parent` must exist here; the fix state is passed on only if the parent has a
        // `MoveModelToCamera`.
        MoveModelToCamera m2c = transform.parent.GetComponent<MoveModelToCamera>();
        if (m2c)
        {
            m2c.SetFix(fix);
        }
    }

    /// <summary>
    /// This is the end of the scene: the UI gets `ReGame` true, and `againClip` plays once on
    /// `audHealth2`, replacing the alarm clip.
    /// </summary>
    IEnumerator WaitPlay(float time)
    {
        yield return new WaitForSeconds(time);
        GameObject go = GameObject.Find("UIScreen(Clone)");
        if (go)
        {
            go.SendMessage("ReGame", true);
        }
        audHealth2.clip = againClip;
        audHealth2.loop = false;
        audHealth2.Play();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Clicks count only while the rings are shown, which is between the alarm starting and
            // the rescue.
            if (rings.activeSelf)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    // The collider's GameObject must be named exactly `oldwoman_05_01` for the
                    // rescue to start.
                    if (hit.collider.name == "oldwoman_05_01")
                    {
                        // Hiding the rings first means a second click cannot start the car again.
                        rings.SetActive(false);

                        car_05_01.SetActive(true);
                        audHealth.volume = 0.5f;
                        audHealth.clip = auiClip3;
                        audHealth.Play();
                        // The car slides from wherever it currently is to beside the woman over 5
                        // s.
                        car_05_01.transform.DOLocalMove(new Vector3(-0.6f, 0f, -3.4f), 5f).OnComplete(() =>
                        {
                            StartCoroutine("RescuePerson");
                        });
                    }
                }
            }
        }
    }
}
