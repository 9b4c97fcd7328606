using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Holds references to the parts of a dialog background prefab, filled in from the inspector.
/// </summary>
public class DialogTemplate : GameBaseObject
{
    #region inspector public objects
    public UILabel dialogTitle;                       // dialog title (if any)
    public UISlicedSprite dialogBackground;
    public GameObject closeCollider;
    #endregion

    /// <summary>
    /// Init the object before everything else
    /// </summary>
    private void Awake()
    {

    }


}
