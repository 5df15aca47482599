/*
 * Holds one board tile's grid position, colour, type and state flags.
 */
using UnityEngine;

public class Star : MonoBehaviour {

	public int id;
	public int column;
	public int row;
	public int color;
	public string type;
	public bool isClicked;
	public bool isMoved;
}
