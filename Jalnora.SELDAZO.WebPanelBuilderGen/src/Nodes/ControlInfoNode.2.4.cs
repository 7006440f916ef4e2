/*
 * Each method fills a caller-owned property dictionary that describes one kind of input control,
 * reading the node's own settings. The four user-control methods (toggle, dynamic combo, stepper,
 * switch) write ControlType as a display-name string. They pack their settings into one XML string
 * under WebUserControlProperties, built from GetBooleanPropertyXml and GetStringPropertyXml
 * fragments. The native-control methods write ControlType as the integer value of the enum and add
 * flat keys instead. Because Dictionary.Add throws ArgumentException on a key that already exists,
 * only one of these methods may run against a given dictionary, and it must not already hold any
 * key the method adds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Services;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts.SDT;
using LanviRa.Utils;
using Artech.Architecture.Common;
using Artech.Common.Framework.Services;
using Artech.Genexus.Common.Objects.Procedures;
using Artech.Genexus.Common.Parts.Dynamic;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.Collections;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
	{
        /// <summary>
        /// Writes four settings inside a single Properties element; ToggleStyle is turned into text
        /// with ToString, so the enum member name is written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void SetLanviRaToggleControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Toggle Bar LanviRa");
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("<Properties>");
			stringBuilder.Append(GetBooleanPropertyXml("IncludeEmptyItem", EmptyItem));
			stringBuilder.Append(GetStringPropertyXml("EmptyItemText", EmptyItemText));
			stringBuilder.Append(GetStringPropertyXml("NoResultsFoundText", NoResultsFoundText));
			stringBuilder.Append(GetStringPropertyXml("ToggleStyle", ToggleStyle.ToString()));
			stringBuilder.Append("</Properties>");
			properties.Add("WebUserControlProperties", stringBuilder.ToString());
		}

        /// <summary>
        /// Writes seven settings in a fixed order; the SearchFieldInviteMessage value is stored
        /// under the property name SearchFieldPlaceholder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void SetLanviRaDynamicComboControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Dynamic Combo Box LanviRa (UC 1.0)");
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("<Properties>");
			stringBuilder.Append(GetBooleanPropertyXml("IncludeSearch", IncludeSearch));
			stringBuilder.Append(GetBooleanPropertyXml("EnableAddItem", EnableAddItem));
			stringBuilder.Append(GetBooleanPropertyXml("IncludeEmptyItem", EmptyItem));
			stringBuilder.Append(GetStringPropertyXml("EmptyItemText", EmptyItemText));
			stringBuilder.Append(GetStringPropertyXml("NoResultsFoundText", NoResultsFoundText));
			stringBuilder.Append(GetStringPropertyXml("AddItemCaption", AddItemCaption));
			stringBuilder.Append(GetStringPropertyXml("SearchFieldPlaceholder", SearchFieldInviteMessage));
			stringBuilder.Append("</Properties>");
			properties.Add("WebUserControlProperties", stringBuilder.ToString());
		}

        /// <summary>
        /// The step, minimum and maximum are passed on as the node's string values without any
        /// numeric parsing or range check here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void SetStepperControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Stepper LanviRa");
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("<Properties>");
			stringBuilder.Append(GetStringPropertyXml("Step", StepperStep));
			stringBuilder.Append(GetStringPropertyXml("MinValue", StepperMinValue));
			stringBuilder.Append(GetStringPropertyXml("MaxValue", StepperMaxValue));
			stringBuilder.Append("</Properties>");
			properties.Add("WebUserControlProperties", stringBuilder.ToString());
		}

        /// <summary>
        /// OnText and OffText are written in every case, while the checked and unchecked values are
        /// optional.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Switch");
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("<Properties>");
			// A null, empty or whitespace value leaves its element out entirely; for example,
			// SwitchCheckedValue "  " produces no CheckedValue element at all.
			if (!string.IsNullOrWhiteSpace(SwitchCheckedValue))
			{
				stringBuilder.Append(GetStringPropertyXml("CheckedValue", SwitchCheckedValue));
			}
			if (!string.IsNullOrWhiteSpace(SwitchUncheckedValue))
			{
				stringBuilder.Append(GetStringPropertyXml("UncheckedValue", SwitchUncheckedValue));
			}
			stringBuilder.Append(GetStringPropertyXml("OnText", SwitchOn));
			stringBuilder.Append(GetStringPropertyXml("OffText", SwitchOff));
			stringBuilder.Append("</Properties>");
			properties.Add("WebUserControlProperties", stringBuilder.ToString());
		}

        /// <summary>
        /// Builds flat keys for a static list box, with no XML wrapper.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			// The enum is cast to int, so the consumer receives a numeric code here, not the name
			// string used by the user-control methods.
			properties.Add("ControlType", (int)ControlType);
			properties.Add("AddEmptyItem", EmptyItem);
			// EmptyItemText is written only when EmptyItem is true, so a disabled empty item
			// carries no text key.
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
			properties.Add("NotifyContextChange", NotifyContextChange);
			// ControlValues is computed from both the values definition derived from Values and
			// Values itself; when Values is null the key is absent.
			if (Values != null)
			{
				properties.Add("ControlValues", GetControlValues(GetValuesDefinition(Values), Values));
			}
		}

        /// <summary>
        /// Builds flat keys for a list box whose items come from attributes or a data provider.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);
			// Only the Attributes and DataProvider members map to a DataSourceFrom entry; any
			// other enum value leaves that key out.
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
			if (Parameters != null)
			{
				properties.Add("DataProviderParameters", GetPropertyText(Parameters));
			}
			// Item values are written only when they are based on an expression. The expression
			// text is resolved against the model of the KB object that owns this node and then
			// formatted.
			if (ItemValues != null && GetBasedOnType(ItemValues) == BasedOnType.Expression)
			{
				properties.Add("ControlItemValues", FormatExpression(ResolveExpression(GetModel(GetKBObject(this)), GetExpressionText(ItemValues))));
			}
			if (ItemDescriptions != null && GetBasedOnType(ItemDescriptions) == BasedOnType.Expression)
			{
				properties.Add("ControlItemDescription", FormatExpression(ResolveExpression(GetModel(GetKBObject(this)), GetExpressionText(ItemDescriptions))));
			}
			// ControlWhere is added only when the conditions text still has characters after
			// trimming, so blank conditions produce no key.
			if (Conditions != null && !string.IsNullOrWhiteSpace(GetPropertyText(Conditions).Trim()))
			{
				properties.Add("ControlWhere", GetPropertyText(Conditions));
			}
			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", GetPropertyText(InstantiatedAttributes));
			}
			if (DataProviderItemValues != null)
			{
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			}
			if (DataProviderItemDescriptions != null)
			{
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			}
			// These keys are always written. EmptyItemText is included even when EmptyItem is
			// false, unlike in the static list box method.
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			// CaseSensitive is written by this method and not by the dynamic combo box method.
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

        /// <summary>
        /// Writes the same data-source keys as the dynamic list box, with three differences: there
        /// is no CaseSensitive key, the keys come in a different order, and ControlWhere is written
        /// whenever Conditions is not null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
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
			if (Parameters != null)
			{
				properties.Add("DataProviderParameters", GetPropertyText(Parameters));
			}
			if (ItemValues != null && GetBasedOnType(ItemValues) == BasedOnType.Expression)
			{
				properties.Add("ControlItemValues", FormatExpression(ResolveExpression(GetModel(GetKBObject(this)), GetExpressionText(ItemValues))));
			}
			if (ItemDescriptions != null && GetBasedOnType(ItemDescriptions) == BasedOnType.Expression)
			{
				properties.Add("ControlItemDescription", FormatExpression(ResolveExpression(GetModel(GetKBObject(this)), GetExpressionText(ItemDescriptions))));
			}
			if (DataProviderItemValues != null)
			{
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			}
			if (DataProviderItemDescriptions != null)
			{
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			}
			// Any non-null Conditions is copied as text, so a blank condition string still yields
			// a ControlWhere key.
			if (Conditions != null)
			{
				properties.Add("ControlWhere", GetPropertyText(Conditions));
			}
			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", GetPropertyText(InstantiatedAttributes));
			}
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

        /// <summary>
        /// Produces the same keys and conditions as the static list box method: EmptyItemText only
        /// when EmptyItem is true, and ControlValues only when Values is not null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
			properties.Add("NotifyContextChange", NotifyContextChange);
			if (Values != null)
			{
				properties.Add("ControlValues", GetControlValues(GetValuesDefinition(Values), Values));
			}
		}

        /// <summary>
        /// ControlTitle is optional. The checked and unchecked values are written as they are,
        /// including null if they are unset.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			if (ControlTitle != null)
			{
				properties.Add("ControlTitle", ControlTitle);
			}
			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

        /// <summary>
        /// Radio buttons reuse the value-list handling of the list and combo boxes and add the
        /// layout direction as the integer value of RadioDirection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			if (Values != null)
			{
				properties.Add("ControlValues", GetControlValues(GetValuesDefinition(Values), Values));
			}
			properties.Add("ControlDirection", (int)RadioDirection);
			properties.Add("NotifyContextChange", NotifyContextChange);
			properties.Add("AddEmptyItem", EmptyItem);
			// As in the static list and combo boxes, the empty-item text is added only when the
			// empty item is enabled.
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
		}
	}
}
