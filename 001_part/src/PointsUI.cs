/*
 * Writes an integer score as plain text into its label.
 */
using UnityEngine;
using TMPro;

public class PointsUI : MonoBehaviour
{
	public TextMeshProUGUI scoreText;

	public void SetPoints(int score)
	{
        scoreText.text = score.ToString();
	}
}
