/*
 * Provides default values, and for some properties visibility rules, for pattern instance element
 * properties. Most resolvers first reach the knowledge base model through the property bag's
 * PropertyManager owner. They then do one of three things: pick a value per design system family
 * through ValueForDesignSystemFamilyResolverHelper, read a model-wide settings object
 * (SELDAZOGeneralSettings or GarroTixSettings), or inspect the related transaction or the parent
 * element. Standard action modes share an abstract base that loads GarroTixSettings and passes it
 * to a per-mode override. Visibility checks read sibling property values, the element type, or the
 * parent element's EditMode attribute.
 */
#region using

using System.Collections.Generic;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Resolvers;
using GarmeLin.GarroTix.Editor;

using LanviRa.Utils.PropertiesDefinition;

using K2Bcommons = Jalnora.SELDAZO.Common;

#endregion

namespace GarmeLin.GarroTix
{
	#region ComponentTabbedView
	internal class ComponentsUIGenerationSettingsResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			// The owner and its instance must have the expected types. A failed 'as' cast gives
			// null, and the following member access throws NullReferenceException.
			PatternSettings currentModel = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternSettings;
			// The map is handed to the helper together with the model, and the helper resolves the
			// value from it. Only SELDAZOModern and LegacyCore entries are given here.
			Dictionary<DesignSystemFamily, string> familyToValueMap = new Dictionary<DesignSystemFamily, string>
			{
				 { DesignSystemFamily.SELDAZOModern, "DefinedInComponents" },
				 { DesignSystemFamily.LegacyCore,  "TabbedView"}
			};

			value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(currentModel.Model, familyToValueMap);
			// Returns true whatever the helper gives back, so a result is always reported as a
			// default.
			return true;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
	#endregion

	#region DataFooterCellAlignment
	internal class TableBottomFixedDataResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			PatternSettings currentModel = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternSettings;
			// Only OAF and LegacyCore entries are supplied, unlike the neighbouring resolvers,
			// which key on SELDAZOModern.
			Dictionary<DesignSystemFamily, string> familyToValueMap = new Dictionary<DesignSystemFamily, string>
			{
				 { DesignSystemFamily.OAF, "LanviRaTable_BottomFixedData" },
				 { DesignSystemFamily.LegacyCore, ""}
			};

			value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(currentModel.Model, familyToValueMap);
			return true;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}

	#endregion

	#region AllowGridColumnSelection
	public class AllowRuntimeColumnSelectionSettingsResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel currentModel = (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternSettings).Model;
			Dictionary<DesignSystemFamily, bool> familyToValueMap = new Dictionary<DesignSystemFamily, bool>
			{
				 { DesignSystemFamily.SELDAZOModern, true },
				 { DesignSystemFamily.LegacyCore,  false}
			};

			// Passes the KBModel itself, where the string-valued resolvers pass
			// PatternSettings.Model. This map holds bool values instead of strings.
			value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(currentModel, familyToValueMap);
			return true;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
	#endregion

	#region ActionsLayoutSettings
	public class ActionsLayoutSettingsResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			PatternSettings currentModel = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternSettings;
			Dictionary<DesignSystemFamily, string> familyToValueMap = new Dictionary<DesignSystemFamily, string>
			{
				 { DesignSystemFamily.SELDAZOModern, "Right" },
				 { DesignSystemFamily.LegacyCore,  "Left"}
			};

			value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(currentModel.Model, familyToValueMap);
			return true;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
	#endregion

	#region ShowActionOnlyIfAvailable
	internal class ShowActionOnlyIfAvailableResolver : IDefaultResolver, IVisibleResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel model = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance.Model;
			SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(model);

			// The bool read from the general settings is boxed into object, which is never null,
			// so this method always returns true.
			value = (settings.GetPropertyValue<bool>("ShowActionsOnlyIfAvailable"));
			return value != null;
		}

		public string[] GetDependencies()
		{
			// Names the two sibling properties that IsVisible reads.
			return new string[] { "layout", "rowSelection" };
		}

		public bool IsVisible(IPropertyBag properties)
		{
			// Visible only when the layout is not "InGrid", row selection is not "None", and the
			// element is neither a TwoPaneUpdateAction nor a TwoPaneDeleteAction. For example,
			// layout "InGrid" hides the property whatever the other values are.
			return ((properties.GetPropertyValue<string>("layout") != "InGrid") && (properties.GetPropertyValue<string>("rowSelection") != "None")
							&& (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Type != "TwoPaneUpdateAction"
							&& ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Type != "TwoPaneDeleteAction"));
		}
	}
	#endregion

	#region AscendingCaption
	public class AscendingCaptionResolver : IDefaultResolver, IVisibleResolver
	{
		public string[] GetDependencies()
		{
			return new string[] { "attribute", "direction" };
		}

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel model = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance.Model;
			SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(model);
			// Reads the attributeReference property. When it is unset, the null-conditional call
			// leaves attribute null, the switch is skipped, and the caption stays null.
			KBObjectReference reference = properties.GetPropertyValue<KBObjectReference>("attributeReference");
			Attribute attribute = (Attribute)reference?.GetKBObject(model);
			string caption = null;
			if (attribute != null)
			{
				// The caption setting is chosen by the attribute's database type. NUMERIC, the
				// three character types, the two date types and every other type each have their
				// own setting name. For example, a VARCHAR attribute reads
				// CharacterAscendingOrderCaption.
				switch (attribute.Type)
				{
					case eDBType.NUMERIC:
						caption = settings.GetPropertyValue<string>("NumericAscendingOrderCaption");
						break;
					case eDBType.VARCHAR:
					case eDBType.CHARACTER:
					case eDBType.LONGVARCHAR:
						caption = settings.GetPropertyValue<string>("CharacterAscendingOrderCaption");
						break;
					case eDBType.DATE:
					case eDBType.DATETIME:
						caption = settings.GetPropertyValue<string>("DateAscendingOrderCaption");
						break;
					default:
						caption = settings.GetPropertyValue<string>("OtherTypeAscendingOrderCaption");
						break;
				}
			}

			value = caption;
			// Returns true even when no attribute was found, so a null caption is reported as the
			// default.
			return true;
		}

		public bool IsVisible(IPropertyBag properties)
		{
			string direction = properties.GetPropertyValue<string>("direction");
			// Shown for direction "Both" or "Ascending"; any other value, including null, hides
			// it.
			return direction == "Both" || direction == "Ascending";
		}
	}

	/// <summary>
	/// Mirrors AscendingCaptionResolver, reading the descending caption settings and showing only
	/// for "Both" or "Descending".
	/// </summary>
	public class DescendingCaptionResolver : IDefaultResolver, IVisibleResolver
	{
		public string[] GetDependencies()
		{
			return new string[] { "attribute", "direction" };
		}

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel model = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance.Model;
			SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(model);
			KBObjectReference reference = properties.GetPropertyValue<KBObjectReference>("attributeReference");
			Attribute attribute = (Attribute)reference?.GetKBObject(model);
			string caption = null;
			if (attribute != null)
			{
				switch (attribute.Type)
				{
					case eDBType.NUMERIC:
						caption = settings.GetPropertyValue<string>("NumericDescendingOrderCaption");
						break;
					case eDBType.VARCHAR:
					case eDBType.CHARACTER:
					case eDBType.LONGVARCHAR:
						caption = settings.GetPropertyValue<string>("CharacterDescendingOrderCaption");
						break;
					case eDBType.DATE:
					case eDBType.DATETIME:
						caption = settings.GetPropertyValue<string>("DateDescendingOrderCaption");
						break;
					default:
						caption = settings.GetPropertyValue<string>("OtherTypeDescendingOrderCaption");
						break;
				}
			}

			value = caption;
			return true;
		}

		public bool IsVisible(IPropertyBag properties)
		{
			string direction = properties.GetPropertyValue<string>("direction");
			return direction == "Both" || direction == "Descending";
		}
	}

	#endregion

	#region StandardActionModes

	public class StandardActionModesMultipleDeleteResolver : IDefaultResolver, IVisibleResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			PatternInstanceElement element = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element;
			Transaction transaction = ResolversBasicFunctions.FindRelatedTransaction(element.Parent);
			GarroTixSettings settings = GarroTixSettings.Get(element.Instance.Model);
			// The transaction comes from the parent element and may be null. Comparing with true
			// turns a null into false, so the result is true only for a business-component
			// transaction with multiple deletes enabled in the settings. For example, no related
			// transaction gives false without reading EnableMultipleDeletes.
			value = transaction?.IsBusinessComponent == true && settings.StandardActions.Delete.EnableMultipleDeletes;
			return true;
		}

		public bool IsVisible(IPropertyBag properties)
		{
			// Shown only while the sibling Delete property is true, which is why Delete is its one
			// dependency.
			return properties.GetPropertyValue<bool>("Delete");
		}

		public string[] GetDependencies()
		{
			return new string[] { "Delete" };
		}
	}

	//Abstract class to resolve the value of each of the action modes
	internal abstract class StandardActionModesResolver : IDefaultResolver
	{
		/// <summary>
		/// Each subclass returns the default for one action mode from the settings loaded in
		/// GetDefaultValue. It uses the owner only when it needs element context.
		/// </summary>
		protected abstract bool GetDefaultValueForMode(PatternInstanceElementAttributes owner, GarroTixSettings settings);

		public string[] GetDependencies()
		{
			return null;
		}

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			PatternInstanceElementAttributes owner = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			// Casts the instance to PatternInstance to reach its model. Settings are fetched again
			// on every call.
			GarroTixSettings settings = GarroTixSettings.Get((owner.Element.Instance as PatternInstance).Model);
			value = GetDefaultValueForMode(owner, settings);
			// The mode result is a bool boxed into object, so this always returns true.
			return value != null;
		}
	}

	internal class StandardActionModesInsertResolver : StandardActionModesResolver
	{
		protected override bool GetDefaultValueForMode(PatternInstanceElementAttributes owner, GarroTixSettings settings)
		{
			return settings.StandardActions.Insert.DefaultMode;
		}
	}

	internal class StandardActionModesUpdateResolver : StandardActionModesResolver
	{
		protected override bool GetDefaultValueForMode(PatternInstanceElementAttributes owner, GarroTixSettings settings)
		{
			return settings.StandardActions.Update.DefaultMode;
		}
	}

	internal class StandardActionModesDeleteResolver : StandardActionModesResolver
	{
		protected override bool GetDefaultValueForMode(PatternInstanceElementAttributes owner, GarroTixSettings settings)
		{
			return settings.StandardActions.Delete.DefaultMode;
		}
	}

	internal class StandardActionModesDisplayResolver : StandardActionModesResolver
	{
		protected override bool GetDefaultValueForMode(PatternInstanceElementAttributes owner, GarroTixSettings settings)
		{
			return settings.StandardActions.Display.DefaultMode;
		}
	}

	internal class StandardActionModesDisplayDAResolver : StandardActionModesResolver
	{
		protected override bool GetDefaultValueForMode(PatternInstanceElementAttributes owner, GarroTixSettings settings)
		{
			// Display DA defaults to false when there is no related transaction or its root
			// structure has no description attribute. Only otherwise is the DefaultModeDA setting
			// used.
			Transaction transaction = ResolversBasicFunctions.FindRelatedTransaction(owner.Element.Parent);
			if (transaction?.Structure.Root.DescriptionAttribute == null)
				return false;
			return settings.StandardActions.Display.DefaultModeDA;
		}
	}

	internal class StandardActionModesReportResolver : StandardActionModesResolver
	{
		protected override bool GetDefaultValueForMode(PatternInstanceElementAttributes owner, GarroTixSettings settings)
		{
			return settings.StandardActions.Report.DefaultMode;
		}
	}

	internal class StandardActionModesExportResolver : StandardActionModesResolver
	{
		protected override bool GetDefaultValueForMode(PatternInstanceElementAttributes owner, GarroTixSettings settings)
		{
			return settings.StandardActions.Export.DefaultMode;
		}
	}

	internal class StandardActionModesTabularUpdateResolver : StandardActionModesResolver
	{
		protected override bool GetDefaultValueForMode(PatternInstanceElementAttributes owner, GarroTixSettings settings)
		{
			return settings.StandardActions.TabularUpdate.DefaultMode;
		}
	}

	internal class StandardActionModesTabularDeleteResolver : StandardActionModesResolver
	{
		protected override bool GetDefaultValueForMode(PatternInstanceElementAttributes owner, GarroTixSettings settings)
		{
			// On by default only under a parent element of type "General", and only when the
			// TabularDelete setting is on.
			return owner.Element.Parent.Type == "General" &&
							settings.StandardActions.TabularDelete.DefaultMode;
		}
	}

	internal class StandardActionModesMasterDetailUpdateResolver : StandardActionModesResolver, IVisibleResolver
	{
		public bool IsVisible(IPropertyBag properties)
		{
			PatternInstanceElementAttributes element = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			// Visible only when the parent's EditMode attribute, converted with ToString, equals
			// "Master Detail".
			return element.Element.Parent.Attributes["EditMode"].ToString() == "Master Detail";
		}

		protected override bool GetDefaultValueForMode(PatternInstanceElementAttributes owner, GarroTixSettings settings)
		{
			// The master-detail update mode takes its default from the TwoPaneUpdate settings.
			return settings.StandardActions.TwoPaneUpdate.DefaultMode;
		}
	}

	internal class StandardActionModesMasterDetailDeleteResolver : StandardActionModesResolver, IVisibleResolver
	{
		public bool IsVisible(IPropertyBag properties)
		{
			PatternInstanceElementAttributes element = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			return element.Element.Parent.Attributes["EditMode"].ToString() == "Master Detail";
		}

		protected override bool GetDefaultValueForMode(PatternInstanceElementAttributes owner, GarroTixSettings settings)
		{
			// The master-detail delete mode takes its default from the TwoPaneDelete settings.
			return settings.StandardActions.TwoPaneDelete.DefaultMode;
		}
	}

	internal class MasterDetailIncludeMoreInformationActionResolver : IDefaultResolver, IVisibleResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel model = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance.Model;
			GarroTixSettings settings = GarroTixSettings.Get(model);

			// The default comes from the model-wide Transaction settings, and the property is
			// shown only in master-detail mode, as with the two resolvers above.
			value = settings.Transaction.IncludeMoreInformationAction;
			return true;
		}

		public string[] GetDependencies()
		{
			return null;
		}

		public bool IsVisible(IPropertyBag properties)
		{
			PatternInstanceElementAttributes element = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			return element.Element.Parent.Attributes["EditMode"].ToString() == "Master Detail";
		}
	}

	internal class ActionLayoutSettingsResolver : IDefaultResolver, IVisibleResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			// The element's Name, not its Type, selects the default layout.
			string elementType = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Name;
			KBModel model = ResolverHelper.GetModel(properties);

			value = null;

			K2Bcommons.StandardAction.ActionBase stdAction;
			// Actions registered in the StandardAction collection compute their own layout string
			// for the model; the switch covers only names not found there.
			if (K2Bcommons.StandardAction.Collection.IsDefined(elementType, out stdAction))
			{
				value = stdAction.LayoutString(model);
			}
			else
			{
				// A name matching no case leaves value null, so the method returns false and no
				// default is produced.
				switch (elementType)
				{
					case "Insert":
						value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<DesignSystemFamily, string>
						{
							 { DesignSystemFamily.SELDAZOModern, "Top (Right)" },
							 { DesignSystemFamily.OAF, "Grid-Associated (Left)" },
							 { DesignSystemFamily.LegacyCore, "Top (Right)" }
						});
						break;
					case "Update":
					case "Delete":
					case "Display":
						value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<DesignSystemFamily, string>
						{
							 { DesignSystemFamily.SELDAZOModern, "InGrid" },
							 { DesignSystemFamily.OAF, "Grid-Associated (Left)" },
							 { DesignSystemFamily.LegacyCore, "InGrid" }
						});
						break;
					case "Refresh":
						// Refresh is the only case with a fixed layout that does not depend on the
						// design system family.
						value = "Top (Right)";
						break;
					case "Export":
					case "Report":
						value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<DesignSystemFamily, string>
						{
							 { DesignSystemFamily.SELDAZOModern, "Downloads Section" },
							 { DesignSystemFamily.OAF, "Grid-Associated (Right)" },
							 { DesignSystemFamily.LegacyCore, "Top (Right)" }
						});
						break;
					case "TabularUpdate":
						// TabularUpdate and TabularDelete supply only OAF and LegacyCore entries,
						// both mapping OAF to "Top (Right)" and LegacyCore to "Bottom".
						value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<DesignSystemFamily, string>
						{
							 { DesignSystemFamily.OAF, "Top (Right)" },
							 { DesignSystemFamily.LegacyCore, "Bottom" }
						});
						break;
					case "TabularDelete":
						value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<DesignSystemFamily, string>
						{
							 { DesignSystemFamily.OAF, "Top (Right)" },
							 { DesignSystemFamily.LegacyCore, "Bottom" }
						});
						break;
				}
			}
			return value != null;
	}

		public string[] GetDependencies()
		{
			return null;
		}

		public bool IsVisible(IPropertyBag properties)
		{
			PatternInstanceElementAttributes element = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			// Hidden for the two-pane update and delete action elements, the same exclusion that
			// ShowActionOnlyIfAvailableResolver applies.
			return element.Element.Type != "TwoPaneUpdateAction" && element.Element.Type != "TwoPaneDeleteAction";
		}
	}

	#endregion
}
