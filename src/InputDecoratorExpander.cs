using UnityEngine;

/// <summary>
/// Makes each decoration taller by one label line height for every line beyond the first, as the
/// input text wraps.
/// </summary>
public class InputDecoratorExpander : MonoBehaviour 
{
	//list of decoration gameobjects. expandableLabelDecorations array and decorationsOriginalHeights must bhe equal in size
	public GameObject[] expandableLabelDecorations;
	//original heights for each decoration respectively
	public float[] decorationsOriginalHeights;	
	public UILabel inputLabel;

	private int prevLines = 0;
	private string oldText = string.Empty;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (inputLabel != null)
		{
			// Re-measures only when the text changes, so the split does not run every frame.
			if (oldText != inputLabel.text)
			{
				oldText = inputLabel.text;
				CheckLabelAndDecorationsSize();
			}
		}
	}
	
	void CheckLabelAndDecorationsSize()
	{
		if (expandableLabelDecorations != null && decorationsOriginalHeights != null && expandableLabelDecorations.Length == decorationsOriginalHeights.Length)
		{
			if (inputLabel != null)
			{
				int lines = inputLabel.processedText.Split(new string[]{"\n"}, System.StringSplitOptions.None).Length;

				if (prevLines != lines) 
				{
					prevLines = lines;
					for(int i = 0; i < expandableLabelDecorations.Length; i++)
					{
						// Line 1 keeps the original height. For example, 3 lines with a label
						// scale y of 20 add 40.
						expandableLabelDecorations[i].transform.localScale = new Vector3(expandableLabelDecorations[i].transform.localScale.x, decorationsOriginalHeights[i] + (lines-1) * inputLabel.transform.localScale.y, expandableLabelDecorations[i].transform.localScale.z);
					}
				}
			}
			
		}
	}
}
