/*
 * Moves a power-up leftward on each unpaused frame at the manager's configured speed. It destroys
 * itself once its local x drops below -0.2 or the game stops running, and it grants the power-up
 * when the player ship touches it.
 */
using UnityEngine;

public class GalagaPowerUp : MonoBehaviour {

	void Update () {
		if (MinigameGalagaManager.galagaInstance.paused) {
			return;
		}
		transform.position += new Vector3 (-1, 0, 0) * Time.deltaTime * MinigameGalagaManager.galagaInstance.asset.powerUpSpeed;
		if (transform.localPosition.x < -0.2f || MinigameGalagaManager.galagaInstance.state != MinigameGalagaManager.MinigameState.Running) {
			Destroy (gameObject);
		}
	}

	private void OnTriggerEnter2D(Collider2D collision){
		MinigameGalagaPlayer playerShip = collision.GetComponent<MinigameGalagaPlayer>();
		if (playerShip) {
			MinigameGalagaManager.galagaInstance.GetPowerup ();
			Destroy (this.gameObject);
		}
	}
}
