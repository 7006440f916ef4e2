// Stand-in for the host IDE SDK: a list of property definitions.
using System.Collections.Generic;

namespace Artech.Common.Properties
{
    public class PropDefinitionCollection : List<PropDefinition>
    {
    }
}
