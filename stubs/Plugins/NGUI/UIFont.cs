// Replacement for NGUI 2.x's UIFont. The font's glyphs are art the repository does not hold, so
// every character is taken as half a line height wide.
using System.Text.RegularExpressions;
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle
	{
		None,
		Uncolored,
		Colored,
	}

	// The size of the printed text in line heights, as NGUI gives it; with encoding, NGUI's colour
	// codes ([rrggbb] and [-]) take no room.
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		if (string.IsNullOrEmpty(text))
		{
			return Vector2.zero;
		}
		if (encoding)
		{
			text = Regex.Replace(text, @"\[([0-9a-fA-F]{6}|-)\]", "");
		}
		string[] lines = text.Split('\n');
		int longest = 0;
		foreach (string line in lines)
		{
			longest = Mathf.Max(longest, line.Length);
		}
		return new Vector2(longest * 0.5f, lines.Length);
	}
}
