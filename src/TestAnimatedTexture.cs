/*
 * Keyboard test for the AnimatedTexture on the same object. Keys 1 and 2 play "digits1" and
 * "digits2" directly, and key 3 queues "digits3" with PlayQueued. The component is looked up once
 * in Start.
 */
using UnityEngine;
using TelmeLor.Framework;

public class TestAnimatedTexture : MonoBehaviour
{
    private AnimatedTexture anim;

    // Use this for initialization
    void Start()
    {
        anim = GetComponent<AnimatedTexture>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            anim.Play("digits1");
        }

        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            anim.Play("digits2");
        }

        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            anim.PlayQueued("digits3");
        }
    }
}
