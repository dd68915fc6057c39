// Stand-in for UnityEngine.AnimationClip: a clip asset that keeps its length in seconds; nothing is played.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		[SerializeField] float m_Length;

		// Unity derives the length from the clip's curves; the stand-in is given it.
		public float length { get { return m_Length; } set { m_Length = value; } }
	}
}
