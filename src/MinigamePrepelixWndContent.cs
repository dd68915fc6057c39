/*
 * Starts the game timer with the level and time set in the inspector once the window has finished
 * opening.
 */
using DorlaBex.MiniGames.Prepelix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using DorlaBex.MiniGames.Utils;
using DorlaBex.Utils;

public class MinigamePrepelixWndContent : NWPWindowContent
{
    [Tooltip("Game Level")]
    public int gameLevel = 1;
    [Tooltip("Game time in seconds")]
    public float gameTime = 500;

    public override void OnOpenComplete()
    {
        GameManager.Instance.GameStart(gameLevel, gameTime);
        base.OnOpen();
    }
}
