/*
 * Disables the map input while enabled and restores it on disable, sends a showDisclaimer
 * menu-enter event when NWPDDNA.Instance exists, and sets done on agreement.
 */
using UnityEngine;

public class DisclaimerScreen : MonoBehaviour
{
	public bool done = false;
	public Gfx2DInputReceiverBase mapInput;

	public void OnEnable()
	{
		mapInput.gameObject.SetActive(false);

		if (NWPDDNA.Instance)
		{
			NWPDDNA.Instance.SendMenuEnterEvent(NWPDDNA.NonTransactionEvent.showDisclaimer.ToString());
		}
	}

	public void OnDisable()
	{
		mapInput.gameObject.SetActive(true);
	}

	public void OnAgreeButton()
	{
		done = true;
	}
}
