/*
 * Splits text controls into non-empty lines and renders HTML into a text field in the field's
 * current font.
 */
using AppKit;
using Foundation;

namespace CaldeLix.Mac
{
    public static class TextViewExtentions
    {
        public static string[] Lines(this NSTextView textView)
        {
            // Splits only on \n and drops empty entries, so "a\n\nb" gives two lines; with \r\n
            // endings each line keeps its trailing \r.
            return textView.Value.Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        }

        public static string[] Lines(this NSTextField textField)
        {
            return textField.StringValue.Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        }

        public static void SetHtml(this NSTextField textField, string html)
        {
            var font = textField.Font;
            // The HTML is wrapped in a div carrying the field's font name, with its point size
            // used as the CSS pixel size.
            var data = (NSData)$"<div style=\"font-family:'{font.FontName}';font-size:{font.PointSize}px;\">{html}</div>";//the div need to be like this to fit all fonts

            NSUrl baseUrl = new NSUrl("#");

            textField.AttributedStringValue = new NSAttributedString(
                data,
                baseUrl,
                out NSDictionary _);
            textField.Selectable = true;
            textField.AllowsEditingTextAttributes = true;
        }
    }
}
