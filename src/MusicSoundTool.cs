using UnityEngine;
using UnityEngine.SceneManagement;
using LorroRa;
using LorroRa.SceneManagement;
using LorroRa.Scripts.Utilities;

/// <summary>
/// Plays the game music and the player/level sound effects.
///
/// Music: every scene that is registered in the level catalog (ConfigAPSLevels)
/// plays its own LevelData.LevelMusic, and the menu scene plays the clip defined
/// on the tool itself. Any other scene stops the music.
///
/// SFX (feedback only, no gameplay logic):
///   - Level start: the level starts (LevelLogicTool.OnLevelStarted).
///   - Player death: a 2D sound, called by the movement script.
///   - Pickups: checkpoint, clock, banana. The final checkpoint plays the
///     level finish sound instead (when one is set), never both.
///   - Finish: the level is completed (LevelLogicTool.OnLevelFinished).
///
/// It binds to the level tools of the active scene and re-binds whenever a
/// scene is loaded. Without level tools in the scene, it plays no level sounds.
/// </summary>
public class MusicSoundTool : MonoBehaviour, IAPSTool
{
    // How many SFX can play overlapping. When it runs out, the oldest one gets cut.
    private const int SfxPoolSize = 6;

    /// <summary>
    /// Final music volume is the clip's own volume times musicMasterVolume, e.g. a level at 0.8
    /// with master 0.7 plays at 0.56.
    /// </summary>
    [Header("Music")]
    [Tooltip("Played only in ConfigAPSLevels.MenuScene.")]
    [SerializeField] private AudioClip menuMusic;
    [SerializeField] [Range(0f, 1f)] private float menuMusicVolume = 1f;
    [SerializeField] [Range(0f, 1f)] private float musicMasterVolume = 0.7f;
    /// <summary>
    /// A switch fades out and then in, so changing tracks can take up to twice this. The fade runs
    /// on unscaled time, so it keeps progressing while the game is paused.
    /// </summary>
    [SerializeField] private float musicFadeDuration = 0.5f;

    [Header("SFX settings")]
    [SerializeField] [Range(0f, 1f)] private float sfxVolume = 1f;
    [Tooltip("Random pitch +/- this amount on player sounds, so repeated jumps don't sound robotic.")]
    [SerializeField] [Range(0f, 0.3f)] private float pitchVariation = 0.05f;

    [Header("Player (called by the movement script)")]
    [SerializeField] private AudioClip deathClip;

    [Header("Level (automatic, from the scene's tools)")]
    [Tooltip("Player leaves the start zone, the timer starts.")]
    [SerializeField] private AudioClip timerStartClip;
    [SerializeField] private AudioClip clockClip;
    [SerializeField] private AudioClip bananaClip;
    [SerializeField] private AudioClip checkpointClip;
    [SerializeField] private AudioClip levelFinishClip;

    // Music source fades between scenes, pool is for short SFX.
    private AudioSource _musicSource;
    private AudioSource[] _sfxPool;
    /// <summary>
    /// Round-robin index into the pool: with 6 sources, the 7th sound reuses the first source and
    /// cuts it off.
    /// </summary>
    private int _sfxIndex;
    private Coroutine _musicRoutine;
    /// <summary>
    /// The clip last requested, not necessarily the one audible yet. PlayMusic compares against it,
    /// so asking again for the same clip during a fade does not restart the switch.
    /// </summary>
    private AudioClip _targetClip;
    private float _targetVolume;

    // Currently bound scene's tools (null when the scene has no level tools).
    private LevelLogicTool _levelLogic;
    private CheckpointTool _checkpoints;
    private CollectibleTool _collectibles;
    private TimerTool _timer;

    // How many collectibles are pending, to tell a pickup from a drop.
    private int _lastPendingCount;
    // Set by Start, so a later OnEnable binds the scene again.
    private bool _started;

    private void Awake()
    {
        // Music source exists from the start so a first PlayMusic can actually fade in.
        _musicSource = CreateSource();
        _musicSource.loop = true;

        _sfxPool = new AudioSource[SfxPoolSize];
        for (int i = 0; i < SfxPoolSize; i++)
        {
            _sfxPool[i] = CreateSource();
        }
    }

    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        // Re-enabled after Start: OnDisable dropped the scene's tools, so they are bound again.
        if (_started)
        {
            BindToScene(SceneManager.GetActiveScene());
        }
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        // Drop the event handlers so the scene tools stop calling into a disabled tool.
        Unbind();
    }

    private void Start()
    {
        // Binds the scene that is already active; later single loads come through OnSceneLoaded.
        // Binding twice is harmless because BindToScene unbinds first.
        BindToScene(SceneManager.GetActiveScene());
        _started = true;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Additive scene loads are independent of the active level, never touch them.
        if (mode != LoadSceneMode.Single)
        {
            return;
        }

        BindToScene(scene);
    }

    // ----- Called by the movement script ------------------------------------

    public void PlayDeath()
    {
        PlaySfx(deathClip);
    }

    // ----- SFX / Music API --------------------------------------------------

    // One 2D sound on the next source of the pool.
    public void PlaySfx(AudioClip clip, float volumeScale = 1f, bool varyPitch = false)
    {
        if (clip == null)
        {
            return;
        }

        AudioSource source = _sfxPool[_sfxIndex];
        _sfxIndex = (_sfxIndex + 1) % _sfxPool.Length;
        // Pitch is random within 1 ± pitchVariation, e.g. 0.95 to 1.05 with the default 0.05.
        source.pitch = varyPitch ? 1f + Random.Range(-pitchVariation, pitchVariation) : 1f;
        source.volume = sfxVolume * volumeScale;
        source.clip = clip;
        source.Play();
    }

    public void PlayMusic(AudioClip clip, float volume = 1f)
    {
        float target = volume * musicMasterVolume;

        if (clip == _targetClip)
        {
            // Same clip, just track a volume change instead of restarting the track.
            _targetVolume = target;
            // With no switch running, the volume is applied at once. A running switch reads
            // _targetVolume when its fade-in begins.
            if (_musicRoutine == null)
            {
                _musicSource.volume = target;
            }
            return;
        }

        _targetClip = clip;
        _targetVolume = target;

        // Stopping a switch mid-fade leaves the volume where it is, and the new fade starts from
        // there, so the volume does not jump.
        if (_musicRoutine != null)
        {
            StopCoroutine(_musicRoutine);
        }
        _musicRoutine = StartCoroutine(SwitchMusic(clip));
    }

    public void StopMusic()
    {
        // A null clip fades the current track out and leaves the source stopped.
        PlayMusic(null);
    }

    // ----- Scene binding ----------------------------------------------------

    private void BindToScene(Scene scene)
    {
        Unbind();

        // FindSceneTool returns null for tools that belong to another scene, so the handlers below
        // only attach to this scene's tools.
        _levelLogic = FindSceneTool<LevelLogicTool>(scene);
        _checkpoints = FindSceneTool<CheckpointTool>(scene);
        _collectibles = FindSceneTool<CollectibleTool>(scene);
        _timer = FindSceneTool<TimerTool>(scene);

        if (_levelLogic != null)
        {
            _levelLogic.OnLevelStarted += HandleLevelStarted;
            _levelLogic.OnLevelFinished += HandleLevelFinished;
        }

        if (_checkpoints != null)
        {
            _checkpoints.OnProgressChanged += HandleCheckpointReached;
        }

        if (_collectibles != null)
        {
            _collectibles.OnCountChanged += HandleCollectiblesChanged;
            // Baseline for this scene, so the first change is compared with the scene's starting
            // count and not with the previous scene's.
            _lastPendingCount = _collectibles.PendingIds.Count;
        }

        if (_timer != null)
        {
            _timer.OnClockCollected += HandleClockCollected;
        }

        UpdateMusic(scene);
    }

    private void Unbind()
    {
        // ReferenceEquals rather than ==, because Unity's == reports a destroyed tool as null.
        // That would skip unsubscribing from a tool that was destroyed by the scene change.
        if (!ReferenceEquals(_levelLogic, null))
        {
            _levelLogic.OnLevelStarted -= HandleLevelStarted;
            _levelLogic.OnLevelFinished -= HandleLevelFinished;
        }

        if (!ReferenceEquals(_checkpoints, null))
        {
            _checkpoints.OnProgressChanged -= HandleCheckpointReached;
        }

        if (!ReferenceEquals(_collectibles, null))
        {
            _collectibles.OnCountChanged -= HandleCollectiblesChanged;
        }

        if (!ReferenceEquals(_timer, null))
        {
            _timer.OnClockCollected -= HandleClockCollected;
        }

        _levelLogic = null;
        _checkpoints = null;
        _collectibles = null;
        _timer = null;
    }

    // Only count a tool if it belongs to this scene (and has not been destroyed).
    private static T FindSceneTool<T>(Scene scene) where T : class, IAPSTool
    {
        T tool = APS.instance.GetTool<T>(registerIfMissing: true);
        Component component = tool as Component;
        // A tool that is not a Component passes through. A Component that is destroyed (Unity's ==
        // null) or lives in another scene is rejected.
        if (!ReferenceEquals(component, null) && (component == null || component.gameObject.scene != scene))
        {
            return null;
        }
        return tool;
    }

    // ----- Music per scene --------------------------------------------------

    private void UpdateMusic(Scene scene)
    {
        ConfigAPSLevels config = APS.instance.LevelsConfigAPS;
        if (config == null)
        {
            Debug.LogWarning($"{nameof(MusicSoundTool)}: APS has no {nameof(ConfigAPSLevels)}, no music.", this);
            StopMusic();
            return;
        }

        LevelData level = FindLevel(config, scene);
        if (level != null)
        {
            PlayMusic(level.LevelMusic, level.MusicVolume);
            return;
        }

        // Checked after the catalog, so a scene listed both as a level and as the menu plays the
        // level music.
        if (config.MenuScene != null && SamePath(config.MenuScene.ScenePath, scene.path))
        {
            PlayMusic(menuMusic, menuMusicVolume);
            return;
        }

        // Scene not in the catalog: no music.
        StopMusic();
    }

    private static LevelData FindLevel(ConfigAPSLevels config, Scene scene)
    {
        if (config.LevelDataAssets == null)
        {
            return null;
        }

        foreach (LevelData level in config.LevelDataAssets)
        {
            // The first matching entry wins when two levels share a path.
            if (level != null && SamePath(level.ScenePath, scene.path))
            {
                return level;
            }
        }

        return null;
    }

    private static bool SamePath(string a, string b)
    {
        // A null or empty configured path never matches. The comparison ignores case.
        return !string.IsNullOrEmpty(a) && string.Equals(a, b, System.StringComparison.OrdinalIgnoreCase);
    }

    // ----- Events -> SFX ----------------------------------------------------

    private void HandleLevelStarted()
    {
        PlaySfx(timerStartClip);
    }

    private void HandleClockCollected()
    {
        PlaySfx(clockClip);
    }

    private void HandleCheckpointReached()
    {
        // The last checkpoint is the goal: no checkpoint sound, the level finish
        // sound covers it instead (HandleLevelFinished).
        if (_checkpoints.AllReached && levelFinishClip != null)
        {
            return;
        }

        PlaySfx(checkpointClip);
    }

    private void HandleCollectiblesChanged()
    {
        int pendingCount = _collectibles.PendingIds.Count;
        // Only a rising pending count plays the sound. A drop is silent but still moves the
        // baseline.
        if (pendingCount > _lastPendingCount)
        {
            PlaySfx(bananaClip);
        }
        _lastPendingCount = pendingCount;
    }

    private void HandleLevelFinished(float finalTime)
    {
        PlaySfx(levelFinishClip);
    }

    // ----- Internals --------------------------------------------------------

    private AudioSource CreateSource()
    {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.spatialBlend = 0f; // 2D
        return source;
    }

    private System.Collections.IEnumerator SwitchMusic(AudioClip clip)
    {
        // Fade the current track out first (skipped when nothing is playing)...
        if (_musicSource.isPlaying)
        {
            // Fades out from whatever volume the source has now.
            yield return FadeMusicTo(0f);
        }

        _musicSource.Stop();
        _musicSource.clip = clip;

        // ...then fade the new one in. A null clip just stays stopped (no music).
        if (clip != null)
        {
            // Start at zero so Play does not blip at full volume before the fade-in.
            _musicSource.volume = 0f;
            _musicSource.Play();
            yield return FadeMusicTo(_targetVolume);
        }

        // Marks the switch as done, so PlayMusic sets later volume changes directly.
        _musicRoutine = null;
    }

    private System.Collections.IEnumerator FadeMusicTo(float to)
    {
        float from = _musicSource.volume;
        // Unscaled time, so fades still advance at Time.timeScale 0. With a duration of 0 or less,
        // the loop is skipped and the volume is set at once.
        for (float t = 0f; t < musicFadeDuration; t += Time.unscaledDeltaTime)
        {
            _musicSource.volume = Mathf.Lerp(from, to, t / musicFadeDuration);
            yield return null;
        }
        // The loop stops before t reaches the duration, so the exact target is set here.
        _musicSource.volume = to;
    }
}
