/*
 * Tilts the tree to 90° on Z while EarthAR's doTreeEffct flag on the Earth object is set, then
 * rewinds it upright once the flag clears.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class Tree : MonoBehaviour
{
	EarthAR script;
	private bool isEffect = false;

	void Start()
	{
		GameObject scrObject = GameObject.Find ("Earth");
		if(scrObject!=null){
			script = scrObject.GetComponent<EarthAR>();
		}
	}
	void Update ()
	{
		if (!isEffect) {
			if (script != null && script.doTreeEffct)
				DoRotateEffect ();
		} else {
			// While tilted, Earth is looked up again every frame.
			GameObject earthObject = GameObject.Find ("Earth");
			EarthAR earth = (EarthAR)earthObject.GetComponent (typeof(EarthAR));
			if(!earth.doTreeEffct)
				Reset();
		}
	}
	public void DoRotateEffect ()
	{		
		// Random.Range on ints excludes the maximum, so the tilt takes 1 to 4 s.
		int time = UnityEngine.Random.Range (1, 5);
		this.transform.DOLocalRotate (new Vector3 (0f, 0f, 90f), time);
		isEffect = true;
	}
	public void Reset ()
	{
		this.transform.DORewind ();
		this.transform.localRotation = Quaternion.Euler (0f, 0f, 0f);
		isEffect = false;
	}
}
