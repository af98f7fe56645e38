/*
 * Exposes Trigger, also available from the inspector context menu, which invokes the onTriggered
 * UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;

namespace LorroRa.Utilities
{
    public class EventRelay : MonoBehaviour
    {
        public UnityEvent onTriggered;

        [ContextMenu("Trigger Events")]
        public void Trigger()
        {
            onTriggered?.Invoke();
        }
    }
}
