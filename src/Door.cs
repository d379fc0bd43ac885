/*
 * Shows a door that opens only for a projectile with enough mirror bounces, with a row of dots
 * counting the bounces still needed. The dots are built once in Awake, dimmed on each bounce event
 * and relit when any projectile stops. Enabling and disabling register the door with the game
 * manager and subscribe it to the projectile events, so an opened, deactivated door stops reacting
 * and the manager can count the doors still standing.
 */
using UnityEngine;

public class Door : MonoBehaviour, IHittable
{
    [Header("Logic")]
    [SerializeField] private int requiredBounces = 2;

    [Header("Bounce Indicators")]
    [SerializeField] private Sprite dotSprite;
    [SerializeField] private Color dotColorActive = Color.yellow;
    [SerializeField] private Color dotColorInactive = new Color(1f, 1f, 0f, 0.2f);
    [SerializeField] private float dotSize = 0.25f;
    [SerializeField] private float indicatorSpacing = 0.35f;
    [SerializeField] private Vector3 indicatorOffset = new Vector3(0f, 0.9f, 0f);

    private SpriteRenderer[] _indicators;

    private void Awake() => SpawnIndicators();

    private void OnEnable()
    {
        if (GameManager.Instance != null)
            GameManager.Instance.RegisterDoor(this);

        ProjectileEvents.OnBounced += HandleBounce;
        ProjectileEvents.OnStopped += ResetDots;
    }

    private void OnDisable()
    {
        if (GameManager.Instance != null)
            GameManager.Instance.UnregisterDoor(this);

        ProjectileEvents.OnBounced -= HandleBounce;
        ProjectileEvents.OnStopped -= ResetDots;
    }

    private void OnDestroy() { }

    private void SpawnIndicators()
    {
        if (dotSprite == null) return;

        _indicators = new SpriteRenderer[requiredBounces];
        // Centres the row on the door: with 3 dots and 0.35 spacing the width is 0.7 and the
        // offsets come out -0.35, 0 and 0.35.
        float totalWidth = (requiredBounces - 1) * indicatorSpacing;

        for (int i = 0; i < requiredBounces; i++)
        {
            GameObject dot = new GameObject($"BounceIndicator_{i}");
            dot.transform.SetParent(transform, false);

            float xOffset = -totalWidth / 2f + i * indicatorSpacing;
            dot.transform.localPosition = indicatorOffset + new Vector3(xOffset, 0f, 0f);
            dot.transform.localScale = Vector3.one * dotSize;

            var sr = dot.AddComponent<SpriteRenderer>();
            sr.sprite = dotSprite;
            sr.color = dotColorActive;
            sr.sortingOrder = 2;

            _indicators[i] = sr;
        }
    }

    private void HandleBounce(int bounceCount)
    {
        if (_indicators == null) return;
        
        // Dots below the remaining count stay lit: needing 2 with 1 bounce so far leaves dot 0
        // active and dot 1 dimmed, and extra bounces clamp to zero so every dot dims.
        int dotsRemaining = Mathf.Max(0, requiredBounces - bounceCount);

        for (int i = 0; i < _indicators.Length; i++)
            _indicators[i].color = i < dotsRemaining ? dotColorActive : dotColorInactive;
    }
    
    private void ResetDots()
    {
        if (_indicators == null) return;

        foreach (var sr in _indicators)
            if (sr != null)
                sr.color = dotColorActive;
    }

    public void OnProjectileHit(IProjectile projectile)
    {
        // Enough bounces opens the door; otherwise the projectile is stopped.
        if (projectile.BounceCount >= requiredBounces)
        {
            GameSFX.Instance?.PlayDoorDestroy();
            // Deactivating runs OnDisable, which unregisters the door and may end the level; the
            // projectile is not killed and keeps moving.
            gameObject.SetActive(false);
        }
        else
            projectile.Kill();
    }
}
