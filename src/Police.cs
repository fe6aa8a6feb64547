/*
 * Runs a police car through two phases. First it overtakes the bus in a straight line and, once
 * 0.5 ahead, triggers the bus's escort start; after that it counts the escort duration down,
 * driven by the shared controller while escorting and by its own slide once the controller is
 * dropped. Crashes, hits and timeout end the escort through the bus.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Police : Vehicle {

	public float slide = 0;

	public CameraFacingBillboard[] sirens;

	public float realSpeed;
	float prevRealSpeed;

	float lastPosX;
	float speedDiff;

	float totalDuration = 15;
	public float duration = 15;
	float prevPosZ = 1;
	bool isEscorting;
	public bool firstEscortStart;

	public void startSirens() {
		StartCoroutine(sirensEnum());
	}

	/// <summary>
	/// Swaps the two siren sprites every real-time second, ignoring time scale, and restarts itself
	/// to loop.
	/// </summary>
	IEnumerator sirensEnum() {
		sirens[0].GetComponent<SpriteRenderer>().enabled = true;
		sirens[1].GetComponent<SpriteRenderer>().enabled = false;
		yield return new WaitForSecondsRealtime(1);
		sirens[0].GetComponent<SpriteRenderer>().enabled = false;
		sirens[1].GetComponent<SpriteRenderer>().enabled = true;
		yield return new WaitForSecondsRealtime(1);
		StartCoroutine(sirensEnum());
	}

	void FixedUpdate() {
		if (!firstEscortStart) {
			rBody.velocity = new Vector3(slide, 0, -speed);
			if (transform.position.z + 0.5f < GameManager.instance.busPlayer.transform.position.z) {
				GameManager.instance.busPlayer.startPoliceEscort();
			}
			return;
		} else {
			realSpeed = (prevPosZ - transform.position.z) * 1000f * 2.7f;
			prevPosZ = transform.position.z;

			// Counting goes on after the escort; only the first expiry while escorting ends it and
			// sets speed 2.5.
			duration -= Time.deltaTime;
			if (isEscorting && duration < 0) {
				isEscorting = false;
				GameManager.instance.busPlayer.endPoliceEscort();
				speed = 2.5f;   
			}

			// After a crash the controller is null, so only slide steers.
			if (controller == null) {
				rBody.velocity = new Vector3(slide, 0, -speed);
			} else {
				if (!isEscorting) {
					rBody.velocity = new Vector3(0, 0, -speed);
				} else {
					(controller as TouchController).policeTimerImage.fillAmount = duration / totalDuration;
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
		}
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

		// Removed once 1.5 behind or 3 ahead of the bus.
		if (transform.position.z - 1.5f > GameManager.instance.busPlayer.transform.position.z) {
			Destroy(gameObject);
		}

		if (transform.position.z + 3f < GameManager.instance.busPlayer.transform.position.z) {
			Destroy(gameObject);
		}
	}

	void OnCollisionEnter(Collision collision) {
		if (collision.gameObject.name == "Bus") {
			controller = null;
			slide = Mathf.Sign(collision.transform.position.x - transform.position.x) * -0.4f;
			crash();
		} else if (collision.gameObject.name == "RivalBus" || collision.gameObject.name == "Car") {
			controller = null;
			if (isEscorting) {
				GameManager.instance.busPlayer.endPoliceEscort();
			}
			crash();
		}
	}

	public void startEscorting(float _duration) {
		totalDuration = _duration;
		duration = _duration;
		isEscorting = true;
		firstEscortStart = true;
	}

	public void crash() {
		if (!hasCrashed) {
			isEscorting = false;
			speed = 0.4f;
			GameManager.instance.busPlayer.crashSoundFx.playEx();
			hasCrashed = true;
			rBody.freezeRotation = false;
		}
	}

}
