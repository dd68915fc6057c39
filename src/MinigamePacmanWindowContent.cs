/*
 * Runs a timed gauge minigame. Each frame Update reads a height, either from an asset curve over
 * elapsed time or from a reference object's y position. It feeds that height to UpdateWidget,
 * which moves two nested gauge items and lets the player cursor sink. OnAction pushes the cursor
 * up. OnTick, driven by an animation event, scores by where the cursor sits relative to the two
 * items. Timing rests on minigameStartTime: zero means not running. OnOpenComplete starts the
 * clock, and the end-of-game branch and OnClose reset it.
 */
using UnityEngine;

public class MinigamePacmanWindowContent : NWPWindowContent
{
  public MinigameGaugeWidget widget;
  public MinigameBuilding minigameBuilding;

  public float gaugeSizeLevel1 = 0.3f;
  public float gaugeSizeLevel2 = 0.3f;
  public float maxDropSpeed = 0.02f;
  public float cursorBoost = 0.05f;
  public float cursorDropFactor = 2f;

  public int scoreGreen = 10;
  public float greenMultiIncrement = 0.2f;
  public UnityEngine.Color greenColor;

  public int scoreBlue = 5;
  public float blueMultiIncrement = 0f;
  public UnityEngine.Color blueColor;

  public int scoreRed = 1;
  public float redMultiIncrement = -1f;
  public UnityEngine.Color redColor;
    
  public Gfx2DMesh_Sprite cursorHighlight;

  private float oldY;

  public float minDelta;
  public float maxDelta;

  private float minigameStartTime;

  private float minHeight;
  private float maxHeight;

  /// <summary>
  /// Finds the lowest and highest key values of the curve; with no keys both become 0.
  /// </summary>
  private void SetMinMax(AnimationCurve curve)
  {
    minHeight = maxHeight = curve.keys.Length > 0 ? curve.keys[0].value : 0;
    for (int i = curve.keys.Length - 1; i >= 1; i--)
    {
      minHeight = Mathf.Min(minHeight, curve.keys[i].value);
      maxHeight = Mathf.Max(maxHeight, curve.keys[i].value);
    }
  }

  /// <summary>
  /// Copies all tuning from the building's minigame asset, so the serialized defaults above are
  /// overwritten on each open.
  /// </summary>
  public override void OnOpen()
  {
    minigameStartTime = 0f;
    minigameBuilding = WindowManager.currentBuilding.model.GetComponent<MinigameBuilding>();

    if (minigameBuilding.minigameAsset.useCurve)
    {
      SetMinMax(minigameBuilding.minigameAsset.curve);
    }
    else
    {
      minHeight = minigameBuilding.minHeight;
      maxHeight = minigameBuilding.maxHeight;
    }

    gaugeSizeLevel1 = minigameBuilding.minigameAsset.gaugeSizeLevel1;
    gaugeSizeLevel2 = minigameBuilding.minigameAsset.gaugeSizeLevel2;
    maxDropSpeed = minigameBuilding.minigameAsset.maxDropSpeed;
    minDelta = minigameBuilding.minigameAsset.minDelta;
    maxDelta = minigameBuilding.minigameAsset.maxDelta;
    cursorBoost = minigameBuilding.minigameAsset.cursorBoost;
    cursorDropFactor = minigameBuilding.minigameAsset.cursorDropFactor;
    scoreGreen = minigameBuilding.minigameAsset.scoreGreen;
    greenMultiIncrement = minigameBuilding.minigameAsset.greenMultiIncrement;
    greenColor = minigameBuilding.minigameAsset.greenColor;
    scoreBlue = minigameBuilding.minigameAsset.scoreBlue;
    blueMultiIncrement = minigameBuilding.minigameAsset.blueMultiIncrement;
    blueColor = minigameBuilding.minigameAsset.blueColor;
    scoreRed = minigameBuilding.minigameAsset.scoreRed;
    redMultiIncrement = minigameBuilding.minigameAsset.redMultiIncrement;
    redColor = minigameBuilding.minigameAsset.redColor;
    minigameBuilding.OnStartMinigame();

    if (minigameBuilding.minigameAsset.useCurve)
    {
      // oldY is seeded with the starting height so the first speed computed in UpdateWidget is not
      // measured from an unrelated value.
      oldY = minigameBuilding.minigameAsset.curve.Evaluate(0);
    }
    else
    {
      oldY = minigameBuilding.referenceObject.transform.localPosition.y;
    }
    widget.gaugeItemLevel1.itemSize = gaugeSizeLevel1;
    // Centres each item: size 0.3 gives position 0.35, so the item spans 0.35 to 0.65.
    widget.gaugeItemLevel1.itemPos = 0.5f * (1f - gaugeSizeLevel1);
    widget.gaugeItemLevel2.itemSize = gaugeSizeLevel2;
    widget.gaugeItemLevel2.itemPos = 0.5f * (1f - gaugeSizeLevel2);
    widget.multiplierBar.multiplier = 1;
    widget.multiplierBar.progress = 0f;
    widget.score = 0;

    widget.UpdateWidget();
  }

  public override void OnOpenComplete()
  {
    // Starting the clock only here keeps Update idle during the opening transition.
    minigameStartTime = Time.time;
  }

  public override void OnClose()
  {
    // Clearing the building also makes Update return early until the next OnOpen.
    minigameBuilding.OnEndMinigame();
    minigameBuilding = null;
    minigameStartTime = 0f;
  }
    
  public void UpdateWidget(float fVal)
  {
    // compute speed
    float fDelta = (fVal - oldY) / Time.deltaTime;
    minDelta = Mathf.Min(minDelta, fDelta);
    maxDelta = Mathf.Max(maxDelta, fDelta);

    float fItemPos;
    float fItemValue;

    // explicit movement
    fItemPos = (fVal - minHeight) / (maxHeight - minHeight);
    fItemValue = fItemPos * (1f - gaugeSizeLevel1);
    // The item may rise freely but fall at most maxDropSpeed per second: with position 0.5, target
    // 0.3, speed 0.02 and a 0.5 s frame, it only drops to 0.49.
    if (widget.gaugeItemLevel1.itemPos - fItemValue > (maxDropSpeed * Time.deltaTime))
    {
      fItemValue = widget.gaugeItemLevel1.itemPos - maxDropSpeed * Time.deltaTime;
    }
    widget.gaugeItemLevel1.itemPos = fItemValue;

    if (minigameBuilding.minigameAsset.useCurve)
    {
      float min = minigameBuilding.minigameAsset.curve2.keys[0].time;
      float max = minigameBuilding.minigameAsset.curve2.keys[minigameBuilding.minigameAsset.curve2.keys.Length - 1].time;

      // Maps elapsed time 0..minigameLength onto a span of curve2 time as wide as its
      // first-to-last key range.
      float evalTime = ((Time.time - minigameStartTime) * (max - min)) / minigameBuilding.minigameAsset.minigameLength;
      fItemPos = minigameBuilding.minigameAsset.curve2.Evaluate(evalTime);
    }
    else
    {
      // Without a curve, the current speed is placed within the observed speed range; while that
      // range is under 0.001 the item sits at the middle (0.5).
      fItemPos = ((maxDelta - minDelta) > 0.001f ? (fDelta - minDelta) / (maxDelta - minDelta) : 0.5f);
    }

    widget.gaugeItemLevel2.itemPos = fItemPos * (1f - gaugeSizeLevel2);

    // cursor movement
    widget.cursorPos = Mathf.Max(widget.cursorPos - (maxDropSpeed * cursorDropFactor) * Time.deltaTime, 0);

    widget.UpdateWidget();

    // Stored last so the next frame's speed is measured against this frame's height.
    oldY = fVal;
  }

  public void OnOkDelegate()
  {
    WindowManager.Instance.CloseWindow();
  }

  public void Update()
  {
    if (minigameStartTime <= 0f)
    {
      return;
    }
    if (minigameBuilding == null)
    {
      return;
    }

    float value = 0f;
    if (minigameBuilding.minigameAsset.useCurve)
    {
      float min = minigameBuilding.minigameAsset.curve.keys[0].time;
      float max = minigameBuilding.minigameAsset.curve.keys[minigameBuilding.minigameAsset.curve.keys.Length - 1].time;

      float evalTime = ((Time.time - minigameStartTime) * (max - min)) / minigameBuilding.minigameAsset.minigameLength;
      value = minigameBuilding.minigameAsset.curve.Evaluate(evalTime);
    }
    else
    {
      value = minigameBuilding.referenceObject.transform.localPosition.y;
    }

    // Remaining time rounded up: length 30 with 12.4 s elapsed shows 18.
    widget.time = Mathf.CeilToInt(minigameBuilding.minigameAsset.minigameLength - (Time.time - minigameStartTime));
    UpdateWidget(value);

    if (minigameStartTime + minigameBuilding.minigameAsset.minigameLength <= Time.time)
    {
      // Zeroing the start time first stops Update on later frames, so the reward is stored once.
      minigameStartTime = 0f;

      // Reward is score times conversion rate, rounded down: score 57 at rate 0.5 gives 28.
      ProductAmount reward = new ProductAmount(minigameBuilding.minigameAsset.rewardProduct, Mathf.FloorToInt(widget.score * minigameBuilding.minigameAsset.conversionRate));
      StorageManager.Instance.StoreProduct(reward, false);
      WindowManager.Instance.messageBox.ShowMessageDefault(new MessageBox.OnBtnDelegate(OnOkDelegate), null, null, "You Won", "", 0f);

    }
  }

  public void OnAction()
  {
    // The cursor is clamped before the boost, so it can end slightly above 1 (1 + 0.05 = 1.05)
    // until it sinks.
    widget.cursorPos = Mathf.Clamp01(widget.cursorPos) + cursorBoost;
    widget.UpdateWidget();
  }

  public void OnTick()
  {
    // Green needs the cursor inside the outer item and, measured within that item, inside the
    // inner item; blue is inside the outer item only; red is outside both.
    if (widget.gaugeItemLevel1.IsPointInItem(widget.cursorPos))
    {
      float inBarPos = widget.gaugeItemLevel1.NormalizeValueToItem(widget.cursorPos);
      if (widget.gaugeItemLevel2.IsPointInItem(inBarPos))
      {
        widget.AddScore(scoreGreen, greenMultiIncrement);
        cursorHighlight.SetColor(greenColor);
      }
      else
      {
        widget.AddScore(scoreBlue, blueMultiIncrement);
        cursorHighlight.SetColor(blueColor);
      }
    }
    else
    {
      widget.AddScore(scoreRed, redMultiIncrement);
      cursorHighlight.SetColor(redColor);
    }

    widget.UpdateWidget();
  }
}
