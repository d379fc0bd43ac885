// Stand-in for the Unity engine (not Unity itself): layers, 2D colliders and ray casts, the grid and
// the camera's screen mapping, written from what the game's scripts call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>The project's layers; a layer's number is its index here.</summary>
        static readonly string[] layers = { "Default", "Wall", "Mirror", "Door", "Portal", "Bullet" };

        public int value;

        public static int NameToLayer(string layerName) => Array.IndexOf(layers, layerName);
        public static int GetMask(params string[] layerNames)
            => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | 1 << l);

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public abstract class Collider2D : Behaviour
    {
        internal abstract bool Contains(Vector2 point);
        /// <summary>How far along the (unit) ray it first meets this collider from outside, if it does.</summary>
        internal abstract float? Enter(Vector2 origin, Vector2 direction);
    }

    /// <summary>An axis-aligned box of size centred on its transform; its border is not inside it.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override bool Contains(Vector2 point)
        {
            Vector2 c = transform.position;
            return Math.Abs(point.x - c.x) < size.x / 2 && Math.Abs(point.y - c.y) < size.y / 2;
        }

        internal override float? Enter(Vector2 origin, Vector2 direction)
        {
            Vector2 c = transform.position;
            float near = 0f, far = float.MaxValue;
            foreach (var (o, d, lo, hi) in new[] { (origin.x, direction.x, c.x - size.x / 2, c.x + size.x / 2),
                                                    (origin.y, direction.y, c.y - size.y / 2, c.y + size.y / 2) })
            {
                if (Math.Abs(d) < 1e-9f) { if (o < lo || o > hi) return null; continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far && far > 0f ? near : null;
        }
    }

    /// <summary>A chain of line segments through points given relative to its transform.</summary>
    public class EdgeCollider2D : Collider2D
    {
        List<Vector2> points = new List<Vector2>();

        public bool SetPoints(List<Vector2> newPoints) { points = new List<Vector2>(newPoints); return true; }

        IEnumerable<(Vector2, Vector2)> Segments()
        {
            Vector2 at = transform.position;
            for (int i = 0; i + 1 < points.Count; i++) yield return (at + points[i], at + points[i + 1]);
        }

        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        /// <summary>A line holds no point, as in Box2D.</summary>
        internal override bool Contains(Vector2 point) => false;

        /// <summary>A ray parallel to a segment never hits it, as in Box2D.</summary>
        internal override float? Enter(Vector2 origin, Vector2 direction)
        {
            float? best = null;
            foreach (var (a, b) in Segments())
            {
                Vector2 ab = b - a, toA = a - origin;
                float denom = Cross(direction, ab);
                if (Math.Abs(denom) < 1e-9f) continue;
                float t = Cross(toA, ab) / denom, u = Cross(toA, direction) / denom;
                if (t >= 0f && u >= 0f && u <= 1f && (best is null || t < best)) best = t;
            }
            return best;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
    }

    public static class Physics2D
    {
        public static bool queriesStartInColliders = true;

        static IEnumerable<Collider2D> Colliders(int layerMask) => GameObject.all
            .Where(g => g.activeInHierarchy && (layerMask & 1 << g.layer) != 0)
            .SelectMany(g => g.GetComponents<Collider2D>());

        /// <summary>The nearest collider on the ray within distance; a hit with a null collider if none.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            direction = direction.normalized;
            var best = new RaycastHit2D();
            float bestT = float.MaxValue;
            foreach (var c in Colliders(layerMask))
            {
                float? t = c.Contains(origin) ? (queriesStartInColliders ? 0f : null) : c.Enter(origin, direction);
                if (t is float found && found <= distance && found < bestT)
                {
                    bestT = found;
                    best = new RaycastHit2D { collider = c, point = origin + direction * found };
                }
            }
            return best;
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask) => Colliders(layerMask).FirstOrDefault(c => c.Contains(point));
    }

    public class Grid : Behaviour
    {
        public Vector3 cellSize = new Vector3(1f, 1f, 0f);

        public Vector3 GetCellCenterWorld(Vector3Int cell)
            => transform.position + new Vector3((cell.x + 0.5f) * cellSize.x, (cell.y + 0.5f) * cellSize.y, 0f);

        public Vector3Int WorldToCell(Vector3 world)
        {
            Vector3 local = world - transform.position;
            return new Vector3Int((int)MathF.Floor(local.x / cellSize.x), (int)MathF.Floor(local.y / cellSize.y), 0);
        }
    }

    /// <summary>Maps screen pixels to world units: 100 pixels a unit, the screen's centre on the camera.</summary>
    public class Camera : Behaviour
    {
        const float PixelsPerUnit = 100f;
        static readonly Vector3 ScreenCentre = new Vector3(960f, 540f, 0f);

        public static Camera main => Object.FindObjectsByType<Camera>(FindObjectsInactive.Exclude, FindObjectsSortMode.None).FirstOrDefault();

        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + (position - ScreenCentre) * (1f / PixelsPerUnit);
        public Vector3 WorldToScreenPoint(Vector3 position) => (position - transform.position) * PixelsPerUnit + ScreenCentre;
    }
}
