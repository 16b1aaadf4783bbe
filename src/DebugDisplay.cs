using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// <para>A utility script that simulates the iOS console</para>
/// <para>Using a touch gesture of 4 fingers, this script will display the message console.</para>
/// </summary>
public class DebugDisplay : MonoBehaviour
{
    /// <summary>Whether to display the debug console</summary>
    public bool display = false;

    /// <summary>Key to show the debug console</summary>
    public KeyCode displayKey = KeyCode.Escape;



    /// <summary>The percent size of the screen for the gesture</summary>
    [Range(0f, 1f)]
    public float gestureRectSize = 0.25f;


    /// <summary>The percent size of the screen for the font</summary>
    [Range(0f, 0.1f)]
    public float relativeFontSize = 0.02f;


    /// <summary>Max number of messages to display. The newest messages are ontop of the older ones.</summary>
    public int maxMessages = 100;


    /// <summary>
    /// Each allow flag filters one LogType in LogCallback; a message whose type is switched off is
    /// never stored, so re-enabling the flag later does not bring it back.
    /// </summary>
    public bool allowError = true;
    public bool allowAssert = true;
    public bool allowWarning = true;
    public bool allowLog = true;
    public bool allowException = true;

    /// <summary>Array of all the log messages</summary>
    private List<LogMessage> logMessages = new List<LogMessage>();

    /// <summary>Array of all gesture rects</summary>
    private List<Rect> gestureRects = new List<Rect>();

    /// <summary>Array of gesture rects that were touched in the gesture</summary>
    private List<Rect> foundGestures = new List<Rect>();

    /// <summary>The screen boundaries</summary>
    private Rect screenRect = new Rect();

    /// <summary>The scroll position of the console</summary>
    private Vector2 scrollPosition = Vector2.zero;

    /// <summary>Called when this component is loaded. Disabling setting the component</summary>
    private void Awake()
    {      
        Application.RegisterLogCallback(LogCallback);

        // The console fills the screen; the gesture is one touch in each corner rect.
        screenRect = new Rect(0, 0, Screen.width, Screen.height);
        float w = Screen.width * gestureRectSize, h = Screen.height * gestureRectSize;
        gestureRects.Add(new Rect(0, 0, w, h));
        gestureRects.Add(new Rect(Screen.width - w, 0, w, h));
        gestureRects.Add(new Rect(0, Screen.height - h, w, h));
        gestureRects.Add(new Rect(Screen.width - w, Screen.height - h, w, h));

        // Disable the component
        enabled = false;
    }

    /// <summary>Called per tick</summary>
    private void Update()
    {
        // The gesture is only polled while the console is hidden, so touches made while it is open
        // never re-trigger it.
        if (!display)
        {
            // Once set, display stays true until the close button clears it; nothing else in this
            // class turns it off.
            display = CheckForGesture();
        }
    }

    /// <summary>Called per GUI layout call</summary>
    private void OnGUI()
    {
        // Nothing is drawn while hidden, so the skin changes below only take effect after the
        // console has been opened.
        if (!display)
        {
            return;
        }

        // Set the GUI settings
        GUI.skin.box.wordWrap = true;
        // These assignments change the shared GUI.skin, so every other OnGUI drawn after this one
        // in the frame also picks up these font and size settings.
        GUI.skin.box.alignment = TextAnchor.MiddleLeft;
        // Font size scales with screen height; with a height of 1080 and the default 0.02 the box
        // font is 21 pixels.
        GUI.skin.box.fontSize = (int)(Screen.height * relativeFontSize);
        GUI.skin.button.fontSize = (int)(Screen.height * 0.04f);
        GUI.skin.horizontalSlider.fixedHeight = Screen.height * 0.05f;
        GUI.skin.horizontalSliderThumb.fixedHeight = Screen.height * 0.05f;
        GUI.skin.horizontalSliderThumb.fixedWidth = Screen.height * 0.05f;
        GUI.skin.verticalScrollbar.fixedWidth = Screen.width * 0.1f;
        GUI.skin.verticalScrollbarThumb.fixedWidth = Screen.width * 0.1f;


        // Begin a top menu
        GUILayout.BeginHorizontal();
        {
            // Display the close button
            if (GUILayout.Button("X", GUILayout.Width(Screen.width * 0.10f), GUILayout.Height(Screen.height * 0.05f)))
            {
                // Returning at once skips the rest of the layout for this frame; the open horizontal
                // group is ended first so the Begin and End calls stay balanced.
                display = false;
                GUILayout.EndHorizontal();
                return;
            }

            // Slide to change the font size
            relativeFontSize = GUILayout.HorizontalSlider(relativeFontSize, 0f, 0.11f, GUILayout.Width(Screen.width * 0.67f));
        }
        // End the menu
        GUILayout.EndHorizontal();

        // Fake out the background
        GUI.Box(screenRect, string.Empty);
        // A single empty box is translucent in the default skin; drawing it three times layers it
        // into a darker backdrop behind the text.
        GUI.Box(screenRect, string.Empty);
        GUI.Box(screenRect, string.Empty);

        // Begin the console area
        GUILayout.BeginArea(screenRect);
        {
            // Since we can't set the full screen width and height, begin a scroll view
            scrollPosition = GUILayout.BeginScrollView(scrollPosition);
            {
                // Begin a vertical layout
                GUILayout.BeginVertical();

                // Display each log message
                foreach (LogMessage logMsg in logMessages)
                {
                    // Each message sets GUI.contentColor before drawing its box, and the colour is
                    // not restored afterwards, so the last message's colour carries over to later
                    // GUI drawn this frame.
                    logMsg.OnGUI();
                }

                // End the vertical layout
                GUILayout.EndVertical();
            }
            // End the scroll view
            GUILayout.EndScrollView();
        }
        // End the console area
        GUILayout.EndArea();
    }

    /// <summary>Determines if the iOS console gesture was touched</summary>
    private bool CheckForGesture()
    {
        // Exactly four touches are needed; three or five touches never match, however they are
        // placed.
        if (Input.touchCount != 4)
        {
            return false;
        }
        else
        {
            // Copy the rects to an array of found rects.
            foundGestures = new List<Rect>(gestureRects);

            // Cycle through all touches
            foreach (Touch touch in Input.touches)
            {
                // Cycle through all the available found rects
                foreach (Rect rect in foundGestures)
                {
                    // If the current touch is within the current rect, remove it
                    // from the list of available en then break;
                    if (rect.Contains(touch.position))
                    {
                        // Removing an element while the inner foreach is still enumerating is
                        // allowed here only because the break follows at once, so the enumerator
                        // is not advanced afterwards.
                        foundGestures.Remove(rect);
                        // Each touch uses up at most one rect, so two fingers in the same rect
                        // cannot both count toward the gesture.
                        break;
                    }
                }
            }

            // If after we've cycled through all the touches
            // and our array of found rects is empty, the gesture has been touched
            return (foundGestures.Count == 0);
        }
    }

    /// <summary>
    /// <para>Callback for Application.RegisterLogCallback</para>
    /// </summary>
    /// <param name="condition">The message displayed</param>
    /// <param name="stackTrace">The stack trace to the message</param>
    /// <param name="type">The type of message; warning, error, exception, etc</param>
    private void LogCallback(string condition, string stackTrace, LogType type)
    {
        // Only the five listed LogTypes are checked; a message whose type is switched off is
        // dropped and not stored.
        if ((type == LogType.Error && allowError) || (type == LogType.Assert && allowAssert) || (type == LogType.Warning && allowWarning) || (type == LogType.Log && allowLog) || (type == LogType.Exception && allowException))
        {
            // The oldest entry is removed only when the count is already above maxMessages, so the
            // list grows to maxMessages plus one before it starts trimming.
            if (logMessages.Count > maxMessages)
            {
                logMessages.Remove(logMessages[0]);
            }

            // Create a LogMessage and add to list
            logMessages.Add(new LogMessage(condition, stackTrace, type));
        }
    }

    /// <summary>
    /// <para>A simple class to store a log message</para>
    /// </summary>
    private class LogMessage
    {
        /// <summary>A static dictionary of logType to GUI.color</summary>
        private static Dictionary<LogType, Color> types = new Dictionary<LogType, Color>();

        /// <summary>Message, if error then includes StackTrace</summary>
        private string text = string.Empty;

        /// <summary>The color type of the message</summary>
        private Color contentColor = Color.white;

        /// <summary>Creates a new log message</summary>
        /// <param name="message">The actual message</param>
        /// <param name="stack">A call stack if an exception was thrown</param>
        /// <param name="logType">The type of message to display</param>
        public LogMessage(string message, string stack, LogType logType)
        {
            // The colour table is static and filled by the first LogMessage created, so every
            // later message reuses it.
            if (types.Count == 0)
            {
                types.Add(LogType.Log, Color.white);
                types.Add(LogType.Warning, Color.yellow);
                types.Add(LogType.Error, Color.red);
                types.Add(LogType.Exception, Color.red);
                types.Add(LogType.Assert, Color.red);
            }


            // The indexer throws KeyNotFoundException for any LogType missing from the table; all
            // five current values are present.
            contentColor = types[logType];
            if (logType == LogType.Error)
            {
                // Only Error prepends the stack trace; Exception and Assert messages show the
                // condition text alone.
                text = stack + "\n" + message;
            }
            else
            {
                text = message;
            }
        }

        /// <summary>
        /// <para>Override for OnGUI</para>
        /// </summary>
        public void OnGUI()
        {
            // GUI.contentColor is not reset after drawing, so the next message or later GUI code
            // inherits this colour unless it sets its own.
            GUI.contentColor = contentColor;
            GUILayout.Box(text);
        }
    }
}
