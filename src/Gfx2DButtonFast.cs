/*
 * Turns 2D input into button presses: OnReceiveInput calls OnPressButton only for the input type
 * that matches buttonPressMode, then invalidates that input channel. A press plays a sound,
 * switches the icon to the pressed look, notifies the tutorial system and fires onClick, then arms
 * a countdown that Update runs down before swapping back to the normal look. SetInteractive
 * applies the normal or disabled look and shows or hides the direct children. The flag it stores
 * gates both pressing and the timed release.
 */
using UnityEngine;
using UnityEngine.Events;

[ExecuteInEditMode]
public class  Gfx2DButtonFast : Gfx2DInputReceiverBase
{
	/// <summary>
	/// Reads the icon's current sprite, so a state with no sprite of its own leaves the sprite
	/// unchanged and only recolors it.
	/// </summary>
	private Sprite m_defaultSprite { get { return icon.GetSprite(); } }
	public float timeToRelease = 0.1f;

    [System.Serializable] public class ButtonState
    {
		public Sprite sprite;
		public Color color = Color.white;
		public ButtonState() { }
		public ButtonState(Color _color) { color = _color; }
    }

    [System.Serializable] public class StatesData
	{
		public ButtonState normal = new ButtonState(Color.white);
		public ButtonState pressed = new ButtonState(new Color(0.8f, 0.8f, 0.8f, 1.0f));
		public ButtonState disabled = new ButtonState(new Color(0.4f, 0.4f, 0.4f, 0.4f));
	}

	public enum ButtonPressMode { OnDown, OnUp, OnLongPress }

	public ButtonPressMode buttonPressMode;
	public Gfx2DMesh_Sprite icon;
	public StatesData buttonStates;
	public UnityEvent onClick;
	public string buttonId;

    public AudioEventIdEnum buttonDownSfx = null;
	public bool useCustomAudioIds = false;

	/// <summary>
	/// Seconds left until the normal look is restored; zero or below means no release is pending.
	/// </summary>
	private float timeCountdown = 0f;

	private bool m_bInteractive = true;

	private bool m_bShowChildren = true;

	public void SetData(Gfx2DWindowContent.WindowButton buttonData)
    {
		icon.SetSprite(buttonData.sprite);
		buttonId = buttonData.id;
    }

	private void Start()
	{
		// Start and SetInteractive both fall back to a Gfx2DMesh_Sprite on this object when no
		// icon was assigned.
		if (icon == null)
		{
			icon = GetComponent<Gfx2DMesh_Sprite>();
		}

		Rect2D.RefreshLayout();
	}

	protected override void OnEnable()
    {
        base.OnEnable();
    }

    public void SetInteractive(bool bInteractive, bool bShowChildren = true)
    {
		if (icon == null)
		{
			icon = GetComponent<Gfx2DMesh_Sprite>();
		}
		m_bInteractive = bInteractive;
		m_bShowChildren = bShowChildren;
		if (bInteractive)
		{
			icon.SetSprite(buttonStates.normal.sprite == null ? m_defaultSprite : buttonStates.normal.sprite);
			icon.SetColor(buttonStates.normal.color);
		}
		else
		{
			icon.SetSprite(buttonStates.disabled.sprite == null ? m_defaultSprite : buttonStates.disabled.sprite);
			icon.SetColor(buttonStates.disabled.color);
		}
		Transform t = transform;
		// Only direct children are toggled, not deeper descendants, following bShowChildren.
		for (int i = 0, l = t.childCount; i < l; ++i)
		{
			t.GetChild(i).gameObject.SetActive(m_bShowChildren);
		}
    }

	public void OnPressButton()
	{
		if (!m_bInteractive)
			return;
		string audioKey = buttonDownSfx.Value;
		// The shared default button-down sound replaces buttonDownSfx whenever an audio manager
		// asset exists, unless useCustomAudioIds is set.
		if (AudioManager.Instance.audioManagerAsset != null && !useCustomAudioIds)
		{
			audioKey = AudioManager.Instance.audioManagerAsset.sfxData.defaultSfx.buttonDown.Value;
		}
		AudioManager.Instance.OnEvent(audioKey);
		icon.SetSprite(buttonStates.pressed.sprite == null ? m_defaultSprite : buttonStates.pressed.sprite);
		icon.SetColor(buttonStates.pressed.color);
		TutorialManager.TriggerButtonPresset(gameObject);
		onClick.Invoke();
		// Update restores the normal look after timeToRelease (0.1 s by default), unless the
		// button was made non-interactive meanwhile.
		timeCountdown = timeToRelease;
	}

	public void ReleaseButton()
	{
		icon.SetSprite(buttonStates.normal.sprite == null ? m_defaultSprite : buttonStates.normal.sprite);
		icon.SetColor(buttonStates.normal.color);
	}

	public override bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
	{
		switch (inputType)
		{
			case Gfx2DInputTypeEnum.down:
				if (buttonPressMode == ButtonPressMode.OnDown)
				{
					OnPressButton();
					Gfx2DInputManager.Instance.InvalidateInput(inputChannel);
				}
				break;
			case Gfx2DInputTypeEnum.up:
				if (buttonPressMode == ButtonPressMode.OnUp)
				{
					OnPressButton();
					Gfx2DInputManager.Instance.InvalidateInput(inputChannel);
				}
				break;
			case Gfx2DInputTypeEnum.longPress:
				if (buttonPressMode == ButtonPressMode.OnLongPress)
				{
					OnPressButton();
					Gfx2DInputManager.Instance.InvalidateInput(inputChannel);
				}
				break;
		}
		
        // Returns false for every input type, whether or not a press happened.
        return false;
	}

	public override bool RegisteredForEvent(Gfx2DInputTypeEnum inputType)
	{
		// Registers for every input type; OnReceiveInput does the filtering by buttonPressMode.
		return true;
	}

	// Update is called once per frame
	void Update ()
	{
		if (timeCountdown > 0f)
		{
			// Counts down by frame time: at 60 fps, a 0.1 s timeToRelease runs out after six
			// frames.
			timeCountdown -= Time.deltaTime;
			if (timeCountdown <= 0f && m_bInteractive)
			{
				ReleaseButton();
			}
		}
	}
}
