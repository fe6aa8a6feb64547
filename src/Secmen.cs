/*
 * Holds a crowd member's animator and its current animation state number.
 */
using UnityEngine;

public class Secmen : MonoBehaviour {

	public Animator	animator;

	public int animState;
}
