using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The beam is a chain of straight segments. Each segment has a LineRenderer and, once finished, an
/// EdgeCollider2D on the "Bullet" layer. Any beam that reaches a segment, including its own, stops.
/// </summary>
public class LaserBeam : MonoBehaviour, IProjectile
{
    [SerializeField] private Material laserMaterial;
    [SerializeField] private float laserWidth = 0.1f;

    private Vector3 _headPos;
    private Vector3 _segmentStart;
    private LineRenderer _currentLR;
    private bool _stopped;
    private readonly List<GameObject> _allObjects = new List<GameObject>();

    // Set true by the Position setter (called by Portal) so MoveStep knows
    // the segment was already restarted and should not start another one.
    private bool _portalJumpedThisStep;

    private LayerMask _hitMask;

    // Live collider for the segment currently being drawn.
    private GameObject   _liveColliderGO;
    private EdgeCollider2D _liveCollider;

    private const string SelfLayer = "Bullet";

    public Vector2 Direction { get; set; }
    public float Speed { get; set; }
    public int   BounceCount { get; set; }
    public Vector3 Position
    {
        get => _headPos;
        set
        {
            // A teleport closes the segment at the old head and starts a new one at the
            // destination, so no line is drawn across the jump.
            FinalizeSegment(_headPos);
            _headPos = value;
            StartNewSegment(_headPos);
            _portalJumpedThisStep = true;
        }
    }
    private void Awake()
    {
        // "Bullet" is our own dedicated layer for laser segment EdgeCollider2Ds —
        // the raycast must hit Wall, Mirror, Door, Portal and our own segments.
        _hitMask = LayerMask.GetMask("Wall", "Mirror", "Door", "Portal", SelfLayer);
        Physics2D.queriesStartInColliders = false;
    }

    /// <summary>
    /// Must be called before the first Update, because MoveStep writes to _currentLR.
    /// </summary>
    public void Init(Vector3 startPos, Vector2 dir, float speed)
    {
        _headPos = startPos;
        Direction = dir;
        Speed = speed;
        BounceCount = 0;
        StartNewSegment(startPos);
    }

    private void Update()
    {
        if (_stopped) return;

        float remainingDist = Speed * Time.deltaTime;
        MoveStep(remainingDist);
        // This runs after MoveStep, so the live edge reaches the head's final position for this
        // frame.
        UpdateLiveCollider();
    }

    private void MoveStep(float remainingDist, int safety = 10)
    {
        // The safety counter caps chaining at 10 tile hits per frame.
        if (safety <= 0 || remainingDist <= 0.001f)
            return;

        RaycastHit2D hit = Physics2D.Raycast(_headPos, Direction, remainingDist, _hitMask);

        if (!hit.collider)
        {
            _headPos += (Vector3)(Direction * remainingDist);
            _currentLR.SetPosition(1, _headPos);
            return;
        }

        int hitLayer = hit.collider.gameObject.layer;

        int wallLayer = LayerMask.NameToLayer("Wall");
        int beamLayer = LayerMask.NameToLayer(SelfLayer);
        bool isLaserSegment = hitLayer == beamLayer;
        bool isWall = hitLayer == wallLayer;

        if (isLaserSegment || isWall)
        {
            // Head ends just before the hit point.
            _headPos = hit.point - Direction * 0.01f;
            // Finalizing leaves a permanent collider up to this point, which later beams will stop
            // against.
            FinalizeSegment(_headPos);

            // Walls handle the hit themselves.
            if (isWall)
            {
                hit.collider.GetComponent<IHittable>()?.OnProjectileHit(this);
                return;
            }

            // Hitting a laser segment stops the beam.
            GameSFX.Instance?.PlayLaserSelfHit();
            // The beam is not destroyed here. Its drawn segments stay until Stop is called.
            _stopped = true;
            return;
        }

        Vector3 tilePos = hit.collider.transform.position;
        float distToTile = Vector2.Distance(_headPos, tilePos);
        // As with bullets, the tile centre can lie beyond the budget, giving a negative remainder
        // and no further step.
        float remaining  = remainingDist - distToTile;

        _headPos = tilePos;
        _currentLR.SetPosition(1, _headPos);

        // Cleared before the handler runs, so a Position write by a portal shows up afterwards.
        _portalJumpedThisStep = false;
        hit.collider.GetComponent<IHittable>()?.OnProjectileHit(this);

        // A door or mirror may have killed the beam.
        if (_stopped) return;

        // A portal has already restarted the segment through Position.
        if (!_portalJumpedThisStep)
        {
            // A bounce corner sits exactly at the tile centre.
            FinalizeSegment(_headPos);
            StartNewSegment(_headPos);
        }

        if (remaining > 0f)
            MoveStep(remaining, safety - 1);
    }

    // Start a new laser segment after a bounce: visual LineRenderer + live collider.
    private void StartNewSegment(Vector3 from)
    {
        _segmentStart = from;

        // Visual LineRenderer
        GameObject run = new GameObject("LaserRun");
        // Visual runs are parented to the beam. Segment colliders are not, so they are tracked in
        // _allObjects for Stop.
        run.transform.SetParent(transform);
        _allObjects.Add(run);
        LineRenderer lr = run.AddComponent<LineRenderer>();
        lr.useWorldSpace = true;
        lr.positionCount = 2;
        lr.startWidth = laserWidth;
        lr.endWidth   = laserWidth;
        if (laserMaterial != null) lr.material = laserMaterial;
        lr.sortingOrder = 5;
        lr.SetPosition(0, from);
        lr.SetPosition(1, from);
        _currentLR = lr;

        // Live collider — updated each frame via UpdateLiveCollider().
        _liveColliderGO = new GameObject("LaserLive");
        _liveColliderGO.layer = LayerMask.NameToLayer(SelfLayer);
        _liveCollider = _liveColliderGO.AddComponent<EdgeCollider2D>();
        // The edge starts at zero length and is stretched by UpdateLiveCollider.
        _liveCollider.SetPoints(new List<Vector2> { from, from });
    }

    // Every frame stretch the live collider from the segment start to the head.
    private void UpdateLiveCollider()
    {
        if (_liveCollider == null) return;
        Vector2 a = _segmentStart;
        Vector2 b = _headPos;
        if (Vector2.Distance(a, b) > 0.05f)   // avoid a degenerate zero-length edge
            _liveCollider.SetPoints(new List<Vector2> { a, b });
        // else: segment too short yet, keep the previous points.
    }

    // Destroy the live collider for the current segment.
    private void DestroyLiveCollider()
    {
        if (_liveColliderGO == null) return;
        Destroy(_liveColliderGO);
        _liveColliderGO = null;
        _liveCollider   = null;
    }

    // Finalize the current segment: visual + collider.
    // Called at bounces/stops so other lasers see a permanent wall.
    private void FinalizeSegment(Vector3 endPoint)
    {
        // The live collider is replaced by a permanent collider that is trimmed at both ends.
        DestroyLiveCollider();

        if (_currentLR != null)
            _currentLR.SetPosition(1, endPoint);

        Vector2 a = _segmentStart;
        Vector2 b = endPoint;
        float dist = Vector2.Distance(a, b);
        // Anti-corner trick: pull each end inward by a small margin so segments
        // that meet at tile corners don't exactly corner-graze each other.
        const float MinSegmentMargin = 0.1f;
        // Example: a 0.15-long segment gets no collider, while a 1.0-long one gets an edge from
        // 0.1 to 0.9.
        if (dist >= MinSegmentMargin * 2)
        {
            Vector2 dir = (b - a) / dist;
            GameObject segObj = new GameObject("LaserSeg");
            segObj.layer = LayerMask.NameToLayer(SelfLayer);
            EdgeCollider2D col = segObj.AddComponent<EdgeCollider2D>();
            col.SetPoints(new List<Vector2> { a + dir * MinSegmentMargin, b - dir * MinSegmentMargin });
            _allObjects.Add(segObj);
        }

        _segmentStart = endPoint;
        // Callers must start a new segment or stop the beam, since MoveStep writes to _currentLR.
        _currentLR = null;
    }

    public void Kill()
    {
        // Kill freezes the beam in place but keeps its visuals and colliders. Only Stop removes
        // them and raises OnStopped.
        if (_stopped) return;
        _stopped = true;
        FinalizeSegment(_headPos);
    }

    public void Stop()
    {
        _stopped = true;
        DestroyLiveCollider();
        foreach (var obj in _allObjects)
            if (obj != null) Destroy(obj);
        _allObjects.Clear();
        // Doors reset their dots on this event.
        ProjectileEvents.RaiseStopped();
        Destroy(gameObject);
    }
}
