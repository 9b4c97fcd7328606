using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Dialog base that puts a background template under itself on Awake and fits the content to it.
/// </summary>
public class DialogCore : GameBaseObject
{
    #region inspector booted objects
    public GameObject dialogBackgroundPrefab;        // dialog background prefab
    private DialogTemplate templateScript;            // script to handle the instanced prefab    
    public GameObject dialogContents;                 // cloned and attached to the tepmlate script on launch
    public GameObject contentAnchor;                   // cloned and attached to the tepmlate script on launch
    #endregion

    /// <summary>
    /// Init the object before everything else
    /// </summary>
    private void Awake()
    {
        // init dialog background
        if (dialogBackgroundPrefab != null)
        {
            // dialogContents must carry a UIAnchor when a background prefab is set.
            templateScript = NGUITools.AddChild(this.gameObject, dialogBackgroundPrefab).GetComponent<DialogTemplate>();
        // assign the dialog background to the anchors widget container
            dialogContents.GetComponent<UIAnchor>().widgetContainer = templateScript.dialogBackground;
        }
        if (contentAnchor != null)
        {
            // templateScript is null when no background prefab was given, so the UIStretch is
            // only set up when a template exists.
            UIStretch uiStretch = contentAnchor.GetComponent<UIStretch>();
            if (uiStretch != null && templateScript != null)
            {
                uiStretch.widgetContainer = templateScript.dialogBackground;
                uiStretch.style = UIStretch.Style.Both;
            }
        }
    }

    /// <summary>
    /// Does nothing if no background template was created.
    /// </summary>
    public void SetDialogTitle(string title)
    {
        if(templateScript != null)
        {
            templateScript.dialogTitle.text = title;
                    }        
        }
    }
