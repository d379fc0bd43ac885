/*
 * Turns a projectile through ninety degrees according to one of four orientations, or stops it
 * when it arrives from a side the mirror does not reflect. Orientation stays in 0–3 and is shown
 * as a quarter turn clockwise per step.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mirror : MonoBehaviour, IHittable
{
    [SerializeField] private float speedMultiplier = 1.5f;
    [SerializeField] private int _orientation;

    [SerializeField] public bool isFixed = false;

    // Both Bullet and LaserBeam pass an IProjectile, so one map serves both.
    private static readonly Dictionary<(Vector2, int), Vector2> ReflectMap = new Dictionary<(Vector2, int), Vector2>
    {
        { (Vector2.right, 0), Vector2.up    },
        { (Vector2.down,  0), Vector2.left  },

        { (Vector2.left,  1), Vector2.up    },
        { (Vector2.down,  1), Vector2.right },

        { (Vector2.left,  2), Vector2.down  },
        { (Vector2.up,    2), Vector2.right },

        { (Vector2.right, 3), Vector2.down  },
        { (Vector2.up,    3), Vector2.left  }
    };

    private void Awake()
    {
        // Fixed mirrors keep the rotation set in the scene.
        if (!isFixed)
        {
            UpdateVisual();
        }
    }

    private void OnValidate()
    {
        UpdateVisual();
    }

    public void OnProjectileHit(IProjectile projectile)
    {
        // The lookup needs an exact axis direction: moving right into orientation 0 turns up,
        // while moving left into orientation 0 has no entry and kills the projectile.
        if (ReflectMap.TryGetValue((projectile.Direction, _orientation), out Vector2 newDir))
        {
            projectile.Direction = newDir;
            // Speed compounds per bounce: 5 becomes 7.5, then 11.25.
            projectile.Speed *= speedMultiplier;
            projectile.BounceCount++;
            ProjectileEvents.RaiseBounced(projectile.BounceCount);
            GameSFX.Instance?.PlayMirrorBounce();
        }
        else
        {
            projectile.Kill();
        }
    }

    public void SetOrientation(int orientation)
    {
        // Wraps any integer into 0–3: -1 gives 3 and 4 gives 0.
        _orientation = ((orientation % 4) + 4) % 4;
        UpdateVisual();
    }

    public void Rotate()
    {
        SetOrientation(_orientation + 1);
    }

    private void UpdateVisual()
    {
        transform.rotation = Quaternion.Euler(0f, 0f, _orientation * -90f);
    }
}
