/*
 * Turns ParkourController events, and GrappleAbility events when one exists, into sounds on two
 * AudioSources: a shared one-shot source that plays a random clip at a random pitch, and a looping
 * wall ride source. Awake finds the controller, looks for a GrappleAbility on the controller's
 * object and creates any missing sources; OnEnable and OnDisable subscribe and unsubscribe the
 * handlers. Update drives two values. strideProgress holds the distance moved since the last
 * footstep, and landings and wall ride starts reset it. wallRideTargetVolume is the level the loop
 * fades toward, and the loop stops once it reaches zero.
 */
using UnityEngine;

/// <summary>
/// Plays the Yui's parkour sounds: jump, wall jump, landing, footsteps, a
/// looping wall ride sound, and the grapple sounds.
///
/// Listens for the events <see cref="ParkourController"/> exposes
/// (OnJumped / OnWallJumped / OnLanded / OnStateChanged) and those of the
/// GrappleAbility on the same object. Clips are picked at random from small arrays so
/// repeated jumps and steps don't sound identical.
///
/// All sounds play 2D (no spatial blend).
/// </summary>
public class ParkourAudio : MonoBehaviour
{
    [Header("Player")]
    [Tooltip("Leave empty to use the ParkourController found in parents.")]
    [SerializeField]
    private ParkourController controller;

    [Header("Sources (created automatically if left empty)")]
    [Tooltip("One-shot sounds: jumps, landings, footsteps, grapple.")]
    [SerializeField]
    private AudioSource oneShotSource;

    [Tooltip("Looping source for the wall ride (scrape / wind).")]
    [SerializeField]
    private AudioSource wallRideSource;

    [Header("Clips (a random one is picked each time)")]
    [SerializeField]
    private AudioClip[] jumpClips;

    [SerializeField]
    private AudioClip[] wallJumpClips;

    [SerializeField]
    private AudioClip[] landClips;

    [SerializeField]
    private AudioClip[] footstepClips;

    [SerializeField]
    private AudioClip wallRideLoop;

    [Header("Grapple Clips")]
    [Tooltip("Hook thrown and attached.")]
    [SerializeField]
    private AudioClip[] grappleAttachClips;

    [Tooltip("Grapple pressed with nothing hookable under the crosshair.")]
    [SerializeField]
    private AudioClip[] grappleFailClips;

    [Tooltip("Hook released (button or reached the surface). Not played when re-throwing.")]
    [SerializeField]
    private AudioClip[] grappleReleaseClips;

    [Header("Volumes")]
    [SerializeField, Range(0f, 1f)]
    private float jumpVolume = 0.8f;

    [SerializeField, Range(0f, 1f)]
    private float wallJumpVolume = 0.9f;

    [SerializeField, Range(0f, 1f)]
    private float landVolume = 1f;

    [SerializeField, Range(0f, 1f)]
    private float footstepVolume = 0.5f;

    [SerializeField, Range(0f, 1f)]
    private float wallRideVolume = 0.6f;

    [SerializeField, Range(0f, 1f)]
    private float grappleAttachVolume = 0.9f;

    [SerializeField, Range(0f, 1f)]
    private float grappleFailVolume = 0.5f;

    [SerializeField, Range(0f, 1f)]
    private float grappleReleaseVolume = 0.7f;

    [Header("Variation")]
    [Tooltip("Random pitch applied to every one-shot, so repeated sounds don't feel robotic.")]
    [SerializeField]
    private Vector2 pitchRange = new Vector2(0.92f, 1.08f);

    [Header("Landing")]
    [Tooltip("Falls slower than this are silent (small steps, ground flicker on slopes).")]
    [SerializeField]
    private float minLandSpeed = 4f;

    [Tooltip("Fall speed at which the landing plays at full volume.")]
    [SerializeField]
    private float maxLandSpeed = 20f;

    [SerializeField, Range(0f, 1f)]
    private float softLandVolumeScale = 0.4f;

    [Header("Footsteps")]
    [Tooltip("Meters travelled on the ground between two steps.")]
    [SerializeField]
    private float strideLength = 2.2f;

    [Tooltip("Below this horizontal speed, no footsteps.")]
    [SerializeField]
    private float minFootstepSpeed = 1f;

    [Tooltip("Also play footsteps while wall riding.")]
    [SerializeField]
    private bool footstepsOnWall = true;

    [Tooltip("Meters travelled along a wall between two steps.")]
    [SerializeField]
    private float wallStrideLength = 2.8f;

    [Header("Wall Ride Loop")]
    [Tooltip("Volume change per second when the loop fades in or out.")]
    [SerializeField]
    private float wallRideFadeSpeed = 6f;

    private GrappleAbility grapple;

    private float strideProgress;
    private float wallRideTargetVolume;

    private void Awake()
    {
        if (controller == null)
        {
            controller = GetComponentInParent<ParkourController>();
        }

        // Disabling here keeps Update from running, since Update reads controller without checking
        // it.
        if (controller == null)
        {
            Debug.LogError($"{name}: ParkourAudio found no ParkourController. Assign it in the inspector.", this);
            enabled = false;
            return;
        }

        // Searched on the controller's object, not this one. grapple may stay null, and every use
        // of it is guarded.
        grapple = controller.GetComponent<GrappleAbility>();

        if (oneShotSource == null)
        {
            oneShotSource = CreateSource("OneShot");
        }

        if (wallRideSource == null)
        {
            wallRideSource = CreateSource("WallRideLoop");
        }

        // Set even on sources assigned in the inspector. The loop always starts silent and fades
        // in through UpdateWallRideLoop.
        wallRideSource.loop = true;
        wallRideSource.clip = wallRideLoop;
        wallRideSource.volume = 0f;
    }

    private void OnEnable()
    {
        if (controller == null)
        {
            return;
        }

        controller.OnJumped += HandleJumped;
        controller.OnWallJumped += HandleWallJumped;
        controller.OnLanded += HandleLanded;
        controller.OnStateChanged += HandleStateChanged;

        if (grapple != null)
        {
            grapple.OnHookAttached += HandleHookAttached;
            grapple.OnHookFailed += HandleHookFailed;
            grapple.OnHookReleased += HandleHookReleased;
        }
    }

    private void OnDisable()
    {
        if (controller != null)
        {
            controller.OnJumped -= HandleJumped;
            controller.OnWallJumped -= HandleWallJumped;
            controller.OnLanded -= HandleLanded;
            controller.OnStateChanged -= HandleStateChanged;
        }

        if (grapple != null)
        {
            grapple.OnHookAttached -= HandleHookAttached;
            grapple.OnHookFailed -= HandleHookFailed;
            grapple.OnHookReleased -= HandleHookReleased;
        }

        // Stops the loop at once instead of fading it, and clears the target so nothing fades back
        // in.
        wallRideTargetVolume = 0f;
        if (wallRideSource != null)
        {
            wallRideSource.Stop();
        }
    }

    private void Update()
    {
        UpdateFootsteps();
        UpdateWallRideLoop();
    }

    private void HandleJumped()
    {
        PlayRandom(jumpClips, jumpVolume);
    }

    private void HandleWallJumped()
    {
        PlayRandom(wallJumpClips, wallJumpVolume);
    }

    private void HandleLanded(float impactSpeed)
    {
        if (impactSpeed < minLandSpeed)
        {
            return;
        }

        // With the defaults 4 and 20, an impact of 12 gives t = 0.5, and the scale is Lerp(0.4, 1,
        // 0.5) = 0.7. InverseLerp clamps, so impacts above 20 play at full landVolume.
        float t = Mathf.InverseLerp(minLandSpeed, maxLandSpeed, impactSpeed);
        PlayRandom(landClips, landVolume * Mathf.Lerp(softLandVolumeScale, 1f, t));

        // Don't fire a footstep the instant of touchdown
        strideProgress = 0f;
    }

    private void HandleStateChanged(ParkourController.PlayerState previous, ParkourController.PlayerState next)
    {
        // Entering a wall ride starts the loop or raises its target. Leaving one only zeroes the
        // target, so UpdateWallRideLoop fades the loop out instead of cutting it.
        if (next == ParkourController.PlayerState.WallRiding)
        {
            StartWallRideLoop();
            strideProgress = 0f;
        }
        else if (previous == ParkourController.PlayerState.WallRiding)
        {
            wallRideTargetVolume = 0f;
        }
    }

    private void HandleHookAttached(Vector3 anchor)
    {
        PlayRandom(grappleAttachClips, grappleAttachVolume);
    }

    private void HandleHookFailed()
    {
        PlayRandom(grappleFailClips, grappleFailVolume);
    }

    /// <summary>
    /// The release clip plays for every reason except these three.
    /// </summary>
    private void HandleHookReleased(GrappleReleaseReason reason)
    {
        // Re-throws, cancels and teleports stay silent
        if (reason == GrappleReleaseReason.Rethrown || reason == GrappleReleaseReason.Cancelled
            || reason == GrappleReleaseReason.Teleported)
        {
            return;
        }

        PlayRandom(grappleReleaseClips, grappleReleaseVolume);
    }

    private void UpdateFootsteps()
    {
        ParkourController.PlayerState state = controller.currentState;

        // Steps count only while Grounded, or while WallRiding when footstepsOnWall is set. In
        // other states progress is kept, not reset.
        bool onGround = state == ParkourController.PlayerState.Grounded;
        bool scalingWall = state == ParkourController.PlayerState.WallRiding && footstepsOnWall;

        if (!onGround && !scalingWall)
        {
            return;
        }

        float speed = controller.HorizontalSpeed;
        // Below the minimum speed the accumulated progress is also kept, so a slow stretch doesn't
        // lose a partly finished stride.
        if (speed < minFootstepSpeed)
        {
            return;
        }

        // At 5.5 m/s with a 2.2 m stride, a step plays every 0.4 s.
        strideProgress += speed * Time.deltaTime;

        float stride = scalingWall ? wallStrideLength : strideLength;
        if (strideProgress >= stride)
        {
            // Subtracting the stride instead of zeroing it keeps the remainder, so steps stay
            // evenly spaced across frames. At most one step plays per frame.
            strideProgress -= stride;
            PlayRandom(footstepClips, footstepVolume);
        }
    }

    private void StartWallRideLoop()
    {
        // Without a clip the target volume is left unchanged and nothing plays.
        if (wallRideLoop == null)
        {
            return;
        }

        wallRideTargetVolume = wallRideVolume;

        // If the loop is still fading out, it only gets the new target and fades back up, with no
        // restart and no new pitch.
        if (!wallRideSource.isPlaying)
        {
            wallRideSource.volume = 0f;
            wallRideSource.pitch = Random.Range(pitchRange.x, pitchRange.y);
            wallRideSource.Play();
        }
    }

    private void UpdateWallRideLoop()
    {
        // A stopped source is left alone. StartWallRideLoop is the only place that starts it
        // again.
        if (!wallRideSource.isPlaying)
        {
            return;
        }

        // At a fade speed of 6 per second, going from 0 to a target of 0.6 takes 0.1 s.
        wallRideSource.volume = Mathf.MoveTowards(
            wallRideSource.volume, wallRideTargetVolume, wallRideFadeSpeed * Time.deltaTime);

        // The source stops only when both the target and the current volume are zero, so a
        // fade-out can still be reversed until it ends.
        if (wallRideTargetVolume <= 0f && wallRideSource.volume <= 0f)
        {
            wallRideSource.Stop();
        }
    }

    private void PlayRandom(AudioClip[] clips, float volume)
    {
        if (clips == null || clips.Length == 0)
        {
            return;
        }

        // The int overload of Random.Range excludes its max, so the index runs from 0 to Length −
        // 1. An empty slot that gets picked skips the sound instead of picking again.
        AudioClip clip = clips[Random.Range(0, clips.Length)];
        if (clip == null)
        {
            return;
        }

        oneShotSource.pitch = Random.Range(pitchRange.x, pitchRange.y);
        oneShotSource.PlayOneShot(clip, volume);
    }

    private AudioSource CreateSource(string sourceName)
    {
        GameObject child = new GameObject("Audio_" + sourceName);
        // Parenting with worldPositionStays false puts the source at this object's position.
        // spatialBlend 0 makes it play as 2D.
        child.transform.SetParent(transform, false);

        AudioSource source = child.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.spatialBlend = 0f;
        return source;
    }
}
