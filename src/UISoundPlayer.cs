/*
 * Single shared player for UI hover and click clips; a duplicate destroys its own GameObject in
 * Awake.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class UISoundPlayer : MonoBehaviour
{
    public static UISoundPlayer Instance { get; private set; }

    [SerializeField] private AudioClip hoverClip;
    [SerializeField] private AudioClip clickClip;

    [Header("Pitch")]
    [SerializeField] private float basePitch = 1f;
    [SerializeField] private float pitchRange = 0.2f; // random ±20%

    private AudioSource _src;

    private void Awake()
    {
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
        _src = GetComponent<AudioSource>();
        // Keeps the source silent until Play is called.
        _src.playOnAwake = false;
    }

    public void PlayHover() => Play(hoverClip);
    public void PlayClick() => Play(clickClip);

    private void Play(AudioClip clip)
    {
        if (clip == null || _src == null) return;
        // Pitch falls between basePitch ± pitchRange, so 1 and 0.2 give 0.8 to 1.2; PlayOneShot
        // lets quick clicks overlap.
        _src.pitch = basePitch + Random.Range(-pitchRange, pitchRange);
        _src.PlayOneShot(clip);
    }
}
