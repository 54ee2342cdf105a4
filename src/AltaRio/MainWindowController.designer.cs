using Foundation;

namespace AltaRio
{
    [Register("MainWindowController")]
    partial class MainWindowController
    {
        [Outlet]
        AppKit.NSImageView BackgroundImage { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (BackgroundImage != null)
            {
                BackgroundImage.Dispose();
                BackgroundImage = null;
            }
        }
    }
}
