using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class Gfx2DListCtrl_ScrollArrowHelper : MonoBehaviour {
	public MeshRenderer leftArrowIconMeshRenderer;
	public MeshRenderer rightArrowIconMeshRenderer;

	private Gfx2DListCtrl m_list;
	public Gfx2DListCtrl list
	{
		get{
			if(m_list == null){
				m_list = GetComponent<Gfx2DListCtrl>();
			}

			return m_list;
		}
	}

	void Awake()
	{
		if (list != null) {
			list.updateLayoutDelegate = OnUpdateLayout;
		}
	}
	void OnEnable () {
		OnUpdateLayout ();
	}
	void OnUpdateLayout()
	{
		if (list != null) {
			if(leftArrowIconMeshRenderer != null){
				leftArrowIconMeshRenderer.enabled = (list.CanScroll ());
			}

			if(rightArrowIconMeshRenderer != null){
				rightArrowIconMeshRenderer.enabled = (list.CanScroll ());
			}
		}
	}
}
