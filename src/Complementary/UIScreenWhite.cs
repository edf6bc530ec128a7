/*
 * Adds no members of its own and behaves exactly like UIScreen.
 */
using UnityEngine;

namespace TelmeLor.Complementary
{
    public class UIScreenWhite : UIScreen
    {

    }
}
