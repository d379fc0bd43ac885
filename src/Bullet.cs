using UnityEngine;

/// <summary>
/// Grid-stepping projectile. Each frame it raycasts its travel distance and snaps onto any tile
/// object it meets, so hit handlers always see it at the tile's centre.
/// </summary>
[RequireComponent(typeof(TrailRenderer))]
public class Bullet : MonoBehaviour, IProjectile
{
    private TrailRenderer _trail;
    private LayerMask _hitMask;
    private bool _dead;
    private Transform _visual;

    private const float StretchX = 1.45f;
    private const float SquishY = 0.62f;

    public Vector2 Direction { get; set; }
    public float Speed { get; set; }
    public int BounceCount { get; set; }
    public Vector3 Position { get => transform.position; set => transform.position = value; }

    private void Awake()
    {
        _trail = GetComponent<TrailRenderer>();
        // Wall must be included so Bullet events can still fire against walls.
        _hitMask = LayerMask.GetMask("Wall", "Mirror", "Door", "Portal");

        // Auto-configure TrailRenderer so it looks right even without manual setup.
        Physics2D.queriesStartInColliders = false;

        if (_trail.sharedMaterial == null)
            _trail.sharedMaterial = new Material(Shader.Find("Sprites/Default"));

        _trail.sortingOrder = 55;
        _trail.sortingLayerName = "Default";
        _trail.minVertexDistance = 0.05f;
        // Drops any trail points left from the prefab's spawn position.
        _trail.Clear();

        // Grab the visual child by name.
        _visual = transform.Find("bullet");
    }

    private void Update()
    {
        if (_dead) return;

        float remainingDist = Speed * Time.deltaTime;
        MoveStep(remainingDist);

        ApplySqueeze();
    }

    private void ApplySqueeze()
    {
        if (_visual == null || Direction == Vector2.zero) return;

        // Rotate the child to face the current Direction; scale along local X.
        float angle = Mathf.Atan2(Direction.y, Direction.x) * Mathf.Rad2Deg;
        _visual.rotation = Quaternion.Euler(0f, 0f, angle);
        // The scale is fixed, not tied to speed, so every bullet gets the same stretch.
        _visual.localScale = new Vector3(StretchX, SquishY, 1f);
    }

    private void MoveStep(float remainingDist, int safety = 10)
    {
        // The safety counter caps chaining at 10 tile hits per frame, and a leftover distance
        // under 0.001 ends the step.
        if (safety <= 0 || remainingDist <= 0.001f)
            return;

        // Queries that start inside colliders are disabled in Awake, so after snapping to a tile's
        // centre this ray does not hit that same tile again.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Direction, remainingDist, _hitMask);

        if (!hit.collider)
        {
            transform.position += (Vector3)(Direction * remainingDist);
            return;
        }

        // Explicit wall — stop just before the collision point.
        if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Wall"))
        {
            // Backing off 0.05 keeps the bullet outside the wall collider.
            transform.position = hit.point - Direction * 0.05f;
            hit.collider.GetComponent<IHittable>()?.OnProjectileHit(this);
            return;
        }

        // Tile object (Mirror/Door/Portal) — advance by actual distance to snap
        // to the tile centre, then repeat with the remaining budget. This chains
        // through consecutive tile objects within a single frame.
        Vector3 tilePos = hit.collider.transform.position;
        float distToTile = Vector2.Distance(transform.position, tilePos);
        // The ray hits the collider's edge, but the bullet moves to the centre, so the snap can go
        // past the frame budget. For example, a budget of 0.2 with the centre 0.6 away gives -0.4,
        // and nothing more happens this frame.
        float remaining = remainingDist - distToTile;

        transform.position = tilePos;
        hit.collider.GetComponent<IHittable>()?.OnProjectileHit(this);

        // A handler may have killed the bullet, so stop chaining in that case.
        if (!_dead && remaining > 0f)
            MoveStep(remaining, safety - 1);
    }

    public void Kill()
    {
        // This guard keeps GameManager from counting one bullet as stopped twice. Destroy is
        // deferred to the end of the frame, so the notifications below still run.
        if (_dead) return;
        _dead = true;
        _trail.emitting = false;
        Destroy(gameObject);
        ProjectileEvents.RaiseStopped();
        GameManager.Instance.OnProjectileStopped();
    }
}
