using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows 3D models inside HUD windows: each model is parented to a HUD rect, so it follows the
/// layout, and drawn by the 3D HUD camera on its layer.
/// </summary>
public class Hud3DManager : MonoBehaviour
{
	public Camera hudCamera;
	/// <summary>
	/// The layer hudCamera draws; models are moved to it with their children.
	/// </summary>
	public int hud3DLayer;

	List<GameObject> m_objectList = new List<GameObject>();

	static Hud3DManager ms_instance;
	public static Hud3DManager instance { get { return ms_instance; } }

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

	public void Show()
	{
		if (hudCamera != null)
		{
			hudCamera.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Removes every model and turns the camera off; windows create their models again when they
	/// open.
	/// </summary>
	public void Close()
	{
		foreach (GameObject obj in m_objectList)
		{
			if (obj != null)
			{
				Destroy(obj);
			}
		}
		m_objectList.Clear();
		if (hudCamera != null)
		{
			hudCamera.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The model sits at the rect's origin; creating one shows the camera.
	/// </summary>
	public GameObject Create3DObject(GameObject prefab, Gfx2DRect pivot)
	{
		GameObject obj = Instantiate(prefab, pivot.transform);
		obj.transform.localPosition = Vector3.zero;
		obj.SetLayer(hud3DLayer, true);
		obj.SetActive(true);
		m_objectList.Add(obj);
		Show();
		return obj;
	}

	public void Remove3DObject(GameObject obj)
	{
		m_objectList.Remove(obj);
		if (obj != null)
		{
			Destroy(obj);
		}
	}
}
