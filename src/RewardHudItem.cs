/*
 * Animates one collected product icon with its amount from a start point to an end point over a
 * duration, shaped by animationCurve. Set starts the flight, Update advances it each frame, and on
 * arrival the item is handed back to the top bar and the amount is added to the storage display.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class RewardHudItem : Gfx2DComponent
{
	public Gfx2DMesh_Sprite		icon;
	public Gfx2DMesh_Text		text;

	public AnimationCurve		animationCurve;
	public UnityEvent			startEvent;

	float fProgress;
	float fTime;
	float fDuration;
	Vector2 startPoint;
	Vector2 endPoint;

	public ProductAmount currentProduct;

	[UnityLayerAtribute]
	public int defaultLayer;

	/// <summary>
	/// A layer of -1 selects defaultLayer; zOffset is applied even when left at -1.
	/// </summary>
	public void Set(ProductAmount productAmount, Vector2 _startPoint, Vector2 _endPoint, float duration = 0.5f, int layer = -1, int zOffset = -1)
	{
		gameObject.SetActive(true);

		currentProduct = productAmount;
		icon.SetSprite(productAmount.product.uiSprite);
		text.SetText(productAmount.amount.ToString());

		text.SetColors(productAmount.product.rewardTextEdgeColor, productAmount.product.rewardTextFillColor1, productAmount.product.rewardTextFillColor2);
		
		startPoint = _startPoint;
		endPoint = _endPoint;

		fProgress = 0.0f;
		fTime = Time.time;
		fDuration = duration;

		Gfx2DRect rect = GetComponent<Gfx2DRect>();
		if (rect != null)
		{
			rect.zOffset = zOffset;
			rect.UpdateZOffset();
		}

		if (layer != -1)
		{
			gameObject.SetLayer(layer, true);
		}
		else
		{
			gameObject.SetLayer(defaultLayer, true);
		}

		UpdateProgress();

		startEvent.Invoke();
		
		if(AudioManager.Instance != null)
		{
			// The product's collect sound is used unless it holds the default value, in which case
			// the shared default collect sound plays.
			string productsFX = productAmount.product.collectSfxId.Value != DynamicEnum<TEnumTypeAudioEventId>.DefaultValue ? productAmount.product.collectSfxId.Value : AudioManager.Instance.audioManagerAsset.sfxData.defaultSfx.collectProductId.Value;
			AudioManager.Instance.OnEvent(productsFX);
		}
	}

	void UpdateProgress()
	{
		float progress = animationCurve.Evaluate(fProgress);
		Vector2 current = Vector2.Lerp(startPoint, endPoint, progress);
		Rect2D.position = current;
		Rect2D.UpdateFromElement();
	}

	void Update()
	{
		if (Application.isPlaying)
		{
			// For example, started at 10 s with a duration of 0.5, the item at 10.25 s evaluates
			// the curve at 0.5. A zero duration fails this check at once, so nothing is divided by
			// zero.
			if (fTime + fDuration > Time.time)
			{
				fProgress = (Time.time - fTime) / fDuration;
				UpdateProgress();
			}
			else
			{
				// On arrival the storage display's counter gains this amount.
				MainGameObject.Instance.topBar.DisposeHudItem(this);
				MainGameObject.Instance.hudObject.storageDisplay.OnReceive(currentProduct.amount);
			}
		}
	}
}
