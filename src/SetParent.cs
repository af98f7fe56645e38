/*
 * Moves the object to the scene root on Awake, keeping its world position.
 */
using UnityEngine;

public class SetParent : MonoBehaviour
{
    void Awake()
    {
        transform.parent = null;
    }
}
