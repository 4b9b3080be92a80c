/*
 * Runs a three-tap AR scene. Each tap on the "ar14_01" collider plays "fly", shows chibang, plays
 * a clip and slerps Earth toward one of three fixed rotations. index counts the taps from 1 to 3.
 * timer ends each rotation after 2.6 or 3.5 seconds and moves index on. At index 4 the scene waits
 * for the clip on 0 to end, plays the closing clip and sets 5. As in the other scenes, it starts
 * with the movie on a sibling "Plane" if there is one, and otherwise with the intro clips.
 * ResetAll cancels pending ActiveRing invokes.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
public class KinderGarten : ARLogicBase 
{
	public AudioClip[] clips;
	public GameObject ring;
	public GameObject Earth;
	public GameObject chibang;
	/// <summary>
	/// Set by a tap and cleared by timer; while it is true, the rotation block for the current
	/// index runs.
	/// </summary>
	bool canRotate = false;
	Animator gartenAnim;
	int index = 1;
	Quaternion earthPreRotation;
	PlayMovie plane;
	GetMovieData MovieData = new GetMovieData();
	/// <summary>
	/// Seconds since the current rotation began; set back to 0 at each step end and in ResetAll.
	/// </summary>
	float timer = 0;
	GameObject screen;
	Transform PlanePosition;
	void Awake ()
	{
		gartenAnim = transform.Find ("color mesh/ar14_youeryuan").GetComponent<Animator> ();
		script = GameObject.Find ("ARVoice").GetComponent<VoiceManager> ();
        screen = GameObject.Find("UIScreen(Clone)");
		PlanePosition = transform.parent.Find ("PlanePosition");
	}
	void Start ()
    {
		index = 1;
        chibang.SetActive (false);
        ring.SetActive (true);
        earthPreRotation = Earth.transform.localRotation;
        if (transform.parent.FindChild ("Plane")) {
			hasMovie = true;
			plane = transform.parent.Find ("Plane").GetComponent<PlayMovie> ();
			MovieData.GetData (GetMovieData.Jsoncontent, "BS0214MK2017NDKL.mp4", "zhuxiaopang", out moviePosition, out duration);
			plane.position = moviePosition;
			plane.duration = duration;
			plane.StartPlay ();
        }
		else {
			script.PlayAudioClip(clips[5],1,true);
			script.PlayAudioClip(clips[0],0,false);
		}
    }
	
	void Update ()
    {
		if (hasMovie && !isLose) {
			plane.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 0));
			plane.transform.localPosition = new Vector3 (0.1f, 0.1f, 0);
		} else if (hasMovie && isLose) {
			plane.transform.rotation = PlanePosition.rotation;
			plane.transform.localPosition = PlanePosition.localPosition;
		}
		// isFinish is cleared at once, so the intro clips start only once for each movie end.
		if (hasMovie && plane.isFinish) {
			plane.isFinish = false;
			script.PlayAudioClip(clips[5],1,true);
			script.PlayAudioClip(clips[0],0,false);
		}
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast (ray, out hit)) {
				// The tap only ever hits "ar14_01"; the current index decides which clip and which
				// Earth target follow.
				if (hit.collider.name == "ar14_01")
                {
                    if (index == 1)
                    {
                        ring.SetActive(false);
                        gartenAnim.Play("fly");
						script.PlayAudioClip (clips [1], 0, false);
						canRotate = true;
						chibang.SetActive (true);
						// Brings the ring back 4 seconds after the first tap. The second tap waits
						// 7 seconds, and the third brings no ring back.
						Invoke("ActiveRing",4);
					}
					else if (index == 2)
					{
                        ring.SetActive (false);
						gartenAnim.Play ("fly");
						script.PlayAudioClip (clips [2], 0, false);
						canRotate = true;
						chibang.SetActive (true);
						Invoke("ActiveRing",7);
                    }
                    else if (index == 3)
                    {
                        ring.SetActive(false);
                        gartenAnim.Play("fly");
						script.PlayAudioClip (clips [3], 0, false);
						canRotate = true;
						chibang.SetActive (true);
                    }
				}
			}
        }
		if (canRotate) {
			if (index == 1) {

				// A Slerp with t = deltaTime closes a fraction of the remaining angle each frame.
				// At 60 fps, each frame covers about 1/60 of the gap. Earth therefore eases toward
				// the target and may not reach it before the 2.6 s timer stops it.
				Earth.transform.rotation = Quaternion.Slerp (Earth.transform.rotation,Quaternion.Euler(new Vector3(-83,327,33)),Time.deltaTime);
				timer += Time.deltaTime;
				if (timer > 2.6f) {
					chibang.SetActive (false);
					gartenAnim.Play ("idle");
					canRotate = false;
					index = 2;
					timer = 0;
				}
			}
			// These index checks are not else-ifs. On the frame a step ends, the next step's block
			// also runs once, so its timer starts one frame ahead.
			if (index == 2) {
				Earth.transform.rotation = Quaternion.Slerp (Earth.transform.rotation, Quaternion.Euler (new Vector3 (-16, 356, 1)), Time.deltaTime);
				timer += Time.deltaTime;
                if (timer > 3.5f) {
					chibang.SetActive (false);
					gartenAnim.Play ("idle");
					canRotate = false;
					timer = 0;
					index = 3;
				}
			}
			if (index == 3) {
				Earth.transform.rotation = Quaternion.Slerp (Earth.transform.rotation, Quaternion.Euler (new Vector3 (67, 350, -10)), Time.deltaTime);
				timer += Time.deltaTime;
				if (timer > 3.5f) {
					chibang.SetActive (false);
					gartenAnim.Play ("idle");
					canRotate = false;
					timer = 0;
					index = 4;
				}
			}	
		}
		// Waits for the third tap's clip on 0 to end. Setting index 5 keeps this from running
		// again.
		if (index == 4 && script.IsPlaying (0) == false) {
            if (screen != null)
                screen.SendMessage("ReGame", true);
            script.PlayAudioClip (clips [4], 0, false);
			script.Stop (1);
			index = 5;
		}
	}
	void ActiveRing ()
    {
        ring.SetActive(true);
    }
	/// <summary>
	/// CancelInvoke drops a pending ActiveRing, so a ring timed from the last run cannot reappear
	/// after the reset.
	/// </summary>
	public override void ResetAll()
	{
        if (screen != null)
            screen.SendMessage("ReGame", false);
        if (hasMovie) {
			plane.gameObject.SetActive (true);
			plane.SetAllLayer (transform.parent.GetChild (0), "Hide");
			plane.StartPlay ();
		} else {
			script.PlayAudioClip(clips[5],1,true);
			script.PlayAudioClip(clips[0],0,false);
		}
		index = 1;
		canRotate = false;
		timer = 0;
		CancelInvoke ();
		ring.SetActive (true);
		// Undoes all three slerps at once by restoring the rotation saved in Start.
		Earth.transform.localRotation = earthPreRotation;
		chibang.SetActive (false);
	}
	public override void SetObjFix (bool fix)
	{
        base.SetObjFix (fix);
        MoveModelToCamera mtc = transform.parent.GetComponent<MoveModelToCamera>();
        if (mtc != null) mtc.SetFix(fix);
    }
}
