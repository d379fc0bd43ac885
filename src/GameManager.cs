/*
 * Runs one level's round cycle: the space key or the proxy's button moves the state from placing
 * to firing and back, and the door set decides the win. Bullets report through OnProjectileStopped
 * as they die, while a laser round ends only when stopped; either way doors are reactivated for
 * the next try. Doors register while enabled, and the last one to unregister calls OnLevelWin,
 * which stops every gun and shows the win UI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    public enum GameState { Placing, Shooting, LaserShooting, Win, Fail }
    public GameState State { get; private set; } = GameState.Placing;

    [Header("Guns")]
    [SerializeField] Gun gun;
    [SerializeField] Gun gun2;
    [SerializeField] LaserGun laserGun;
    [SerializeField] LaserGun laserGun2;

    [Header("UI")]
    [SerializeField] GameObject winUI;

    private int _activeBulletCount = 0;
    private bool _isLoadingScene;
    private readonly HashSet<Door> activeDoors = new HashSet<Door>();

    public void RegisterDoor(Door door) => activeDoors.Add(door);

    public void UnregisterDoor(Door door)
    {
        activeDoors.Remove(door);
        if (activeDoors.Count == 0)
            OnLevelWin();
    }

    private void Awake()
    {
        // A second manager destroys itself, so Instance keeps the first one.
        if (Instance != null) { Destroy(gameObject); return; }
        Instance = this;
    }

    private void Update()
    {
        if (Keyboard.current.spaceKey.wasPressedThisFrame)
            TriggerSpaceAction();
    }

    public void TriggerSpaceAction()
    {
        switch (State)
        {
            case GameState.Placing:
                // With a laser gun assigned, space fires the laser and the bullet guns are
                // ignored.
                if (laserGun != null) FireLaser();
                else if (gun != null) Shoot();
                break;

            case GameState.Shooting:
                gun?.StopBullet();
                gun2?.StopBullet();
                break;

            case GameState.LaserShooting:
                StopLaser();
                break;
        }
    }

    private void Shoot()
    {
        State = GameState.Shooting;
        // Counts one bullet per gun fired, so two guns need two stopped calls before placing
        // resumes.
        _activeBulletCount = 0;

        gun.Shoot();
        _activeBulletCount++;

        if (gun2 != null)
        {
            gun2.Shoot();
            _activeBulletCount++;
        }
    }

    public void OnProjectileStopped()
    {
        // Stops after a win or during a laser round are ignored; OnLevelWin kills bullets after
        // setting Win, so their stops don't return the state to Placing.
        if (State != GameState.Shooting) return;

        _activeBulletCount--;

        if (_activeBulletCount <= 0)
        {
            State = GameState.Placing;
            ResetDoors();
        }
    }

    private void FireLaser()
    {
        State = GameState.LaserShooting;

        laserGun.Fire();
        laserGun2?.Fire();
    }

    private void StopLaser()
    {
        laserGun.StopLaser();
        laserGun2?.StopLaser();

        State = GameState.Placing;
        ResetDoors();
    }

    private void ResetDoors()
    {
        // Includes inactive objects because opened doors are deactivated; re-enabling them makes
        // each register again.
        foreach (var door in FindObjectsByType<Door>(FindObjectsInactive.Include, FindObjectsSortMode.None))
            door.gameObject.SetActive(true);
    }

    public void OnLevelWin()
    {

        State = GameState.Win;
        gun?.StopBullet();
        gun2?.StopBullet();
        laserGun?.StopLaser();
        laserGun2?.StopLaser();
        winUI?.SetActive(true);
    }

    public void NextLevel()
    {
        // Blocks a second load from repeated clicks while the next scene by build index loads.
        if (_isLoadingScene) return;
        _isLoadingScene = true;

        if (winUI != null) winUI.SetActive(false);
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

    public void Retry()
    {
        if (winUI != null) winUI.SetActive(false);

        gun?.StopBullet();
        gun2?.StopBullet();
        laserGun?.StopLaser();
        laserGun2?.StopLaser();

        PlacementManager.Instance?.ClearAll();

        ResetDoors();
        State = GameState.Placing;
    }
}

public class GameManagerProxy : MonoBehaviour
{
  public void Retry()
  {
      GameManager.Instance?.Retry();
  }

  public void NextLevel()
  {
      GameManager.Instance?.NextLevel();
  }

  public void Shoot()
  {
      GameManager.Instance?.TriggerSpaceAction();
  }
}
