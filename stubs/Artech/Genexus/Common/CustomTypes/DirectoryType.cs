// Stand-in for the host IDE SDK: a directory path value.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common.CustomTypes
{
    public class DirectoryType
    {
        public DirectoryType(string location)
        {
            Location = location;
        }

        public string Location { get; }
        public override string ToString() => Location;
    }
}
