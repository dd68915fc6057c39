/*
 * Turns a set of buttons into a quest category filter. Each button forwards clicks to its widget.
 * The widget flips that button's pressed state and redraws it. In single-selection mode it
 * unpresses the buttons of other categories, then it raises onChangeSelection. GetFilterCategories
 * then reads the pressed categories. Reset has to run before any click, because it is what assigns
 * each button's widget reference.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

public class QuestFilterButton : Gfx2DInputReceiverBase
{
    public Gfx2DMesh_Sprite bkgImage;

    public Gfx2DMesh_Sprite icon;

    public QuestCategoryEnum category;

    [System.NonSerialized]
    public QuestFilterWidget widget;

    [System.NonSerialized]
    public bool pressed;

    public override bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
    {
        if (inputType != Gfx2DInputTypeEnum.click)
        {
            return false;
        }

        widget.OnPressButton(this);

        // The method returns false even after handling the click.
        return false;
    }

    /// <summary>
    /// The button registers for every input type, and OnReceiveInput keeps only clicks.
    /// </summary>
    public override bool RegisteredForEvent(Gfx2DInputTypeEnum inputType)
    {
        return true;
    }
}

public class QuestFilterWidget : MonoBehaviour
{
    public Sprite normalButtonSprite;

    public Sprite pressedButtonSprite;

    public float normalAlpha;

    public float pressedAlpha;

    public List<QuestFilterButton> filterButtons;

    public bool multipleSelection;

    public UnityEvent onChangeSelection;

    public void UpdateButton(QuestFilterButton button)
    {
        button.bkgImage.SetSprite(button.pressed ? pressedButtonSprite : normalButtonSprite);
        button.icon.SetAlpha(button.pressed ? pressedAlpha : normalAlpha);
    }

    public void OnPressButton(QuestFilterButton button)
    {
        button.pressed = !button.pressed;
        UpdateButton(button);

        // Pressing a button that is already pressed unpresses it, so in single-selection mode the
        // selection can be left empty.
        if (multipleSelection == false)
        {
            for (int i = 0, n = filterButtons.Count; i < n; i++)
            {
                // Buttons are compared by category, so another button with the same category keeps
                // its state.
                if (filterButtons[i].category != button.category)
                {
                    filterButtons[i].pressed = false;
                    UpdateButton(filterButtons[i]);
                }
            }
        }

        // Listeners are invoked only after every affected button has been redrawn.
        onChangeSelection.Invoke();
    }

    public List<QuestCategoryEnum> GetFilterCategories()
    {
        // The list is empty when no button is pressed.
        List<QuestCategoryEnum> categories = new List<QuestCategoryEnum>();

        for (int i = 0, n = filterButtons.Count; i < n; i++)
        {
            if (filterButtons[i].pressed)
            {
                categories.Add(filterButtons[i].category);
            }
        }

        return categories;
    }

    public void Reset()
    {
        for (int i = 0, n = filterButtons.Count; i < n; i++)
        {
            filterButtons[i].widget = this;
            filterButtons[i].pressed = false;
            UpdateButton(filterButtons[i]);
        }
    }
}
