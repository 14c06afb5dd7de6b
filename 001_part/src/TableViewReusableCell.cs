/*
 * Serializable pairing of a string id with a prefab, editable in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class TableViewReusableCell
{
	public string id;
	public GameObject prefab;
}
