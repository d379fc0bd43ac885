using UnityEngine;

/// <summary>
/// Component gắn vào prefab Portal (chiếc loa).
/// Mỗi portal có _facingIndex (0,1,2,3 → góc 90°).
/// Facing direction lấy từ Directions.
/// Khi projectile bay vào portal theo hướng ngược với FacingDirection
/// thì bị dịch chuyển tới portal đối diện và bay tiếp theo hướng của portal đó.
/// </summary>
public class Portal : MonoBehaviour, IHittable
{
    /// <summary>
    /// Order is left, up, right, down, so each index step is a 90° clockwise turn. This matches the
    /// -90° per step applied in UpdateVisual.
    /// </summary>
    private static readonly Vector2[] Directions = { Vector2.left, Vector2.up, Vector2.right, Vector2.down };

    public Vector2 FacingDirection => Directions[_facingIndex];

    public int FacingIndex => _facingIndex;

    [SerializeField] private int _facingIndex = 0;

    [SerializeField] private float speedMultiplier = 1.3f;

    /// <summary>Portal đối diện</summary>
    [SerializeField] public Portal partnerPortal;

    /// <summary>
    /// Nếu bật: portal không tự cập nhật hướng khi scene chạy (Play Mode).
    /// Dùng khi scene edit đã bake sẵn rotation — script chỉ dùng để đọc thuận hướng.
    /// </summary>
    [SerializeField] public bool isFixed = false;

    private void Awake()
    {
        if (!isFixed)
            UpdateVisual();
    }

    private void OnValidate()
    {
        if (!isFixed)
            UpdateVisual();
    }

    /// <summary>
    /// Gọi bởi Projectile.OnTriggerEnter2D khi đi vào trigger này.
    /// — Check sai hướng: hướng bắn phải là ngược với FacingDirection
    /// </summary>
    public void OnProjectileHit(IProjectile projectile)
    {
        // A projectile enters only when travelling exactly opposite the facing; for example, index
        // 0 (facing left) accepts only rightward shots. Wrong-way and unpaired hits kill the
        // projectile.
        if (projectile.Direction != -FacingDirection)
        {
            projectile.Kill();
            return;
        }

        if (partnerPortal == null)
        {
            projectile.Kill();
            return;
        }

        // The projectile exits at the partner's centre along the partner's facing, 1.3× faster by
        // default. This counts as a bounce.
        projectile.Position = partnerPortal.transform.position;
        projectile.Direction = partnerPortal.FacingDirection;
        projectile.Speed *= speedMultiplier;
        projectile.BounceCount++;
        ProjectileEvents.RaiseBounced(projectile.BounceCount);
        GameSFX.Instance?.PlayPortalTeleport();
    }

    public void SetFacing(int index)
    {
        // Wraps any int into 0..3, including negatives: -1 becomes 3.
        _facingIndex = ((index % 4) + 4) % 4;
        UpdateVisual();
    }

    public void Rotate()
    {
        SetFacing(_facingIndex + 1);
    }

    private void UpdateVisual()
    {
        transform.rotation = Quaternion.Euler(0f, 0f, _facingIndex * -90f);
    }
}
