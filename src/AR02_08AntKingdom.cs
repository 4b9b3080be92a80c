/*
 * Runs a timed AR scene in which the model rises into place, asks a question and opens a recording
 * window. A tap on "Box001" after the answer clip ends plays three chained coroutines that show,
 * puff and scale a car, medicine and a sun, then tells the UI to offer a replay. Delayed Invoke
 * calls drive the flow: Question, then StartRecord, then NoVoice, TimeDown and EndRecord. Skill
 * can close the recording early through the same steps as EndRecord. The index and canClick fields
 * gate taps, Update polls isSpeaking, and ResetAll restores saved state and restarts from
 * Question.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AR02_08AntKingdom : ARLogicBase {

	public GameObject Ring;

	public AudioClip[] clips;
	/// <summary>
	/// Driven only through the bools toPlay, toTalk, toGive and toChuiQi; the pen and cloud are
	/// looked up as its children.
	/// </summary>
	private Animator MaiKeHou;

	public GameObject huaTong;

	private GameObject pen;
	private GameObject cloud;
	private Transform car;
	/// <summary>
	/// Scales are recorded in Awake so ResetAll can tween each object back after the show
	/// coroutines resize it.
	/// </summary>
	private Vector3 carScale;
	private Transform sun;
	private Vector3 sunScale;
	private Transform medicine;
	private Vector3 medicineScale;

	private Transform FixedPostion;
	/// <summary>
	/// ShowAnimation1 moves FixedPostion, and ResetAll puts it back at this saved position.
	/// </summary>
	private Vector3 PreFixedPos;

	private bool canClick = false;
	private bool isSpeaking = false;

	/// <summary>
	/// Stage counter: 0 at start, 1 after a tap while recording, 2 once the answer clip ends, 3
	/// once the show starts.
	/// </summary>
	int index = 0;

	// Use this for initialization
	void Awake () {
		script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
		// Played on channel 1 so it does not occupy channel 0, which the other clips use and
		// Update polls.
		script.PlayAudioClip(clips[8],1,true);

		MaiKeHou = transform.Find("fk02_08_maikehou").GetComponent<Animator>();
		pen = MaiKeHou.transform.Find("huabi_01").gameObject;
		cloud = MaiKeHou.transform.Find("clound_02").gameObject;

		car = transform.Find("car");
		carScale = car.localScale;
		sun = transform.Find("sun");
		sunScale = sun.localScale;
		medicine = transform.Find("medicine");
		medicineScale = medicine.localScale;

		// Found two levels up the hierarchy by exact name, so the lookup depends on that name
		// being present there.
		FixedPostion = transform.parent.parent.Find("FixdedPosition");
		PreFixedPos = FixedPostion.localPosition;

    }
	
	private void Start () {
		canClick = false;

		Ring.SetActive(false);
		huaTong.SetActive(false);
		pen.SetActive(true);
		cloud.SetActive(true);
		car.gameObject.SetActive(false);
		sun.gameObject.SetActive(false);
		medicine.gameObject.SetActive(false);

		// Starts 0.1 below and squashed to 0.1 height, then both tweens restore it over 1 second
		// with an OutBack overshoot.
		transform.localPosition = new Vector3(0,-0.1f,0);
		transform.localScale = new Vector3(1f, 0.1f, 1f);
		transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
		transform.DOScaleY(1, 1).SetEase(Ease.OutBack);
		MaiKeHou.SetBool("toPlay", true);

		Invoke("Question",3);
	}

	private void Question(){
		MaiKeHou.SetBool("toPlay", false);

		pen.SetActive(false);
		cloud.SetActive(false);

		script.PlayAudioClip(clips[0],0,false);
		// The 10.3 second delay gives the question clip on channel 0 time to play before recording
		// opens.
		Invoke("StartRecord", 10.3f);

	}

	private void StartRecord()
	{
		canClick = true;

		huaTong.SetActive(true);
		MaiKeHou.SetBool("toTalk", false);
		MaiKeHou.SetBool("toGive", true);

        GameObject canvas = GameObject.Find("UIScreen(Clone)");
        if (canvas)
        {
            canvas.SendMessage("ProgressBar",true);
        }
        // All three delays count from StartRecord: a hint at 30s, a warning at 54s and the close
        // at 60s.
        Invoke("NoVoice", 30);
		Invoke("EndRecord",60);
		Invoke("TimeDown",54);

	}

	public void NoVoice(){
		script.PlayAudioClip(clips[9], 0, false);

        GameObject canvas = GameObject.Find("UIScreen(Clone)");
        if (canvas)
            canvas.SendMessage("Skill2",true);
    }

	// Update is called once per frame
	void Update () {
		// isSpeaking is set by EndRecord or Skill; the frame channel 0 goes quiet, the ring
		// appears and tapping re-enables at stage 2.
		if (isSpeaking)
		{
			if (!script.IsPlaying(0))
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

			if (Physics.Raycast(ray, out hit))
			{

				// Index 2 is tested before index 0, so one tap advances at most one stage; taps at
				// stages 1 and 3 do nothing.
				if (hit.transform.name == "Box001" && canClick){

					if (index == 2){
						Ring.SetActive(false);
						StartCoroutine("ShowAnimation1");
						index = 3;
					}
					if (index == 0){

                        GameObject canvas = GameObject.Find("UIScreen(Clone)");
                        if (canvas)
                            canvas.SendMessage("Skill2", true);
                        index = 1;
                    }

				}

			}
		}
	}

	private void EndRecord(){

        GameObject canvas = GameObject.Find("UIScreen(Clone)");
        if (canvas)
        {
            canvas.SendMessage("Skill2",false);
            canvas.SendMessage("ProgressBar", false);
        }

		canClick = false;
		isSpeaking = true;
		huaTong.SetActive(false);
		MaiKeHou.SetBool("toTalk", true);
		MaiKeHou.SetBool("toGive", false);
		script.PlayAudioClip(clips[1],0,false);
		// Drops any timers still pending on this component, such as NoVoice or TimeDown when
		// recording ends early.
		CancelInvoke();

	}

	private void TimeDown(){
		script.PlayAudioClip(clips[7], 0, false);

	}

	/// <summary>
	/// Timeline: 1s wait, car shown, 3.5s wait, 0.8s puff, car scales over 1s, then the next stage
	/// starts.
	/// </summary>
	IEnumerator ShowAnimation1(){

		yield return new WaitForSeconds(1f);

		script.PlayAudioClip(clips[3],0,false);
		car.gameObject.SetActive(true);
		FixedPostion.localPosition = new Vector3(0.3096f, 0.83f, -1.461f);
		MaiKeHou.transform.localRotation = Quaternion.Euler(0, -90, 0);



		yield return new WaitForSeconds(3.5f);

		MaiKeHou.SetBool("toGive", false);
		MaiKeHou.SetBool("toChuiQi", true);

		yield return new WaitForSeconds(0.8f);

		MaiKeHou.SetBool("toChuiQi", false);

		car.DOScale(new Vector3(0.0066f, 0.0066f, 0.0066f), 1);


		StartCoroutine("ShowAnimation2");
	}

	IEnumerator ShowAnimation2(){

		yield return new WaitForSeconds(6f);

		script.PlayAudioClip(clips[4],0,false);
		car.gameObject.SetActive(false);
		medicine.gameObject.SetActive(true);

		yield return new WaitForSeconds(2f);

		MaiKeHou.SetBool("toChuiQi", true);

		yield return new WaitForSeconds(0.7f);

		MaiKeHou.SetBool("toChuiQi", false);

		medicine.DOScale(new Vector3(0.0116f,0.0116f,0.0116f), 1);



		StartCoroutine("ShowAnimation3");
	}

	IEnumerator ShowAnimation3()
	{
		yield return new WaitForSeconds(5f);

		script.PlayAudioClip(clips[5],0,false);
		medicine.gameObject.SetActive(false);
        
        sun.gameObject.SetActive(true);



        yield return new WaitForSeconds(3f);

		MaiKeHou.SetBool("toChuiQi", true);

		yield return new WaitForSeconds(1f);

		MaiKeHou.SetBool("toChuiQi", false);
        // Halved from the 2 that ResetAll restores.
        sun.GetComponent<ParticleSystem>().startSize=1;


        yield return new WaitForSeconds(2f);

		EndGame();

	}

	/// <summary>
	/// Stops pending timers and the show coroutines so no later step fires after the replay prompt.
	/// </summary>
	private void EndGame(){
		CancelInvoke();
		StopAllCoroutines();
		script.PlayAudioClip(clips[6], 0, false);

        GameObject canvas = GameObject.Find("UIScreen(Clone)");
        if (canvas)
            canvas.SendMessage("ReGame", true);

        MaiKeHou.SetBool("toPlay", false);
		MaiKeHou.SetBool("toTalk", false);
		MaiKeHou.SetBool("toGive", false);
		MaiKeHou.SetBool("toChuiQi", false);

	}

    public override void Skill()
    {
        GameObject canvas = GameObject.Find("UIScreen(Clone)");
        if (canvas)
        {
            canvas.SendMessage("Skill2", false);
            canvas.SendMessage("ProgressBar", false);
        }

        canClick = false;
        isSpeaking = true;
        huaTong.SetActive(false);
        MaiKeHou.SetBool("toTalk", true);
        MaiKeHou.SetBool("toGive", false);
        script.PlayAudioClip(clips[1], 0, false);
        CancelInvoke();
    }

    /// <summary>
    /// Restarts the flow without replaying Start's rise tween; the scale tweens run while the
    /// objects are being hidden.
    /// </summary>
    public override void ResetAll()
    {

        GameObject canvas = GameObject.Find("UIScreen(Clone)");
        if (canvas)
            canvas.SendMessage("ReGame", false);
        Ring.SetActive(false);


        canClick = false;
        MaiKeHou.transform.localRotation = Quaternion.Euler(0, 0, 0);
        FixedPostion.localPosition = PreFixedPos;
        car.DOScale(carScale, 1);
        sun.GetComponent<ParticleSystem>().startSize = 2;
        medicine.DOScale(medicineScale, 1);

        car.gameObject.SetActive(false);
        sun.gameObject.SetActive(false);
        medicine.gameObject.SetActive(false);

        pen.SetActive(true);
        cloud.SetActive(true);

        huaTong.SetActive(false);
        MaiKeHou.SetBool("toPlay", true);

        Invoke("Question", 3);

        index = 0;
    }

    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);

        // The fix flag is forwarded to a MoveModelToCamera on the parent only when one is
        // attached.
        MoveModelToCamera move = transform.parent.GetComponent<MoveModelToCamera>();
        if (move)
        {
            move.SetFix(fix);
        }
    }
}
