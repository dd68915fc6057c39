/*
 * Pops up a stored/total storage counter that counts up as reward items land, and hides itself
 * after an idle time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class StorageDisplay : MonoBehaviour
{
	public UnityEvent		open;
	public UnityEvent		close;
	public UnityEvent		receive;

	public Gfx2DMesh_Text		storageCapacity;

	public float onScreenIdleTime = 2.0f;

	float visibleTimer;
	bool isVisible;
	int storeAmount;
	int addAmount;

	public void Show(int productsStored)
	{
		if (open != null && !isVisible)
		{
			open.Invoke();
			// The count starts below the stored amount by the incoming products; for example, 50
			// stored with 5 incoming shows 45, and OnReceive brings it back to 50.
			storeAmount = StorageManager.Instance.GetStoredAmount(null) - productsStored;
			UpdateText();
			
			addAmount = productsStored;
		}

		visibleTimer = onScreenIdleTime;
		enabled = true;
		isVisible = true;
	}

	public void OnReceive(int amount)
	{
		if (receive != null)
		{
			receive.Invoke();
		}
		storeAmount += amount;
		UpdateText();
	}

	public void Hide()
	{
		if (close != null)
		{
			close.Invoke();
		}
		enabled = false;
		isVisible = false;
	}

	void Update()
	{
		// The timer is held while items still fly toward storage; Hide disables this component,
		// which stops Update.
		if (MainGameObject.Instance.topBar.storageTargetCount > 0)
		{
			return;
		}

		if (visibleTimer <= 0.0f)
		{
			Hide();
		}
		else
		{
			visibleTimer -= Time.deltaTime;
		}
	}
	
	void UpdateText()
	{
		string displayText = storeAmount.ToString() + "/" + StorageManager.Instance.GetTotalStorageSpace();
		storageCapacity.SetText(displayText);
	}
}
