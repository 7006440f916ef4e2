/*
 * Declares property definitions for numeric controls, sliders, CSV import/export, runtime column
 * reorder and design-system options. Most are abstract Property<T> subclasses whose static
 * constructors only set the property name. ImportFromCsvProperty adds visibility rules: it is
 * shown only when the base transaction is a business component, and its child properties are shown
 * only when it is visible and set to true. Its IsValid check reports errors when the option is
 * enabled outside responsive generation or for a layout without a CSV import layout.
 * GetDesignSystemOptionsObjectProperty defaults to a reference to the model's design system
 * options object.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Language.BL.Utils;
	using Artech.Architecture.UI.Framework.UIObjects;
	using Artech.Common;
	using Artech.Common.Diagnostics;
	using Artech.Common.Helpers.Attributes;
	using Artech.Common.Location;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Exceptions;
	using Artech.Genexus.Common.Interfaces;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Properties.ATT;
	using Artech.Genexus.Common.Resolvers;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.Types;
	using Artech.Packages.Patterns;
	using Artech.Udm.Framework;
	using Artech.Udm.Framework.References;
	using LanviRa.Utils;
	using LanviRa.Utils.PropertiesDefinition;
	using LanviRa.Resources;
	using System.Windows.Forms;


	public abstract class NumericInStringProperty : Property<string>
	{
	}

	public abstract class NumericControlTypeStepProperty : NumericInStringProperty
	{
		static NumericControlTypeStepProperty()
		{
			PropertyName = "NumericControlTypeStep";
		}
	}

	public abstract class NumericControlTypeMinProperty : NumericInStringProperty
	{
		static NumericControlTypeMinProperty()
		{
			PropertyName = "NumericControlTypeMin";
		}
	}
	public abstract class NumericControlTypeMaxProperty : NumericInStringProperty
	{
		static NumericControlTypeMaxProperty()
		{
			PropertyName = "NumericControlTypeMax";
		}
	}

	public abstract class VariableIsCollectionProperty : Property<bool>
	{
	}

	public abstract class UseInCSVImportExportProperty : Property<bool>
	{
		static UseInCSVImportExportProperty()
		{
			PropertyName = "UseInCSVImportExport";
		}
	}

	public abstract partial class ImportFromCsvProperty : Property<bool>
	{
		static ImportFromCsvProperty()
		{
			// The visibility of this property is recomputed when "BaseTrn" changes, because the
			// resolver reads the base transaction.
			dependencies = new string[] { "BaseTrn" };
			// Child properties list this property's own name as their dependency, so they are
			// re-evaluated whenever its value changes.
			visibleDependencies = new string[] { PropertyName };
		}

		protected abstract partial class AbstractVisibleResolver : IVisibleResolver
		{
			public string[] GetDependencies()
			{
				return dependencies;
			}

			public virtual bool IsVisible(IPropertyBag properties)
			{
				var transaction = GetBaseTransaction(properties);
				// A missing base transaction hides the option; otherwise it is visible only for
				// business component transactions.
				return transaction == null ? false : transaction.IsBusinessComponent;
			}
		}

		public partial class ChildVisibleResolver : IVisibleResolver
		{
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
				// The null-conditional chain yields null when the parent property has no visible
				// resolver, and null is treated as visible.
				var parentValue = Property?.VisibleResolver?.IsVisible(properties);
				// A child is shown only if both hold; for example, a parent that is visible but
				// set to false hides the child.
				return (parentValue ?? true) && Property.GetValue(properties);
			}
		}

		/// <summary>
		/// Returns true without adding messages when the option is off; otherwise each failed check
		/// adds one error to messages at the given position and returns false.
		/// </summary>
		public bool IsValid(LayoutObject layout, PropertiesObject props, bool isGeneratingResponsive, OutputMessages messages, IPosition position)
		{
			if (!GetValue(props)) return true;

			if (!isGeneratingResponsive)
			{
				messages.Add(new OutputError(string.Format(Messages.CSVImportOnlyAvailableInRWD), MessageLevel.Error, position));
				return false;
			}

			// A null layout also lands in the missing-reference branch below.
			KBObjectReference csvReference = layout?.CSVImportLayout;
			if (csvReference == null)
			{
				messages.Add(new OutputError(string.Format(Messages.LayoutDoesNotSupportCSVImport, layout?.Layout.Name), MessageLevel.Error, position, new UrlPosition("https://wiki.example/tools/wiki?22295", Messages.MoreInformation)));
				return false;
			}
			return true;
		}
	}

	public class AllowRuntimeColumnReorderSettingsProperty : Property<RuntimeColumnReorderValue>
	{
		/// <summary>
		/// Creates the single shared Instance once, when the type is first used.
		/// </summary>
		static AllowRuntimeColumnReorderSettingsProperty() => Instance = new AllowRuntimeColumnReorderSettingsProperty();
	}

	public abstract class AllowRuntimeColumnReorderProperty : Property<RuntimeColumnReorderValue>
	{
	}

	public abstract class NumericSliderNumberVisibleProperty : Property<bool>
	{
		static NumericSliderNumberVisibleProperty()
		{
			PropertyName = "NumericSliderNumberVisible";
		}
	}

	public abstract class NumericSliderNumberReadonlyProperty : Property<bool>
	{
		static NumericSliderNumberReadonlyProperty()
		{
			PropertyName = "NumericSliderNumberReadonly";
		}
	}

	public partial class GetDesignSystemOptionsObjectProperty : KBObjectReferenceProperty
	{
		public static GetDesignSystemOptionsObjectProperty Instance { get; private set; }

		static GetDesignSystemOptionsObjectProperty()
		{
			// Set before Instance is created, so the default resolver reports "Model" as its
			// dependency.
			m_dependencies = new string[] { "Model" };
			Instance = new GetDesignSystemOptionsObjectProperty();
		}

		private class LocalDefaultResolver : IDefaultResolver
		{
			/// <summary>
			/// Returns true only when a model is found and it has a design system options object;
			/// in every other case value stays null and the result is false.
			/// </summary>
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = null;
				var model = ResolverHelper.GetModel(properties);
				KBObject target;
				if (model != null)
				{
					target = CommonObjects.GetDesignSystemOptions.Get(model);
					if(target != null)
					{
						value = new KBObjectReference(target);
					}
				}
				return (value != null);
			}
			public string[] GetDependencies() => m_dependencies;
		}
	}
}
