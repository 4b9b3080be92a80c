/*
 * Plays a tap-driven AR sequence in which people walk out from their home spot, return and watch
 * their house shake. Each frame while the button is held, a raycast checks the hit object's name.
 * The first hit on Sea starts TotalMove, which sets every child Animator walking and tweens the
 * people root outward over five seconds. After four seconds it stops walking, plays a clip and
 * sets isOnclikSea. Only after that flag is set does a hit on HouseCollider run MoveBack, which
 * returns everyone through PeoplePosition and starts HouseShock nine seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// RequireComponent makes Unity add an AudioSource when none is present, so the GetComponent call
/// in Awake has one to find.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class PeopleMoveCtr : ARLogicBase {
	private Animator[] aniAray;
	public Transform people;
	public Transform point;
	[SerializeField]
	Transform house;
	[SerializeField]
	AudioSource aud;
	[SerializeField]
	GameObject flashing;
	[SerializeField]
	GameObject flashing2;
	private void Awake()
	{
		if (people == null)
			people = transform.FindChild ("People").transform;
		if(flashing == null && flashing2 == null)
		{
			Debug.LogError("Erroy! flashing1 or flashing1 is null");
			return;
		}
		aud = transform.GetComponent<AudioSource>();
		// Each Animator found here is expected to carry a PeoplePosition, since MoveBack
		// calls BackMove through it.
		aniAray = people.GetComponentsInChildren<Animator>();
		Debug.Log(aniAray.Length);
        people.gameObject.SetActive(true);
		flashing2.SetActive(false);
		flashing.SetActive(true);
	}

	public float Movespeed = 10;
	public bool istrigger = false;
	bool isOnceSea = true;
	bool isOnceHouse = true;
	void Update()
	{
		// GetMouseButton is true on every frame the button is held, so without the isOnce flags
		// one long press would start the coroutines over and over.
		if(Input.GetMouseButton(0))
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if(Physics.Raycast(ray,out hit))
			{
				if(hit.transform.name.Equals("Sea"))
				{
					if(isOnceSea)
					{
						isOnceSea = false;
						people.gameObject.SetActive(true);
						StartCoroutine(TotalMove());
						flashing.SetActive(false);
						flashing2.SetActive(true);
					}
				}
				// The house sequence waits until the people have walked out after the sea tap.
				if(hit.transform.name.Equals("HouseCollider"))
				{
					if(isOnceHouse && isOnclikSea)
					{
						isOnceHouse = false;
						flashing2.SetActive(false);
						StartCoroutine(MoveBack());
					}
				}

			}
		}
	}

	bool isOnclikSea = false;
	IEnumerator MoveBack()
	{
		people.DOLocalMove(Vector3.zero,5);
		people.DOLocalRotate(Vector3.zero,5);
		for(int i = 0;i <aniAray.Length;i++)
		{
			aniAray[i].GetComponent<PeoplePosition>().BackMove();
			aniAray[i].transform.LookAt(point);
		}
		// Nine seconds outlasts the five-second root tween, but a person whose PeoplePosition time
		// is longer may still be walking when the shake begins.
		yield return new WaitForSeconds(9);
		StartCoroutine(HouseShock());
	}
	IEnumerator HouseShock()
	{
		Debug.Log("HouseShock");
		for(int i = 0;i <aniAray.Length;i++)
		{
			aniAray[i].transform.DOShakeRotation(7,new Vector3(20,0,0),10,90);
		}
		house.DOShakeRotation(7,new Vector3(20,0,0),10,90);
		aud.Stop();
		aud.clip = SoundPreloadMgr.GetInstance().GetSoundPrefabs (SoundPreloadMgr.SoundType.travel, SoundPreloadMgr.SoundName.travel1) as AudioClip;
		aud.Play();
		aud.loop = false;
		isOnclikSea = false;
		yield return null;
	}
	IEnumerator TotalMove()
	{
		Debug.Log("TotalMove");
		SetPeopleState(aniAray,true,true);
		people.DOLocalMove(new Vector3(0,0.3f,-1.6f),5);
		people.DOLocalRotate(new Vector3(-10,0,-2.5f),5);
		Debug.Log ("isfor");
		yield return new WaitForSeconds(4);
		for(int i = 0;i <aniAray.Length;i++)
		{
			aniAray[i].SetBool("Walk",false);
		}
		aud.clip = SoundPreloadMgr.GetInstance().GetSoundPrefabs (SoundPreloadMgr.SoundType.travel, SoundPreloadMgr.SoundName.travel1) as AudioClip;
		aud.Play();
		aud.loop = false;
		isOnclikSea = true;
	}
	/// <summary>
	/// Gives every Animator in ani the same visibility and Walk flag; isPlay defaults to false, so
	/// a call with only isShow also stops walking.
	/// </summary>
	public void SetPeopleState(Animator[] ani, bool isShow, bool isPlay = false)
	{
		for (int i = 0; i < ani.Length; i++) {		
			ani[i].gameObject.SetActive(isShow);
			ani [i].SetBool("Walk", isPlay);
		}
	}
}
