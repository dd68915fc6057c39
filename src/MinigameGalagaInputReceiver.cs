/*
 * Routes canvas input to the shooter manager singleton. A drag moves the player by the drag's
 * vertical delta unless the game is paused. A press starts a waiting game and turns on player
 * firing while the game is running. With no manager instance the input is refused and false is
 * returned; otherwise the base receiver's result is returned.
 */
using UnityEngine;

public class MinigameGalagaInputReceiver : Gfx2DInputReceiverBase {

	private MinigameGalagaManager manager;

	public override bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel,
	                                    Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
    {
		if (MinigameGalagaManager.galagaInstance == null)
        {
			return false;
		}
		
		switch (inputType) {
            case Gfx2DInputTypeEnum.drag:
                if (!MinigameGalagaManager.galagaInstance.paused)
                {
                    MinigameGalagaManager.galagaInstance.MovePlayer(inputChannel.delta.y);
                }
                break;
            case Gfx2DInputTypeEnum.down:
                if (MinigameGalagaManager.galagaInstance.state == MinigameGalagaManager.MinigameState.WaitOnStart)
                {
                    MinigameGalagaManager.galagaInstance.Play();
                }
                // This check runs after Play, so if Play leaves the state at Running, the same
                // press that starts the game also begins firing.
                if (MinigameGalagaManager.galagaInstance.state == MinigameGalagaManager.MinigameState.Running)
                {
                    MinigameGalagaManager.galagaInstance.playerFireing = true;
                }
                break;
		

            case Gfx2DInputTypeEnum.up:
                break;
		
		}
		return base.OnReceiveInput(inputChannel, canvasPosition, inputType);
	}

	/// <summary>
	/// Registers for every input type.
	/// </summary>
	public override bool RegisteredForEvent(Gfx2DInputTypeEnum inputType) {
		return true;
	}
}
