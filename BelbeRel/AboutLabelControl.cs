/*
 * Holds the text, font, colour and position for a label as read-only values that are set once
 * through the constructor and never changed after.
 */
using System.Drawing;

namespace BelbeRel
{
    public class AboutLabelControl
    {
        public AboutLabelControl(string text, Font font, Color color, Point location)
        {
            Text = text;
            Font = font;
            ForeColor = color;
            Location = location;
        }

        public string Text { get; private set; }

        public Font Font { get; private set; }

        public Color ForeColor { get; private set; }

        public Point Location { get; private set; }
    }
}
