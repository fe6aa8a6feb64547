/*
 * Drives the player bus each physics step in one of three modes set by shared flags: following a
 * police escort, racing a rival bus in a fixed lane, or free driving toward its controller's speed
 * and slide. Collisions, the police car and the rival switch modes, and each switch also moves the
 * main camera. Every step ends by measuring speed, tilting the body pivots and setting engine
 * pitch.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SocialPlatforms;

public class Bus : Vehicle {
	public Camera cam;
	public AudioSource motorSoundFx, crashSoundFx, breakSoundFx;
	public Transform raceCamTransform, challanceCamTransform;
	public bool preparePoliceMode;
	public Police policePrefab, police;
	public bool challangeMode;
	public RivalBus rivalBus;

	public float challangeLane = 1;
	public Transform[] wheels;

	Vector3 camPoliceVectorAdd = new Vector3(0, 0, 0);

	public float realSpeed;
	float prevRealSpeed;
	float prevPosZ = 1, challangeStartDistance;

	bool setSpeedToRealSpeed;

	float lastPosX;
	float speedDiff;

	Tweener challangeTween;

	void FixedUpdate() {
		// Speed is measured from the z moved since the last step, since the bus travels toward
		// negative z: moving 0.02 in one step shows 0.02 × 1000 × 2.7 = 54.
		realSpeed = (prevPosZ - transform.position.z) * 1000f * 2.7f;
		GameManager.instance.hudSpeedText.text = realSpeed.ToString("F0") + "Km/h";
		prevPosZ = transform.position.z;
		if (police != null) {
			// While the police car catches up, the bus holds a straight line; once escorting, it
			// copies the police car's speed and sideways velocity.
			if (preparePoliceMode) {
				rBody.velocity = new Vector3(0, 0, -speed);
			} else {
				speed = police.speed;
				rBody.velocity = new Vector3(police.rBody.velocity.x, 0, -speed);
			}
		} else {
			if (challangeMode) {
				// Lane x is 0.174 − 0.114 × lane, so lane 1 is 0.06 and lane 2 is −0.054.
				challangeTween = rBody.DOMoveX(0.174f - (0.114f) * challangeLane, 1).SetSpeedBased();
				rBody.velocity = new Vector3(0, 0, -speed);
				// Smaller z is ahead: the bus wins once it leads by more than 0.4 and loses once
				// the rival leads by more than 0.8.
				if (rivalBus.transform.position.z - 0.4f > transform.position.z) {
					ScoreUtils.addData("passOthers", Common.selectedLevel + 1);
					GameManager.instance.addPointEffect(transform, 20);
					challageEnd();
				} else if (rivalBus.transform.position.z + 0.8f < transform.position.z) {
					GameManager.instance.addPointEffect(transform, -20);
					challageEnd();
				}
				for (int i = 0; i < wheels.Length; i++) {
					wheels[i].Rotate(new Vector3(-1000f * Time.deltaTime, 0, 0));
				}
			} else {
				if (setSpeedToRealSpeed) {
					setSpeedToRealSpeed = false;
					// Carries a physical slowdown into speed; realSpeed 49.76 gives speed 1.
					speed = realSpeed / 49.76f;
				}
				if (controller.speed == 1) {
					speed = Helpers.linearClose(speed, controller.speed, 0.08f);
				} else if (controller.speed > 1) {
					speed = Helpers.linearClose(speed, controller.speed, 0.12f);
				} else if (controller.speed < 1) {
					speed = Helpers.linearClose(speed, controller.speed, 0.6f);
				} 
				
				rBody.velocity = new Vector3(controller.slide * Time.deltaTime * 20, 0, -speed);
			}
		}
		// The speed change is clamped to ±0.5 and scaled by 5, so pitch stays within ±2.5 degrees.
		speedDiff = Helpers.linearClose(speedDiff, Mathf.Clamp(realSpeed - prevRealSpeed, -0.5f, 0.5f) * 5, 5);
		if (Mathf.Abs(lastPosX - rBody.position.x) < 0.0001f) {
			pivotX.transform.DOLocalRotate(new Vector3(speedDiff, 0, 0), 0.2f).SetEase(Ease.OutQuad);
			pivotY.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.5f);
		} else {
			pivotX.transform.DOLocalRotate(new Vector3(speedDiff, -rBody.velocity.x * 10, 0), 0.2f).SetEase(Ease.OutQuad);
			pivotY.transform.DOLocalRotate(new Vector3(0, 0, rBody.velocity.x * 20), 0.5f);
		}
		lastPosX = rBody.position.x;
		prevRealSpeed = realSpeed;

		// Pitch is 0.75 at standstill and about 1.82 at the 3.2 cap.
		motorSoundFx.pitch = 0.75f + speed / 3;
	}

	/// <summary>
	/// Serves both outcomes: kills the last lane tween, removes the rival, reports z moved since
	/// the challenge began and restores camera and controller.
	/// </summary>
	void challageEnd() {
		if (challangeTween != null) {
			challangeTween.Kill();
		}
		Destroy(rivalBus.gameObject);
		GameManager.instance.challangeEnd();
		GameManager.instance.challangeAddToDistance = transform.position.z - challangeStartDistance;
		Camera.main.transform.SetParent(raceCamTransform);
		Camera.main.transform.DOLocalMove(Vector3.zero, 0.5f);
		Camera.main.transform.DOLocalRotate(Vector3.zero, 0.5f);
		challangeMode = false;
		rivalBus.challangeMode = false;
		controller.show(true);
	}

	void Update() {
		if (!GameManager.instance.isFinishing) {
			// The camera rig follows only the bus's z, plus the escort offset.
			raceCamTransform.position = new Vector3(0, 0.3f, transform.position.z + 0.6f) + camPoliceVectorAdd;
		}
	}

	void OnCollisionEnter(Collision collision) {
		if (challangeMode) {
			return;
		}
		if (collision.gameObject.name == "Car") {
			// A duration of −1 also makes the police car's own countdown expire on its next step.
			if (police != null) {
				police.duration = -1f;
				police.controller = null;
				endPoliceEscort();
			}
			setSpeedToRealSpeed = true;
		} else if (collision.gameObject.name == "RivalBus") {
			startChallangeMode(collision.gameObject.GetComponent<RivalBus>());
		}
	}

	/// <summary>
	/// DetachChildren takes the pending-destroy cars out of carRoot at once. The police car spawns
	/// in lane 2, 0.7 behind the bus at 1.5 times its speed, shares its controller, and calls
	/// startPoliceEscort after passing.
	/// </summary>
	public void preparePoliceEscort() {
		rBody.MovePosition(new Vector3(0.06f, rBody.position.y, rBody.position.z));
		for (int i = 0; i < GameManager.instance.carRoot.childCount; i++) {
			Destroy(GameManager.instance.carRoot.GetChild(i).gameObject);
		}
		GameManager.instance.carRoot.DetachChildren();
		police = Instantiate(policePrefab, GameManager.instance.carRoot);
		police.name = "CarPolis";
		police.sirens[0].m_Camera = cam;
		police.sirens[1].m_Camera = cam;
		police.controller = controller;
		police.speed = speed * 1.5f;
		police.rBody.MovePosition(new Vector3(-0.054f, 0, rBody.position.z + 0.7f));
		police.startSirens();

		Camera.main.transform.SetParent(transform);
		Camera.main.transform.DOLocalMove(challanceCamTransform.localPosition, 0.5f);
		Camera.main.transform.DOLocalRotate(challanceCamTransform.localEulerAngles, 0.5f);
		preparePoliceMode = true;
	}

	public void startPoliceEscort() {
		GameManager.instance.carCounter -= 3; 
		preparePoliceMode = false;

		Camera.main.transform.SetParent(raceCamTransform);
		Camera.main.transform.DOLocalMove(Vector3.zero, 0.5f);
		Camera.main.transform.DOLocalRotate(Vector3.zero, 0.5f);
		camPoliceVectorAdd = new Vector3(0, 0.1f, -0.3f);

		// Moves the police car 0.3 ahead at the bus's speed.
		police.rBody.MovePosition(rBody.position + new Vector3(0, 0, -0.3f));
		police.speed = speed;
		police.startEscorting(Data.json["defaults"]["escort"]["duration"].f);
	}

	public void endPoliceEscort() {
		(controller as TouchController).startPoliceEscortCooldown();
		DOTween.To(() => camPoliceVectorAdd, x => camPoliceVectorAdd = x, Vector3.zero, 0.3f);
		// Without a police reference, FixedUpdate returns to free driving at the last copied
		// speed.
		police = null;
	}

	public void startChallangeMode(RivalBus _rivalBus) {
		if (police != null) {
			Destroy(police.gameObject);
			endPoliceEscort();
		}
		rivalBus = _rivalBus;
		setSpeedToRealSpeed = false;
		_rivalBus.speed = speed;
		// Each bus keeps its side: a rival at greater x gets lane 1 (x 0.06).
		if (rivalBus.transform.position.x > transform.position.x) {
			challangeLane = 2;
			rivalBus.challangeLane = 1;
		} else {
			challangeLane = 1;
			rivalBus.challangeLane = 2;
		}
		challangeMode = true;
		rivalBus.challangeMode = true;

		Camera.main.transform.SetParent(transform);
		Camera.main.transform.DOLocalMove(challanceCamTransform.localPosition, 0.5f);
		Camera.main.transform.DOLocalRotate(challanceCamTransform.localEulerAngles, 0.5f);

		for (int i = 0; i < GameManager.instance.carRoot.childCount; i++) {
			if (GameManager.instance.carRoot.GetChild(i).name == "Car" || GameManager.instance.carRoot.GetChild(i).name == "CarPolis") {
				Destroy(GameManager.instance.carRoot.GetChild(i).gameObject);
			}
		}

		controller.show(false);
		challangeStartDistance = transform.position.z;
	}

	public void onVoteButtonClick() {
		// From 3.0, 40 clicks reach the 3.2 cap.
		speed += 0.005f;
		if (speed > 3.2f) {
			speed = 3.2f;
		}
	}

}
