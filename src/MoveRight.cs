/*
 * Mirrors MoveLeft for cars driving right. In state 0 they wrap from 6 back to -6; otherwise they
 * park at 6. On a collision with a "car" object, it stops both cars and, unless it is already near
 * the left edge, spawns a clone at -6. The clone is set up the same way, and its prefab is chosen
 * by RoadAR.rightNum.
 */
using UnityEngine;

public class MoveRight : MonoBehaviour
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
				pos.x += 1F * Time.deltaTime * 3;
				if(pos.x > 6)
					pos.x = -6;
				transform.position = pos;
			}
			else 
			{
				Vector3 pos = transform.position;
				pos.x += 1F * Time.deltaTime * 2;
				if(pos.x > 6)
					pos.x =6;
				transform.position = pos;			
			}
		}		
	}
	private void OnTriggerEnter(Collider collider)
	{
		if(isStop)return;
		
		if(collider.gameObject.name.IndexOf("car") > -1)
		{
			isStop = true;
			
			Vector3 pos = transform.position;
			//创建左边的车
			if(pos.x > -5.9F)
			{
				GameObject carSource = null;
				// rightNum counts the clones spawned here. It is 0 after ResetAll, so the fourth
				// spawn, seen at count 3, uses car_03 and every other spawn uses car_01.
				if(RoadAR.GetInstance.rightNum == 3)
					carSource = (GameObject)Resources.Load("AR/car_03");
				else
					carSource = (GameObject)Resources.Load("AR/car_01");
				GameObject car = Instantiate(carSource);
				pos.x = -6F;
				car.transform.position = pos;					
				GameObject colorObj = GameObject.Find("color mesh");
				car.transform.parent = colorObj.transform;
				CreateAllTexture(car.transform);
				SetFixPos(car.transform);
				SetAllFix(car.transform,RoadAR.GetInstance.IsLose());
				// RoadAR.Update watches this count: in state 1, reaching 2 plays clips[2].
				RoadAR.GetInstance.rightNum++;
			}
			
			MoveRight mr = collider.GetComponent<MoveRight>();
			if(mr)
				mr.isStop = true;			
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
					color3d.SetFixPos(targetColorObj.GetFixPos());
					break;
				}
			}
		}		
	}		
}
