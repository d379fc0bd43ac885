/*
 * Plays named sound effects through one shared AudioSource held by a scene singleton. Each public
 * method forwards its Inspector clip to Play, which skips an unassigned clip silently and sets a
 * fresh random pitch before a one-shot, so overlapping sounds can stack.
 */
using UnityEngine;

/// Central SFX source. Reflectionless — just drop it in a scene with an AudioSource
/// and assign clips in the Inspector. Pitch is randomised slightly each play for variety.
[RequireComponent(typeof(AudioSource))]
public class GameSFX : MonoBehaviour
{
    public static GameSFX Instance { get; private set; }

    [SerializeField] AudioClip mirrorBounceClip;
    [SerializeField] AudioClip portalTeleportClip;
    [SerializeField] AudioClip doorDestroyClip;
    [SerializeField] AudioClip placeClip;
    [SerializeField] AudioClip removeClip;
    [SerializeField] AudioClip wallHitClip;
    [SerializeField] AudioClip laserSelfHitClip;
    [SerializeField] AudioClip shootClip;
    [SerializeField] AudioClip laserFireClip;

    [Header("Pitch randomization")]
    [SerializeField] float basePitch = 1f;
    [SerializeField] float pitchRange = 0.15f;

    private AudioSource _src;

    private void Awake()
    {
        // Keeps the first instance; later copies destroy their whole GameObject.
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
        _src = GetComponent<AudioSource>();
        // The source stays silent until a Play call.
        _src.playOnAwake = false;
    }

    public void PlayMirrorBounce() => Play(mirrorBounceClip);
    public void PlayPortalTeleport() => Play(portalTeleportClip);
    public void PlayDoorDestroy() => Play(doorDestroyClip);
    public void PlayPlace() => Play(placeClip);
    public void PlayRemove() => Play(removeClip);
    public void PlayWallHit() => Play(wallHitClip);
    public void PlayLaserSelfHit() => Play(laserSelfHitClip);
    public void PlayShoot() => Play(shootClip);
    public void PlayLaserFire() => Play(laserFireClip);

    private void Play(AudioClip clip)
    {
        if (clip == null || _src == null) return;
        // With the defaults the pitch falls between 0.85 and 1.15.
        _src.pitch = basePitch + Random.Range(-pitchRange, pitchRange);
        _src.PlayOneShot(clip);
    }
}
