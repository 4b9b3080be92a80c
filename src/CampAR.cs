/*
 * Runs an AR scene where four tappable characters each play their own segment of one shared local
 * video above their heads. Update drives the flow: a tap on a character collider goes through the
 * matching Click method and PlayMovieAtPos, then Update seeks until the seek succeeds, plays, and
 * times the segment against duration. Either an exit tap or the timer ends the segment. Each ended
 * segment adds one to time, and the fourth schedules the replay prompt. The per-character flags
 * and canClick are the shared lock state, which WaitTime opens at start and PlayAgain resets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EasyAR;
public class CampAR :ARLogicBase
{
    /// <summary>
    /// Blocks every character tap while a segment is in progress; the Click methods clear it, and
    /// the timer end, the exits, the PlayEnd handlers and PlayAgain set it again.
    /// </summary>
    private bool canClick=true;
    public GameObject zhuxiaopang;
    public GameObject shaxiaopi;
    public GameObject tumeimei;
    public GameObject miaoxiaomei;
    public GameObject CommonPlane;

    public GameObject zhishiZhu;
    public GameObject zhishiShaPi;
    public GameObject zhishiTu;
    public GameObject zhishiMiao;

    /// <summary>
    /// Per-character locks: true means a tap on that character is ignored. They start true, so no
    /// character responds until WaitTime clears them, and a tap sets its own flag, locking that
    /// character until the flags are cleared again.
    /// </summary>
    private bool zhu = true;
    private bool miao = true;
    private bool shapi = true;
    private bool tu = true;

    /// <summary>
    /// Count of ended segments in the round, raised by the timer end, the exits and the PlayEnd
    /// handlers; IsPlayAgain acts when it reaches 4, and PlayAgain sets it back to 0.
    /// </summary>
    private int time = 0;

    public AudioClip clickClip;
    public AudioClip bgClip;
    public AudioClip againplay;

    private AudioSource audCamp;
    private AudioSource audBg;
    private Animator aniZhu;
    private Animator aniShapi;
    private Animator aniTu;
    private Animator aniMiao;
    private VideoPlayerBaseBehaviour CommonVideo;

    /// <summary>
    /// True from PlayMovieAtPos until Update's seek succeeds; while it is set, Update retries Seek
    /// every frame.
    /// </summary>
    private bool isOpen = false;
    /// <summary>
    /// Looks up a character's start position and length inside the shared clip, writing them to
    /// moviePosition and duration through out parameters.
    /// </summary>
    GetMovieData MovieData = new GetMovieData();

    void Start()
    {
        aniZhu = zhuxiaopang.GetComponent<Animator>();
        aniShapi = shaxiaopi.GetComponent<Animator>();
        aniTu = tumeimei.GetComponent<Animator>();
        aniMiao = miaoxiaomei.GetComponent<Animator>();

        CommonVideo = CommonPlane.GetComponent<VideoPlayerBaseBehaviour>();

        // All four characters share this one file under persistentDataPath; the absolute storage
        // type makes the player use the path exactly as built here.
        CommonVideo.Path = Application.persistentDataPath + "/AR/BS0112MK2016BIKL.mp4";      //视频路径
        CommonVideo.Storage = EasyAR.StorageType.Absolute;            //视频存储在本地
        CommonPlane.SetActive(false);


        /**************背景音乐设置******************/
        this.gameObject.AddComponent<AudioSource>();
        // Together with the AddComponent above this yields two sources: auds[0] plays prompts and
        // auds[1] loops the background music, a split by index that holds only if the object
        // carries no other AudioSource.
        this.gameObject.AddComponent<AudioSource>();
        AudioSource[] auds = gameObject.GetComponents<AudioSource>();
        audCamp = auds[0];
        audBg = auds[1];
        audBg.clip = bgClip;
        audBg.loop = true;
        audBg.Play();
        // 0.5 is the normal background level; taps duck it to 0.1 and every ending path restores
        // 0.5.
        audBg.volume = 0.5f;
        /********************************************/
        StartCoroutine("WaitTime");
    }

    /// <summary>
    /// Start-of-round sequence: after 2 seconds it plays the click prompt, and 3 seconds later (5
    /// in total) it clears all four locks so the characters can be tapped.
    /// </summary>
    IEnumerator WaitTime()
    {
        yield return new WaitForSeconds(2f);
        audCamp.clip = clickClip;
        audCamp.Play();
        yield return new WaitForSeconds(3f);
        zhu = false;
        miao = false;
        shapi = false;
        tu = false;
    }
#region 视频播放
    /// <summary>
    /// Shows the plane and opens the clip but does not play it; setting isOpen hands over to
    /// Update, which seeks to moviePosition first. The timer is zeroed so the new segment is timed
    /// from its own start.
    /// </summary>
    void PlayMovieAtPos()
    {
        CommonPlane.SetActive(true);
        CommonVideo.Open();
        isOpen = true;
        timer = 0;
    }
    /// <summary>
    /// True while a segment plays; Update adds frame time to timer and ends the segment once timer
    /// passes duration.
    /// </summary>
    bool isPlayingAtPos = false;
    float timer = 0f;
#endregion
    /// <summary>
    /// Starts zhuxiaopang's segment after Update has checked canClick and the lock: hides its
    /// indicator, locks all taps, plays the talk animation and looks up the segment by key before
    /// opening the video. The other three Click methods differ only in indicator, animator and
    /// lookup key.
    /// </summary>
    void ClickZhu()
    {
        if (zhishiZhu.activeSelf)
        {
            zhishiZhu.SetActive(false);
        }

        canClick = false;
        aniZhu.Play("talk_01");
        MovieData.GetData(GetMovieData.Jsoncontent, "BS0112MK2016BIKL.mp4", "zhuxiaopang", out moviePosition, out duration);
        PlayMovieAtPos();
        Debug.Log("ClickZhu猪");
    }

    void ClickPi()
    {
        if (zhishiShaPi.activeSelf)
        {
            zhishiShaPi.SetActive(false);
        }

        canClick = false;
        aniShapi.Play("talk_01");
        MovieData.GetData(GetMovieData.Jsoncontent, "BS0112MK2016BIKL.mp4", "shapi", out moviePosition, out duration);
        PlayMovieAtPos();

        Debug.Log("ClickPi沙皮");
    }

    void ClickTu()
    {
        if (zhishiTu.activeSelf)
        {
            zhishiTu.SetActive(false);
        }

        canClick = false;
        aniTu.Play("talk_01");
        MovieData.GetData(GetMovieData.Jsoncontent, "BS0112MK2016BIKL.mp4", "tumeimei", out moviePosition, out duration);
        PlayMovieAtPos();

        Debug.Log("ClickTu兔");
    }

    void ClickMiao()
    {
        if (zhishiMiao.activeSelf)
        {
            zhishiMiao.SetActive(false);
        }
        canClick = false;
        aniMiao.Play("talk_01");
        MovieData.GetData(GetMovieData.Jsoncontent, "BS0112MK2016BIKL.mp4", "miaoxiaomei", out moviePosition, out duration);
        PlayMovieAtPos();

        Debug.Log("ClickMiao猫");
    }

    /// <summary>
    /// Runs after the fourth segment: after the given seconds it sends ReGame with true to
    /// UIScreen(Clone) when that object exists, then plays the againplay prompt. canClick stays
    /// false until PlayAgain.
    /// </summary>
    IEnumerator WaitPlay(float time)
    {
        yield return new WaitForSeconds(time);
        GameObject uiscreen = GameObject.Find("UIScreen(Clone)");
        if (uiscreen)
        {
            uiscreen.SendMessage("ReGame", true);
        }
        audCamp.clip = againplay;
        audCamp.Play();
    }

    /// <summary>
    /// Sends ReGame with false to UIScreen(Clone) when present, then starts a fresh round through
    /// PlayAgain.
    /// </summary>
    public override void ResetAll()
    {
        GameObject uiscreen = GameObject.Find("UIScreen(Clone)");
        if (uiscreen)
        {

            uiscreen.SendMessage("ReGame", false);
        }
        PlayAgain();
    }
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // transform.parent must exist here; the fix flag is forwarded only when that parent has a
        // MoveModelToCamera.
        MoveModelToCamera moveModelToCamera = transform.parent.GetComponent<MoveModelToCamera>();
        if (moveModelToCamera)
        {
            moveModelToCamera.SetFix(fix);
        }
    }
    
    #region 重新播放倒数引导重新扫描
    /// <summary>
    /// Restores the start-of-round state: count 0, taps allowed, no segment pending, plane hidden,
    /// background at normal volume and all indicators shown. The locks are cleared directly, so
    /// characters respond right away rather than after WaitTime's delay; WaitTime is restarted for
    /// its prompt.
    /// </summary>
    void PlayAgain()
    {
        time = 0;

        canClick = true;
        // Drops a pending WaitTime or replay prompt before WaitTime starts again.
        StopAllCoroutines();
        // A clip still opening or playing is stopped, so it does not count in the new round.
        isOpen = false;
        isPlayingAtPos = false;
        CommonVideo.Stop();
        CommonPlane.SetActive(false);
        audBg.volume = 0.5f;
        StartCoroutine("WaitTime");
        zhishiZhu.SetActive(true);
        zhishiShaPi.SetActive(true);
        zhishiTu.SetActive(true);
        zhishiMiao.SetActive(true);
        zhu = false;
        miao = false;
        shapi = false;
        tu = false;
    }
    #endregion
    /// <summary>
    /// The parameter hides the field of the same name. Only the exact value 4 acts, so the replay
    /// is scheduled when the count goes from 3 to 4; taps stay locked and WaitPlay runs 4 seconds
    /// later.
    /// </summary>
    void IsPlayAgain(int time)
    {
        if(time==4)
        {
            canClick = false;
           StartCoroutine(WaitPlay(4));

        }
    }
    #region 角色视频播放完事件
    /// <summary>
    /// Per-character teardown with an event-handler signature: restores the volume, hides the
    /// plane, stops and closes the video, re-enables taps, sets that character's animator bool to
    /// true and counts the segment. ZhuPlayEnd, ShapiPlayEnd and TuPlayEnd do the same for their
    /// own characters.
    /// </summary>
    void MiaoPlayEnd(object sender, EventArgs e)//猫播放完会话
    {
        audBg.volume = 0.5f;
        CommonPlane.SetActive(false);
        canClick = true;
        CommonVideo.Stop();
        CommonVideo.Close();
        aniMiao.SetBool("Miao", true);
        time++;
        IsPlayAgain(time);

        Debug.Log("MiaoPlayEnd猫");
    }

    void ZhuPlayEnd(object sender, EventArgs e)//猪播放完会话
    {
        audBg.volume = 0.5f;
        CommonVideo.Stop();
        CommonVideo.Close();
        canClick = true;
        aniZhu.SetBool("Zhu", true);
        CommonPlane.SetActive(false);
        time++;
        IsPlayAgain(time);

        Debug.Log("ZhuPlayEnd猪");
    }

    void ShapiPlayEnd(object sender, EventArgs e)//沙皮播放完会话
    {
        audBg.volume = 0.5f;
        CommonVideo.Stop();
        CommonVideo.Close();
        canClick = true;
        aniShapi.SetBool("Shapi", true);
        CommonPlane.SetActive(false);
        time++;
        IsPlayAgain(time);

        Debug.Log("ShapiPlayEnd沙皮");
    }

    void TuPlayEnd(object sender, EventArgs e)//兔播放完会话
    {
        audBg.volume = 0.5f;
        CommonPlane.SetActive(false);
        CommonVideo.Stop();
        CommonVideo.Close();
        canClick = true;
        aniTu.SetBool("Tu", true);
        time++;
        IsPlayAgain(time);

        Debug.Log("TuPlayEnd兔");
    }
    #endregion

    #region
    /// <summary>
    /// Attached to VideoReadyEvent on a tap, it sets that character's lock again when the video
    /// reports ready; ClearEvent keeps only one of these four attached at a time.
    /// </summary>
    void ZhuPlayReady(object sender, EventArgs e)
    {
        zhu = true;
    }

    void ShapiPlayReady(object sender, EventArgs e)
    {
        shapi = true;
    }

    void MiaoPlayReady(object sender, EventArgs e)
    {
        miao = true;
    }

    void TuPlayReady(object sender, EventArgs e)
    {
        tu = true;
    }

    #endregion



    /// <summary>
    /// Called with every tapped collider's name; only the four exit names stop the clip, which then
    /// ends as a finished one does and counts toward the replay total.
    /// </summary>
    public void ExitPlay(string name)
    {
        // Exits stop the video without closing it, unlike the timer end and the PlayEnd handlers,
        // which also call Close.
        if (name == "MiaoExit")
        {
            CommonPlane.SetActive(false);
            canClick = true;
            CommonVideo.Stop();
            aniMiao.SetBool("Miao", true);
            Debug.Log("MiaoExit猫");
        }
        else if (name == "TuExit")
        {
            CommonPlane.SetActive(false);
            CommonVideo.Stop();
            canClick = true;
            aniTu.SetBool("Tu", true);
            Debug.Log("TuExit兔");
        }
        else if (name == "ShaPiExit")
        {
            CommonVideo.Stop();
            canClick = true;
            aniShapi.SetBool("Shapi", true);
            CommonPlane.SetActive(false);
            Debug.Log("ShaPiExit沙皮");
        }
        else if (name == "ZhuExit")
        {
            CommonVideo.Stop();
            canClick = true;
            aniZhu.SetBool("Zhu", true);
            CommonPlane.SetActive(false);
            Debug.Log("ZhuExit猪");
        }
        // An exit ends a clip that is opening or playing: its timer stops, so the clip neither
        // restarts hidden nor counts later, and it counts now.
        if (name.EndsWith("Exit") && (isOpen || isPlayingAtPos))
        {
            isOpen = false;
            isPlayingAtPos = false;
            audBg.volume = 0.5f;
            time++;
            IsPlayAgain(time);
        }
    }

    /// <summary>
    /// Removes all four ready handlers before one is added on a tap, so handlers never pile up
    /// across taps; removing a handler that is not attached does nothing.
    /// </summary>
    void ClearEvent()
    {
        CommonVideo.VideoReadyEvent -= MiaoPlayReady;
        CommonVideo.VideoReadyEvent -= ShapiPlayReady;
        CommonVideo.VideoReadyEvent -= TuPlayReady;
        CommonVideo.VideoReadyEvent -= ZhuPlayReady;
    }
    /// <summary>
    /// Handles three things per frame in order: the pending seek, the play timer, then a new tap.
    /// </summary>
    void Update()
    {
        if (isOpen)
        {
            // Seek is retried every frame until it returns true; only then does the segment play
            // and timing begin.
            if (CommonVideo.Seek(moviePosition))
            {
                MonoBehaviour.print("SEEkche\r\n                    nggong");
                CommonVideo.Play();
                isPlayingAtPos = true;
                isOpen = false;
            }

        }
        if (isPlayingAtPos)
        {
            timer += Time.deltaTime;
            // duration is compared in milliseconds: with duration 8000 the segment ends on the
            // first frame where timer exceeds 8 seconds.
            if (timer * 1000 > duration)//视频播放完
            {
                MonoBehaviour.print("视频播放完----------");
                timer = 0;
				audBg.volume = 0.5f;
				CommonVideo.Stop();
				CommonVideo.Close();
				canClick = true;
				// Which character was playing is not tracked here, so all four animator bools are
				// set to true.
				aniTu.SetBool("Tu", true);
				aniMiao.SetBool("Miao", true);
				aniShapi.SetBool("Shapi", true);
				aniZhu.SetBool("Zhu", true);
				time++;
				IsPlayAgain(time);
				CommonPlane.SetActive(false);
                isPlayingAtPos = false;
            }

        }

        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit))
            {
                // Every hit goes to ExitPlay first, so exit colliders are handled even though they
                // match none of the character names below.
                ExitPlay(hit.collider.name);
                if (hit.collider.name == "zhuxiaopang_01")
                {
                    Debug.Log("zhuxiaopang_01" + zhu);
                    // Requires taps unlocked and this character unlocked; the other three branches
                    // take the same steps for their own character.
                    if (canClick && zhu == false)
                    {
                        ClearEvent();
                        audBg.volume = 0.1f;

                        aniZhu.SetBool("Zhu", false);

                        // Reparents the shared plane to the tapped character and puts it 1 unit
                        // above that character's origin in its local space.
                        CommonPlane.transform.parent = hit.transform;
                        CommonPlane.transform.localPosition = new Vector3(0, 1f, 0f);
                        CommonVideo.VideoReadyEvent += ZhuPlayReady;
                        ClickZhu();
                        // Locks this character at once, before the ready event also sets the flag.
                        zhu = true;

                    }
                }
                else if (hit.collider.name == "shaxiaopi_01")
                {
                    Debug.Log("shaxiaopi01" + shapi);
                    if (canClick && shapi == false)
                    {
                        ClearEvent();

                        aniShapi.SetBool("Shapi", false);

                        audBg.volume = 0.1f;

                        CommonPlane.transform.parent = hit.transform;
                        CommonPlane.transform.localPosition = new Vector3(0, 1f, 0f);
                        CommonVideo.VideoReadyEvent += ShapiPlayReady;
                        ClickPi();
                        shapi = true;
                    }

                }
                else if (hit.collider.name == "tumeimei_01")
                {
                    Debug.Log("tumeimei_01" + tu);
                    if (canClick && tu == false)
                    {
                        ClearEvent();

                        aniTu.SetBool("Tu", false);


                        audBg.volume = 0.1f;
                        CommonPlane.transform.parent = hit.transform;
                        CommonPlane.transform.localPosition = new Vector3(0, 1f, 0f);
                        CommonVideo.VideoReadyEvent += TuPlayReady;
                        ClickTu();
                        tu = true;
                    }



                }
                else if (hit.collider.name == "miaoxiaomei_01")
                {
                    Debug.Log("miaoxiaomei_01" + miao);
                    if (canClick && miao == false)
                    {
                        ClearEvent();

                        aniMiao.SetBool("Miao", false);

                        audBg.volume = 0.1f;
                        CommonPlane.transform.parent = hit.transform;
                        CommonPlane.transform.localPosition = new Vector3(0, 1f, 0f);
                        CommonVideo.VideoReadyEvent += MiaoPlayReady;
                        ClickMiao();
                        miao = true;
                    }
                }
            }
        }
    }
}
