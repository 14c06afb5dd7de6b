/*
 * A serializable level: the track BPM and its tiles, read and written as JSON.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LevelData 
{
	public float bpm;
	public List<TileData> tiles;
}
