/*
 * Gives the abstract IncludeInFilterSummary property its name from a static constructor. The class
 * adds no members of its own, so concrete subclasses supply everything else. The name is assigned
 * once, when the type is first initialized, and not on each construction.
 */
using Artech.Architecture.BL.Serializers;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Designers;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Architecture.UI.Framework.Packages.Blaze;
using Artech.Architecture.UI.Framework.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Refresh;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Common.Xml.BizalcSerializer;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Expressions;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Genexus.Common.PropertyDefinitions;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Objects.Stubs;
using Artech.Genexus.Common.Objects.Events;
using Artech.Genexus.Common.Objects.Procedural;
using Artech.Genexus.Common.Objects.Reporting;
using Artech.Genexus.Common.Objects.Reporting.R2015;
using Artech.Genexus.Common.Objects.SD;
using Artech.Genexus.Common.Objects.SD.R2013;
using Artech.Genexus.Common.Parts.Expressions;
using Artech.Genexus.Common.Parts.WebForm.EnhancedControls;
using Artech.Genexus.Common.Parts.WebForm.Layouts;
using Artech.Genexus.Common.Parts.WorkWith;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Tasks.Targets;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute
{
	/// <summary>
	/// Typed over IncludeInFilterSummary, so values read and stored through this property are of
	/// that type, not bool or string.
	/// </summary>
	public abstract class IncludeInFilterSummaryProperty : Property<IncludeInFilterSummary>
	{
		/// <summary>
		/// The runtime calls this once, before a static member of this class is first used or a
		/// subclass instance is first built. The name is therefore in place before any subclass
		/// object exists.
		/// </summary>
		static IncludeInFilterSummaryProperty()
		{
			// Properties are looked up by string elsewhere in this code, as the resolvers do with
			// "Suggest" and "BaseTrn". Changing this text changes which lookups match.
			PropertyName = "IncludeInFilterSummary";
		}
	}
}
