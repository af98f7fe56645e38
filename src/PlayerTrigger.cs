using UnityEngine;

// Player-overlap trigger base: makes every collider child a trigger, ensures
// there is a kinematic non-gravity Rigidbody (Unity event delivery), and
// filters PlayerClassTag. Subclasses override OnPlayerEnter/OnPlayerExit.
//
// Scene setup convention: an empty GameObject with this subclass + a trigger
// collider child covering the area.
public abstract class PlayerTrigger : MonoBehaviour
{
	// Virtual Awake chain: subclasses must call `base.Awake()` to keep the setup.
	protected virtual void Awake()
	{
		// The true argument includes inactive children, so colliders that are enabled later also
		// act as triggers.
		foreach (var col in GetComponentsInChildren<Collider>(true))
		{
			col.isTrigger = true;
		}

		// An existing Rigidbody is reused and forced kinematic without gravity, so the zone never
		// moves under physics.
		if (!TryGetComponent<Rigidbody>(out var rb))
		{
			rb = gameObject.AddComponent<Rigidbody>();
		}
		rb.isKinematic = true;
		rb.useGravity = false;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (!IsPlayer(other)) return;
		OnPlayerEnter();
	}

	private void OnTriggerExit(Collider other)
	{
		if (!IsPlayer(other)) return;
		OnPlayerExit();
	}

	protected virtual void OnPlayerEnter() {}
	protected virtual void OnPlayerExit() {}

	private static bool IsPlayer(Collider other)
	{
		// Any collider whose object or a parent carries PlayerClassTag counts, so child colliders
		// of the player match.
		return other.GetComponentInParent<PlayerClassTag>() != null;
	}
}
