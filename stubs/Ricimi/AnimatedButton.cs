// Stand-in for the Ricimi UI asset's animated button (Ricimi.AnimatedButton): a button component that can be
// switched off (enabled) or made non-interactable; its press animation is not drawn.
using UnityEngine;

namespace Ricimi
{
    public class AnimatedButton : MonoBehaviour
    {
        public bool interactable = true;
    }
}
