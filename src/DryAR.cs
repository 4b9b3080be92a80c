/*
 * Runs a short tap-driven scene in which the shapi character walks to a machine, then the user
 * taps the machine three times to draw water. Start records the starting transforms, sets up two
 * audio sources and begins Walk. Update reads taps on the object named machine, gated by the
 * shared click flag and counted in time. Timed coroutines re-enable tapping, lower the water
 * objects and queue speech. ResetAll and PlayAgain stop those coroutines, restore the recorded
 * transforms and replay the walk.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class DryAR : ARLogicBase
{

    public GameObject shapi;
    public GameObject zhishi;
    /// <summary>
    /// Taken from shapi in Start; Walk and Update switch its states by name, and ResetAll sets its
    /// talk and drink bools.
    /// </summary>
    Animator aniShapi;

    public AudioClip dianuixia;
    public AudioClip thurtyclip;
    public AudioClip machineclip;
    public GameObject water1;
    public GameObject water2;

    public AudioClip dry1clip;
    public AudioClip dry2clip;
    public AudioClip againClip;
    public AudioClip drinkclip;

    /// <summary>
    /// auiDry carries the walk, machine and drink sounds, while auiTalk carries the spoken clips,
    /// so a line of speech can play over the machine sound.
    /// </summary>
    AudioSource auiDry;
    AudioSource auiTalk;
    /// <summary>
    /// Only when click is true does a machine tap count; WaitForTimes and CanClick set it, and each
    /// tap clears it.
    /// </summary>
    bool click = false;
    /// <summary>
    /// Taps taken this round: the first two fill water, the third ends the round.
    /// </summary>
    int time = 0;
    Vector3 shapiPosition;
    Vector3 shapiRoate;
    Vector3 water1Position;
    Vector3 water2Position;

    /// <summary>
    /// The transforms must be recorded before Walk starts moving shapi, since PlayAgain restores
    /// these exact values.
    /// </summary>
    void Start()
    {
       
        RecordTransform();

        gameObject.AddComponent<AudioSource>();
        gameObject.AddComponent<AudioSource>();
        AudioSource[] audioSources = gameObject.GetComponents<AudioSource>();

        auiDry = audioSources[0];
        auiTalk = audioSources[1];

        aniShapi = shapi.GetComponent<Animator>();
        aniShapi.Play("walk_01");

        auiDry.clip = thurtyclip;
        auiDry.Play();
        
        zhishi.SetActive(false);
        Walk();
      
    }
    /// <summary>
    /// Uses local coordinates, so a reset puts the objects back relative to their parents wherever
    /// the scene root has been placed.
    /// </summary>
    private void RecordTransform()
    {
        shapiPosition = shapi.transform.localPosition;
        shapiRoate = shapi.transform.localEulerAngles;
        water1Position = water1.transform.localPosition;
        water2Position = water2.transform.localPosition;
    }
    //走到机器前
    public void Walk()
    { 
        // The 3 s move runs first; its completion starts the 1 s turn toward the machine and the 2
        // s WaitForTimes together. Tapping therefore opens about 5 s after the walk begins, 1 s
        // after the turn ends.
        shapi.transform.DOLocalMove(new Vector3(-0.377f, 0, -1.611f), 3f).OnComplete(() =>
          {
              shapi.transform.DOLocalRotate(new Vector3(0, 50, 0), 1).OnComplete(() =>
                  {
                      aniShapi.Play("idle_01");

                      auiDry.clip = dianuixia;
                      auiDry.Play();
                  }
                  );
              StartCoroutine("WaitForTimes");
          });
    }

    /// <summary>
    /// Plays the drink sound 4 s after a fill tap.
    /// </summary>
    IEnumerator WaitforTime()
    {
        yield return new WaitForSeconds(4);
        auiDry.clip = drinkclip;
        auiDry.Play();

    }
    IEnumerator WaitForTimes()
    {
        yield return new WaitForSeconds(2);
        zhishi.SetActive(true);
        click = true;
    }
    /// <summary>
    /// Each call lowers water1 by 0.075 and water2 by 0.02 twice, 0.04 in all, in world space after
    /// a 2 s delay.
    /// </summary>
    IEnumerator WaterDown()
    {
        yield return new WaitForSeconds(2);

        water1.transform.position = new Vector3(water1.transform.position.x, water1.transform.position.y - 0.075f,
            water1.transform.position.z);
        water2.transform.position = new Vector3(water2.transform.position.x, water2.transform.position.y - 0.02f,
            water2.transform.position.z);

        // time has already been incremented in Update before this 2 s wait ends. So 1 means the
        // first tap, 2 the second and 3 the third.
        if (time == 1)
        {
            auiTalk.clip = dry2clip;
            auiTalk.Play();
        }
        if (time == 3)
        {
            //第三次点击隐藏水
            water1.SetActive(false);
            water2.SetActive(false);
        }

        water2.transform.position = new Vector3(water2.transform.position.x, water2.transform.position.y - 0.02f,
            water2.transform.position.z);





    }
    //等待水喝完的过程可以点击下一次
    IEnumerator WaitPlay()
    {
        yield return new WaitForSeconds(10);

        //重载本身
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
            uiScreen.SendMessage("ReGame", true);

        auiTalk.clip = againClip;
        auiTalk.Play();

    }
    /// <summary>
    /// Passes the fix state on to a MoveModelToCamera on the parent, when the parent has one.
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        //model has a Model script,it responds to SetObjFix
        MoveModelToCamera moveModelToCamera = transform.parent.GetComponent<MoveModelToCamera>();
        if (moveModelToCamera)
        {
            moveModelToCamera.SetFix(fix);
        }

    }

    void PlayAgain()
    {
        // The old round's waits and walk are stopped so none of them fires in the new one.
        StopAllCoroutines();
        // DORewind returns the tweens on shapi's transform to their start, so a move or turn still
        // running from Walk does not carry on over the restored transform.
        shapi.transform.DORewind();
        click = false;
        time = 0;
        water1.SetActive(true);
        water2.SetActive(true);

        water1.transform.localPosition = water1Position;
        water2.transform.localPosition = water2Position;

        shapi.transform.localPosition = shapiPosition;
        shapi.transform.localEulerAngles = shapiRoate;

        // Walk starts new tweens from the restored position, so it has to come after the position
        // and rotation are reset.
        Walk();

        aniShapi.Play("walk_01");

        auiDry.clip = thurtyclip;
        auiDry.Play();
    }

    /// <summary>
    /// Puts the animator bools back to the values the third tap changed, tells the UI to run ReGame
    /// with false, then restarts the round.
    /// </summary>
    public override void ResetAll()
    {
        aniShapi.SetBool("talk", false);
        aniShapi.SetBool("drink", true);

        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
            uiScreen.SendMessage("ReGame", false);

        PlayAgain();
    }

    //避免点击时机过早
    IEnumerator CanClick(float time)
    {
        yield return new WaitForSeconds(time);
        click = true;
        zhishi.SetActive(true);
    }
    //音频说话
    IEnumerator WaitPlaySound(float time)
    {
        yield return new WaitForSeconds(time);
        auiTalk.clip = dry1clip;
        auiTalk.Play();
    }

    void Update()
    {

        if (Input.GetMouseButtonDown(0))
        {

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit)) //射线有碰撞到物体
            {

                if (hit.collider.gameObject.name == "machine")
                {
                    if (click)
                    {
                        // Taps one and two (time 0 and 1) fill water and start a 5 s CanClick, so
                        // the next tap opens 5 s later.
                        if (time < 2)
                        {
                            aniShapi.Play("fetch_01_for");
                            auiDry.clip = machineclip;
                            auiDry.Play();
                            StartCoroutine("WaitforTime");
                            zhishi.SetActive(false);
                            click = false;
                            //第一次点击出水
                            StartCoroutine("WaterDown");
                            StartCoroutine("CanClick", 5);
                            time++;

                        }
                        else
                        {
                            // The third tap (time 2) starts no CanClick, so click stays false and
                            // more taps are ignored until the round resets.
                            zhishi.SetActive(false);
                            aniShapi.Play("fetch_01_for");
                            aniShapi.SetBool("talk", true);
                            aniShapi.SetBool("drink", false);
                            auiDry.clip = machineclip;
                            auiDry.Play();
                            click = false;
                            time++;


                            //第三次点击出水
                            StartCoroutine("WaterDown");
                            // The dry1 line starts 2 s after the tap, and WaitPlay's ReGame
                            // request follows 10 s after it.
                            StartCoroutine(WaitPlaySound(2));
                            StartCoroutine(WaitPlay());

                        }


                    }

                }
            }
        }


    }
}
