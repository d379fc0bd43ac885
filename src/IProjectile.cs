using UnityEngine;

/// <summary>
/// Anything fired into the grid: Bullet and LaserBeam. Mirror, Portal, Door and Wall act on it.
/// </summary>
public interface IProjectile
{
    Vector2 Direction { get; set; }
    float Speed { get; set; }
    int BounceCount { get; set; }
    Vector3 Position { get; set; }
    void Kill();
}
