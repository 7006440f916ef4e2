// Stand-in for the host IDE SDK: a signature of an object: its parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.CustomTypes;

namespace Artech.Genexus.Common
{
    public class Signature
    {
        public List<Parameter> Parameters { get; } = new List<Parameter>();

        public int ParametersCount => Parameters.Count;
    }
}
