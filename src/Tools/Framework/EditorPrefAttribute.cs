/*
 * Carries a preference name, a default value and a value type as attribute metadata, storing the
 * three arguments as given.
 */
namespace TelmeLor.Tools.Framework
{
	using UnityEngine;
	using System;
	using TelmeLor.Framework;

	public class EditorPrefAttribute : Attribute
	{
		public string prefName;
		public object defaultValue;
		public Type type;

		public EditorPrefAttribute(
			string	name,
			object	defaultValue,
			Type	type
		)
		{
			prefName				= name;
			this.defaultValue		= defaultValue;
			this.type				= type;
		}
	}
}
