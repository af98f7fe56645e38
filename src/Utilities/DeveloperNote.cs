/*
 * Declares a component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace LorroRa.Utilities
{
    public class DeveloperNote : MonoBehaviour
    {
    }
}
