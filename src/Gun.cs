/*
 * Spawns a bullet from a prefab and remembers the latest one so it can be stopped.
 */
using UnityEngine;

public class Gun : MonoBehaviour
{
    [SerializeField] GameObject bulletPrefab;
    [SerializeField] Vector2 shootDirection = Vector2.right;
    [SerializeField] float initialSpeed = 5f;
    [SerializeField] float spawnOffset;

    private Bullet _activeBullet;

    public void Shoot()
    {
        GameSFX.Instance?.PlayShoot();
        // The offset follows the normalised direction: direction (3,4) with offset 1 spawns 0.6
        // right and 0.8 up from the gun.
        Vector3 spawnPos = transform.position + (Vector3)(shootDirection.normalized * spawnOffset);

        GameObject bulletObject = Instantiate(bulletPrefab, spawnPos, Quaternion.identity);
        _activeBullet = bulletObject.GetComponent<Bullet>();

        _activeBullet.Direction = shootDirection.normalized;
        _activeBullet.Speed = initialSpeed;
        _activeBullet.BounceCount = 0;
    }

    public void StopBullet()
    {
        if (_activeBullet != null)
            _activeBullet.Kill();
        // Cleared even when the bullet is already gone, so a second call does nothing.
        _activeBullet = null;
    }
}
