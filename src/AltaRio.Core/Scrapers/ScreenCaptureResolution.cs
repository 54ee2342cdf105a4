/*
 * Defines the screen sizes the screen capture can offer and builds their default list, with only
 * the desktop size switched on.
 */
using System.Collections.Generic;

namespace AltaRio.Core.Scrapers
{
    public enum ScreenResolution
    {
        Desktop,
        Laptop,
        LargeTabletLandscape,
        SmallTabletLandscape,
        LargeTabletPortrait,
        SmallTabletPortrait,
        PhoneLandscape,
        PhonePortrait
    }

    /// <summary>A screen size the screen capture can shoot at, and whether the user chose it.</summary>
    public class ScreenCaptureResolution
    {
        public ScreenResolution ScreenResolution { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// Whether the user picked this size; CreateDefaultResolutions switches on Desktop only.
        /// </summary>
        public bool Active { get; set; }

        /// <summary>One entry per ScreenResolution; only Desktop is active.</summary>
        public static List<ScreenCaptureResolution> CreateDefaultResolutions()
        {
            // Entries follow the enum order. Each tablet and phone portrait size is its landscape
            // size turned: LargeTabletLandscape is 1024x768 and LargeTabletPortrait 768x1024,
            // PhoneLandscape is 667x375 and PhonePortrait 375x667. Laptop, at 1366x768, has no
            // portrait pair.
            return new List<ScreenCaptureResolution>
            {
                Create(ScreenResolution.Desktop, 1920, 1080, true),
                Create(ScreenResolution.Laptop, 1366, 768, false),
                Create(ScreenResolution.LargeTabletLandscape, 1024, 768, false),
                Create(ScreenResolution.SmallTabletLandscape, 960, 600, false),
                Create(ScreenResolution.LargeTabletPortrait, 768, 1024, false),
                Create(ScreenResolution.SmallTabletPortrait, 600, 960, false),
                Create(ScreenResolution.PhoneLandscape, 667, 375, false),
                Create(ScreenResolution.PhonePortrait, 375, 667, false)
            };
        }

        private static ScreenCaptureResolution Create(ScreenResolution resolution, int width, int height, bool active)
        {
            return new ScreenCaptureResolution { ScreenResolution = resolution, Width = width, Height = height, Active = active };
        }
    }
}
