/*
 * Checks the rules that Jobs relies on, mostly by calling the game's objects directly. Shot is a
 * bare IProjectile that only records Kill, so a mirror's effect on direction, speed and bounce
 * count can be read without physics. The other tests cover portal facing wrap-around, pairing
 * order, inventory limits, the stops needed before placing resumes, and which gun wins when both
 * kinds are set. Each test first calls Host.Load.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on.</summary>
public class Rules : Play
{
    class Shot : IProjectile
    {
        public Vector2 Direction { get; set; }
        /// <summary>
        /// Speed starts at 2, so a front hit shows as 3 and a back hit leaves 2.
        /// </summary>
        public float Speed { get; set; } = 2f;
        public int BounceCount { get; set; }
        public Vector3 Position { get; set; }
        public bool Killed;
        public void Kill() => Killed = true;
    }

    [Fact]
    public void MirrorTurnsOnItsFrontAndStopsOnItsBackForEveryWrappedOrientation()
    {
        Host.Load(0);
        var mirror = new GameObject("mirror").AddComponent<Mirror>();
        var names = new Dictionary<string, Vector2> { ["up"] = Vector2.up, ["right"] = Vector2.right, ["down"] = Vector2.down, ["left"] = Vector2.left };
        // turns[o] maps an incoming direction to the outgoing one for orientation o, and a
        // direction missing from it strikes the mirror's back.
        var turns = new[]
        {
            new Dictionary<string, string> { ["right"] = "up", ["down"] = "left" },
            new Dictionary<string, string> { ["left"] = "up", ["down"] = "right" },
            new Dictionary<string, string> { ["left"] = "down", ["up"] = "right" },
            new Dictionary<string, string> { ["right"] = "down", ["up"] = "left" },
        };
        for (int orientation = 0; orientation < 4; orientation++)
            foreach (int set in new[] { orientation - 4, orientation + 8 })
            {
                mirror.SetOrientation(set);
                foreach (var (from, direction) in names)
                {
                    var shot = new Shot { Direction = direction };
                    mirror.OnProjectileHit(shot);
                    bool front = turns[orientation].TryGetValue(from, out string to);
                    Assert.Equal(!front, shot.Killed);
                    // A front hit turns the shot, raises its speed from 2 to 3 and counts one
                    // bounce, while a back hit kills it and changes nothing else.
                    Assert.Equal(front ? (names[to], 3f, 1) : (direction, 2f, 0), (shot.Direction, shot.Speed, shot.BounceCount));
                }
            }
    }

    [Fact]
    public void PortalFacingWrapsNegativeAndLargeValues()
    {
        Host.Load(0);
        var portal = new GameObject("portal").AddComponent<Portal>();
        // -1 wraps to 3, which faces down, and 6 wraps to 2, which faces right.
        portal.SetFacing(-1);
        Assert.Equal((3, Vector2.down), (portal.FacingIndex, portal.FacingDirection));
        portal.SetFacing(6);
        Assert.Equal((2, Vector2.right), (portal.FacingIndex, portal.FacingDirection));
    }

    [Fact]
    public void PortalsPairInPlacementOrderAndAThirdWaitsForAFreedPartner()
    {
        Host.Load(0);
        // The limit is raised and the stock refilled, so a third portal can be placed.
        Inventory.Instance.maxPortals = 3;
        Inventory.Instance.ResetAll();
        Run("key 2", "click 1 1", "click 2 2", "click 3 3");
        Assert.Same(At<Portal>(2, 2), At<Portal>(1, 1).partnerPortal);
        Assert.Same(At<Portal>(1, 1), At<Portal>(2, 2).partnerPortal);
        Assert.Null(At<Portal>(3, 3).partnerPortal);

        // Removing the portal at 1 1 frees the one at 2 2, which then pairs with the waiting one
        // at 3 3.
        Run("rclick 1 1");
        Assert.Same(At<Portal>(3, 3), At<Portal>(2, 2).partnerPortal);
        Assert.Same(At<Portal>(2, 2), At<Portal>(3, 3).partnerPortal);
    }

    [Fact]
    public void InventoryRefusesAtZeroAndClampsReturns()
    {
        Host.Load(0);
        var stock = Inventory.Instance;
        // Tuple elements are evaluated left to right, so the first two uses succeed from a stock
        // of 2 and the third is refused.
        Assert.Equal((true, true, false), (stock.UseMirror(), stock.UseMirror(), stock.UseMirror()));
        Assert.Equal((true, true, false), (stock.UsePortal(), stock.UsePortal(), stock.UsePortal()));
        // Three returns to empty stocks still leave 2 of each, since returns stop at the maximum.
        for (int i = 0; i < 3; i++) { stock.ReturnMirror(); stock.ReturnPortal(); }
        Assert.Equal((2, 2), (stock.MirrorsLeft, stock.PortalsLeft));
    }

    [Fact]
    public void TwoGunsNeedTwoStopsBeforePlacingResumes()
    {
        Host.Load(0);
        // Scene 0 has two guns, so killing one bullet keeps the state at Shooting and killing the
        // second returns it to Placing.
        Run("key space");
        var bullets = All<Bullet>();
        bullets[0].Kill();
        Assert.Equal(GameManager.GameState.Shooting, State);
        bullets[1].Kill();
        Assert.Equal(GameManager.GameState.Placing, State);
    }

    [Fact]
    public void TheLaserTakesPrecedenceWhenBothKindsOfGunAreSet()
    {
        Host.Load(1);
        // Puts a bullet gun into the private gun field of scene 1's manager, so space then starts
        // two laser beams and no bullets.
        typeof(GameManager).GetField("gun", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(GameManager.Instance, new GameObject("gun").AddComponent<Gun>());
        Run("key space");
        Assert.Equal(GameManager.GameState.LaserShooting, State);
        Assert.Equal(2, All<LaserBeam>().Length);
        Assert.Empty(All<Bullet>());
    }
}
