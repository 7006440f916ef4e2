// Stand-in for the host IDE SDK: the pictures of an image object.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;

namespace Artech.Genexus.Common.Objects
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-9000-000000000104")]
    public class LocalizableImagePart : KBObjectPart
    {
        public LocalizableImagePart(KBObject obj) : base(obj) { }

        public List<ImageItem> Images { get; } = new List<ImageItem>();
    }
}
