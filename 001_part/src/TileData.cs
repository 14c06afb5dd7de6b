/*
 * One tile of a level: color, column, beat and eighth position, with a runtime time derived from
 * BPM.
 */
using UnityEngine;

[System.Serializable]
public class TileData
{
	public string color;
	public int column;

	public int position;
	public int beat;


	[System.NonSerialized]
	public float time;

	[System.NonSerialized]
	public bool isCoin;

	public void CalculateTime(float bpm)
	{
		// Beats are 1-based and position counts eighths. For example, bpm 120, beat 3 and position
		// 4 give 0.5 × (2 + 0.5) = 1.25 s.
		time = 60f / bpm * (beat - 1 + (position / 8f));
	}
}
