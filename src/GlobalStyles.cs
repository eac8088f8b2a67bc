using UnityEngine;

namespace Globals
{
    /// <summary>
    /// The game's text colours, as 0xRRGGBB ints for rich-text tags and as Colors for UI elements.
    /// </summary>
    public static class GlobalStyles
    {
        // Body text, the parchment tone of injury and dialogue text.
        public static int MainColorInt = 0xE0DBCA;
        // Values set beside a label, such as stat numbers.
        public static int SecondaryColor = 0xA0A0A0;
        // Costs, keywords and highlighted choices.
        public static int LightBlueColor = 0x4F96C0;
        // Warnings and reasons an action is not allowed.
        public static int ColorRed = 0xB32422;

        public static Color MainColor = Utility.HexToColor(MainColorInt);
        public static Color CodexLinkColor = Utility.HexToColor(LightBlueColor);

        /// <summary>
        /// Wraps text in a TextMeshPro color tag, e.g. (text, 0xB32422) gives
        /// "&lt;color=#B32422&gt;text&lt;/color&gt;". With closeTag false the color runs on to the
        /// end of the string.
        /// </summary>
        public static string ColoredTextWithTags(string text, int color, bool closeTag = true)
        {
            string tagged = "<color=#" + color.ToString("X6") + ">" + text;
            if (closeTag)
            {
                tagged += "</color>";
            }
            return tagged;
        }
    }
}
