using UnityEngine;
using UnityEngine.UI;



public class PlayerNamePlate : MonoBehaviour
{
	public Gfx2DMesh_Text		playerLevel;
	public UIProgressBar		xpProgressBar;
	public int playerLevelValue { get; set; }
	public int playerXPValue { get; set; }

	/// <summary>
	/// A value of -1 marks the plate as never refreshed.
	/// </summary>
	void Awake()
	{
		playerXPValue = -1;
		playerLevelValue = -1;
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
	}

	/// <summary>
	/// Refreshes whenever the shown level or XP is not the player's: at the start (the save is
	/// loaded after the HUD is made, and the load raises no event), after each XP gain and each
	/// level-up.
	/// </summary>
	void Update()
	{
		Player playerController = GameplayManager.Instance.player;
		if (playerLevelValue != playerController.CurrentLevel || playerXPValue != playerController.CurrentXP)
		{
			RefreshValues();
		}
	}

	/// <summary>
	/// The bar spans the current level's XP range. For example, with min 100, max 250 and XP 175 it
	/// is half full.
	/// </summary>
	public void RefreshValues()
	{
		Player playerController = GameplayManager.Instance.player;

		playerLevelValue = playerController.CurrentLevel;
		playerXPValue = playerController.CurrentXP;

		int currLevelMinXp = playerController.LevelMinXP;
		int currLevelMaxXp = playerController.LevelMaxXP;
		xpProgressBar.minValue = currLevelMinXp;
		xpProgressBar.maxValue = currLevelMaxXp;
		xpProgressBar.SetValue(playerXPValue);

		playerLevel.SetText(playerLevelValue.ToString());
	}
}
