/*
 * Checks and controls the display of a boolean CSV import setting on layouts. IsValid passes when
 * the setting is off. Otherwise it needs responsive generation and a layout with a CSV import
 * layout, and it adds a warning for the first check that fails. The static constructor fills the
 * dependency lists that the two visibility resolvers return. The base resolver shows the setting
 * only for a business-component base transaction, and the child resolver shows a dependent setting
 * only while this one is visible and turned on.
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

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract partial class ImportFromCsvProperty : Property<bool>
	{
		/// <summary>
		/// Adds at most one message, then stops at the first failed check. Example: setting on and
		/// not responsive gives one CSVImportOnlyAvailableInRWD warning and false. Messages use
		/// level Warning, so callers see false without an error-level entry.
		/// </summary>
		public bool IsValid(LayoutObject layout, PropertiesObject props, bool isGeneratingResponsive, OutputMessages messages, Jalnora.Common.Location.IPosition position)
		{
			bool csvValue = GetValue(props);
			if (!csvValue)
				return true;

			if (!isGeneratingResponsive)
			{
				messages.Add(new OutputError(string.Format(Messages.CSVImportOnlyAvailableInRWD), Jalnora.Common.Diagnostics.MessageLevel.Warning, position));
				return false;
			}

			// Reached only when the setting is on and the output is responsive.
			if (layout == null || layout.CSVImportLayout == null)
			{
				// This message reads layout.Layout.Name only when layout is not null, and uses
				// no name otherwise.
				messages.Add(new OutputError(string.Format(Messages.LayoutDoesNotSupportCSVImport, layout?.Layout.Name), Jalnora.Common.Diagnostics.MessageLevel.Warning, position, new Jalnora.Common.Location.UrlPosition("https://wiki.example/wiki?22295", Messages.MoreInformation)));
				return false;
			}

			return true;
		}

		static ImportFromCsvProperty()
		{
			// BaseTrn is the only input the base resolver lists. The second list holds this
			// property's name as read at this moment, so a later change to PropertyName does not
			// reach it.
			dependencies = new[] { "BaseTrn" };
			visibleDependencies = new[] { PropertyName };
		}
		protected abstract partial class AbstractVisibleResolver : IVisibleResolver
		{
			public string[] GetDependencies() => dependencies;
			public virtual bool IsVisible(IPropertyBag properties)
			{
				var b = GetBaseTransaction(properties);

				// When no base transaction is found, the setting is hidden rather than shown by
				// default.
				if (b == null) return false;

				return b.IsBusinessComponent;
			}
		}

		public partial class ChildVisibleResolver : IVisibleResolver
		{
			public string[] GetDependencies() => visibleDependencies;
			public ChildVisibleResolver(ImportFromCsvProperty property)
			{
				Property = property;
			}
			public bool IsVisible(IPropertyBag properties)
			{
				// When the property has no visibility resolver, the parent counts as visible. The
				// child then follows the parent's stored value, so turning the setting off hides
				// it.
				var m = Property?.VisibleResolver?.IsVisible(properties) ?? true;
				return m && Property.GetValue(properties);
			}
		}
	}
}
