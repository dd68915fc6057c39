using UnityEngine;

/// <summary>
/// Lists itself in MainGameObject.objectHolders while it is enabled.
/// </summary>
public class GameObjectHolder : MonoBehaviour
{
	void OnEnable()
	{
		if (MainGameObject.Instance != null)
		{
			MainGameObject.Instance.RegisterHolder(this);
		}
	}

	void OnDisable()
	{
		if (MainGameObject.Instance != null)
		{
			MainGameObject.Instance.UnregisterHolder(this);
		}
	}
}
