/*
 * Holds the TextMesh for debug message text; it has no behavior of its own.
 */
using UnityEngine;

namespace TelmeLor.Complementary
{
    public class UIScreenDebugMessage : UIScreen
    {
        public TextMesh debugMessageText;
    }
}
