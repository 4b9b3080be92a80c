/*
 * Runs a tap-driven AR scene as a step machine held in index. Start caches the original poses and
 * hides the fruits and every ring but the first. Update then advances index in two ways: from
 * raycast taps on named colliders, and from the voice manager's IsPlaying(0) turning false. The
 * steps run through a drink, a cup move, a tweened pour that hands off to HasDropwater through
 * Invoke, a second drink, and three fruit picks; index 9 then becomes 0 and is reported to the UI
 * screen. ResetAll puts the pieces back to the cached state and sets index to 1.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
public class Cup : ARLogicBase
{
	#region Private Field
	/// <summary>
	/// Step counter: 1 first drink, 2 table tap, 3 pour, 4 cup tap, 5 waiting for speech, 6 to 8
	/// fruit taps, 9 finish. After the finish it is 0, which no tap branch accepts, so taps do
	/// nothing until ResetAll.
	/// </summary>
	int index = 1;

	/// <summary>
	/// Fruits not yet shown; each fruit tap removes one, so three taps empty it, matching the index
	/// run from 6 to 9.
	/// </summary>
	List<GameObject> fruits;
	public AudioClip[] clips;

	GameObject loveCup,gas;
	public GameObject cloud;
	Animator anim;
	public GameObject desk;

	GameObject fruit;
	/// <summary>
	/// Starting local pose and parent of normalCups[0], captured in Start and written back by
	/// HasDropwater and ResetAll.
	/// </summary>
	Vector3 loveCupPrePos, normalCupPrePos;
	public GameObject[] normalCups;
	Quaternion normalCupPreRotation;
	Vector3 normalCupPreScale;
	Transform normalCupParent;
	public GameObject[] rings;
	/// <summary>
	/// Love cup material color before any fruit tint, restored by ResetAll.
	/// </summary>
	Color color;

	Animator cup;

	PlayMovie plane;
    GetMovieData MovieData = new GetMovieData();

	GameObject screen;
	Transform PlanePosition;
	#endregion

	#region Unity Functions
	void Awake()
	{        
		loveCup=transform.Find("mesh/ar01_cup").gameObject;
		gas=transform.Find("color mesh/ar01_beizi/gas").gameObject;
		anim = transform.Find("color mesh/juanjuanyang_01").GetComponent<Animator>();
		cup = transform.Find ("color mesh/ar01_beizi").GetComponent<Animator> ();

		// Can be null; every use of screen is guarded.
		screen = GameObject.Find("UIScreen(Clone)");
		PlanePosition = transform.parent.parent.Find("PlanePosition");
	}
	// Use this for initialization
	void Start () {
		
		script=GameObject.Find("ARVoice").GetComponent<VoiceManager>();
		fruits = new List<GameObject> ();
		fruits.Add (transform.Find ("mesh/grape").gameObject);
		fruits.Add (transform.Find ("mesh/cantaloup").gameObject);
		fruits.Add (transform.Find ("mesh/orange").gameObject);

		foreach (var item in fruits) {
			item.SetActive (false);
		}


		normalCups [0].SetActive (true);
		// The second cup stays active but sits on the Hide layer; the drinks switch it to AR and
		// the drink-end check switches it back.
		SetAllLayer (normalCups [1].transform, "Hide");

		normalCupPrePos = normalCups[0].transform.localPosition;
		normalCupPreRotation = normalCups [0].transform.localRotation;
		normalCupPreScale = normalCups [0].transform.localScale;
		normalCupParent=normalCups [0].transform.parent;

		loveCupPrePos=loveCup.transform.localPosition;
		color = loveCup.transform.GetComponent<Renderer> ().material.color;

		cloud.SetActive (false);
		gas.SetActive (true);

		foreach (var item in rings) {
			item.SetActive (false);
		}
		rings [0].SetActive (true);

		// A Plane under the grandparent means a movie plays first; the idle animation and looping
		// clips[6] then start from Update once plane.isFinish is set.
		if (transform.parent.parent.FindChild ("Plane")) {
			hasMovie = true;
			plane = transform.parent.parent.Find ("Plane").GetComponent<PlayMovie> ();
			MovieData.GetData(GetMovieData.Jsoncontent, "BS0201MK2017AXSB.mp4", "zhuxiaopang", out moviePosition, out duration);
			plane.position = moviePosition;
			plane.duration = duration;
			plane.StartPlay ();
		} else {
			anim.Play ("idle");
			script.PlayAudioClip (clips[6], 1,true);
		}
	}

	// Update is called once per frame
	void Update () {
		if (cup.transform.localPosition.y < 0.45f) {
			if (cup.transform.localPosition.x < -0.0018f) {
				cup.transform.localPosition = new Vector3 (-0.018f, cup.transform.localPosition.y, cup.transform.localPosition.z);
			}
		}
		// Without tracking loss the movie plane is pinned at a fixed local pose; after loss it
		// copies PlanePosition's world rotation and local position.
		if (hasMovie&&!isLose) {
			plane.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 0));
			plane.transform.localPosition = new Vector3 (0.1f, 0.1f, 0);
		}else if(hasMovie&&isLose){
            plane.transform.rotation = PlanePosition.rotation;
            plane.transform.localPosition = PlanePosition.localPosition;
        }
		// isFinish is cleared here so the idle start and looping clip run once per movie end.
		if (hasMovie&&plane.isFinish) {
			anim.Play ("idle");
			plane.isFinish = false;
			script.PlayAudioClip (clips[6], 1,true);
		}

		// Moves to step 2 only after the first drink is over: ring 0 off, IsPlaying(0) false, and
		// the love cup still at its start position.
		if(index==1&&!rings[0].activeInHierarchy&&!script.IsPlaying(0)
			&&loveCup.transform.localPosition==loveCupPrePos){
			index = 2;
			rings [1].SetActive (true);
		}


		if (Input.GetMouseButtonDown (0)) {

			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast (ray, out hit)) {
				if (hit.collider.name == "juanjuanyang"&&index==1) {
					//主动倒水
					script.PlayAudioClip(clips[0],0,false);
					anim.Play ("drink1");
					gas.SetActive (false);
					rings [0].SetActive (false);
					normalCups [0].SetActive (false);
					normalCups [1].SetActive (true);
					SetAllLayer(normalCups [1].transform,"AR");
				}else if (hit.collider.name == "ar01_zhuozi"&&index==2&&rings[1].activeSelf) {
					//换杯子
					rings[1].SetActive(false);
					script.PlayAudioClip(clips[1],0,false);
					// index only becomes 3 when the tween completes; rings[1] goes off at the first
					// tap, so repeat taps on the table during the 2 second move are ignored.
					loveCup.transform.DOLocalMoveY (0.368f, 2.0f, false).OnComplete(delegate{
						rings[3].SetActive(true);
						index = 3;
					});
				}else if (hit.collider.name == "ar01_beizi"&&index==3) {
					//倒壳子
					rings[3].SetActive(false);
					// Lifts then slides the cup, each in 0.2 s; HasDropwater fires 2 s after the
					// slide ends, giving the pour animation and particles time before step 4.
					cup.transform.DOLocalMoveY (0.585f, 0.2f, false).OnComplete (

						delegate() {
							cup.transform.DOLocalMoveX (-0.033f, 0.2f, false).OnComplete (
								delegate {
									Invoke("HasDropwater",2.0f);
									cup.Play ("daoshui");
									//开始播放粒子系统
									hit.transform.Find ("water").GetComponent<ParticleSystem> ().Play ();
                                }
                            );
                        }
					);
				}else if (hit.collider.name == "ar01_cup"&&index==4) { //被动倒水
					rings[2].SetActive(false);
					anim.Play ("drink2");
					normalCups [0].SetActive (false);
					SetAllLayer(normalCups [1].transform,"AR");
					script.PlayAudioClip(clips[2],0,false);
					index = 5;
				}else if (hit.collider.name == "ar01_cup"&&(index==6||index==7||index==8)) {
					cloud.SetActive (true);
					if (index == 6) {
						script.PlayAudioClip(clips[3],0,false);
					}else {
						
					}
					// Example: with fruits [grape, cantaloup, orange], random 1 shows cantaloup,
					// tints the cup green and leaves [grape, orange]; any fruit shown before is
					// hidden first.
					int random = 0;
					if (fruit) {
						fruit.SetActive (false);
					}
					random=Random.Range(0,fruits.Count);
					fruit = fruits [random];
					fruits.RemoveAt (random);
					fruit.SetActive (true);
					switch(fruit.name){
					case "cantaloup":
						loveCup.GetComponent<Renderer> ().material.color = Color.green;
						break;
					case "grape":
						loveCup.GetComponent<Renderer> ().material.color = Color.magenta;
						break;
					case "orange":
						// RGB 255, 92, 1 scaled into the 0 to 1 range.
						loveCup.GetComponent<Renderer> ().material.color = new Color(255/255.0f,92/255.0f,1/255.0f);
						break;
					}
					index++;
				}

			}
		}

		//先喝水结束喝水，自己端起来的喝水动作
		if ((anim.GetCurrentAnimatorStateInfo (0).IsName ("drink1") || anim.GetCurrentAnimatorStateInfo (0).IsName("drink2")) && !script.IsPlaying(0)) {
			// Ends either drink once IsPlaying(0) is false. Play takes effect on the next animator
			// update, so the check below still sees drink2 and hides the gas again after the
			// second drink.
			anim.Play("idle");
			normalCups [0].SetActive (true);
			SetAllLayer(normalCups [1].transform,"Hide");
			gas.SetActive (true);

			if ( anim.GetCurrentAnimatorStateInfo (0).IsName("drink2")) {
				gas.SetActive (false);
			}
		}


		// Step 5 waits for the drink2 clip to finish before showing ring 2 and accepting fruit
		// taps.
		if (index == 5&&!script.IsPlaying(0)) {
			rings [2].SetActive (true);
			index = 6;
		}

		// Reached after the third fruit tap. Setting 0 blocks further taps, Stop(1) ends the loop
		// started with 1, and the screen gets ReGame true.
		if (index == 9) {
			index = 0;  //通关

			rings[2].SetActive(false);
			script.Stop(1);
			script.PlayAudioClip(clips[5],0,false);
			if (screen)
			{
				screen.SendMessage("ReGame", true);
			}
		}
	}


	#endregion

	/// <summary>
	/// Called through Invoke at the end of the pour; puts normalCups[0] back under its cached
	/// parent and pose, shows ring 2 and opens step 4.
	/// </summary>
	void HasDropwater(){
		rings[2].SetActive(true);
		normalCups [0].transform.parent = normalCupParent;
		normalCups [0].transform.localPosition = normalCupPrePos;
		normalCups [0].transform.localRotation = normalCupPreRotation;
		normalCups [0].transform.localScale = normalCupPreScale;

		index = 4;
	}

    /// <summary>
    /// 如果为false可以进行平移缩放旋转
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // The fix flag is forwarded to the parent's MoveModelToCamera when one is present.
        MoveModelToCamera m = transform.parent.GetComponent<MoveModelToCamera>();
        if (m)
        {
            m.SetFix(fix);
        }
    }

	public override void ResetAll ()
	{
		if (screen)
		{
			screen.SendMessage("ReGame", false);
		}
		if (hasMovie) {
			plane.isFinish = false;
			plane.SetAllLayer (transform.parent.GetChild (0).GetChild (0), "Hide");
			plane.StartPlay ();
		} else {
			anim.Play("idle");
			script.PlayAudioClip(clips[6],1,true);
		}

		// Rebuilt because the fruit taps removed entries from the list.
		fruits.Clear ();
		fruits.Add (transform.Find ("mesh/grape").gameObject);
		fruits.Add (transform.Find ("mesh/cantaloup").gameObject);
		fruits.Add (transform.Find ("mesh/orange").gameObject);
		foreach (var item in fruits) {
			item.SetActive (false);
		}
		foreach (var item in rings) {
			item.SetActive (false);
		}
		rings [0].SetActive (true);
		print ("重新开始");
		normalCups [0].SetActive (true);
		SetAllLayer (normalCups [1].transform,"Hide");

		normalCups [0].transform.localPosition = normalCupPrePos;
		normalCups [0].transform.localRotation = normalCupPreRotation;
		normalCups [0].transform.localScale = normalCupPreScale;

		// Drops a pending HasDropwater so a reset during the pour cannot later set index to 4.
		CancelInvoke ();
		// Rewinds the love cup's tween, and the cached position is then written as well.
		loveCup.transform.DORewind ();
		loveCup.transform.localPosition=loveCupPrePos;
		gas.SetActive (false);
		cloud.SetActive (false);
		loveCup.transform.GetComponent<Renderer>().material.color=color;

		index = 1;

	}
}
