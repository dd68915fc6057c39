/*
 * Keeps the first awakened instance as the static singleton and immediately destroys any later
 * duplicate component.
 */
using UnityEngine;

public class Gfx2DMaterialManager : MonoBehaviour
{
	static Gfx2DMaterialManager ms_instance = null;
	public static Gfx2DMaterialManager Instance {
		get { return ms_instance; }
	}

	void Awake()
	{
		if (ms_instance == null) {
			ms_instance = this;
		}
		else if (ms_instance != this) {
			DestroyImmediate(this,true);
		}
	}

}
