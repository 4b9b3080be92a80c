/*
 * Moves this car left along x while RoadAR is driving, and handles its collisions with other cars.
 * When it touches an object whose name contains "car", it stops itself and that object's MoveLeft.
 * Unless it is already near the right edge, it also spawns a car_02 clone at the right edge. The
 * clone goes under "color mesh", and its Coloring3D children are initialized, given a fixed
 * position from tree_01 and set from RoadAR.IsLose().
 */
using UnityEngine;

public class MoveLeft : MonoBehaviour
{
	[HideInInspector]
	public bool isStop = false;	
	
	void Update ()
	{
		if(RoadAR.GetInstance.isDrive)
		{
			if(isStop)return;
			
			if(RoadAR.GetInstance.state == 0)
			{
				Vector3 pos = transform.position;
				// Speed is 3 units per second in state 0. For example, a deltaTime of 0.02 moves
				// the car 0.06 to the left.
				pos.x -= 1F * Time.deltaTime * 3;
				if(pos.x < -6)
				{
					// In state 0, a car passing -6 wraps to the right edge, so traffic loops
					// endlessly.
					pos.x = 6;
				}
				transform.position = pos;
			}
			else 
			{
				Vector3 pos = transform.position;
				pos.x -= 1F * Time.deltaTime * 2;
				if(pos.x < -6)
				{
					// In any other state, the car is clamped at -6 and parks at the left edge
					// instead of reappearing.
					pos.x = -6;
				}
				transform.position = pos;			
			}
		}		
	}

	void OnTriggerEnter (Collider collider)
	{
		if(isStop)return;
	
		if(collider.gameObject.name.IndexOf("car") > -1)
		{
			isStop = true;
			
			Vector3 pos = transform.position;
		
			//创建右边的车
			if(pos.x < 5.9)
			{
				GameObject carSource = (GameObject)Resources.Load("AR/car_02");
				GameObject carClone = Instantiate(carSource);
				pos.x = 6.5F;
				carClone.transform.position = pos;					
				GameObject colorObj = GameObject.Find("color mesh");
				carClone.transform.parent = colorObj.transform;
				CreateAllTexture(carClone.transform);
				SetFixPos(carClone.transform);
				SetAllFix(carClone.transform,RoadAR.GetInstance.IsLose());
			}
			
			// The car it hit is stopped as well, so both cars of a collision freeze in place.
			MoveLeft ml = collider.GetComponent<MoveLeft>();
			if(ml)
				ml.isStop = true;
		}
	}	
	
	public void CreateAllTexture(Transform trans)
	{	
		for(int i=0;i<trans.childCount;i++)
		{
			Coloring3D color3d = trans.GetChild(i).GetComponent<Coloring3D>();
			if(color3d != null)
			{
				color3d.Init();
				color3d.CreateTextureAtOnce();	
			}
		}
	}	

	public void SetAllFix(Transform trans,bool enabled)
	{	
		for(int i=0;i<trans.childCount;i++)
		{
			Coloring3D color3d = trans.GetChild(i).GetComponent<Coloring3D>();
			if(color3d != null)
			{
				color3d.SetFixNew(enabled);	
			}
		}
	}
	
	public void SetFixPos(Transform trans)
	{		
		Coloring3D targetColorObj = null;
		
		GameObject mutilColorTarget = GameObject.Find("tree_01");
		if(mutilColorTarget!=null)
		{
			targetColorObj = mutilColorTarget.GetComponent<Coloring3D>();
		
			for(int i=0;i<trans.childCount;i++)
			{
				Coloring3D color3d = trans.GetChild(i).GetComponent<Coloring3D>();
				if(color3d != null)
				{
					// Only the first Coloring3D child gets the fixed position, and the loop then
					// ends.
					color3d.SetFixPos(targetColorObj.GetFixPos());
					break;
				}
			}
		}		
	}	
}
