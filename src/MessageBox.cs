/*
 * Shows a modal dialog whose body is one of several preset content panels, picked by a
 * MessageActionType and filled from a MessageBoxData. ShowMessage looks up the preset, falling
 * back to Default, and gets its panel from MarkContent, which creates it on first use and hides
 * every other panel. It then fills any empty title, message, button text, icon or icon colour from
 * the preset, sizes the layouts and passes the data to the panel's Init. The three button
 * delegates are stored on each show and run by OnOk, OnYes, OnNo and OnCancel after the box hides
 * itself. An optional input delay keeps the buttons non-interactive until Update sees that it has
 * passed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MessageBox : MonoBehaviour
{
	[Serializable]
	public class IconData
	{
		public IconType iconType;

		public Sprite sprite;
	}

	[Serializable]
	public class BtnData
	{
		public MessageBox.MessageActionType type;

		public MessageBoxContent prefab;

		/// <summary>
		/// ShowMessage copies y into verticalLayout's minimum height and x into horizontalLayout's
		/// minimum width.
		/// </summary>
		public Vector2 size = new Vector2(640f, 480f);

		public string defaultTitle;

		public string defaultMessage;

		public string defaultButtonText;

		public string defaultPopulationRequiredText;

		/// <summary>
		/// Created by MarkContent the first time this preset is shown, then reused on every later
		/// show.
		/// </summary>
		[NonSerialized]
		public MessageBoxContent instance;

		public Color spriteColor = Color.white;

		public Sprite defaultIcon;
	}

	public class MessageBoxData
	{
		public delegate int SpeedUpFunction();

		public delegate ProductAmount SpeedUpCostFunction();

		public string message;

		public string title;

		public List<ProductAmount> productList;

		public ProductAmount buttonProduct;

		public List<string> messageParams = new List<string>();

		public BuildingInstance building;

		public IBuildingComponent_SpeedUp speedUpClient;

		public DroneAction droneAction;

		public Color iconColor = Color.white;

		public BuildingComponent_ProdAdvanced advanceProduction;

		public WorkshopOrderListItem workshopOrder;

		public int productIndex;

		public Sprite icon;

		public string buttonText;

		public HeroActor heroActor;

		public Vehicle vehicle;

		public int vehicleIndex;

		public int speedUpMultiplier = 1;

		public SupplyManager supplyManager;

		public ProductAsset productAsset;

		public SpeedUpFunction remainingTimeFunction;

		public SpeedUpCostFunction speedUpCostFunction;

		public MessageBoxData()
		{
		}

		public MessageBoxData(string message)
		{
			this.message = message;
		}

		public MessageBoxData(string message, string title)
		{
			this.message = message;
			this.title = title;
		}

		/// <summary>
		/// With setOnButton only the first element becomes buttonProduct, so an empty list throws
		/// here. Otherwise a new list is built, so later changes to the caller's list don't reach
		/// this data.
		/// </summary>
		public MessageBoxData(List<ProductAmount> productList, bool setOnButton = false)
		{
			if (setOnButton)
			{
				buttonProduct = productList[0];
			}
			else
			{
				this.productList = new List<ProductAmount>(productList);
			}
		}

		public MessageBoxData(string message, string title, List<ProductAmount> productList)
		{
			this.message = message;
			this.title = title;
			this.productList = new List<ProductAmount>(productList);
		}

		/// <summary>
		/// When not put on the button, a new ProductAmount is built from the argument's product and
		/// amount, so the stored entry is a separate object.
		/// </summary>
		public MessageBoxData(ProductAmount productList, bool setOnButton = false)
		{
			if (setOnButton)
			{
				buttonProduct = productList;
				return;
			}
			this.productList = new List<ProductAmount>();
			this.productList.Add(new ProductAmount(productList.product, productList.amount));
		}

		public MessageBoxData(string message, string title, ProductAmount productList)
		{
			this.message = message;
			this.title = title;
			this.productList = new List<ProductAmount>();
			this.productList.Add(new ProductAmount(productList.product, productList.amount));
		}
	}

	public enum IconType
	{
		info,
		question,
		warning,
		error
	}

	public enum MessageActionType
	{
		Default,
		InsufficientResources,
		ConfirmSell,
		SpeedUp,
		StorageFull,
		ConfirmAction,
		UpgradeStorage,
		AlternateCost,
		CurrierBuySlot,
		CurrierSlotLocked,
		CurrierEmpty,
		ActionLocked,
		RequiredProducts
	}

	public delegate void OnBtnDelegate();

	public OnBtnDelegate m_btnDelegateOkYes;

	public OnBtnDelegate m_btnDelegateNo;

	public OnBtnDelegate m_btnDelegateCancel;

	public Gfx2DRect verticalLayout;

	public Gfx2DRect horizontalLayout;

	public Gfx2DRect contentHolder;

	private float startTime;

	private float delay;

	private MessageBoxContent currentContent;

	public void Awake()
	{
		base.gameObject.SetActive(value: false);
	}

	public void OnClose()
	{
		base.gameObject.SetActive(value: false);
		MainGameObject.Instance.messageBoxCamera.gameObject.SetActive(value: true);
	}

	/// <summary>
	/// The box is hidden before the callback runs, so a callback that opens another message box is
	/// not undone by this hide.
	/// </summary>
	public void OnOk()
	{
		OnClose();
		if (m_btnDelegateOkYes != null)
		{
			m_btnDelegateOkYes();
		}
	}

	public void OnYes()
	{
		OnClose();
		if (m_btnDelegateOkYes != null)
		{
			m_btnDelegateOkYes();
		}
	}

	public void OnNo()
	{
		OnClose();
		if (m_btnDelegateNo != null)
		{
			m_btnDelegateNo();
		}
	}

	public void OnCancel()
	{
		OnClose();
		if (m_btnDelegateCancel != null)
		{
			m_btnDelegateCancel();
		}
	}

	public void ShowMessageByAction(MessageActionType action, MessageBoxData data = null, OnBtnDelegate btnDelegateYes = null, OnBtnDelegate btnDelegateNo = null, OnBtnDelegate btnDelegateCancel = null, float inputDelay = 0f)
	{
		// A null data becomes a fresh MessageBoxData, so ShowMessage can read its fields without
		// null checks.
		ShowMessage(action, data ?? new MessageBoxData(), btnDelegateYes, btnDelegateNo, btnDelegateCancel, inputDelay);
	}

	public void ShowMessageDefault(OnBtnDelegate btnDelegateYes, OnBtnDelegate btnDelegateNo = null, OnBtnDelegate btnDelegateCancel = null, string message = "", string title = "", float inputDelay = 0f)
	{
		ShowMessage(MessageActionType.Default, new MessageBoxData(message, title), btnDelegateYes, btnDelegateNo, btnDelegateCancel, inputDelay);
	}

	public void ShowMessage(MessageActionType action, MessageBoxData data, OnBtnDelegate btnDelegateOkYes, OnBtnDelegate btnDelegateNo, OnBtnDelegate btnDelegateCancel, float inputDelay = 0f)
	{
		MainGameObject.Instance.messageBoxCamera.gameObject.SetActive(value: true);
		BtnData presetData = WindowManager.Instance.messageBoxSettings.GetPresetData(action);
		if (presetData == null)
		{
			presetData = WindowManager.Instance.messageBoxSettings.GetPresetData(MessageActionType.Default);
		}
		MessageBoxContent messageBoxContent = MarkContent(presetData);
		// If any listed product has the population currency's id, the message becomes the preset's
		// population text. This overrides a caller's message, and if that text is empty the
		// default-message step below replaces it again.
		if (data.productList != null && data.productList.Count > 0 && data.productList.Find((ProductAmount x) => x.product.id == StorageManager.Instance.builderAsset.populationCurrencyProduct.id) != null)
		{
			data.message = presetData.defaultPopulationRequiredText;
		}
		// Reached when not even the Default preset gives a panel. The camera activated above stays
		// on.
		if ((UnityEngine.Object)messageBoxContent == (UnityEngine.Object)null)
		{
			Debug.LogWarning("Content for type " + action.ToString() + " not found or not properly set!");
			return;
		}
		if (string.IsNullOrEmpty(data.title))
		{
			data.title = presetData.defaultTitle;
		}
		if (string.IsNullOrEmpty(data.message))
		{
			data.message = presetData.defaultMessage;
		}
		// Placeholders are filled after the defaults, so a preset's default message can hold them.
		// For example "Need {0}" with params ["5"] gives "Need 5".
		if (data.messageParams.Count > 0)
		{
			data.message = string.Format(data.message, data.messageParams.ToArray());
		}
		if (string.IsNullOrEmpty(data.buttonText))
		{
			data.buttonText = presetData.defaultButtonText;
		}
		// Unity's bool conversion counts a null or destroyed sprite as missing.
		if (!data.icon)
		{
			data.icon = presetData.defaultIcon;
		}
		// White is the field's default and is read as unset. A caller who explicitly asks for
		// white gets the preset's spriteColor instead.
		if (data.iconColor == Color.white)
		{
			data.iconColor = presetData.spriteColor;
		}
		base.gameObject.SetActive(value: true);
		messageBoxContent.gameObject.SetActive(value: true);
		verticalLayout.minSize.y = presetData.size.y;
		horizontalLayout.minSize.x = presetData.size.x;
		m_btnDelegateOkYes = btnDelegateOkYes;
		m_btnDelegateNo = btnDelegateNo;
		m_btnDelegateCancel = btnDelegateCancel;
		GetComponent<Gfx2DRect>().RefreshLayout();
		startTime = Time.time;
		delay = inputDelay;
		currentContent = messageBoxContent;
		// currentContent must be set first, because EnableButtons walks its buttonList. Example:
		// inputDelay 0.5 at time 10 disables the buttons until the first frame where Time.time is
		// at least 10.5.
		EnableButtons(!(delay > 0f));
		messageBoxContent.Init(data);
	}

	/// <summary>
	/// Returns the preset's panel, instantiating it under contentHolder and linking it back to this
	/// box on first use, or null for a null preset.
	/// </summary>
	private MessageBoxContent MarkContent(BtnData content)
	{
		if (content == null)
		{
			return null;
		}
		if ((UnityEngine.Object)content.instance == (UnityEngine.Object)null)
		{
			content.instance = UnityEngine.Object.Instantiate(content.prefab);
			content.instance.GetComponent<Gfx2DRect>().SetParent(contentHolder);
			content.instance.messageBox = this;
		}
		// Only presets that have been shown before have an instance. Of these, only the chosen one
		// stays active.
		foreach (BtnData preset in WindowManager.Instance.messageBoxSettings.presetList)
		{
			if ((UnityEngine.Object)preset.instance != (UnityEngine.Object)null)
			{
				bool active = preset == content;
				preset.instance.gameObject.SetActive(active);
			}
		}
		return content.instance;
	}

	private void EnableButtons(bool bEnable)
	{
		foreach (Gfx2DButton button in currentContent.buttonList)
		{
			button.SetInteractive(bEnable, bEnable);
		}
	}

	public void OnEnable()
	{
		// Unity's bool conversion skips this when MainGameObject.Instance is null or destroyed.
		if ((bool)MainGameObject.Instance)
		{
			MainGameObject.Instance.messageBoxCamera.gameObject.SetActive(value: true);
		}
	}

	public void OnDisable()
	{
	}

	private void Update()
	{
		if (delay > 0f && startTime + delay <= Time.time)
		{
			// Clearing delay makes the buttons re-enable only once per show.
			delay = 0f;
			EnableButtons(bEnable: true);
		}
	}
}
