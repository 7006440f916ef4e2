/*
 * Replaces the object held by the inherited Instance member with an instance of this subclass,
 * which adds no behavior of its own.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.Variables;
using Jalnora.Genexus.Common.Types;

using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.Udm.Framework.References;
using Jalnora.SELDAZO.SELDAZOCommon.SDTDegeneration;
using Jalnora.Packages.Patterns.Properties;
using GarmeLin.SELDAZO.Common.Helpers;
using Jalnora.Common.Properties.Types;
using Jalnora.Common.Collections;
using Jalnora.Packages.Patterns.Objects;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public class ColumnsContentDistributionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ColumnsContentDistributionProperty
    {
        static ColumnsContentDistributionProperty()
        {
            // C# runs this only when this derived type is first used. Code that reads Instance
            // only through the base type before then still sees whatever value the base assigned.
            Instance = new ColumnsContentDistributionProperty();
        }
    }
}
