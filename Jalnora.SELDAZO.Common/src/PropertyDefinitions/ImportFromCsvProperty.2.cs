/*
 * Validates and controls the visibility of a Boolean CSV-import flag. IsValid reports an error
 * when the flag is on but output is not responsive, or when the layout has no CSV import layout.
 * The static constructor sets the dependency arrays the resolvers return. AbstractVisibleResolver
 * shows the flag only for business-component transactions, and ChildVisibleResolver shows a
 * dependent property only while the flag is both visible and on.
 */
using System;
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Architecture.UI.Framework.Destinations;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using GxControls = Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils.Helpers;
using Artech.Architecture.Common;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Architecture.UI.Framework.LayoutDesigner;
using Artech.Genexus.Common.Parts.WebForm;
using GeneXus.Utils;
using LanviRa.Common.WorkWithDevices;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract partial class ImportFromCsvProperty : Property<Boolean>
	{
		/// <summary>
		/// When the flag is off this returns true with no checks; otherwise it stops at the first
		/// failing check, adding exactly one error.
		/// </summary>
		public Boolean IsValid(LayoutObject layout, PropertiesObject props, Boolean isGeneratingResponsive, OutputMessages messages, IPosition position)
		{
			if (this.GetValue(props)) //If CSVImport is On
			{
				// The responsive check runs first, so a non-responsive run never reaches the
				// layout check.
				if (!isGeneratingResponsive)
				{
					messages.Add(new OutputError(String.Format(Messages.CSVImportOnlyAvailableInRWD), MessageLevel.Error, position));
					return false;
				}

				if (layout == null || layout.CSVImportLayout == null) //If there is no import CSV layout designed
				{
					// layout?. keeps the message from dereferencing a null layout; the name
					// argument is then null.
					String errorMessage = String.Format(Messages.LayoutDoesNotSupportCSVImport, layout?.Layout.Name);

					messages.Add(new OutputError(errorMessage, MessageLevel.Error, position, new UrlPosition("https://wiki.example/docs/wiki?22295", Messages.MoreInformation)));
					return false;
				}
			}

			return true;
		}

		static ImportFromCsvProperty()
		{
			// The base visibility depends on "BaseTrn", while child visibility depends on this
			// property's own name, tying each child to the flag's value.
			dependencies = new String[] { "BaseTrn" };
			visibleDependencies = new String[] { PropertyName };
		}

		protected abstract partial class AbstractVisibleResolver : IVisibleResolver
		{
			public String[] GetDependencies()
			{
				return dependencies;
			}

			/// <summary>
			/// Hidden when no base transaction is found; otherwise visible only if that transaction
			/// is a business component.
			/// </summary>
			public virtual Boolean IsVisible(IPropertyBag properties)
			{
				Transaction trn = GetBaseTransaction(properties);
				if (trn == null)
					return false;

				return trn.IsBusinessComponent;
			}
		}

		public partial class ChildVisibleResolver : IVisibleResolver
		{
			public String[] GetDependencies()
			{
				return visibleDependencies;
			}

			public ChildVisibleResolver(ImportFromCsvProperty property)
			{

				this.Property = property;
			}

			public System.Boolean IsVisible(IPropertyBag properties)
			{
				// A missing parent or parent resolver counts as visible, so only the flag's value
				// decides in that case.
				return (Property?.VisibleResolver?.IsVisible(properties) ?? true) && Property.GetValue(properties);
			}
		}
	}
}
