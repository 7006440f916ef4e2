// Stand-in for the host IDE SDK: how a web form is read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common.Parts.WebForm
{
    public enum GetXmlOptions
    {
        Default = 0,
        Preview = 1
    }
}
