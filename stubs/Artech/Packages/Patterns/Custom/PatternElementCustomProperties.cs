// Stand-in for the host IDE SDK: the custom properties a pattern adds to an element of its instances (their definitions, in order).
using System.Collections.Generic;
using Artech.Common.Properties;

namespace Artech.Packages.Patterns.Custom
{
    public class PatternElementCustomProperties
    {
        public PropDefinitionCollection Properties { get; } = new PropDefinitionCollection();
    }
}
