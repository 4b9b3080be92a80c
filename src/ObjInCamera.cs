using UnityEngine;

public class ObjInCamera : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Logs when the object is in front of the camera and its screen point lies within 200
		// pixels of the screen center on both axes.
		Vector3 screenPoint=Camera.main.WorldToScreenPoint(transform.position);
		if(screenPoint.z>0 && Mathf.Abs(screenPoint.x-Screen.width/2)<200 && Mathf.Abs(screenPoint.y-Screen.height/2)<200)
		Debug.Log("-------------In Camera-----------------");
	}
	void OnBecameVisible(){
		Debug.Log("OnBecameVisible");
	}
	void OnBecameInvisible(){
		Debug.Log("OnBecameInvisible");
	}
}
