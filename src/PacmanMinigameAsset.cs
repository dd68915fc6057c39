using UnityEngine;

/// <summary>
/// Tuning of one gauge mini-game played on a MinigameBuilding: zone sizes, cursor speeds, scores
/// per zone, the height curves and the reward.
/// </summary>
[CreateAssetMenu(fileName = "PacmanMinigameAsset", menuName = "MiniGames/PacmanMinigameAsset")]
public class PacmanMinigameAsset : ScriptableObject
{
  [Header("Gauge")]
  [Tooltip("Size of the outer zone, as a fraction of the gauge")]
  public float gaugeSizeLevel1 = 0.3f;
  /// <summary>
  /// With both defaults at 0.3, the inner zone spans 0.3 × 0.3 = 0.09 of the gauge.
  /// </summary>
  [Tooltip("Size of the inner zone, as a fraction of the outer zone")]
  public float gaugeSizeLevel2 = 0.3f;
  [Tooltip("Fastest fall of the outer zone, in gauge lengths per second")]
  public float maxDropSpeed = 0.02f;
  public float cursorBoost = 0.05f;
  public float cursorDropFactor = 2f;
  [Tooltip("Starting speed range of the reference object; widened as faster speeds are seen")]
  public float minDelta;
  public float maxDelta;

  [Header("Scores")]
  public int scoreGreen = 10;
  public float greenMultiIncrement = 0.2f;
  public Color greenColor = Color.green;
  public int scoreBlue = 5;
  public float blueMultiIncrement;
  public Color blueColor = Color.blue;
  public int scoreRed = 1;
  public float redMultiIncrement = -1f;
  public Color redColor = Color.red;

  [Header("Movement")]
  [Tooltip("With useCurve the heights come from curve and the inner zone from curve2, both stretched over minigameLength; else from the building's reference object")]
  public bool useCurve;
  public AnimationCurve curve;
  public AnimationCurve curve2;
  [Tooltip("Time in seconds")]
  public float minigameLength = 30f;

  [Header("Reward")]
  public ProductAsset rewardProduct;
  [Tooltip("Reward units per point, rounded down")]
  public float conversionRate = 1f;
}
