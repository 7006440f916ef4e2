/*
 * Builds the property dictionary that describes one control, with one method for each control
 * kind, and each method first adds "ControlType". The user-control kinds (toggle bar, dynamic
 * combo UC, stepper, switch) store a textual type name. They pack their settings into a single
 * string wrapped in "<Properties>" tags and stored under "WebUserControlProperties". The standard
 * kinds store the numeric ControlType and one flat entry per setting. Every entry goes in through
 * Dictionary.Add, so the dictionary passed in must not already hold any key the method writes, or
 * Add throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Artech.Genexus.Common.Objects;

using LanviRa.Resources;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetTypedObject
	{
		/// <summary>
		/// The fragments returned by xmlBoolProp and xmlStyleProp are appended between the opening
		/// and closing tags in call order, so reordering these lines reorders the stored string.
		/// The ToggleStyle value is passed through its ToString form.
		/// </summary>
		private void SetLanviRaToggleControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Toggle Bar LanviRa");
			StringBuilder sb = new StringBuilder();
			sb.Append("<Properties>");
			sb.Append(xmlBoolProp("IncludeEmptyItem", EmptyItem));
			sb.Append(xmlStyleProp("EmptyItemText", EmptyItemText));
			sb.Append(xmlStyleProp("NoResultsFoundText", NoResultsFoundText));
			sb.Append(xmlStyleProp("ToggleStyle", ToggleStyle.ToString()));
			sb.Append("</Properties>");
			properties.Add("WebUserControlProperties", sb.ToString());
		}

		/// <summary>
		/// This uses the same layout as the toggle bar with three more settings.
		/// SearchFieldInviteMessage is stored under the name "SearchFieldPlaceholder", so renaming
		/// either side changes the output.
		/// </summary>
		private void SetLanviRaDynamicComboControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Dynamic Combo Box LanviRa (UC 1.0)");
			StringBuilder sb = new StringBuilder();
			sb.Append("<Properties>");
			sb.Append(xmlBoolProp("IncludeSearch", IncludeSearch));
			sb.Append(xmlBoolProp("EnableAddItem", EnableAddItem));
			sb.Append(xmlBoolProp("IncludeEmptyItem", EmptyItem));
			sb.Append(xmlStyleProp("EmptyItemText", EmptyItemText));
			sb.Append(xmlStyleProp("NoResultsFoundText", NoResultsFoundText));
			sb.Append(xmlStyleProp("AddItemCaption", AddItemCaption));
			sb.Append(xmlStyleProp("SearchFieldPlaceholder", SearchFieldInviteMessage));
			sb.Append("</Properties>");
			properties.Add("WebUserControlProperties", sb.ToString());
		}

		/// <summary>
		/// Step, minimum and maximum are passed to xmlStyleProp as they stand, with no range check
		/// between MinValue and MaxValue here.
		/// </summary>
		private void SetStepperControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Stepper LanviRa");
			StringBuilder sb = new StringBuilder();
			sb.Append("<Properties>");
			sb.Append(xmlStyleProp("Step", StepperStep));
			sb.Append(xmlStyleProp("MinValue", StepperMinValue));
			sb.Append(xmlStyleProp("MaxValue", StepperMaxValue));
			sb.Append("</Properties>");
			properties.Add("WebUserControlProperties", sb.ToString());
		}

		private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Switch");
			StringBuilder sb = new StringBuilder();
			sb.Append("<Properties>");
			// The checked and unchecked values appear only when non-empty. OnText and OffText
			// below are written even when empty.
			if (!string.IsNullOrEmpty(SwitchCheckedValue))
			{
				sb.Append(xmlStyleProp("CheckedValue", SwitchCheckedValue));
			}
			if (!string.IsNullOrEmpty(SwitchUncheckedValue))
			{
				sb.Append(xmlStyleProp("UncheckedValue", SwitchUncheckedValue));
			}
			sb.Append(xmlStyleProp("OnText", SwitchOn));
			sb.Append(xmlStyleProp("OffText", SwitchOff));
			sb.Append("</Properties>");
			properties.Add("WebUserControlProperties", sb.ToString());
		}

		/// <summary>
		/// EmptyItemText is added only when EmptyItem is true, so a consumer must treat that key as
		/// optional. Casting to object makes the null test a reference comparison that bypasses any
		/// overloaded == on the Values type. The converter is chosen from the runtime type of
		/// Values and turns it into a single string.
		/// </summary>
		private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
			properties.Add("NotifyContextChange", NotifyContextChange);
			if ((object)Values != null)
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
		}

		/// <summary>
		/// DataSourceFrom is written only for the Attributes and DataProvider cases, so any other
		/// enum value leaves that key absent.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);
			if (DataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}
			if (DataProvider != null)
			{
				properties.Add("DataProvider", DataProvider);
			}
			if ((object)Parameters != null)
			{
				properties.Add("DataProviderParameters", Parameters.ToString());
			}
			// Item values and descriptions are resolved only when based on attributes. The
			// attribute is looked up by name in the object's model, and its Key is stored rather
			// than the name.
			if ((object)ItemValues != null && ItemValues.BasedOn == BasedOnType.Attributes)
			{
				properties.Add("ControlItemValues", Jalnora.Genexus.Common.Objects.Attribute.Get(KBObject.Model, ItemValues.Name).Key);
			}
			if ((object)ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attributes)
			{
				properties.Add("ControlItemDescription", Jalnora.Genexus.Common.Objects.Attribute.Get(KBObject.Model, ItemDescriptions.Name).Key);
			}
			// Conditions are skipped when their text is blank after trimming, so a value rendering
			// as "   " adds no "ControlWhere". The untrimmed text is stored when present.
			if ((object)Conditions != null && !string.IsNullOrEmpty(Conditions.ToString().Trim()))
			{
				properties.Add("ControlWhere", Conditions.ToString());
			}
			if ((object)InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.ToString());
			}
			if (DataProviderItemValues != null)
			{
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			}
			if (DataProviderItemDescriptions != null)
			{
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			}
			// These entries are added unconditionally, including EmptyItemText even when EmptyItem
			// is false. CaseSensitive appears only in this list-box variant.
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// The entries match the dynamic list box except that CaseSensitive is not written.
		/// Conditions are also added whenever non-null, even when their text is blank.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);
			if (DataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}
			if (DataProvider != null)
			{
				properties.Add("DataProvider", DataProvider);
			}
			if ((object)Parameters != null)
			{
				properties.Add("DataProviderParameters", Parameters.ToString());
			}
			if ((object)ItemValues != null && ItemValues.BasedOn == BasedOnType.Attributes)
			{
				properties.Add("ControlItemValues", Jalnora.Genexus.Common.Objects.Attribute.Get(KBObject.Model, ItemValues.Name).Key);
			}
			if ((object)ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attributes)
			{
				properties.Add("ControlItemDescription", Jalnora.Genexus.Common.Objects.Attribute.Get(KBObject.Model, ItemDescriptions.Name).Key);
			}
			if (DataProviderItemValues != null)
			{
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			}
			if (DataProviderItemDescriptions != null)
			{
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			}
			// No blank check is made here, so an empty condition still produces a "ControlWhere"
			// entry.
			if ((object)Conditions != null)
			{
				properties.Add("ControlWhere", Conditions.ToString());
			}
			if ((object)InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.ToString());
			}
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// The keys are the same as the plain list box: EmptyItemText appears only when EmptyItem
		/// is true, and values go through the runtime type's converter.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
			properties.Add("NotifyContextChange", NotifyContextChange);
			if ((object)Values != null)
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
		}

		/// <summary>
		/// ControlTitle is optional, while both check values are added even when null.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			// A null title leaves the "ControlTitle" key out entirely rather than storing null.
			if (ControlTitle != null)
			{
				properties.Add("ControlTitle", ControlTitle);
			}
			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			// Values are converted the same way as for the combo and list boxes.
			properties.Add("ControlType", (int)ControlType);
			if ((object)Values != null)
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
			// RadioDirection is stored as its underlying integer, like ControlType.
			properties.Add("ControlDirection", (int)RadioDirection);
			properties.Add("NotifyContextChange", NotifyContextChange);
			properties.Add("AddEmptyItem", EmptyItem);
			// EmptyItemText follows the same rule as the list and combo boxes: it is stored only
			// when EmptyItem is true.
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
		}
	}
}
