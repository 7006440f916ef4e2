/*
 * Fills a property dictionary that describes a designer control, with one private method per kind
 * of control. The LanviRa user-control methods (toggle, dynamic combo, stepper, switch) store a
 * text name under "ControlType". They pack their settings into one XML string under
 * "WebUserControlProperties", built from AddToXMLIfNotEmpty fragments. The other methods store the
 * numeric ControlType and add each setting as its own entry, converting value collections with
 * SerializeValueCollection or DeserializeValueCollection. Every write uses Dictionary.Add, so the
 * passed dictionary must not already hold any key a method writes, or Add throws
 * ArgumentException.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Artech.Architecture.Common.Definitions;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeValidProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetTypedObject
    {
        /// <summary>
        /// Describes the toggle bar user control: a fixed text ControlType plus an XML block of its
        /// four settings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetLanviRaToggleControlInfo(ref Dictionary<string, object> properties)
        {
            StringBuilder sb = null;
            // Here ControlType is a display name string, not the integer cast used by the
            // non-LanviRa methods, so readers of the dictionary must handle both value types under
            // this key.
            properties.Add("ControlType", "Toggle Bar LanviRa");

            sb = new StringBuilder();
            // The fragments are appended in call order between the Properties tags, so element
            // order in the XML follows the order of these calls.
            sb.Append("<Properties>");
            sb.Append(AddToXMLIfNotEmpty("IncludeEmptyItem", EmptyItem));
            sb.Append(AddToXMLIfNotEmpty("EmptyItemText", EmptyItemText));
            sb.Append(AddToXMLIfNotEmpty("NoResultsFoundText", NoResultsFoundText));
            // ToggleStyle is passed as its ToString text rather than as the value itself.
            sb.Append(AddToXMLIfNotEmpty("ToggleStyle", ToggleStyle.ToString()));
            sb.Append("</Properties>");
            properties.Add("WebUserControlProperties", sb.ToString());
        }
        /// <summary>
        /// Builds the dynamic combo user control entry, with the same Properties XML wrapper as the
        /// toggle method but seven settings, including search and add-item options.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetLanviRaDynamicComboControlInfo(ref Dictionary<string, object> properties)
        {
            StringBuilder sb = null;
            properties.Add("ControlType", "Dynamic Combo Box LanviRa (UC 1.0)");

            sb = new StringBuilder();
            sb.Append("<Properties>");
            sb.Append(AddToXMLIfNotEmpty("IncludeSearch", (IncludeSearch)));
            sb.Append(AddToXMLIfNotEmpty("EnableAddItem", EnableAddItem));
            sb.Append(AddToXMLIfNotEmpty("IncludeEmptyItem", EmptyItem));
            sb.Append(AddToXMLIfNotEmpty("EmptyItemText", EmptyItemText));
            sb.Append(AddToXMLIfNotEmpty("NoResultsFoundText", NoResultsFoundText));
            sb.Append(AddToXMLIfNotEmpty("AddItemCaption", AddItemCaption));
            // The XML element is named SearchFieldPlaceholder while the value comes from
            // SearchFieldInviteMessage, so renaming either side changes what is written.
            sb.Append(AddToXMLIfNotEmpty("SearchFieldPlaceholder", SearchFieldInviteMessage));
            sb.Append("</Properties>");
            properties.Add("WebUserControlProperties", sb.ToString());
        }
        /// <summary>
        /// Describes the stepper user control through three numeric settings, step, minimum and
        /// maximum, written as XML elements Step, MinValue and MaxValue.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetStepperControlInfo(ref Dictionary<string, object> properties)
        {
            StringBuilder sb = null;
            properties.Add("ControlType", "Stepper LanviRa");

            sb = new StringBuilder();
            sb.Append("<Properties>");
            sb.Append(AddToXMLIfNotEmpty("Step", StepperStep));
            sb.Append(AddToXMLIfNotEmpty("MinValue", StepperMinValue));
            sb.Append(AddToXMLIfNotEmpty("MaxValue", StepperMaxValue));
            sb.Append("</Properties>");
            properties.Add("WebUserControlProperties", sb.ToString());
        }
        /// <summary>
        /// Builds the switch entry, mapping SwitchOn and SwitchOff to the OnText and OffText
        /// elements.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
        {
            StringBuilder sb = null;
            properties.Add("ControlType", "Switch");

            sb = new StringBuilder();
            sb.Append("<Properties>");
            // CheckedValue and UncheckedValue are appended only when their text is non-empty, so a
            // null or "" value leaves that element out before AddToXMLIfNotEmpty is even called.
            if (!string.IsNullOrEmpty(SwitchCheckedValue))
            {
                sb.Append(AddToXMLIfNotEmpty("CheckedValue", SwitchCheckedValue));
            }
            if (!string.IsNullOrEmpty(SwitchUncheckedValue))
            {
                sb.Append(AddToXMLIfNotEmpty("UncheckedValue", SwitchUncheckedValue));
            }
            // The on and off texts are always passed through AddToXMLIfNotEmpty, with no separate
            // emptiness test.
            sb.Append(AddToXMLIfNotEmpty("OnText", SwitchOn));
            sb.Append(AddToXMLIfNotEmpty("OffText", SwitchOff));
            sb.Append("</Properties>");
            properties.Add("WebUserControlProperties", sb.ToString());
        }
        /// <summary>
        /// Fills a static list box entry: numeric type, empty-item flag, context-change flag and
        /// the fixed value list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)ControlType);
            properties.Add("AddEmptyItem", EmptyItem);
            // EmptyItemText is written only when EmptyItem is true; AddEmptyItem itself is always
            // present, so a reader should test the flag before looking up the text.
            if (EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
            }
            properties.Add("NotifyContextChange", NotifyContextChange);
            // ControlValues is omitted entirely when Values is null, rather than stored as an
            // empty collection.
            if (Values != null)
            {
                properties.Add("ControlValues", DeserializeValueCollection(Values));
            }
        }
        /// <summary>
        /// Fills a dynamic list box entry whose items come from attributes or a data provider, with
        /// filters, restrictions, sort and item field specifiers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)ControlType);
            properties.Add("InputType", (int)InputType);
            // Only the Attributes and DataProvider enum values produce a DataSourceFrom entry; any
            // other value leaves the key absent.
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
                properties.Add("DataProviderParameters", SerializeValueCollection(Parameters));
            }
            // Item values are written only when they are expression based. The expression
            // collection from GetConcatObject is deserialized, so other value types add no
            // ControlItemValues key.
            if (ItemValues != null && ItemValues.ValueType == BasedOnType.Expression)
            {
                properties.Add("ControlItemValues", DeserializeValueCollection(ItemValues.GetConcatObject().TextExpCollection));
            }
            if (ItemDescriptions != null && ItemDescriptions.DescriptionType == BasedOnType.Expression)
            {
                properties.Add("ControlItemDescription", DeserializeValueCollection(ItemDescriptions.GetConcatObject().TextExpCollection));
            }
            // Conditions are added only when their serialized text is non-blank after trimming.
            // For example, a collection that serializes to "  " writes no ControlWhere. The
            // collection is serialized once for the test and again for the stored value.
            if (Conditions != null && !string.IsNullOrEmpty(SerializeValueCollection(Conditions).Trim()))
            {
                properties.Add("ControlWhere", SerializeValueCollection(Conditions));
            }
            if (InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", SerializeValueCollection(InstantiatedAttributes));
            }
            if (DataProviderItemValues != null)
            {
                // The data provider field specifiers are stored as the objects themselves, without
                // serialization.
                properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
            }
            if (DataProviderItemDescriptions != null)
            {
                properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
            }
            // The remaining settings are written unconditionally. FilterOperator is stored as its
            // integer value and EmptyItemText is added even when EmptyItem is false, unlike the
            // static list box.
            properties.Add("FilterOperator", (int)FilterOperator);
            properties.Add("ControlSortDescription", SortDescriptions);
            // CaseSensitive is written only for the dynamic list box; the dynamic combo box method
            // has no such entry.
            properties.Add("CaseSensitive", CaseSensitive);
            properties.Add("AddEmptyItem", EmptyItem);
            properties.Add("EmptyItemText", EmptyItemText);
            properties.Add("NotifyContextChange", NotifyContextChange);
        }

        /// <summary>
        /// Fills a dynamic combo box entry with the same keys as the dynamic list box apart from
        /// CaseSensitive, differing in how ControlWhere is decided.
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
                properties.Add("DataProviderParameters", SerializeValueCollection(Parameters));
            }
            if (ItemValues != null && ItemValues.ValueType == BasedOnType.Expression)
            {
                properties.Add("ControlItemValues", DeserializeValueCollection(ItemValues.GetConcatObject().TextExpCollection));
            }
            if (ItemDescriptions != null && ItemDescriptions.DescriptionType == BasedOnType.Expression)
            {
                properties.Add("ControlItemDescription", DeserializeValueCollection(ItemDescriptions.GetConcatObject().TextExpCollection));
            }
            if (DataProviderItemValues != null)
            {
                properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
            }
            if (DataProviderItemDescriptions != null)
            {
                properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
            }
            // Here ControlWhere is added whenever Conditions is non-null, even if it serializes to
            // blank text, unlike the trimmed check in the dynamic list box.
            if (Conditions != null)
            {
                properties.Add("ControlWhere", SerializeValueCollection(Conditions));
            }
            if (InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", SerializeValueCollection(InstantiatedAttributes));
            }
            // The trailing settings are always added, including EmptyItemText regardless of
            // EmptyItem.
            properties.Add("FilterOperator", (int)FilterOperator);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("AddEmptyItem", EmptyItem);
            properties.Add("EmptyItemText", EmptyItemText);
            properties.Add("NotifyContextChange", NotifyContextChange);
        }

        /// <summary>
        /// Fills a static combo box entry with the same keys and conditions as the static list box.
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
                properties.Add("ControlValues", DeserializeValueCollection(Values));
            }
        }
        /// <summary>
        /// Describes a check box by its numeric type, optional title, the values stored for checked
        /// and unchecked states, and the context-change flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)ControlType);
            // ControlTitle is added only when not null, so an empty string is still written.
            if (ControlTitle != null)
            {
                properties.Add("ControlTitle", ControlTitle);
            }
            // Both state values are always written, even when null.
            properties.Add("ControlCheckValue", CheckedValue);
            properties.Add("ControlUnCheckValue", UncheckValue);
            properties.Add("NotifyContextChange", NotifyContextChange);
        }
        /// <summary>
        /// Fills a radio button entry: numeric type, optional value list, layout direction and
        /// empty-item settings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)ControlType);
            if (Values != null)
            {
                properties.Add("ControlValues", DeserializeValueCollection(Values));
            }
            // RadioDirection is stored as its integer value.
            properties.Add("ControlDirection", (int)RadioDirection);
            properties.Add("NotifyContextChange", NotifyContextChange);
            properties.Add("AddEmptyItem", EmptyItem);
            // As with the static lists, EmptyItemText appears only when EmptyItem is true.
            if (EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
            }
        }
    }
}
