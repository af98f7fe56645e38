using UnityEngine;

/// <summary>
/// Test driver for the animator. W sets running, Space jumps through the Rigidbody, and R and V
/// fire one-shot triggers.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class AnimationTest : MonoBehaviour
{
    /*================================================
                    Initialisations Variables
    ================================================*/

    private Animator animator;
    private Rigidbody rb;

    private bool IsRunning;
    public float jumpForce = 5f;
    /// <summary>
    /// Starts true so the first jump works before any collision has happened.
    /// </summary>
    private bool isGrounded = true;


    /*================================================
                    Initialisations Functions
    ================================================*/

    void Start()
    {
        // The Animator can sit on a child object. It is looked up once, at Start.
        animator = GetComponentInChildren<Animator>();
        rb = GetComponent<Rigidbody>();

        // Indispensable pour ne pas qu'il tombe dans les limbes au lancement
        animator.SetBool("IsGrounded", true);
    }

    void Update()
    {
        /*================================================
                        1. GESTION DE LA COURSE
        ================================================*/
        if (Input.GetKey(KeyCode.W))
        {
            animator.SetBool("IsRunning", true);
        }
        else
        {
            animator.SetBool("IsRunning", false);
        }


        /*================================================
                    2. SAUT ET ANIMATION AÉRIENNE
        ================================================*/

        // Déclenchement du Saut (Sur l'appui de la barre d'espace)
        if (Input.GetKeyDown(KeyCode.Space) && isGrounded)
        {
            // Cleared before the force is applied, so holding or repeating Space cannot jump again
            // until a collision.
            isGrounded = false;
            animator.SetBool("IsGrounded", false);
            animator.SetTrigger("Jumping");       // Lance l'animation de saut

            // Force de saut pour le test.
            rb.AddForce(Vector3.up * jumpForce, ForceMode.VelocityChange);
        }

        // Détection de la Chute Libre (Si on est plus au sol ET qu'on a une vélocité négative)
        // linearVelocity est l'API Unity 6. En 2022 ou en dessous, remplace par "rb.velocity.y"
        bool fallingThreshold = !isGrounded && rb.linearVelocity.y < -0.1f;
        // Written every frame, so falling ends once vertical speed rises above -0.1 or the
        // grounded flag returns.
        animator.SetBool("IsFalling", fallingThreshold);


        /*================================================
                    3. ACTIONS PONCTUELLES
        ================================================*/

        // Touche R = Blocage / Guillotine
        if (Input.GetKeyDown(KeyCode.R))
        {
            animator.SetTrigger("Rejected");
        }

        // Touche V = Victoire / Flip
        if (Input.GetKeyDown(KeyCode.V))
        {
            animator.SetTrigger("Victory");
        }
    }


    /*================================================
                    Physique et Collisions
    ================================================*/

    // Atterrissage : toute collision remet le personnage au sol
    void OnCollisionEnter(Collision collision)
    {
        // Only the first contact after leaving the ground touches the animator. Contacts while
        // grounded change nothing.
        if (!isGrounded)
        {
            isGrounded = true;
            animator.SetBool("IsGrounded", true);
            animator.SetBool("IsFalling", false); // Coupe l'animation de chute
        }
    }
}
