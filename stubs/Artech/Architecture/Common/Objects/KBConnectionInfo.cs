// Stand-in for the host IDE SDK: where a knowledge base is stored.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Architecture.Common.Objects
{
    public class KBConnectionInfo
    {
        public KBConnectionInfo(string directory)
        {
            Directory = directory;
        }

        public string Directory { get; }
    }
}
