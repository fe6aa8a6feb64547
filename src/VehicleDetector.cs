/*
 * Trigger handler for an owning vehicle: a police owner with a controller makes entering Car
 * vehicles flee from it, and any other owner drops to speed 0.4.
 */
using UnityEngine;

public class VehicleDetector : MonoBehaviour {
    public Vehicle owner;

    void OnTriggerEnter(Collider other) {
        // Objects named Bus never trigger anything.
        if (other.gameObject.name == "Bus")
            return;
        // A police owner without a controller ignores every trigger.
        if (owner is Police && (owner as Police).controller == null)
            return;
        if (other.tag == "Vehicle") {
            if (owner is Police) {
                if (other.gameObject.GetComponent<Car>() != null) {
                    other.GetComponent<Car>().policeEscape(owner as Police);
                }
            } else {
                owner.speed = 0.4f;
            }
        }
    }
}
