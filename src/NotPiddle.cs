/*
 * Runs a tap-by-tap food lesson in which index tracks the step. Tapping the fish moves it from 1
 * to 2. It goes to 3 when voice channel 0 falls silent, to 4 when the dish holds seven children,
 * to 5 on a dish tap, and to 0 after the closing clip. The rings mark the next target. Tapping the
 * jelly at step 3 lowers the dish and lets the ControllerCup items be dragged. An optional Plane
 * child plays a video first; without one, clip 4 loops on channel 1. ResetAll returns everything
 * to step 1.
 */
using UnityEngine;
using DG.Tweening;
/// <summary>
/// 不要糟蹋食物
/// </summary>
public class NotPiddle : ARLogicBase {
	public AudioClip[] clips;
	public GameObject[] rings;

    private GameObject dish;
    private ControllerCup[] foods;
    private Animator anim;

    private Vector3[] preFoodsPos;
    private Transform preFoodsParent;

    private Vector3 preDishPos;

	private PlayMovie plane;
    private GameObject screen;
    public GameObject cake;
    private Transform PlanePosition;
	private int index=1;
	private bool canChange=false;
	private float timer=0;
    GetMovieData MovieData = new GetMovieData();
    void Awake () {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();   
        dish=transform.Find("teshupanzi").gameObject;
		foods=transform.GetComponentsInChildren<ControllerCup>();
		anim=transform.parent.GetComponentInChildren<Animator> ();
        screen = GameObject.Find("UIScreen(Clone)");
        PlanePosition = transform.parent.Find("PlanePosition");
	}
	// Use this for initialization
	void Start () {
		if (transform.parent.FindChild ("Plane")) {
			hasMovie=true;
			plane=transform.parent.Find ("Plane").GetComponent<PlayMovie> ();

            MovieData.GetData(GetMovieData.Jsoncontent, "BS0203MK2017ASSR.mp4", "zhuxiaopang", out moviePosition, out duration);
            plane.position = moviePosition;plane.duration=duration;
            plane.StartPlay();
           

		} else {
			/**********动画前*首次扫描播放开场**********/
			script.PlayAudioClip (clips [4], 1, true);
        }
        cake.SetActive(false);
		preDishPos=dish.transform.localPosition;
		preFoodsParent=foods[0].transform.parent;
		// The dish starts raised to local y 2.5. The jelly tap later tweens it down to 0.3 over
		// one second.
		dish.transform.localPosition=new Vector3(preDishPos.x,2.5f,preDishPos.z);
		preFoodsPos=new Vector3[foods.Length];
		for (int i = 0; i < foods.Length; i++) {
			preFoodsPos[i]=foods[i].transform.localPosition;
			foods[i].canDrag=false;
			foods[i].isFinish=false;
		}
		foreach (var item in rings) {
			item.SetActive(false);
		}
		rings[0].SetActive(true);
		anim.Play ("idle");
		index=1;
	}
	
	// Update is called once per frame
	void Update () {
		// While the target is tracked, the video plane is pinned at a fixed local offset. Once
		// isLose is set, it copies the PlanePosition marker's rotation and local position instead.
		if (hasMovie && !isLose) {
			plane.transform.localRotation=Quaternion.Euler(new Vector3 (0, 0, 0));
			plane.transform.localPosition=new Vector3 (0.1f, 0.1f,0);
		}
		else if(hasMovie && isLose){
			plane.transform.rotation=PlanePosition.rotation;
			plane.transform.localPosition=PlanePosition.localPosition;
		}
		// isFinish is cleared as it is read, so the looping clip 4 starts once per finished video.
		if (hasMovie && plane.isFinish) {
			plane.isFinish=false;
			script.PlayAudioClip (clips [4], 1, true);
        }
		if(Input.GetMouseButtonDown(0)){
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast (ray, out hit)) {//点击食物 播放对应音频
				if(hit.collider.name == "ar03_yu01" && index==1){//鱼
					rings[0].SetActive(false);
					anim.Play ("talk");
					script.PlayAudioClip(clips[0],0,false);
					index=2;
				}
				if(hit.collider.name == "miaoxiaomei_01" && index==3){//果冻
					rings[1].SetActive(false);
					script.PlayAudioClip(clips[1],0,false);
					dish.transform.DOLocalMoveY(0.3f,1f);
					foreach (var item in foods) {
						item.canDrag=true;
					}
				}
				if(hit.collider.name == "teshupanzi" && index==4){//盘子
					rings[2].SetActive(false);
					script.PlayAudioClip(clips[2],0,false);
					canChange=true;
					anim.Play ("talk");
					index=5;
				}
			}

		}
		// canChange is set by the dish tap. After 2.5 s of summed deltaTime, every food is hidden
		// and the cake is shown. Resetting the flag and timer makes this happen once.
		if(canChange){
			timer+=Time.deltaTime;
			if(timer>2.5f){
                print("------------bian");
				foreach (var item in foods) {
					item.gameObject.SetActive(false);
				}
                cake.SetActive(true);
                canChange=false;
				timer=0;
			}
		}
		if(index==2 && !script.IsPlaying(0))	{//检测语音播放
			rings[1].SetActive(true);
			index=3;
		}
		// The step waits until the dish has exactly seven children; any other count keeps it at 3.
		if(index==3 && dish.transform.childCount==7){
			rings[2].SetActive(true);
			index=4;
		}
		// Stops the looping channel 1 clip and tells the UI screen, if it is found by name, that
		// the round ended. Index 0 matches no step, so nothing more happens until ResetAll.
		if(index==5 && !script.IsPlaying(0)){//检规语音播放
			script.PlayAudioClip(clips[3],0,false);
			script.Stop(1);
            if (screen) {
                screen.SendMessage("ReGame", true);
            }
            index=0;
		}
	}
    public override void ResetAll() {
        if (screen)
        {
            screen.SendMessage("ReGame", false);
        }
        if (hasMovie) {
            plane.gameObject.SetActive(true);
            plane.SetAllLayer(transform.parent.GetChild(0),"Hide");
            plane.isFinish=false;
            plane.StartPlay();
        } else {
            script.PlayAudioClip(clips[4], 1, true);
        }
        for (int i = 0; i < foods.Length; i++) {
            foods[i].gameObject.SetActive(true);
            // Reparenting must come before restoring localPosition, because the positions saved in
            // Start are relative to that original parent.
            foods[i].transform.parent=preFoodsParent;
            foods[i].transform.localPosition=preFoodsPos[i];
            foods[i].canDrag=false;
            foods[i].isFinish=false;
        }
		foreach (var item in rings) {
			item.SetActive(false);
		}
		rings[0].SetActive(true);
        cake.SetActive(false);
		index=1;
		canChange=false;
        dish.transform.localPosition = new Vector3(preDishPos.x, 2.5f, preDishPos.z);
        anim.Play("idle");
    }

    public override void SetObjFix(bool fix) {
        base.SetObjFix(fix);
        MoveModelToCamera model = transform.parent.GetComponent<MoveModelToCamera>();
        if (model) {
            model.SetFix(fix);
        }
    }
}
