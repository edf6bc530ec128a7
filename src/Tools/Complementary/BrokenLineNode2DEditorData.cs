/*
 * Keeps an editor scene object and a BrokenLineNode2D in step. Each frame Update compares a fresh
 * transform snapshot with last frame's and, when they differ and a listener is set, hands the
 * previous snapshot to transformChangeCallback. OnDestroy notifies destroyCallback. The two
 * Refresh methods copy position in either direction.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Tools.Complementary
{
	[ExecuteInEditMode]
	public class BrokenLineNode2DEditorData : MonoBehaviourBase
	{
		public BrokenLineNode2D nodeData;

		[HideInInspector]
		public TransformInfo oldTrans;

		[HideInInspector]
		public bool dontRemoveNodeData = false;

		// Callback
		public System.Action <BrokenLineNode2DEditorData> destroyCallback;
		public System.Action <BrokenLineNode2DEditorData, TransformInfo> transformChangeCallback;
		
		public override void InitOnce ()
		{
			if (!isInitOnceDone)
			{
				// Seeds the snapshot so the first Update has a baseline to compare against.
				oldTrans = transform.ToTransfromInfo ();
			}

			base.InitOnce ();
		}

		public override void Init ()
		{
			base.Init ();
		}

		public override void Cleanup ()
		{
			base.Cleanup ();
		}
		
		protected override void Awake ()
		{
			base.Awake ();
		}
		
		protected override void Start ()
		{
			base.Start ();
		}
		
		protected virtual void Update ()
		{
			if (transformChangeCallback != null && transform.ToTransfromInfo () != oldTrans)
			{
				// The listener gets a clone of the previous snapshot, not the field itself.
				transformChangeCallback (this, oldTrans.Clone () as TransformInfo);
			}

			// Refreshed every frame even without a listener, so a listener attached later only
			// sees changes made after it.
			oldTrans = transform.ToTransfromInfo ();
		}
		
		protected override void OnDestroy ()
		{
			if (destroyCallback != null)
			{
				destroyCallback (this);
			}
			
			base.OnDestroy ();
		}

		public void RefreshNodeData ()
		{
			nodeData.position = transform.position.ToVector2 ();
		}

		public void RefreshFromNodeData ()
		{
			// Z is forced to 0 and rotation is reset, since the node keeps only a 2D position.
			transform.position = nodeData.position.ToVector3 (0f);
			transform.rotation = Quaternion.identity;
		}
	}
}
