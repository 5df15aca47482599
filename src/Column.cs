/*
 * Component holding an id, a column index and a moved flag.
 */
using UnityEngine;


public class Column : MonoBehaviour {

    public int id;
    public int column;
    public bool isMoved;
}
