using UnityEngine;

/// <summary>
/// Shows MainGameObject.debugString, under the frame rate of a PerfMgr on the same object, while
/// the debug view is on.
/// </summary>
public class DebugUtil : MonoBehaviour
{
	public Gfx2DMesh_Text debugText;

	string m_lastText;

	void Update()
	{
		if (debugText == null || MainGameObject.Instance == null)
		{
			return;
		}
		PerfMgr perfMgr = GetComponent<PerfMgr>();
		string text = (perfMgr != null ? perfMgr.fps.ToString("0.0") + " fps\n" : string.Empty) + MainGameObject.Instance.debugString;
		// The text mesh is rebuilt only when the text changes.
		if (text != m_lastText)
		{
			m_lastText = text;
			debugText.SetText(text);
		}
	}
}
