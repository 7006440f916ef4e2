// Stand-in for the host IDE SDK: an object that has a data type.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common
{
    public interface ITypedObject
    {
        Artech.Architecture.Common.Objects.KBModel Model { get; }
        string Name { get; }
        eDBType Type { get; set; }
        int Length { get; set; }
        int Decimals { get; set; }
        bool Signed { get; set; }
        bool IsCollection { get; }
    }
}
