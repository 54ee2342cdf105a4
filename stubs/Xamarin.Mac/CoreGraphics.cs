// Stand-in for AppKit: the CoreGraphics size type.
using System;

namespace CoreGraphics
{
    public struct CGSize
    {
        public CGSize(nfloat width, nfloat height)
        {
            Width = width;
            Height = height;
        }

        public nfloat Width { get; set; }

        public nfloat Height { get; set; }
    }
}
