/*
 * Tapping a hero opens the quest window filtered to that hero when it has hero quests.
 */
using UnityEngine;

public class InputHandler_Hero : InputHandler
{
    public override void OnTap()
    {
        HeroActor component = GetComponent<HeroActor>();
        if (QuestManager.Instance.HasHeroQuests(component.id.Value))
        {
            QuestManager.Instance.filterMode = QuestManager.FilterModeEnum._hero;
            QuestManager.Instance.currentHero = component;
            WindowManager.Instance.OpenWindow(QuestManager.Instance.questsWindowId.Value, 0);
        }
        else if ((bool)MainGameObject.Instance && (bool)MainGameObject.Instance.hudObject)
        {
            component.heroSelected = true;
            MainGameObject.Instance.hudObject.OnOpenHeroTasksWindow();
        }
    }
}
