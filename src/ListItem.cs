/*
 * Holds a display text and its value, both settable and possibly null.
 */
namespace ZalneLin
{
    public class ListItem
    {
        public string Text { get; set; }
        public string Value { get; set; }

        public ListItem(string text, string value)
        {
            Text = text;
            Value = value;
        }
    }
}
