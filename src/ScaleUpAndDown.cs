using UnityEngine;

public class ScaleUpAndDown : MonoBehaviour
{
	[Header("Animation Settings")]
	[Tooltip("The total time in seconds for one complete down-and-up cycle.")]
	[SerializeField] private float cycleDuration = 4.0f;
	[Tooltip("The scale multiplier to pulse towards. E.g., 0.8 will pulse down to 80% size. 1.2 will pulse up to 120% size.")]
	[SerializeField] private float targetScaleMultiplier = 0.8f;

	private Vector3 _initialScale;
	private Vector3 _targetScale;

	// Cache the angular frequency (omega) so we don't calculate it every frame
	private float _sineFrequency;

	void Start()
	{
		_initialScale = transform.localScale;
		// Both scales are fixed at Start, so any other change to localScale is overwritten every
		// frame.
		_targetScale = _initialScale * targetScaleMultiplier;

		// omega = 2 * PI / T (T clamped to avoid a division by zero)
		_sineFrequency = (2.0f * Mathf.PI) / Mathf.Max(cycleDuration, 0.01f);
	}

	/// <summary>
	/// At Time.time 0 the ratio is 0.5, so the object starts halfway. With a 4 s cycle it reaches
	/// the target at 1 s and the initial scale at 3 s.
	/// </summary>
	void Update()
	{
		// Sine wave oscillates between -1 and 1.
		// We add 1 to shift it to 0 and 2, then divide by 2 to get a perfect 0 to 1 ratio!
		// Time.time ensures the pulse continues naturally even if the frame rate slows down.
		float lerpRatio = (Mathf.Sin(Time.time * _sineFrequency) + 1f) / 2f;

		// Apply the interpolated scale
		transform.localScale = Vector3.Lerp(_initialScale, _targetScale, lerpRatio);
	}
}
