/*
 * Runs a step-by-step AR scene in which a tap on the "machine" collider sends the sheep on a
 * scripted walk, and a later tap on the sheep ends the scene. The integer index counts the steps.
 * Start, or the end of the movie on a sibling "Plane", sets it to 2. The end of the clip on 0
 * moves it to 3, the two taps move it to 4 and 6, and the walk sets 5. The walk is a chain of
 * boolean flags: each runs for several frames until a local-position threshold hands over to the
 * next. ResetAll writes back the poses captured in Start, so Start must run first.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Eye : ARLogicBase {
	public AudioClip [] clips;
	public GameObject[] rings;
	public MeshRenderer[] lightMat;
    public GameObject glasses;
	/// <summary>
	/// Sheep pose captured in Start, before the walk moves and turns it; ResetAll writes it back.
	/// </summary>
	Vector3 preSheepPos;
	Quaternion preSheepRotate;
	Animator sheepAnim;
	bool turnRight = false;
	bool canMoveIn = false;
	bool canMoveOut = false;
    bool MoveToCenter1 = false;
    bool MoveToCenter2 = false;
    bool ChangeModel;
 	/// <summary>
 	/// This object's local position before the DOLocalMove started in Update; ResetAll restores it.
 	/// </summary>
 	Vector3 TransformPos;
	/// <summary>
	/// Step counter: 1 while the movie plays, 2 during the intro clip, 3 awaiting a tap on
	/// "machine", 4 during the walk, 5 awaiting a tap on the sheep, 6 until the last clip ends, and
	/// 0 when done.
	/// </summary>
	int index = 1;
	PlayMovie plane;
	GetMovieData MovieData = new GetMovieData();
	GameObject screen;
	Transform PlanePosition;
	void Awake ()
	{
		// Find returns null for a missing child path, so a missing sheep mesh makes this line
		// throw.
		sheepAnim = transform.Find ("mesh/juanjuanyang_02").GetComponent<Animator> ();
		script = GameObject.Find ("ARVoice").GetComponent<VoiceManager> ();
        // May be null; each SendMessage on it is guarded.
        screen = GameObject.Find("UIScreen(Clone)");
		PlanePosition = transform.parent.Find ("PlanePosition");
	}
    void Start ()
    {
        turnRight = false;
        canMoveIn = false;
        canMoveOut = false;
        ChangeModel = false;
		TransformPos = transform.localPosition;
		preSheepPos = sheepAnim.transform.localPosition;
		preSheepRotate = sheepAnim.transform.localRotation;
		index = 1;
		rings [1].SetActive (false);
		rings [0].SetActive (false);
		foreach (MeshRenderer mat in lightMat)
			mat.gameObject.SetActive (false);
		// A sibling named "Plane" picks the mode: with it, the movie plays first and the intro
		// waits for plane.isFinish in Update; without it, the intro starts here and index jumps to
		// 2.
		if (transform.parent.FindChild ("Plane")) {
			hasMovie = true;
			plane = transform.parent.Find ("Plane").GetComponent<PlayMovie> ();
			// Fills moviePosition and duration, which are handed to the player before StartPlay.
			MovieData.GetData (GetMovieData.Jsoncontent, "BS0215MK2017NJYU.mp4", "zhuxiaopang", out moviePosition, out duration);
			plane.position = moviePosition;
			plane.duration = duration;
			plane.StartPlay ();
        } else {
			sheepAnim.Play ("talk");
			// The looping clip on 1 is the one Stop(1) ends at the finish; the clip on 0 is what
			// IsPlaying(0) waits on.
			script.PlayAudioClip (clips [4], 1, true);
			script.PlayAudioClip (clips [0], 0, false); 
			index = 2;
		}
    }
	
	void Update ()
    {
		if (hasMovie && !isLose) {
			plane.transform.localRotation = Quaternion.Euler(new Vector3(0,0,0));
			plane.transform.localPosition = new Vector3(0.1f,0.1f,0);
		} else if (hasMovie && isLose) {
			plane.transform.rotation = PlanePosition.rotation;
			plane.transform.localPosition = PlanePosition.localPosition;
		}
		// isFinish is cleared at once, so the intro starts only once for each movie end.
		if (hasMovie && plane.isFinish) {
			plane.isFinish = false;
			sheepAnim.Play ("talk");
			script.PlayAudioClip (clips [4], 1, true);
			script.PlayAudioClip (clips [0], 0, false); 
			index = 2;
		}
		// Moving to 3 keeps this from firing again on later frames.
		if (index == 2 && script.IsPlaying (0) == false) {
			rings [0].SetActive (true);
			index = 3;
		}
		if (Input.GetMouseButtonDown(0)) {
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast (ray, out hit)) {
				// Each tap rule checks both the collider name and the step, so taps made at the
				// wrong step do nothing.
				if (hit.collider.name == "machine" && index == 3) {
                    rings[0].SetActive (false);
					foreach (MeshRenderer mat in lightMat) {
						mat.gameObject.SetActive (true);
						mat.material.color = Color.red;
					}
					// Turns the sheep 90 degrees about Y before the first leg; each leg below ends
					// with its own turn.
					sheepAnim.transform.rotation *= Quaternion.Euler (0, 90, 0);
					turnRight = true;
					script.PlayAudioClip (clips [1], 0, false);
					index = 4;
				}
				if (hit.collider.name == "juanjuanyang_01" && index == 5) {
					rings [1].SetActive (false);
					index = 6;
					ChangeModel = true;
					sheepAnim.Play ("laugh");
					script.PlayAudioClip (clips [2], 0, false);
				}
			}
		}
		if (turnRight) {
			sheepAnim.Play ("walk");
			// Leg 1 moves along this object's forward at one world unit per second, until local z
			// passes 0.1. Then z is snapped to 0 and the turn is undone.
			sheepAnim.transform.position += transform.forward * Time.deltaTime;
			if (sheepAnim.transform.localPosition.z > 0.1f) {
				sheepAnim.transform.localPosition = new Vector3 (sheepAnim.transform.localPosition.x, sheepAnim.transform.localPosition.y, 0);
				sheepAnim.transform.rotation *= Quaternion.Euler (0, -90, 0);
				canMoveIn = true;
				turnRight = false;
			}
		}
		if (canMoveIn) {
			// Leg 2 climbs diagonally, 0.6 units per second against right and 0.18 up, until local
			// x drops below 0.3. There x is pinned to 0.31, the lights go green, the glasses hide
			// and the sheep turns 180 degrees.
			sheepAnim.transform.position -= transform.right * Time.deltaTime*0.6f;
			sheepAnim.transform.position += transform.up * Time.deltaTime*0.18f;
			if (sheepAnim.transform.localPosition.x < 0.3f) {
				sheepAnim.transform.localPosition = new Vector3 (0.31f, sheepAnim.transform.localPosition.y, sheepAnim.transform.localPosition.z);
				canMoveIn = false;
				foreach (MeshRenderer mat in lightMat)
					mat.material.color = Color.green;
				sheepAnim.transform.rotation *= Quaternion.Euler (0, 180, 0);
				canMoveOut = true;
                glasses.SetActive(false);
			}
		}
		if (canMoveOut) {
			sheepAnim.Play ("walk");
			// Leg 3 returns faster, at 0.8 right and 0.18 down, until local x passes 2.3.
			sheepAnim.transform.position += transform.right * Time.deltaTime*0.8f;
			sheepAnim.transform.position -= transform.up * Time.deltaTime*0.18f;
			if (sheepAnim.transform.localPosition.x > 2.3f) {
				sheepAnim.transform.rotation *= Quaternion.Euler (0, 90, 0);
				canMoveOut = false;
                MoveToCenter1 = true;
            }
        }
        if (MoveToCenter1)
        {
            sheepAnim.Play("walk");
            // Leg 4 walks against forward until local z is below -0.8.
            sheepAnim.transform.position -= transform.forward * Time.deltaTime;
           
            if (sheepAnim.transform.localPosition.z < -0.8f)
            {
                sheepAnim.transform.rotation *= Quaternion.Euler(0, 90, 0);
                MoveToCenter1 = false;
                MoveToCenter2 = true;
            }
        }
        if (MoveToCenter2)
        {
            sheepAnim.Play("walk");
            // Leg 5 walks against right until local x is under 0.2. It then shows the second ring
            // and sets index 5, which makes the sheep tap live.
            sheepAnim.transform.position -= transform.right * Time.deltaTime;
            if (sheepAnim.transform.localPosition.x < 0.2f)
            {
                sheepAnim.transform.rotation *= Quaternion.Euler(0, -90, 0);
                MoveToCenter2 = false;
                rings[1].SetActive(true);
                index = 5;
                sheepAnim.Play("idle");
            }
        }
        if (ChangeModel)
        {
            // ChangeModel is cleared right after, so only one tween is started rather than a new
            // one every frame.
            transform.DOLocalMove(new Vector3(0, 0.427f, -0.761f), 2);
            ChangeModel = false;
        }
		// Runs once after the last tap's clip ends, because index is set to 0: it sends ReGame
		// with true, plays the closing clip and stops the loop on 1.
		if (index == 6 && script.IsPlaying (0) == false) {
            if (screen != null)
                screen.SendMessage("ReGame", true);
            script.PlayAudioClip (clips [3], 0, false);
			script.Stop (1);
			index = 0;
		}
	}
	/// <summary>
	/// Returns to the opening step. It replays the movie or intro, hides the rings and lights,
	/// clears the walk flags, rewinds tweens and restores the saved poses.
	/// </summary>
	public override void ResetAll ()
	{
		index = 1;
        if (screen != null)
            screen.SendMessage("ReGame", false);
        if (hasMovie) {
			plane.gameObject.SetActive (true);
			plane.SetAllLayer (transform.parent.GetChild (0), "Hide");
			plane.StartPlay ();
		} else {
			script.PlayAudioClip (clips [4], 1, true);
			sheepAnim.Play ("talk");
			script.PlayAudioClip (clips [0], 0, false); 
			index = 2;
		}
		rings [0].SetActive (false);
		rings [1].SetActive (false);
		turnRight = false;
		canMoveIn = false;
		canMoveOut = false;
		MoveToCenter1 = false;
		MoveToCenter2 = false;
		// Rewinds any running DOLocalMove before the saved position is written directly.
		transform.DORewind ();
		transform.localPosition = TransformPos;
		sheepAnim.transform.localPosition = preSheepPos;
		sheepAnim.transform.localRotation = preSheepRotate;
		foreach (MeshRenderer mat in lightMat)
			mat.gameObject.SetActive (false);
        glasses.SetActive(true);
    }
	/// <summary>
	/// Passes the fix state to the base class and to the parent's MoveModelToCamera, if the parent
	/// has one.
	/// </summary>
	public override void SetObjFix (bool fix)
	{
        base.SetObjFix (fix);
        MoveModelToCamera mtc = transform.parent.GetComponent<MoveModelToCamera>();
        if (mtc != null) mtc.SetFix(fix);
    }
}
