/// <summary>
/// A tile object that reacts when a projectile's ray reaches it.
/// </summary>
public interface IHittable
{
    void OnProjectileHit(IProjectile projectile);
}
