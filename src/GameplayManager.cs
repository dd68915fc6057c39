using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Holds the gameplay managers and the player, and loads the map once every manager has been
/// initialised. The map's load ends with the signal that the loading screen waits for.
/// </summary>
public class GameplayManager : ManagerBase
{
	[Serializable]
	public class DefaultValues
	{
		/// <summary>
		/// Allows speeding up a building whose timer has not started yet.
		/// </summary>
		public bool outOfOrderSpeedUp;

		/// <summary>
		/// Seconds of waiting that one unit of the speed-up currency skips.
		/// </summary>
		public float speedUpSecondsPerUnit = 60f;
	}

	public BuildingManager buildingManager;
	public LevelManager levelManager;
	public MissionManager missionManager;
	public TutorialManager tutorialManager;
	public UnlockedManager unlockedManager;

	public Player player = new Player();
	public DefaultValues defaultValues = new DefaultValues();
	public CollectGashaAsset collectGashaAsset;
	public ProductAsset xpProduct;

	public MapIdEnum mapId;
	public WindowIdEnum levelUpWindowId;

	static GameplayManager ms_instance;
	public static GameplayManager Instance { get { return ms_instance; } }

	/// <summary>
	/// The first instance becomes the singleton; a later one destroys only this component.
	/// </summary>
	void Awake()
	{
		if (ms_instance == null)
		{
			ms_instance = this;
		}
		else if (ms_instance != this)
		{
			Destroy(this);
		}
	}

	void OnDestroy()
	{
		if (ms_instance == this)
		{
			ms_instance = null;
		}
	}

	/// <summary>
	/// Runs last, so every manager the map load reaches is ready.
	/// </summary>
	public override void OnPostInit()
	{
		StartCoroutine(LoadGame());
	}

	/// <summary>
	/// The lists kept in the database are read after LoadMap, which validates the database first.
	/// </summary>
	IEnumerator LoadGame()
	{
		yield return StartCoroutine(levelManager.LoadMap(mapId.Value));
		unlockedManager.OnLoadMap();
		missionManager.LoadMissions();
	}

	/// <summary>
	/// Waits up to BuildingManager.freeSpeedupTime seconds are free; past that the cost is the
	/// seconds over speedUpSecondsPerUnit times the multiplier, rounded up. Example: 90 s at 60 s
	/// per unit and multiplier 1 gives 2. A null currency means the default one.
	/// </summary>
	public static ProductAmount GetSpeedUpCost(ProductAsset currency, float seconds, float multiplier)
	{
		if (currency == null)
		{
			currency = Instance.GetSpeedUpCurrency();
		}

		float freeTime = (BuildingManager.Instance != null) ? BuildingManager.Instance.freeSpeedupTime : 0f;
		if (seconds <= freeTime)
		{
			return new ProductAmount(currency, 0);
		}

		return new ProductAmount(currency, Mathf.CeilToInt(seconds / Instance.defaultValues.speedUpSecondsPerUnit * multiplier));
	}

	/// <summary>
	/// Speed-ups are paid in the premium currency, the one missing goods are bought with.
	/// </summary>
	public ProductAsset GetSpeedUpCurrency()
	{
		return StorageManager.Instance.alternateCost;
	}
}
