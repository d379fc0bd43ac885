/*
 * Fires at most one laser beam at a time and stops it on request.
 */
using UnityEngine;

public class LaserGun : MonoBehaviour
{
    [SerializeField] private GameObject laserBeamPrefab;
    [SerializeField] private Vector2 shootDirection = Vector2.right;
    [SerializeField] private float initialSpeed = 5f;
    [SerializeField] private float spawnOffset;

    private LaserBeam _activeLaser;

    public bool IsActive => _activeLaser != null;

    public void Fire()
    {
        if (_activeLaser != null) return;

        GameSFX.Instance?.PlayLaserFire();

        Vector3 spawnPos = transform.position + (Vector3)(shootDirection.normalized * spawnOffset);
        GameObject laserObj = Instantiate(laserBeamPrefab, spawnPos, Quaternion.identity);

        _activeLaser = laserObj.GetComponent<LaserBeam>();
        // Init receives the same spawn point and a unit direction, so the beam's first segment
        // starts at the offset position.
        _activeLaser.Init(spawnPos, shootDirection.normalized, initialSpeed);
    }

    public void StopLaser()
    {
        if (_activeLaser == null) return;
        _activeLaser.Stop();
        // Clearing the reference lets Fire create a new beam next round.
        _activeLaser = null;
    }
}
