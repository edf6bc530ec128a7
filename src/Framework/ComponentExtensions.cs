using UnityEngine;

namespace TelmeLor.Framework
{
public static class ComponentExtensions
{
	/// <summary>
	/// Gets the component, if null this AddComponent.
	/// </summary>
	/// <param name="T"></param> type of component.
	public static T GetOrAddComponent<T>(this Component comp) where T : Component
	{
		// Uses Unity's overloaded ==, so a destroyed component also counts as missing and a new
		// one is added.
		T t		=	comp.GetComponent<T>();
		if( t == null){
			t		=	comp.gameObject.AddComponent<T>();
		}
		return t;	
	}
}
}
