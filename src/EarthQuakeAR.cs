/*
 * Runs an AR earthquake scene: a tap on the object whose collider is named "house_10_02" starts a
 * repeating shake of this object's transform, then houses sink and turn into ruins with fire and
 * smoke, while trees, fence, light and road tilt or move and three characters switch animation.
 * Start records the starting transforms, and PlayAgain (through ResetAll) restores them and the
 * audio so the sequence can run again. The isPlay flag and the time1/time2 durations are shared
 * between the shake loop and the coroutines that speed it up and stop it. Three AudioSources added
 * at start carry background music, dialog and one-shot effects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class EarthQuakeAR : ARLogicBase {
	public GameObject fence;
	public GameObject flower;
	public GameObject land;
	public GameObject road1;
	public GameObject road2;
	public GameObject road3;
	public GameObject light;
	public GameObject grass1;
	public GameObject grass2;
	public GameObject grass3;
	public GameObject grass4;
	public GameObject log;
	public GameObject tree;
	public GameObject tree1;
	public GameObject tree2;
	public GameObject tree3;
	public GameObject tree4;
	public GameObject tree5;
	public GameObject tree6;
	public GameObject tree7;
	public GameObject oldWoman1;
	public GameObject oldWoman2;
	public GameObject oldWoman3;
	public GameObject stone;
	//遗迹
	public GameObject ruins1;
	public GameObject ruins2;
	public GameObject ruins3;
	public GameObject zhishi;
	public GameObject fire1;
	public GameObject fire2;
	public GameObject fire3;
	public GameObject smoke1;

	public GameObject fire4;
	public GameObject fire5;
	public GameObject fire6;
	public GameObject smoke2;

	public GameObject fire7;
	public GameObject fire8;
	public GameObject smoke3;

	public GameObject fire9;
	public GameObject fire10;

	public GameObject house1;
	public GameObject house2;
	public GameObject house3;

	public GameObject tree01;
	public GameObject tree02;
	public GameObject tree03;
	public GameObject tree04;
	public GameObject tree05;
	public GameObject tree06;
	public GameObject tree07;

	//地震
	public AudioClip clickClip;
	public AudioClip quakeClip;
	public AudioClip birdClip;
	//背景音乐
	public AudioClip background;
	public AudioClip quakeFire;
	public AudioClip againClip;

	AudioSource audBg;
	AudioSource audDialog;

	AudioSource audEffect;

	Animator aniOld1;
	Animator aniOld2;
	Animator aniOld3;

	/// <summary>
	/// Durations in seconds of the shake tweens; one cycle is time1 + time2 + time1, so 0.03 + 0.06
	/// + 0.03 = 0.12 s, and StartQuake lowers it to 0.001 + 0.002 + 0.001 = 0.004 s.
	/// </summary>
	private	float time1 = 0.03f;
	private	float time2 = 0.06f;
	/// <summary>
	/// Starting local positions and Euler angles captured by RecordTransform; PlayAgain writes them
	/// back to undo every move and rotation made in SenceChange.
	/// </summary>
	private Vector3 house1Position;
	private Vector3 house2Position;
	private Vector3 house3Position;
	private Vector3 road2Position;
	private Vector3 road3Position;
	private Vector3 stonePosition;

	private Vector3 fencePosition;
	private Vector3 fenceRoate;
	private Vector3 lightRoate;
	private Vector3 treeRoate;
	private Vector3 tree1Roate;
	private Vector3 tree2Roate;
	private Vector3 tree3Roate;
	private Vector3 tree4Roate;
	private Vector3 tree5Roate;
	private Vector3 tree6Roate;
	private Vector3 tree7Roate;
	private Vector3 tree6Position;
	private Vector3 tree7Position;
	private Vector3 tree01Roate;
	private Vector3 tree02Roate;
	private Vector3 tree03Roate;
	private Vector3 tree04Roate;
	private Vector3 tree05Roate;
	private Vector3 tree06Roate;
	private Vector3 tree07Roate;


	/// <summary>
	/// Gates the recursive EarthQuake loop; PlayQuickly clears it to end the shake and PlayAgain
	/// sets it again.
	/// </summary>
	private bool isPlay=true;
	// Use this for initialization
	void Start () {
		aniOld1 = oldWoman1.GetComponent<Animator> ();
		aniOld2 = oldWoman2.GetComponent<Animator> ();
		aniOld3 = oldWoman3.GetComponent<Animator> ();
		RecordTransform ();
		zhishi.SetActive (false);
		// The indices below count every AudioSource on this object in component order, so any
		// source already on it would take index 0 and shift which clip plays where.
		gameObject.AddComponent<AudioSource>();
		gameObject.AddComponent<AudioSource>();
		gameObject.AddComponent<AudioSource>();
		AudioSource[] ass = this.GetComponents<AudioSource>();
		audBg = ass[1];
		audDialog = ass[0];
		audEffect = ass [2];
		audBg.clip = background;
		audBg.Play ();
		// TwoSecond shows the zhishi prompt two seconds after the background music starts.
		StartCoroutine ("TwoSecond");
		audBg.loop = true;
	}
	/// <summary>
	/// Must run before any tween moves these objects, because the stored values are the only record
	/// of the untouched layout.
	/// </summary>
	private void RecordTransform(){
		house1Position = house1.transform.localPosition;
		house2Position = house2.transform.localPosition;
		house3Position = house3.transform.localPosition;
		road2Position = road2.transform.localPosition;
		road3Position = road3.transform.localPosition;
		stonePosition = stone.transform.localPosition;
		fencePosition = fence.transform.localPosition;
		fenceRoate = fence.transform.localEulerAngles;
		lightRoate = light.transform.localEulerAngles;
		treeRoate = tree.transform.localEulerAngles;
		tree1Roate = tree1.transform.localEulerAngles;
		tree2Roate = tree2.transform.localEulerAngles;
		tree3Roate = tree3.transform.localEulerAngles;
		tree4Roate = tree4.transform.localEulerAngles;
		tree5Roate = tree5.transform.localEulerAngles;
		tree6Roate = tree6.transform.localEulerAngles;
		tree7Roate = tree7.transform.localEulerAngles;
		tree6Position = tree6.transform.localPosition;
		tree7Position = tree7.transform.localPosition;
		 tree01Roate = tree01.transform.localEulerAngles;
		 tree02Roate = tree02.transform.localEulerAngles;
		 tree03Roate = tree03.transform.localEulerAngles;
		 tree04Roate = tree04.transform.localEulerAngles;
		 tree05Roate = tree05.transform.localEulerAngles;
		 tree06Roate = tree06.transform.localEulerAngles;
		 tree07Roate = tree07.transform.localEulerAngles;
	}
	IEnumerator TwoSecond(){
		yield return new WaitForSeconds (2);
		audDialog.clip = clickClip;
		audDialog.Play ();
		zhishi.SetActive (true);
	}
	/// <summary>
	/// Undoes SenceChange: hides ruins and fires, shows the houses, restores recorded transforms
	/// and background music, sets the characters back to "exercise_01", re-enables house2's
	/// collider and resets the shake state to its starting values. Smoke is not touched here
	/// because DesSmoke has already hidden it.
	/// </summary>
	private void PlayAgain(){
		ruins1.SetActive(false);
		fire1.SetActive(false);
		fire2.SetActive(false);
		fire3.SetActive(false);
		fire9.SetActive(false);
		fire10.SetActive(false);
		house1.SetActive(true);
		house1.transform.localPosition = house1Position;

		ruins2.SetActive(false);
		fire4.SetActive(false);
		fire5.SetActive(false);
		fire6.SetActive(false);
		house2.SetActive(true);
		house2.transform.localPosition = house2Position;

		ruins3.SetActive(false);
		fire7.SetActive(false);
		fire8.SetActive(false);
		house3.SetActive(true);
		house3.transform.localPosition = house3Position;

		road2.transform.localPosition = road2Position;
		road3.transform.localPosition = road3Position;
		stone.transform.localPosition = stonePosition;

		fence.transform.localPosition = fencePosition;
		fence.transform.localEulerAngles = fenceRoate;
		light.transform.localEulerAngles = lightRoate;
		tree.transform.localEulerAngles = treeRoate;
		tree1.transform.localEulerAngles = tree1Roate;
		tree2.transform.localEulerAngles = tree2Roate;
		tree3.transform.localEulerAngles = tree3Roate;
		tree4.transform.localEulerAngles = tree4Roate;
		tree5.transform.localEulerAngles = tree5Roate;
		tree6.transform.localEulerAngles = tree6Roate;
		tree7.transform.localEulerAngles = tree7Roate;
		tree6.transform.localPosition = tree6Position;
		tree7.transform.localPosition = tree7Position;
		tree01.transform.localEulerAngles = tree01Roate;
		tree02.transform.localEulerAngles = tree02Roate;
		tree03.transform.localEulerAngles = tree03Roate;
		tree04.transform.localEulerAngles = tree04Roate;
		tree05.transform.localEulerAngles = tree05Roate;
		tree06.transform.localEulerAngles = tree06Roate;
		tree07.transform.localEulerAngles = tree07Roate;
		audBg.clip = background;
		audBg.volume = 1f;
		audBg.Play ();
		StartCoroutine ("TwoSecond");
		aniOld1.Play ("exercise_01");
		aniOld2.Play ("exercise_01");
		aniOld3.Play ("exercise_01");
		house2.GetComponent<Collider> ().enabled = true;
		isPlay = true;
		time1 = 0.03f;
		time2 = 0.06f;
	}
	public override void SetObjFix(bool fix)
	{
		// The parent must carry MoveModelToCamera for the flag to reach it; without that component
		// only the base class handles the flag.
		base.SetObjFix(fix);//解除当前物体固定。具体参照ARLogicBase类.SetObjFix无需了解。
		MoveModelToCamera move = transform.parent.GetComponent<MoveModelToCamera>();
		if (move)
		{
			move.SetFix(fix);
		}
	}
	public override void ResetAll()
	{
		// The UI is found by its instantiated name; if none exists the message is skipped and the
		// scene still resets.
		GameObject ui = GameObject.Find("UIScreen(Clone)");
		if (ui)
		{
			ui.SendMessage("ReGame", false);
		}
		PlayAgain();
	}

	/// <summary>
	/// Each cycle rotates to absolute angles (8,0,0), then (-8,0,0), then zero, and the last
	/// OnComplete calls EarthQuake again. time1 and time2 are read fresh on every tween, so changes
	/// made elsewhere take effect on the next step. isPlay is checked only when a cycle starts, so
	/// the cycle already running still finishes at zero.
	/// </summary>
	private void EarthQuake(){
		if (isPlay) {
			transform.DOLocalRotate (new Vector3 (8, 0, 0), time1).OnComplete (delegate() {
				transform.DOLocalRotate (new Vector3 (-8, 0, 0), time2).OnComplete (delegate() {
					transform.DOLocalRotate (new Vector3 (0, 0, 0), time1).OnComplete (delegate() {
						EarthQuake ();
					});
				});
			});
		}
	}
	/// <summary>
	/// Hides the smoke after the given delay; SenceChange passes each house's sinking time so smoke
	/// and house clear together.
	/// </summary>
	IEnumerator DesSmoke(GameObject smoke,float time){
		yield return new WaitForSeconds (time);
		smoke.SetActive (false);
	}
	private void SenceChange(){
		// Houses sink to local Y -2 over 4, 3 and 5 seconds; at the end of each tween the house is
		// swapped for its ruins and fires. House1's completion at 4 s also switches the background
		// to the fire clip at volume 0.2.
		house1.transform.DOLocalMoveY (-2, 4).OnComplete (delegate() {
			ruins1.SetActive(true);
			fire1.SetActive(true);
			fire2.SetActive(true);
			fire3.SetActive(true);
			fire9.SetActive(true);
			fire10.SetActive(true);
			house1.SetActive(false);
			audBg.clip = quakeFire;
			audBg.volume = 0.2f;
			audBg.Play();
		});
		house2.transform.DOLocalMoveY (-2, 3).OnComplete (delegate() {
			ruins2.SetActive(true);
			fire4.SetActive(true);
			fire5.SetActive(true);
			fire6.SetActive(true);
			house2.SetActive(false);
		});
		house3.transform.DOLocalMoveY (-2, 5).OnComplete (delegate() {
			ruins3.SetActive(true);
			fire7.SetActive(true);
			fire8.SetActive(true);
			house3.SetActive(false);
		});
		smoke1.SetActive (true);
		smoke2.SetActive (true);
		smoke3.SetActive (true);
		StartCoroutine (DesSmoke (smoke1, 4));
		StartCoroutine (DesSmoke (smoke2, 3));
		StartCoroutine (DesSmoke (smoke3, 5));
		road2.transform.DOLocalMoveY (-3, 2).OnComplete (delegate() {
		});
		road3.transform.DOLocalMoveY (1, 3);
		stone.transform.DOLocalMoveY (1, 2);
		fence.transform.DOLocalRotate(new Vector3(320,180,325),3);
		// The fence tween lasts 3 s and WaitPlay waits 8 s more, so the replay prompt comes 11 s
		// after the scene change, or 13 s after the tap.
		fence.transform.DOLocalMove (new Vector3 (-0.5f, -0.3f, 2.5f), 3).OnComplete (delegate() {
			StartCoroutine(WaitPlay(8));
		});
		light.transform.DOLocalRotate (new Vector3 (-10, 0, 0), 2);
		tree.transform.DOLocalRotate (new Vector3(0,180,60), 3);
		tree1.transform.DOLocalRotate (new Vector3(0,180,-60), 3);
		tree2.transform.DOLocalRotate (new Vector3(0,180,-60), 3);
		tree3.transform.DOLocalRotate (new Vector3(0,180,60), 3);
		tree4.transform.DOLocalRotate (new Vector3(0,180,60), 3);
		tree5.transform.DOLocalRotate (new Vector3(0,180,-60), 3);
		tree6.transform.DOLocalRotate (new Vector3(0,180,60), 3);
		tree7.transform.DOLocalRotate (new Vector3(0,180,60), 3);
		tree6.transform.DOLocalMoveY (0.8f, 2);
		tree7.transform.DOLocalMoveY (1.8f, 2);
		tree01.transform.DOLocalRotate (new Vector3 (350,0,0), 3);
		tree02.transform.DOLocalRotate (new Vector3 (350,0,0), 3);
		tree03.transform.DOLocalRotate (new Vector3 (60,0,0), 2);
		tree04.transform.DOLocalRotate (new Vector3 (60,0,0), 3);
		tree05.transform.DOLocalRotate (new Vector3 (0,0,60), 3);
		tree06.transform.DOLocalRotate (new Vector3 (60,0,0), 3);
		tree07.transform.DOLocalRotate (new Vector3 (0,0,60), 3);
		// Every character switches to the "trip_01" state at the same moment the scene change
		// begins.
		aniOld1.Play("trip_01");
		aniOld2.Play("trip_01");
		aniOld3.Play("trip_01");

	}
	/// <summary>
	/// Tells the UI the run has ended with ReGame true, then stops the background music and plays
	/// the replay clip on the effect source.
	/// </summary>
	IEnumerator WaitPlay(float time){
		yield return new WaitForSeconds (time);
		GameObject ui = GameObject.Find("UIScreen(Clone)");
		if (ui)
		{
			ui.SendMessage("ReGame", true);
		}
		audEffect.clip = againClip;
		audBg.Stop ();
		audEffect.Play ();
	}
	/// <summary>
	/// Timeline from the tap: the shake starts at the slow durations; after 2 s the scene changes
	/// and the durations drop so the next tweens run fast; PlayQuickly stops the shake 6.5 s later,
	/// about 8.5 s after the tap.
	/// </summary>
	IEnumerator StartQuake(){
		EarthQuake ();
		yield return new WaitForSeconds (2);
		SenceChange ();
		StartCoroutine (PlayQuickly ());
		time1 = 0.001f;
		time2 = 0.002f;
	}
	IEnumerator PlayQuickly(){
		yield return new WaitForSeconds (6.5f);
		// Clearing the flag lets the running cycle end without starting another, and the 1 s
		// rotate to zero settles this object's rotation at zero.
		isPlay = false;
		transform.DOLocalRotate (new Vector3 (0, 0, 0), 1);
	}
	// Update is called once per frame
	void Update () {
		//触摸拾取模型，注意MainScene中命中对象层级
		if (Input.GetKeyDown(KeyCode.Mouse0))
		{
			// A ray is cast from the main camera through the pointer position, and only the first
			// collider it hits is tested.
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hitInfo;
			if (Physics.Raycast(ray, out hitInfo))
			{
				// The match is by collider name, so renaming that object in the scene stops the
				// quake from ever starting.
				if(hitInfo.collider.name=="house_10_02")
				{
					zhishi.SetActive (false);
					StartCoroutine (StartQuake ());
					//关闭背景音乐
					audBg.Stop();
					audEffect.clip = birdClip;
					audEffect.Play ();
					audDialog.clip = quakeClip;
					audDialog.Play();
					// Disabling the hit collider blocks a second tap from starting an overlapping
					// quake; PlayAgain re-enables house2's collider.
					hitInfo.collider.gameObject.GetComponent<Collider>().enabled = false;
				}
			}
		}
	}
}
