/*
 * Singleton that spawns and tracks current objects. GenerateCurrent builds a 3-unit sphere on
 * DragonLayer1 with an unlit transparent shader, attaches a CurrentObject carrying the given data
 * and records it in currentObjList. DestroyCurrent and CleanAllCurrent take entries out of that
 * list and destroy their GameObjects.
 */
using UnityEngine;
using System.Collections.Generic;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
public class CurrentGenerator : SingletonBase<CurrentGenerator>
{
	public List<CurrentObject> currentObjList = new List<CurrentObject>();
	
	public void GenerateCurrent(CurrentData data, Vector3 position)
	{
		GameObject go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		go.transform.localScale = new Vector3(3, 3, 3);
		go.transform.position = position;
		go.layer = LayerMask.NameToLayer("DragonLayer1");
		go.renderer.material.shader = Shader.Find("TelmeLor/UnlitTransparent");
		go.renderer.material.color = new Color(1, 1, 1, 1);
		
		CurrentObject obj = go.AddComponent<CurrentObject>();
		obj.SetCurrentData(data);
		currentObjList.Add(obj);
	}
	
	public void DestroyCurrent(CurrentObject currentObj)
	{
		currentObjList.Remove(currentObj);
		
		GameObject.Destroy(currentObj.gameObject);
	}
	
	public void CleanAllCurrent()
	{
		for (int i = 0; i < currentObjList.Count; i++)
		{
			GameObject.Destroy(currentObjList[i].gameObject);
		}
		
		currentObjList.Clear();
	}
}
}
