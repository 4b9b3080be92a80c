/*
 * Walks one person back to backPosition over time seconds with Walk on, then after that delay
 * turns Walk off and zeroes local rotation, undoing any LookAt applied meanwhile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PeoplePosition : MonoBehaviour {
	public Vector3 backPosition;
	public float time;
	public void BackMove()
	{
		transform.localRotation = Quaternion.Euler(Vector3.zero);
		transform.DOLocalMove(backPosition,time);
		transform.GetComponent<Animator>().SetBool("Walk",true);
		StartCoroutine(PlayAnimator());
	}
	IEnumerator PlayAnimator()
	{
		yield return new WaitForSeconds(time);
		transform.GetComponent<Animator>().SetBool("Walk",false);
		transform.localRotation = Quaternion.Euler(Vector3.zero);
	}
}
