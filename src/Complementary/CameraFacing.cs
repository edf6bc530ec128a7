/*
 * Billboard behaviour that turns this transform to match the reference camera's rotation each
 * frame, rather than aiming at the camera's position, so every billboard shares one orientation.
 * The chosen Axis, rotated by the camera, becomes the up vector for LookAt, and reverseFace flips
 * which side faces the viewer. With DoOnlyInView set, facing happens only while
 * RenderInConsideration's renderer is inside the camera frustum. Once it leaves, that object's
 * rotation is put back to what Start recorded. Nothing happens until a camera is assigned in the
 * Inspector or through SetReferenceCamera.
 */
using UnityEngine;

namespace TelmeLor.Complementary { 
    public class CameraFacing : MonoBehaviour
    {
        public enum Axis
        {
            up,
            down,
            left,
            right,
            forward,
            back
        };

        public Camera referenceCamera;
        public bool reverseFace = false;
        public Axis axis = Axis.up;
        public bool DoOnlyInView = false;
        public GameObject RenderInConsideration = null;

        Quaternion _rendererRotation;

        public bool DebugMode = false;

        /// <summary>
        /// Axis.up has no case of its own and falls through to the Vector3.up return, as does any
        /// other value.
        /// </summary>
        public Vector3 GetAxis(Axis refAxis)
        {
            switch (refAxis)
            {
                case Axis.down:
                    return Vector3.down;

                case Axis.forward:
                    return Vector3.forward;

                case Axis.back:
                    return Vector3.back;

                case Axis.left:
                    return Vector3.left;

                case Axis.right:
                    return Vector3.right;
            }

            return Vector3.up;
        }


        // Use this for initialization
        void Start()
        {
            // DoOnlyInView needs this object, because isGameObjectOutOfView reads its renderer.
            if (RenderInConsideration != null)
            {
                _rendererRotation = RenderInConsideration.transform.rotation;
            }
        }

        public void SetReferenceCamera(Camera refCamera)
        {
            referenceCamera = refCamera;
        }

        // Update is called once per frame
        void Update()
        {
            if (referenceCamera != null)
            {
                if (DoOnlyInView)
                {
                    if (!isGameObjectOutOfView(RenderInConsideration))
                    {
                        // The target lies one unit along the camera's back direction, so LookAt
                        // points this forward opposite the camera's view and the front faces the
                        // viewer. reverseFace uses the camera's forward, so the back faces the
                        // viewer instead.
                        Vector3 targetPos = transform.position + referenceCamera.transform.rotation * (reverseFace ? Vector3.forward : Vector3.back);
                        Vector3 targetOrientation = referenceCamera.transform.rotation * GetAxis(axis);
                        transform.LookAt(targetPos, targetOrientation);
                    }
                    else
                    {
                        // Restores the rotation of RenderInConsideration, not this transform, to
                        // the value captured in Start.
                        RenderInConsideration.transform.rotation = _rendererRotation;
                    }
                }
                else
                {
                    Vector3 targetPos = transform.position + referenceCamera.transform.rotation * (reverseFace ? Vector3.forward : Vector3.back);
                    Vector3 targetOrientation = referenceCamera.transform.rotation * GetAxis(axis);
                    transform.LookAt(targetPos, targetOrientation);
                }
            }
        }

        public bool isGameObjectOutOfView(GameObject cylinder)
        {
            return !IsVisibleFrom(cylinder.renderer, referenceCamera);
        }

        /// <summary>
        /// Recomputes the frustum planes on each call and tests the renderer's axis-aligned bounds.
        /// Bounds that are only partly inside count as visible, and occlusion is not considered.
        /// </summary>
        public bool IsVisibleFrom(Renderer renderer, Camera camera)
        {
            Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
            return GeometryUtility.TestPlanesAABB(planes, renderer.bounds);
        }
    }
}
