/*
 * Tracks how many mirrors and portals the player may still place, as a scene singleton that
 * announces every count change through OnChanged.
 */
using System;
using UnityEngine;

public class Inventory : MonoBehaviour
{
    public static Inventory Instance { get; private set; }

    [SerializeField] public int maxMirrors = 3;
    [SerializeField] public int maxPortals = 2;

    public int MirrorsLeft { get; private set; }
    public int PortalsLeft { get; private set; }

    public event Action OnChanged;

    private void Awake()
    {
        if (Instance != null) { Destroy(gameObject); return; }
        Instance = this;

        // Counts start full from the Inspector limits.
        MirrorsLeft = maxMirrors;
        PortalsLeft = maxPortals;
    }

    public void ResetAll()
    {
        MirrorsLeft = maxMirrors;
        PortalsLeft = maxPortals;
        OnChanged?.Invoke();
    }

    public bool UseMirror()
    {
        // At zero nothing changes, no event fires and the caller gets false.
        if (MirrorsLeft <= 0) return false;
        MirrorsLeft--;
        OnChanged?.Invoke();
        return true;
    }

    public void ReturnMirror()
    {
        // Clamped to the maximum: returning with 3 of 3 left keeps 3, though OnChanged still
        // fires.
        MirrorsLeft = Mathf.Min(MirrorsLeft + 1, maxMirrors);
        OnChanged?.Invoke();
    }

    public bool UsePortal()
    {
        if (PortalsLeft <= 0) return false;
        PortalsLeft--;
        OnChanged?.Invoke();
        return true;
    }

    public void ReturnPortal()
    {
        PortalsLeft = Mathf.Min(PortalsLeft + 1, maxPortals);
        OnChanged?.Invoke();
    }
}
