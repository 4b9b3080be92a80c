/*
 * Plays a scripted AR sequence around this model, driven by Invoke timers, DOTween callbacks and
 * chained coroutines. Start raises the model and plays the drawing clip, then Drawing reveals
 * Changcheng and calls Question, which calls StartRecord 12 s later to open a 60 s recording
 * window that EndRecord closes. After EndRecord, Update shows Click and waits for a tap on
 * shaxiaopi_01, which runs ShowAnimation1, 2 and 3 in turn and then EndGame. The state field is
 * shared by all these steps and picks the clip Update keeps looping. The UI object
 * "UIScreen(Clone)" is found by name and driven through SendMessage.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class ChuangKeAR : ARLogicBase
{
	/// <summary>
	/// Indexes read here are 0–3, 5–7, 9, 12, 13, 15 and 19, so the array must hold clips at those
	/// slots.
	/// </summary>
	public AudioClip[] playVoice = new AudioClip[20];

	public GameObject Click;
	private bool canClick=false;
	/// <summary>
	/// Coroutines also set 4, 5 and 6, and -1 during the jump; -1 falls to default, so Update then
	/// forces no clip.
	/// </summary>
	private int state = 0;//0 不可点击 1 发问 2 等待玩家回答 3 回答结束
	/// <summary>
	/// Set true only by ReceiveVoice; NoVoice acts only while it is false.
	/// </summary>
	private bool IsRecive=false;

	/// <summary>
	/// Captured in Awake so EndRecord and ResetAll can put FixedPostion back after the sequence
	/// moves it.
	/// </summary>
	private Vector3 FixedPos;

	public GameObject tizi;
	public GameObject shuye;
	public GameObject changjinglu;
	public GameObject huaban;
	public GameObject baba;
	public GameObject yan;
	public GameObject lou;
	public GameObject huatong;
	public GameObject star;
	public GameObject huabi;
	public GameObject yanCJL;
	public GameObject birdfly;
	public GameObject Changcheng;

	public GameObject Effect;
	public GameObject EffectPos;
	public Transform FixedPostion;
	public GameObject woo;

	void Awake ()
	{
		state = 0;
		// The scene must contain an object named ARVoice with a VoiceManager; every voice call
		// here goes through script.
		script = GameObject.Find ("ARVoice").GetComponent<VoiceManager> ();
		script.PlayAudioClip (playVoice [19], 1, true);
		// Drawing tweens Effect from this start point to EffectPos.
		Effect.transform.position = Click.transform.position;
		Effect.SetActive (false);
		changjinglu.SetActive (false);
		tizi.SetActive (false);
		shuye.SetActive (false);
		star.SetActive (false);
		transform.eulerAngles = new Vector3 (0f, -60f, 0f);
		yanCJL.SetActive (false);
		huatong.SetActive (false);
		IsRecive = false;
		Click.SetActive (false);
		// Taken after Awake's setup, before any step moves FixedPostion.
		FixedPos = FixedPostion.localPosition;
	}

	void Start ()
	{
		state = 0;
		canClick = false;
		Click.SetActive (false);
		birdfly.SetActive (false);
		Changcheng.SetActive (false);
		lou.SetActive (false);
		baba.SetActive (false);
		// Starts 0.1 below and at 10% height, then tweens to y 0 and full height over 1 s.
		transform.localPosition = new Vector3 (0, -0.1f, 0);
		transform.localScale = new Vector3 (1, 0.1f, 1);
		transform.DOLocalMoveY (0, 1).SetEase (Ease.InQuad);
		transform.DOScaleY (1, 1).SetEase (Ease.InQuad);
		this.GetComponent<Animation> ().Play ("fk02_huahua");
		Invoke ("Drawing",3f);
	}

	private bool SpeakIsOver=false;
	float timer = 0f;

	void Update ()
	{
		// EndRecord sets SpeakIsOver; 5 s of accumulated frame time later, Click appears and taps
		// are accepted once.
		if (SpeakIsOver)
		{
			timer+=Time.deltaTime;
			if(timer>5f){
				Click.SetActive(true);
				timer=0f;
				SpeakIsOver=false;
				canClick=true;
			}
			
		}
		switch (state) {
		case 0:	////画画
			if(!GetComponent<Animation>().IsPlaying("fk02_huahua")){
				GetComponent<Animation>().Play("fk02_huahua");
			}
			break;
		case 1:	//说话
			if (!GetComponent<Animation> ().IsPlaying ("fk02_talk")) {
				// Samples the talk clip at 1.0 s before it is replayed.
				this.AnimationReset ("fk02_talk",1.0f);
				this.GetComponent<Animation> ().Play ("fk02_talk");
			}
			break;
		case 2:
			break;
		case 3:	//抬头
			break;
		case 4: //长城
			// In state 4 the eat clip loops once the weishi clip has finished.
			if (!GetComponent<Animation> ().IsPlaying ("fk02_weishi"))
				GetComponent<Animation>().Play ("fk02_eat");
			break;
		case 5: //出父子皮
			baba.GetComponent<Animation>().Play("fk02_idel");
			if (!GetComponent<Animation> ().IsPlaying ("fk02_talk"))
				GetComponent<Animation>().Play ("fk02_walk");
			break;
		case 6://比高
			baba.GetComponent<Animation>().Play("fk02_idel");
			if (!GetComponent<Animation> ().IsPlaying ("fk02_bishengao"))
				GetComponent<Animation>().Play ("fk02_look");
			break;
		default:
			break;
		}
		if (canClick) {
			// A mouse press or the end of the first touch counts as a tap; the ray always uses the
			// mouse position.
			if (Input.GetMouseButtonDown (0) || (Input.touchCount > 0 && Input.GetTouch (0).phase == TouchPhase.Ended)) {
				Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				RaycastHit hit;
				if (Physics.Raycast (ray, out hit)) {
					// Only this object, hit while in state 3, starts the sequence; clearing
					// canClick stops a second tap from starting it again.
					if(hit.transform.name== "shaxiaopi_01"){
						if(state==3)
						{
							Click.SetActive(false);
							canClick=false;
							StartCoroutine ("ShowAnimation1");
						}

					}
					// Runs on any hit, but only has an effect while recording (state 2).
					NoVoice();

				}
			}
		}
	}
	/// <summary>
	/// Also invoked 30 s into recording: plays clip 1 and sends Skill2 true to the UI.
	/// </summary>
	void NoVoice(){
		if(state==2&&IsRecive==false){
			script.PlayAudioClip (playVoice [1], 0, false);
			GameObject screen = GameObject.Find ("UIScreen(Clone)");
			if (screen) {
				screen.SendMessage ("Skill2", true);
			}
		}
	}

	void ReceiveVoice(){
		IsRecive = true;
		script.PlayAudioClip (playVoice [2], 0, false);
		GetComponent<Animation> ().Play ("fk02_talk");
	}
	public override void OnGameShow ()
	{
	}

	void Drawing(){
		Effect.SetActive (true);
		// Effect travels for 3 s, then Changcheng grows from zero depth over 1 s while the model
		// turns to yaw -180 over 3 s; only after the turn does Changcheng hide and Question run.
		Effect.transform.DOMove (EffectPos.transform.position, 3).OnComplete (
			delegate() {
				Changcheng.SetActive(true);
				Effect.SetActive(false);
				Changcheng.transform.localScale=new Vector3(1,1,0);
				Changcheng.transform.DOScaleZ(1,1).SetEase(Ease.InQuad);
				transform.DORotate(new Vector3(0f,-180f,0f),3).OnComplete(delegate{
					Changcheng.SetActive(false);
					Question();
				});
			});
	}

	/// <summary>
	/// Reached 60 s after StartRecord or through Skill. It hides the UI controls, restores the
	/// camera point, plays clip 3 and sets SpeakIsOver so Update reveals Click 5 s later.
	/// </summary>
	void EndRecord(){
		state = 3;
		GameObject screen = GameObject.Find ("UIScreen(Clone)");
		if (screen) {
			screen.SendMessage ("Skill2", false);
			screen.SendMessage ("ProgressBar", false);
		}
		if(IsRecive){
			ReceiveVoice();
		}

		FixedPostion.localPosition = FixedPos;
		this.GetComponent<Animation> ().Play ("fk02_talk");
		script.PlayAudioClip (playVoice [3], 0, false);
		SpeakIsOver=true;
		canClick = false;
	}

	private void Question()
	{
		state = 1;
		yan.SetActive(false);
		// Turning yan off and then on re-enables it, even if it was already active.
		yan.SetActive(true);
		huatong.SetActive (true);
		huabi.SetActive (false);
		huaban.SetActive (false);
		huatong.SetActive (true);
		this.GetComponent<Animation> ().Play ("fk02_talk");
		script.PlayAudioClip (playVoice[0], 0, false);
		// Gives clip 0 12 s before recording begins.
		Invoke ("StartRecord", 12);
	}

	/// <summary>
	/// Timeline from this call: NoVoice at 30 s, TimeDown (clip 15) at 54 s, EndRecord at 60 s.
	/// </summary>
	void StartRecord(){
		state=2;
		canClick = true;
		FixedPostion.localPosition = new Vector3(0,0.7f,-1f);
		this.GetComponent<Animation> ().Play ("fk02_give");
		GameObject screen = GameObject.Find ("UIScreen(Clone)");
		if (screen) {
			screen.SendMessage ("ProgressBar", true);
		}
		Invoke ("NoVoice", 30);
		Invoke ("EndRecord",60);
		Invoke ("TimeDown",54);
	}

	void TimeDown(){
		script.PlayAudioClip (playVoice [15], 0, false);
	}

	public override void SetObjFix (bool fix)
	{
		base.SetObjFix (fix);
		// Requires a parent transform; the fix flag is passed on only if the parent has a
		// MoveModelToCamera.
		MoveModelToCamera mc = transform.parent.gameObject.GetComponent<MoveModelToCamera> ();
		if (mc) {
			mc.SetFix (fix);
		}
	}

	/// <summary>
	/// Runs for about 12 s: lou rises after 1 s, the model turns to 90 after 5 s more, then turns
	/// back while lou shrinks to zero and star appears; ShowAnimation2 starts 1 s later.
	/// </summary>
	IEnumerator ShowAnimation1(){
		Click.SetActive (false);
		yield return new WaitForSeconds (1.0f);
		script.PlayAudioClip (playVoice[5], 0, false);
		this.GetComponent<Animation> ().Play ("fk02_talk");
		lou.SetActive (true);
		lou.transform.localPosition = new Vector3 (2f, -2.26f, 0f);
		// Zero depth on z, so the DOScaleZ below makes lou grow to scale 2.
		lou.transform.localScale = new Vector3 (2, 2, 0);
		lou.transform.DOLocalMoveY (0, 1).SetEase (Ease.InQuad);
		lou.transform.DOScaleZ (2, 1).SetEase (Ease.InQuad);
		FixedPostion.localPosition = new Vector3 (0f, 5f, -9f);
		birdfly.SetActive (true);
		yield return new WaitForSeconds (5.0f);
		script.PlayAudioClip (playVoice[13], 0, false);
		this.GetComponent<Animation>().Play ("fk02_walk");
		transform.DORotate (new Vector3 (0,90,0), 1).OnComplete (delegate {
			this.GetComponent<Animation>().Play ("fk02_look");
		});
		yield return new WaitForSeconds (5.0f);
		this.GetComponent<Animation>().Play ("fk02_walk");
		transform.DORotate (new Vector3 (0,180,0), 1);
		lou.transform.DOScale(Vector3.zero,1).OnComplete(delegate {
			star.SetActive(true);
			birdfly.SetActive(false);
		});
		yield return new WaitForSeconds (1.0f);
		StartCoroutine ("ShowAnimation2");
	}

	IEnumerator ShowAnimation2(){
		yield return new WaitForSeconds (1.0f);
		this.GetComponent<Animation> ().Play ("fk02_talk");
		script.PlayAudioClip (playVoice[6], 0, false);
		changjinglu.SetActive (true);
		tizi.SetActive (true);
		yanCJL.SetActive (true);
		FixedPostion.localPosition = new Vector3 (0f, 4f, -10f);
		yield return new WaitForSeconds (3.0f);
		// state becomes 4 only when this 2 s turn completes, so the eat loop starts then.
		transform.DORotate (new Vector3 (0f,-110f,0f), 2).OnComplete (delegate {
			shuye.SetActive (true);
			state = 4;
			GetComponent<Animation> ().Play ("fk02_weishi");
			FixedPostion.localPosition = new Vector3 (-2f, 2f, -4f);
		});
		yield return new WaitForSeconds (4.5f);

		script.PlayAudioClip (playVoice [12], 0, false);
		yield return new WaitForSeconds (3.5f);
		// Setting state to -1 stops Update from forcing the eat loop, so the jump clip can play.
		state = -1;
		GetComponent<Animation>().Play ("fk02_jump");
		yield return new WaitForSeconds (1);
		changjinglu.SetActive (false);
		yanCJL.SetActive (false);
		yanCJL.SetActive (true);
		shuye.SetActive(false);
		tizi.SetActive(false);
		StartCoroutine("ShowAnimation3");
	}

	/// <summary>
	/// Sets state 5, brings in baba, then walks the model to x -10; state becomes 6 only when that
	/// walk ends. EndGame fires 12 s after the walk begins (10 s wait plus 2 s Invoke).
	/// </summary>
	IEnumerator ShowAnimation3(){
		yield return new WaitForSeconds (1.0f);
		transform.eulerAngles = new Vector3 (0f, -180f, 0f);
		state = 5;
		script.PlayAudioClip (playVoice[7], 0, false);
		GetComponent<Animation>().Play ("fk02_talk");
		FixedPostion.localPosition = new Vector3 (-1.12f, 1.5f, -2.66f);
		baba.SetActive (true);
		baba.transform.localPosition = new Vector3 (-1.5f, -0.5f, 0f);
		baba.transform.localScale = new Vector3 (1, 1, 0);
		baba.transform.DOLocalMoveY (0, 1).SetEase (Ease.InQuad);
		baba.transform.DOScaleZ (1, 1).SetEase (Ease.InQuad);
		yield return new WaitForSeconds (3.0f);

		GetComponent<Animation>().Play ("fk02_walk");
		transform.DORotate (new Vector3 (0f, -90, 0f), 1).OnComplete(
			delegate {
				transform.DOLocalMove (new Vector3 (-10f, 0f, 0f), 3).OnComplete (delegate {
					this.GetComponent<Animation> ().Play ("fk02_bishengao");
					state = 6;
				});
			});
		yield return new WaitForSeconds (10);
		Invoke ("EndGame", 2);
	}

	/// <summary>
	/// Enables the clip state, poses the model at the given time with Sample, then disables the
	/// state so it does not keep playing.
	/// </summary>
	void AnimationReset(string name,float time){
		GetComponent<Animation> () [name].time = time;
		GetComponent<Animation> () [name].enabled = true;
		GetComponent<Animation> ().Sample ();
		GetComponent<Animation> () [name].enabled = false;
	}

	void EndGame(){
		// Cancelling here stops any timers or coroutines still pending from earlier steps.
		CancelInvoke ();
		StopAllCoroutines ();
		script.PlayAudioClip (playVoice [9], 0, false);
		GameObject screen = GameObject.Find ("UIScreen(Clone)");
		if (screen) {
			screen.SendMessage ("ReGame",true);
		}
	}
	public override void Skill(){
		// CancelInvoke after EndRecord drops the pending NoVoice, TimeDown and EndRecord calls
		// from StartRecord, so the window does not end a second time.
		EndRecord();
		CancelInvoke ();
	}

	/// <summary>
	/// Returns to the drawing intro.
	/// </summary>
	public override void ResetAll ()
	{
		CancelInvoke ();
		StopAllCoroutines ();
		GameObject screen = GameObject.Find ("UIScreen(Clone)");
		if (screen) {
			screen.SendMessage ("ReGame",false);
		}
		Click.SetActive (false);
		state = 0;
		canClick = false;
		SpeakIsOver = false;
		timer = 0f;
		changjinglu.SetActive (false);
		lou.SetActive (false);
		tizi.SetActive (false);
		shuye.SetActive (false);
		baba.SetActive (false);
		star.SetActive (false);
		yanCJL.SetActive (false);
		birdfly.SetActive (false);
		huaban.SetActive (true);
		huatong.SetActive (false);
		// Rewinds this transform's tweens before the position and rotation are set directly.
		transform.DORewind ();
		transform.localPosition = Vector3.zero;
		transform.eulerAngles = new Vector3(0f,-60f,0f);
		Effect.transform.position = Click.transform.position;
		Changcheng.SetActive (false);
		FixedPostion.localPosition = FixedPos;
		this.GetComponent<Animation>().Play ("fk02_huahua");
		// Restarts the same Drawing chain as Start.
		Invoke ("Drawing",3f);
		IsRecive = false;
	}
}
