/*
 * Parses three or four semicolon-separated 0–255 channels into a Color, opaque by default;
 * "255;0;0" gives red, any other count gives black.
 */
using UnityEngine;

public static class ColorHelper {
	public static Color FromString(string str) {
		string[] channels = str.Split(new[] { ';' });
		if (channels.Length < 3 || channels.Length > 4) {
			return Color.black;
		}
		Color color = new Color();

		color.r = float.Parse(channels[0]) / 255f;
		color.g = float.Parse(channels[1]) / 255f;
		color.b = float.Parse(channels[2]) / 255f;
		if (channels.Length >= 4) {
			color.a = float.Parse(channels[3]) / 255f;
		}
		else {
			color.a = 1f;
		}

		return color;
	}
}
