/*
 * Builds the design-time property set for each supported control kind by filling a dictionary that
 * the caller supplies. The LanviRa user controls (toggle, dynamic combo, stepper, switch) pack
 * their settings into one "<Properties>" string, which goes under "WebUserControlProperties" next
 * to a text "ControlType" name. The standard controls instead add one entry per setting and store
 * "ControlType" as the integer value of the enum. Every method uses Dictionary.Add, which throws
 * on a duplicate key. Each method therefore needs a dictionary that does not yet hold its keys,
 * and two of these methods cannot fill the same dictionary because both add "ControlType".
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Common.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
	{
		#region ToggleControl
		/// <summary>
		/// Appends the helper results in a fixed order between the opening and closing tags.
		/// ToggleStyle is written only when it is set, while the other three settings are always
		/// written.
		/// </summary>
		private void SetLanviRaToggleControlInfo(ref Dictionary<string, object> properties)
		{
			var userControlProperties = new System.Text.StringBuilder();

			userControlProperties.Append("<Properties>");
			
			if (ToggleStyle != null)
				userControlProperties.Append(LanviRaBaseUtilities.ConvertColorToString("ToggleStyle", ToggleStyle.ToString()));

			userControlProperties.Append(LanviRaBaseUtilities.ConvertStringToString("EmptyItemText", EmptyItemText));
			userControlProperties.Append(LanviRaBaseUtilities.ConvertBoolToString("IncludeEmptyItem", EmptyItem));
			userControlProperties.Append(LanviRaBaseUtilities.ConvertStringToString("NoResultsFoundText", NoResultsFoundText));

			userControlProperties.Append("</Properties>");
			
			// Add throws if either key is already present, so the dictionary must arrive without
			// these two keys.
			properties.Add("WebUserControlProperties", userControlProperties.ToString());
			properties.Add("ControlType", "Toggle Bar LanviRa");
		}
		#endregion 

		#region Dynamic Combo Box Control LanviRa (UC 1.0)
		/// <summary>
		/// The EnableAddItem flag is always written, so a false value still reaches the output.
		/// AddItemCaption is written only when the flag is true.
		/// </summary>
		private void SetLanviRaDynamicComboControlInfo(ref Dictionary<string, object> properties)
		{
			var userControlProperties = new System.Text.StringBuilder();

			userControlProperties.Append("<Properties>");
			userControlProperties.Append(LanviRaBaseUtilities.ConvertBoolToString("EnableAddItem", EnableAddItem));
			if (EnableAddItem)
				userControlProperties.Append(LanviRaBaseUtilities.ConvertStringToString("AddItemCaption", AddItemCaption));
			       
			// The node's SearchFieldInviteMessage value is written under the name
			// SearchFieldPlaceholder.
			userControlProperties.Append(LanviRaBaseUtilities.ConvertStringToString("SearchFieldPlaceholder", SearchFieldInviteMessage));
            userControlProperties.Append(LanviRaBaseUtilities.ConvertStringToString("EmptyItemText", EmptyItemText));
			userControlProperties.Append(LanviRaBaseUtilities.ConvertBoolToString("IncludeEmptyItem", EmptyItem));
       
			userControlProperties.Append(LanviRaBaseUtilities.ConvertBoolToString("IncludeSearch", IncludeSearch));
			userControlProperties.Append(LanviRaBaseUtilities.ConvertStringToString("NoResultsFoundText", NoResultsFoundText));
       
			userControlProperties.Append("</Properties>");
			
			properties.Add("WebUserControlProperties", userControlProperties.ToString());
			properties.Add("ControlType", "Dynamic Combo Box LanviRa (UC 1.0)");
		}
		#endregion

		#region Stepper Control LanviRa
		/// <summary>
		/// Writes exactly three settings in the order Step, MinValue, MaxValue, with no conditions.
		/// </summary>
		private void SetStepperControlInfo(ref Dictionary<string, object> properties)
		{
			var userControlProperties = new System.Text.StringBuilder();

			userControlProperties.Append("<Properties>");
			userControlProperties.Append(LanviRaBaseUtilities.ConvertStringToString("Step", StepperStep));
			userControlProperties.Append(LanviRaBaseUtilities.ConvertStringToString("MinValue", StepperMinValue));
			userControlProperties.Append(LanviRaBaseUtilities.ConvertStringToString("MaxValue", StepperMaxValue));
			userControlProperties.Append("</Properties>");
			
			properties.Add("WebUserControlProperties", userControlProperties.ToString());
			properties.Add("ControlType", "Stepper LanviRa");
		}
		#endregion

		#region Switch Control LanviRa
		private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
		{
			var userControlProperties = new System.Text.StringBuilder();

			userControlProperties.Append("<Properties>");
			userControlProperties.Append(LanviRaBaseUtilities.ConvertStringToString("OnText", SwitchOn));
			userControlProperties.Append(LanviRaBaseUtilities.ConvertStringToString("OffText", SwitchOff));
			userControlProperties.Append(LanviRaBaseUtilities.ConvertStringToString("CheckedValue", SwitchCheckedValue));
			userControlProperties.Append(LanviRaBaseUtilities.ConvertStringToString("UncheckedValue", SwitchUncheckedValue));
			userControlProperties.Append("</Properties>");
			
			properties.Add("WebUserControlProperties", userControlProperties.ToString());
			// The plain "Switch" name has no LanviRa suffix, unlike the other user controls, so
			// anything that matches on this value must use this exact literal.
			properties.Add("ControlType", "Switch");
		}
		#endregion
		

		/// <summary>
		/// EmptyItemText is added only when EmptyItem is true, and ControlValues only when Values
		/// is not null. For example, EmptyItem false and Values null leave exactly three keys:
		/// ControlType, AddEmptyItem and NotifyContextChange.
		/// </summary>
		private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);

			if (Values != null)
				properties.Add("ControlValues", LanviRaBaseUtilities.CreateSpecificationsDictionary(DataSpecification.From(this), Values));

			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// The keys depend on DataSourceFrom. With Attributes, a non-static InputType records its
		/// integer value. Static input with ItemValues set writes either specification dictionaries
		/// (when the values are based on a variable) or the data-provider field specifiers. With
		/// DataProvider, the method adds the provider, its filter operator, its parameter text and
		/// CaseSensitive.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);

			if (DataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
				if (InputType != ComboInputType_Enum.Static)
				{
					properties.Add("InputType", (int)InputType);
				}
				else //static Data
				{
					if (ItemValues != null)
					{
						if (ItemValues.BasedOnEntityType == BasedOnType.Variable)
						{
							properties.Add("ControlItemValues", LanviRaBaseUtilities.CreateSpecificationsDictionary(DataSpecification.From(this), ItemValues));
							properties.Add("ControlItemDescription", LanviRaBaseUtilities.CreateSpecificationsDictionary(DataSpecification.From(this), ItemDescriptions));
						}
						else
						{
							properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
							properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
						}
					}
				}

				// The restriction key is added only when the condition text is non-empty, and its
				// value is the text of InstantiatedAttributes. Empty conditions therefore omit
				// ControlRestrictedBy, but ControlWhere below is still added with the empty text.
				if (!string.IsNullOrEmpty(GetTextValues(Conditions)))
				{
					properties.Add("ControlRestrictedBy", GetTextValues(InstantiatedAttributes));
				}
			}
			else
			{
				// A DataSourceFrom that is neither Attributes nor DataProvider adds no source keys
				// at all, not even DataSourceFrom.
				if (DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
				{
					properties.Add("DataSourceFrom", "DataProvider");

					properties.Add("DataProvider", DataProvider);
					properties.Add("FilterOperator", (int)FilterOperator);
					properties.Add("DataProviderParameters", GetTextValues(Parameters));
					properties.Add("CaseSensitive", CaseSensitive);
				}
			}
			// These five keys are written for every data source. EmptyItemText is added here even
			// when EmptyItem is false, unlike the static list box.
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);

			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("ControlWhere", GetTextValues(Conditions));
			properties.Add("ControlSortDescription", SortDescriptions);

		}
		/// <summary>
		/// Follows the same branching and keys as the dynamic list box, except that the
		/// DataProvider branch does not write CaseSensitive.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);

			if (DataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
				if (InputType != ComboInputType_Enum.Static)
				{
					properties.Add("InputType", (int)InputType);
				}
				else //static Data
				{
					if (ItemValues != null)
					{
						if (ItemValues.BasedOnEntityType == BasedOnType.Variable)
						{
							properties.Add("ControlItemValues", LanviRaBaseUtilities.CreateSpecificationsDictionary(DataSpecification.From(this), ItemValues));
							properties.Add("ControlItemDescription", LanviRaBaseUtilities.CreateSpecificationsDictionary(DataSpecification.From(this), ItemDescriptions));
						}
						else
						{
							properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
							properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
						}
					}
				}

				// Condition text decides whether the restriction key appears. Its value comes from
				// InstantiatedAttributes, not from Conditions.
				if (!string.IsNullOrEmpty(GetTextValues(Conditions)))
				{
					properties.Add("ControlRestrictedBy", GetTextValues(InstantiatedAttributes));
				}
			}
			else
			{
				if (DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
				{
					properties.Add("DataSourceFrom", "DataProvider");

					properties.Add("DataProvider", DataProvider);
					properties.Add("FilterOperator", (int)FilterOperator);
					properties.Add("DataProviderParameters", GetTextValues(Parameters));
				}
			}
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);

			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("ControlWhere", GetTextValues(Conditions));
			properties.Add("ControlSortDescription", SortDescriptions);
		}
		/// <summary>
		/// Same keys and conditions as the static list box: EmptyItemText depends on EmptyItem, and
		/// ControlValues on Values being non-null.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);

			if (Values != null)
				properties.Add("ControlValues", LanviRaBaseUtilities.CreateSpecificationsDictionary(DataSpecification.From(this), Values));

			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// The checked and unchecked values are always added, even when null. ControlTitle is
		/// skipped when it is null.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue);
			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// RadioDirection is stored as its integer enum value. The empty-item keys come last, with
		/// EmptyItemText present only when EmptyItem is true.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			if (Values != null)
				properties.Add("ControlValues", LanviRaBaseUtilities.CreateSpecificationsDictionary(DataSpecification.From(this), Values));
			properties.Add("ControlDirection", (int)RadioDirection);
			properties.Add("NotifyContextChange", NotifyContextChange);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);

		}
	}
}
