// Stand-in for the host IDE SDK: flags enabled by the presence of a file in the IDE folder.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Framework.Services
{
    public static class HiddenFeatureFlag
    {
        public static bool GetFileFlag(string fileName) => System.IO.File.Exists(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName));
    }
}
