using UnityEngine;

/// <summary>
/// One button of the building menu, made from a MenuButtonData. Its preset decides what it shows
/// besides its icon: nothing (Simple), a price (WithPrice) or a lock with a text, such as the
/// level needed (Locked). A pressed button tells the menu, which runs its action.
/// </summary>
public class BuildingMenuButton : Gfx2DButtonFast
{
    public enum PresetTypes
    {
        Simple,
        WithPrice,
        Locked
    }

    /// <summary>
    /// Gives the price text to show; asked every frame while the button is shown.
    /// </summary>
    public delegate string UpdateTextDelegate();

    public Gfx2DMesh_Sprite buttonIcon;
    public Gfx2DMesh_Sprite buttonBackground;
    public Gfx2DMesh_Sprite currency;
    public Gfx2DMesh_Text price;
    public Gfx2DMesh_Text text;
    public GameObject priceGroup;
    public GameObject timerGroup;
    public GameObject lockedGroup;

    [HideInInspector]
    public MenuButtonData data;
    [HideInInspector]
    public BuildingMenu menu;

    private PresetTypes m_preset = PresetTypes.Simple;
    private UpdateTextDelegate m_updateTextDelegate;

    public void Init(BuildingMenu buildingMenu, MenuButtonData buttonData)
    {
        menu = buildingMenu;
        ChangeButtonPreset(PresetTypes.Simple, buttonData);
    }

    /// <summary>
    /// Shows the button's data with the preset's parts; a locked button cannot be pressed.
    /// </summary>
    public void ChangeButtonPreset(PresetTypes preset, MenuButtonData buttonData, UpdateTextDelegate updateTextDelegate = null)
    {
        m_preset = preset;
        data = buttonData;
        m_updateTextDelegate = updateTextDelegate;

        // The button answers the tutorial under its data's tutorial id, as a tutorial page names it.
        TutorialItem tutorialItem = GetComponent<TutorialItem>();
        if (tutorialItem != null)
        {
            tutorialItem.Unregister();
            tutorialItem.itemId = buttonData.tutorialId;
            tutorialItem.RegisterItem(true);
        }

        Enable(true);
        ChangeButtonIcon(buttonData.sprite, buttonData.spriteColor);
        ChangeButtonBackground(buttonData.background);
    }

    /// <summary>
    /// Makes the button pressable or not; a locked button never is.
    /// </summary>
    public void Enable(bool bEnable)
    {
        // SetInteractive turns every child on, so the preset's parts are set after it.
        SetInteractive(bEnable && m_preset != PresetTypes.Locked, true);
        if (priceGroup != null)
        {
            priceGroup.SetActive(m_preset == PresetTypes.WithPrice);
        }
        if (timerGroup != null)
        {
            timerGroup.SetActive(false);
        }
        if (lockedGroup != null)
        {
            lockedGroup.SetActive(m_preset == PresetTypes.Locked);
        }
        if (text != null)
        {
            text.gameObject.SetActive(m_preset == PresetTypes.Locked);
        }
    }

    public void ChangeButtonIcon(Sprite sprite, Color color)
    {
        if (buttonIcon != null)
        {
            buttonIcon.SetSprite(sprite);
            buttonIcon.SetColor(color);
        }
    }

    /// <summary>
    /// A null background keeps the one the button has.
    /// </summary>
    public void ChangeButtonBackground(Sprite sprite)
    {
        if (buttonBackground != null && sprite != null)
        {
            buttonBackground.SetSprite(sprite);
        }
    }

    void Awake()
    {
        onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        if (menu != null)
        {
            menu.OnButtonPressed(this);
        }
    }

    void LateUpdate()
    {
        if (m_updateTextDelegate != null && price != null)
        {
            price.SetText(m_updateTextDelegate());
        }
    }
}
