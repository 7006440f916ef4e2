/*
 * Resolves the messages for deleting several grid rows at once. Four element resolvers take a
 * template from the model's GarroTix delete settings and find the transaction related to the
 * element's parent. They then expand the template's tokens with that transaction's singular and
 * plural descriptions and a reference to a description attribute of the multiple-delete business
 * component variable. Companion resolvers supply the per-language templates, a design-system-based
 * default for enabling multiple deletes, a default condition for multiple-choice filters and the
 * no-results label.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Architecture.Language;
using GarmeLin.SELDAZO.Common.Resolvers;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using System.Linq;
using System;

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Visibility and recomputation hinge on the MultipleDelete flag; subclasses only choose which
	/// settings template to expand.
	/// </summary>
	public abstract class MultipleDeleteMessageResolver : IDefaultResolver, IVisibleResolver
	{
		protected abstract string GetMessageFromSettings(GarroTixSettings settings);

		public bool IsVisible(IPropertyBag properties)
		{
			return (properties.GetPropertyValue<bool>("MultipleDelete"));
		}

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			PatternInstanceElement element = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element;
			// The transaction is looked up from the element's parent, not from the element itself.
			Transaction transaction = GarmeLin.SELDAZO.Common.Resolvers.ResolversBasicFunctions.FindRelatedTransaction(element.Parent);
			if (transaction == null)
			{
				// Without a related transaction the message is empty, yet the call still reports
				// success.
				value = "";
				return true;
			}

			GarroTixSettings settings = GarroTixSettings.Get(element.Instance.Model);
			string message = this.GetMessageFromSettings(settings);			
			// Plural tokens are lowercased, while singular ones keep the description's case. For
			// example, a transaction described as Customer whose pluralizer result is Customers
			// turns 'delete %1 <TrnDescriptionPlural>?' into 'delete %1 customers?'.
			message = message.Replace("<TrnDescriptionPlural>", LanviRa.Utils.Language.PluralizerResolver.GetPluralDescription(transaction.Model, transaction.Description).ToLower());
			message = message.Replace("<TrnDescription>", transaction.Description);
			// The attribute is chosen in three steps: the structure root's declared description
			// attribute, else the first CHARACTER or VARCHAR attribute, else the first attribute
			// of any type.
			TransactionAttribute descriptionAttribute = transaction.Structure.Root.DescriptionAttribute;
			if (descriptionAttribute == null)
			{
				descriptionAttribute = transaction.Structure.Root.Attributes.FirstOrDefault(tAtt => tAtt.Attribute.Type == Artech.Genexus.Common.eDBType.CHARACTER || tAtt.Attribute.Type == Artech.Genexus.Common.eDBType.VARCHAR);
				if (descriptionAttribute == null)
				{
					// if no character, we settle with the first available attribute
					descriptionAttribute = transaction.Structure.Root.Attributes.FirstOrDefault();
				}
			}
			// If the root has no attributes at all, <DescriptionAttribute> stays in the message
			// unreplaced.
			if (descriptionAttribute != null)
			{
			    // The token becomes a member access on the business component variable. For
			    // example, attribute CustomerName gives '&' plus that variable's name plus
			    // '.CustomerName'.
			    message = message.Replace("<DescriptionAttribute>", "&" + BaseGridObject.GetMultipleDeleteBCVariable() + "." + descriptionAttribute.Attribute.Name);
			}

			value = message;
			// Every path sets value and returns true, even when the message is empty.
			return true;
		}

		public string[] GetDependencies()
		{
			return new string[] { "MultipleDelete" };
		}
	}

	public class MultipleDeleteErrorMessageResolver : MultipleDeleteMessageResolver
	{
		protected override string GetMessageFromSettings(GarroTixSettings settings)
		{
			return settings.StandardActions.Delete.MultipleDeleteErrorMessage;
		}
	}
	public class MultipleDeleteConfirmationMessageResolver : MultipleDeleteMessageResolver
	{
		protected override string GetMessageFromSettings(GarroTixSettings settings)
		{
			return settings.StandardActions.Delete.MultipleDeleteConfirmationMessage;
		}
	}
	public class MultipleDeleteSuccessMessageResolver : MultipleDeleteMessageResolver
	{
		protected override string GetMessageFromSettings(GarroTixSettings settings)
		{
			return settings.StandardActions.Delete.MultipleDeleteSuccessMessage;
		}
	}
	public class MultipleDeleteRollbackMessageResolver : MultipleDeleteMessageResolver
	{
		protected override string GetMessageFromSettings(GarroTixSettings settings)
		{
			return settings.StandardActions.Delete.MultipleDeleteRollbackMessage;
		}
	}
	public class EnableMultipleDeletesResolver : IDefaultResolver, IResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			var element = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element;
			// The owning instance is cast to PatternSettings, so this resolver applies to elements
			// whose instance is a settings object.
			var model = (element.Instance as Artech.Packages.Patterns.Objects.PatternSettings).Model;
			// Enabled by default only for the LanviRa design system family; the GeneXus standard
			// and OutSystems families default to off.
			value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel<bool>(model, new System.Collections.Generic.Dictionary<LanviRa.Utils.PropertiesDefinition.DesignSystemFamily, bool>()
			{
				{LanviRa.Utils.PropertiesDefinition.DesignSystemFamily.GenexusStandard,false },
				{LanviRa.Utils.PropertiesDefinition.DesignSystemFamily.LanviRa, true },
				{LanviRa.Utils.PropertiesDefinition.DesignSystemFamily.OutSystems,false }

			});
			// Always reports success; the value comes from the family lookup alone, and no
			// dependencies are declared.
			return true;
		}

		public string[] GetDependencies()
		{
			return new string[] { };
		}
	}
	/// <summary>
	/// Each LanguageStringResolver below takes Spanish, English and Portuguese templates in that
	/// order and uses the same tokens that MultipleDeleteMessageResolver expands. The %1 in each
	/// template takes the trailing format() argument.
	/// </summary>
	public class MultipleDeleteErrorMessageSettingsResolver : LanguageStringResolver
	{
		public MultipleDeleteErrorMessageSettingsResolver()
			: base("format('<TrnDescription> \"%1\" no pudo ser eliminado por causa de estos errores:', <DescriptionAttribute>)",
				"format('<TrnDescription> \"%1\" could not be deleted due to these errors:', <DescriptionAttribute>)",
				"format('<TrnDescription> \"%1\" não foi eliminados por causa destes erros:', <DescriptionAttribute>)")
		{
		}
	}
	public class MultipleDeleteConfirmationMessageSettingsResolver : LanguageStringResolver
	{
		public MultipleDeleteConfirmationMessageSettingsResolver() :
			base("format('¿Está seguro que quiere eliminar %1 <TrnDescriptionPlural>?', &SelectedRows.Count)",
				"format('Are you sure you want to delete %1 <TrnDescriptionPlural>?', &SelectedRows.Count)",
				"format('%1 <TrnDescriptionPlural> serão eliminados. Tem certeza?', &SelectedRows.Count)")
		{ }
	}
	public class MultipleDeleteSuccessMessageSettingsResolver : LanguageStringResolver
	{
		public MultipleDeleteSuccessMessageSettingsResolver() :
			base("format('%1 <TrnDescriptionPlural> eliminados', &DeletedCount)",
				"format('%1 <TrnDescriptionPlural> deleted', &DeletedCount)",
			   "format('%1 <TrnDescriptionPlural> eliminados', &DeletedCount)")
		{ }
	}
	/// <summary>
	/// These are plain quoted strings with no format() call, so only the description tokens get
	/// replaced.
	/// </summary>
	public class MultipleDeleteRollbackMessageSettingsResolver : LanguageStringResolver
	{
		public MultipleDeleteRollbackMessageSettingsResolver() :
			base("'Ningún <TrnDescription> fue eliminado'",
				"'No <TrnDescriptionPlural> deleted due to previous errors'",
				"'Nenhum <TrnDescription> foi eliminado'")
		{ }
	}
	public class MultipleFilterComboConditionResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;
			PropertyManager propertyManager = properties as PropertyManager;            
            string name = properties.GetPropertyValue<string>("name");
			KBObject otherSDT = properties.GetPropertyValue<KBObject>("basedOn");			
			PatternInstanceElementAttributes attributes = propertyManager.Owner as PatternInstanceElementAttributes;
			string multipleFilterType = properties.GetPropertyValue<string>("multipleFilterType");
			// A condition is produced only for Multiple filters whose multipleFilterType is unset,
			// MultipleCombo or MultipleList. Every other combination leaves value null and returns
			// false.
			if (properties.GetPropertyValue<string>("filterType") == "Multiple")
			{
				if(multipleFilterType == null || multipleFilterType == "MultipleCombo" || multipleFilterType == "MultipleList")
					value = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetDefaultMultipleComboSearchListCondition(attributes.Element, name, otherSDT);
			}
			return value != null;

		}

		public string[] GetDependencies()
		{
			return new string[] { "filterType", "multipleFilterType" };
		}
	}

	class NoResultsLabelResolver : IDefaultResolver, IResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			// Reads NoResultsLabel from the general settings of the model the property bag belongs
			// to; an unset label yields false.
			Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings settings = Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get(Artech.Genexus.Common.Resolvers.ResolverHelper.GetModel(properties));
			value = settings.GetPropertyValue<string>("NoResultsLabel");
			return value != null;
		}

		public string[] GetDependencies()
		{
			return new string[] { };
		}
	}

}
