/*
 * Holds state shared by every vehicle and, at start, adds a controller component matching
 * controllerType unless one is already assigned; types other than the three listed get none.
 */
using UnityEngine;

public class Vehicle : MonoBehaviour {

	public MeshRenderer mesh;
	public Rigidbody rBody;
	public float speed;
	public Controller controller;
	public Transform pivotX, pivotY;
	public bool hasCrashed;
	public float slideSpeed = 1;
	public ControllerTypes controllerType = ControllerTypes.AI_CAR;

	void Start() {
		if (controller == null) {
			if (controllerType == ControllerTypes.PLAYER) {
				controller = gameObject.AddComponent(typeof(PlayerController)) as Controller;
			} else if (controllerType == ControllerTypes.AI_BUS) {
				controller = gameObject.AddComponent(typeof(BusAIController)) as Controller;
			} else if (controllerType == ControllerTypes.AI_CAR) {
				controller = gameObject.AddComponent(typeof(CarAIController)) as Controller;
			}
		}
	}

}
