using UnityEngine;

/// <summary>
/// Slows the vehicle named Bus to 0.35 when its trigger meets a Vehicle-tagged collider.
/// </summary>
public class VehicleCollider : MonoBehaviour {

	public Vehicle owner;

	void OnTriggerEnter(Collider other) {
		if (other.tag == "Vehicle" && owner.name == "Bus") {
			Debug.Log("crash");
			owner.speed = 0.35f;
		}
	}

}
