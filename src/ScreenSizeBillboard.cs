using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Billboard that keeps its world scale proportional to its distance to the current camera, so how big
/// it looks on screen is the same from every spot.
/// Put it on a 3D 'Text - TextMeshPro' object sitting at the center of what it numbers.
/// Rotation follows the camera; position is left untouched.
///
/// The size is re-applied in Camera.onPreCull (Built-in pipeline) and in
/// RenderPipelineManager.beginCameraRendering (URP/HDRP), right before each camera renders.
/// </summary>
public class ScreenSizeBillboard : MonoBehaviour
{
    [Tooltip("World scale when the camera is referenceDistance away. " +
             "Tune this once; the on-screen size then stays the same.")]
    [SerializeField] float sizeAtReference = 1f;

    [SerializeField] float referenceDistance = 10f;

    [Tooltip("Closer than this, the number shrinks on screen (down to 0 at the checkpoint). " +
             "Set to 0 to disable.")]
    [SerializeField] float nearDistance = 6f;

    /// <summary>
    /// Static, so the camera is logged once for all billboards, not once per instance.
    /// </summary>
    static bool _loggedCamera;

    void OnEnable()
    {
        RenderPipelineManager.beginCameraRendering += OnBeginCameraRendering;
        Camera.onPreCull += Apply;
    }

    void OnDisable()
    {
        RenderPipelineManager.beginCameraRendering -= OnBeginCameraRendering;
        Camera.onPreCull -= Apply;
    }

    void OnBeginCameraRendering(ScriptableRenderContext context, Camera cam)
    {
        Apply(cam);
    }

    void Apply(Camera cam)
    {
        // Only the Game and Scene view cameras are followed
        if (cam.cameraType != CameraType.Game && cam.cameraType != CameraType.SceneView) return;

        if (!_loggedCamera && cam.cameraType == CameraType.Game)
        {
            _loggedCamera = true;
            Debug.Log($"ScreenSizeBillboard: following camera '{cam.name}'.", cam);
        }

        var camTransform = cam.transform;

        // Copies the camera rotation instead of looking at the camera, so the text stays parallel
        // to the view plane.
        transform.rotation = camTransform.rotation;

        // Distance along the view axis, not Euclidean: no extra bloat when off to the side
        float depth = Vector3.Dot(transform.position - camTransform.position, camTransform.forward);
        // Behind or nearly on the camera plane, the scale from the previous camera is kept.
        if (depth <= 0.01f) return; // behind the camera

        // Perspective divides by depth, so scaling by depth keeps the on-screen size fixed. With 1
        // at 10 m, a depth of 20 m gives 2.
        float worldSize = sizeAtReference * depth / referenceDistance;

        // Below nearDistance the world size shrinks with depth, so the on-screen size does too
        if (depth < nearDistance) worldSize *= depth / nearDistance;

        // Only the x component of the parent's scale is used to cancel it.
        float parentScale = transform.parent != null ? transform.parent.lossyScale.x : 1f;
        transform.localScale = Vector3.one * (worldSize / parentScale);
    }
}
