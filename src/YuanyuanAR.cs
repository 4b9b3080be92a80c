/*
 * Runs a timed AR scene: a drawing effect flies to a target, the model turns and asks a question,
 * then a microphone prop and a UI progress bar mark a recording phase, and a later tap on the
 * model plays three chained coroutines that end the game. Progress is held in the integer state,
 * which Update reads to keep the matching clip looping and to gate taps. Steps are chained with
 * Invoke and coroutines, so the CancelInvoke and StopAllCoroutines calls in EndGame, Skill and
 * ResetAll cut the chain. UI messages go by SendMessage to an object found by name, and are
 * skipped when it is absent.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
public class YuanyuanAR : ARLogicBase {

    /// <summary>
    /// Indices up to 19 are read, so the array needs at least 20 entries, or Awake throws when it
    /// plays the last one.
    /// </summary>
    public AudioClip[] playVoice = new AudioClip[20];
    public GameObject Click;
    bool canClick = false;
    /// <summary>
    /// Values seen here: 0 drawing, 1 question, 2 recording, 3 waiting for a tap, 4 looking at the
    /// stars, and -1 after ShowAnimation1 so that no clip is looped.
    /// </summary>
    int state=0;
    /// <summary>
    /// Once true, NoVoice no longer plays its prompt; it is cleared in Awake and ResetAll.
    /// </summary>
    bool IsRecive=false;
	void Awake () {
        state = 0; 
        // Throws if no object named ARVoice exists or if it has no VoiceManager.
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(playVoice[19],1,true);
        // Effect starts at Click's position, so the Drawing tween moves it from there to
        // EffectPos.
        Effect.transform.position = Click.transform.position;
        // Saves the camera anchor's rotation, and below its position, so EndRecord and ResetAll
        // can undo the pose StartRecord sets.
        CameraRot = FixedPostion.localEulerAngles;
        Effect.SetActive(false);
        XingXing.SetActive(false);
        chuang.SetActive(false);
        star.SetActive(false);
        this.transform.eulerAngles = new Vector3(0,-60,0);
        huatong.SetActive(false);
        IsRecive=false;
        Click.SetActive(false);
        FixedPos=FixedPostion.localPosition;
	}
	
	void Start () {

        state = 0;
        canClick = false;
        Click.SetActive(false);
        Changcheng.SetActive(false);
         // The model starts squashed and slightly low, then grows to full height over one second
         // with an overshoot.
         this.transform.localPosition=new Vector3(0,-0.1f,0);
		this.transform.localScale=new Vector3(1,0.1f,1);
        this.transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
		this.transform.DOScaleY(1,1).SetEase(Ease.OutBack);
        this.GetComponent<Animation>().Play("fk15_huahua");
        // Timeline: Drawing at 3 s, the effect arrives at 6 s, and the turn ends with Question at
        // 9 s.
        Invoke("Drawing", 3f);

	}
    float timer = 0;
    bool SpeakIsOver=false;
	void Update () {
        if (SpeakIsOver)
        {
            // After EndRecord, taps come back only after 5 seconds of frame time; at 60 fps that
            // is about 300 frames.
            timer += Time.deltaTime;
            if (timer > 5f)
            {
                Click.SetActive(true);
                timer = 0;
                canClick = true;
                SpeakIsOver = false;
            }
			
        }
		
        switch(state)
        {
            case 0:
                    if(!this.GetComponent<Animation>().IsPlaying("fk15_huahua"))
                    {
                        this.GetComponent<Animation>().Play("fk15_huahua");
                    }
                break;
                
           
            case 1:
                     if(!this.GetComponent<Animation>().IsPlaying("fk15_shuohua"))
                    {
                        this.GetComponent<Animation>().Play("fk15_shuohua");
                    }
                break;
            case 2:
                     // Once "fk15_dihuatong" has ended, "fk15_dihuatongxunhuan" loops.
                     if(!this.GetComponent<Animation>().IsPlaying("fk15_dihuatong"))
                    {
                       this.GetComponent<Animation>().Play("fk15_dihuatongxunhuan");
                    }
                   
                break;
            // States 3, 5, 6 and -1 loop nothing, so clips started by EndRecord or the coroutines
            // are not overridden.
            case 3:
                break;
            case 4:
                       if(!this.GetComponent<Animation>().IsPlaying("fk15_kanxingxing"))
                    {
                        this.GetComponent<Animation>().Play("fk15_kanxingxing");
                    }
                    break;
            case 5:
                break;
            case 6:
                    break;
            default:
                break;
        }

        if (canClick)
        {
            // A mouse press or the first touch ending counts as a tap; the ray is cast from
            // Input.mousePosition in both cases.
            if (Input.GetMouseButtonDown(0) || (Input.touchCount>0&&Input.GetTouch(0).phase==TouchPhase.Ended) )
            {
                Ray ray;
                RaycastHit hit;
                ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.transform.name=="shaxiaopi_01" )
                    {
                        // Only a hit on shaxiaopi_01 while waiting in state 3 starts the ending
                        // sequence.
                        if (state == 3)
                        {
                            Click.SetActive(false);
                            canClick = false;
                           StartCoroutine("ShowAnimation1");
                        }

                    }
                         // Every hit, whatever its name, calls NoVoice, which only acts in state 2
                         // before a voice was received.
                         NoVoice();
                }
            }
        }
	}
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // Assumes the model has a parent transform; the component on it is optional.
        MoveModelToCamera moveModelToCamera = this.transform.parent.GetComponent<MoveModelToCamera>();
        if (moveModelToCamera)
        {
            moveModelToCamera.SetFix(fix);
        }
    }
    void NoVoice()
    {
        // Reached both from the 30 s timer and from any tap during recording.
        if (state == 2&&!IsRecive)
        {
            script.PlayAudioClip(playVoice[1],0, false);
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
        script.PlayAudioClip(playVoice[2], 0, false);
        this.GetComponent<Animation>().Play("fk15_shuohua");
    }
    public override void OnGameShow()
    {
        
    }
    void Drawing()
    {
        Effect.SetActive(true);
        
        // Once the move ends, Changcheng grows along Z from 0 to 1 while the model turns to -180
        // degrees over 3 s, and the end of that turn starts Question.
        Effect.transform.DOMove(EffectPos.transform.position, 3f).OnComplete(()=> {
            Changcheng.SetActive(true);
            Effect.SetActive(false);
           Changcheng.transform.localScale = new Vector3(1, 1,0);
          Changcheng.transform.DOScaleZ(1, 1f).SetEase(Ease.OutBack);
          this.transform.DORotate(new Vector3(0,-180, 0),3f,RotateMode.Fast).OnComplete(()=> Question());

        });
    }
    /// <summary>
    /// Reached from the 60 s timer or early through Skill.
    /// </summary>
    void EndRecord()
    {
        state = 3;
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("Skill2", false);
            uiScreen.SendMessage("ProgressBar", false);
        }
        if (IsRecive)
        {
            ReceiveVoice();
        }
        huatong.SetActive(false);
        // PlayParticle restarts star if StartRecord left it active.
        PlayParticle(star);
        FixedPostion.localPosition = FixedPos;
        FixedPostion.localEulerAngles = CameraRot;
        this.GetComponent<Animation>().Play("fk15_shuohua");
        script.PlayAudioClip(playVoice[3],0,false);

        SpeakIsOver = true;
        // Taps stay off until Update's 5 second countdown turns them back on.
        canClick = false;
    }
    void Question()
    {
        state = 1;
        PlayParticle(yan);
        Changcheng.SetActive(false);
        huabi.SetActive(false);
        huaban.SetActive(false);
        this.GetComponent<Animation>().Play("fk15_shuohua");
        script.PlayAudioClip(playVoice[0], 0, false);
        // Recording begins 12 seconds after the question starts.
        Invoke("StartRecord", 12f);
    }

    void StartRecord()
    {
        state = 2;
        canClick = true;
        PlayParticle(star);
        huatong.SetActive(true);
        // Moves the camera anchor to a fixed recording pose.
        FixedPostion.localPosition = new Vector3(0,0.7f,-1);
        FixedPostion.localEulerAngles=new Vector3(15,0,90);
        this.GetComponent<Animation>().Play("fk15_dihuatong");
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("ProgressBar", true);
        }
       // Relative to this call: prompt at 30 s, countdown voice at 54 s, end of recording at 60 s.
       Invoke("NoVoice", 30f);
        Invoke("EndRecord",60);
        Invoke("TimeDown",54);

    }
    void TimeDown()
    {
        script.PlayAudioClip(playVoice[15], 0, false);
    }
    /// <summary>
    /// From the tap to EndGame takes about 24 s: 7 s here, 8 s in ShowAnimation2, 7 s in
    /// ShowAnimation3 and the 2 s Invoke.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        yield return new WaitForSeconds(1f);
        XingXing.SetActive(true);
        script.PlayAudioClip(playVoice[5], 0, false);
        this.GetComponent<Animation>().Play("fk15_shuohua");
        yield return new WaitForSeconds(3f);
        state = 4;
        this.GetComponent<Animation>().Play("fk15_kanxingxing");
        yield return new WaitForSeconds(3f);
        XingXing.SetActive(false);
        // State -1 hits the default case, so the sleep clip in ShowAnimation2 is not replaced.
        state = -1;
        StartCoroutine("ShowAnimation2");
    }
    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(1f);
        this.GetComponent<Animation>().Play("fk15_shuijiao");
        script.PlayAudioClip(playVoice[6], 0, false);
        chuang.SetActive(true);
        PlayParticle(yan);
        yield return new WaitForSeconds(7f);
        chuang.SetActive(false);
        PlayParticle(yan);
        StartCoroutine("ShowAnimation3");
    }
    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1f);
        script.PlayAudioClip(playVoice[7], 0, false);
        this.GetComponent<Animation>().Play("fk15_shuohua");
        yield return new WaitForSeconds(3f);
        shaxiaopi.SetActive(false);
        PlayParticle(yan);
        tiaosepan.SetActive(false);
        feichuan.GetComponent<Animation>().Play("fk14_fly");
        yield return new WaitForSeconds(3f);
        Invoke("EndGame", 2f);
    }
    /// <summary>
    /// Poses the model at the given time of the named clip by enabling its state, sampling once and
    /// disabling it again.
    /// </summary>
    void AnimationReset(string name, float time)
    {
        GetComponent<Animation>()[name].time = time;
        GetComponent<Animation>()[name].enabled = true;
        GetComponent<Animation>().Sample();
        GetComponent<Animation>()[name].enabled = false;
    }
    void EndGame()
    {

        // Stops pending timers and coroutines so nothing from the scene runs after the end.
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(playVoice[9], 0, false);
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("ReGame", true);
        }
    }
    /// <summary>
    /// An inactive object is only activated; an active one has its particle system stopped and
    /// played to restart it.
    /// </summary>
    void PlayParticle(GameObject se)
    {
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
    public override void Skill()
    {
        // EndRecord runs first and then CancelInvoke clears the NoVoice, TimeDown and EndRecord
        // timers set by StartRecord; Update's 5 s countdown is not an Invoke and still runs.
        EndRecord();
        
        CancelInvoke();
    }
    public GameObject huaban;
    public GameObject yan;
    public GameObject huatong;
    public GameObject star;
    public GameObject XingXing;

    public GameObject huabi;

    public GameObject chuang;
    public GameObject Changcheng;
    public GameObject Effect;
    public GameObject EffectPos;

    public GameObject shaxiaopi;
    public GameObject tiaosepan;
    public GameObject feichuan;
    public Transform FixedPostion;
    Vector3 FixedPos;
    Vector3 CameraRot;
    /// <summary>
    /// Restores the objects and taps to their starting state, drops pending timers and coroutines,
    /// and replays the drawing start.
    /// </summary>
    public override void ResetAll()
    {
        
        GameObject uiScreen = GameObject.Find("UIScreen(Clone)");
        if (uiScreen)
        {
            uiScreen.SendMessage("ReGame", false);
        }
        Click.SetActive(false);

        state = 0;
        canClick = false;
        Effect.SetActive(false);
        XingXing.SetActive(false);
        chuang.SetActive(false);
        shaxiaopi.SetActive(true);
        tiaosepan.SetActive(true);
        huabi.SetActive(true);
        huaban.SetActive(true);
        star.SetActive(false);
        huatong.SetActive(false);
        // Puts back position and rotation but not the scale set elsewhere; the camera pose comes
        // from the values saved in Awake.
        this.transform.localPosition = Vector3.zero;
        this.transform.eulerAngles = new Vector3(0,-60,0);
        Effect.transform.position = Click.transform.position;
        Changcheng.SetActive(false);
        FixedPostion.localPosition = FixedPos;
        FixedPostion.localEulerAngles = CameraRot;
        CancelInvoke();
        StopAllCoroutines();
        // Same restart as Start but without the rise tween, so the model appears at once.
        this.GetComponent<Animation>().Play("fk15_huahua");
        Invoke("Drawing", 3f);
        IsRecive=false;


    }


}
