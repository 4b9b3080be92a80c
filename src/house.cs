using UnityEngine;
using DG.Tweening;
public class House : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	private bool isEffect=false;
	// Update is called once per frame
	void Update () {

	}
	public void DoMoveEffect(){
		// Random.Range with ints excludes the upper bound, so the rise lasts 1 to 4 seconds.
		transform.DOLocalMoveY(58,Random.Range (1,5)).SetAutoKill(false);
		isEffect = true;
	}
	public void Reset(){
		// Rewinding snaps the house back to where its tweens started.
		transform.DORewind(true);
	}
}
