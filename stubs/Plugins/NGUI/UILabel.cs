// Replacement for NGUI 2.x's UILabel: holds its text, font, colour and layout settings, and gives
// the text as NGUI prints it (processedText: wrapped at lineWidth pixels, cut at maxLineCount lines),
// measured with UIFont.CalculatePrintedSize. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline,
	}

	public string text = "";
	public UIFont font;
	public int lineWidth;
	public int maxLineCount;
	public bool supportEncoding = true;
	public UIFont.SymbolStyle symbolStyle = UIFont.SymbolStyle.Uncolored;
	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;

	public string processedText
	{
		get
		{
			List<string> lines = new List<string>();
			foreach (string paragraph in (text ?? "").Split('\n'))
			{
				string line = null;
				foreach (string word in paragraph.Split(' '))
				{
					string longer = line == null ? word : line + " " + word;
					if (line != null && lineWidth > 0 && PrintedWidth(longer) > lineWidth)
					{
						lines.Add(line);
						longer = word;
					}
					line = longer;
				}
				lines.Add(line);
			}
			if (maxLineCount > 0 && lines.Count > maxLineCount)
			{
				lines.RemoveRange(maxLineCount, lines.Count - maxLineCount);
			}
			return string.Join("\n", lines);
		}
	}

	// In pixels: the font measures in line heights, and a label's scale is its font size.
	float PrintedWidth(string line)
	{
		return font == null ? 0f : font.CalculatePrintedSize(line, supportEncoding, symbolStyle).x * transform.localScale.x;
	}
}
