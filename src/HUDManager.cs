/*
 * Keeps the HUD in step with shared game state during play. The slot buttons choose what
 * PlacementManager will place next. The shoot and retry buttons forward to GameManager, and the
 * options button toggles a panel. Count labels show what Inventory has left and refresh on its
 * OnChanged event. The shoot button's label and icon are polled from GameManager's state every
 * frame. Listeners are added in OnEnable and taken off in OnDisable. Because ExecuteAlways also
 * runs these methods in edit mode, each one first returns unless the application is playing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[ExecuteAlways]
public class HUDManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by the first instance during play; any later instance destroys its own
    /// GameObject instead.
    /// </summary>
    public static HUDManager Instance { get; private set; }

    // --- Inspector: Mirror Slot (key 1) ---
    [Header("Mirror Slot (key 1)")]
    [SerializeField] private GameObject mirrorSlotGO;   // ẩn khi maxMirrors = 0 (src)
    [SerializeField] private Image mirrorIcon;          // hiện khi maxMirrors > 0
    [SerializeField] private TMP_Text mirrorCountLabel;
    [SerializeField] private Button mirrorSlotBtn;      // gắn onClick → chọn Mirror

    // --- Inspector: Portal Slot (key 2) ---
    [Header("Portal Slot (key 2)")]
    [SerializeField] private GameObject portalSlotGO;
    [SerializeField] private Image portalIcon;
    [SerializeField] private TMP_Text portalCountLabel;
    [SerializeField] private Button portalSlotBtn;      // gắn onClick → chọn Portal

    // --- Inspector: Buttons ---
    [Header("Shoot Button")]
    [SerializeField] private Button shootBtn;
    [SerializeField] private Image shootBtnBg;
    [SerializeField] private TMP_Text shootBtnLabel;
    [SerializeField] private Image shootBtnIcon;
    [SerializeField] private Sprite shootSprite;
    [SerializeField] private Sprite stopSprite;

    [Header("Right Buttons")]
    [SerializeField] private Button retryBtn;
    [SerializeField] private Button optionsBtn;

    // --- Inspector: Panels ---
    [Header("Options Panel (tuỳ chọn)")]
    [SerializeField] private GameObject optionsPanel;

    // --- Lifecycle ---
    private void Awake()
    {
        // Without this return, an edit-mode run of Awake would claim Instance.
        if (!Application.isPlaying) return;
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
    }

    private void OnEnable()
    {
        if (!Application.isPlaying) return;
        // If Inventory.Instance is still null here, no subscription is made and the labels are
        // only filled once, by Start.
        if (Inventory.Instance != null)
            Inventory.Instance.OnChanged += RefreshCounts;

        if (mirrorSlotBtn != null)
            mirrorSlotBtn.onClick.AddListener(() => SelectItem(PlacementManager.PlaceItem.Mirror));

        if (portalSlotBtn != null)
            portalSlotBtn.onClick.AddListener(() => SelectItem(PlacementManager.PlaceItem.Portal));

        if (shootBtn != null)
            shootBtn.onClick.AddListener(HandleShoot);

        if (retryBtn != null)
            retryBtn.onClick.AddListener(HandleRetry);

        if (optionsBtn != null)
            optionsBtn.onClick.AddListener(HandleOptions);
    }

    private void OnDisable()
    {
        if (!Application.isPlaying) return;
        if (Inventory.Instance != null)
            Inventory.Instance.OnChanged -= RefreshCounts;

        // The slot buttons use lambdas with no stored reference, so RemoveListener cannot target
        // them and RemoveAllListeners clears them instead.
        if (mirrorSlotBtn != null) mirrorSlotBtn.onClick.RemoveAllListeners();
        if (portalSlotBtn != null) portalSlotBtn.onClick.RemoveAllListeners();
        if (shootBtn != null) shootBtn.onClick.RemoveListener(HandleShoot);
        if (retryBtn != null) retryBtn.onClick.RemoveListener(HandleRetry);
        if (optionsBtn != null) optionsBtn.onClick.RemoveListener(HandleOptions);
    }

    private void Start()
    {
        if (!Application.isPlaying) return;
        if (Inventory.Instance != null)
        {
            // A slot is shown only when the inventory allows at least one of that item; with a max
            // of 0 it is hidden.
            if (mirrorSlotGO != null) mirrorSlotGO.SetActive(Inventory.Instance.maxMirrors > 0);
            if (portalSlotGO != null) portalSlotGO.SetActive(Inventory.Instance.maxPortals > 0);
        }
        // OnChanged only fires on later changes, so the labels are filled once here.
        RefreshCounts();
        RefreshShootButton();
        StartCoroutine(ForceRebuildNextFrame());
    }

    // Force rebuild qua frame để HLG kịp compute & SizeFitter co về preferred size đúng (bỏ extra width)
    private IEnumerator ForceRebuildNextFrame()
    {
        yield return null;
        // Unity's overloaded equality makes this true if the component was destroyed during the
        // frame waited, so the rebuild is skipped.
        if (this == null) yield break;
        Canvas.ForceUpdateCanvases();
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
    }

    private void Update()
    {
        if (!Application.isPlaying) return;
        // Polling means any change of GameManager state shows on the button within one frame.
        RefreshShootButton();
    }

    // --- UI Refresh ---
    private void RefreshCounts()
    {
        if (Inventory.Instance == null) return;
        if (mirrorCountLabel != null)
            mirrorCountLabel.text = Inventory.Instance.MirrorsLeft.ToString();
        if (portalCountLabel != null)
            portalCountLabel.text = Inventory.Instance.PortalsLeft.ToString();
    }

    private void RefreshShootButton()
    {
        if (GameManager.Instance == null) return;
        var state = GameManager.Instance.State;
        // Only the two shooting states show Stop; every other state shows Shoot.
        bool isStop = state == GameManager.GameState.Shooting
                   || state == GameManager.GameState.LaserShooting;

        if (shootBtnLabel != null) shootBtnLabel.text = isStop ? "Stop" : "Shoot";
        if (shootBtnIcon != null) shootBtnIcon.sprite = isStop ? stopSprite : shootSprite;
    }

    // --- Handlers ---
    private void HandleShoot() => GameManager.Instance?.TriggerSpaceAction();
    private void HandleRetry() => GameManager.Instance?.Retry();
    private void SelectItem(PlacementManager.PlaceItem item)
        => PlacementManager.Instance?.SelectItem(item);

    private void HandleOptions()
    {
        // Each click flips the panel's active state, so one button both opens and closes it.
        if (optionsPanel != null) optionsPanel.SetActive(!optionsPanel.activeSelf);
    }
}
