// Stand-in for the host IDE SDK: a decoded picture.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common.Objects
{
    public class SingleImageContent
    {
        public SingleImageContent(System.Drawing.Image image)
        {
            Image = image;
        }

        public System.Drawing.Image Image { get; }
    }
}
