/*
 * Drives a fade overlay: StartFadeOut activates the object, stores the fade-out and fade-in
 * callbacks and fires onFadeOutCmd, and StartFadeIn fires onFadeInCmd. The stored callbacks run
 * only when OnFadeOut or OnFadeIn is called. SetFading writes the alpha value to the
 * Gfx2DAnimate_Alpha found in Awake.
 */
using UnityEngine;
using UnityEngine.Events;

public class Gfx2DFadeToBlack : Gfx2DComponent
{
	public delegate void FadeEventDelegate();
	public FadeEventDelegate m_fadeOutDelegate = null;
	public FadeEventDelegate m_fadeInDelegate = null;
	public UnityEvent onFadeOutCmd;
	public UnityEvent onFadeInCmd;

	private Gfx2DAnimate_Alpha m_animateAlpha;

	private void Awake()
	{
		m_animateAlpha = GetComponent<Gfx2DAnimate_Alpha>();
	}

	private void OnEnable()
	{
		Gfx2DMesh_Sprite meshSprite = GetComponent<Gfx2DMesh_Sprite>();
		// Each activation starts fully transparent.
		meshSprite.color.a = 0f;
		meshSprite.SetColor(meshSprite.color);
	}

	public void OnFadeOut()
	{
		if (m_fadeOutDelegate != null)
		{
			m_fadeOutDelegate();
		}
	}

	public void OnFadeIn()
	{
		if (m_fadeInDelegate != null)
		{
			m_fadeInDelegate();
		}
	}

	public void StartFadeOut(FadeEventDelegate fadeDelegate, FadeEventDelegate unfadeDelegate)
	{
		gameObject.SetActive(true);
		m_fadeOutDelegate = fadeDelegate;
		m_fadeInDelegate = unfadeDelegate;
		onFadeOutCmd.Invoke();
		Rect2D.RefreshLayout();
	}

	public void StartFadeIn()
	{
		onFadeInCmd.Invoke();
	}

	/// <summary>
	/// Replaces the stored fade-in callback; the parameterless overload keeps the one given to
	/// StartFadeOut.
	/// </summary>
	public void StartFadeIn(FadeEventDelegate unfadeDelegate)
	{
		m_fadeInDelegate = unfadeDelegate;
		StartFadeIn();
	}

	public void SetFading(float fadeAmount)
	{
		m_animateAlpha.alpha = fadeAmount;
	}
}
