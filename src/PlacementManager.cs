/*
 * Lets the player place, rotate and remove mirrors and portals on grid cells while the game is in
 * its Placing state. Each frame, Update turns the mouse position into a cell and handles the
 * number keys and R. It then redraws a cell highlight and a ghost preview, and only while placing
 * takes left clicks to place and right clicks to remove. Placed objects are tracked per cell in
 * two dictionaries, and each placement or removal draws from or returns to the Inventory. Portals
 * pair in the order they are placed through one pending slot. HUDManager calls SelectItem, and
 * ClearAll resets everything.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlacementManager : MonoBehaviour
{
    public static PlacementManager Instance { get; private set; }

    // --- Inspector: Prefabs ---
    [Header("Prefabs")]
    [SerializeField] private GameObject mirrorPrefab;
    [SerializeField] private GameObject portalPrefab;

    // --- Inspector: Scene ---
    [Header("Scene")]
    [SerializeField] private Grid grid;
    [SerializeField] private LayerMask blockedLayers;

    // --- Inspector: Màu highlight ---
    [Header("Highlight (ô nền)")]
    [SerializeField] private SpriteRenderer highlight;
    [SerializeField] private Color highlightCanPlace = new Color(1f, 1f, 1f, 0.15f);
    [SerializeField] private Color highlightCantPlace = new Color(1f, 0.2f, 0.2f, 0.25f);

    // --- Inspector: Ghost (preview) ---
    [Header("Ghost (preview)")]
    [SerializeField] private SpriteRenderer ghost;
    [SerializeField] private Color mirrorGhostColor = new Color(0.4f, 0.9f, 1f, 0.55f);
    [SerializeField] private Color portalGhostColor = new Color(1f, 0.6f, 0.1f, 0.55f);
    [SerializeField] private Color cantPlaceGhostColor = new Color(1f, 0.2f, 0.2f, 0.35f);

    // --- State ---
    private PlaceItem _currentItem = PlaceItem.Mirror;
    /// <summary>
    /// Orientation used for the next placement, 0 to 3, each step a clockwise quarter turn; R over
    /// an empty cell advances it.
    /// </summary>
    private int _mirrorOrientation = 0;
    private int _portalOrientation = 0;

    /// <summary>
    /// Keyed by grid cell; a cell holds at most one object, because CanPlace rejects any cell found
    /// in either dictionary.
    /// </summary>
    private readonly Dictionary<Vector3Int, Mirror> _mirrors = new();
    private readonly Dictionary<Vector3Int, Portal> _portals = new();
    /// <summary>
    /// The last placed portal still waiting for a partner, or null when none is waiting.
    /// </summary>
    private Portal _pendingPortal;

    private Sprite _mirrorSprite;
    private Sprite _portalSprite;
    /// <summary>
    /// Cached in Start from the prefab's sprite child, so the ghost matches a placed object's look.
    /// </summary>
    private float _mirrorSpriteAngle;
    private Vector3 _portalSpriteScale = Vector3.one;

    public enum PlaceItem { Mirror, Portal }

    // --- Lifecycle ---
    private void Awake()
    {
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
    }

    private void Start()
    {
        var mirrorSr = mirrorPrefab?.GetComponentInChildren<SpriteRenderer>();
        _mirrorSprite = mirrorSr?.sprite;
        // When no SpriteRenderer is found, the angle falls back to 0 and the portal scale to one.
        _mirrorSpriteAngle = mirrorSr != null ? mirrorSr.transform.localEulerAngles.z : 0f;

        var portalSr = portalPrefab?.GetComponentInChildren<SpriteRenderer>();
        _portalSprite = portalSr?.sprite;
        _portalSpriteScale = portalSr != null ? portalSr.transform.localScale : Vector3.one;
    }

    private void Update()
    {
        // Read every frame, so entering or leaving Placing takes effect at once; the number keys
        // work in any state, but R and clicks only while placing.
        bool isPlacing = GameManager.Instance.State == GameManager.GameState.Placing;
        var cell = GetMouseCell();
        var cellCenter = grid.GetCellCenterWorld(cell);

        if (Keyboard.current.digit1Key.wasPressedThisFrame) SelectItem(PlaceItem.Mirror);
        if (Keyboard.current.digit2Key.wasPressedThisFrame) SelectItem(PlaceItem.Portal);
        if (isPlacing && Keyboard.current.rKey.wasPressedThisFrame) TryRotate(cell);

        UpdateHighlight(isPlacing, cell, cellCenter);
        UpdateGhost(isPlacing, cell, cellCenter);

        // The highlight and ghost are updated before this return so that they get hidden when not
        // placing.
        if (!isPlacing) return;

        if (Mouse.current.leftButton.wasPressedThisFrame) TryPlace(cell, cellCenter);
        if (Mouse.current.rightButton.wasPressedThisFrame) TryRemove(cell);
    }

    // --- Public ---
    public void SelectItem(PlaceItem item) => _currentItem = item;

    // --- Highlight ---
    private void UpdateHighlight(bool placing, Vector3Int cell, Vector3 center)
    {
        if (highlight == null) return;
        highlight.gameObject.SetActive(placing);
        if (!placing) return;
        highlight.transform.position = center;
        highlight.color = CanPlace(cell, center) ? highlightCanPlace : highlightCantPlace;
    }

    // --- Ghost ---
    private void UpdateGhost(bool placing, Vector3Int cell, Vector3 center)
    {
        if (ghost == null) return;
        bool occupied = _mirrors.ContainsKey(cell) || _portals.ContainsKey(cell);
        // Over an occupied cell the ghost is hidden and only the highlight shows that the cell
        // cannot take an item.
        if (!placing || occupied) { ghost.gameObject.SetActive(false); return; }

        ghost.gameObject.SetActive(true);
        ghost.transform.position = center;

        bool canPlace = CanPlace(cell, center);

        if (_currentItem == PlaceItem.Mirror)
        {
            ghost.sprite = _mirrorSprite;
            // Clockwise quarter turns plus the prefab sprite's own angle: orientation 1 with a 45°
            // sprite gives 1 × -90 + 45 = -45°.
            ghost.transform.rotation = Quaternion.Euler(0f, 0f, _mirrorOrientation * -90f + _mirrorSpriteAngle);
            ghost.transform.localScale = Vector3.one;
            ghost.color = canPlace ? mirrorGhostColor : cantPlaceGhostColor;
        }
        else
        {
            ghost.sprite = _portalSprite;
            // Portal ghosts take the prefab sprite's scale instead of its angle, using the same
            // index × -90° rotation that Portal applies to itself.
            ghost.transform.rotation = Quaternion.Euler(0f, 0f, _portalOrientation * -90f);
            ghost.transform.localScale = _portalSpriteScale;
            ghost.color = canPlace ? portalGhostColor : cantPlaceGhostColor;
        }
    }

    // --- Validation ---
    private bool CanPlace(Vector3Int cell, Vector3 center)
    {
        // Rejects the cell if it is occupied, if any collider on blockedLayers sits at its centre,
        // or if the Inventory has none of the current item left.
        if (_mirrors.ContainsKey(cell) || _portals.ContainsKey(cell)) return false;
        if (Physics2D.OverlapPoint(center, blockedLayers) != null) return false;
        if (_currentItem == PlaceItem.Mirror && Inventory.Instance.MirrorsLeft <= 0) return false;
        if (_currentItem == PlaceItem.Portal && Inventory.Instance.PortalsLeft <= 0) return false;
        return true;
    }

    // --- Place / Remove / Rotate ---
    private void TryPlace(Vector3Int cell, Vector3 center)
    {
        if (!CanPlace(cell, center)) return;
        if (_currentItem == PlaceItem.Mirror)
        {
            // On false nothing is spawned, so a spent item never creates an object.
            if (!Inventory.Instance.UseMirror()) return;
            var obj = Instantiate(mirrorPrefab, center, Quaternion.identity);
            var mirror = obj.GetComponent<Mirror>();
            // Passes the preview orientation, so the placed mirror faces the way the ghost did.
            mirror.SetOrientation(_mirrorOrientation);
            _mirrors[cell] = mirror;
        }
        else
        {
            if (!Inventory.Instance.UsePortal()) return;
            var obj = Instantiate(portalPrefab, center, Quaternion.identity);
            var portal = obj.GetComponent<Portal>();
            portal.SetFacing(_portalOrientation);
            _portals[cell] = portal;
            // Pairing follows placement order: the 1st portal waits, the 2nd pairs with it, the
            // 3rd waits, and so on.
            PairPortal(portal);
        }
        GameSFX.Instance?.PlayPlace();
    }

    private void TryRemove(Vector3Int cell)
    {
        if (_mirrors.TryGetValue(cell, out var mirror))
        {
            Destroy(mirror.gameObject);
            _mirrors.Remove(cell);
            Inventory.Instance.ReturnMirror();
            GameSFX.Instance?.PlayRemove();
        }
        else if (_portals.TryGetValue(cell, out var portal))
        {
            // Unpairing runs first so that the partner is relinked while this portal is still
            // referenced by _pendingPortal or by its partner.
            UnpairPortal(portal);
            Destroy(portal.gameObject);
            _portals.Remove(cell);
            Inventory.Instance.ReturnPortal();
            GameSFX.Instance?.PlayRemove();
        }
    }

    private void TryRotate(Vector3Int cell)
    {
        // R on an occupied cell turns the placed object; only over an empty cell does it change
        // the preview orientation, cycling 0, 1, 2, 3, 0.
        if (_mirrors.TryGetValue(cell, out var mirror)) { mirror.Rotate(); return; }
        if (_portals.TryGetValue(cell, out var portal)) { portal.Rotate(); return; }
        if (_currentItem == PlaceItem.Mirror)
            _mirrorOrientation = (_mirrorOrientation + 1) % 4;
        else
            _portalOrientation = (_portalOrientation + 1) % 4;
    }

    private void PairPortal(Portal p)
    {
        // With no portal waiting, this one becomes pending and stays unpaired until the next
        // portal is placed.
        if (_pendingPortal == null) { _pendingPortal = p; return; }
        _pendingPortal.partnerPortal = p;
        p.partnerPortal = _pendingPortal;
        _pendingPortal = null;
    }

    private void UnpairPortal(Portal p)
    {
        // Removing the unpaired pending portal just clears the slot. Removing a paired portal
        // pairs its partner again: with the pending portal if one waits, else it becomes pending.
        if (p == _pendingPortal) { _pendingPortal = null; return; }
        // Example: with A and B paired and C pending, removing A clears B's link and PairPortal
        // pairs B with C.
        if (p.partnerPortal != null)
        {
            var partner = p.partnerPortal;
            partner.partnerPortal = null;
            PairPortal(partner);
        }
    }

    public void ClearAll()
    {
        // Unity's overloaded equality reports already-destroyed objects as null, so those entries
        // are skipped.
        foreach (var m in _mirrors.Values) if (m != null) Destroy(m.gameObject);
        _mirrors.Clear();
        foreach (var p in _portals.Values) if (p != null) Destroy(p.gameObject);
        _portals.Clear();
        _pendingPortal = null;
        // A single ResetAll restores the Inventory counts instead of one return call per removed
        // object.
        Inventory.Instance.ResetAll();
    }

    // --- Utility ---
    private Vector3Int GetMouseCell()
    {
        Vector3 pos = Camera.main.ScreenToWorldPoint(Mouse.current.position.ReadValue());
        // Dropping z keeps the camera's depth out of the conversion, so the same cell always gives
        // the same dictionary key.
        pos.z = 0;
        return grid.WorldToCell(pos);
    }
}
