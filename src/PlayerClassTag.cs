/*
 * Empty marker component: PlayerTrigger counts any collider on or under an object carrying it as
 * the player.
 */
using UnityEngine;

public class PlayerClassTag : MonoBehaviour
{
}
