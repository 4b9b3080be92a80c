/*
 * Runs a timed AR scene. After a grow-in tween, the scene asks a question and, 12 s later, opens a
 * 60 s recording phase. That phase moves FixdedPosition and shows HuaTong, and Invoke timers drive
 * its prompts and its end. EndRecord, or Skill, sets state 3. Five seconds after that, a tap on
 * "juanjuanyang_01" starts the chain ShowAnimation1 → EndBath → ShowAnimation2 → ShowAnimation3 →
 * EndGame, which signals "UIScreen(Clone)" with SendMessage. Update keeps looping the animation
 * chosen by state, and ResetAll cancels all timers and coroutines and restores the values captured
 * in Awake.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class LongAndLongAR : ARLogicBase {
	/// <summary>
	/// Indices 0, 1, 2, 3, 5, 6, 7, 9, 12, 13, 14, 15, 16 and 19 are read, so the array needs at
	/// least 20 entries.
	/// </summary>
	public AudioClip[] playVoice = new AudioClip[20];
	/// <summary>
	/// Gates tap handling in Update; it turns true in StartRecord and again when the 5 s countdown
	/// after EndRecord finishes.
	/// </summary>
	private bool canClick = false;
	
	/// <summary>
	/// Values used are 0 (idle), 1 (question), 2 (recording), 3 (waiting for tap), 5 and 6 (during
	/// sequences); Update picks the looping clip from it.
	/// </summary>
	private int state= 0;
	/// <summary>
	/// NoVoice plays its prompt only while this is false.
	/// </summary>
	private bool IsRecive = false;
	
	public GameObject Click;
	
	/// <summary>
	/// Set by EndRecord to start the 5 s countdown in Update, which uses timer.
	/// </summary>
	private bool SpeakIsOver = false;
	
	private float timer = 0;
	
	/// <summary>
	/// Captured once in Awake and written back by EndRecord, ShowAnimation2 and ResetAll after
	/// FixdedPosition has been moved.
	/// </summary>
	private Vector3 CameraPos;
	private Quaternion CameraRot;
	
	public GameObject fangdajing;
	public GameObject Toy_3;
	public GameObject Toy_4;
	public GameObject Toy_5;
	public GameObject Toy_6;
	public GameObject Star;
	public GameObject HuaTong;
	
	public GameObject Water;
	public GameObject pos2;
	public GameObject pos1;
	
	public GameObject FixdedPosition;
		public GameObject woo;
	
	void Awake(){
		state = 0;
		script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
		script.PlayAudioClip(playVoice[19], 1, true);
		 fangdajing.SetActive(true);
          Toy_3.SetActive(false);
          Toy_4.SetActive(false);
          Toy_5.SetActive(false);
          Toy_6.SetActive(false);
          // Water starts at pos1; ShowAnimation1 tweens it to pos2, and ResetAll puts it back
          // here.
          Water.transform.position = pos1.transform.position;
          CameraPos = FixdedPosition.transform.localPosition;
          CameraRot = FixdedPosition.transform.localRotation;
          Water.SetActive(false);
          HuaTong.SetActive(false);
          Star.SetActive(false);
          IsRecive = false;
          Click.SetActive(false);
	
	}
	void Start () {
		state = 0;
		canClick = false;
		
		 Click.SetActive(false);
        // The model starts 0.1 below its rest height and flattened to 0.1 Y scale; both tweens
        // reach 0 and 1 over 1 s with OutBack, so it pops up.
        this.transform.localPosition = new Vector3(0, -0.1f, 0);
        this.transform.localScale = new Vector3(1, 0.1f, 1);
        this.transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        this.transform.DOScaleY(1, 1).SetEase(Ease.OutBack);
        this.GetComponent<Animation>().Play("fk03_guancha");
        Invoke("Question", 2);
	}
	public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // If the parent has no MoveModelToCamera, only the base call applies.
        MoveModelToCamera modelCamera = this.transform.parent.GetComponent<MoveModelToCamera>();
        if (modelCamera)
        {
            modelCamera.SetFix(fix);
        }
    }
  void Update () {
  	 if (SpeakIsOver)
        {
            // Example: after EndRecord, about 5 s of frames pass before Click appears and taps
            // count; timer goes back to 0 for the next run.
            timer += Time.deltaTime;
            if (timer > 5)
            {
                Click.SetActive(true);
                timer = 0;
                SpeakIsOver = false;
                canClick = true;
            }
        }
        switch (state)
        {
            // When the clip stops, AnimationReset poses the model at 1.0 s of it and the clip is
            // played again, so it repeats while the state holds.
            case 1: if (this.GetComponent<Animation>().IsPlaying("fk03_guancha") == false) { AnimationReset("fk03_guancha", 1.0f); this.GetComponent<Animation>().Play("fk03_guancha"); }
                break;
            case 2: if (this.GetComponent<Animation>().IsPlaying("fk03_dihuatong") == false) { AnimationReset("fk03_dihuatong", 1.0f); this.GetComponent<Animation>().Play("fk03_dihuatong"); }
                break;
            case 3:
                break;
            case 4: if (Toy_3.GetComponent<Animation>().IsPlaying("fk03_xizao") == false) Toy_3.GetComponent<Animation>().Play("fk03_xizao"); break;
            case 5:
                break;
            case 6: if (this.GetComponent<Animation>().IsPlaying("fk03_eat") == false) this.GetComponent<Animation>().Play("fk03_eat"); break;
        }
        // In states with no case of their own (0, 3, 5) fk03_look plays whenever nothing else is
        // playing.
        if (!this.GetComponent<Animation>().isPlaying)
            this.GetComponent<Animation>().Play("fk03_look");
            if (canClick)
        {
            if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition); 
                RaycastHit hit;
               
               	if (Physics.Raycast(ray, out hit) )
                {
                	  
                    // Only state 3 advances here; Click and canClick are cleared first so a second
                    // tap cannot start ShowAnimation1 again.
                    if (hit.transform.name == "juanjuanyang_01")
                    {
                        if (state == 3)
                        {
                            Click.SetActive(false);
                            canClick = false;
                            
                            StartCoroutine("ShowAnimation1");
                        }
                    }
                    // Runs for any ray hit, but it only acts in state 2.
                    NoVoice();
                }
            }
        }
  }
	
	void NoVoice()
    {
        // Also fires from the 30 s Invoke in StartRecord.
        if (state == 2 && IsRecive == false)
        {
            script.PlayAudioClip(playVoice[1], 0);
            GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
            if (uiScreen)
            {
                uiScreen.SendMessage("Skill2",true);
            }
        }
    }
    
	     void ReceiveVoice()
    {
        IsRecive = true;
        script.PlayAudioClip(playVoice[2], 0);
        this.GetComponent<Animation>().Play("fk03_guancha");
    }
    public override void OnGameShow()
    {
        
    }
    void EndRecord()
    {
        // Reached from the 60 s Invoke or from Skill; only the local position is restored here,
        // not the rotation.
        state = 3;
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("Skill2", false);
            uiScreen.SendMessage("ProgressBar",false);
        }
        FixdedPosition.transform.localPosition = CameraPos;
        if (IsRecive)
        {
            ReceiveVoice();
        }
        this.GetComponent<Animation>().Play("fk03_guancha");
        script.PlayAudioClip(playVoice[3], 0);
        SpeakIsOver = true;
        canClick = false;
    }
    void Question()
    {//guancha
        // Clears any pending Invoke.
        CancelInvoke();
        // State 1 makes Update loop fk03_guancha until StartRecord runs 12 s later.
        state = 1;
        this.GetComponent<Animation>().Play("fk03_guancha");
        script.PlayAudioClip(playVoice[0], 0);
        Invoke("StartRecord", 12);
    }
     void StartRecord()
    {
        state = 2;
        // The recording phase views the model from this fixed local offset; EndRecord puts
        // CameraPos back.
        FixdedPosition.transform.localPosition = new Vector3(0, 0.7f, -1);
        canClick = true;
        fangdajing.SetActive(false);
        HuaTong.SetActive(true);
        this.GetComponent<Animation>().Play("fk03_dihuatong");
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("ProgressBar",true);
        }
        // All three delays count from now: NoVoice at 30 s, TimeDown at 54 s (6 s before the end)
        // and EndRecord at 60 s.
        Invoke("NoVoice", 30);
        Invoke("EndRecord", 60);
        Invoke("TimeDown", 54);
    
    }
    
   void TimeDown()
    {
        script.PlayAudioClip(playVoice[15], 0);
    }
    
    /// <summary>
    /// Bath sequence: 1 s pause, then a 1 s grow-in and a 3 s wait. The bath clip plays, water
    /// appears 1.5 s later and takes 2 s to move to pos2, and then EndBath runs.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        Click.SetActive(false);
        yield return new WaitForSeconds(1.0f);
        script.PlayAudioClip(playVoice[5], 0);
          Toy_3.SetActive(true);
          Toy_3.transform.localScale = new Vector3(0.4f, 0, 0.4f);
          Toy_3.transform.DOScaleY(0.4f, 1).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(3);
        state = 5;
        Toy_3.GetComponent<Animation>().Play("fk03_xizao");
        script.PlayAudioClip(playVoice[13], 0);
        yield return new WaitForSeconds(1.5f);
        script.PlayAudioClip(playVoice[14], 0);
        Water.SetActive(true);
        // EndBath is chained on completion, so it runs 2 s after the water appears.
        Water.transform.DOMove(pos2.transform.position, 2).OnComplete(EndBath);
    }
    void EndBath() {
    	Water.SetActive(false);
    
          // Toy_3 shrinks to zero over 1 s; only then do Star and ShowAnimation2 start.
          Toy_3.transform.DOScale(new Vector3(0, 0, 0), 1.0f).OnComplete(() =>
        {
            Star.SetActive(true);
            StartCoroutine("ShowAnimation2");
        });
    
    }
    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(1.0f);
        Toy_5.SetActive(true);
        script.PlayAudioClip(playVoice[6], 0);
        Toy_4.SetActive(true);
        HuaTong.SetActive(false);
        // Same offset as in StartRecord; CameraPos is restored 4.5 s later.
        FixdedPosition.transform.localPosition = new Vector3(0, 0.7f, -1);
        yield return new WaitForSeconds(3);
        // State 6 makes Update keep replaying fk03_eat during the 4.5 s wait.
        state = 6;//eat
        this.GetComponent<Animation>().Play("fk03_eat");
        script.PlayAudioClip(playVoice[12], 0);
        yield return new WaitForSeconds(4.5f);
        FixdedPosition.transform.localPosition = CameraPos;
        HuaTong.SetActive(true);
        Toy_4.SetActive(false);
        Toy_5.SetActive(false);
        StartCoroutine(ShowAnimation3());
    }
    IEnumerator ShowAnimation3()
    {
        Toy_6.SetActive(false);
        yield return new WaitForSeconds(1.0f);
        script.PlayAudioClip(playVoice[7], 0);
        Toy_6.SetActive(true);
        // Y scale starts at -0.1 (mirrored), so the 1 s OutBack tween flips it upright.
        Toy_6.transform.localScale = new Vector3(1, -0.1f, 1);
        Toy_6.transform.DOScaleY(1, 1).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(3);
        state = 5;
        this.GetComponent<Animation>().Play("fk03_tiaowang"); script.PlayAudioClip(playVoice[16], 0);
        yield return new WaitForSeconds(3);
        // EndGame fires 5 s later; from the start of ShowAnimation3 that is 1 + 3 + 3 + 5 = 12 s.
        // Meanwhile the anchor snaps to the world pose of the object named "POS".
        Invoke("EndGame", 5);
        FixdedPosition.transform.position = GameObject.Find("POS").transform.position;
        FixdedPosition.transform.rotation = GameObject.Find("POS").transform.rotation;
    }
    void AnimationReset(string name , float time)
    {
        // The clip is enabled only long enough for Sample to apply its pose at the given time,
        // then disabled so it does not keep running by itself.
        this.GetComponent<Animation>()[name].time = time;
        this.GetComponent<Animation>()[name].enabled = true;
        this.GetComponent<Animation>().Sample();
        this.GetComponent<Animation>()[name].enabled = false;
    }
    void EndGame()
    {
        // Stops every pending timer and coroutine before signalling ReGame true.
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(playVoice[9], 0);
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("ReGame", true);
        }
    }
    public override void Skill()
    {
        // EndRecord runs first; the CancelInvoke after it drops the pending NoVoice, TimeDown and
        // EndRecord timers so they cannot fire later.
        EndRecord();
        CancelInvoke();
    }
      
    public override void ResetAll()
    {
        // Timers and coroutines are stopped before anything is restored, so nothing scheduled can
        // undo the reset.
        CancelInvoke();
        StopAllCoroutines();
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("ReGame", false);
        }
    
        fangdajing.SetActive(true);
        Toy_3.SetActive(false);
        Toy_4.SetActive(false);
        Toy_5.SetActive(false);
        Toy_6.SetActive(false);
        // DORewind sends the tweened transforms back to their tween start values; Water is then
        // placed at pos1 again.
        Toy_3.transform.DORewind();
        Water.transform.DORewind();
        Water.transform.position = pos1.transform.position;
        Water.SetActive(false);
        HuaTong.SetActive(false);
        Star.SetActive(false);
        FixdedPosition.transform.localPosition = CameraPos;
        FixdedPosition.transform.localRotation = CameraRot;
    
        state = 0;
        canClick = false;
        SpeakIsOver = false;
        timer = 0;
        this.GetComponent<Animation>().Play("fk03_guancha");
        // Restarts from Question after 2 s, like Start but without the grow-in tween.
        Invoke("Question", 2);
        IsRecive = false;
    }
}
