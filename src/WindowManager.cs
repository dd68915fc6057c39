using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows window contents by window id in the one Gfx2DWindow, keeps the stack of contents opened
/// on top of each other, and holds the message box with its presets and the tooltip widgets.
/// </summary>
public class WindowManager : ManagerBase
{
	[Serializable]
	public class WindowData
	{
		public WindowIdEnum windowId;

		public Gfx2DWindowContent prefab;

		/// <summary>
		/// Runtime-only: the prefab is instantiated on the first open and reused after that.
		/// </summary>
		[NonSerialized]
		public Gfx2DWindowContent instance;
	}

	/// <summary>
	/// One preset per message action type; MessageBox falls back to the Default preset.
	/// </summary>
	[Serializable]
	public class MessageBoxSettings
	{
		public List<MessageBox.BtnData> presetList;

		public string reachableByVisitorsString;

		public MessageBox.BtnData GetPresetData(MessageBox.MessageActionType type)
		{
			return presetList.Find(x => x.type == type);
		}
	}

	static WindowManager ms_instance = null;
	public static WindowManager Instance { get { return ms_instance; } }

	/// <summary>
	/// The building the open window or hud shows; set by BuildingManager on selection.
	/// </summary>
	public static BuildingInstance currentBuilding;

	/// <summary>
	/// The building to tap again when a hud opened from another building's hud closes.
	/// </summary>
	public static BuildingInstance returnBuilding;

	public List<WindowData> windowList;

	public MessageBoxSettings messageBoxSettings;

	public List<TooltipWidget> tooltipList;

	/// <summary>
	/// Menu item ids of the window proxy buttons, one per entry of a proxy's window list.
	/// </summary>
	public List<MenuItemIdEnum> proxyItemIdList;

	[NonSerialized]
	public Gfx2DWindow window;

	[NonSerialized]
	public MessageBox messageBox;

	/// <summary>
	/// The park info panel counts as an open window, so no window opens over it.
	/// </summary>
	[NonSerialized]
	public bool parkInfoOpened;

	/// <summary>
	/// How many stacked contents the next CloseWindow closes; it goes back to 1 after each close.
	/// </summary>
	[NonSerialized]
	public int windowsToClose = 1;

	List<Gfx2DWindowContent> m_openList = new List<Gfx2DWindowContent>();
	List<TooltipWidget> m_tooltipInstances = new List<TooltipWidget>();

	void Awake()
	{
		if (ms_instance == null)
		{
			ms_instance = this;
		}
		else
		{
			Destroy(this);
		}
	}

	/// <summary>
	/// The window and the message box are loaded by MainGameObject before the managers' phases run.
	/// The window starts closed.
	/// </summary>
	public override void OnPreInit()
	{
		window = MainGameObject.Instance.windowObject.GetComponent<Gfx2DWindow>();
		messageBox = MainGameObject.Instance.messageBoxObject.GetComponent<MessageBox>();
		window.gameObject.SetActive(false);
		MainGameObject.Instance.windowCamera.gameObject.SetActive(false);
	}

	public bool HasWindowOpened()
	{
		return m_openList.Count > 0 || parkInfoOpened;
	}

	/// <summary>
	/// Whether the content of windowId is open, or still shown while the window closes.
	/// </summary>
	public bool IsWindowOpened(string windowId)
	{
		WindowData data = windowList.Find(x => x.windowId.Value == windowId);
		return data != null && data.instance != null && (m_openList.Contains(data.instance) || data.instance.gameObject.activeSelf);
	}

	/// <summary>
	/// With no window open, opens it on the content of windowId. While one is open, mode 0
	/// replaces what it shows and mode 1 stacks the content on it, so that CloseWindow goes back
	/// to the one below. An unknown id only logs a warning.
	/// </summary>
	public void OpenWindow(string windowId, int mode = 0)
	{
		WindowData data = windowList.Find(x => x.windowId.Value == windowId);
		if (data == null || data.prefab == null)
		{
			Debug.LogWarning("Window " + windowId + " not found!");
			return;
		}
		if (data.instance == null)
		{
			data.instance = Instantiate(data.prefab);
		}
		Gfx2DWindowContent content = data.instance;

		MainGameObject.Instance.windowCamera.gameObject.SetActive(true);
		if (m_openList.Count == 0)
		{
			m_openList.Add(content);
			window.Open(content);
			return;
		}
		if (m_openList[m_openList.Count - 1] == content)
		{
			return;
		}
		if (mode == 0)
		{
			foreach (Gfx2DWindowContent openContent in m_openList)
			{
				openContent.OnClose();
			}
			m_openList.Clear();
		}
		m_openList.Add(content);
		window.PushBack(content);
	}

	/// <summary>
	/// Closes the top content and restores the one below it, or closes the window when no content
	/// would be left.
	/// </summary>
	public void CloseWindow()
	{
		int count = Mathf.Max(windowsToClose, 1);
		windowsToClose = 1;
		if (count >= m_openList.Count)
		{
			window.Close();
			return;
		}
		for (int i = 0; i < count; i++)
		{
			m_openList[m_openList.Count - 1].OnClose();
			m_openList.RemoveAt(m_openList.Count - 1);
		}
		window.Restore(m_openList[m_openList.Count - 1]);
	}

	public void CloseAllWindows()
	{
		windowsToClose = m_openList.Count;
		CloseWindow();
	}

	/// <summary>
	/// Called by the window when it closes. The window closes its main content itself; the stacked
	/// ones below it are closed here.
	/// </summary>
	public void OnCloseWindow()
	{
		for (int i = 0; i < m_openList.Count - 1; i++)
		{
			m_openList[i].OnClose();
			m_openList[i].gameObject.SetActive(false);
		}
		m_openList.Clear();
		windowsToClose = 1;
	}

	/// <summary>
	/// Returns the tooltip of the given type, instantiating its prefab from tooltipList on first
	/// use; null when no prefab has that type.
	/// </summary>
	public TooltipWidget GetTooltipWidget(Type type)
	{
		m_tooltipInstances.RemoveAll(x => x == null);
		TooltipWidget tooltip = m_tooltipInstances.Find(x => x.GetType() == type);
		if (tooltip == null)
		{
			TooltipWidget prefab = tooltipList.Find(x => x != null && x.GetType() == type);
			if (prefab == null)
			{
				return null;
			}
			tooltip = Instantiate(prefab);
			m_tooltipInstances.Add(tooltip);
		}
		return tooltip;
	}
}
