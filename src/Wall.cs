using UnityEngine;

/// <summary>
/// Tường cứng — projectile bắn trúng tường sẽ bị tiêu diệt.
/// Gắn lên GameObject có Collider2D (isTrigger = true).
/// </summary>
public class Wall : MonoBehaviour, IHittable
{
    public void OnProjectileHit(IProjectile projectile)
    {
        // The sound plays on every hit, before the projectile is killed.
        GameSFX.Instance?.PlayWallHit();
        projectile.Kill();
    }
}
