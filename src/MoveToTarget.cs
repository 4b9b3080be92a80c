/*
 * Eases this object toward an image target each frame while it is not fixed. While following, it
 * switches the AR camera's world center to TARGET. When the component is disabled, it puts the
 * center back to FIRST_TARGET.
 */
using UnityEngine;
using EasyAR;

public class MoveToTarget : MonoBehaviour {
	bool FixObj=false;
	public GameObject _imageTarget = null;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (_imageTarget == null)
			return;

		if (FixObj) {
			
		} else {
			ARCameraBaseBehaviour cam = GameObject.Find ("ARCamera").GetComponent<ARCameraBaseBehaviour> ();
			if (cam) {
				cam.WorldCenter=ARCameraBaseBehaviour.CenterMode.TARGET;
			}
				// The object is detached first so that the world-space position and rotation
				// copied from the target are not offset by a former parent.
				transform.parent=null;
				// The blend factor depends on frame time. At 60 fps, 10/60 ≈ 0.17, so each frame
				// closes about a sixth of the remaining gap. Rotation uses 8, so it trails
				// slightly.
				transform.position = Vector3.Lerp (transform.position, _imageTarget.transform.position, Time.deltaTime * 10.0f);
				transform.rotation = Quaternion.Lerp (transform.rotation, _imageTarget.transform.rotation, Time.deltaTime * 8.0f);
		}
	}
	void OnDisable(){
		ARCameraBaseBehaviour cam = GameObject.Find ("ARCamera").GetComponent<ARCameraBaseBehaviour> ();
		if (cam) {
			cam.WorldCenter=ARCameraBaseBehaviour.CenterMode.FIRST_TARGET;
		}
		print ("OnDisable");
	}
	public void SetImageTarget(GameObject obj){
		_imageTarget = obj;
		if (FixObj) {
			FixedObj();
		}
		else{
			NoFixedObj();
		}
	}

	public void SetFix(bool fix){
		FixObj = fix;
	}

	public void FixedObj(){
		FixObj = true;
	}
	
	public void NoFixedObj(){
		FixObj = false;
	}

	void LateUpdate(){
		
	}
}
