using AppKit;
using Foundation;


namespace AltaRio
{
	/// <summary>
	/// This identifies key presses and responds accordingly.
	/// </summary>
    class KeyPanelDelegate : NSWindowDelegate
    {
		[Export("keyDown:")]
		public void KeyDown (NSEvent theEvent)
		{
			// Shift alone and Shift+Control are checked separately, so Shift+Control satisfies
			// both conditions.
			if (theEvent.ModifierFlags.HasFlag (NSEventModifierMask.ShiftKeyMask)) {
				// Copy
				if (theEvent.KeyCode == 8) {
				}
				// Paste
				if (theEvent.KeyCode == 9) {
				}
			}

			// Key codes 8 and 9 are compared under the Shift+Control combination.
			if (theEvent.ModifierFlags.HasFlag (NSEventModifierMask.ShiftKeyMask) && theEvent.ModifierFlags.HasFlag (NSEventModifierMask.ControlKeyMask)) {
				// Copy
				if (theEvent.KeyCode == 8) {
				}
				// Paste
				if (theEvent.KeyCode == 9) {
				}
			}
		}
    }
}
