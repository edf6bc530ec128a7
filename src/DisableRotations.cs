using UnityEngine;
	
namespace TelmeLor
{
	/// <summary>
	/// Add this script to gameobject to ignore the parent gameobject rotation effect.
	/// </summary>
	public class DisableRotations : MonoBehaviourBase 
	{
		/// <summary>
		/// Binary flag, judge use initial rotation or identity rotation
		/// </summary>
		public bool useInitialRotation;
		/// <summary>
		/// Set once in Awake and written every frame, so a later change to useInitialRotation has
		/// no effect.
		/// </summary>
		private Quaternion _intialRotation;
		
		#region Lifecycle

        public override void InitOnce()
        {
            if (isInitOnceDone == false)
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
			if (useInitialRotation)
			{
				// The world rotation at Awake is captured before any parent rotation changes it.
				_intialRotation = this.transform.rotation;
			}
			else
			{
				_intialRotation = Quaternion.identity;
			}
			base.Awake();
		}

		protected override void Start()
		{
			base.Start();
		}
		
        protected virtual void Update()
		{
			// Writing the world rotation each frame cancels whatever rotation comes from the
			// parents. Scripts that update later in the same frame can still override it.
			this.transform.rotation = _intialRotation;
		}
		#endregion
	}
}
