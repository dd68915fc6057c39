/*
 * Sets the text of the Gfx2DMesh_Text on the same object to the manager's localized text for
 * textId, either at Start or whenever SetText is called.
 */
using UnityEngine;

public class LocalizedTextsComponent : MonoBehaviour
{
	public string textId;
	public bool setTextAtStart = true;
	private void Start() {
		if(setTextAtStart) {
			UpdateText();
		}
	}
	public void SetText(string _txtId) {
		textId = _txtId;
		UpdateText();
	}
	private void UpdateText() {
		// Nothing happens when the manager instance or the text component is missing.
		if(LocalizedTextsManager.Instance != null) {
			Gfx2DMesh_Text txt = GetComponent<Gfx2DMesh_Text>();
			if(txt != null) {
				txt.SetText(LocalizedTextsManager.Instance.GetLocalizedText(textId));
			}
		}
	}
}
