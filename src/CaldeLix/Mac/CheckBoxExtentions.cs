/*
 * Sets and reads an NSButton's checked state through its cell state.
 */
using AppKit;

namespace CaldeLix.Mac
{
    public static class CheckBoxExtentions
    {
        public static void Checked(this NSButton button, bool isChecked)
        {
            button.State = (isChecked) ? NSCellStateValue.On : NSCellStateValue.Off;
        }

        /// <summary>
        /// Only On counts as checked, so a Mixed state reads as false.
        /// </summary>
        public static bool IsChecked(this NSButton button)
        {
            return button.State == NSCellStateValue.On;
        }

        public static void SetColor(this NSButton button, NSColor color)
        {
        }
    }
}
