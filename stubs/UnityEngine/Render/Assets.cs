// Stand-in for UnityEngine.TextAsset and AudioClip: assets that keep their content (text) or just their name (no sound is played).
namespace UnityEngine
{
	public class TextAsset : Object
	{
		[SerializeField] string m_Text;

		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Text = text ?? ""; }

		public string text { get { return m_Text; } }
	}

	public sealed class AudioClip : Object { }
}
