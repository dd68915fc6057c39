/*
 * Open activates the object and then fires onOpen; Close fires onClose before deactivating, so
 * listeners always run while the object is active.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameLogoScreen : MonoBehaviour
{
	public UnityEvent onOpen;
	public UnityEvent onClose;

	public void Open()
	{
		gameObject.SetActive(true);
		onOpen.Invoke();
	}

	public void Close()
	{
		onClose.Invoke();
		gameObject.SetActive(false);
	}
}
