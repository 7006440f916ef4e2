/*
 * Boolean switch that enables Import from CSV. Subclasses supply an AbstractVisibleResolver, which
 * shows the switch only for business-component base transactions. ChildVisibleResolver lets
 * related properties appear only while this switch is both visible and on. IsValid checks an
 * enabled switch against the generation mode and the layout.
 */
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using Messages = LanviRa.Resources.Messages;
using OutputError = Artech.Common.Diagnostics.OutputError;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ImportFromCsvProperty : LanviRa.Utils.Property<bool>
	{
		public const string PropertyName = "ImportFromCsvEnabled";
		/// <summary>
		/// A disabled switch always passes. When enabled, it fails with one error if not generating
		/// responsive, or else if the layout or its CSVImportLayout is missing; it stops at the
		/// first error found.
		/// </summary>
		public bool IsValid(LayoutObject layout, PropertiesObject props, bool isGeneratingResponsive, OutputMessages messages, IPosition position)
		{
			if (GetValue(props))
			{
				if (!isGeneratingResponsive)
				{
					messages.Add(new OutputError(string.Format(Messages.CSVImportOnlyAvailableInRWD), MessageLevel.Error, position));
					return false;
				}
				if (layout?.CSVImportLayout == null)
				{
					messages.Add(new OutputError(string.Format(Messages.LayoutDoesNotSupportCSVImport, layout?.Layout?.Name), MessageLevel.Error, position,
						new UrlPosition("https://help.example/wiki?22295", Messages.MoreInformation)));
					return false;
				}
			}
			return true;
		}
		private static string[] dependencies = ["BaseTrn"];
		private static string[] visibleDependencies = [PropertyName];
		protected abstract class AbstractVisibleResolver : IVisibleResolver
		{
			public string[] GetDependencies()
			{
				return dependencies;
			}

			/// <summary>
			/// Subclasses decide how the base transaction is found; a null result hides the switch.
			/// </summary>
			protected abstract Transaction GetBaseTransaction(IPropertyBag properties);

			public virtual bool IsVisible(IPropertyBag properties)
			{
				return GetBaseTransaction(properties)?.IsBusinessComponent ?? false;
			}
		}
		public class ChildVisibleResolver : IVisibleResolver
		{
			private readonly ImportFromCsvProperty Property;
			public string[] GetDependencies()
			{
				return visibleDependencies;
			}
			public ChildVisibleResolver(ImportFromCsvProperty property)
			{
				Property = property;
			}
			public bool IsVisible(IPropertyBag properties)
			{
				// A missing parent resolver counts as visible, but the switch value must still be
				// true.
				return (Property?.VisibleResolver?.IsVisible(properties) ?? true)
					&& Property.GetValue(properties);
			}
		}
		protected ImportFromCsvProperty(AbstractVisibleResolver visibleResolver)
			: base(PropertyName, "Import from CSV enabled")
		{
			Category = "item\\Import from CSV";
			Description = "Enables/Disables generation of import from Comma Separated Values (CSV)";
			// Returns the default while the property is hidden.
			ReturnDefault = ReturnDefaultOption.WhenInvisible;
			VisibleResolver = visibleResolver;
		}
	}
}
