/*
 * Runs a timed AR scene. The character rises in and asks a question, then a 60-second recording
 * window opens with a microphone prop and a UI progress bar. After recording ends, by timer or
 * through Skill, a reply plays. Once track 0 falls silent, a ring appears, and a tap starts a
 * chain of three coroutines that swaps pictures and props before EndGame offers a replay. Invoke
 * timers, the canClick and isSpeaking flags and the index counter carry the state between Update
 * and the scheduled methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class AR02_09TheBabyIsLost : ARLogicBase
{

	public GameObject Ring;
	public AudioClip[] clips;
	public GameObject huaTong;
	bool canClick = false;     //判断人是否可点击
	bool isSpeaking = false;       //判断角色是否说话
	Animation TuMeiMei;
	GameObject footBall;
	GameObject tianXinMao;
	GameObject fangFengZheng;
	GameObject weiJin1, weiJin2, fengZheng;
	/// <summary>
	/// Tap step: 0 while recording is possible, 1 after a tap during recording, 2 once the reply
	/// has finished and the ring shows, 3 after the ending chain starts.
	/// </summary>
	int index = 0;
	GameObject pic;
	/// <summary>
	/// Anchor found as "FixdedPosition" under the grandparent; its local position is saved in Awake
	/// so ResetAll can restore it.
	/// </summary>
	Transform FixedPostion;
	Vector3 PreFixedPos;

	void Awake()
	{
		script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
		// Uses track 1, while every spoken line below uses track 0, which Update polls.
		script.PlayAudioClip(clips[9], 1, true);
		TuMeiMei = transform.Find("fk13_tumeimei").GetComponent<Animation>();
		footBall = TuMeiMei.transform.Find("Hedra01").gameObject;
		tianXinMao = transform.Find("fk02_09_tianxinmao").gameObject;
		fangFengZheng = transform.Find("fk02_09_tumeimei").gameObject;
		weiJin1 = fangFengZheng.transform.Find("fk02_09_weijin01").gameObject;
		weiJin2 = fangFengZheng.transform.Find("fk02_09_weijin02").gameObject;
		fengZheng = fangFengZheng.transform.Find("fk02_09_fengzheng").gameObject;
		pic = transform.Find("pic").gameObject;
		FixedPostion = transform.parent.parent.Find("FixdedPosition");
		PreFixedPos = FixedPostion.localPosition;
	}

	// Use this for initialization
	void Start()
	{
		huaTong.SetActive(false);
		canClick = false;
		Ring.SetActive(false);
		tianXinMao.SetActive(false);
		fangFengZheng.SetActive(false);
		pic.SetActive(false);
		// Starts flattened and 0.1 below rest, then both 1-second OutBack tweens raise it with a
		// slight overshoot.
		transform.localPosition = new Vector3(0, -0.1f, 0);
		transform.localScale = new Vector3(1, 0.1f, 1);
		transform.DOLocalMoveY(0f, 1f).SetEase(Ease.OutBack);
		transform.DOScaleY(1f, 1f).SetEase(Ease.OutBack);
		TuMeiMei.Play("chuchang");
		Invoke("Question", 2.7f);
	}

	void Question()
	{
		TuMeiMei.Play("talk");
		script.PlayAudioClip(clips[0], 0, false);
		Invoke("StartRecord", 13f);
	}

	// Update is called once per frame
	void Update()
	{
		if (isSpeaking)
		{
			// After EndRecord, the first frame in which track 0 is silent counts as the reply
			// ending: the ring shows and index 2 arms the ending chain.
			if (!script.IsPlaying(0))
			{
				Ring.SetActive(true);
				TuMeiMei.Play("fk13_tumeimei_idel01");
				footBall.SetActive(false);
				isSpeaking = false;
				canClick = true;
				index = 2;
			}
		}
		// Accepts a mouse press or the end of the first touch, but the ray is always built from
		// Input.mousePosition.
		if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit))
			{
				if (hit.transform.name == "tumeimei_01" && canClick)
				{
					// index 2 is tested first and becomes 3, so one tap never also runs the index
					// 0 branch, and later taps do nothing.
					if (index == 2)
					{
						Ring.SetActive(false);
						StartCoroutine("ShowAnimation1");
						index = 3;
					}
					// A tap during recording sends Skill2 once; index 1 blocks repeats until
					// ResetAll.
					if (index == 0)
					{
						GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
						if (uiScreen)
						{
							uiScreen.SendMessage("Skill2", true);
						}
						index = 1;
					}
				}
			}
		}
	}

	void StartRecord()
	{
		canClick = true;
		footBall.SetActive(false);
		huaTong.SetActive(true);
		TuMeiMei.Play("fk13_tumeimei_dihuatong01");
		TuMeiMei.PlayQueued("fk13_tumeimei_dihuatong02");
		GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
		if (uiScreen)
		{
			uiScreen.SendMessage("ProgressBar", true);
		}
		// Timers count from now: prompt at 30 s, countdown clip at 54 s, forced end at 60 s.
		Invoke("NoVoice", 30f);
		Invoke("EndRecord", 60f);
		Invoke("TimeDown", 54f);
	}

	public void NoVoice()
	{
		script.PlayAudioClip(clips[2], 0, false);
		GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
		if (uiScreen)
		{
			uiScreen.SendMessage("Skill2", true);
		}
	}

	void TimeDown()
	{
		script.PlayAudioClip(clips[8], 0, false);
	}

	void EndRecord()
	{
		GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
		if (uiScreen)
		{
			uiScreen.SendMessage("Skill2", false);
			uiScreen.SendMessage("ProgressBar", false);
		}
		huaTong.SetActive(false);
		canClick = false;
		TuMeiMei.Play("fk13_tumeimei_dihuatong03");
		TuMeiMei.PlayQueued("talk");
		footBall.SetActive(true);
		isSpeaking = true;
		script.PlayAudioClip(clips[1], 0, false);
		// Drops every pending Invoke, including the 30 s and 54 s timers when Skill ends recording
		// early.
		CancelInvoke();
	}

	/// <summary>
	/// ShowAnimation1, 2 and 3 run back to back, about 17 s from tap to EndGame (1+3+1, 3+3, 1+2,
	/// then 3).
	/// </summary>
	IEnumerator ShowAnimation1()
	{
		yield return new WaitForSeconds(1f);
		script.PlayAudioClip(clips[4], 0, false);
		TuMeiMei.Play("talk");
		footBall.SetActive(true);
		yield return new WaitForSeconds(3f);
		TuMeiMei.gameObject.SetActive(false);
		pic.SetActive(true);
		yield return new WaitForSeconds(1f);
		StartCoroutine("ShowAnimation2");
	}

	IEnumerator ShowAnimation2()
	{
		yield return new WaitForSeconds(3f);
		script.PlayAudioClip(clips[5], 0, false);
		pic.SetActive(false);
		tianXinMao.SetActive(true);
		yield return new WaitForSeconds(3f);
		StartCoroutine("ShowAnimation3");
	}
	IEnumerator ShowAnimation3()
	{
		yield return new WaitForSeconds(1f);
		script.PlayAudioClip(clips[6], 0, false);
		tianXinMao.SetActive(false);
		// fangFengZheng first shows only weiJin1; 2 s later it swaps to weiJin2 plus fengZheng.
		fangFengZheng.SetActive(true);
		weiJin1.SetActive(true);
		weiJin2.SetActive(false);
		fengZheng.SetActive(false);
		yield return new WaitForSeconds(2f);
		weiJin2.SetActive(true);
		fengZheng.SetActive(true);
		weiJin1.SetActive(false);
		Invoke("EndGame", 3f);
	}

	void EndGame()
	{
		// Clears leftover timers and coroutines before ReGame true asks the UI to offer a replay.
		CancelInvoke();
		StopAllCoroutines();
		script.PlayAudioClip(clips[7], 0, false);
		GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
		if (uiScreen)
		{
			uiScreen.SendMessage("ReGame", true);
		}
	}

	public override void Skill()
	{
		EndRecord();
	}

	/// <summary>
	/// Withdraws the replay offer, restores the character, ball, anchor and step counter, then
	/// replays the entrance with Start's 2.7 s delay.
	/// </summary>
	public override void ResetAll()
	{
		GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
		if (uiScreen)
		{
			uiScreen.SendMessage("ReGame", false);
		}
		TuMeiMei.gameObject.SetActive(true);
		footBall.SetActive(true);
		fangFengZheng.SetActive(false);
		Ring.SetActive(false);
		canClick = false;
		index = 0;
		FixedPostion.localPosition = PreFixedPos;
		TuMeiMei.Play("chuchang");
		Invoke("Question", 2.7f);
	}


	/// <summary>
	/// Passes the fix state to the base class and to a MoveModelToCamera on the parent, if present.
	/// </summary>
	public override void SetObjFix(bool fix)
	{
		base.SetObjFix(fix);
		MoveModelToCamera moveModelToCamera = transform.parent.GetComponent<MoveModelToCamera>();
		if (moveModelToCamera)
		{
			moveModelToCamera.SetFix(fix);
		}
	}

}
