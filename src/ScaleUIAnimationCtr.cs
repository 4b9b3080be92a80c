/*
 * Shrinks the object's x and y scale by 2 per second after ScaleAnimation(true), stopping at or
 * just below ScaleTO. t is never reset, so a later call continues from the last scale.
 */
using UnityEngine;

public class ScaleUIAnimationCtr : MonoBehaviour {
	
	[SerializeField]
	private bool isStart = false;
	
	[SerializeField]
	private float Duration;
	
	[SerializeField]
	private float ScaleTO;
	
	private float t = 1;
	
	public static ScaleUIAnimationCtr m_instance;

	void Start () {
		m_instance = this;
		isStart = false;
	}
	
	void Update () {
		if(isStart)
		{
			t -= Time.deltaTime*2;
			transform.localScale = new Vector3(t,t,1);
			if(t <= ScaleTO)
				isStart = false;
		}
	}
	
	public void ScaleAnimation(bool isBegin = false)
	{
		isStart = isBegin;
	}
}
