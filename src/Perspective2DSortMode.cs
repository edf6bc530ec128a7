/*
 * Makes the attached camera sort transparent objects orthographically, in the editor as well.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class Perspective2DSortMode : MonoBehaviour
{
    void Awake()
    {
       camera.transparencySortMode = TransparencySortMode.Orthographic;
    }

    void Update()
    {
    }
}
