/*
 * Protected parameterless constructor for the include-aggregation property. It chains to another
 * constructor of this class with "includeAggregation", so only this class or derived ones can
 * create instances.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Types;
using Artech.Architecture.Language.Objects;
using Artech.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using LanviRa.Utils;

using System.ComponentModel.Design;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Helpers.Data;


namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract partial class IncludeAggregationProperty : Property<IncludeAggregation_Enum>
	{
		protected IncludeAggregationProperty() : this("includeAggregation") { }
	}
}
