using UnityEngine;

// 1. Enforce the dependency so the user doesn't forget to create it
[RequireComponent(typeof(AudioSource))]
public class RandomAudioPlayer : MonoBehaviour
{
    /// <summary>
    /// A null or empty array logs a warning on every call and plays nothing.
    /// </summary>
    public AudioClip[] clips;

    [Range(0.1f, 3f)]
    public float minPitch = 0.8f;

    [Range(0.1f, 3f)]
    public float maxPitch = 1.2f;

    private AudioSource audioSource;

    void Awake()
    {
        // 2. Cache the reference instantly when the object wakes up.
        // This avoids the performance hit of using GetComponent() every time we want to shoot.
        audioSource = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Call this method from your shooting script/coroutine.
    /// </summary>
    public void PlayRandomClip()
    {
        // Safety check in case the user didn't assign any clips in the inspector
        if (clips == null || clips.Length == 0)
        {
            Debug.LogWarning($"No clips assigned to {gameObject.name}!", this);
            return;
        }

        // 3. Pick a random index based on the array length
        int randomIndex = Random.Range(0, clips.Length);
        // Random.Range with integers excludes the maximum, so every index from 0 to Length - 1 can
        // be picked.
        AudioClip randomClip = clips[randomIndex];

        // 4. Randomize the pitch for some variation
        audioSource.pitch = Random.Range(minPitch, maxPitch);

        // 5. PlayOneShot allows this source to be reused rapidly without cutting off 
        // the overlapping audio tail from the previous bullet.
        audioSource.PlayOneShot(randomClip);
    }
}
