/*
 * Pushes inspector-listed float and color values to global shader properties by name every frame,
 * and ExecuteInEditMode makes this happen in edit mode as well as play mode, so materials reading
 * those properties update as the values change. Either array may be null and is then skipped.
 */
using UnityEngine;

namespace TelmeLor.Complementary.Test
{
	[ExecuteInEditMode]
	public class GlobalShaderVariableAdjustment : MonoBehaviourBase
	{
		/// <summary>
		/// Serializable so arrays of name and value pairs appear in the inspector.
		/// </summary>
		[System.Serializable]
		public class FloatVariable
		{
			public string name;
			public float value;
		}
		
		[System.Serializable]
		public class ColorVariable
		{
			public string name;
			public Color value;
		}
		
		public FloatVariable[] floats;
		public ColorVariable[] colors;
		
		public override void InitOnce()
		{
			if (!base.isInitOnceDone)
			{
			}
			
			base.InitOnce();
		}
		
		public override void Init()
		{
			base.Init();
		}
		
		public override void Cleanup()
		{
			base.Cleanup();
		}
		
		protected override void Awake()
		{
			base.Awake();
		}
		
		protected override void Start()
		{
			base.Start();
		}
		
		protected virtual void Update()
		{
			if (floats != null)
			{
				for (int i = 0; i < floats.Length; i++)
				{
					Shader.SetGlobalFloat(floats[i].name, floats[i].value);
				}
			}
			
			if (colors != null)
			{
				for (int i = 0; i < colors.Length; i++)
				{
					Shader.SetGlobalColor(colors[i].name, colors[i].value);
				}
			}
			
		}
	}
}
