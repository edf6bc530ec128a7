/*
 * A serializable binding of a message and listener to a touch event type and buttons.
 */
using UnityEngine;
using System;

namespace TelmeLor.Framework
{
	[Serializable]
	public class UIAction
	{
		public string method;
		public GameObject listener;
		public TouchEventType touchEventType;
		public UniButtonCode[] buttons;
	}
}
