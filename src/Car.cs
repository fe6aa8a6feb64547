/*
 * Moves a traffic car straight back toward the bus at its speed plus a sideways slide, tilting its
 * body pivots, scoring once when passed or hit, and removing it once it falls behind the bus. Only
 * one tween per pivot is kept alive.
 */
using UnityEngine;
using DG.Tweening;

public class Car : Vehicle {

	float slide = 0;

	public float realSpeed;
	float prevRealSpeed;

	float lastPosX;
	float speedDiff;

	Tweener pivotXtween, pivotYtween;

	void Update () {
		rBody.velocity = new Vector3(slide, 0, -speed);
		rBody.AddTorque(0, -slide * 5, 0);
		// hasCrashed doubles as an already-scored flag: passing gives (5 − level) × 0.4, so level
		// 0 gives 2.
		if (!hasCrashed && transform.position.z - 0.1f > GameManager.instance.busPlayer.transform.position.z) {
			hasCrashed = true;
			GameManager.instance.addPointEffect(transform, (5 - Common.selectedLevel) * 0.4f);
		}
		speedDiff = Helpers.linearClose(speedDiff, Mathf.Clamp(realSpeed - prevRealSpeed, -0.5f, 0.5f) * 5, 5);
		if (Mathf.Abs(lastPosX - rBody.position.x) < 0.0001f) {
			if (pivotXtween != null) {
				pivotXtween.Kill();
			}
			pivotXtween = pivotX.transform.DOLocalRotate(new Vector3(speedDiff, 0, 0), 0.2f).SetEase(Ease.OutQuad);
			if (pivotYtween != null) {
				pivotYtween.Kill();
			}
			pivotYtween = pivotY.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.5f);
		} else {
			if (pivotXtween != null) {
				pivotXtween.Kill();
			}
			pivotXtween = pivotX.transform.DOLocalRotate(new Vector3(speedDiff, -rBody.velocity.x * 10, 0), 0.2f).SetEase(Ease.OutQuad);
			if (pivotYtween != null) {
				pivotYtween.Kill();
			}
			pivotYtween = pivotY.transform.DOLocalRotate(new Vector3(0, 0, rBody.velocity.x * 20), 0.5f);
		}
		lastPosX = rBody.position.x;
		prevRealSpeed = realSpeed;

		if (transform.position.z - 1.5f > GameManager.instance.busPlayer.transform.position.z) {
			if (pivotXtween != null) {
				pivotXtween.Kill();
			}
			if (pivotYtween != null) {
				pivotYtween.Kill();
			}
			// Removed once 1.5 behind the bus.
			Destroy(gameObject);
		}
	}

	void OnCollisionEnter(Collision collision) {
		if (collision.gameObject.name == "Bus") {
			// Slides away from the bus's side: a bus at greater x gives −0.4.
			slide = Mathf.Sign(collision.transform.position.x - transform.position.x) * -0.4f;
			crash();
		} else if (collision.gameObject.name == "Car") {

		}
	}

	public void policeEscape(Police _police) {
		// Cars beyond ±0.13 slide inward; cars between slide away from the police car.
		if (transform.position.x < -0.13f) {
			slide = 0.5f;
		} else if (transform.position.x > 0.13f) {
			slide = -0.5f;
		} else {
			slide = Mathf.Sign(_police.transform.position.x - transform.position.x) * -0.5f;
		}
	}

	public void crash() {
		if (!hasCrashed) {
			GameManager.instance.busPlayer.crashSoundFx.playEx();
			hasCrashed = true;
			rBody.freezeRotation = false;
			GameManager.instance.health -= 10;
			// Costs 10 health and −3 points, offset by 0.1 per policeEscort.
			GameManager.instance.addPointEffect(transform, -3 + Common.policeEscort * 0.1f);
		}
	}

}
