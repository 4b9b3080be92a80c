/*
 * Runs one timed AR scene: the model rises into place, plays an intro and a question, opens a
 * 60-second recording window, then waits for a tap on the model to play a fixed animation sequence
 * and end the round. Progress is kept in index (0 waiting, 1 tapped while recording, 2 reply
 * playing or ring shown, 3 sequence running), together with canClick and isSpeaking, which Update
 * reads every frame. Stages are chained by Invoke timers and coroutines started by name.
 * CancelInvoke in Skill, EndGame and ResetAll drops any timer still pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class AR02_07IFindYou : ARLogicBase
{
    public GameObject Ring;
    /// <summary>
    /// Awake reads clips[8] and NoVoice reads clips[9], so the array needs at least ten entries.
    /// </summary>
    public AudioClip[] clips;
    //奶奶
    private Animation DaWeiLang;
    private GameObject NewModel;
    private Transform FixedPostion;
    private Vector3 PreFixedPos;

    public GameObject huaTong;
    private GameObject[] objs;
    public GameObject[] toys;
    private GameObject pic;
    private GameObject oldMan;

    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(clips[8], 1, true);
        DaWeiLang = transform.Find("fk12_01").GetComponent<Animation>();
        // Every direct child of the animated object is kept, so Question can hide all but three
        // and ResetAll can show them all again.
        objs = new GameObject[DaWeiLang.transform.childCount];
        for(int i = 0; i < objs.Length; i++)
        {
            objs[i] = DaWeiLang.transform.GetChild(i).gameObject;
        }
        NewModel = transform.Find("fk02_07").gameObject;
        oldMan = NewModel.transform.Find("fk02_07_oldman").gameObject;
        pic = transform.Find("pic").gameObject;
        Ring.SetActive(false);
        // The grandparent must have a child with exactly this name, or the next line throws; its
        // start position is saved so ResetAll can undo the move made in ShowAnimation1.
        FixedPostion = transform.parent.parent.Find("FixdedPosition");
        PreFixedPos = FixedPostion.localPosition;
    }

     bool canClick = false;
     bool isSpeaking = false;
     int index = 0;
    
	void Start () {
        huaTong.SetActive(false);
        NewModel.SetActive(false);
        canClick = false;
        Ring.SetActive(false);
        pic.SetActive(false);
        // The scene starts 0.1 below its place and squashed to a tenth of its height; both tweens
        // run for 1 s with OutBack, so it overshoots slightly before settling at y 0 and full
        // height.
        transform.localPosition = new Vector3(0f, -0.1f, 0f);
        transform.localScale = new Vector3(1f, 0.1f, 1f);
        transform.DOLocalMoveY(0f, 1f).SetEase(Ease.OutBack);
        transform.DOScaleY(1f, 1f).SetEase(Ease.OutBack);
        DaWeiLang.Play("eat");
        Invoke("Question", 5.4f);
    }

    void Question()
    {
        // Only children 0 to 2 stay visible, so objs must hold at least three entries.
        for (int i = 0; i < objs.Length; i++)
        {
            objs[i].SetActive(false);
        }
        objs[0].SetActive(true);
        objs[1].SetActive(true);
        objs[2].SetActive(true);
        //大尾狼
        DaWeiLang.Play("talk");
        script.PlayAudioClip(clips[0], 0, false);
        Invoke("StartRecord", 12.3f);
    }

    public void NoVoice()
    {
        script.PlayAudioClip(clips[9], 0, false);
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
            uiScreen.SendMessage("Skill2", true);
    }

    void StartRecord()
    {
        huaTong.SetActive(true);
        canClick = true;
        DaWeiLang.Play("fk12_dihuatong01");
        DaWeiLang.PlayQueued("fk12_dihuatong02");
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
            uiScreen.SendMessage("ProgressBar", true);
        // Counted from here, NoVoice prompts at 30 s, TimeDown warns at 54 s and EndRecord closes
        // at 60 s; an earlier Skill call cancels whichever timers are still pending.
        Invoke("NoVoice", 30f);
        Invoke("EndRecord", 60f);
        Invoke("TimeDown", 54f);
    }

    

    // Update is called once per frame
    void Update () {
        if(isSpeaking)
        {
            // isSpeaking is set by Skill, so this waits for the reply clip played with index 0 to
            // stop before showing the ring and re-enabling taps.
            if(!script.IsPlaying(0))
            {
                Ring.SetActive(true);
                isSpeaking = false;
                index = 2;
                canClick = true;
            }
        }

        if(Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if(Physics.Raycast(ray,out hit))
            {
                // Only a hit on an object named exactly "daweilang_01" counts, and only while
                // canClick is true, which is during recording or after the ring appears.
                if(hit.transform.name == "daweilang_01" && canClick)
                {
                    // A first tap during recording sends Skill2 to the UI and moves to 1, so later
                    // taps in the window do nothing until Skill sets index to 2.
                    if(index == 0)
                    {
                        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
                        if (uiScreen)
                            uiScreen.SendMessage("Skill2", true);
                        index = 1;
                    }

                    if(index == 2)
                    {
                        Ring.SetActive(false);
                        // With canClick false and index 3, further taps are ignored while the
                        // sequence plays.
                        canClick = false;
                        //点中飞环执行
                        StartCoroutine("ShowAnimation1");
                        index = 3;
                    }
                }
            }
        }
    }

    void TimeDown()
    {
        script.PlayAudioClip(clips[7], 0, false);
    }

    /// <summary>
    /// Reached only through the 60 s timer; it goes through the same path as a Skill call from
    /// outside.
    /// </summary>
    void EndRecord()
    {
        Skill();
    }

    //快来帮我找找我的新衣服在哪里吧
    IEnumerator ShowAnimation1()
    {
        yield return new WaitForSeconds(1f);
        script.PlayAudioClip(clips[3], 0, false);
        yield return new WaitForSeconds(3f);
        DaWeiLang.gameObject.SetActive(false);
        // The original model is hidden and the fixed point is moved before the second model is
        // shown; ResetAll restores both.
        FixedPostion.localPosition = new Vector3(2.283f, 1.05f, -2.138f);
        
        NewModel.SetActive(true);
        NewModel.GetComponent<Animator>().SetBool("toplay", true);
        oldMan.SetActive(false);
        StartCoroutine("ShowAnimation2");
    }
    //动画结束
    IEnumerator ShowAnimation2()
    {
        // The 4.5 s wait gives the "toplay" animation time to run before the toys are hidden and
        // pic is shown.
        yield return new WaitForSeconds(4.5f);
        script.PlayAudioClip(clips[4], 0, false);
        foreach (var item in toys)
        {
            item.SetActive(false);
        }
        pic.SetActive(true);
        yield return new WaitForSeconds(3F);
        StartCoroutine("ShowAnimation3");
    }

    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1f);
        script.PlayAudioClip(clips[5], 0, false);
        pic.SetActive(false);
        oldMan.SetActive(true);
        NewModel.GetComponent<Animator>().SetBool("toChanfu", true);
        NewModel.GetComponent<Animator>().SetBool("toplay", false);
        // From the tap, the sequence takes 1 + 3 + 4.5 + 3 + 1 + 3.1 = 15.6 s before EndGame runs.
        Invoke("EndGame", 3.1f);
    }

    void EndGame()
    {
        // Any leftover timers and coroutines are stopped before the closing clip plays and the UI
        // is told the round ended.
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(clips[6], 0, false);
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
            uiScreen.SendMessage("ReGame", true);
    }

    /// <summary>
    /// Closes the recording stage: hides the microphone UI, plays the reply clip[1], and sets
    /// isSpeaking and index 2 so that Update shows the ring when the reply ends. CancelInvoke comes
    /// last so it also removes the NoVoice, TimeDown and EndRecord timers.
    /// </summary>
    public override void Skill()
    {
        NewModel.GetComponent<Animator>().SetBool("toChanfu", false);
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("Skill2", false);
            uiScreen.SendMessage("ProgressBar", false);
        }
        huaTong.SetActive(false);
        isSpeaking = true;
        DaWeiLang.Play("fk12_dihuatong03");
        DaWeiLang.PlayQueued("talk");
        script.PlayAudioClip(clips[1], 0, false);
        canClick = false;
        index = 2;
        CancelInvoke();
    }

    //回到初始状态
    public override void ResetAll()
    {
        // Stops every pending stage first, so no old timer or coroutine fires into the restored
        // scene.
        CancelInvoke();
        StopAllCoroutines();
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
            uiScreen.SendMessage("ReGame", false);
        foreach (var item in toys)
        {
            item.SetActive(true);
        }
        index = 0;
        DaWeiLang.gameObject.SetActive(true);
        huaTong.SetActive(false);
        NewModel.SetActive(false);
        for(int i = 0; i < objs.Length; i++)
        {
            objs[i].SetActive(true);

        }
        Ring.SetActive(false);
        canClick = false;
        isSpeaking = false;
        oldMan.SetActive(true);
        FixedPostion.localPosition = PreFixedPos;
        DaWeiLang.Play("eat");
        // Restarts from the "eat" stage with the same 5.4 s delay as Start, but without the rise
        // tween.
        Invoke("Question", 5.4f);
    }

    public override void SetObjFix(bool fix)
    {
        // The base state is set first; the parent's MoveModelToCamera is updated only if the
        // parent has one.
        base.SetObjFix(fix);
        MoveModelToCamera moveModelToCamera = transform.parent.GetComponent<MoveModelToCamera>();
        if (moveModelToCamera)
        {
            moveModelToCamera.SetFix(fix);
        }
    }
}
