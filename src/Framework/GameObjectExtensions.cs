using UnityEngine;
using System.Collections.Generic;

namespace TelmeLor.Framework
{
	/// <summary>
	/// GameObject extentions.
	/// </summary>
public static class GameObjectExtensions
{
	/// <summary>
	/// Gets the component, if it's null this.AddComponent
	/// </summary>
	/// <param name="T"></param> type of component.
	public static T GetOrAddComponent<T>(this GameObject go) where T : Component
	{
		T t		=	go.GetComponent<T>();
		if( t == null){
			t		=	go.AddComponent<T>();
		}
		return t;	
	}
	
	/// <summary>
	/// Changes the layer(except root object) used for camera culling.
	/// This also effect to the object that has no components.
	/// </summary>
	/// <param name="layerMask">The layer mask.</param>
	public static void ChangeLayerChildren(this GameObject go, int layerMask)
	{
		// GetComponentsInChildren includes inactive objects only when asked to, so inactive
		// children keep their layer.
		Transform[] 	children			=	go.GetComponentsInChildren<Transform>();
		int				childrenNum			=	children.GetLength(0);
		for(int i=0;i<childrenNum;i++)
		{
			// Skips the root. Every active descendant at any depth is changed.
			if(children[i].gameObject != go)
			{
				children[i].gameObject.layer	=	layerMask;
			}
		}
	}

	/// <summary>
	/// Changes the layer the root object.
	/// </summary>
	/// <param name="layerMask">The layer mask.</param>
	public static void ChangeLayerRoot(this GameObject go, int layerMask)
	{
		go.layer			=	layerMask;
	}

	/// <summary>
	/// Changes the layers of root and children.
	/// </summary>
	/// <param name="layerMask">The layer mask.</param>
	public static void ChangeLayerRootAndChildren(this GameObject go, int layerMask)
	{
		Transform[] 	children			=	go.GetComponentsInChildren<Transform>();
		int				childrenNum			=	children.GetLength(0);
		for(int i=0;i<childrenNum;i++)
		{
			children[i].gameObject.layer	=	layerMask;
		}
	}

	/// <summary>
	/// Gets the root object of game object.
	/// </summary>
	/// <returns>The root game object.</returns>
	/// <param name="go">Game Object.</param>
	public static GameObject GetRoot(this GameObject go)
	{
		Transform 				root		=	go.transform;
		while(root.parent)	root		=	root.parent;
		

		return 	root.gameObject;
	}

	/// <summary>
	/// Gets the penultimate root of game object.
	/// </summary>
	/// <returns>The penultimate root game object.</returns>
	/// <param name="go">Game Object.</param>
	public static GameObject GetPenultimateRoot(this GameObject go)
	{
		// For an object with no parent, the object itself is returned.
		Transform	child	=	go.transform;
		Transform	root	=	go.transform;
		
		while(root.parent)
		{
			child	=	root;
			root	=	root.parent;
		}

		return	child.gameObject;
	}
	
	/// <summary>
	/// Gets the child that matches the name.
	/// </summary>
	/// <returns>The child with name.</returns>
	/// <param name="name">Name.</param>
	public static GameObject GetChildWithName(this GameObject go, string name)
	{
		GameObject p			=	null;
		Transform[]	comps		=	go.GetComponentsInChildren<Transform>();
		// The array includes go itself, so a length of 1 means there are no children.
		if(comps.GetLength(0) <= 1)	return null;
		
		for(int i=0;i<comps.GetLength(0);i++)
		{
			// Not include self
			if((comps[i].gameObject != go) && (comps[i].gameObject.name.CompareTo(name) == 0))
			{
				p				=	comps[i].gameObject;
			}
		}

		return	p;
	}
	
	/// <summary>
	/// Gets the all children names that contain String.
	/// </summary>
	/// <returns>The all children with name containing String.</returns>
	/// <param name="str">String.</param>
	public static GameObject[] GetAllChildrenWithNameContaining(this GameObject go, string containStr)
	{
		Transform[]	comps				=	go.GetComponentsInChildren<Transform>();
		List<GameObject> retList		=	new List<GameObject>();
		
		// Returns null, not an empty array, when there are no children.
		if(comps.GetLength(0) <= 1)	return null;
		
		for(int i=0;i<comps.GetLength(0);i++)
		{
			// Not include self
			if((comps[i].gameObject != go) && (comps[i].gameObject.name.Contains(containStr) == true))
			{
				retList.Add(comps[i].gameObject);
			}
		}
		
		return retList.ToArray();
	}

	/// <summary>
	/// Gets the all children tags and push back to the list.
	/// </summary>
	/// <returns>The all children with tag.</returns>
	/// <param name="tagString">Tag string.</param>
	public static void GetAllChildrenWithTag(this GameObject go, string tagString, List<GameObject> outputList)
	{
		Transform[] children =	go.GetComponentsInChildren<Transform>();
		// Results are appended to outputList and the list is not cleared.
		if(children.GetLength(0) <= 1)	return;
		
		for(int i=0;i<children.GetLength(0);i++)
		{
			if((children[i].gameObject != go) && (children[i].gameObject.tag.CompareTo(tagString) == 0))
			{
				outputList.Add(children[i].gameObject);
			}
		}
	}

	/// <summary>
	/// return number of children
	/// </summary>
	public static int GetNumberOfChildren(this GameObject go)
	{
		Transform[] children			=	go.GetComponentsInChildren<Transform>();
		
		// Counts all active descendants, not just direct children, by excluding go itself.
		return children.GetLength(0)-1;
	}

	/// <summary>
	/// Changes the shaders for all renderers.
	/// </summary>
	/// <param name="gameObject">Game object.</param>
	/// <param name="newShader">New shader.</param>
	public static void ChangeShaderForAllRenderers(this GameObject go, Shader newShader)
	{
		Renderer[] rendererComponents			=	go.GetComponentsInChildren<Renderer>();
		for(int i=0;i<rendererComponents.GetLength(0);i++)
		{
			if(rendererComponents[i] == null) continue;
			// Accessing material creates a per-renderer material instance, so shared materials are
			// not modified.
			if(rendererComponents[i].material == null) continue;
			rendererComponents[i].material.shader = newShader;
		}
	}
	
	/// <summary>
	/// Gets the the first child that has matches tag string.
	/// </summary>
	/// <returns><c>true</c>, if first child with tag was gotten, <c>false</c> otherwise.</returns>
	/// <param name="go">Game Object.</param>
	public static GameObject GetFirstChildWithTag(this GameObject go, string tagString)
	{
		Transform[] children =	go.GetComponentsInChildren<Transform>();
		if(children.GetLength(0) <= 1)	return null;
		
		for(int i=0;i<children.GetLength(0);i++)
		{
			if((children[i].gameObject != go) && (children[i].gameObject.tag.CompareTo(tagString) == 0))
			{
				return children[i].gameObject;
			}
		}
		return null;
	}
}
}
