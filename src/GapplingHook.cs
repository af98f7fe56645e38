using UnityEngine;

/// <summary>
/// Attirance vers le point touché tant que la touche est maintenue/active.
/// Le grappin sert de déclencheur d'état au mouvement (PlayerMovementGrappling),
/// qui s'occupe de la physique de traction et du swing. Aucune physique ici.
/// </summary>
public class GapplingHook : MonoBehaviour
{
    [Header("References")]
    private PlayerMovementGrappling pm;
    public Transform cam;
    public Transform gunTip;
    public LayerMask whatIsGrappleable;
    public LineRenderer lr;

    [Header("Grappling")]
    public float maxGrappleDistance = 40f;
    [Tooltip("Délai avant la traction (0 = instantané). Le joueur n'est plus immobilisé pendant ce délai.")]
    public float grappleDelayTime = 0.05f;
    [Tooltip("Vitesse de traction vers le point d'accroche (m/s)")]
    public float pullSpeed = 30f;
    [Tooltip("Vise légèrement au-dessus du point touché pour arriver sur les rebords")]
    public float overshootYAxis = 1f;

    [Header("Cooldown")]
    public float grapplingCd = 0.5f;
    /// <summary>
    /// Counts down every frame, and a new grapple is refused while it is above zero. Only
    /// StopGrapple sets it.
    /// </summary>
    private float grapplingCdTimer;

    [Header("Input")]
    public KeyCode grappleKey = KeyCode.Mouse1;
    [Tooltip("Touche pour lâcher le grappin en plein vol")]
    public KeyCode cancelKey = KeyCode.Space;
    [Tooltip("Coché : il faut maintenir le clic, le relâcher lâche le grappin.\nDécoché : re-cliquer lâche le grappin.")]
    public bool holdToGrapple = false;

    /// <summary>
    /// True from a successful raycast until StopGrapple, including the delay before the pull
    /// starts.
    /// </summary>
    private bool grappling;
    private Vector3 grapplePoint;

    /*------------------------------------------------------------------------------------------------
                                            Fonctions initialisation
    ------------------------------------------------------------------------------------------------*/

    void Start()
    {
        pm = GetComponent<PlayerMovementGrappling>();

        if (lr != null)
        {
            lr.positionCount = 2;
            lr.useWorldSpace = true;
            lr.enabled = false;
        }
    }

    void Update()
    {
        if (grappling)
        {
            // In hold mode, release is key-up. In toggle mode, it is a second press of the same
            // key. The cancel key works in both modes.
            bool releaseInput = holdToGrapple ? Input.GetKeyUp(grappleKey) : Input.GetKeyDown(grappleKey);
            if (releaseInput || Input.GetKeyDown(cancelKey))
            {
                CancelGrapple();
            }
        }
        else if (Input.GetKeyDown(grappleKey))
        {
            StartGrapple();
        }

        // The timer keeps counting down while grappling, but only StopGrapple resets it.
        if (grapplingCdTimer > 0f) grapplingCdTimer -= Time.deltaTime;
    }

    void LateUpdate()
    {
        // Met à jour la corde entre le canon et le point d'accroche tant que grappling
        if (grappling && lr != null && gunTip != null)
        {
            lr.SetPosition(0, gunTip.position);
            lr.SetPosition(1, grapplePoint);
        }
    }

    /*------------------------------------------------------------------------------------------------
                                            Fonctions grappling
    ------------------------------------------------------------------------------------------------*/

    void StartGrapple()
    {
        if (grapplingCdTimer > 0f || grappling) return;

        RaycastHit hit;
        // A miss changes no state and does not start the cooldown.
        if (!Physics.Raycast(cam.position, cam.forward, out hit, maxGrappleDistance, whatIsGrappleable)) return;

        grappling = true;
        grapplePoint = hit.point;

        // A delay of zero or less starts the pull in the same frame.
        if (grappleDelayTime <= 0f)
            ExecuteGrapple();
        else
            Invoke(nameof(ExecuteGrapple), grappleDelayTime);

        if (lr != null)
        {
            lr.enabled = true;
            // Without a gun tip the rope starts at this object, and LateUpdate then leaves the
            // line where it is.
            lr.SetPosition(0, gunTip != null ? gunTip.position : transform.position);
            lr.SetPosition(1, grapplePoint);
        }
    }

    void ExecuteGrapple()
    {
        // Point d'arrivée = point touché, légèrement plus haut pour atterrir sur les rebords
        Vector3 target = grapplePoint + Vector3.up * overshootYAxis;
        // With overshootYAxis 1, a hit at y = 5 pulls toward y = 6.
        pm.PullToPosition(target, pullSpeed);
    }

    /// <summary>Annule la traction (même depuis le HUD, par ex. touche Espace).</summary>
    public void CancelGrapple()
    {
        // During the pull, CancelPull ends it and calls StopGrapple back through
        // PlayerMovementGrappling. During the delay, the hook stops itself.
        if (pm.activeGrapple)
        {
            // Saut en plein grappin : on conserve la momentum acquise
            pm.CancelPull();
        }
        else
        {
            StopGrapple();
        }
    }

    /// <summary>
    /// Public so the movement script can end the hook when its pull finishes.
    /// </summary>
    public void StopGrapple()
    {
        // Invalide le Invoke si on lâche avant la fin du délai
        CancelInvoke(nameof(ExecuteGrapple));

        grappling = false;
        grapplingCdTimer = grapplingCd;

        if (lr != null) lr.enabled = false;
    }

    public bool IsGrappling()
    {
        return grappling;
    }

    public Vector3 GetGrapplePoint()
    {
        return grapplePoint;
    }
}
