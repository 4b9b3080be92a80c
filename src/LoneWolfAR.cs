/*
 * Runs a voice-prompt lesson with legacy Animation clips, DOTween pop-ins and timed Invoke calls.
 * Start plays the intro and invokes Question, which invokes StartRecord 18 s later. StartRecord
 * schedules NoVoice, TimeDown and EndRecord at 30, 54 and 60 s. After EndRecord, Update waits 5 s,
 * shows Click and enables taps, and a tap on daweilang_01 in state 3 starts the story coroutines.
 * The integer state gates both the looping in Update and the tap handling.
 */
using UnityEngine;
using DG.Tweening;

public partial class LoneWolfAR : ARLogicBase {

    public AudioClip[] playVoice = new AudioClip[20];

	public GameObject Click;
	private Vector3 CameraPos;
	public GameObject yu;
	public GameObject Pen;
	public GameObject shui;
	public GameObject[] food;
	public GameObject tudi;
	public GameObject wuzi;
	public GameObject Star;
	public GameObject yan;
	public GameObject yantree;
	public GameObject tree;
	public GameObject huatong;
	public GameObject FixdedPosition;
	public GameObject Rain;

	private bool canClick = false;
	private int state = 0;
	private bool IsRecive = false;
	private bool SpeakIsOver = false;
	private float timer = 0;
	private string active;

	private void Awake()
	{
		state = 0;
		script = GameObject.Find ("ARVoice").GetComponent<VoiceManager> ();
		script.PlayAudioClip (playVoice [19], 1, true);
		huatong.SetActive (false);
		IsRecive = false;
		Pen.SetActive (false);
		tudi.SetActive (false);
		wuzi.SetActive (false);
        tree.SetActive(false);
        yantree.SetActive(false);
        yan.SetActive(false);
		CameraPos = FixdedPosition.transform.localPosition;
		Click.SetActive (false);
		// Start runs after Awake, so this 3 is replaced by 0 before the first Update.
		state = 3;
	}

	private void Start()
	{
		state = 0;
		canClick = false;
		Rain.SetActive (false);
		Click.SetActive (false);
        
		// The model starts flattened to 0.1 height and 0.1 below its rest spot, then springs back
		// over 1 s with Ease.OutBack.
		transform.localPosition = new Vector3 (0, -0.1f,0);
		transform.localScale = new Vector3 (1, 0.1f, 1);
		transform.DOLocalMoveY (0, 1).SetEase (Ease.OutBack);
		transform.DOScaleY (1, 1).SetEase (Ease.OutBack);
		GetComponent<Animation>().Play("fk12_eat01");
		script.PlayAudioClip (playVoice [12], 0, false);
        Invoke("Question", 5.5f);   
    }

	private void Update()
	{
		if(SpeakIsOver)
		{
			// This counts 5 s from EndRecord before taps are enabled, which is about 300 frames at
			// 60 fps.
			timer = timer + Time.deltaTime;
			if (timer > 5) {
				Click.SetActive (true);
				timer = 0;
				SpeakIsOver = false;
				canClick = true;
			}
		}

		// Cases 3, 6 and 7, and any value not listed such as -1, leave the animation alone; the
		// other cases restart their clip whenever it stops playing.
		switch (state) 
		{
		case 0:
			if (!GetComponent<Animation> ().IsPlaying ("fk12_eat01")) 
			{
				GetComponent<Animation> ().Play ("fk12_eat02");
			}
			break;
		case 1:
			if (!GetComponent<Animation> ().IsPlaying ("fk12_eat02")) 
			{
				AnimationReset ("fk12_eat02", 3f);
				GetComponent<Animation> ().Play ("fk12_eat02");
			}
			break;
		case 2:
			if (!GetComponent<Animation> ().IsPlaying ("fk12_dihuatong01")) 
			{
				GetComponent<Animation> ().Play ("fk12_dihuatong02");

			}
			break;
		case 3:
			break;
		case 4:
			if(!yu.GetComponent<Animation>().IsPlaying(active))
			{
				yu.GetComponent<Animation> ().Play (active);
			}
			break;
		case 5:
			if (!GetComponent<Animation> ().IsPlaying ("fk12_fachou")) 
			{
				GetComponent<Animation> ().Play ("fk12_fachou");
			}
			break;
		case 6:
			break;
		case 7:
			break;
		}

		if (canClick) 
		{
			// && binds tighter than ||, so this accepts a left click or a first touch that has
			// just ended.
			if (Input.GetMouseButtonDown (0) || Input.touchCount > 0 && Input.GetTouch (0).phase == TouchPhase.Ended) 
			{
				Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				RaycastHit hit;
				if (Physics.Raycast (ray, out hit)) 
				{
					if (hit.transform.name == "daweilang_01") 
					{
						if (state == 3) 
						{
							Click.SetActive (false);
							canClick = false;
							StartCoroutine ("ShowAnimation1");
						}
					}
					// This runs for any collider hit, so during recording (state 2), a tap before
					// any voice is received plays playVoice[1] and sends Skill2 true.
					NoVoice ();
				}
			}
		}

	}

	private void NoVoice()
	{
		if (state == 2 && !IsRecive) 
		{
			script.PlayAudioClip (playVoice [1], 0, false);
			GameObject UI = GameObject.Find ("UIScreen(Clone)");
			if (UI) 
			{
				UI.SendMessage ("Skill2", true);
			}
		}
	}

	private void ReceiveVoice()
	{
		IsRecive = true;
		script.PlayAudioClip (playVoice [2], 0, false);
		GetComponent<Animation> ().Play ("fk12_eat02");
	}

	public override void OnGameShow ()
	{

	}

	private void EndRecord()
	{
		state = 3;
		GameObject UI = GameObject.Find ("UIScreen(Clone)");
		if (UI) 
		{
			UI.SendMessage ("Skill2", false);
			UI.SendMessage ("ProgressBar",false);
		}
		// If IsRecive was already set, ReceiveVoice plays playVoice[2] first; the calls below
		// still reset and play fk12_eat02 and play playVoice[3].
		if (IsRecive) 
		{
			ReceiveVoice ();
		}

        PlayParticle (Star);
		huatong.SetActive (false);
		FixdedPosition.transform.localPosition = CameraPos;
		AnimationReset ("fk12_eat02", 1f);
        GetComponent<Animation>().Play("fk12_eat02");
		script.PlayAudioClip (playVoice [3], 0, false);
		SpeakIsOver = true;
		canClick = false;
	}

	private void Question()
	{
        foreach(GameObject obj in food)
        {
            obj.SetActive(false);
        }
        PlayParticle (yan);
		// Clears all pending Invokes on this component, so only the StartRecord call scheduled
		// below remains.
		CancelInvoke ();
		state = 1;
		script.PlayAudioClip (playVoice [0], 0, false);
		Invoke ("StartRecord", 18f);
	}

	private void PlayParticle(GameObject se)
	{
		// An inactive effect is started by activating it, and an active one is restarted with Stop
		// then Play, which needs a ParticleSystem on the object.
		if (!se.activeSelf) 
		{
			se.SetActive (true);
		} 
		else 
		{		
			se.GetComponent<ParticleSystem> ().Stop ();
			se.GetComponent<ParticleSystem> ().Play ();
		}
    }
       
	private void StartRecord()
	{
		state = 2;
		canClick = true;
		PlayParticle (Star);
		huatong.SetActive (true);
		// Moves the anchor closer for recording; EndRecord and ShowAnimation2 restore it from
		// CameraPos.
		FixdedPosition.transform.localPosition = new Vector3 (0, 1f, -1.2f);
        GetComponent<Animation>().Play("fk12_dihuatong01");
		GameObject UI = GameObject.Find ("UIScreen(Clone)");
		if (UI) 
		{
			UI.SendMessage ("ProgressBar", true);
		}
		Invoke ("NoVoice", 30f);
		Invoke ("EndRecord", 60f);
		Invoke ("TimeDown", 54f);
	}

	private void TimeDown()
	{
		script.PlayAudioClip (playVoice [15], 0, false);
	}

	public override void SetObjFix (bool fix)
	{
		base.SetObjFix (fix);
		MoveModelToCamera fixS = transform.parent.GetComponent<MoveModelToCamera> ();
		if (fixS) 
		{
			fixS.SetFix (fix);
		}
	}
}
