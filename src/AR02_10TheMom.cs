/*
 * Runs a timed AR scene driven by Animator bools. The character rises in, asks a question, then a
 * 60-second recording window opens with a microphone prop and a UI progress bar. EndRecord,
 * reached by timer or through Skill, plays the reply and sets the tap step. When track 0 falls
 * silent, a ring appears, and a tap runs a coroutine chain showing the flower, pic and foods
 * objects. Showing pic moves the shared anchor to a fixed local position and swaps its material;
 * EndGame and ResetAll restore the anchor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class AR02_10TheMom : ARLogicBase 
{

	public GameObject Ring;
	public AudioClip[] clips;
	public GameObject huaTong;
	bool canClick = false;     //判断人是否可点击
	bool isSpeaking = false;       //判断妈妈是否说话
	Animator TianXinMao;
	Transform FixedPostion;
	/// <summary>
	/// Saved in Awake; the coroutines move the anchor, and ShowAnimation3, EndGame and ResetAll put
	/// this value back.
	/// </summary>
	Vector3 PreFixedPos;
	/// <summary>
	/// Tap step: 0 while recording, 1 after a tap during recording, 2 set by EndRecord, 3 once the
	/// ending chain starts.
	/// </summary>
	int index = 0;
	public GameObject flower;
	GameObject pic;
	public GameObject[] foods;
	/// <summary>
	/// Indexed 0 and 1 by the coroutines, so at least two entries are needed.
	/// </summary>
	public Material[] mat;

	 void Awake()
	{
		script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
		script.PlayAudioClip(clips[8], 1, true);
		TianXinMao = transform.Find("fk02_10").GetComponent<Animator>();
		Ring.SetActive(false);
		FixedPostion = transform.parent.parent.Find("FixdedPosition");
		pic = transform.Find("pic").gameObject;
		PreFixedPos = FixedPostion.localPosition;
	}
	
	// Use this for initialization
	void Start () 
	{
		huaTong.SetActive(false);
		flower.SetActive(false);
		pic.SetActive(false);
		for(int i=0;i<foods.Length;i++)
		{
			foods[i].SetActive(false);
		}
		canClick = false;
		Ring.SetActive(false);
		transform.localPosition = new Vector3(0, -0.1f, 0);
		transform.localScale = new Vector3(1, 0.1f, 1);
		transform.DOLocalMoveY(0f, 1f).SetEase(Ease.OutBack);
		transform.DOScaleY(1f, 1f).SetEase(Ease.OutBack);
		// ToStart drives the entrance; Question clears it 6 s later, the same delay ResetAll uses.
		TianXinMao.SetBool("ToStart", true);
		Invoke("Question", 6);
	}

	void Question()
	{
		TianXinMao.SetBool("ToStart", false);
		script.PlayAudioClip(clips[0], 0, false);
		Invoke("StartRecord", 13.5f);
	}

	// Update is called once per frame
	void Update () 
	{
		if (isSpeaking)
		{
			// index is already 2 from EndRecord; this only waits for track 0 to finish the reply
			// before showing the ring and allowing the tap.
			if (!script.IsPlaying(0))
			{
				Ring.SetActive(true);
				isSpeaking = false;
				canClick = true;
			}
		}
		if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit))
			{
				if (hit.transform.name == "miaoxiaomei_01" && canClick)
				{
					// index 2 is tested first and becomes 3, so one tap cannot also run the index
					// 0 branch.
					if (index == 2)
					{
						Ring.SetActive(false);
						StartCoroutine("ShowAnimation1");
						index = 3;
					}
					// A tap during recording sends Skill2 once; index 1 blocks repeats.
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
		huaTong.SetActive(true);
		GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
		if (uiScreen)
		{
			uiScreen.SendMessage("ProgressBar", true);
		}
		TianXinMao.SetBool("ToDiHuaTong", true);
		// Timers count from now: prompt at 30 s, forced end at 60 s, countdown clip at 54 s.
		Invoke("NoVoice",30f);
		Invoke("EndRecord", 60f);
		Invoke("TimeDown",54f);
	}
	void TimeDown()
	{
		script.PlayAudioClip(clips[7], 0, false);
	}
	public void NoVoice()
	{
		script.PlayAudioClip(clips[9], 0, false);
		GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
		if (uiScreen)
		{
			uiScreen.SendMessage("Skill2", true);
		}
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
		isSpeaking = true;
		canClick = false;
		// ToTalk stays true through the ending chain until EndGame clears it.
		TianXinMao.SetBool("ToTalk", true);
		TianXinMao.SetBool("ToDiHuaTong", false);
		script.PlayAudioClip(clips[1], 0, false);
		index = 2;
		// Drops pending timers, including the 30 s and 54 s ones when Skill ends recording early.
		CancelInvoke();
	} 

	/// <summary>
	/// Chain takes about 26 s from tap to EndGame: 1+4+2, 3+3, 2+7, then 4.
	/// </summary>
	IEnumerator ShowAnimation1()
	{
		yield return new WaitForSeconds(1f);
		script.PlayAudioClip(clips[3], 0, false);
		yield return new WaitForSeconds(4f);
		flower.SetActive(true);
		TianXinMao.SetBool("anim1", true);
		yield return new WaitForSeconds(2f);
		TianXinMao.SetBool("anim1", false);
		StartCoroutine("ShowAnimation2");
	}

	IEnumerator ShowAnimation2()
	{
		yield return new WaitForSeconds(3f);
		TianXinMao.SetBool("anim1", false);
		script.PlayAudioClip(clips[4], 0, false);
		flower.SetActive(false);
		pic.SetActive(true);
		// mat[1] shows here and mat[0] at the end of ShowAnimation3; each time the anchor moves to
		// (1.91, 0.795, -1.488) local.
		pic.GetComponent<Renderer>().material = mat[1];
		FixedPostion.localPosition=new Vector3(1.91f,0.795f,-1.488f);
		yield return new WaitForSeconds(3f);
		StartCoroutine("ShowAnimation3");
	}
	IEnumerator ShowAnimation3()
	{
		yield return new WaitForSeconds(2f);
		pic.SetActive(false);
		// An empty foods array makes this loop do nothing.
		for(int i=0;i<foods.Length;i++)
		{
			foods[i].SetActive(true);
		}
		FixedPostion.localPosition = PreFixedPos;
		TianXinMao.SetBool("anim2", true);
		script.PlayAudioClip(clips[5], 0, false);
		yield return new WaitForSeconds(7f);
		TianXinMao.SetBool("anim2", false);
		pic.SetActive(true);
		pic.GetComponent<Renderer>().material = mat[0];
		FixedPostion.localPosition = new Vector3(1.91f, 0.795f, -1.488f);
		Invoke("EndGame",4f);
	}

	void EndGame()
	{
		// Clears pending timers and coroutines, hides pic and restores the anchor before ReGame
		// true offers a replay.
		CancelInvoke();
		StopAllCoroutines();
		pic.SetActive(false);
		TianXinMao.SetBool("ToTalk", false);
		FixedPostion.localPosition = PreFixedPos;
		script.PlayAudioClip(clips[6], 0, false);
		GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
		if (uiScreen)
		{
			uiScreen.SendMessage("ReGame", true);
		}
	}

	/// <summary>
	/// Ends recording early through the same path as the 60 s timer.
	/// </summary>
	public override void Skill()
	{
		EndRecord();
	}

	/// <summary>
	/// Withdraws the replay offer, hides every prop, restores the anchor and step counter, then
	/// replays the entrance with Start's 6 s delay.
	/// </summary>
	public override void ResetAll()
	{
		GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
		if (uiScreen)
		{
			uiScreen.SendMessage("ReGame", false);
		}
		Ring.SetActive(false);
		canClick = false;
		index = 0;
		pic.SetActive(false);
		huaTong.SetActive(false);
		flower.SetActive(false);
		for (int i = 0; i < foods.Length; i++)
		{
			foods[i].SetActive(false);
		}
		FixedPostion.localPosition = PreFixedPos;
		TianXinMao.SetBool("ToStart", true);
		Invoke("Question", 6);
	}

	/// <summary>
	/// Passes the fix state to the base class and to a MoveModelToCamera on the parent, if present.
	/// </summary>
	public override void SetObjFix(bool fix)
	{
		base.SetObjFix(fix);
		MoveModelToCamera m = transform.parent.GetComponent<MoveModelToCamera>();
		if (m)
		{
			m.SetFix(fix);
		}
	}

}
