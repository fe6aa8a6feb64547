/*
 * A Unity component with no behaviour of its own; it only exposes a text mesh and a transform as
 * public fields.
 */
using UnityEngine;

public class Tabela : MonoBehaviour
{
	public TextMesh insideText;

	public Transform camNode;
}
