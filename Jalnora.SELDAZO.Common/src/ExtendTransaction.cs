/*
 * Declares the transaction-level properties for edit mode titles, pop-up sizing, navigation after
 * insert, update and delete, and pattern integration. Most defaults come from resolvers defined
 * here. Each resolver reads the "Transaction" element of the model's pattern settings through
 * GetSettingsTransactionNode and falls back to fixed values, or to no default, when that element
 * is absent. The resolvers share no state; a title or navigation resolver carries only the mode
 * string it was built with, and that string must match a case label or no default is produced.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Packages.SELDAZOCommonProperties;
using SELDAZO.Packages.K2BCommonProperties;
using System.Linq;

namespace Jalnora.SELDAZO.Common
{
	class ExtendTransaction : ExtendPropertiesBase
	{
		public ExtendTransaction()
		{
			this.PropertyDefinitionKey = DefinitionsHelper.GetPropertiesDefinitionKey<Transaction>();
		}

		/// <remarks>Returns property definitions for the properties in transaction properties</remarks>
		public override PropertiesDefinition ExtendProperties()
		{
			// Security and user-activity properties come first, then the edit mode property whose
			// own resolver supplies its default and choice list.
			PropertiesDefinition propDef = new PropertiesDefinition(PropertyDefinitionKey);

			propDef.Add(SecurityTrnProperty.Instance.Definition);
			propDef.Add(EntitySecurityNameTrnProperty.Instance.Definition);
			propDef.Add(InsertUserActivityProperty.Instance.Definition);
			propDef.Add(UpdateUserActivityProperty.Instance.Definition);
			propDef.Add(DeleteUserActivityProperty.Instance.Definition);
			propDef.Add(DisplayUserActivityProperty.Instance.Definition);
			propDef.Add(ListUserActivityProperty.Instance.Definition);
			propDef.Add(GeneralSettingsEditModeProperty.Instance.Definition);
			
			string editModeDisplayTitleCategory = "Transaction\\SELDAZO Tools\\EditMode";
			// All four title properties share one category; the mode string passed to
			// TransactionTitleResolver selects which settings entry supplies each default.
			PropDefinition editModeDisplayTitlPropDef = new PropDefinition("LanviRa_DisplayTitle", typeof(string), editModeDisplayTitleCategory, "Default display title for popup and master detail edit mode");
			editModeDisplayTitlPropDef.DisplayName = "Display Title";
			editModeDisplayTitlPropDef.Resolvers.Add(new TransactionTitleResolver("Display"));
			propDef.Add(editModeDisplayTitlPropDef);

			PropDefinition editModeInsertTitlPropDef = new PropDefinition("LanviRa_InsertTitle", typeof(string), editModeDisplayTitleCategory, "Default insert title for popup and master detail edit mode");
			editModeInsertTitlPropDef.DisplayName = "Insert Title";
			editModeInsertTitlPropDef.Resolvers.Add(new TransactionTitleResolver("Insert"));
			propDef.Add(editModeInsertTitlPropDef);

			PropDefinition editModeUpdateTitlPropDef = new PropDefinition("LanviRa_UpdateTitle", typeof(string), editModeDisplayTitleCategory, "Default update title for popup and master detail edit mode");
			editModeUpdateTitlPropDef.DisplayName = "Update Title";
			editModeUpdateTitlPropDef.Resolvers.Add(new TransactionTitleResolver("Update"));
			propDef.Add(editModeUpdateTitlPropDef);

			PropDefinition editModeDeleteTitlPropDef = new PropDefinition("LanviRa_DeleteTitle", typeof(string), editModeDisplayTitleCategory, "Default delete title for popup and master detail edit mode");
			editModeDeleteTitlPropDef.DisplayName = "Delete Title";
			editModeDeleteTitlPropDef.Resolvers.Add(new TransactionTitleResolver("Delete"));
			propDef.Add(editModeDeleteTitlPropDef);

			//pop up catetory
			string popUp = editModeDisplayTitleCategory + "\\PopUp";
			//pop up autoresize
			PropDefinition popUpAutoResizePropDef = new PropDefinition("LanviRa_PopUpAutoresize", typeof(bool), popUp, "Default pop up autoresize value when edit mode is set to popup.");
			popUpAutoResizePropDef.DisplayName = "Default PopUp Autoresize";
			// With no pattern settings this default is true; otherwise it is parsed from the
			// settings text.
			popUpAutoResizePropDef.Resolvers.Add(new PopUpAutoresizeResolver());
			propDef.Add(popUpAutoResizePropDef);

			//pop up width
			PropDefinition popUpWidthPropDef = new PropDefinition("LanviRa_PopUpWidth", typeof(int), popUp, "Default pop up width value used when autoresize is set to false and edit mode is set to popup.");
			popUpWidthPropDef.DisplayName = "Default PopUp Width";
			// Width and height default to 650 when no pattern settings exist.
			popUpWidthPropDef.Resolvers.Add(new PopUpWidthResolver());
			propDef.Add(popUpWidthPropDef);

			//pop up heigth
			PropDefinition popUpHeightPropDef = new PropDefinition("LanviRa_PopUpHeight", typeof(int), popUp, "Default pop up height value used when autoresize is set to false and edit mode is set to popup.");
			popUpHeightPropDef.DisplayName = "Default PopUp Height";
			popUpHeightPropDef.Resolvers.Add(new PopUpHeightResolver());
			propDef.Add(popUpHeightPropDef);

			//Navigation category
			string navigationCategory = "Transaction\\SELDAZO Tools\\Navigation";
			PropDefinition afterInsertPropDef = new PropDefinition("LanviRa_AfterInsert", typeof(AfterNavigation_Enum), navigationCategory, "AfterInsert");
			afterInsertPropDef.DisplayName = "AfterInsert";
			// The mode strings here must match the case labels in AfterNavigationResolver exactly,
			// or the property gets no default.
			afterInsertPropDef.Resolvers.Add(new AfterNavigationResolver("AfterInsert"));
			propDef.Add(afterInsertPropDef);
			
			PropDefinition afterUpdatePropDef = new PropDefinition("LanviRa_AfterUpdate", typeof(AfterNavigation_Enum), navigationCategory, "AfterUpdate");
			afterUpdatePropDef.DisplayName = "AfterUpdate";
			afterUpdatePropDef.Resolvers.Add(new AfterNavigationResolver("AfterUpdate"));
			propDef.Add(afterUpdatePropDef);

			PropDefinition afterDeletePropDef = new PropDefinition("LanviRa_AfterDelete", typeof(AfterNavigation_Enum), navigationCategory, "AfterDelete");
			afterDeletePropDef.DisplayName = "AfterDelete";
			afterDeletePropDef.Resolvers.Add(new AfterNavigationResolver("AfterDelete"));
			propDef.Add(afterDeletePropDef);

			// Hidden bookkeeping flag defaulting to false; InvisibleResolver keeps it out of the
			// property grid.
			PropDefinition navigationConverted = new PropDefinition("LanviRa_NavigationConverted", typeof(bool), navigationCategory, "NavigationConverted", false);
			navigationConverted.Resolvers.Add(new InvisibleResolver());
			propDef.Add(navigationConverted);
			
			string patternsCategory = "Transaction\\SELDAZO Tools\\Pattern Integration";
			PropDefinition generateGridRowSettingsSlotPropDef = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), patternsCategory, "GenerateGridRowSettingsSlot");
			// Default follows the GenerateGridRowSettingsSlot value in the general settings.
			generateGridRowSettingsSlotPropDef.Resolvers.Add(new GenerateGridRowSettingsSlotDefaultResolver());
			propDef.Add(generateGridRowSettingsSlotPropDef);

			// Activity log properties are appended last to the same definition set.
			ActivityLogProperties.AddActivityLogProperties(propDef);

			return propDef;
		}

		/// <summary>
		/// Returns null when the settings object, its pattern part, the root element or the
		/// "Transaction" child is missing; each resolver uses that null to pick its fallback.
		/// </summary>
		public static PatternInstanceElement GetSettingsTransactionNode(KBModel model)
		{
			var settings = K2BPattern.EntityServices.Instance.Get(model);
			return settings?.PatternPart?.RootElement?.SelectSingleElement("Transaction");
		}
	}

	/// <summary>
	/// Computes the default title for one edit mode from the pattern settings, filling placeholders
	/// for the Display mode.
	/// </summary>
	public class TransactionTitleResolver : IDefaultResolver
	{
		string _mode;

		public TransactionTitleResolver(string mode)
		{
			_mode = mode;
		}

		/// <summary>
		/// Sets value to null and returns false when there are no settings or the mode matches no
		/// case; otherwise returns true with the title text.
		/// </summary>
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel model = ResolverHelper.GetModel(properties);
			// Only the Display case uses trn, to read its structure and description.
			Transaction trn = ResolverHelper.GetObject(properties) as Transaction;
			PatternInstanceElement currentSettings = ExtendTransaction.GetSettingsTransactionNode(model);
			value = null;
			if (currentSettings == null)
			{
				return false;
			}

			string descriptionAttribute;
			switch (_mode)
			{
				case "Insert":
					value = ((PropertiesObject)currentSettings.Attributes)["DefaultInsertTitle"].ToString();
					break;
				case "Update":
					value = ((PropertiesObject)currentSettings.Attributes)["DefaultUpdateTitle"].ToString();
					break;
				case "Delete":
					value = ((PropertiesObject)currentSettings.Attributes)["DefaultDeleteTitle"].ToString();
					break;
				case "Display":
					descriptionAttribute = null;
					// Picks the attribute to show in the display title. A string attribute gives
					// its name, and any other type except BLOB gives "Name.ToString()"; a BLOB
					// keeps the previous pick. The loop stops at the first description attribute
					// that leaves a pick, otherwise the last pick wins. Example: CustomerId
					// (numeric) then CustomerName (string, description) gives "CustomerName"; with
					// CustomerId as the description attribute it gives "CustomerId.ToString()".
					foreach (TransactionAttribute attribute in trn.Structure.GetAttributes())
					{
						if (Helpers.Helpers.IsStringDataType(attribute.Attribute.Type))
						{
							descriptionAttribute = attribute.Name;
						}
						else if (!unSupportedAttTypes.Contains(attribute.Attribute.Type))
						{
							descriptionAttribute = string.Format("{0}.ToString()", attribute.Name);
						}

						if (attribute.IsDescriptionAttribute && descriptionAttribute != null)
						{
							break;
						}
					}

					// Example: settings text "<TrnDescription>: <DescriptionAttribute>",
					// description "Customer" and pick CustomerName give "Customer: CustomerName".
					// If no attribute was picked, the null replacement removes the placeholder.
					value = ((PropertiesObject)currentSettings.Attributes)["DefaultDisplayTitle"].ToString()
							.Replace("<TrnDescription>", trn.Description)
							.Replace("<DescriptionAttribute>", descriptionAttribute);
					break;
			}

			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}

		/// <summary>
		/// Attributes of these types never become the description candidate in the Display loop.
		/// </summary>
		private static readonly eDBType[] unSupportedAttTypes = new eDBType[]
			{
				eDBType.BLOB
			};
	}

	/// <summary>
	/// Default is true when there are no settings. Otherwise it is the settings value converted to
	/// a bool.
	/// </summary>
	public class PopUpAutoresizeResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel model = ResolverHelper.GetModel(properties);
			PatternInstanceElement currentSettings = ExtendTransaction.GetSettingsTransactionNode(model);

			value = true;
			if (currentSettings != null)
			{
				// bool.Parse accepts "True" or "False" in any letter case and throws
				// FormatException on other text.
				value = bool.Parse(((PropertiesObject)currentSettings.Attributes)["DefaultPopUpAutoresize"].ToString());
			}

			return true;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}

	public class PopUpWidthResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel model = ResolverHelper.GetModel(properties);
			PatternInstanceElement currentSettings = ExtendTransaction.GetSettingsTransactionNode(model);

			// Returns true in both cases; with settings the value is passed on as the settings
			// object holds it, without conversion to int.
			value = 650;
			if (currentSettings != null)
			{
				value = ((PropertiesObject)currentSettings.Attributes)["DefaultPopUpWidth"];
			}

			return true;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}

	public class PopUpHeightResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel model = ResolverHelper.GetModel(properties);
			PatternInstanceElement currentSettings = ExtendTransaction.GetSettingsTransactionNode(model);
			// Same fallback and pass-through rule as the width resolver.
			value = 650;
			if (currentSettings != null)
			{
				value = ((PropertiesObject)currentSettings.Attributes)["DefaultPopUpHeight"];
			}

			return true;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}

	public class AfterNavigationResolver : IDefaultResolver
	{
		/// <summary>
		/// One of "AfterInsert", "AfterUpdate" or "AfterDelete"; any other string leaves the value
		/// null.
		/// </summary>
		private readonly string _afterNavigationMode;

		public AfterNavigationResolver(string afterNavigationMode)
		{
			_afterNavigationMode = afterNavigationMode;
		}

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel model = ResolverHelper.GetModel(properties);
			value = null;
			
			PatternInstanceElement currentSettings = ExtendTransaction.GetSettingsTransactionNode(model);
			if (currentSettings == null)
			{
				// Without settings, insert defaults to EntityManager, while update and delete
				// default to ReturnToCaller.
				switch (_afterNavigationMode)
				{
					case "AfterInsert":
						value = AfterNavigation_Enum.EntityManager;
						return true;
					case "AfterUpdate":
					case "AfterDelete":
						value = AfterNavigation_Enum.ReturnToCaller;
						return true;
				}
			}
			else
			{
				// With settings, each mode reads its own action text and converts it to the enum.
				switch (_afterNavigationMode)
				{
					case "AfterInsert":
						value = ConvertToAfterNavigationEnum(((PropertiesObject)currentSettings.Attributes)["afterInsertAction"].ToString());
						return true;
					case "AfterUpdate":
						value = ConvertToAfterNavigationEnum(((PropertiesObject)currentSettings.Attributes)["afterUpdateAction"].ToString());
						return true;
					case "AfterDelete":
						value = ConvertToAfterNavigationEnum(((PropertiesObject)currentSettings.Attributes)["afterDeleteAction"].ToString());
						return true;
				}
			}
			
			// Reached only for an unmatched mode, where value is still null, so this returns
			// false.
			return value != null;
		}

		private AfterNavigation_Enum ConvertToAfterNavigationEnum(string value)
		{
			// Matches display texts exactly: "Return to Caller" gives ReturnToCaller,
			// "EntityManager" gives EntityManager, and anything else, including other casing,
			// gives None.
			if (value == "Return to Caller")
				return AfterNavigation_Enum.ReturnToCaller;
			if (value == "EntityManager")
				return AfterNavigation_Enum.EntityManager;
			return AfterNavigation_Enum.None;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}

	/// <summary>
	/// Hides any property it is attached to; used for the bookkeeping properties here and the theme
	/// and module properties of the model.
	/// </summary>
	public class InvisibleResolver : IVisibleResolver
	{
		public string[] GetDependencies()
		{
			return null;
		}

		public bool IsVisible(IPropertyBag properties)
		{
			return false;
		}
	}
	public class GenerateGridRowSettingsSlotDefaultResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			// Always reports a default, taken from the model's general settings.
			SELDAZOGeneralSettings generalSettings = SELDAZOGeneralSettings.Get(ResolverHelper.GetModel(properties));
			value = generalSettings.GetPropertyValue<bool>("GenerateGridRowSettingsSlot");
			return true;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
