/*
 * Runs a road scene in which tapping building_01 starts a timed sequence. Awake registers this
 * component as the shared instance and records the four cars' start positions. Start hides the tap
 * target and reveals it after 18 seconds. A tap plays a voice, starts car sound after 6 seconds
 * and ends the round after 25 seconds by sending ReGame(true) to the UI. ResetAll cancels pending
 * waits, destroys spawned clones and restores the cars' flags, positions, state and rightNum.
 */
using UnityEngine;
using System.Collections;

public class RoadAR : ARLogicBase {
	
	public Camera roadCamera;
	public GameObject roadClick;
	
	[HideInInspector]
	public int rightNum = 0;
	[HideInInspector]
	public int leftNum = 0;
	public GameObject[] moveToRightCar;
	public GameObject[] moveToLeftCar;
	
	[HideInInspector]
	public bool isDrive;
	
	public GameObject car1;
	public GameObject car2;
	public GameObject car3;
	public GameObject car4;
	public static GameObject incar1;
	public static GameObject incar2;
	
	public AudioClip carClip;
	public AudioClip[] clips;
	
	private AudioSource audCar;
	
	private bool oneClick = true;
	Vector3 car1Position;
	Vector3 car2Position;
	Vector3 car3Position;
	Vector3 car4Position;
	
	private int once = 0;
	
	[HideInInspector]
	public int state = 0;
	
	private float time = 0;
	private int times = 0;
	
	[HideInInspector]
	private GameObject voiceObj;
	
	public GameObject hand1;
	
	private static RoadAR instance;
	/// <summary>
	/// Awake replaces this with the scene component, which the car scripts read every frame.
	/// </summary>
	public	static RoadAR GetInstance
	{
		get
		{
			if(instance == null)
			{
				instance = new RoadAR();
			}
			return instance;
		}
	}
	
	void Awake () 
	{
		incar1 = car1;
		incar2 = car2;
		
		instance = this;
		
		if(roadCamera!=null)
			roadCamera.gameObject.SetActive (false);	
		voiceObj=GameObject.Find("ARVoice");
		if(voiceObj)
		{
			script=voiceObj.GetComponent<VoiceManager>();	
		}
		// Positions are captured before any car moves, so ResetAll can put them back.
		OgrionPosition();
		isDrive = true;
		// The added source becomes audCar, which the coroutines and ResetAll use.
		gameObject.AddComponent<AudioSource>();
		audCar = gameObject.GetComponent<AudioSource>();
	}
	
	void OgrionPosition()
	{
		car1Position = car1.transform.localPosition;
		car2Position = car2.transform.localPosition;
		car3Position = car3.transform.localPosition;
		car4Position = car4.transform.localPosition;
	}
	void Start () 
	{
		roadClick.SetActive(false);

		// ResetAll's StopAllCoroutines cancels this wait before restarting it for another 18
		// seconds.
		StartCoroutine("WaitCanClick",18f);
	}
	
	IEnumerator WaitTime(float time)
	{
		yield return new WaitForSeconds(time);
		
		audCar.Stop();	
		
		PlayVoice(clips[0]);
		GameObject obj = GameObject.Find("UIScreen(Clone)");
		if(obj)
		{
			obj.SendMessage("ReGame",true);
		}		
	}
	
	IEnumerator  WaitPlayEnd(float time)
	{				
		yield return new WaitForSeconds(time);		
		PlayVoice(clips[2]);
	}
	
	IEnumerator  WaitCanClick(float time)
	{	
		print ("-----------------调用~~~~~~");
		
		yield return new WaitForSeconds(time);
		
		roadClick.SetActive(true);
	}	
	
	IEnumerator  WaitCarSound(float time)
	{	
		yield return new WaitForSeconds(time);
		audCar.clip = carClip;	
		audCar.spread = 0.7F;
		audCar.Play();
	}
	
	void Update ()
	{	
		if(!hq)
		{
			if(state == 1 && rightNum == 2)
			{
				PlayVoice(clips[2]);
				state = 2;
			}
		}
		else 
		{
			if(script!=null)
			{
				if(!script.IsPlaying())
				{
					if(playStr == clips[1].name)
					{
					}
					hq=false;
				}
			}			
		}
		
		
		if(Input.GetMouseButtonDown(0) ||  Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended) 
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if(Physics.Raycast(ray, out hit))
			{
				if(hit.transform.name == "building_01")
				{
					// A tap counts only after WaitCanClick has shown roadClick. Disabling the
					// building's collider blocks further taps until ResetAll re-enables it.
					if(roadClick.gameObject.activeSelf)
					{
						hit.collider.gameObject.GetComponent<BoxCollider>().enabled = false;
						roadClick.SetActive(false);
					
						StartCoroutine("WaitTime",25f);
						
						print ("点击到了剧场");			
					
						state = 1;
						StartCoroutine("WaitCarSound",6f);
											
						audCar.loop = false;
						
						PlayVoice(clips[1]);
						
						// oneClick is cleared once the intro clips[3] has played, so later taps
						// also queue clips[2] five seconds on.
						if(!oneClick)
						{
							StartCoroutine("WaitPlayEnd",5f);
						}
					}
				}
			}
		}
		
		
		time += Time.deltaTime;
		
		if(time >= 1.5F && times < 10 )
		{			
			times ++;
			time = 0;
		}
		
		
		// Plays the intro clips[3] once, when state is 0 and no voice is playing, then clears
		// oneClick so it does not repeat.
		if(state == 0 && !script.IsPlaying() && oneClick)
		{
			PlayVoice(clips[3]);
			state = -1;
			oneClick = false;
			state = 0;
			once = 1;
		}
		
	}
	
	public override void SetObjFix(bool fix)
	{
		base.SetObjFix(fix);
		MoveModelToCamera mt = transform.parent.GetComponent<MoveModelToCamera>();
		if(mt)
		{
			mt.SetFix(fix);
		}
	}

	public void ResetDrivePos()
	{
		// Only indices 0 and 1 are reset, so each array needs at least two entries.
		for(int i = 0; i < 2; i++)
		{
			moveToRightCar[i].transform.position = Vector3.zero;
			moveToLeftCar[i].transform.position = Vector3.zero;
		}		
	}
	
	private void DestroyClone()
	{
		// The result includes this object and every descendant, so clones under "color mesh" are
		// found at any depth.
		Transform[] transArr = gameObject.transform.GetComponentsInChildren<Transform>();
		
		for(int n = 0;n < transArr.Length;n ++)
		{
			
			if(transArr[n].gameObject.name.Contains("(Clone)"))
			{
			
				Destroy(transArr[n].gameObject);
			
				// Destroy takes effect at the end of the frame, so the name is still readable
				// here.
				Debug.Log("Destroy: " + transArr[n].gameObject.name);
				
			}
		}
		
	}
	
	public override void ResetAll()
	{
		StopAllCoroutines();
		audCar.Stop();
		
		PlayVoice(clips[3]);
	
		StartCoroutine("WaitCanClick",18f);
	
		GameObject obj = GameObject.Find("UIScreen(Clone)");
		if(obj)
		{
			obj.SendMessage("ReGame",false);
		}
		
		GameObject.Find("building_01").GetComponent<BoxCollider>().enabled = true;
		
		DestroyClone();
		
		isDrive = true;	
		// car1 and car4 carry MoveRight; car2 and car3 carry MoveLeft.
		car1.GetComponent<MoveRight>().isStop = false;
		car4.GetComponent<MoveRight>().isStop = false;
		car2.GetComponent<MoveLeft>().isStop = false;
		car3.GetComponent<MoveLeft>().isStop = false;
		state =0;
		rightNum = 0;
		car1.transform.localPosition = car1Position;
		car2.transform.localPosition = car2Position;
		car3.transform.localPosition = car3Position;
		car4.transform.localPosition = car4Position;
	}
}
