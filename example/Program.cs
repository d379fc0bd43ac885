/*
 * Runs the game as a text console. Main loads scene 0; then, for each input line, Command presses
 * input controls, moves the pointer or sets values, and advances frames through Engine.Frame. If
 * the line was a command, Screen prints a summary. A press lasts only the frame that follows,
 * because each frame releases pressed controls at its end. Objects are found by the names Levels
 * gives them, and each one's grid cell is read from its world position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The start: does Unity's part for the game's scripts. It loads the levels, turns typed commands
/// into the player's keyboard, mouse and UI input, runs the frames and prints what the screen shows.
/// </summary>
public static class Host
{
    const string Usage = "usage: key space|1|2|r | mouse X Y | click X Y | rclick X Y | button NAME | dropdown A B | wait N";
    /// <summary>
    /// Each frame advances Time.deltaTime by 1/60 s, so "wait 60" runs one simulated second.
    /// </summary>
    const float FrameTime = 1f / 60f;
    /// <summary>
    /// Indexed by Portal.FacingIndex: 0 is left, 1 up, 2 right and 3 down.
    /// </summary>
    static readonly string[] Facings = { "left", "up", "right", "down" };
    static readonly Dictionary<string, ButtonControl> Keys = new Dictionary<string, ButtonControl>
    {
        ["space"] = Keyboard.current.spaceKey, ["1"] = Keyboard.current.digit1Key,
        ["2"] = Keyboard.current.digit2Key, ["r"] = Keyboard.current.rKey,
    };

    public static void Main()
    {
        Load(0);
        Console.Write(Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            if (Command(line)) Console.Write(Screen());
            else Console.WriteLine(Usage);
        }
    }

    /// <summary>Loads a scene and runs it until its Start messages have run.</summary>
    public static void Load(int buildIndex)
    {
        Levels.Register();
        SceneManager.LoadScene(buildIndex);
        // In frame one, the pending load builds the scene at the frame's end, and its activation
        // runs Awake and OnEnable. Frame two then runs Start, followed by Update.
        Frames(2);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame(FrameTime);
    }

    /// <summary>Runs one typed command and its frames; false for a line that is no command.</summary>
    public static bool Command(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Keeps only the words after the first that parse as integers. "click 3 x 4" gives [3, 4]
        // but has four words, so pair is false; "click 3 4" gives a pair.
        int[] numbers = words.Skip(1).Select(w => int.TryParse(w, out int n) ? n : (int?)null).Where(n => n.HasValue).Select(n => n.Value).ToArray();
        bool pair = words.Length == 3 && numbers.Length == 2;
        int frames = 1;
        switch (words.FirstOrDefault())
        {
            case "key" when words.Length == 2 && Keys.ContainsKey(words[1]):
                // Press marks the key down for the coming frame, and Engine.Frame releases it at
                // that frame's end.
                Keys[words[1]].Press();
                break;
            case "mouse" when pair:
                Point(numbers[0], numbers[1]);
                break;
            case "click" when pair:
            // Both cases share one body, and the first word picks the left or right button.
            case "rclick" when pair:
                Point(numbers[0], numbers[1]);
                (words[0] == "click" ? Mouse.current.leftButton : Mouse.current.rightButton).Press();
                break;
            // Find also returns buttons on inactive objects, so this check reports a hidden button
            // rather than clicking it.
            case "button" when words.Length == 2 && Find<Button>(words[1]) is Button button:
                if (!button.gameObject.activeInHierarchy) { Console.WriteLine($"button {words[1]} is not shown"); break; }
                // Pointer enter is sent before click, just as a real pointer reaches a button
                // before pressing it. Each handler on the object gets a fresh event.
                foreach (var handler in button.gameObject.GetComponents<IPointerEnterHandler>()) handler.OnPointerEnter(new PointerEventData());
                foreach (var handler in button.gameObject.GetComponents<IPointerClickHandler>()) handler.OnPointerClick(new PointerEventData());
                break;
            // Scene 1 has no sample dropdown, so Find gives null and the case fails. The line then
            // falls to default and the usage is printed.
            case "dropdown" when pair && Find<TMP_Dropdown>("withPlaceholder") is TMP_Dropdown withPlaceholder:
                Find<TMP_Dropdown>("withoutPlaceholder").value = numbers[0];
                withPlaceholder.value = numbers[1];
                break;
            case "wait" when words.Length == 2 && numbers.Length == 1:
                // Math.Max makes "wait 0" or a negative count still run one frame.
                frames = Math.Max(1, numbers[0]);
                break;
            default:
                return false;
        }
        // Recorded before the frames run, so that a load finished during them can be noticed.
        int scene = SceneManager.GetActiveScene().buildIndex;
        Frames(frames);
        // A scene loaded at the end of the frame has run its Start messages before it is seen.
        if (SceneManager.GetActiveScene().buildIndex != scene) Frames(1);
        return true;
    }

    /// <summary>Puts the pointer over a grid cell's centre.</summary>
    static void Point(int x, int y)
        => Mouse.current.position.Set(Camera.main.WorldToScreenPoint(Grid().GetCellCenterWorld(new Vector3Int(x, y, 0))));

    /// <summary>
    /// First throws when no active Grid exists.
    /// </summary>
    static Grid Grid() => Object.FindObjectsByType<Grid>(FindObjectsInactive.Exclude, FindObjectsSortMode.None).First();

    /// <summary>A scene object's component by the object's name, inactive ones too.</summary>
    public static T Find<T>(string name) where T : Component
        => All<T>(FindObjectsInactive.Include).FirstOrDefault(c => c.gameObject.name == name);

    static T[] All<T>(FindObjectsInactive inactive) where T : Object
        => Object.FindObjectsByType<T>(inactive, FindObjectsSortMode.None);

    /// <summary>
    /// WorldToCell takes the object's centre, so world (7.5, 5.5) gives cell (7, 5).
    /// </summary>
    static string Cell(Component c)
    {
        var cell = Grid().WorldToCell(c.transform.position);
        return $"({cell.x}, {cell.y})";
    }

    static string Shown(string name) => Find<Transform>(name).gameObject.activeInHierarchy ? "shown" : "hidden";

    /// <summary>What the screen would show, a few plain lines.</summary>
    public static string Screen()
    {
        var text = new StringBuilder();
        text.AppendLine($"scene {SceneManager.GetActiveScene().buildIndex}, state {GameManager.Instance.State}");
        text.AppendLine($"hud: mirrors {Find<TMP_Text>("mirrorCount").text} (slot {Shown("mirrorSlot")}), portals {Find<TMP_Text>("portalCount").text} (slot {Shown("portalSlot")}), "
            + $"button \"{Find<TMP_Text>("shootLabel").text}\", options panel {Shown("OptionsPanel")}, win panel {Shown("WinPanel")}");
        var highlight = Find<SpriteRenderer>("Highlight");
        var ghost = Find<SpriteRenderer>("Ghost");
        // The highlight's own active flag decides what is printed; when the highlight is hidden,
        // the ghost is not reported at all.
        text.AppendLine(!highlight.gameObject.activeSelf ? "pointer: highlight hidden" :
            $"pointer: cell {Cell(highlight)} {highlight.color}, ghost " +
            (ghost.gameObject.activeSelf ? $"{ghost.sprite?.name} at {ghost.transform.rotation.eulerAngles.z}° {ghost.color}" : "hidden"));
        foreach (var mirror in All<Mirror>(FindObjectsInactive.Exclude))
            text.AppendLine($"mirror at {Cell(mirror)} turned {mirror.transform.rotation.eulerAngles.z}°");
        foreach (var portal in All<Portal>(FindObjectsInactive.Exclude))
            text.AppendLine($"portal at {Cell(portal)} facing {Facings[portal.FacingIndex]}, " + (portal.partnerPortal ? $"paired with {Cell(portal.partnerPortal)}" : "unpaired"));
        foreach (var bullet in All<Bullet>(FindObjectsInactive.Exclude))
            text.AppendLine($"bullet at {bullet.Position} heading {bullet.Direction}, speed {bullet.Speed:0.##}, bounces {bullet.BounceCount}");
        foreach (var laser in All<LaserBeam>(FindObjectsInactive.Exclude))
            text.AppendLine($"laser head at {laser.Position} heading {laser.Direction}, speed {laser.Speed:0.##}, bounces {laser.BounceCount}, "
                + $"{All<LineRenderer>(FindObjectsInactive.Exclude).Count(r => r.transform.parent == laser.transform)} segments");
        // Doors are searched with inactive ones included, so a deactivated door is still listed,
        // as open.
        foreach (var door in All<Door>(FindObjectsInactive.Include))
        {
            // A door's dots are the sprite renderers directly under it, and a yellow dot counts as
            // lit.
            var dots = All<SpriteRenderer>(FindObjectsInactive.Include).Where(r => r.transform.parent == door.transform).ToList();
            text.AppendLine($"door at {Cell(door)} " + (door.gameObject.activeSelf ? $"closed, {dots.Count(d => d.color == Color.yellow)} of {dots.Count} dots lit" : "open"));
        }
        var sample = Find<TMP_Text>("text");
        // Only scene 0 has the sample text, so the line is skipped elsewhere. Newlines are
        // replaced with spaces to keep the output on one line.
        if (sample != null) text.AppendLine($"sample text: \"{sample.text?.Replace("\n", " ")}\"");
        return text.ToString();
    }
}
