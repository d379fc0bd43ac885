/*
 * Plays scenes 0 and 1 through the typed commands of Play and checks what a player sees: placing
 * from keys and slot buttons, refusals, turning with r, removing and re-pairing portals, shooting
 * and stopping, bullets and lasers meeting mirrors, portals, walls and doors, winning, the next
 * and retry buttons, the HUD, sound pitches and the dropdown sample. Each test first calls
 * Host.Load, and cells are grid coordinates that At matches at the cell's centre. Run asserts that
 * each command succeeds, and Until steps one frame at a time until its condition holds, failing
 * after 400 frames.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>One test a job of the game, played through the start's scenes.</summary>
public class Jobs : Play
{
    [Fact]
    public void PlacesWhatKeysAndSlotButtonsSelect()
    {
        Host.Load(0);
        // key 2 makes the first click a portal, the two slot buttons switch the choice, and key 1
        // switches back, so scene 0's stock of two mirrors and two portals ends empty.
        Run("key 2", "click 3 1", "button mirror", "click 5 5", "button portal", "click 4 4", "key 1", "click 2 2");

        // An untouched mirror stands at 0 degrees and an untouched portal at facing 0, and the
        // first two portals placed become partners.
        Assert.Equal(0f, Angle(At<Mirror>(5, 5)));
        Assert.NotNull(At<Mirror>(2, 2));
        Assert.Equal(0, At<Portal>(3, 1).FacingIndex);
        Assert.Same(At<Portal>(3, 1), At<Portal>(4, 4).partnerPortal);
        Assert.Equal((0, 0), (Inventory.Instance.MirrorsLeft, Inventory.Instance.PortalsLeft));
        Assert.Equal("0", Host.Find<TMP_Text>("mirrorCount").text);
    }

    [Fact]
    public void RefusesOccupiedCellsWallsDoorsAndEmptyStock()
    {
        Host.Load(0);
        // The repeated click lands on an occupied cell, and the cells -1 1 and 7 5 (a door cell,
        // as At<Door> shows elsewhere) are refused too, so only one mirror leaves the stock.
        Run("click 3 1", "click 3 1", "click -1 1", "click 7 5");
        Assert.Single(All<Mirror>());
        Assert.Equal(1, Inventory.Instance.MirrorsLeft);

        // The click on 4 1 takes the last mirror, and the click on 5 1 is refused for empty stock,
        // so there are still only two.
        Run("click 4 1", "click 5 1");
        Assert.Equal(2, All<Mirror>().Length);
        Assert.Equal(0, Inventory.Instance.MirrorsLeft);
    }

    [Fact]
    public void RTurnsThePlacedItemOrTheNextPlacement()
    {
        Host.Load(0);
        // The first r turns the mirror just placed at 3 1, and the r after moving to the empty
        // cell 4 1 turns the coming placement, so both mirrors read 270; the last r turns the
        // portal placed at 5 1 from facing 0 to 1.
        Run("click 3 1", "key r", "mouse 4 1", "key r", "click 4 1", "key 2", "click 5 1", "key r");

        Assert.Equal(270f, Angle(At<Mirror>(3, 1)));
        Assert.Equal(270f, Angle(At<Mirror>(4, 1)));
        Assert.Equal(1, At<Portal>(5, 1).FacingIndex);
    }

    [Fact]
    public void RightClickRemovesAndFreesThePartner()
    {
        Host.Load(0);
        // Removing the portal at 3 1 returns it to stock and leaves the one at 5 1 without a
        // partner.
        Run("key 2", "click 3 1", "click 5 1", "rclick 3 1");
        var left = At<Portal>(5, 1);
        Assert.Single(All<Portal>());
        Assert.Null(left.partnerPortal);
        Assert.Equal(1, Inventory.Instance.PortalsLeft);

        // A new portal at 6 1 pairs with the lone one, and removing a mirror leaves that pair
        // intact while giving the mirror back.
        Run("click 6 1", "key 1", "click 2 2", "rclick 2 2");
        Assert.Same(At<Portal>(6, 1), left.partnerPortal);
        Assert.Empty(All<Mirror>());
        Assert.Equal(2, Inventory.Instance.MirrorsLeft);
    }

    [Fact]
    public void ShootFiresBothGunsAndSpaceStopsThemAndClosesDoors()
    {
        Host.Load(0);
        // The mirror at 6 3 is turned three times before placing, and the shoot button then fires
        // two bullets, one from each gun.
        Run("mouse 6 3", "key r", "key r", "key r", "click 6 3", "button shoot");
        Assert.Equal(2, All<Bullet>().Length);
        Assert.Equal(GameManager.GameState.Shooting, State);

        var door = At<Door>(6, 0);
        Until(() => !door.gameObject.activeSelf);
        // Space during Shooting removes the bullets, returns to Placing and reactivates the door
        // that the bullet opened.
        Run("key space");
        Assert.Empty(All<Bullet>());
        Assert.Equal(GameManager.GameState.Placing, State);
        Assert.True(door.gameObject.activeSelf);
    }

    [Fact]
    public void BulletTurnsAtMirrorsAndJumpsThroughPortals()
    {
        Host.Load(0);
        // The first ten WinBullets commands place the portal pair and the mirror at 4 5, but not
        // the mirror at 6 3.
        Run(WinBullets.Take(10).ToArray());
        Run("key space");
        // Of the two bullets, this is the one on row 1, the row of the portal at 3 1.
        var bullet = All<Bullet>().Single(b => b.Position.y == 1.5f);

        // The first bounce sends the bullet up column 4 (x 4.5), out of the portal at 4 4, and the
        // second sends it right along row 5 from the mirror at 4 5; 6.5 × 1.5 = 9.75, the same
        // factor as the 2 to 3 in Rules.
        Until(() => bullet.BounceCount == 1);
        Assert.Equal((Vector2.up, 4.5f), (bullet.Direction, bullet.Position.x));
        Assert.Equal(6.5f, bullet.Speed, 4);
        Until(() => bullet.BounceCount == 2);
        Assert.Equal((Vector2.right, 5.5f), (bullet.Direction, bullet.Position.y));
        Assert.Equal(9.75f, bullet.Speed, 4);
    }

    /// <summary>
    /// The rows, in order: nothing placed, a mirror turned once, a portal turned twice, a lone
    /// portal, and a pair whose exit at 7 4 leads the bullet to the door at 7 5, which stays shut
    /// because it is not yet due.
    /// </summary>
    [Theory]
    [InlineData("", 7.95f, 1.5f)]
    [InlineData("mouse 3 1;key r;click 3 1", 3.5f, 1.5f)]
    [InlineData("key 2;mouse 3 1;key r;key r;click 3 1", 3.5f, 1.5f)]
    [InlineData("key 2;click 3 1", 3.5f, 1.5f)]
    [InlineData("key 2;click 3 1;mouse 7 4;key r;click 7 4", 7.5f, 5.5f)]
    public void BulletDiesOnWallsMirrorBacksWrongOrLonePortalsAndDoorsNotYetDue(string setup, float x, float y)
    {
        Host.Load(0);
        // RemoveEmptyEntries turns the empty first row into no commands at all.
        Run(setup.Split(';', System.StringSplitOptions.RemoveEmptyEntries));
        Run("key space");
        var bullet = All<Bullet>().Single(b => b.Position.y == 1.5f);

        // A destroyed engine object converts to false, so this waits for the bullet's destruction,
        // while its last Position can still be read afterwards.
        Until(() => !bullet);
        // Vector2's == allows a difference of up to 1e-5, and the message shows the actual
        // position when the assert fails.
        Assert.True((Vector2)bullet.Position == new Vector2(x, y), bullet.Position.ToString());
        Assert.True(At<Door>(7, 5).gameObject.activeSelf);
    }

    [Fact]
    public void LaserStopsOnWallsAndBeamsAndSpaceRemovesIt()
    {
        Host.Load(1);
        // Printed collects console output, where the sounds are written, and laserSelfHit has to
        // appear exactly once in those 90 frames.
        string sounds = Printed(() => Run("key space", "wait 90"));
        // Sorting by Direction.y puts first the beam with the smaller vertical direction, the one
        // at (2.49, 1.5).
        var beams = All<LaserBeam>().OrderBy(b => b.Direction.y).ToArray();
        Assert.Equal(GameManager.GameState.LaserShooting, State);
        Assert.True((Vector2)beams[0].Position == new Vector2(2.49f, 1.5f));
        Assert.True((Vector2)beams[1].Position == new Vector2(2.5f, 5.99f));
        Assert.Single(Regex.Matches(sounds, "laserSelfHit"));

        // A second space removes the beams along with every LineRenderer and EdgeCollider2D that
        // the shooting created.
        Run("key space");
        Assert.Empty(All<LaserBeam>());
        Assert.Empty(All<LineRenderer>());
        Assert.Empty(All<EdgeCollider2D>());
        Assert.Equal(GameManager.GameState.Placing, State);
    }

    [Fact]
    public void DoorDotsDimWithBouncesAndRelightAfterAStop()
    {
        Host.Load(0);
        Run(WinBullets.Take(5).ToArray());
        Run("key space");
        Until(() => All<Bullet>().Any(b => b.BounceCount == 1));
        // Lit counts a door's yellow child sprites: after one bounce the door at 7 5 shows 1 and
        // the door at 6 0 shows 0, and once every bullet is gone they go back to 2 and 1.
        Assert.Equal((1, 0), (Lit(At<Door>(7, 5)), Lit(At<Door>(6, 0))));

        Until(() => All<Bullet>().Length == 0);
        Assert.Equal((2, 1), (Lit(At<Door>(7, 5)), Lit(At<Door>(6, 0))));
    }

    [Fact]
    public void OpeningTheLastDoorWins()
    {
        Host.Load(0);
        Run(WinBullets);
        Run("key space");
        // Opening the last door leaves the state at Shooting; Win comes on a later frame, and one
        // more frame clears the bullets and shows WinPanel.
        Until(() => !At<Door>(7, 5).gameObject.activeSelf);
        Assert.Equal(GameManager.GameState.Shooting, State);

        Until(() => State == GameManager.GameState.Win);
        Host.Frames(1);
        Assert.Empty(All<Bullet>());
        Assert.True(Host.Find<Transform>("WinPanel").gameObject.activeSelf);
    }

    [Fact]
    public void NextLoadsTheLaserLevelWhereLasersWin()
    {
        Host.Load(0);
        Run(WinBullets);
        // wait 150 gives the bullets enough frames to win before next loads build index 1.
        Run("key space", "wait 150", "button next");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(GameManager.GameState.Placing, State);

        Run(WinLasers);
        Run("key space", "wait 150");
        Assert.Equal(GameManager.GameState.Win, State);
        Assert.Empty(All<LaserBeam>());
    }

    [Fact]
    public void RetryClearsPlacementsStopsBeamsAndClosesDoors()
    {
        Host.Load(1);
        Run(WinLasers);
        // winretry is the retry button on the win panel, and the later retry buttons are pressed
        // while beams or bullets are still in flight.
        Run("key space", "wait 150", "button winretry");
        Assert.Equal(GameManager.GameState.Placing, State);
        Assert.True(At<Door>(7, 5).gameObject.activeSelf);
        Assert.False(Host.Find<Transform>("WinPanel").gameObject.activeSelf);
        Assert.Empty(All<Mirror>());
        Assert.Empty(All<Portal>());
        Assert.Equal((2, 2), (Inventory.Instance.MirrorsLeft, Inventory.Instance.PortalsLeft));

        Run("key space", "wait 20", "button retry");
        Assert.Empty(All<LaserBeam>());
        Assert.Equal(GameManager.GameState.Placing, State);
        Host.Load(0);
        Run("button shoot", "wait 5", "button retry");
        Assert.Empty(All<Bullet>());
        Assert.Equal(GameManager.GameState.Placing, State);
    }

    [Fact]
    public void HudFollowsStockStateAndOptionsAndHidesEmptySlots()
    {
        Host.Load(0);
        // Placing at 3 1 leaves one mirror, and during shooting the shoot button reads Stop.
        Run("click 3 1", "key space");
        Assert.Equal("1", Host.Find<TMP_Text>("mirrorCount").text);
        Assert.Equal("Stop", Host.Find<TMP_Text>("shootLabel").text);
        Run("key space", "button options");
        Assert.Equal("Shoot", Host.Find<TMP_Text>("shootLabel").text);
        Assert.True(Host.Find<Transform>("OptionsPanel").gameObject.activeSelf);
        Run("button options");
        Assert.False(Host.Find<Transform>("OptionsPanel").gameObject.activeSelf);

        // maxMirrors is lowered after one frame of the reloaded scene, and the slot is checked one
        // frame later.
        SceneManager.LoadScene(0);
        Host.Frames(1);
        Inventory.Instance.maxMirrors = 0;
        Host.Frames(1);
        Assert.False(Host.Find<Transform>("mirrorSlot").gameObject.activeSelf);
        Assert.True(Host.Find<Transform>("portalSlot").gameObject.activeSelf);
    }

    [Fact]
    public void EverySoundPlaysInItsPitchRange()
    {
        Host.Load(0);
        // Replays the commands in session.txt and collects each printed sound name with its pitch,
        // parsed with InvariantCulture so that the dot is read as the decimal point on every
        // machine.
        string printed = Printed(() => Run(File.ReadAllLines("session.txt")));
        var sounds = Regex.Matches(printed, @"sound: (\w+) at pitch ([\d.]+)").ToLookup(m => m.Groups[1].Value, m => float.Parse(m.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture));

        // All eleven sounds must occur; ordinal sorting gives this fixed order.
        Assert.Equal(new[] { "click", "doorDestroy", "hover", "laserFire", "laserSelfHit", "mirrorBounce", "place", "portalTeleport", "remove", "shoot", "wallHit" },
            sounds.Select(s => s.Key).OrderBy(k => k, System.StringComparer.Ordinal));
        foreach (var sound in sounds)
        {
            // Hover and click may vary by 0.2 and the rest by 0.15, with 0.005 slack on each side,
            // so a click may range from 0.795 to 1.205.
            float range = sound.Key == "hover" || sound.Key == "click" ? 0.2f : 0.15f;
            Assert.All(sound, pitch => Assert.InRange(pitch, 1f - range - 0.005f, 1f + range + 0.005f));
        }
    }

    [Fact]
    public void DropdownSampleShowsBothValuesOrAsksForAChoice()
    {
        Host.Load(0);
        // Without a selection the sample shows an error, and after dropdown 2 1 it shows both
        // values.
        Run("button sample");
        Assert.Equal("Error: Please make a selection", Host.Find<TMP_Text>("text").text);
        Run("dropdown 2 1", "button sample");
        Assert.Equal("Selected values:\n2 - 1", Host.Find<TMP_Text>("text").text);
    }
}
