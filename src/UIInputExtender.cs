/*
 * Turns an NGUI UIInput into a caret-aware editor by keeping the text as two StringBuilders,
 * beforeCarat and afterCarat: their join is the content and their split point is the caret. Typed
 * characters enter the model through OnValidation. Keys, mouse drags and clipboard shortcuts are
 * polled in Update, and UpdateInput then writes the model back into the UIInput on each frame the
 * input is selected. Positions come from measuring text with the label's font: GetFormattedText
 * briefly swaps the label's text to read its wrapped form, and mouse points are mapped to a line
 * and column and then to a string index. Update also redraws a separate caret label and one
 * highlight texture per selected line. Focus changes save and restore the text, grow or shrink
 * decoration objects, and for single-line fields show only the tail that fits the line width.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// The UIInput is fetched in Awake, and every measurement below goes through its label.
/// </summary>
[RequireComponent(typeof(UIInput))]
public class UIInputExtender : GameBaseObject
{
    /// <summary>
    /// When true the caret is caratChar inserted into the displayed text itself; when false
    /// RefreshCaratChar draws a separate child UILabel at the caret position.
    /// </summary>
    public bool useCaratChar;
    /// <summary>
    /// Set in Awake; isValidString and ValidatedString match it against one character at a time.
    /// </summary>
    private string expression = string.Empty;
    public bool newLineOnReturn = true;
    private UIDraggablePanel panel;
    private UIInput input;
    /// <summary>
    /// Set by AddNewLine so that Update keeps forcing the input selected. OnInputSelect then
    /// rebuilds beforeCarat from the input's text instead of putting the caret at the end, and
    /// clears the flag.
    /// </summary>
    private bool selectNext;
    public bool textSelection = true;
    public Color selectionColor = Color.cyan;
    public string caratChar = "|";
    public bool blinkingCarat = true;
    public bool updateColliderBounds = true;
    private bool blinkOn = true;
    /// <summary>
    /// Selection anchor, as an index into the text without the caret character; -1 means no anchor.
    /// The other end of the selection is the caret.
    /// </summary>
    private int selectionStart = -1;
    /// <summary>
    /// Text left of the caret; its length is the caret index. It stays null until focus, SetText or
    /// ClearText creates it, and BuildString falls back to input.text until then.
    /// </summary>
    private StringBuilder beforeCarat;
    /// <summary>
    /// Text right of the caret. Both SetCaratTo overloads build new builders for the two halves
    /// instead of moving characters between them.
    /// </summary>
    private StringBuilder afterCarat;
    private UILabel caratLabel;
    /// <summary>
    /// Selection as last drawn by RefreshSelection; highlight objects are rebuilt only when
    /// Selection differs from it.
    /// </summary>
    private Vector2 oldSelection;
    private Material selectionMaterial;
    /// <summary>
    /// Set by a press on the area and cleared by the click handler. While it is set and the left
    /// button is held, Update moves the caret to the pointer, so the range from selectionStart
    /// follows the drag.
    /// </summary>
    private bool mouseSelecting;
    /// <summary>
    /// Highlight objects parented to this transform, one per selected line, destroyed and recreated
    /// whenever the selection changes.
    /// </summary>
    private List<UITexture> selectionBackgrounds = new List<UITexture>();
    /// <summary>
    /// Collider center and size as found in Awake. UpdateInput never makes the collider smaller
    /// than this and only grows its height to fit the text.
    /// </summary>
    private Bounds minCollider;
    /// <summary>
    /// True when the label allows more than one line (maxLineCount 0 or above 1) and wraps at a
    /// positive lineWidth; decorations resize only then.
    /// </summary>
    private bool isMultiLine;
    public bool useValidation;
    /// <summary>
    /// Set when an editing key first goes down; Update clears it once none of the six repeatable
    /// keys is held.
    /// </summary>
    private bool longPressRunning;
    public bool dropHalf = true;
    /// <summary>
    /// The UIInput's placeholder, hidden while focused and put back on focus loss.
    /// </summary>
    private string defText = string.Empty;
    private bool waitForTextChangeInit;
    private string currentText;
    /// <summary>
    /// Line of the caret when a mouse press anchored the selection; together with the caret's
    /// current line it gives the top line of the highlight.
    /// </summary>
    private int selectionStartLine;
    public GameObject[] expandableLabelDecorations;
    /// <summary>
    /// Each decoration's localScale.y from Awake, in the order of expandableLabelDecorations; extra
    /// line heights are added to these.
    /// </summary>
    private float[] decorationsOriginalHeights;
    private float caratOffset;
    /// <summary>
    /// Mirrors focus as reported by OnInputSelect; decorations grow only while it is true, unless
    /// the resize is forced.
    /// </summary>
    public bool actuallyHasFocus;
    /// <summary>
    /// Set on focus loss. For a single-line field the next area click is ignored and clears it.
    /// </summary>
    private bool skipNextFocus;
    public bool minimizeMultiLineWhenNotFocused;
    public bool dropFirstLine;
    /// <summary>
    /// Seconds an editing key must be held before it starts repeating.
    /// </summary>
    public float longPressDelay = 0.75f;
    /// <summary>
    /// Countdown to the next repeat. It is reset to longPressDelay on key down and to
    /// longPressDelayRepeatDelay after each repeat.
    /// </summary>
    private float longPressDelayRemaining = 0.75f;
    /// <summary>
    /// Seconds between repeats once a held key has passed longPressDelay.
    /// </summary>
    private float longPressDelayRepeatDelay = 0.025f;
    /// <summary>
    /// Shared by every instance: holds the state of the latest select or deselect of any extender,
    /// and any instance clears it when destroyed.
    /// </summary>
    public static bool someInputActivated;
    /// <summary>
    /// Full text saved by MinimizeDecorations before the field is cut to its first line;
    /// OnInputSelect puts it back into input.text on refocus.
    /// </summary>
    private string textBeforeMinimize = string.Empty;
    /// <summary>
    /// One-shot flag set on focus gain. The next SetCaratTo(line, pos) on a single-line field uses
    /// the raw text and keeps the old caret index instead of the clicked column, then clears the
    /// flag.
    /// </summary>
    private bool singleLineFocused;
    /// <summary>
    /// Text at the last focus loss, or as given to SetText. When it is non-empty, refocus rebuilds
    /// the model from it instead of from input.text, which may hold a trimmed or first-line
    /// version.
    /// </summary>
    public string unfocusedText = string.Empty;
    public Color32 caratColor = new Color32(25, 23, 21, 255);
    private static Texture2D selectionTexture = null;

    public int LineOfCarat
    {
        get
        {
            int line = 0;
            string text = string.Empty; ;
            if (beforeCarat != null && beforeCarat != null && beforeCarat.Length > 0)
            {
                text = GetFormattedText(beforeCarat.ToString() + afterCarat.ToString());
                try
                {
                    text = text.Substring(0, GetFormattedText(beforeCarat.ToString()).Length);
                }
                catch(Exception e)
                {
                    // The cut throws when wrapping beforeCarat alone yields more characters than
                    // the full wrap; the line is then counted from the uncut full text.
                    LogError("LIneOfCarat failed, text lenght: " + text.Length + ", before carat lenght: " +beforeCarat.Length);
                }
            }
            line = GetNumberOfLines(text) - 1;
            return line;
        }
    }

    /// <summary>
    /// World point at the top-right of the caret: the right edge of the caret line's text before
    /// the caret, at the top of that line. Before the model exists it is the input's own position.
    /// </summary>
    public Vector2 CaratWorldPosition
    {
        get
        {
            if (beforeCarat == null)
            {
                return input.transform.position;
            }
            string text = GetFormattedText(beforeCarat.ToString() + afterCarat.ToString());
            int caratPos = 0;
            
            // The caret index is clamped to the wrapped text's length, so the Substring below
            // cannot run past its end.
            if (text.Length >= beforeCarat.Length)
            {
                caratPos = beforeCarat.Length;
            }
            else
            {
                caratPos = text.Length;
            }
            
            text = text.Substring(0, caratPos);
            Bounds textBounds = GetLineBounds(text, LineOfCarat);
            // center.x + extents.x is the box's right edge, and center.y + size.y / 2 its top
            // edge.
            Vector2 caratWorldPos = new Vector2(textBounds.center.x + textBounds.extents.x, textBounds.center.y + textBounds.size.y / 2);
            return caratWorldPos;
        }
    }

    /// <summary>
    /// Caret index into the text without the caret character; 0 before the model exists.
    /// </summary>
    public int CaratTextPosition
    {
        get
        {
            if (beforeCarat != null)
            {
                return beforeCarat.Length;
            }
            return 0;
        }
    }

    /// <summary>
    /// Selected range as (start, end) with start &lt;= end, ordered from the anchor and the caret.
    /// Example: anchor 7 and caret 3 give (3, 7). Without an anchor it is (-1, -1). An anchor equal
    /// to the caret gives a zero-width range that IsTextSelected rejects.
    /// </summary>
    public Vector2 Selection
    {
        get
        {
            if (selectionStart < 0)
            {
                return new Vector2(-1, -1);
            }
            if (selectionStart < CaratTextPosition)
            {
                return new Vector2(selectionStart, CaratTextPosition);
            }
            else
            {
                return new Vector2(CaratTextPosition, selectionStart);
            }
        }
    }

    /// <summary>
    /// Characters in the Selection range, taken from the text without the caret character. A (-1,
    /// -1) or out-of-range selection makes Substring throw, and an empty string is returned
    /// instead.
    /// </summary>
    public string SelectedText
    {
        get
        {
            if (BuildString(false) == string.Empty)
            {
                return string.Empty;
            }
            try
            {
                return BuildString(false).Substring((int)Selection.x, (int)Selection.y - (int)Selection.x);
            }
            catch (Exception e)
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// True only for a non-empty range with both ends set.
    /// </summary>
    public bool IsTextSelected
    {
        get
        {
            return ((Selection.x >= 0 && Selection.y >= 0) && (Selection.x != Selection.y));
        }
    }

    /// <summary>
    /// Sets up validation, the collider baseline, multi-line detection and the decoration expander,
    /// then disables this component; Update therefore runs only after something enables it, and
    /// OnEnable then restarts the blinker. UpdateInput, GetTextBoundsLocal and GetFormattedText
    /// also call it whenever input is still null.
    /// </summary>
    private void Awake()
    {
        expression = @"^[a-z\sæÆøØåÅéÉöÖäÄüÜñÑõÕéÉáÁóÓôÔ0-9 ]$";
        UIInputValidator v = GetComponent<UIInputValidator>();
        if(v != null)
        {
            v.enabled = true;
        }
        input = this.GetComponent<UIInput>();
        // The collider is captured only while minCollider is still zero-sized, so a repeated Awake
        // keeps the first size.
        if (minCollider.size == Vector3.zero && collider is BoxCollider)
        {
            minCollider = new Bounds(((BoxCollider)collider).center, ((BoxCollider)collider).size);
        }
        // Example: maxLineCount 0 with lineWidth 200 is multi-line; maxLineCount 1, or lineWidth
        // 0, is not.
        isMultiLine = (input.label.maxLineCount == 0 || input.label.maxLineCount > 1) && input.label.lineWidth > 0;
        // Heights are recorded only for multi-line fields. Otherwise decorationsOriginalHeights
        // stays null and the resize methods skip the decorations.
        if(isMultiLine && expandableLabelDecorations != null)
        {
            decorationsOriginalHeights = new float[expandableLabelDecorations.Length];
            int i = 0;
            foreach (GameObject go in expandableLabelDecorations)
            {
                decorationsOriginalHeights[i] = go.transform.localScale.y;
                i++;
            }
        }
        // The component is added by type name and receives the same decoration array, original
        // heights and label.
        var test = this.gameObject.AddComponent("InputDecoratorExpander") as InputDecoratorExpander;
        test.expandableLabelDecorations = expandableLabelDecorations;
        test.decorationsOriginalHeights = decorationsOriginalHeights;
        test.inputLabel = input.label;

        enabled = false;

    }

    private void OnDestroy()
    {
        // Cleared regardless of which instance last had focus.
        someInputActivated = false;

    }

    void OnEnable()
    {
        RestartBlinker();
    }

    /// <summary>
    /// Passes a scroll delta to panel while this component is enabled and its object active;
    /// nothing happens while panel is null.
    /// </summary>
    void OnScroll(float delta)
    {
        if (enabled && gameObject.activeInHierarchy)
        {
            if (panel != null)
            {
                panel.Scroll(delta);
            }
        }
    }

    /// <summary>
    /// Shows the caret at once and restarts the 0.75 s cycle, so the caret is visible right after
    /// each edit or move. StopCoroutine by name only stops coroutines that were started by name, as
    /// Blinker is here.
    /// </summary>
    void RestartBlinker()
    {
        blinkOn = true;
        StopCoroutine("Blinker");
        StartCoroutine("Blinker");
    }

    /// <summary>
    /// Toggles caret visibility every 0.75 s; with blinkingCarat off it keeps the caret on.
    /// </summary>
    IEnumerator Blinker()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.75f);
            if (blinkingCarat)
            {
                blinkOn = !blinkOn;
            }
            else
            {
                blinkOn = true;
            }
        }
    }

    void OnSubmit()
    {
    }

    /// <summary>
    /// Replaces any selection with a hard line break at the caret. The input is written without the
    /// caret character, and selectNext makes Update reselect the input, after which OnInputSelect
    /// rebuilds beforeCarat from input.text minus the length of afterCarat.
    /// </summary>
    public void AddNewLine()
    {
        DeleteSelectedText();

        beforeCarat.Append("\n");
        RestartBlinker();
        SpringDragPanelToCarat();
        UpdateInput(false);
        selectNext = true;
    }

    /// <summary>
    /// Moves the caret to the clicked point, acting only on frames where the left button went down
    /// or up. A single-line field ignores the first click after focus loss and every click while
    /// unfocused. An anchor that forms no visible selection is dropped, so a plain click ends
    /// selecting; a drag keeps its anchor, and the caret goes to the release point.
    /// </summary>
    void OnAreaClick(GameObject go)
    {
        if(!UnityEngine.Input.GetMouseButtonDown(0) &&
           !UnityEngine.Input.GetMouseButtonUp(0))
        {
            return;
        }
        if (skipNextFocus && input.label.maxLineCount == 1)
        {
            skipNextFocus = false;
            return;
        }
        if(!actuallyHasFocus && input.label.maxLineCount == 1)
        {
            return;
        }
        if (!IsTextSelected)
        {
            selectionStart = -1;
        }
        Vector3 worldPos = Input.mousePosition;
        worldPos = UICamera.mainCamera.ScreenToWorldPoint(worldPos);

        SetCaratToWorldPos(worldPos);
        // Ends the drag tracking started by OnAreaPress.
        mouseSelecting = false;
    }

    /// <summary>
    /// On a left press with selection enabled, anchors a new selection at the pressed character and
    /// moves the caret there. A press outside the text anchors at index 0. mouseSelecting then lets
    /// Update extend the selection while the button stays down.
    /// </summary>
    void OnAreaPress(GameObject go, bool state)
    {
        if (!UnityEngine.Input.GetMouseButtonDown(0) && 
            !UnityEngine.Input.GetMouseButtonUp(0))
        {
            return;
        }
        
        if (state && textSelection)
        {
            if (!actuallyHasFocus && input.label.maxLineCount == 1)
            {
                return;
            }
            Vector3 worldPos = Input.mousePosition;
            worldPos = UICamera.mainCamera.ScreenToWorldPoint(worldPos);
            int[] textPos = WorldToTextPos(worldPos);
            if (textPos != null && textPos.Length == 2)
            {

                // The line and column of the wrapped text become a flat index through
                // LinePosToStringPos.
                selectionStart = LinePosToStringPos(textPos[0], textPos[1]);
                SetCaratTo(selectionStart);

                mouseSelecting = true;
                selectionStartLine = LineOfCarat;
            }
            else
            {
                selectionStart = LinePosToStringPos(0, 0);
                SetCaratTo(selectionStart);

                mouseSelecting = true;
                selectionStartLine = LineOfCarat;
            }
        }

    }

    /// <summary>
    /// Empties the model, both saved copies and the input, and drops any selection; the caret ends
    /// at 0.
    /// </summary>
    public void ClearText()
    {
        unfocusedText = string.Empty;
        textBeforeMinimize = string.Empty;
        beforeCarat = new StringBuilder();
        afterCarat = new StringBuilder();
        selectionStart = -1;
        input.text = string.Empty;
    }

    /// <summary>
    /// Handles focus gain and loss. On gain the placeholder is hidden, decorations grow to the
    /// text, and the model is rebuilt with the caret at the end, or from input.text after
    /// AddNewLine. On loss the text goes into unfocusedText, the field may be cut to its first
    /// line, the placeholder returns, and single-line text is trimmed to its visible tail.
    /// </summary>
    void OnInputSelect(GameObject go, bool state)
    {
        someInputActivated = state;
        if (state)
        {
            defText = input.defaultText;
            input.defaultText = string.Empty;
            actuallyHasFocus = true;
            if (minimizeMultiLineWhenNotFocused)
            {
                CheckLabelAndDecorationsSize(false);
            }
        }
        else
        {
            actuallyHasFocus = false;
            unfocusedText = BuildString(false);
            if (minimizeMultiLineWhenNotFocused)
            {
                MinimizeDecorations();
            }
            input.defaultText = defText;
            
            skipNextFocus = true;
            // Leading characters are removed until the printed width, scaled by the label's
            // localScale.x, is below lineWidth. Example: with lineWidth 100 and text printing 130
            // wide, characters drop from the front one at a time until it prints under 100, so the
            // end of the text stays visible.
            if (input.label.maxLineCount == 1)
            {
                string txt = BuildString(false);
                input.text = string.Empty;
                Vector2 size = input.label.font.CalculatePrintedSize(txt, input.label.supportEncoding, input.label.symbolStyle);
                size.x = size.x * input.label.transform.localScale.x;
                if(size.x >= input.label.lineWidth)
                {
                    while(size.x >= input.label.lineWidth)
                    {
                        txt = txt.Remove(0, 1);
                        size = input.label.font.CalculatePrintedSize(txt, input.label.supportEncoding, input.label.symbolStyle);
                        size.x = size.x * input.label.transform.localScale.x;
                    }
                    input.text = txt;
                }
                else
                {
                    input.text = txt;
                }
            }
        }

        if (state)
        {
            if (selectNext)
            {
                selectNext = false;
                if (useCaratChar)
                {
                    // With useCaratChar the input text holds one extra caret character, so one
                    // more character is dropped; everything ahead of the text after the caret
                    // becomes beforeCarat.
                    beforeCarat = new StringBuilder(input.text.Substring(0, input.text.Length - afterCarat.Length - 1));
                }
                else
                {
                    beforeCarat = new StringBuilder(input.text.Substring(0, input.text.Length - afterCarat.Length));
                }
            } else {
                // Marks the first caret placement after focus for the single-line handling in
                // SetCaratTo.
                singleLineFocused = true;
                if (minimizeMultiLineWhenNotFocused) {
                    input.text = textBeforeMinimize;
                }
                // unfocusedText keeps the full text even when the field shows a trimmed or
                // first-line version.
                if(unfocusedText != string.Empty)
                {
                    beforeCarat = new StringBuilder(unfocusedText); 
                } else {
                    beforeCarat = new StringBuilder(input.text);
                }
                // The caret goes to the end of the text.
                afterCarat = new StringBuilder();
                UpdateInput();
            }

            SpringDragPanelToCarat();
        }
        else if (input.label.maxLineCount != 1)
        {
            // Multi-line fields are redrawn on focus loss, without the caret character unless
            // selectNext is set.
            UpdateInput(selectNext);
        }
    }

    /// <summary>
    /// When the model built with its caret character is longer than the input's text, the input is
    /// behind the model. The selection is then removed and the model is written back; otherwise
    /// only the decorations resize.
    /// </summary>
    void OnInputChange(GameObject go, string text)
    {
        text = text.Replace("\n", " ");
        if (input.text != null)
        {
            if (BuildString(true).Length > input.text.Length)
            {
                if (IsTextSelected)
                {
                    DeleteSelectedText();
                }
                RestartBlinker();
                SpringDragPanelToCarat();
                UpdateInput();
            }
            else
            {
                CheckLabelAndDecorationsSize();
            }
        }
    }

    /// <summary>
    /// Takes over character entry. A valid character replaces any selection and is appended at the
    /// caret, with a newline turned into a space. The UIInput receives '\0' for every character,
    /// valid or not. Example: with maxChars 10, no selection and 10 characters present, nothing is
    /// appended.
    /// </summary>
    char OnValidation(string currentText, char nextChar)
    {
        if (isValidString(nextChar.ToString()))
        {
            if (nextChar.ToString() == "\n")
            {
                nextChar = ' ';
            }
            DeleteSelectedText();
            // The limit is checked against the full text without the caret character. A maxChars
            // of zero means no limit.
            if (input.maxChars <= 0 || BuildString(false).Length < input.maxChars)
            {
                beforeCarat.Append(nextChar);
            }
            UpdateInput();
            SpringDragPanelToCarat();
            RestartBlinker();
            return '\0';
        }
        return '\0';
    }

    /// <summary>
    /// With withCarat and useCaratChar, caratChar sits between the two halves. Before both builders
    /// exist the input's text is returned.
    /// </summary>
    string BuildString(bool withCarat)
    {
        if (beforeCarat != null && afterCarat != null)
        {
            if(withCarat && useCaratChar)
            {
                return beforeCarat.ToString() + caratChar + afterCarat.ToString();
            }
            else
            {
                return beforeCarat.ToString() + afterCarat.ToString();
            }
        }
        return input.text;
    }

    /// <summary>
    /// A selection that starts at the caret is removed from the text after the caret. Otherwise it
    /// is removed from the text before the caret, when it ends at or before that text's end.
    /// </summary>
    void DeleteSelectedText()
    {

        // Example: with beforeCarat "hello", afterCarat " world" and anchor 2, Selection is (2,
        // 5), so 3 characters leave beforeCarat at index 2, leaving "he". With anchor 8, Selection
        // is (5, 8) and 3 characters leave the start of afterCarat. When neither case applies
        // nothing is removed, but the anchor is still cleared.
        if (IsTextSelected)
        {
            if (afterCarat.Length > 0 || beforeCarat.Length > 0)
            {
                int amountToRemove = (int)Mathf.Abs(Selection.y - Selection.x);
                if ((int)Selection.x == CaratTextPosition && afterCarat.Length > 0)
                {
                    
                    afterCarat.Remove(0, amountToRemove);
                }
                else
                {
                    if (beforeCarat.Length > 0)
                    {
                        if((int)Selection.x + amountToRemove <= beforeCarat.Length)
                        {
                            beforeCarat.Remove((int)Selection.x, amountToRemove);
                        } 
                    }
                }
                // Writes the label directly; UpdateInput later brings input.text in line.
                input.label.text = BuildString(false);
                selectionStart = -1;
            }
        }
    }

    /// <summary>
    /// Runs before each keyboard caret move. With Shift held and selection enabled, it anchors at
    /// the caret's current index when no anchor exists, so the move extends a selection; without
    /// Shift it drops the anchor.
    /// </summary>
    void CheckSelection()
    {
        bool isPressed = UnityEngine.Input.GetKey(KeyCode.LeftShift) || UnityEngine.Input.GetKey(KeyCode.RightShift);
        if (isPressed && textSelection)
        {
            if (selectionStart < 0)
            {
                selectionStart = CaratTextPosition;
            }
        }
        else
        {
            selectionStart = -1;
        }
    }

    /// <summary>
    /// Keeps the caret display in line with useCaratChar. An in-text caret removes the separate
    /// label; otherwise the label is created once with the input's font and scale, and is placed at
    /// the caret with the blink state while the input is selected.
    /// </summary>
    void RefreshCaratChar()
    {
        if (useCaratChar)
        {
            if (caratLabel)
            {
                UnityEngine.Object.DestroyImmediate(caratLabel.gameObject);
                
            }
        }
        else
        {
            if (!caratLabel)
            {
                GameObject go = new GameObject("Carat", typeof(UILabel));
                go.transform.parent = transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.identity;
                go.layer = this.gameObject.layer;
  
                caratLabel = go.GetComponent<UILabel>();
                caratLabel.color = caratColor;
                caratLabel.font = input.label.font;
                caratLabel.text = caratChar;
                go.transform.localScale = input.label.transform.localScale;
                caratLabel.enabled = false;
            }

            if (caratLabel)
            { 
                if (input.selected)
                {
                    caratLabel.enabled = blinkOn;
                    // Lowers the label from the line's top by half the caret glyph's height at the
                    // label's depth. The local position is then rounded to whole units.
                    caratLabel.transform.position = new Vector3(CaratWorldPosition.x, CaratWorldPosition.y - GetTextBounds(caratChar).size.y/2f, input.label.transform.position.z);
                    Vector3 localpos = caratLabel.transform.localPosition;
                    caratLabel.transform.localPosition = new Vector3(Mathf.Round(localpos.x), Mathf.Round(localpos.y), localpos.z);
                }
                else
                {
                    caratLabel.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the highlights only when the selection changed. The text before the selection start
    /// is wrapped to find the partial line where the selection begins; wrapping that partial line
    /// together with the selected text gives the lines the selection spans. One UITexture per line
    /// is placed one line height lower per line, starting from the selection's top line, one unit
    /// in front in z.
    /// </summary>
    void RefreshSelection()
    {
        if (textSelection)
        {
            if (oldSelection != Selection)
            {
                foreach (UITexture texture in selectionBackgrounds)
                {
                    UnityEngine.Object.DestroyImmediate(texture.gameObject);
                }
                selectionBackgrounds.Clear();

                if (IsTextSelected && input.selected)
                {
                    // Wrapped text before the selection start; its line count locates the first
                    // selected line.
                    string text = GetFormattedText(BuildString(false).Substring(0, (int)Selection.x));
                    int selectedLines = GetNumberOfLines(text);

                    string[] subsplit = text.Split(new string[]
				    {
					    "\n"
				    }, StringSplitOptions.None);

                    // The part of the first selected line that lies before the selection.
                    string lastLine = subsplit[subsplit.Length - 1];

                    Bounds firstLineBounds = GetLineBoundsLocal(text, selectedLines - 1);

                    // The top of the selection is the smaller of the anchor line and the caret's
                    // line, so lines are counted from the top even when dragging upward.
                    int lineOfCarat = selectionStartLine;
                   

                    // Wrapping the partial line together with the selection reproduces where the
                    // selected text breaks; the partial line is then removed so the first box
                    // covers only selected text. Example: partial line "ab" and selection "cd ef"
                    // wrapping as "abcd\nef" give two boxes, the first starting after the width of
                    // "ab".
                    string fullsegment = GetFormattedText(lastLine + SelectedText);
                    int lines = GetNumberOfLines(fullsegment);

                    if (lastLine.Length > 0)
                    {
                        fullsegment = fullsegment.Replace(lastLine, string.Empty);
                    }

                    if (selectionStartLine > LineOfCarat)
                    {
                        lineOfCarat = LineOfCarat;
                    }

                    for (int i = 0; i < lines; i++)
                    {
                        GameObject go = new GameObject("SelectionBG", typeof(UITexture));
                        go.transform.parent = transform;
                        go.transform.localRotation = Quaternion.identity;
                        go.layer = this.gameObject.layer;

                        UITexture texture = go.GetComponent<UITexture>();
                        texture.material = selectionMaterial;
                        texture.color = selectionColor;

                        Bounds textBounds = GetLineBoundsLocal(fullsegment, i);
                        // dropFirstLine lowers the first box by one line height.
                        if (i == 0)
                        {
                            float firstLineFix = 0;
                            if (dropFirstLine)
                            {
                                firstLineFix = textBounds.size.y;
                            }
                            go.transform.localPosition = new Vector3(textBounds.center.x + firstLineBounds.size.x, (-1*(i + lineOfCarat) * textBounds.size.y) - firstLineFix, textBounds.center.z - 1);
                        }
                        else
                        {
                            go.transform.localPosition = new Vector3(textBounds.center.x, (-1 * (i+ lineOfCarat) * textBounds.size.y), textBounds.center.z - 1);
                        }
                        // The texture is scaled to the line's box, so it covers exactly the
                        // measured text.
                        go.transform.localScale = textBounds.size;
                        selectionBackgrounds.Add(texture);
                    }
                }

                oldSelection = Selection;
            }
        }
    }

    /// <summary>
    /// Does nothing when the point lies on no line.
    /// </summary>
    void SetCaratToWorldPos(Vector3 worldPos)
    {
        int[] textPos = WorldToTextPos(worldPos);
        if (textPos != null && textPos.Length == 2)
        {
            SetCaratTo(textPos[0], textPos[1]);
        }
    }

    /// <summary>
    /// Maps a world point to (line, column) in the wrapped text, or null. Single-line fields use
    /// processedText, the text actually shown. Prefixes of growing length are measured from the
    /// label's left edge, and the first whose box holds the point gives the column, so a point over
    /// a character yields the column after it. Boxes move down one line per line and, with
    /// dropHalf, up half a line.
    /// </summary>
    int[] WorldToTextPos(Vector3 worldPos)
    {
        string text = GetFormattedText(BuildString(false));
        if (input.label.maxLineCount == 1)
        {
            text = input.label.processedText;
        }
        string[] split = text.Split(new string[]
        {
            "\n"
        }, StringSplitOptions.None);
        float bottemToLineCenter = 0;
        for (int i = 0; i < split.Length; i++)
        {
            Bounds textBounds = new Bounds(Vector3.zero, Vector3.zero);
            for (int j = 0; j <= split[i].Length; j++)
            {
                string seg = split[i].Substring(0, j);
                textBounds = GetTextBounds(seg);
                bottemToLineCenter = 0;
                if (dropHalf)
                {
                    bottemToLineCenter = textBounds.size.y / 2f;
                }
                textBounds.center = new Vector3(textBounds.center.x, textBounds.center.y - textBounds.size.y * i + (bottemToLineCenter), textBounds.center.z);
                // The z value is copied so that Contains compares only x and y.
                worldPos.z = textBounds.center.z;
                if (textBounds.Contains(worldPos))
                {
                    return new int[]
                    {
                        i,
                        j
                    };
                }
            }


            // When no prefix holds the point, a 200-character string is wrapped and its first line
            // is measured, giving a box about one full line wide. A point inside that box, past
            // the line's text, lands at the end of that line.
            string mockcontent = new string('A', 200);
            textBounds = GetLineBounds(GetFormattedText(mockcontent), 0);
            bottemToLineCenter = 0;
            if(dropHalf)
            {
                bottemToLineCenter = textBounds.size.y / 2f;
            }
            textBounds.center = new Vector3(textBounds.center.x, textBounds.center.y - textBounds.size.y * i + (bottemToLineCenter)  , textBounds.center.z);
            worldPos.z = textBounds.center.z;
            if(textBounds.Contains(worldPos))
            {
                return new int[] {
                    i,
                    split[i].Length
                };
            }

        }
        return null;
    }

    /// <summary>
    /// Converts (line, column) by adding each earlier line's length plus one for the break after
    /// it. Example: "hello\nworld" with (1, 2) gives 5 + 1 + 2 = 8, the index after "wo". The count
    /// is made in the wrapped text, while SetCaratTo(int) applies the result to the unwrapped text.
    /// </summary>
    int LinePosToStringPos(int line, int pos)
    {
        string text = GetFormattedText(BuildString(false));
        string[] split = text.Split(new string[]
        {
            "\n"
        }, StringSplitOptions.None);

        int textPos = pos;
        for (int i = 0; i < line; i++)
        {
            textPos += split[i].Length+1;
        }


        return textPos;


    }

    /// <summary>
    /// Scrolls the nearest parent UIDraggablePanel when the caret lies outside its clip area, whose
    /// x and y are the center and z and w the size. The spring target moves by the vertical
    /// distance to the nearer edge plus one label line height: down when the caret is above the
    /// center, up otherwise. Example: center 0, height 200, caret at 130: 30 past the top plus a
    /// line height of 20 moves the target down 50.
    /// </summary>
    void SpringDragPanelToCarat()
    {
        UIDraggablePanel panel = NGUITools.FindInParents<UIDraggablePanel>(this.gameObject);
        if (panel)
        {
            Vector4 panelRange = panel.GetComponent<UIPanel>().clipRange;
            Vector3 panelOrigRange = panel.transform.localPosition;
            Bounds cliprange = new Bounds(new Vector3(panelRange.x, panelRange.y), new Vector3(panelRange.z, panelRange.w));
            Vector3 caratPos = panel.transform.InverseTransformPoint(CaratWorldPosition);
            caratPos.z = 0f;
            float lineFix = input.label.transform.localScale.y * 1f;

            if (!cliprange.Contains(caratPos))
            {
                float diffenceFromEdge = 0;
                if (caratPos.y > cliprange.center.y)
                {
                    Vector3 inCliprange = new Vector3(caratPos.x, cliprange.center.y + cliprange.extents.y);
                    diffenceFromEdge = Vector3.Distance(caratPos, inCliprange) + lineFix;

                    SpringPanel.Begin(panel.gameObject, new Vector3(panelOrigRange.x, panelOrigRange.y - diffenceFromEdge, panelOrigRange.z), 100f);
                }
                else
                {
                    Vector3 inCliprange = new Vector3(caratPos.x, cliprange.center.y - cliprange.extents.y);
                    diffenceFromEdge = Vector3.Distance(caratPos, inCliprange) + lineFix;
                    SpringPanel.Begin(panel.gameObject, new Vector3(panelOrigRange.x, panelOrigRange.y + diffenceFromEdge, panelOrigRange.z), 100f);
                }
            }
        }
    }

    public string GetText()
    {
        return BuildString(false);
    }

    /// <summary>
    /// Replaces the text with the caret at its end. unfocusedText also takes the text, so a later
    /// focus restores it. forceUpdate resizes the decorations even without focus.
    /// </summary>
    public void SetText(string inputText, bool forceUpdate = false)
    {
        unfocusedText = inputText;
        beforeCarat = new StringBuilder();
        afterCarat = new StringBuilder();
        beforeCarat.Append(inputText);
        UpdateInput();
        if(forceUpdate)
        {
            CheckLabelAndDecorationsSize(true);
        }
    }

    /// <summary>
    /// Writes the model into the UIInput, fits the collider and resizes the decorations. Empty text
    /// only clears the input before the collider and decoration steps.
    /// </summary>
    public void UpdateInput(bool withCarat = true)
    {
        string text = BuildString(withCarat);
        if (string.IsNullOrEmpty(text))
        {
            if (input != null)
            {
                input.text = string.Empty;
            }
        }
        else
        {
            if(input == null)
            {
                Awake();
            }
            // For single-line fields only beforeCarat is measured. When it prints at least
            // lineWidth wide, leading characters drop until it fits, and only that tail is shown,
            // without the text after the caret or the caret character. Example: with lineWidth 100
            // and the text before the caret printing 120 wide, the front is trimmed until it
            // prints under 100.
            if(input.label.maxLineCount == 1)
            {
                string txt = beforeCarat.ToString();

                Vector2 size = input.label.font.CalculatePrintedSize(txt, input.label.supportEncoding, input.label.symbolStyle);
                size.x = size.x * input.label.transform.localScale.x;
                if (input.label.lineWidth > 0 && size.x >= input.label.lineWidth)
                {
                    while (size.x >= input.label.lineWidth)
                    {
                        txt = txt.Remove(0, 1);
                        size = input.label.font.CalculatePrintedSize(txt, input.label.supportEncoding, input.label.symbolStyle);
                        size.x = size.x * input.label.transform.localScale.x;
                    }
                    input.text = txt;
                }
                else
                {
                    input.text = text;
                }
            }
            else
            {
                input.text = text;
            }
        }
        if (updateColliderBounds && collider != null)
        {
            Bounds textBounds = GetTextBoundsLocal(GetFormattedText(text));
            if (textBounds.size.y > minCollider.size.y)
            {
                ((BoxCollider)collider).center = new Vector3(minCollider.center.x, textBounds.center.y, minCollider.center.z);
                ((BoxCollider)collider).size = new Vector3(minCollider.size.x, textBounds.size.y, minCollider.size.z);
            }
            else
            {
                ((BoxCollider)collider).center = minCollider.center;
                ((BoxCollider)collider).size = minCollider.size;
            }
        }
        CheckLabelAndDecorationsSize();

    }

    /// <summary>
    /// At index 0 the target -1 is out of range, and SetCaratTo leaves the halves as they are;
    /// MoveCaratRight behaves the same at the end of the text.
    /// </summary>
    public void MoveCaratLeft()
    {
        CheckSelection();
        SetCaratTo(CaratTextPosition - 1);
    }

    public void MoveCaratRight()
    {
        CheckSelection();
        SetCaratTo(CaratTextPosition + 1);
    }

    /// <summary>
    /// Aims 0.9 caret heights above the top of the caret's line, a point inside the line above, and
    /// lets hit testing choose the column there.
    /// </summary>
    public void MoveCaratUp()
    {
        CheckSelection();
        Vector3 pos = CaratWorldPosition;
        Bounds bounds = GetTextBounds(caratChar);
        pos.y += bounds.size.y * 0.9f;
        SetCaratToWorldPos(pos);
    }

    /// <summary>
    /// Aims 1.1 caret heights below the top of the caret's line, just past its bottom and inside
    /// the line below.
    /// </summary>
    public void MoveCaratDown()
    {
        CheckSelection();
        Vector3 pos = CaratWorldPosition;
        Bounds bounds = GetTextBounds(caratChar);
        pos.y -= bounds.size.y * 1.1f;
        SetCaratToWorldPos(pos);
    }

    /// <summary>
    /// Places the caret at a (line, column) of the wrapped text by rebuilding both halves from the
    /// wrapped lines. Lines are trimmed of spaces and joined by single spaces, then the old hard
    /// breaks are written back at their old indices: into a space where one is found, otherwise
    /// inserted. Example: "ab\ncd" with a hard break and the caret at the end, clicked at (1, 1),
    /// gives before "ab c"; index 2 holds a space, which becomes "\n", so the halves are "ab\nc"
    /// and "d".
    /// </summary>
    public void SetCaratTo(int line, int pos)
    {
        string text = GetFormattedText(BuildString(false));
        // On a single-line field's first placement after focus, the raw text is split instead of
        // the wrapped display.
        if (input.label.maxLineCount == 1 && singleLineFocused)
        {
            text = BuildString(false);
        }
        string[] split = text.Split(new string[]
        {
            "\n"
        }, StringSplitOptions.None);

        for (int i = 0; i < split.Length; i++)
        {
            split[i] = split[i].TrimStart(' ');
            split[i] = split[i].TrimEnd(' ');
        }


            

        // Hard break indices in each trimmed half are recorded before the halves are replaced.
        List<int> beforeCaratNewLines = new List<int>();
        List<int> afterCaratNewlines = new List<int>();
        string before = beforeCarat.ToString();
        before = before.TrimStart(' ');
        before = before.TrimEnd(' ');

        for (int i = 0; i < before.Length; i++)
        {
            if(before[i] == '\n')
            {
                beforeCaratNewLines.Add(i);
            }
        }

        int oldAfterCaratLength = afterCarat.Length;

        string after = afterCarat.ToString();
        after = after.TrimStart(' ');
        after = after.TrimEnd(' ');

        for (int i = 0; i < after.Length; i++)
        {
            if (after[i] == '\n')
            {
                afterCaratNewlines.Add(i);
            }
        }

        int oldBeforeCaratLength = beforeCarat.ToString().Length;

        beforeCarat = new StringBuilder();
        afterCarat = new StringBuilder();

        for (int i = 0; i < line; i++)
        {
            beforeCarat.Append(split[i] + " ");
        }

        // The column is clamped to the line's length.
        if (pos > split[line].Length)
        {
            pos = split[line].Length;
            if (pos < 0)
            {

                pos = 0;
            }
        }

        // On a single-line field's first placement after focus, the clicked column is replaced by
        // the old caret index.
        if(input.label.maxLineCount == 1 && singleLineFocused)
        {
            singleLineFocused = false;
            pos = oldBeforeCaratLength;
        }
        
            
            


        beforeCarat.Append(split[line].Substring(0, pos));
        afterCarat.Append(split[line].Substring(pos));

        // A space joins the rest of the clicked line to the next line, the same separator used
        // between the lines before the caret.
        if (line < split.Length - 1)
        {
            afterCarat.Append(" ");
        }

        for (int i = line + 1; i < split.Length; i++)
        {
            afterCarat.Append(split[i]);
            if (i < split.Length - 1)
            {
                afterCarat.Append(" ");
            }
        }

        // A break whose old index now lies past the new beforeCarat moves into afterCarat, shifted
        // by beforeCarat's length. If that position holds no space, the break goes to the start of
        // afterCarat, and an inserted break pushes the recorded afterCarat breaks on by one.
        for (int i = 0; i < beforeCaratNewLines.Count; i++)
        {
            if (beforeCaratNewLines[i] < beforeCarat.Length && beforeCarat[beforeCaratNewLines[i]] == ' ')
            {
                beforeCarat[beforeCaratNewLines[i]] = '\n';
            }
            else if(beforeCaratNewLines[i] < beforeCarat.Length)
            {
                beforeCarat.Insert(beforeCaratNewLines[i], '\n');
            }
            else if(afterCarat.Length > 0 && beforeCarat.Length > 0)
            {
                if (beforeCaratNewLines[i] - beforeCarat.Length > 0 && beforeCaratNewLines[i] - beforeCarat.Length < afterCarat.Length && afterCarat[beforeCaratNewLines[i] - beforeCarat.Length] == ' ')
                {
                    afterCarat[beforeCaratNewLines[i] - beforeCarat.Length] = '\n';
                }
                else
                {
                    if (afterCarat[0] == ' ')
                    {
                        afterCarat[0] = '\n';
                    }
                    else
                    {
                        afterCarat.Insert(0, '\n');
                        for (int j = 0; j < afterCaratNewlines.Count; j++)
                        {
                            afterCaratNewlines[j]++;
                        }
                    }
                }
            }
            else
            {
                if (afterCarat[beforeCaratNewLines[i]] == ' ')
                {
                    afterCarat[beforeCaratNewLines[i]] = '\n';

                }
                else
                {
                    afterCarat.Insert(beforeCaratNewLines[i], '\n');
                }
            }
        }

        // The recorded afterCarat breaks shift by however much afterCarat grew or shrank. After
        // shrinking, a first break below zero now lies in beforeCarat at its length plus that
        // negative index, and is written there when that character is a space.
        if (oldAfterCaratLength < afterCarat.Length)
        {
            for (int i = 0; i < afterCaratNewlines.Count; i++)
            {
                afterCaratNewlines[i] += afterCarat.Length - oldAfterCaratLength;
            }
        }
        else if (oldAfterCaratLength > afterCarat.Length)
        {

            for (int j = 0; j < afterCaratNewlines.Count; j++)
            {
                afterCaratNewlines[j] -= (oldAfterCaratLength- afterCarat.Length);
            }
            if(afterCaratNewlines.Count > 0 && afterCaratNewlines[0] < 0)
            {
                if(beforeCarat.Length + afterCaratNewlines[0] > 0 && beforeCarat[beforeCarat.Length + afterCaratNewlines[0]] == ' ')
                {
                    beforeCarat[beforeCarat.Length + afterCaratNewlines[0]] = '\n';
                }
                afterCaratNewlines.RemoveAt(0);
            }
        }


        // The remaining breaks go into afterCarat, replacing a space where one is found and
        // inserted otherwise.
        for (int i = 0; i < afterCaratNewlines.Count; i++)
        {
            if (afterCaratNewlines[i] >= 0 && afterCaratNewlines[i] < afterCarat.Length && afterCarat[afterCaratNewlines[i]] == ' ')
            {
                afterCarat[afterCaratNewlines[i]] = '\n';
            }
            else if(afterCaratNewlines[i] < afterCarat.Length)
            {
                afterCarat.Insert(afterCaratNewlines[i], '\n');
            }
        }

        // Only the label is written here; UpdateInput in the next Update syncs input.text.
        input.label.text = BuildString(false);
        SpringDragPanelToCarat();
        RestartBlinker();
    }

    /// <summary>
    /// Splits the text without the caret character at pos. Example: "hello" with pos 3 gives "hel"
    /// and "lo". An index below 0 or past the end leaves the halves unchanged, but the panel scroll
    /// and blink restart still run.
    /// </summary>
    public void SetCaratTo(int pos)
    {
        string text = BuildString(false);
        if(text != null && pos >= 0 && pos <= text.Length)
        {
            beforeCarat = new StringBuilder(text.Substring(0, pos));
            afterCarat = new StringBuilder(text.Substring(pos));
        }
        SpringDragPanelToCarat();
        RestartBlinker();
    }

    /// <summary>
    /// World-space box of text as printed by the label's font at the label's lossy scale, hanging
    /// right and down from the label's position. Empty text gets the caret glyph's height, zero
    /// width and a center moved left by a quarter of the glyph's width, so empty lines and line
    /// starts still get a box.
    /// </summary>
    public Bounds GetTextBounds(string text)
    {
        UILabel label = input.label;
        UIFont font = label.font;
        Transform t = label.transform;

        if (string.IsNullOrEmpty(text))
        {

            Bounds bounds1 = GetTextBounds(caratChar);
            bounds1.center = new Vector3(bounds1.center.x - bounds1.extents.x / 2f, bounds1.center.y, bounds1.center.z);
            bounds1.size = new Vector3(0, bounds1.size.y, bounds1.size.z);
            return bounds1;
        }
        Vector2 size = font.CalculatePrintedSize(text, label.supportEncoding, label.symbolStyle);

        // Scale by the transform
        Vector3 newSize = new Vector3(t.lossyScale.x * size.x, t.lossyScale.y * size.y, 1);
        Vector3 newPosition = new Vector3(t.position.x + newSize.x / 2f, t.position.y - newSize.y / 2f, t.position.z);

        return new Bounds(newPosition, newSize);
    }

    /// <summary>
    /// Same measure in the label's local space, using localScale and localPosition; the collider
    /// and the selection boxes use this version.
    /// </summary>
    public Bounds GetTextBoundsLocal(string text)
    {
        if(input == null)
        {
            Awake();
        }
        UILabel label = input.label;
        UIFont font = label.font;
        Transform t = label.transform;

        if (string.IsNullOrEmpty(text))
        {
            Bounds bounds1 = GetTextBoundsLocal(caratChar);
            bounds1.center = new Vector3(bounds1.center.x - bounds1.extents.x / 2f, bounds1.center.y, bounds1.center.z);
            bounds1.size = new Vector3(0f, bounds1.size.y, bounds1.size.z);
            return bounds1;
        }
        Vector2 size = font.CalculatePrintedSize(text, label.supportEncoding, label.symbolStyle);

        // Scale by the transform
        Vector3 newSize = new Vector3(t.localScale.x * size.x, t.localScale.y * size.y, 1);
        Vector3 newPosition = new Vector3(t.localPosition.x + newSize.x / 2f, t.localPosition.y - newSize.y / 2f, t.localPosition.z);

        return new Bounds(newPosition, newSize);
    }

    public Bounds GetLineBounds(string text, int line)
    {
        string[] split = text.Split(new string[]
        {
            "\n"
        }, StringSplitOptions.None);
        string str = split[line];

        Bounds textBound = GetTextBounds(str);
        textBound.center = new Vector3(textBound.center.x, textBound.center.y - textBound.size.y * line, textBound.center.z);


        return textBound;
    }

    /// <summary>
    /// Local-space twin of GetLineBounds, built on GetTextBoundsLocal.
    /// </summary>
    public Bounds GetLineBoundsLocal(string text, int line)
    {
        string[] split = text.Split(new string[]
        {
            "\n"
        }, StringSplitOptions.None);
        string str = split[line];

        Bounds textBound = GetTextBoundsLocal(str);
        textBound.center = new Vector3(textBound.center.x, textBound.center.y - textBound.size.y * line, textBound.center.z);


        return textBound;
    }

    /// <summary>
    /// Count of "\n" plus one, so an empty string counts as one line.
    /// </summary>
    public int GetNumberOfLines(string text)
    {
        string str = text;
        string[] split = str.Split(new string[]
        {
            "\n"
        }, StringSplitOptions.None);
        return split.Length;
    }

    /// <summary>
    /// Returns the text as the label lays it out, wrap breaks included, by setting label.text,
    /// reading processedText and then restoring the previous text.
    /// </summary>
    public string GetFormattedText(string text)
    {
        if (input == null)
        {
            Awake();
        }
        UILabel label = input.label;
        string backupText = label.text;
        label.text = text;
        string txt = label.processedText;
        label.text = backupText;
        return txt;
    }

    /// <summary>
    /// A throwaway TextEditor holding the text copies it to the system clipboard.
    /// </summary>
    public void SetToClipboard(string text)
    {
        TextEditor textEditor = new TextEditor();
        textEditor.content = new GUIContent(text);
        textEditor.SelectAll();
        textEditor.Copy();
    }

    /// <summary>
    /// Example: with maxChars 20, 15 characters present and 10 pasted, the first 5 are kept; with
    /// 20 or more present, Math.Max leaves zero characters. With useValidation, characters that
    /// fail expression are then dropped, so the result can be shorter than the room left.
    /// </summary>
    public string GetFromClipboard()
    {
        TextEditor textEditor = new TextEditor();
        textEditor.Paste();
        string text = textEditor.content.text;
        // The pasted text is cut to the room left under maxChars. A maxChars of zero means no
        // limit.
        if (input.maxChars > 0 && text.Length + BuildString(false).Length > input.maxChars)
        {
            text = text.Substring(0, Math.Max(0, input.maxChars - BuildString(false).Length));
        }
        if (useValidation)
        {
            return ValidatedString(text);
        }
        else
        {
            return text;
        }
    }

    /// <summary>
    /// Grows each decoration by one label line height (the label's localScale.y) per wrapped line
    /// after the first, starting from its Awake height. Example: original 40, localScale.y 20 and
    /// three lines give 80. Runs only with focus or when forced, and only for multi-line fields
    /// whose two arrays have equal length.
    /// </summary>
    private void CheckLabelAndDecorationsSize(bool forceUpdate = false)
    {
        if (actuallyHasFocus || forceUpdate) 
        {
            if (isMultiLine && expandableLabelDecorations != null && decorationsOriginalHeights != null && expandableLabelDecorations.Length == decorationsOriginalHeights.Length)
            {
                int numberOfLines = GetNumberOfLines(GetFormattedText(input.text));
                for (int i = 0; i < expandableLabelDecorations.Length; i++)
                {
                    expandableLabelDecorations[i].transform.localScale = new Vector3(expandableLabelDecorations[i].transform.localScale.x, decorationsOriginalHeights[i] + ((numberOfLines - 1) * input.label.transform.localScale.y), expandableLabelDecorations[i].transform.localScale.z);
                }
            }
        }
    }

    /// <summary>
    /// On focus loss, decorations return to their Awake heights, the full text is saved in
    /// textBeforeMinimize, and the field and model are cut to the first wrapped line with the caret
    /// at its end. Split returns at least one element, so the cut happens for any text.
    /// </summary>
    private void MinimizeDecorations()
    {
        if (isMultiLine && expandableLabelDecorations != null && decorationsOriginalHeights != null && expandableLabelDecorations.Length == decorationsOriginalHeights.Length)
        {
            for (int i = 0; i < expandableLabelDecorations.Length; i++)
            {
                expandableLabelDecorations[i].transform.localScale = new Vector3(expandableLabelDecorations[i].transform.localScale.x, decorationsOriginalHeights[i], expandableLabelDecorations[i].transform.localScale.z);
            }
        }
        textBeforeMinimize = BuildString(false);
        string text = GetFormattedText(input.text);
        string[] split = text.Split(new string[]
        {
            "\n"
        }, StringSplitOptions.None);

        if(split.Length > 0)
        {
            input.text = split[0];
            beforeCarat = new StringBuilder();
            beforeCarat.Append(split[0]);
            afterCarat = new StringBuilder();
        }
        
    }

    /// <summary>
    /// expression anchors a single character class, so only one-character strings from that class
    /// match, ignoring case. Every string passes when useValidation is off.
    /// </summary>
    public bool isValidString(string text)
    {
        Match match = Regex.Match(text, expression, RegexOptions.IgnoreCase);
        bool success = match.Success;

        if (!useValidation)
        {
            success = true;
        }

        return success;
    }

    /// <summary>
    /// Keeps only the characters that match expression one at a time, whatever useValidation says;
    /// the caller checks the flag. The parameter hides the input field inside this method.
    /// </summary>
    public string ValidatedString(string input)
    {
        string newString = string.Empty;
        foreach (char c in input.ToCharArray())
        {
            Match match2 = Regex.Match(c.ToString(), expression, RegexOptions.IgnoreCase);
            if (match2.Success)
            {
                newString += c.ToString();
            }
        }
        return newString;
    }

    private void Update()
    {
        // Keeps reselecting the input while selectNext is set; OnInputSelect clears the flag.
        if (selectNext)
        {
            input.selected = true;
        }

        if(isMultiLine && waitForTextChangeInit)
        {
            if(input.text != currentText)
            {
                waitForTextChangeInit = false;
                CheckLabelAndDecorationsSize(false);
            }
        }
        // The caret label and highlights refresh on every frame, including frames where the input
        // is not selected.
        RefreshCaratChar();
        RefreshSelection();

        if (input.selected)
        {
            // Key repeat. Example: holding Left moves the caret once on key down, then, after 0.75
            // s of holding, once per 0.025 s. Every repeatable key still held repeats in the same
            // tick.
            if (longPressRunning)
            {
                longPressDelayRemaining -= Time.deltaTime;
            }
            if(longPressDelayRemaining < 0 && longPressRunning)
            {
                longPressDelayRemaining = longPressDelayRepeatDelay;
                if (UnityEngine.Input.GetKey(KeyCode.LeftArrow))
                {
                    MoveCaratLeft();
                }
                if (UnityEngine.Input.GetKey(KeyCode.RightArrow))
                {
                    MoveCaratRight();
                }
                if (UnityEngine.Input.GetKey(KeyCode.UpArrow))
                {
                    MoveCaratUp();
                }
                if (UnityEngine.Input.GetKey(KeyCode.DownArrow))
                {
                    MoveCaratDown();
                }
                if (UnityEngine.Input.GetKey(KeyCode.Backspace))
                {
                    if (IsTextSelected)
                    {
                        DeleteSelectedText();
                    }
                    else if (beforeCarat.Length > 0)
                    {
                        beforeCarat.Remove(beforeCarat.Length - 1, 1);
                    }
                }
                if (UnityEngine.Input.GetKey(KeyCode.Delete) && afterCarat.Length > 0)
                {
                    afterCarat.Remove(0, 1);
                }
            }
            // Releasing all six keys stops the repeat; the countdown is set again on the next key
            // down.
            if (!UnityEngine.Input.GetKey(KeyCode.LeftArrow)
                && !UnityEngine.Input.GetKey(KeyCode.RightArrow)
                && !UnityEngine.Input.GetKey(KeyCode.UpArrow)
                && !UnityEngine.Input.GetKey(KeyCode.DownArrow)
                && !UnityEngine.Input.GetKey(KeyCode.Backspace)
                && !UnityEngine.Input.GetKey(KeyCode.Delete))
            {
                longPressRunning = false;
            }
            // A key down reported by Input starts the repeat countdown. When Input reports none
            // but Event.current holds a KeyDown for the same key, the action runs once without
            // repeat. The keys below follow the same pattern.
            if(UnityEngine.Input.GetKeyDown(KeyCode.LeftArrow))
            {
                longPressRunning = true;
                longPressDelayRemaining = longPressDelay;
                MoveCaratLeft();
            }
            else if(Event.current != null && Event.current.isKey && Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.LeftArrow)
            {
                MoveCaratLeft();
            }

            if (UnityEngine.Input.GetKeyDown(KeyCode.RightArrow))
            {
                longPressRunning = true;
                longPressDelayRemaining = longPressDelay;
                MoveCaratRight();
            }
            else if (Event.current != null && Event.current.isKey && Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.RightArrow)
            {
                MoveCaratRight();
            }
            if (UnityEngine.Input.GetKeyDown(KeyCode.UpArrow))
            {
                longPressRunning = true;
                longPressDelayRemaining = longPressDelay;
                MoveCaratUp();
            }
            else if (Event.current != null && Event.current.isKey && Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.UpArrow)
            {
                MoveCaratUp();
            }

            if (UnityEngine.Input.GetKeyDown(KeyCode.DownArrow))
            {
                longPressRunning = true;
                longPressDelayRemaining = longPressDelay;
                MoveCaratDown();
            }
            else if (Event.current != null && Event.current.isKey && Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.DownArrow)
            {
                MoveCaratDown();
            }

            // Delete removes one character after the caret, whether or not text is selected.
            if (UnityEngine.Input.GetKeyDown(KeyCode.Delete))
            {
                longPressRunning = true;
                longPressDelayRemaining = longPressDelay;
                if (afterCarat.Length > 0)
                {
                    afterCarat.Remove(0, 1);
                }
            }
            else if (Event.current != null && Event.current.isKey && Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Delete && afterCarat.Length > 0)
            {
                afterCarat.Remove(0, 1);
            }

            // Backspace removes the selection when there is one, else the character before the
            // caret.
            if (UnityEngine.Input.GetKeyDown(KeyCode.Backspace))
            {
                longPressRunning = true;
                longPressDelayRemaining = longPressDelay;
                if (IsTextSelected)
                {
                    DeleteSelectedText();
                }
                else if (beforeCarat.Length > 0)
                {
                    beforeCarat.Remove(beforeCarat.Length - 1, 1);
                }

            }
            else if (Event.current != null && Event.current.isKey && Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Backspace)
            {
                if (IsTextSelected)
                {
                    DeleteSelectedText();
                }
                else if (beforeCarat.Length > 0)
                {
                    beforeCarat.Remove(beforeCarat.Length - 1, 1);
                }
            }
            
            // Drag selection: the caret follows the pointer while the left button is down, and the
            // anchor set on press stays.
            if (mouseSelecting && UnityEngine.Input.GetMouseButton(0))
            {
                Vector3 worldPos = Input.mousePosition;
                worldPos = UICamera.mainCamera.ScreenToWorldPoint(worldPos);

                SetCaratToWorldPos(worldPos);
            }

            // Ctrl+C copies the selection.
            if (UnityEngine.Input.GetKey(KeyCode.LeftControl) || UnityEngine.Input.GetKey(KeyCode.RightControl))
            {
                if (UnityEngine.Input.GetKeyDown(KeyCode.C))
                {
                    if (IsTextSelected)
                    {
                        SetToClipboard(SelectedText);
                    }
                }
            }

            if (UnityEngine.Input.GetKey(KeyCode.LeftControl) || UnityEngine.Input.GetKey(KeyCode.RightControl))
            {
                // Ctrl+X copies the selection, then deletes it; with nothing selected the delete
                // does nothing.
                if (UnityEngine.Input.GetKeyDown(KeyCode.X))
                {
                    if (IsTextSelected)
                    {
                        SetToClipboard(SelectedText);
                    }
                    DeleteSelectedText();
                }
            }

			if (UnityEngine.Input.GetKey(KeyCode.LeftControl) || UnityEngine.Input.GetKey(KeyCode.RightControl))
			{
				// Ctrl+V replaces the selection and inserts at the caret, leaving the caret after
				// the pasted text.
				if (UnityEngine.Input.GetKeyDown(KeyCode.V))
				{
					DeleteSelectedText();
					string pastedContent = GetFromClipboard();
					beforeCarat.Append(pastedContent);
				}
			}

            // Pushes the model into the UIInput on every selected frame, so the builder edits
            // above become visible.
            UpdateInput();
        }
    }

}
