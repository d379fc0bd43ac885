/*
 * Lays out scenes 0 and 1 in code and registers each layout under its build index, so loading that
 * index calls Lay. Lay builds every object under one inactive root kept in _scene. Make parents
 * new objects to that root, so _scene must be set before the first Make. Component fields are
 * filled by name through Set, which uses reflection and so reaches private fields. The root's
 * final SetActive(true) then wakes the scripts after all the wiring is done.
 */
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the Unity editor's part: lays the two levels out in code, in the order a scene load gives
/// them, and fills their Inspector fields. Sprites, materials and clips are blank named placeholders.
/// The play area is cells (0,0) to (7,5) inside a ring of walls; guns sit in the ring.
/// </summary>
public static class Levels
{
    /// <summary>
    /// The play area's size in cells. The camera is centred on it at (4, 3), and the wall ring runs
    /// along x = -1 and x = 8, and along y = -1 and y = 6.
    /// </summary>
    const int Width = 8, Height = 6;
    static Transform _scene;

    public static void Register()
    {
        SceneManager.Register(0, () => Lay(true));
        SceneManager.Register(1, () => Lay(false));
    }

    /// <summary>Scene 0 plays with bullets, scene 1 with lasers.</summary>
    static void Lay(bool bulletLevel)
    {
        // Everything is built under an inactive root and woken in order at the end, so every field
        // is filled before any Awake runs, as Unity's loader does.
        var root = new GameObject("Scene");
        root.SetActive(false);
        _scene = root.transform;

        Make("Main Camera", Width / 2f, Height / 2f).AddComponent<Camera>();
        var gameManager = Make("GameManager").AddComponent<GameManager>();
        var inventory = Make("Inventory").AddComponent<Inventory>();
        inventory.maxMirrors = 2;
        inventory.maxPortals = 2;
        var sfx = Make("GameSFX").AddComponent<GameSFX>();
        // Each name gets "Clip" added to form a field name, so "shoot" fills shootClip. A name
        // with no such field makes GetField return null, and SetValue then throws.
        foreach (var clip in new[] { "mirrorBounce", "portalTeleport", "doorDestroy", "place", "remove", "wallHit", "laserSelfHit", "shoot", "laserFire" })
            Set(sfx, clip + "Clip", new AudioClip { name = clip });
        var uiSound = Make("UISoundPlayer").AddComponent<UISoundPlayer>();
        Set(uiSound, "hoverClip", new AudioClip { name = "hover" });
        Set(uiSound, "clickClip", new AudioClip { name = "click" });

        var placement = Make("PlacementManager").AddComponent<PlacementManager>();
        Set(placement, "grid", Make("Grid", 0f, 0f).AddComponent<Grid>());
        // GetMask returns an int, and reflection's SetValue applies no implicit conversion, so the
        // explicit cast to LayerMask is needed for the field to accept it.
        Set(placement, "blockedLayers", (LayerMask)LayerMask.GetMask("Wall", "Door"));
        Set(placement, "highlight", Art(Make("Highlight"), "cell"));
        // Art leaves the sprite null when given null, so the ghost starts blank.
        Set(placement, "ghost", Art(Make("Ghost"), null));
        // Prefab templates are made inactive at cell (0,0), so their scripts do not wake when the
        // root is activated and they stay out of searches for active objects.
        var mirrorPrefab = Tile("Mirror", 0, 0, false);
        mirrorPrefab.AddComponent<Mirror>();
        Art(Child(mirrorPrefab, "sprite"), "mirror").transform.localRotation = Quaternion.Euler(0f, 0f, 45f);
        Set(placement, "mirrorPrefab", mirrorPrefab);
        var portalPrefab = Tile("Portal", 0, 0, false);
        portalPrefab.AddComponent<Portal>();
        Art(Child(portalPrefab, "sprite"), "portal").transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        Set(placement, "portalPrefab", portalPrefab);

        // Visits x from -1 to 8 and y from -1 to 6, 80 cells in all. The test keeps the 32 border
        // cells as walls and leaves the inner 48 open.
        for (int x = -1; x <= Width; x++)
            for (int y = -1; y <= Height; y++)
                if (x < 0 || y < 0 || x == Width || y == Height)
                    Tile("Wall", x, y).AddComponent<Wall>();
        // Both levels get this door in the top-right play cell (7,5), with requiredBounces set to
        // 2.
        Door(7, 5, 2);

        if (bulletLevel)
        {
            // Gun 1 fires along row 1 and gun 2 along row 3, both to the right.
            Door(6, 0, 1);
            // One inactive template is handed to both guns as bulletPrefab.
            var bullet = Make("Bullet", active: false);
            bullet.AddComponent<Bullet>();
            Art(Child(bullet, "bullet"), "bullet");
            // Guns at x = -1 stand in the left wall column, on the same cells as wall tiles; for
            // example, (-1,1) is at world (-0.5, 1.5).
            Set(gameManager, "gun", Gun<Gun>("Gun1", -1, 1, "bulletPrefab", bullet, Vector2.right));
            Set(gameManager, "gun2", Gun<Gun>("Gun2", -1, 3, "bulletPrefab", bullet, Vector2.right));
        }
        else
        {
            // Laser 1 fires along row 1 and laser 2 up column 2, so their beams cross at (2,1).
            var beam = Make("LaserBeam", active: false).AddComponent<LaserBeam>();
            Set(beam, "laserMaterial", new Material(Shader.Find("laser")));
            Set(gameManager, "laserGun", Gun<LaserGun>("Laser1", -1, 1, "laserBeamPrefab", beam.gameObject, Vector2.right));
            Set(gameManager, "laserGun2", Gun<LaserGun>("Laser2", 2, -1, "laserBeamPrefab", beam.gameObject, Vector2.up));
        }

        LayHud();
        var proxy = Make("GameManagerProxy").AddComponent<GameManagerProxy>();
        // Starts hidden; GameManager receives it as winUI, and its two buttons call the proxy.
        var winPanel = Make("WinPanel", active: false);
        Button(winPanel, "next").onClick.AddListener(proxy.NextLevel);
        Button(winPanel, "winretry").onClick.AddListener(proxy.Retry);
        Set(gameManager, "winUI", winPanel);
        Button(Make("FireButton"), "fire").onClick.AddListener(proxy.Shoot);

        // The TMP dropdown sample exists only in scene 0, which is why Host.Screen and the
        // dropdown command test for it.
        if (bulletLevel)
        {
            var sample = Make("DropdownSample").AddComponent<DropdownSample>();
            Set(sample, "text", Child(sample.gameObject, "text").AddComponent<TextMeshProUGUI>());
            Set(sample, "dropdownWithoutPlaceholder", Child(sample.gameObject, "withoutPlaceholder").AddComponent<TMP_Dropdown>());
            var withPlaceholder = Child(sample.gameObject, "withPlaceholder").AddComponent<TMP_Dropdown>();
            withPlaceholder.value = -1;
            Set(sample, "dropdownWithPlaceholder", withPlaceholder);
            Button(sample.gameObject, "sample").onClick.AddListener(sample.OnButtonClick);
        }

        // Activation runs down the tree. Each object's behaviours get Awake and then OnEnable
        // before its children do, so scripts wake in the order they were made, and objects made
        // inactive stay asleep.
        root.SetActive(true);
    }

    static void LayHud()
    {
        var hud = Make("HUD").AddComponent<HUDManager>();
        foreach (var item in new[] { "mirror", "portal" })
        {
            // For "mirror" this makes a mirrorSlot object holding icon, mirrorCount and mirror.
            // These fill mirrorSlotGO, mirrorIcon, mirrorCountLabel and mirrorSlotBtn, and Host
            // reads the mirrorCount text by that name.
            var slot = Child(hud.gameObject, item + "Slot");
            Set(hud, item + "SlotGO", slot);
            Set(hud, item + "Icon", Image(slot, "icon", item));
            Set(hud, item + "CountLabel", Child(slot, item + "Count").AddComponent<TextMeshProUGUI>());
            Set(hud, item + "SlotBtn", Button(slot, item));
        }
        var shoot = Button(hud.gameObject, "shoot");
        Set(hud, "shootBtn", shoot);
        Set(hud, "shootBtnBg", shoot.gameObject.AddComponent<Image>());
        Set(hud, "shootBtnLabel", Child(shoot.gameObject, "shootLabel").AddComponent<TextMeshProUGUI>());
        Set(hud, "shootBtnIcon", Image(shoot.gameObject, "shootIcon", "target"));
        Set(hud, "shootSprite", new Sprite { name = "shoot" });
        Set(hud, "stopSprite", new Sprite { name = "stop" });
        Set(hud, "retryBtn", Button(hud.gameObject, "retry"));
        Set(hud, "optionsBtn", Button(hud.gameObject, "options"));
        var options = Child(hud.gameObject, "OptionsPanel");
        options.SetActive(false);
        Set(hud, "optionsPanel", options);
    }

    /// <summary>
    /// The object is parented without keeping its world position, and the position is set
    /// afterwards. The root stays at the origin, so world and local coordinates agree. A false
    /// active flag matters only once the root is switched on.
    /// </summary>
    static GameObject Make(string name, float x = 0f, float y = 0f, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.SetParent(_scene, false);
        g.transform.position = new Vector3(x, y, 0f);
        g.SetActive(active);
        return g;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent.transform, false);
        return g;
    }

    /// <summary>A grid cell's object on its layer, with a one-cell box collider.</summary>
    static GameObject Tile(string layer, int x, int y, bool active = true)
    {
        // Adding 0.5 puts the object at the cell's centre, so (7,5) becomes (7.5, 5.5). The layer
        // is named after the object, which is what blockedLayers matches for Wall and Door.
        var g = Make(layer, x + 0.5f, y + 0.5f, active);
        g.layer = LayerMask.NameToLayer(layer);
        g.AddComponent<BoxCollider2D>();
        return g;
    }

    static void Door(int x, int y, int requiredBounces)
    {
        var door = Tile("Door", x, y).AddComponent<Door>();
        Set(door, "requiredBounces", requiredBounces);
        Set(door, "dotSprite", new Sprite { name = "dot" });
    }

    static T Gun<T>(string name, int x, int y, string prefabField, GameObject prefab, Vector2 direction) where T : Component
    {
        var gun = Make(name, x + 0.5f, y + 0.5f).AddComponent<T>();
        Set(gun, prefabField, prefab);
        Set(gun, "shootDirection", direction);
        return gun;
    }

    static SpriteRenderer Art(GameObject g, string sprite)
    {
        var renderer = g.AddComponent<SpriteRenderer>();
        if (sprite != null) renderer.sprite = new Sprite { name = sprite };
        return renderer;
    }

    static Image Image(GameObject parent, string name, string sprite)
    {
        var image = Child(parent, name).AddComponent<Image>();
        image.sprite = new Sprite { name = sprite };
        return image;
    }

    static Button Button(GameObject parent, string name)
    {
        var g = Child(parent, name);
        // Only UIButtonSound is added here; the method returns whatever Button is on the object
        // after that call, or null if there is none.
        g.AddComponent<UIButtonSound>();
        return g.GetComponent<Button>();
    }

    /// <summary>Fills an Inspector field, private [SerializeField] ones too.</summary>
    static void Set(object component, string field, object value)
        => component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
}
