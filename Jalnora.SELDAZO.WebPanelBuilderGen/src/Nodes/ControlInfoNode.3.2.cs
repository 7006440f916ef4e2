/*
 * Fills a property dictionary describing one control of this node, with one private method per
 * control kind. Each method adds entries with Dictionary.Add and never replaces the dictionary, so
 * a caller should hand each method a dictionary that does not yet hold its keys; a repeated key
 * makes Add throw ArgumentException. The user-control kinds (Toggle, Dynamic Combo, Stepper,
 * Switch) pack their settings into one XML string stored under "WebUserControlProperties". The WC_
 * kinds instead write each setting as its own key, with enum settings cast to int.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.UI.Framework.DataList;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Framework.HashTree;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.DataLoaders;
using Jalnora.SELDAZO.ObjectDesigner.Core;
using Jalnora.SELDAZO.Packages.Editors.UI.Common;
using Artech.Genexus.Common.Handlers;
using Artech.Packages.Patterns;
using System.Linq;
using Artech.Common.Framework;
using GarmeLin.DataProvider;
using GarmeLin.Knowledgebase.Model.Main;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Layout;
using GarmeLin.ColumnsOperations;
using GarmeLin.SOA.SoapServiceViewer.Nodes;
using Artech.Packages.Patterns.Nodes;
using Artech.Common.Collections;
using GarmeLin.UCForm;
using LanviRa.Utils;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Style;
using Artech.Genexus.Common.WebStyle;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Framework.Entry;
using Artech.Genexus.Common.Parts.WebPanel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
    {

        #region LanviRa Controls
        /// <summary>
        /// Sets the LanviRa Toggle Control information
        /// </summary>
        /// <param name="properties"></param>
        private void SetLanviRaToggleControlInfo(ref Dictionary<string, object> properties)
        {
            // The XML string is built as an opening Properties tag, then one Props fragment per
            // setting in a fixed order, then the closing tag; it is stored only after the closing
            // tag has been appended.
            properties.Add("ControlType", "Toggle Bar LanviRa");
            StringBuilder propertiesXml = null;
            propertiesXml = new StringBuilder();
            propertiesXml.Append("<Properties>");
            propertiesXml.Append(Props("IncludeEmptyItem", EmptyItem));
            propertiesXml.Append(Props("EmptyItemText", EmptyItemText));
            propertiesXml.Append(Props("NoResultsFoundText", NoResultsFoundText));
            // ToggleStyle is an enum and is written by its name through ToString, not by its
            // numeric value.
            propertiesXml.Append(Props("ToggleStyle", ToggleStyle.ToString()));
            propertiesXml.Append("</Properties>");
            // Callers read the whole XML blob from this single key, so it is added exactly once,
            // after the string is complete.
            properties.Add("WebUserControlProperties", propertiesXml.ToString());
        }
        /// <summary>
        /// Sets the LanviRa Dynamic Combo Control information
        /// </summary>
        /// <param name="properties"></param>
        private void SetLanviRaDynamicComboControlInfo(ref Dictionary<string, object> properties)
        {
            // LanviRa controls store ControlType as a display name string. The WC_ controls below
            // store the enum cast to int.
            properties.Add("ControlType", "Dynamic Combo Box LanviRa (UC 1.0)");
            StringBuilder propertiesXml = null;
            propertiesXml = new StringBuilder();
            propertiesXml.Append("<Properties>");
            // Search, add-item and empty-item settings are always written, even when they are
            // false or empty; none of them is filtered the way the Switch values are.
            propertiesXml.Append(Props("IncludeSearch", IncludeSearch));
            propertiesXml.Append(Props("EnableAddItem", EnableAddItem));
            propertiesXml.Append(Props("IncludeEmptyItem", EmptyItem));
            propertiesXml.Append(Props("EmptyItemText", EmptyItemText));
            propertiesXml.Append(Props("NoResultsFoundText", NoResultsFoundText));
            propertiesXml.Append(Props("AddItemCaption", AddItemCaption));
            // The node's SearchFieldInviteMessage value is written under the
            // "SearchFieldPlaceholder" name.
            propertiesXml.Append(Props("SearchFieldPlaceholder", SearchFieldInviteMessage));
            propertiesXml.Append("</Properties>");
            properties.Add("WebUserControlProperties", propertiesXml.ToString());
        }
        /// <summary>
        /// Sets the LanviRa Stepper Control information
        /// </summary>
        /// <param name="properties"></param>
        private void SetStepperControlInfo(ref Dictionary<string, object> properties)
        {
            // The Stepper writes only its step and its value range, and leaves every other node
            // setting out of the XML.
            properties.Add("ControlType", "Stepper LanviRa");
            StringBuilder propertiesXml = null;
            propertiesXml = new StringBuilder();
            propertiesXml.Append("<Properties>");
            propertiesXml.Append(Props("Step", StepperStep));
            propertiesXml.Append(Props("MinValue", StepperMinValue));
            propertiesXml.Append(Props("MaxValue", StepperMaxValue));
            propertiesXml.Append("</Properties>");
            properties.Add("WebUserControlProperties", propertiesXml.ToString());
        }
        /// <summary>
        /// Sets the LanviRa Switch Control information
        /// </summary>
        /// <param name="properties"></param>
        private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
        {
            // Unlike the other user-control kinds, the Switch's ControlType value has no LanviRa
            // suffix.
            properties.Add("ControlType", "Switch");
            StringBuilder propertiesXml = null;
            propertiesXml = new StringBuilder();
            propertiesXml.Append("<Properties>");
            // The checked and unchecked values are optional. A null, empty or whitespace-only
            // value such as "  " leaves that element out of the XML entirely instead of writing a
            // blank one.
            if (!Functions.IsNullOrEmptyOrWhiteSpace(SwitchCheckedValue))
                propertiesXml.Append(Props("CheckedValue", SwitchCheckedValue));
            if (!Functions.IsNullOrEmptyOrWhiteSpace(SwitchUncheckedValue))
                propertiesXml.Append(Props("UncheckedValue", SwitchUncheckedValue));
            // OnText and OffText are always written, even when they are empty.
            propertiesXml.Append(Props("OnText", SwitchOn));
            propertiesXml.Append(Props("OffText", SwitchOff));
            propertiesXml.Append("</Properties>");
            properties.Add("WebUserControlProperties", propertiesXml.ToString());
        }
        #endregion

        #region WC_ListBox Control
        /// <summary>
        /// Sets the WC_ListBox control information
        /// </summary>
        /// <param name="properties"></param>
        private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
        {
            // The list box and combo box methods write the same keys in the same way; they differ
            // only in which ControlType value the enum holds.
            properties.Add("ControlType", (int)ControlType);
            // AddEmptyItem is always present, but EmptyItemText is added only when EmptyItem is
            // true, so a reader must not expect that key otherwise.
            properties.Add("AddEmptyItem", EmptyItem);
            if (EmptyItem)
                properties.Add("EmptyItemText", EmptyItemText);
            properties.Add("NotifyContextChange", NotifyContextChange);
            // Fixed values are added only when a Values collection exists, and the collection's
            // own Count is passed to GenerateDynCombo.
            if (Values != null)
                properties.Add("ControlValues", Values.GenerateDynCombo(Values.Count));
        }
        /// <summary>
        /// Sets the WC_DynamicListBox control information
        /// </summary>
        /// <param name="properties"></param>
        private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
        {
            // InputType is stored as an int in the same way as ControlType.
            properties.Add("ControlType", (int)ControlType);
            properties.Add("InputType", (int)InputType);
            // Only the DataProvider and AttributesFilter sources map to a string, and
            // AttributesFilter is written as "Attributes". Any other DataSourceFrom value leaves
            // the key absent.
            if (DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }
            else
                if (DataSourceFrom == ControlDataSourceFrom_Enum.AttributesFilter)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }

            // Each data-source entry below is optional and is added only when its source object is
            // non-null, so the dictionary holds only the settings that were configured.
            if (DataProvider != null)
                properties.Add("DataProvider", DataProvider);
            if (Parameters != null)
                properties.Add("DataProviderParameters", Parameters.PACSV());
            // Item values are written only when their ListType is List. The value joins the PACSV
            // text of the loaded object's Items and the ItemValues, with a comma between them
            // through the "{0},{1}" pattern.
            if (ItemValues != null && ItemValues.ListType == BasedOnType.List)
                properties.Add("ControlItemValues", Fmt("{0},{1}", this.GetLoader<Jalnora.Genexus.Common.Objects.WebPanel>(Hash.NewHash("Object", KBObject.AttributeTypeFullName)).Items.PACSV(), ItemValues));
            if (ItemDescriptions != null && ItemDescriptions.ListType == BasedOnType.List)
                properties.Add("ControlItemDescription", Fmt("{0},{1}", this.GetLoader<Jalnora.Genexus.Common.Objects.WebPanel>(Hash.NewHash("Object", KBObject.AttributeTypeFullName)).Items.PACSV(), ItemDescriptions));
            // A where clause is added only when Conditions exists and its PACSV text is not blank.
            // The dynamic combo box below adds ControlWhere whenever Conditions is non-null.
            if (Conditions != null && !Functions.IsNullOrEmptyOrWhiteSpace(Conditions.PACSV().ToString()))
                properties.Add("ControlWhere", Conditions.PACSV());
            if (InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.PACSV());
            if (DataProviderItemValues != null)
                properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
            if (DataProviderItemDescriptions !=  null)
                properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
            // These trailing settings are always present, whatever data source is chosen;
            // FilterOperator is stored as an int.
            properties.Add("FilterOperator", (int)FilterOperator);
            properties.Add("ControlSortDescription", SortDescriptions);
            // CaseSensitive is written only by the dynamic list box; the dynamic combo box has no
            // such key.
            properties.Add("CaseSensitive", CaseSensitive);
            properties.Add("AddEmptyItem", EmptyItem);
            // In the dynamic kinds EmptyItemText is written even when EmptyItem is false, unlike
            // the static list box and combo box.
            properties.Add("EmptyItemText", EmptyItemText);
            properties.Add("NotifyContextChange", NotifyContextChange);
        }
        #endregion

        #region DynamicComboBox Control

        /// <summary>
        /// Sets the WC_DynamicComboBox control information
        /// </summary>
        /// <param name="properties"></param>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            // The keys here match the dynamic list box except that there is no CaseSensitive key
            // and ControlWhere is gated only on null.
            properties.Add("ControlType", (int)ControlType);
            properties.Add("InputType", (int)InputType);
            if (DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }
            else
                if (DataSourceFrom == ControlDataSourceFrom_Enum.AttributesFilter)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }

            if (DataProvider != null)
                properties.Add("DataProvider", DataProvider);
            if (Parameters != null)
                properties.Add("DataProviderParameters", Parameters.PACSV());
            // This uses the same List-only rule and the same comma-joined format as the dynamic
            // list box, so both controls produce item keys in the same shape.
            if (ItemValues != null && ItemValues.ListType == BasedOnType.List)
                properties.Add("ControlItemValues", Fmt("{0},{1}", this.GetLoader<Jalnora.Genexus.Common.Objects.WebPanel>(Hash.NewHash("Object", KBObject.AttributeTypeFullName)).Items.PACSV(), ItemValues));
            if (ItemDescriptions != null && ItemDescriptions.ListType == BasedOnType.List)
                properties.Add("ControlItemDescription", Fmt("{0},{1}", this.GetLoader<Jalnora.Genexus.Common.Objects.WebPanel>(Hash.NewHash("Object", KBObject.AttributeTypeFullName)).Items.PACSV(), ItemDescriptions));
            if (DataProviderItemValues != null)
                properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
            if (DataProviderItemDescriptions != null)
                properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
            // ControlWhere is added for any non-null Conditions, even when its PACSV text is
            // empty.
            if (Conditions != null)
                properties.Add("ControlWhere", Conditions.PACSV());
            if (InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.PACSV());

            // The filter, sort and empty-item settings are always present here too, with
            // FilterOperator cast to int.
            properties.Add("FilterOperator", (int)FilterOperator);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("AddEmptyItem", EmptyItem);
            properties.Add("EmptyItemText", EmptyItemText);
            properties.Add("NotifyContextChange", NotifyContextChange);
        }
        #endregion

        #region WC_ComboBox Control
        /// <summary>
        /// Sets the WC_ComboBox control information
        /// </summary>
        /// <param name="properties"></param>
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            // The keys and conditions here are the same as in SetListBoxControlInfo, so a change
            // to one likely needs the same change in the other.
            properties.Add("ControlType", (int)ControlType);
            properties.Add("AddEmptyItem", EmptyItem);
            if (EmptyItem)
                properties.Add("EmptyItemText", EmptyItemText);
            properties.Add("NotifyContextChange", NotifyContextChange);
            if (Values != null)
                properties.Add("ControlValues", Values.GenerateDynCombo(Values.Count));
        }
        #endregion

        #region WC_CheckBox Control
        /// <summary>
        /// Sets the WC_CheckBox control information
        /// </summary>
        /// <param name="properties"></param>
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            // A check box has no list values; it carries a title and the two values it reports
            // when checked or unchecked.
            properties.Add("ControlType", (int)ControlType);

            // The title is skipped only when it is null, so an empty string is still written.
            if (ControlTitle != null)
                properties.Add("ControlTitle", ControlTitle);
            // Both check values are always written, even when they are null or empty.
            properties.Add("ControlCheckValue", CheckedValue);
            properties.Add("ControlUnCheckValue", UncheckValue);
            properties.Add("NotifyContextChange", NotifyContextChange);
        }
        #endregion

        #region WC_RadioButton Control
        /// <summary>
        /// Sets the WC_RadioButton control information
        /// </summary>
        /// <param name="properties"></param>
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            // As with the list box, option values are added only when a Values collection exists.
            properties.Add("ControlType", (int)ControlType);
            if (Values != null)
                properties.Add("ControlValues", Values.GenerateDynCombo(Values.Count));
            // The radio direction enum is stored as an int.
            properties.Add("ControlDirection", (int)RadioDirection);
            properties.Add("NotifyContextChange", NotifyContextChange);
            properties.Add("AddEmptyItem", EmptyItem);
            // EmptyItemText appears only when EmptyItem is true, the same rule as in the static
            // list box and combo box.
            if (EmptyItem)
                properties.Add("EmptyItemText", EmptyItemText);
        }
        #endregion


    }
}
