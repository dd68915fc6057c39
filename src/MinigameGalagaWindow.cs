/*
 * Window that hosts the Galaga minigame. It finds the manager on the same object and resets it
 * before initialising it. It switches music and cameras on open. Back undoes those changes and
 * runs any pending tutorial-end delegate.
 */
using UnityEngine;

public class MinigameGalagaWindow : MinigameWindow
{
  private MinigameGalagaManager manager;
  public Gfx2DRect content;

  public override void OnOpen()
  {
    base.OnOpen();
    this.SetupWindow();
    // The manager is cached here; Pause depends on this having run.
    this.manager = this.GetComponent<MinigameGalagaManager>();
    this.manager.OnReset();
    this.manager.Init(this);
    this.content.RefreshLayout();
    AudioManager.Instance.SetMusicCategory(this.manager.asset.soundProperties.ambient.Value, true, true, false);
    AudioManager.Instance.OnEvent(this.manager.asset.soundProperties.minigameStart.Value);
    // The window camera is enabled last, after layout and audio are set up; Back disables it
    // again.
    MainGameObject.Instance.windowCamera.gameObject.SetActive(true);
  }

  public override void Back()
  {
    MainGameObject.Instance.windowCamera.gameObject.SetActive(false);
    this.manager.OnReset();
    AudioManager.Instance.SetMusicCategory(AudioManager.Instance.audioManagerAsset.musicData.mapCategId.Value, true, true, false);
    base.Back();
    MainGameObject.Instance.gameplayCamera.gameObject.SetActive(true);
    // The delegate is invoked once and then cleared, so a second Back does not run it again.
    if ((Object) TutorialManager.Instance != (Object) null && TutorialManager.Instance.OnTerminateTutorialDelegate != null)
    {
      TutorialManager.Instance.OnTerminateTutorialDelegate();
      TutorialManager.Instance.OnTerminateTutorialDelegate = (TutorialManager.TutorialDelegate) null;
    }
  }

  public override void Pause(bool pause)
  {
    if ((Object) this.manager == (Object) null)
      return;
    // Does nothing before OnOpen has found the manager.
    this.manager.SetPause(pause);
  }
}
