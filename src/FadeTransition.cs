/// <summary>
/// What a screen fade does on its two edges: OnFadeOut when the screen has faded to black, OnFadeIn
/// when it fades back in.
/// </summary>
public abstract class FadeTransition
{
	public abstract void OnFadeIn();

	public abstract void OnFadeOut();
}
