/*
 * Keeps a rival bus parked ahead until the player bus nears, then races it in a lane with stepwise
 * acceleration until removed.
 */
using UnityEngine;
using DG.Tweening;

public class RivalBus : Vehicle {

	public bool challangeMode;
	public Transform[] wheels;

	public float challangeTimer;

	public float challangeLane = 1;

	void Update () {
		if (challangeMode) {
			challangeTimer += Time.deltaTime;
			rBody.DOMoveX(0.174f - (0.114f) * challangeLane, 1);
			for (int i = 0; i < wheels.Length; i++) {
				wheels[i].Rotate(new Vector3(-1000f * Time.deltaTime, 0, 0));
			}
			// Acceleration per second comes from challangeSpeeds: entry 0 for 15 seconds, entry 1
			// until 25, entry 2 after.
			if (challangeTimer > 25) {
				speed += Time.deltaTime * Data.levelsJson("challangeSpeeds").list[2].f;
			} else if (challangeTimer > 15) {
				speed += Time.deltaTime * Data.levelsJson("challangeSpeeds").list[1].f;
			} else {
				speed += Time.deltaTime * Data.levelsJson("challangeSpeeds").list[0].f;
			}
		} else {
			// A rival within 3 of the bus creeps at 0.5; closer than 0.2 starts the challenge.
			if (speed != 3) {
				if (transform.position.z + 0.2f > GameManager.instance.busPlayer.transform.position.z) {
					GameManager.instance.busPlayer.startChallangeMode(this);
				} else if (transform.position.z + 3 > GameManager.instance.busPlayer.transform.position.z) {
					speed = 0.5f;
				} else {
					speed = 0;
				}
			}
		}
		rBody.velocity = new Vector3(0, 0, -speed);
		if (transform.position.z - 1.5f > GameManager.instance.busPlayer.transform.position.z) {
			Destroy(gameObject);
		}
	}

}
