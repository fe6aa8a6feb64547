/*
 * After a random two to ten second delay, sets animator bool guard.
 */
using UnityEngine;
using System.Collections;

public class Guard : MonoBehaviour
{
	public Animator	anim;

	IEnumerator Start ()
	{
		yield return new WaitForSeconds(Random.Range(2f, 10f));
		anim.SetBool("guard", true);
	}	
}
