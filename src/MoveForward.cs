/*
 * Pushes the rigidbody along its negative forward each frame with a force scaled by the Obstacle
 * time scale and frame time. It then clamps world Z velocity to plus or minus that same amount.
 * For example, moveSpeed 10, scale 1 and deltaTime 0.02 give 0.2, so Z velocity stays within -0.2
 * to 0.2.
 */
using UnityEngine;
using TelmeLor.Framework;
using TelmeLor;
using TelmeLor.Complementary;

[RequireComponent(typeof(Rigidbody))]
public class MoveForward : MonoBehaviour
{
    // Use this for initialization

    public float moveSpeed;
    private float _actualMoveSpeed;

    void Start()
    {

    }

    // Update is called once per frame
    /// <summary>
    /// UPDATE
    /// </summary>
    void Update()
    {
        _actualMoveSpeed = moveSpeed * TimeScaleComplimentary.Instance.GetTimeScale(TimeScales.Obstacle) * Time.deltaTime;

        rigidbody.AddForce(-transform.forward * _actualMoveSpeed);
        // Only the world Z component is clamped; X and Y keep whatever the force and physics give
        // them.
        rigidbody.velocity = new Vector3(rigidbody.velocity.x, rigidbody.velocity.y, Mathf.Clamp(rigidbody.velocity.z, -_actualMoveSpeed, _actualMoveSpeed));
    }
}
