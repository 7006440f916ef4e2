// Stand-in for the host IDE SDK: a parameter of an object (from its parm rule).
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

namespace Artech.Genexus.Common.Objects
{
    public class Parameter
    {
        public string Name { get; set; }
        public RuleDefinition.ParameterAccess Accessor { get; set; } = RuleDefinition.ParameterAccess.InOut;
        public bool IsAttribute { get; set; }

        /// <summary>The variable or attribute the parameter is (null when it names nothing known).</summary>
        public ITypedObject Object { get; set; }
        /// <summary>The parameter's type as text (e.g. an external object's "Name, Assembly").</summary>
        public string TypeString { get; set; }
    }
}
