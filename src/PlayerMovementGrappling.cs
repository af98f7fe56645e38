using UnityEngine;
using LorroRa;

/// <summary>
/// Mouvement FPS à base de Rigidbody : marche, course, saut, vue à la souris,
/// et traction du grappin (déclenchée par GapplingHook) avec swing.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class PlayerMovementGrappling : MonoBehaviour
{
    [Header("Caméra FPS")]
    public Transform playerCamera;

    [Header("Vitesse")]
    public float walkSpeed = 6f;
    public float sprintSpeed = 10f;

    [Header("Saut")]
    public float jumpForce = 7f;
    public float jumpCooldown = 0.25f;

    public float mouseSensitivity = 2f;
    public float maxLookAngle = 85f;
    public LayerMask whatIsGround;

    [Header("Touches (AZERTY)")]
    public KeyCode forwardKey = KeyCode.Z;   // physique W
    public KeyCode backwardKey = KeyCode.S;  // physique S
    public KeyCode leftKey = KeyCode.Q;      // physique A
    public KeyCode rightKey = KeyCode.D;     // physique D
    public KeyCode jumpKey = KeyCode.Space;
    public KeyCode sprintKey = KeyCode.LeftShift;

    /// <summary>
    /// The friction value is copied into a new material once, at Start. Later inspector changes
    /// have no effect.
    /// </summary>
    [Header("Physique")]
    [Range(0f, 1f)]
    public float playerFriction;

    /// <summary>
    /// The ground ray length is half of playerHeight plus 0.2, so a height of 2 gives 1.2 from the
    /// pivot.
    /// </summary>
    [Header("Détection du sol")]
    public float playerHeight = 2f;

    /// <summary>
    /// PullToPosition sets this and StopPull clears it. While it is true, FixedUpdate hands over to
    /// UpdatePull and jumping is blocked.
    /// </summary>
    [HideInInspector] public bool activeGrapple;
    [Header("Grappin")]
    public float pullStopDistance = 1.5f;
    /// <summary>
    /// Caps upward speed when the pull ends. Downward speed is left as is.
    /// </summary>
    public float exitVelocityY = 6f;

    [Header("Swing (contrôle en l'air pendant le grappin)")]
    public float steerSpeed = 8f;
    public float maxSteerOffset = 6f;
    public float steerSmoothing = 6f;
    public float pullSmoothing = 8f;
    public float airControl = 3f;

    private Rigidbody rb;
    private Vector3 moveDirection;
    private float currentSpeed;
    private bool grounded;
    private bool readyToJump = true;
    private bool jumpRequested;

    private float yaw;
    private float pitch;

    // Traction
    private Vector3 pullTarget;
    private Vector3 pullTargetOrigin;
    private float pullSpeed;
    private float pullTimer;

    // Swing
    private Vector3 currentSteer;
    /// <summary>
    /// Set when a pull ends and cleared on touching ground. While it is set, horizontal speed
    /// blends toward the input instead of snapping to it.
    /// </summary>
    private bool keepMomentum;

    /*------------------------------------------------------------------------------------------------
                                            Fonctions initialisation
    ------------------------------------------------------------------------------------------------*/

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        // The body turns only through MoveRotation from yaw.
        rb.freezeRotation = true;
        // With no drag, momentum kept after a pull decays only through airControl blending and
        // contact friction.
        rb.linearDamping = 0f;
        rb.interpolation = RigidbodyInterpolation.Interpolate;

        yaw = transform.eulerAngles.y;

        LockCursor(true);
        ApplyNoFrictionMaterial();
    }

    void ApplyNoFrictionMaterial()
    {
        PhysicsMaterial mat = new PhysicsMaterial("PlayerNoFriction");
        mat.dynamicFriction = playerFriction;
        mat.staticFriction = playerFriction;
        // Minimum combine makes the player's value win against any surface with more friction.
        mat.frictionCombine = PhysicsMaterialCombine.Minimum;
        mat.bounciness = 0f;
        mat.bounceCombine = PhysicsMaterialCombine.Minimum;

        foreach (Collider col in GetComponentsInChildren<Collider>())
        {
            // Triggers keep their own material.
            if (!col.isTrigger) col.material = mat;
        }
    }

    /*------------------------------------------------------------------------------------------------
                                            Fonctions Update
    ------------------------------------------------------------------------------------------------*/

    void Update()
    {
        // The ray starts at the transform position and is cast every frame, whatever the grapple
        // state.
        grounded = Physics.Raycast(transform.position, Vector3.down, playerHeight * 0.5f + 0.2f, whatIsGround);

        HandleCursor();
        MouseLook();
        ReadInput();
    }

    void FixedUpdate()
    {
        // Le corps ne tourne que sur le yaw de la souris
        rb.MoveRotation(Quaternion.Euler(0f, yaw, 0f));

        // During a pull, normal movement and any pending jump are skipped.
        if (activeGrapple)
        {
            UpdatePull();
            return;
        }

        // Vitesse désirée
        Vector3 move = moveDirection * currentSpeed;

        // Vitesse actuelle
        Vector3 velocity = new Vector3(rb.linearVelocity.x, 0f, rb.linearVelocity.z);
        // Vertical speed is left to gravity unless a jump overrides it.
        float vy = rb.linearVelocity.y;

        // Retour au sol : le swing ne garde plus de prise, retour au monde normal
        if (grounded) keepMomentum = false;

        Vector3 newVelocity;
        // airControl 3 at a 0.02 s step gives a blend factor of about 0.058 per step.
        if (keepMomentum)
        {
            // Swing : la momentum est conservée, le joueur garde un contrôle d'air limité
            newVelocity = Vector3.Lerp(velocity, move, Smooth(airControl));
        }
        else
        {
            // Outside a swing, horizontal velocity is set directly. There is no acceleration, and
            // releasing the keys stops the player at once.
            newVelocity = move;
        }

        if (jumpRequested)
        {
            vy = jumpForce;
            jumpRequested = false;
        }

        rb.linearVelocity = new Vector3(newVelocity.x, vy, newVelocity.z);
    }

    /// <summary>Facteur de lissage indépendant du framerate.</summary>
    float Smooth(float sharpness)
    {
        // The fraction to cover in one fixed step. Sharpness 8 at 0.02 s gives 1 - e^-0.16, about
        // 0.148. It uses fixedDeltaTime, so it only holds in FixedUpdate.
        return 1f - Mathf.Exp(-sharpness * Time.fixedDeltaTime);
    }

    void MouseLook()
    {
        // An unlocked cursor freezes both yaw and pitch.
        if (Cursor.lockState != CursorLockMode.Locked) return;

        yaw += Input.GetAxis("Mouse X") * mouseSensitivity;
        pitch -= Input.GetAxis("Mouse Y") * mouseSensitivity;
        pitch = Mathf.Clamp(pitch, -maxLookAngle, maxLookAngle);

        if (playerCamera != null)
        {
            // The camera takes pitch and yaw. The body takes only yaw, in FixedUpdate.
            playerCamera.rotation = Quaternion.Euler(pitch, yaw, 0f);
        }
    }

    void HandleCursor()
    {
        // A pause panel owns the cursor: Escape is its menu key, and its buttons take the clicks
        // while it is open.
        PausePanel pausePanel = APS.isActive ? APS.instance.GetTool<PausePanel>(true) : null;
        if (pausePanel != null && (pausePanel.IsPaused || Input.GetKeyDown(KeyCode.Escape))) return;

        // Échap : libère le curseur (focus perdu)
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            LockCursor(false);
            return;
        }

        // Clic gauche : re-verrouille le curseur
        if (Input.GetMouseButtonDown(0) && Cursor.lockState != CursorLockMode.Locked)
        {
            LockCursor(true);
        }
    }

    void LockCursor(bool locked)
    {
        Cursor.lockState = locked ? CursorLockMode.Locked : CursorLockMode.None;
        Cursor.visible = !locked;
    }

    void ReadInput()
    {
        float v = 0f;
        float h = 0f;
        if (Input.GetKey(forwardKey)) v += 1f;
        if (Input.GetKey(backwardKey)) v -= 1f;
        if (Input.GetKey(rightKey)) h += 1f;
        if (Input.GetKey(leftKey)) h -= 1f;

        Quaternion moveRotation = Quaternion.Euler(0f, yaw, 0f);
        // Normalized so diagonals are not faster. Opposing keys cancel to a zero vector, which
        // stays zero.
        moveDirection = (moveRotation * new Vector3(h, 0f, v)).normalized;

        // Maj = course sinon marche
        currentSpeed = Input.GetKey(sprintKey) ? sprintSpeed : walkSpeed;

        // Saut (pas de bunny hop possible, cf. cooldown)
        if (Input.GetKey(jumpKey) && readyToJump && grounded && !activeGrapple)
        {
            // readyToJump blocks new requests until ResetJump runs after jumpCooldown, even while
            // the key stays held.
            readyToJump = false;
            jumpRequested = true;
            Invoke(nameof(ResetJump), jumpCooldown);
        }
    }

    void ResetJump()
    {
        readyToJump = true;
    }

    /*------------------------------------------------------------------------------------------------
                                            Fonctions grappling
    ------------------------------------------------------------------------------------------------*/

    /// <summary>Lance la traction vers un point (appelé par GapplingHook).</summary>
    public void PullToPosition(Vector3 targetPosition, float speed)
    {
        pullTarget = targetPosition;
        pullTargetOrigin = targetPosition;
        // The timeout is the distance over the speed plus 0.5 s. For example, 30 m at 30 m/s gives
        // 1.5 s.
        pullSpeed = speed;
        currentSteer = Vector3.zero;

        // Sécurité : s'arrête même si le joueur n'arrive jamais sur la cible
        pullTimer = Vector3.Distance(rb.position, targetPosition) / speed + 0.5f;

        // Drops a pending jump so it is not applied after the pull.
        jumpRequested = false;
        activeGrapple = true;
        rb.useGravity = false;
    }

    void UpdatePull()
    {
        Vector3 toTarget = (pullTarget - rb.position).normalized;

        // Input de mouvement projeté sur le plan orthogonal à la traction :
        // il fait dériver la cible.
        Vector3 steer = Vector3.ProjectOnPlane(moveDirection, toTarget) * steerSpeed;
        // Smoothed so the steer builds up over several steps instead of jumping with the keys.
        currentSteer = Vector3.Lerp(currentSteer, steer, Smooth(steerSmoothing));

        // Décalage limité : on peut orienter l'arrivée, pas nier la traction
        pullTarget += currentSteer * Time.fixedDeltaTime;
        Vector3 offset = pullTarget - pullTargetOrigin;
        // The target may drift at most maxSteerOffset from the hit point.
        if (offset.magnitude > maxSteerOffset)
        {
            pullTarget = pullTargetOrigin + offset.normalized * maxSteerOffset;
        }

        Vector3 toCurrentPoint = pullTarget - rb.position;

        pullTimer -= Time.fixedDeltaTime;
        // The pull ends either on reaching pullStopDistance or when the timeout runs out.
        if (toCurrentPoint.magnitude <= pullStopDistance || pullTimer <= 0f)
        {
            StopPull();
            return;
        }

        // Steer is added on top of the pull, so input bends the path as well as moving the target.
        Vector3 desiredVelocity = toCurrentPoint.normalized * pullSpeed + currentSteer;
        rb.linearVelocity = Vector3.Lerp(rb.linearVelocity, desiredVelocity, Smooth(pullSmoothing));
    }

    /// <summary>Saut en plein grappin : conserve l'élan acquis.</summary>
    public void CancelPull()
    {
        StopPull();
    }

    void StopPull()
    {
        // The guard keeps the collision, timeout and cancel paths from releasing twice.
        if (!activeGrapple) return;

        activeGrapple = false;
        keepMomentum = true;
        rb.useGravity = true;

        // Upward speed is capped at exitVelocityY, so 20 up becomes 6 while -3 stays -3.
        Vector3 vel = rb.linearVelocity;
        rb.linearVelocity = new Vector3(vel.x, Mathf.Min(vel.y, exitVelocityY), vel.z);

        // Hides the rope and starts the hook cooldown.
        GapplingHook hook = GetComponent<GapplingHook>();
        if (hook != null) hook.StopGrapple();
    }

    void OnCollisionEnter(Collision collision)
    {
        if (!activeGrapple) return;

        // Le joueur arrive de face contre une surface : on arrête la traction
        // et on conserve la vitesse au lieu de l'annuler.
        Vector3 toTarget = (pullTarget - rb.position).normalized;
        // Only the first contact is checked. Its normal must face back against the pull within 60
        // degrees, so glancing contacts let the pull go on.
        if (Vector3.Dot(collision.GetContact(0).normal, toTarget) < -0.5f)
        {
            StopPull();
        }
    }
}
