/*
 * Maps a bool to a cell state: true gives On, false gives Off.
 */
using AppKit;

namespace CaldeLix.Mac
{
    public static class BooleanExtentions
    {
        public static NSCellStateValue ButtonState(this bool value)
        {
            return value ? NSCellStateValue.On : NSCellStateValue.Off;
        }
    }
}
