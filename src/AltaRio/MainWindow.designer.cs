using Foundation;

namespace AltaRio
{
    [Register("MainWindow")]
    partial class MainWindow
    {
        void ReleaseDesignerOutlets()
        {
        }
    }
}
