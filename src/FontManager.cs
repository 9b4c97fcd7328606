/*
 * Holds font references assigned in the inspector for other code to look up. It has no behaviour
 * of its own.
 */
using UnityEngine;

public class FontManager : MonoBehaviour 
{
	public UIFont openSans18Semibold = null;
	public UIFont openSans18Bold = null;
    public UIFont openSans22Bold = null;
    public UIFont openSans24Bold = null;
	public UIFont openSans18Regular = null;
	public UIFont openSans18Italic = null;
	public UIFont fancyFont30Italic = null;
}
