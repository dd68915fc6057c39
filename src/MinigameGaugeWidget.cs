using System;
using UnityEngine;

/// <summary>
/// Vertical gauge of the gauge mini-game: a cursor the player pushes up, an outer zone holding an
/// inner zone, a score multiplier bar, the score and the remaining time. The window content sets
/// the values; UpdateWidget shows them.
/// </summary>
public class MinigameGaugeWidget : Gfx2DComponent
{
  /// <summary>
  /// A zone of the gauge, from itemPos to itemPos + itemSize, in 0..1 of its parent.
  /// </summary>
  [Serializable]
  public class GaugeItem
  {
    [Tooltip("Rects below, on and above the zone; their vertical flex follows itemPos and itemSize")]
    public Gfx2DRect paddingLow;
    public Gfx2DRect item;
    public Gfx2DRect paddingHigh;
    [HideInInspector]
    public float itemPos;
    [HideInInspector]
    public float itemSize;

    public bool IsPointInItem(float value)
    {
      return value >= itemPos && value <= itemPos + itemSize;
    }

    /// <summary>
    /// Where value lies inside the zone, 0 at its bottom and 1 at its top; e.g. 0.5 in a zone
    /// from 0.4 of size 0.2 gives 0.5.
    /// </summary>
    public float NormalizeValueToItem(float value)
    {
      return itemSize > 0f ? (value - itemPos) / itemSize : 0f;
    }

    public void UpdateItem()
    {
      SetFlex(paddingLow, itemPos);
      SetFlex(item, itemSize);
      SetFlex(paddingHigh, 1f - itemPos - itemSize);
    }
  }

  /// <summary>
  /// Score multiplier with the progress towards the next one.
  /// </summary>
  [Serializable]
  public class MultiplierBar
  {
    public Gfx2DMesh_Text multiplierText;
    public Gfx2DRect fill;
    public Gfx2DRect emptyArea;
    [HideInInspector]
    public int multiplier = 1;
    [HideInInspector]
    public float progress;

    /// <summary>
    /// A full bar raises the multiplier and starts over; going below empty lowers it, never under
    /// 1. E.g. multiplier 3 at 0.4 with -1 gives multiplier 2 at 0.4.
    /// </summary>
    public void AddProgress(float increment)
    {
      progress += increment;
      while (progress >= 1f)
      {
        ++multiplier;
        progress -= 1f;
      }
      while (progress < 0f && multiplier > 1)
      {
        --multiplier;
        progress += 1f;
      }
      progress = Mathf.Max(progress, 0f);
    }

    public void UpdateBar()
    {
      SetFlex(fill, progress);
      SetFlex(emptyArea, 1f - progress);
      if (multiplierText != null)
        multiplierText.SetText("x" + multiplier);
    }
  }

  [Tooltip("Outer zone, in 0..1 of the gauge")]
  public GaugeItem gaugeItemLevel1;
  [Tooltip("Inner zone, in 0..1 of the outer zone")]
  public GaugeItem gaugeItemLevel2;
  public MultiplierBar multiplierBar;
  [Tooltip("Rects below and above the cursor; their vertical flex follows cursorPos")]
  public Gfx2DRect cursorPaddingLow;
  public Gfx2DRect cursorPaddingHigh;
  public Gfx2DMesh_Text scoreText;
  public Gfx2DMesh_Text timeText;

  [HideInInspector]
  public float cursorPos;
  [HideInInspector]
  public int score;
  /// <summary>
  /// Remaining whole seconds.
  /// </summary>
  [HideInInspector]
  public int time;

  /// <summary>
  /// Points count times the current multiplier, then the multiplier bar moves by multiIncrement.
  /// </summary>
  public void AddScore(int points, float multiIncrement)
  {
    score += points * multiplierBar.multiplier;
    multiplierBar.AddProgress(multiIncrement);
  }

  public void UpdateWidget()
  {
    gaugeItemLevel1.UpdateItem();
    gaugeItemLevel2.UpdateItem();
    multiplierBar.UpdateBar();
    // The cursor may pass the top by one boost; it is drawn at the top.
    float pos = Mathf.Clamp01(cursorPos);
    SetFlex(cursorPaddingLow, pos);
    SetFlex(cursorPaddingHigh, 1f - pos);
    if (scoreText != null)
      scoreText.SetText(score.ToString());
    if (timeText != null)
      timeText.SetText(Mathf.Max(time, 0).ToString());
    if (Rect2D != null)
      Rect2D.RefreshLayout(false);
  }

  /// <summary>
  /// Parts left unset in the prefab are skipped.
  /// </summary>
  static void SetFlex(Gfx2DRect rect, float value)
  {
    if (rect != null)
      rect.flexFactor.y = Mathf.Max(value, 0f);
  }
}
