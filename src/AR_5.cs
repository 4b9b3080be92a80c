/*
 * Drives an AR scene in stages tracked by State. An intro voice line plays, then two story tiles
 * each play their own segment of one shared video. After both segments a panel appears, and tapped
 * choices slide into two result slots. Update polls the video timer, the voice player and the
 * mouse every frame, and Invoke schedules the timed steps. Wrong choices slide back to where they
 * started. Once both slots hold RightSel1 and RightSel2, the wrong pieces shrink into RecycleBin
 * and Cat_Obj is swapped for Cat_Obj2. ResetAll puts every piece and flag back to the state Start
 * leaves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using EasyAR;

public class AR_5 : ARLogicBase
{

    public GameObject ImageTarget;
    public GameObject CommonPlane;
    public GameObject QiaoSiPlane;
    public GameObject ResultPlane1;
    public GameObject ResultPlane2;
    public GameObject Story1;
    public GameObject Story2;
    public GameObject RightSel1;
    public GameObject RightSel2;
    public GameObject Cat_Obj;
    public GameObject Cat_Obj2;
    public GameObject Wrong1;
    public GameObject Wrong2;
    public GameObject RecycleBin;
    public GameObject Effect1;
    public GameObject Effect2;
    public GameObject Effect3;
    public GameObject Effect4;
    public GameObject StoryClick1;
    public GameObject StoryClick2;

    /// <summary>
    /// Indexed directly, so it needs at least 12 entries: 0 is the intro, 1 follows both stories,
    /// 2, 4, 5 and 7 belong to Sel1–Sel4, 3 follows two right choices, 8 and 9 cover the change, 10
    /// is the looping clip started with argument 1, and 11 is the last line.
    /// </summary>
    public AudioClip[] clips;
    private VideoPlayerBaseBehaviour CommonVideo;
    private bool CanClick = false;
    /// <summary>
    /// 0 at start, 1 while a story segment plays, 2 once both segments are done, 3 when both slots
    /// are right, 4 while the change voice plays, 5 after the model swap, and 6 at the end.
    /// </summary>
    private int State;
    /// <summary>
    /// Counts slots that are filled or being filled, from 0 to 2; a wrong choice gives its slot
    /// back.
    /// </summary>
    private int SelNum;
    /// <summary>
    /// True from PlayVideo until the segment ends, and every tap is ignored meanwhile.
    /// </summary>
    private bool isPlayer;
    /// <summary>
    /// Set once clips[3] starts; it makes the State 3 block call Obj1Trans exactly once.
    /// </summary>
    private bool ToChange = false;
    private ArrayList rightObj;
    /// <summary>
    /// Set after Open; Update retries Seek each frame until it succeeds, then clears this.
    /// </summary>
    private bool isOpen = false;
    /// <summary>
    /// Seconds since the segment started playing, compared against duration in milliseconds.
    /// </summary>
    private float timer = 0;
    private GetMovieData MovieData = new GetMovieData();
    private bool isPlayingAtPos = false;
    private string arName;
    private Vector3 PreScale;
    private Vector3[] WrongPrePos = new Vector3[2];
    /// <summary>
    /// Keyed by GameObject name, so each choice needs a unique name for ResetAll to find it again.
    /// </summary>
    private Dictionary<string, Vector3> oldPos = new Dictionary<string, Vector3>();
    /// <summary>
    /// Lets only one choice tween at a time; cleared when a right choice lands or a wrong one is
    /// back home.
    /// </summary>
    private bool isMove = false;
    private bool bothAreRight = false;

    void Awake()
    {
        // Falls back to the children robot_01 and robot_02 when these are not assigned in the
        // inspector.
        if (Cat_Obj == null)
            Cat_Obj = transform.Find("robot_01").gameObject;
        if (Cat_Obj2 == null)
            Cat_Obj2 = transform.Find("robot_02").gameObject;
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
    }
    // Use this for initialization
    void Start()
    {
        WrongPrePos[0] = Wrong1.transform.parent.localPosition;
        WrongPrePos[1] = Wrong2.transform.parent.localPosition;
        PreScale = Wrong1.transform.parent.localScale;
        CommonVideo = CommonPlane.GetComponent<VideoPlayerBaseBehaviour>();
        // Drops the last seven characters of the target's name, so a 12-character name keeps its
        // first 5. The name must have at least 7 characters or Substring throws.
        arName = ImageTarget.name.Substring(0, ImageTarget.name.Length - 7);
        CommonVideo.Path = Application.persistentDataPath + "/AR/" + arName + ".mp4";
        CommonVideo.Storage = StorageType.Absolute;
        CommonPlane.SetActive(false);
        QiaoSiPlane.SetActive(false);
        Wrong1.SetActive(false);
        Wrong2.SetActive(false);
        StoryClick1.SetActive(false);
        StoryClick2.SetActive(false);
        SelNum = 0;
        State = 0;
        isPlayer = false;
        rightObj = new ArrayList();
        Effect1.SetActive(false);
        Effect2.SetActive(false);
        Effect3.SetActive(false);
        Effect4.SetActive(false);
        Story1.SetActive(true);
        Story2.SetActive(true);

        PlayVoice(clips[0]);
        Cat_Obj2.SetActive(false);
        Cat_Obj.GetComponent<Animation>().Play("talk_01");
        // Taps stay disabled until the intro voice has had time to finish, and then StoryPlay
        // enables them.
        Invoke("StoryPlay", clips[0].length);
        script.PlayAudioClip(clips[10], 1, true);
    }
    void StoryPlay() {
        CanClick = true;
        StoryClick1.SetActive(true);
        StoryClick2.SetActive(true);
        Cat_Obj.GetComponent<Animation>().Play("idel_01");
    }
    // Update is called once per frame
    void Update()
    {
        // Seek can fail while the file is still opening, so this check repeats on later frames.
        if (isOpen && CommonVideo.Seek(moviePosition))
        {
            CommonVideo.Play();
            isPlayingAtPos = true;
            isOpen = false;
        }
        if (isPlayingAtPos)
        {
            timer += Time.deltaTime;
            // duration is in milliseconds, so a duration of 15000 ends the segment once timer
            // passes 15 seconds.
            if (timer * 1000 > duration)
            {
                timer = 0;
                CommonVideo.Stop();
                CommonVideo.Close();
                isPlayingAtPos = false;
                isPlayer = false;
                // Both markers are hidden only after both tiles have been tapped, so the panel
                // appears after the second segment, whichever order the tiles were tapped in.
                if (!StoryClick1.activeSelf && !StoryClick2.activeSelf) {
                    QiaoSiPlane.SetActive(true);
                    PlayVoice(clips[1]);
                    State = 2;
                    Cat_Obj.GetComponent<Animation>().Play("talk_01");
                }
                script.PlayAudioClip(clips[10], 1, true);
                print("PlayVideo End ");
                CommonPlane.SetActive(false);
            }
        }
        // Returns the model to idle once the State 1 animation stops, while a segment is still
        // playing.
        if (!Cat_Obj.GetComponent<Animation>().IsPlaying("tuoju_01") && State == 1)
            Cat_Obj.GetComponent<Animation>().Play("idel_01");
        if (!script.IsPlaying(0) && State==2)
            Cat_Obj.GetComponent<Animation>().Play("idel_01");

        #region 点击事件
        if (Input.GetMouseButtonDown(0))
        {
            // Once both slots are filled, taps do nothing until ResetAll sets SelNum back to 0.
            if (SelNum == 2) return;
            if (isPlayer)
            {
                return;
            }
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // CanClick stays false until StoryPlay runs, so taps during the intro voice are
            // ignored.
            if (Physics.Raycast(ray, out hit) && CanClick)
            {
                print(hit.collider.name);
                if (hit.collider.gameObject == Story1)
                {
                    StoryClick1.SetActive(false);
                    Effect1.SetActive(true);
                    PlayVideo(1);
                }
                else if (hit.collider.gameObject == Story2) {
                    StoryClick2.SetActive(false);
                    Effect2.SetActive(true);
                    PlayVideo(2);
                }
                else if (hit.collider.name == "Sel1")
                {
                    PlayVoice(clips[2]);
                    MoveSel(hit.collider.gameObject);
                }
                else if (hit.collider.name == "Sel2")
                {
                    PlayVoice(clips[4]);
                    MoveSel(hit.collider.gameObject);
                }
                else if (hit.collider.name == "Sel3")
                {
                    PlayVoice(clips[5]);
                    MoveSel(hit.collider.gameObject);
                }
                else if (hit.collider.name == "Sel4")
                {
                    PlayVoice(clips[7]);
                    MoveSel(hit.collider.gameObject);
                }
            }
        }
        #endregion
        #region 当两者都正确
        // Waits until the last choice's voice line is silent before clips[3] plays, so the two
        // lines don't overlap.
        if (bothAreRight && !script.IsPlaying(0))
        {
            PlayVoice(clips[3]);
            bothAreRight = false;
            ToChange = true;
        }
        #endregion

        #region 正确之后的操作
        // Runs only after clips[3] has finished. Obj1Trans clears ToChange and moves State to 4,
        // so the change starts once.
        if (!script.IsPlaying(0) && State == 3)
        {
            if (ToChange) Obj1Trans();
        }
        #endregion

        #region 本体转完颜色之后
        // State 5 is set by ShowObj2 together with clips[9]; this waits for that line to finish,
        // then moves to 6 so it fires once.
        if (!script.IsPlaying(0) && State == 5)
        {
            GameObject obj = GameObject.Find("UIScreen(Clone)");
            if(obj)
            {
                obj.SendMessage("ReGame", true);//修改按钮
            }
            PlayVoice(clips[11]);
            State = 6;
        }
        #endregion
    }

    #region 进出ar
    /// <summary>
    /// 进入AR
    /// </summary>
    public override void OnGameShow()
    {
        // On entering AR, the scene's light named "Directional light" is switched off.
        Light light = GameObject.Find("Directional light").GetComponent<Light>();
        if (light != null)
            light.enabled = false;
    }

    /// <summary>
    /// 离开AR
    /// </summary>
    public override void OnGameHide()
    {
    }
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // Fixed mode turns the model to (0, 0, 180) and lifts it to local Y 0.207; unfixed mode
        // turns it back to (-90, 0, 180) at Y 0. Both tweens take 0.1 seconds.
        if (fix)
        {
            gameObject.transform.DOLocalRotate(new Vector3(0, 0, 180), 0.1f);
            gameObject.transform.DOLocalMoveY(0.207f, 0.1f);
        }
        else
        {
            gameObject.transform.DOLocalRotate(new Vector3(-90, 0, 180), 0.1f);
            gameObject.transform.DOLocalMoveY(0f, 0.1f);
        }
        // The fix state is also passed on to a MoveToTarget on the parent, when one is present.
        MoveToTarget moveToTarget = transform.parent.GetComponent<MoveToTarget>();
        if (moveToTarget)
        {
            moveToTarget.SetFix(fix);
        }
    }


    /// <summary>
    /// 重置
    /// </summary>
    public override void ResetAll()
    {
        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            obj.SendMessage("ReGame", false);//修改按钮
        }

        // Drops the pending StoryPlay and the transformation's ShowObj1/ShowObj2.
        CancelInvoke();
        SelNum = 0;
        State = 0;
        isPlayer = false;
        CanClick = false;
        isMove = false;
        // A story clip still opening or playing is stopped and the looping clip comes back, as
        // at the end of a clip.
        isOpen = false;
        isPlayingAtPos = false;
        CommonVideo.Stop();
        CommonVideo.Close();
        script.PlayAudioClip(clips[10], 1, true);
        // Hides the Check marker that SelMoveEnd showed on each right choice, then forgets them so
        // they can be chosen again.
        foreach (GameObject right in rightObj)
            right.transform.FindChild("Check").gameObject.SetActive(false);
        rightObj.Clear();
        PlayVoice(clips[0]);

        // Only choices that have moved at least once were recorded in oldPos, so only those are
        // put back, their moves stopped and a wrong one's child 0 hidden; a name that Find cannot
        // match is skipped.
        foreach (KeyValuePair<string, Vector3> data in oldPos)
        {
            GameObject choice = GameObject.Find(data.Key);
            if (choice != null)
            {
                choice.transform.DORewind();
                choice.transform.localPosition = data.Value;
                if (choice != RightSel1 && choice != RightSel2)
                    choice.transform.GetChild(0).gameObject.SetActive(false);
            }
        }
        // Undoes the shrink-into-bin tweens; both parents get the scale that Start recorded from
        // Wrong1's parent.
        Wrong1.transform.parent.localPosition = WrongPrePos[0];
        Wrong2.transform.parent.localPosition = WrongPrePos[1];
        Wrong2.transform.parent.localScale = PreScale;
        Wrong1.transform.parent.localScale = PreScale;
        CommonPlane.SetActive(false);
        QiaoSiPlane.SetActive(false);
        Wrong1.SetActive(false);
        Wrong2.SetActive(false);

        Cat_Obj.SetActive(true);
        Cat_Obj2.SetActive(false);
        Effect1.SetActive(false);
        Effect2.SetActive(false);
        Effect3.SetActive(false);
        Effect4.SetActive(false);
        Story1.SetActive(true);
        Story2.SetActive(true);
        Cat_Obj.GetComponent<Animation>().Play("talk_01");
        // Taps stay off (CanClick false above) until the intro voice has had time to play again.
        Invoke("StoryPlay", clips[0].length);
    }
    #endregion

    #region 播放视频
    /// <summary>
    /// kind 1 plays the segment stored under "arin" and kind 2 the one under "arout". Both fill the
    /// inherited moviePosition and duration, which Update uses to seek and to time the stop.
    /// </summary>
    void PlayVideo(int kind)
    {
        if (isPlayer) return;
        CommonPlane.SetActive(true);
        if (kind == 1)
        {
            Story1.SetActive(false);
            MovieData.GetData(GetMovieData.Jsoncontent, arName + ".mp4", "arin",
            out moviePosition, out duration);
        }
        else if (kind == 2) {
            Story2.SetActive(false);
            MovieData.GetData(GetMovieData.Jsoncontent, arName + ".mp4", "arout",
            out moviePosition, out duration);
        }
        
        // Open only starts loading; Update performs the seek and Play once isOpen is set.
        CommonVideo.Open();
        isOpen = true;
        timer = 0;
        isPlayer = true;
        print("PlayVideo: " + arName + " ; " + moviePosition + " ; " + duration);
        State = 1;
        Cat_Obj.GetComponent<Animation>().Play("tuoju_01");
        // Silences the looping background clip (argument 1) while the video plays; the end of the
        // segment restarts it.
        script.Stop(1);
    }

    /// <summary>
    /// Has an event-handler signature and repeats the end-of-segment steps in Update, apart from
    /// the timer, Stop and Close.
    /// </summary>
    void PlayEnd(object sender, System.EventArgs e)
    {
        isPlayer = false;
        if (!StoryClick1.activeSelf && !StoryClick2.activeSelf)
        {
            QiaoSiPlane.SetActive(true);
            PlayVoice(clips[1]);
            State = 2;
            Cat_Obj.GetComponent<Animation>().Play("talk_01");
        }
        script.PlayAudioClip(clips[10], 1, true);
        print("PlayVideo End ");
        CommonPlane.SetActive(false);
    }
    #endregion
    #region 其他函数

    /// <summary>
    /// Stores a choice's position before it moves. A wrong choice is always back at its recorded
    /// spot before isMove clears, and right choices never move again, so the stored value stays the
    /// starting position.
    /// </summary>
    void AddOldPos(string oldName, Vector3 pos)
    {
        if (!oldPos.ContainsKey(oldName))
        {//determine whether contains the key
            oldPos.Add(oldName, pos);
        }
        else
        {
            oldPos[oldName] = pos;
        }
    }
    /// <summary>
    /// A choice already in rightObj is ignored. Any other choice slides to the next free slot, and
    /// SelMoveEnd decides on arrival whether it stays.
    /// </summary>
    void MoveSel(GameObject sel)
    {
        if (isMove) return;
        isMove = true;
        Vector3 pos = new Vector3();
        //判断是不是对的
        foreach (GameObject obj in rightObj)
        {
            if (obj == sel)
            {
                isMove = false;
                return;
            }
        }

        // Update blocks taps at SelNum 2, so only 0 or 1 reaches here.
        if (SelNum == 0)
            pos = ResultPlane1.transform.localPosition;
        else if (SelNum == 1)
            pos = ResultPlane2.transform.localPosition;
        AddOldPos(sel.name, sel.transform.localPosition);
        sel.transform.DOLocalMove(pos, 0.5f).OnComplete(() =>
        {
            SelMoveEnd(sel);
        });
        // Counted now, not on arrival, so the next choice aims at the second slot. For example, a
        // right pick leaves SelNum at 1, and a wrong second pick goes to 2 and then drops back to
        // 1.
        SelNum++;
        Cat_Obj.GetComponent<Animation>().Play("talk_01");

    }


    void SelMoveEnd(GameObject sel)
    {
        if (sel != RightSel1 && sel != RightSel2)
        {
            // A wrong choice slides back to where it was recorded and its slot is freed; child 0
            // is shown and taps move choices again once it arrives.
            sel.transform.DOLocalMove(oldPos[sel.name], 0.5f).OnComplete(() =>
             {
                 sel.transform.GetChild(0).gameObject.SetActive(true);
                 isMove = false;
             });
            SelNum--;
        }
        else
        {//正确
            isMove = false;
            sel.transform.FindChild("Check").gameObject.SetActive(true);
            rightObj.Add(sel);
            // Wrong picks give their slot back, so SelNum reaches 2 here only when both slots hold
            // right choices.
            if (SelNum == 2)
            {
                //所有的操作都完成了
                State = 3;
                Cat_Obj.GetComponent<Animation>().Play("talk_01");
                bothAreRight = true;
                //错误线消失
                Wrong1.SetActive(true);
                Wrong2.SetActive(true);
                // The wrong pieces' parents glide to RecycleBin while scaling to zero over 2
                // seconds; ResetAll restores them from WrongPrePos and PreScale.
                Wrong1.transform.parent.DOLocalMove(RecycleBin.transform.localPosition, 2);
                Wrong1.transform.parent.DOScale(Vector3.zero, 2);
                Wrong2.transform.parent.DOLocalMove(RecycleBin.transform.localPosition, 2);
                Wrong2.transform.parent.DOScale(Vector3.zero, 2);
            }
        }
    }
    void Obj1Trans()
    {
        ToChange = false;
        State = 4;
        PlayVoice(clips[8]);
        // ShowObj1 runs 9 seconds later, and ShowObj2 follows one second after that.
        Invoke("ShowObj1", 8 + 1);
    }
    void ShowObj1()
    {
        Cat_Obj.GetComponent<Animation>().Play("bianshen_01");
        Invoke("ShowObj2", 1);
    }
    void ShowObj2()
    {
        PlayVoice(clips[9]);
        State = 5;
        Cat_Obj.SetActive(false);
        Cat_Obj2.SetActive(true);
        // The change animation plays first, and the queued idle follows once it ends.
        Cat_Obj2.GetComponent<Animation>().Play("bianshen_01");
        Cat_Obj2.GetComponent<Animation>().PlayQueued("bianshen_idel01");
    }
    #endregion
}
