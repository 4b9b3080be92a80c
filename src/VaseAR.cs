/*
 * Runs a scripted AR scene. It starts with an intro tween and a spoken question, then opens a
 * recording window with timed fallbacks and waits for a tap on one named object. That tap starts a
 * chain of coroutines that play character animations, effects and voice clips, and the chain ends
 * by asking the UI to offer a replay. Control moves through Invoke timers and coroutines, while
 * the integer state tells Update which looping animation to keep playing and whether a tap
 * advances the story. Voice clips come from playVoice by fixed index through the VoiceManager
 * found in Awake. The object named "UIScreen(Clone)" is looked up by name each time and driven
 * with SendMessage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine.UI;
public class VaseAR : ARLogicBase
{

    /// <summary>
    /// Clips are picked by fixed index (0 to 12, 15 and 19 are used here), so the array must hold
    /// at least 20 entries or Awake fails on index 19.
    /// </summary>
    public AudioClip[] playVoice=new AudioClip[20];
    public GameObject Click;
    bool canClick = false;
    /// <summary>
    /// Values set in this class: 0 before the question, 1 while asking, 2 while recording, 3 while
    /// waiting for the tap, 4 while the run plays, -1 between coroutines, then 6 and 7 near the
    /// end.
    /// </summary>
    int state = 0;


    /// <summary>
    /// Set only in ReceiveVoice; while it is true, NoVoice stays silent, and EndRecord replays the
    /// reply.
    /// </summary>
    bool IsRecive = false;
    /// <summary>
    /// Local position of FixdedPosition captured in Awake; EndRecord, ShowAnimation3 and ResetAll
    /// move it back here after the temporary offsets.
    /// </summary>
    Vector3 CameraPos;

	public GameObject gunT;
	public GameObject gunG;
	public GameObject shaxiaopi;
    public GameObject zhuxiaopang;
    public GameObject water;
    public GameObject ball;
    public GameObject FixdedPosition;
	public GameObject StarEffect;

    public GameObject Rain;
    public GameObject HuaTong;
    public GameObject StarEffectBall;

    // Use this for initialization

    void Awake () {
        state = 0;

        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        // Clip 19 is the only clip played with these arguments; every other call passes 0 and
        // false.
        script.PlayAudioClip(this.playVoice[19], 1, true);
		StarEffect.SetActive (false);
		CameraPos = FixdedPosition.transform.localPosition;
        IsRecive = false;
        Click.SetActive(false);

		gunG.SetActive (false);
		gunT.SetActive (false);
        zhuxiaopang.SetActive(false);
        HuaTong.SetActive(false);
        StarEffectBall.SetActive(false);

    }
    void Start()
    {
        state = 0;
        
        canClick =false;
        Click.SetActive(false);
        Rain.SetActive(false);
        water.SetActive(false);
        //动画开始时 开屏动画
        this.transform.localPosition = new Vector3(0, -0.1f, 0);
        this.transform.localScale = new Vector3(1, 0.1f, 1);
        // Starting at y = -0.1 with a Y scale of 0.1, both tweens reach y = 0 and scale 1 within
        // one second, so the model rises and stretches into place.
        this.transform.DOLocalMoveY(0, 1f).SetEase(Ease.OutCubic);
        this.transform.DOScaleY(1, 1f).SetEase(Ease.OutCubic);

        //宋瓷鹅颈来自哪朝哪代？
        shaxiaopi.transform.localScale = new Vector3(1, 0.1f, 1);
        shaxiaopi.transform.DOScaleY(1, 1f).SetEase(Ease.OutCubic);

        GetComponent<Animation>().Play("fk11_talk01");
        // The question starts 2.1 s after the intro, once the one-second tweens have finished.
        Invoke("Question",2.1f);
    }
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // The parent's MoveModelToCamera is optional; without it only the base fix is applied.
        MoveModelToCamera moveModelToCamera=transform.parent.GetComponent<MoveModelToCamera>();
        if(moveModelToCamera)
        {
            moveModelToCamera.SetFix(fix);
        }
    }
    bool SpeakIsOver = false;
    float timer = 0;
	// Update is called once per frame
	void Update () {
        // EndRecord raises SpeakIsOver; five seconds later (about 300 frames at 60 fps) the hint
        // appears and taps are accepted again.
        if (SpeakIsOver)
        {
            timer += Time.deltaTime;
            if(timer>5)
            {
                Click.SetActive(true);
                timer = 0;
				SpeakIsOver =false;
                canClick =true;
            }
        }

        switch (state)
        {
            case 1:
                if (!GetComponent<Animation>().IsPlaying("fk11_talk01"))
                {
                    // Each time the talk clip stops, the model is posed at 2.5 s of that clip
                    // before the clip is played again, so it keeps talking while state is 1.
                    AnimationReset("fk11_talk01", 2.5f);
                    GetComponent<Animation>().Play("fk11_talk01");
                }
                break;
            case 2:
                // Once the one-shot give01 has finished, give02 is replayed for as long as state
                // stays 2.
                if (!GetComponent<Animation>().IsPlaying("fk11_give01"))
                {
                    GetComponent<Animation>().Play("fk11_give02");
                }
                break;
            case 3:
                break;

            case 4:
                if (!shaxiaopi.GetComponent<Animation>().IsPlaying("fk11_run"))
                {
                    shaxiaopi.GetComponent<Animation>().Play("fk11_run");
                }
                break;

            case 5:
                if (!shaxiaopi.GetComponent<Animation>().IsPlaying("fk11_talk"))
                {
                    shaxiaopi.GetComponent<Animation>().Play("fk11_talk");
                }			
                break;
            case 6:
                if (!shaxiaopi.GetComponent<Animation>().IsPlaying("fk11_talk"))
                {
                    shaxiaopi.GetComponent<Animation>().Play("fk11_talk");
                }
                break;
            default:
                break;
        }
        

        // Runs after the switch for every state, so shaxiaopi falls back to idle whenever none of
        // its clips is playing.
        if (!shaxiaopi.GetComponent<Animation>().isPlaying)
        {
            shaxiaopi.GetComponent<Animation>().Play("fk11_idel01");
        }

        if (canClick)
		{
            if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                // The ray uses Input.mousePosition for both mouse clicks and ended touches.
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    // Called on any hit, before the name check, so during recording a tap on
                    // anything can trigger the no-voice prompt.
                    NoVoice();                  

                    if (hit.transform.name == "tumeimei_01")
                    {
						// A tap on this object does something only in state 3, after the recording
						// has ended and the five-second delay has passed.
						if (state == 3)
						{
							Click.SetActive(false);
                            canClick = false;
							StartCoroutine("ShowAnimation1");
						}
                       
                    }
                }

            }
        }



    }

    void NoVoice()
    {
        // Also scheduled 30 s into recording; it acts only while recording and only if no voice
        // has been received.
        if (state == 2 && !IsRecive)
        {
            script.PlayAudioClip(playVoice[1], 0, false);
			//没有语音时 触发技能
			GameObject uiScreen = GameObject.Find ("UIScreen(Clone)");
			if (uiScreen) {
				uiScreen.SendMessage ("Skill2", true);
			}
        }
    }

    void ReceiveVoice()
    {
        IsRecive = true;
        script.PlayAudioClip(playVoice[2],0,false);
		GetComponent<Animation>().Play("fa04_talk01");
    }

	void PlayParticle(GameObject se)
	{
		// Activating the object plays its particles the first time; if it is already active, the
		// system is stopped and restarted.
		if (!se.activeSelf)
		{
			se.SetActive(true);
		} 
		else
		{
			se.GetComponent<ParticleSystem>().Stop();
			se.GetComponent<ParticleSystem>().Play();
		}
	}
    public override void OnGameShow( )
    {
    
    }
    void EndRecord()
    {
        // Reached either 60 s into recording or at once through Skill; state 3 makes the next tap
        // on tumeimei_01 advance the story.
        state = 3;
		PlayParticle (StarEffect);
        HuaTong.SetActive(false);

		GameObject uiScreen= GameObject.Find ("UIScreen(Clone)");
		if (uiScreen) {
			uiScreen.SendMessage ("Skill2", false);
			uiScreen.SendMessage ("ProgressBar", false);
		}
		if(IsRecive)
		{
			ReceiveVoice();
		}
		FixdedPosition.transform.localPosition = CameraPos;
        AnimationReset("fk11_talk01", 2.5f);
        GetComponent<Animation>().Play("fk11_talk01");
		script.PlayAudioClip(playVoice[3], 0, false);
		SpeakIsOver = true;
        // canClick stays false until Update's five-second timer sets it again.
        canClick =false;
    }


    void Question()
    {
        // Clears every pending Invoke, including a Question already scheduled by ResetAll, so the
        // timers do not stack.
        CancelInvoke();
        state = 1;
        script.PlayAudioClip(playVoice[0],0,false);
        // The recording window opens 12 s after the question clip starts.
        Invoke("StartRecord", 12);
    }

    void StartRecord()
    {
        state = 2;
        canClick = true;
        HuaTong.SetActive(true);
		StarEffect.SetActive (true);
		FixdedPosition.transform.localPosition = new Vector3(0, 0.7f, -1);
        GetComponent<Animation>().Play("fk11_give01");


		GameObject uiScreen= GameObject.Find ("UIScreen(Clone)");

		if (uiScreen) {
			uiScreen.SendMessage ("ProgressBar", true);
		}
        // Measured from StartRecord: the no-voice prompt at 30 s, the warning clip at 54 s and
        // EndRecord at 60 s.
        Invoke("NoVoice", 30);
        Invoke("EndRecord",60f);
		Invoke ("TimeDown",54);
    }

	void TimeDown ()
	{
		script.PlayAudioClip (playVoice [15], 0, false);
	}

    /// <summary>
    /// Takes 1 + 2 + 6 = 9 s; setting state to -1 stops Update from looping the run before
    /// ShowAnimation2 starts.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        Click.SetActive(false);

        yield return new WaitForSeconds(1f);
        script.PlayAudioClip(playVoice[5], 0, false);
        AnimationReset("fk11_talk01", 2.5f);
        GetComponent<Animation>().Play("fk11_talk01");
        yield return new WaitForSeconds(2);
        state = 4;
        shaxiaopi.GetComponent<Animation>().Play("fk11_run");
        yield return new WaitForSeconds(6);
        state = -1;
        StartCoroutine("ShowAnimation2");
        yield break;
    }
    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(1f);
        AnimationReset("fk11_talk01", 2.5f);
        GetComponent<Animation>().Play("fk11_talk01");
        script.PlayAudioClip(playVoice[6], 0, false);
		// Moves FixdedPosition to a fixed offset during this sequence; ShowAnimation3 moves it
		// back to CameraPos.
		FixdedPosition.transform.localPosition = new Vector3 (1.62f,1.05f,-2.138f);
        yield return new WaitForSeconds(3);
        zhuxiaopang.SetActive(true);
        // zhuxiaopang starts squashed to a Y scale of 0.1 and rises 0.324 units while growing to
        // full height.
        zhuxiaopang.transform.localPosition = new Vector3(-2.26505f, -0.324f,0);
        zhuxiaopang.transform.localScale = new Vector3(1, 0.1f, 1);
        zhuxiaopang.transform.DOLocalMoveY(0, 1f).SetEase(Ease.OutCubic);
        zhuxiaopang.transform.DOScaleY(1, 1f).SetEase(Ease.OutCubic);
        yield return new WaitForSeconds(1);
		gunG.SetActive (true);
        zhuxiaopang.GetComponent<Animation>().Play("ar11_sheji");
        yield return new WaitForSeconds(0.2f);
        script.PlayAudioClip(playVoice[12], 0, false);
        water.SetActive(true);
        yield return new WaitForSeconds(2);
        water.SetActive(false);
        script.PlayAudioClip(playVoice[8], 0, false);
        // The shrink tween hides zhuxiaopang when it reaches zero; its next appearance sets
        // localScale again before growing.
        zhuxiaopang.transform.DOScale(Vector3.zero, 1f).OnComplete(()=> { zhuxiaopang.SetActive(false); });
        gunG.SetActive(false);
        PlayParticle(StarEffectBall);
        StartCoroutine("ShowAnimation3");
        yield break;
    }
    /// <summary>
    /// After 1 + 3 + 1 = 5 s, Rain starts and EndGame is scheduled 7 s later. State 7 has no case
    /// in Update, so the talk clip is not restarted after it ends.
    /// </summary>
    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1f);
        FixdedPosition.transform.localPosition = CameraPos;
        script.PlayAudioClip(playVoice[7], 0, false);
        AnimationReset("fk11_talk01", 2.5f);
        GetComponent<Animation>().Play("fk11_talk01");
        yield return new WaitForSeconds(3);
        state = 6;
        shaxiaopi.GetComponent<Animation>().Play("fk11_talk");
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(playVoice[11], 0, false);
        Rain.SetActive(true);
        script.PlayAudioClip(playVoice[10], 0, false);
        Invoke("EndGame", 7);
        state = 7;
    }
    /// <summary>
    /// Enabling the state, sampling it and then disabling it applies the pose at the given time
    /// without letting the clip advance.
    /// </summary>
    void AnimationReset(string name,float time)
    {
        GetComponent<Animation>()[name].time = time;
        GetComponent<Animation>()[name].enabled = true;
        GetComponent<Animation>().Sample();
        GetComponent<Animation>()[name].enabled = false;
    }

    void EndGame()
    {
        // Stops every pending timer and coroutine so no part of the sequence runs after the replay
        // offer.
        CancelInvoke();
        StopAllCoroutines();
        Rain.SetActive(false);
        script.PlayAudioClip(playVoice[9], 0, false);

        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("ReGame", true);
        }

    }
    //技能2跳过语音播放
    public override void Skill()
    {
        EndRecord();
        // Removes the NoVoice, TimeDown and EndRecord calls still pending from StartRecord, so
        // recording does not end a second time.
        CancelInvoke();
    }

    //重置
    public override void ResetAll()
    {
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("ReGame", false);
        }
        Click.SetActive(false);
        StarEffect.SetActive(false);

        FixdedPosition.transform.localPosition = CameraPos;
        state = 0;

        canClick = false;
        Rain.SetActive(false);
        water.SetActive(false);
        HuaTong.SetActive(false);
        StarEffectBall.SetActive(false);
        GetComponent<Animation>().Play("fk11_talk01");
        // The restart goes through Question, whose CancelInvoke clears any timers still pending
        // when it runs.
        Invoke("Question", 2.1f);
        IsRecive = false;
    }
}
