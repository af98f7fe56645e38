using UnityEngine;

/// <summary>
/// Paints a set of renderers a single color when the player has collected
/// every collectible in the level.
/// 
/// Handles two flows:
///  - back-to-back run: re-checks when the collectible count reaches the total, at any time
///  - returning from the tally screen: reads LevelDataSystem.LastResult
/// 
/// Colors each target with a MaterialPropertyBlock instead of writing to the shared
/// material, so it only affects these renderers.
/// </summary>
public class CollectibleColorReward : MonoBehaviour
{
    [SerializeField]
    private System.Collections.Generic.List<SkinnedMeshRenderer> skinnedMeshRenderers =
        new System.Collections.Generic.List<SkinnedMeshRenderer>();

    [SerializeField]
    private System.Collections.Generic.List<MeshRenderer> meshRenderers =
        new System.Collections.Generic.List<MeshRenderer>();

    [SerializeField]
    private Color color = Color.yellow;

    [SerializeField, Min(0f)]
    private float emissionIntensity = 0.5f;

    private CollectibleTool _tool;
    private bool _ready;
    private bool _applied;

    private static readonly int BaseColorId = Shader.PropertyToID("_BaseColor"); // URP Lit
    private static readonly int ColorId = Shader.PropertyToID("_Color");         // Standard / Unlit
    private static readonly int EmissionColorId = Shader.PropertyToID("_EmissionColor");

    /// <summary>
    /// Runs as a coroutine so it can wait one frame before the first check. A scene without
    /// LevelLogicTool reads the stored result instead and never subscribes.
    /// </summary>
    private System.Collections.IEnumerator Start()
    {
        // No level logic here (e.g. the tally screen): read the result already there
        if (Welradex.Singleton<LorroRa.APS>.instance.GetTool<LevelLogicTool>(true) == null)
        {
            CheckLastResult();
            yield break;
        }

        _tool = Welradex.Singleton<LorroRa.APS>.instance.GetTool<CollectibleTool>(true);
        if (_tool == null)
        {
            yield break;
        }

        // Subscribing before the wait is harmless: Refresh ignores events until _ready, and the
        // call below catches up on anything missed.
        _tool.OnCountChanged += Refresh;

        // Wait a frame before the first check
        yield return null;
        _ready = true;
        Refresh();
    }

    private void OnDestroy()
    {
        if (_tool != null)
        {
            _tool.OnCountChanged -= Refresh;
        }
    }

    private void Refresh()
    {
        // Once applied, the color stays for good; later count changes never undo it.
        if (!_ready || _applied || _tool == null)
        {
            return;
        }

        if (_tool.TotalCount == 0)
        {
            // No collectibles tracked in this level
            return;
        }

        // Reaching or passing the total counts as complete.
        if (_tool.CollectedCount < _tool.TotalCount)
        {
            return;
        }

        ApplyToAll();
    }

    private void CheckLastResult()
    {
        LorroRa.SceneManagement.LevelResult result = Welradex.Singleton<LorroRa.APS>.instance.LevelDataSystem.LastResult;
        if (result == null)
        {
            return;
        }

        // Without this, a level with no collectibles would pass, since 0 found is not below 0.
        if (result.CollectiblesInLevel == 0)
        {
            return;
        }

        if (result.CollectiblesFound < result.CollectiblesInLevel)
        {
            return;
        }

        ApplyToAll();
    }

    private void ApplyToAll()
    {
        if (_applied)
        {
            return;
        }

        // Set before painting so any re-entrant call returns at the check above.
        _applied = true;

        MaterialPropertyBlock block = new MaterialPropertyBlock();

        foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers)
        {
            ApplyColor(skinnedMeshRenderer, block);
        }

        foreach (MeshRenderer meshRenderer in meshRenderers)
        {
            ApplyColor(meshRenderer, block);
        }
    }

    private void ApplyColor(Renderer target, MaterialPropertyBlock block)
    {
        if (target == null)
        {
            return;
        }

        // One block is shared by all renderers, so values from the previous renderer are dropped
        // before this one's are loaded.
        block.Clear();

        // Keep any other properties that were already set on this renderer
        target.GetPropertyBlock(block);

        // Both color names are set so URP Lit and Standard/Unlit materials each find theirs; a
        // shader without the property ignores it.
        block.SetColor(BaseColorId, color);
        block.SetColor(ColorId, color);

        if (emissionIntensity > 0f)
        {
            // Emission is the color scaled per channel; e.g. intensity 0.5 turns (1, 1, 0) into
            // (0.5, 0.5, 0). At 0, emission and the warning are both skipped.
            block.SetColor(EmissionColorId, color * emissionIntensity);
            WarnIfEmissionDisabled(target);
        }

        target.SetPropertyBlock(block);
    }

    // If the material has the _EMISSION keyword off, the overridden emission color does nothing
    private static void WarnIfEmissionDisabled(Renderer target)
    {
        // sharedMaterials is read so that checking does not create per-renderer material copies.
        Material[] materials = target.sharedMaterials;
        foreach (Material material in materials)
        {
            if (material == null)
            {
                continue;
            }

            if (!material.HasProperty(EmissionColorId))
            {
                continue;
            }

            if (!material.IsKeywordEnabled("_EMISSION"))
            {
                Debug.LogWarning(
                    $"CollectibleColorReward: material '{material.name}' on '{target.name}' has Emission disabled, it won't glow. Enable Emission on it (black color is fine).",
                    target);
            }
        }
    }
}
