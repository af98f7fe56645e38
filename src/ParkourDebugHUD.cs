using UnityEngine;
using LorroRa;

/// <summary>
/// Debug overlay for the parkour system. While Debug Mode is enabled it shows the
/// current state, speed and direction, the wall sensor and the active abilities.
/// Also draws debug rays for facing, move input, velocity and the wall contact.
/// Reads from the ParkourController, owns no logic itself.
/// </summary>
[RequireComponent(typeof(ParkourController))]
[DisallowMultipleComponent]
public class ParkourDebugHUD : MonoBehaviour
{
    private ParkourController motor;
    private GUIStyle style;

    private void Awake()
    {
        motor = GetComponent<ParkourController>();
    }

    private void LateUpdate()
    {
        // Rays start 1 m above the transform so they are not drawn at the feet.
        Vector3 origin = transform.position + Vector3.up;
        Debug.DrawRay(origin, transform.forward * 2f, Color.blue);                 // facing

        Vector2 move = motor.Inputs.Move;
        Vector3 moveDir = transform.right * move.x + transform.forward * move.y;
        Debug.DrawRay(origin, moveDir * 2f, Color.red);                            // move input

        // The ray has a fixed length of 2 whatever the speed. A zero velocity draws nothing.
        Debug.DrawRay(origin, motor.Velocity.normalized * 2f, Color.green);        // velocity

        ParkourWallSensor walls = motor.Walls;
        if (walls.HasWall)
        {
            // Magenta means wall ride zone, cyan means climb zone, gray means a wall in no usable
            // zone.
            Color wallColor = walls.Zone == WallZone.WallRun ? Color.magenta
                            : walls.Zone == WallZone.Climb   ? Color.cyan
                            : Color.gray;
            Debug.DrawLine(origin, walls.Point, wallColor);
            Debug.DrawRay(walls.Point, walls.Normal, wallColor);                   // wall normal
        }
    }

    private void OnGUI()
    {
        if (!APS.instance.DebugMode) return;

        // The style is built once and reused, so OnGUI doesn't allocate it on every call.
        if (style == null)
        {
            style = new GUIStyle();
            style.fontSize = 20;
            style.normal.textColor = Color.yellow;
            style.fontStyle = FontStyle.Bold;
        }

        // 20 px margin on the top and bottom.
        GUILayout.BeginArea(new Rect(20, 20, 600, Screen.height - 40));

        string ability = motor.ActiveAbility != null ? motor.ActiveAbility.GetType().Name : "none";
        GUILayout.Label("STATE: " + motor.currentState + "  (" + ability + ")", style);
        GUILayout.Label("SPEED: " + motor.HorizontalSpeed.ToString("F2") + " m/s", style);

        Vector3 f = transform.forward;
        GUILayout.Label("DIRECTION: (X: " + f.x.ToString("F1") + ", Y: " + f.y.ToString("F1") + ", Z: " + f.z.ToString("F1") + ")", style);

        GUILayout.Space(15);

        motor.Walls.DrawDebugGUI(style);

        foreach (ParkourAbility ab in motor.Abilities)
        {
            // Disabled abilities are skipped, so only ones that can act are listed.
            if (!ab.isActiveAndEnabled) continue;
            ab.DrawDebugGUI(style);
        }

        GUILayout.EndArea();
    }
}
