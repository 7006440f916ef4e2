/*
 * Turns this node's settings into a flat property dictionary that describes one web-panel control,
 * with one private method per control kind. Each method writes a ControlType entry and then the
 * keys that kind needs, reading values from the node's own properties. The LanviRa methods check
 * for existing keys and return early rather than overwrite them, and they pack their settings into
 * one XML string built with the Xml helper. The Core UI methods call Dictionary.Add with no guards
 * on most keys, so the dictionary they receive must not already hold the keys they write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Artech.Common.Framework.Diagnostics;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Entities.UI;
using Artech.Genexus.Common.Entities.UI.Table;
using Artech.Genexus.Common.Parts.SDTQuery;

using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Entities.Table;
using Jalnora.SELDAZO.Common.Entities.ODBProperties;
using Jalnora.SELDAZO.Common.Entities.WebPanel;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.Packages.Editors.UI.DataProviderEditor;

using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Taggings;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
    {
        #region LanviRa

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetLanviRaToggleControlInfo(ref Dictionary<string, object> properties)
        {
            // The builder stays null until both guards pass, so an early return allocates nothing.
            StringBuilder properties_sb = null;

            // If ControlType is already present, the method returns with the dictionary untouched,
            // so an earlier control type wins and no toggle settings are added.
            if (properties.ContainsKey("ControlType"))
                return;

            properties.Add("ControlType", "Toggle Bar LanviRa");

            // ControlType has already been added at this point, so a WebUserControlProperties
            // value that is already present keeps its content while the type name is still set.
            if (properties.ContainsKey("WebUserControlProperties"))
                return;

            properties_sb = new StringBuilder();

            // The result is one Properties wrapper holding one fragment per setting, each produced
            // by Xml(name, value), in a fixed order: IncludeEmptyItem, EmptyItemText, ToggleStyle,
            // NoResultsFoundText.
            properties_sb.Append("<Properties>");
            properties_sb.Append(Xml("IncludeEmptyItem", this.EmptyItem));
            properties_sb.Append(Xml("EmptyItemText", this.EmptyItemText));
            // ToggleStyle is converted with ToString before it is passed on, unlike EmptyItem,
            // which is passed as its own value.
            properties_sb.Append(Xml("ToggleStyle", this.ToggleStyle.ToString()));
            properties_sb.Append(Xml("NoResultsFoundText", this.NoResultsFoundText));
            properties_sb.Append("</Properties>");

            properties.Add("WebUserControlProperties", properties_sb.ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetLanviRaDynamicComboControlInfo(ref Dictionary<string, object> properties)
        {
            StringBuilder properties_sb = null;

            // This uses the same two-guard pattern as the toggle method: an existing ControlType
            // stops everything, and an existing WebUserControlProperties stops only the XML.
            if (properties.ContainsKey("ControlType"))
                return;

            properties.Add("ControlType", "Dynamic Combo Box LanviRa (UC 1.0)");

            if (properties.ContainsKey("WebUserControlProperties"))
                return;

            properties_sb = new StringBuilder();

            properties_sb.Append("<Properties>");
            properties_sb.Append(Xml("IncludeEmptyItem", this.EmptyItem));
            properties_sb.Append(Xml("EmptyItemText", this.EmptyItemText));
            properties_sb.Append(Xml("IncludeSearch", this.IncludeSearch));
            // The element name is SearchFieldPlaceholder, while the value comes from
            // SearchFieldInviteMessage, so the key and the node property have different names.
            properties_sb.Append(Xml("SearchFieldPlaceholder", this.SearchFieldInviteMessage));
            properties_sb.Append(Xml("EnableAddItem", this.EnableAddItem));
            properties_sb.Append(Xml("AddItemCaption", this.AddItemCaption));
            properties_sb.Append(Xml("NoResultsFoundText", this.NoResultsFoundText));
            properties_sb.Append("</Properties>");

            properties.Add("WebUserControlProperties", properties_sb.ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetStepperControlInfo(ref Dictionary<string, object> properties)
        {
            StringBuilder properties_sb = null;

            // This uses the same guard pattern as the other LanviRa methods, with only three
            // settings in the XML.
            if (properties.ContainsKey("ControlType"))
                return;

            properties.Add("ControlType", "Stepper LanviRa");

            if (properties.ContainsKey("WebUserControlProperties"))
                return;

            properties_sb = new StringBuilder();

            properties_sb.Append("<Properties>");
            // The three stepper values are passed straight to Xml. Nothing here checks that
            // MinValue is at most MaxValue or that Step is positive.
            properties_sb.Append(Xml("MinValue", this.StepperMinValue));
            properties_sb.Append(Xml("MaxValue", this.StepperMaxValue));
            properties_sb.Append(Xml("Step", this.StepperStep));
            properties_sb.Append("</Properties>");

            properties.Add("WebUserControlProperties", properties_sb.ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
        {
            StringBuilder properties_sb = null;

            if (properties.ContainsKey("ControlType"))
                return;

            properties.Add("ControlType", "Switch");

            if (properties.ContainsKey("WebUserControlProperties"))
                return;

            properties_sb = new StringBuilder();

            // Each of the four switch texts is appended only when it has non-whitespace content.
            // For example, with SwitchOn "Yes" and the other three blank, the result holds one
            // OnText element. With all four blank, it holds only the opening and closing
            // Properties tags.
            properties_sb.Append("<Properties>");
            if (!string.IsNullOrWhiteSpace(this.SwitchOn))
            {
                properties_sb.Append(Xml("OnText", this.SwitchOn));
            }

            if (!string.IsNullOrWhiteSpace(this.SwitchOff))
            {
                properties_sb.Append(Xml("OffText", this.SwitchOff));
            }
            if (!string.IsNullOrWhiteSpace(this.SwitchCheckedValue))
            {
                properties_sb.Append(Xml("CheckedValue", this.SwitchCheckedValue));
            }

            if (!string.IsNullOrWhiteSpace(this.SwitchUncheckedValue))
            {
                properties_sb.Append(Xml("UncheckedValue", this.SwitchUncheckedValue));
            }
            properties_sb.Append("</Properties>");

            properties.Add("WebUserControlProperties", properties_sb.ToString());
        }

        #endregion LanviRa

        #region Core UI
        /// <summary>
        /// This method has no ContainsKey guard, so Dictionary.Add throws ArgumentException if
        /// ControlType or any later key is already present.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
        {
            // Core controls store ControlType as the enum's integer value, while the LanviRa
            // controls above store a display name string.
            properties.Add("ControlType", (int)this.ControlType);

            // AddEmptyItem is always written, false included, while EmptyItemText follows it only
            // when EmptyItem is true.
            properties.Add("AddEmptyItem", this.EmptyItem);

            if (this.EmptyItem)
                properties.Add("EmptyItemText", this.EmptyItemText);

            properties.Add("NotifyContextChange", this.NotifyContextChange);

            // When Values is null, no ControlValues key is written at all. Otherwise
            // HighSecurityString is called on Values with its own IsSecure flag and itself as
            // arguments.
            if (this.Values != null)
                properties.Add("ControlValues", this.Values.HighSecurityString(this.Values.IsSecure, this.Values));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
        {
            // The keys are written in three stages: fixed settings first, then source keys chosen
            // by DataSourceFrom, then a shared tail written for every DataSourceFrom value.
            properties.Add("ControlType", (int)this.ControlType);

            properties.Add("InputType", (int)this.InputType);

            // CaseSensitive is written only by this method; the dynamic combo box method does not
            // write it.
            properties.Add("CaseSensitive", this.CaseSensitive);

            properties.Add("NotifyContextChange", this.NotifyContextChange);

            // The Attributes and DataProvider branches both write DataProvider and
            // DataProviderParameters when they are set. Any other DataSourceFrom value writes no
            // source keys at all.
            if (this.DataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");

                if (this.DataProvider != null)
                    properties.Add("DataProvider", this.DataProvider);

                if (this.Parameters != null)
                    properties.Add("DataProviderParameters", this.Parameters.HighSecurityString(this.Parameters.IsSecure, this.Parameters));

                // An attribute-based ItemValues takes precedence, and the cast to
                // IAttributeReference is reached only when Type is Attribute. If ItemValues is set
                // but is not attribute-based and DataProviderItemValues is null, neither key is
                // written.
                if (this.ItemValues != null && this.ItemValues.Type == BasedOnType.Attribute)
                {
                    properties.Add("ControlItemValues", ((Jalnora.Common.Properties.IAttributeReference)this.ItemValues).QualifiedName);
                }
                else if (this.DataProviderItemValues != null)
                    properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);

                // Descriptions follow the same precedence as item values, and the two checks are
                // independent. For example, the values can come from an attribute while the
                // descriptions come from a data provider field specifier.
                if (this.ItemDescriptions != null && this.ItemDescriptions.Type == BasedOnType.Attribute)
                {
                    properties.Add("ControlItemDescription", ((Jalnora.Common.Properties.IAttributeReference)this.ItemDescriptions).QualifiedName);
                }
                else if (this.DataProviderItemDescriptions != null)
                    properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
            }
            else if (this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");

                if (this.DataProvider != null)
                    properties.Add("DataProvider", this.DataProvider);

                // In the DataProvider branch the instantiated attributes are written alongside
                // the parameters.
                if (this.InstantiatedAttributes != null)
                    properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.HighSecurityString(this.InstantiatedAttributes.IsSecure, this.InstantiatedAttributes));
                if (this.Parameters != null)
                    properties.Add("DataProviderParameters", this.Parameters.HighSecurityString(this.Parameters.IsSecure, this.Parameters));

                // The item value and description keys here repeat the precedence rules of the
                // Attributes branch.
                if (this.ItemValues != null && this.ItemValues.Type == BasedOnType.Attribute)
                    properties.Add("ControlItemValues", ((Jalnora.Common.Properties.IAttributeReference)this.ItemValues).QualifiedName);
                else if (this.DataProviderItemValues != null)
                    properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);

                if (this.ItemDescriptions != null && this.ItemDescriptions.Type == BasedOnType.Attribute)
                    properties.Add("ControlItemDescription", ((Jalnora.Common.Properties.IAttributeReference)this.ItemDescriptions).QualifiedName);
                else if (this.DataProviderItemDescriptions != null)
                    properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
            }

            // The shared tail starts here and is also written when DataSourceFrom matches neither
            // branch, in which case it is the only source-related output.
            properties.Add("AddEmptyItem", this.EmptyItem);

            if (this.EmptyItem)
                properties.Add("EmptyItemText", this.EmptyItemText);

            // When Conditions is null, no ControlWhere key is written.
            if (this.Conditions != null)
                properties.Add("ControlWhere", this.Conditions.HighSecurityString(this.Conditions.IsSecure, this.Conditions));

            // The DataProvider branch may already have added ControlRestrictedBy. The ContainsKey
            // check keeps Add from throwing a duplicate-key exception, so for that branch this
            // line adds nothing.
            if (this.InstantiatedAttributes != null && !properties.ContainsKey("ControlRestrictedBy"))
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.HighSecurityString(this.InstantiatedAttributes.IsSecure, this.InstantiatedAttributes));

            // SortDescriptions is added without a null check, so the key is present even when its
            // value is null. FilterOperator is stored as its integer value.
            properties.Add("ControlSortDescription", this.SortDescriptions);

            properties.Add("FilterOperator", (int)this.FilterOperator);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            // This writes the same keys under the same conditions as SetListBoxControlInfo, in the
            // order ControlType, empty item, NotifyContextChange and then ControlValues.
            properties.Add("ControlType", (int)this.ControlType);

            properties.Add("AddEmptyItem", this.EmptyItem);

            if (this.EmptyItem)
                properties.Add("EmptyItemText", this.EmptyItemText);

            properties.Add("NotifyContextChange", this.NotifyContextChange);

            if (this.Values != null)
                properties.Add("ControlValues", this.Values.HighSecurityString(this.Values.IsSecure, this.Values));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            // This differs from the dynamic list box in three ways: there is no CaseSensitive key,
            // the Attributes branch writes no DataProvider or DataProviderParameters, and the
            // DataProvider branch writes no ControlRestrictedBy.
            properties.Add("ControlType", (int)this.ControlType);

            properties.Add("InputType", (int)this.InputType);

            properties.Add("NotifyContextChange", this.NotifyContextChange);

            // Here the Attributes branch writes only DataSourceFrom and the item value and
            // description keys.
            if (this.DataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");

                if (this.ItemValues != null && this.ItemValues.Type == BasedOnType.Attribute)
                    properties.Add("ControlItemValues", ((Jalnora.Common.Properties.IAttributeReference)this.ItemValues).QualifiedName);
                else if (this.DataProviderItemValues != null)
                    properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);

                if (this.ItemDescriptions != null && this.ItemDescriptions.Type == BasedOnType.Attribute)
                    properties.Add("ControlItemDescription", ((Jalnora.Common.Properties.IAttributeReference)this.ItemDescriptions).QualifiedName);
                else if (this.DataProviderItemDescriptions != null)
                    properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
            }
            else if (this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");

                if (this.DataProvider != null)
                    properties.Add("DataProvider", this.DataProvider);

                if (this.Parameters != null)
                    properties.Add("DataProviderParameters", this.Parameters.HighSecurityString(this.Parameters.IsSecure, this.Parameters));

                if (this.ItemValues != null && this.ItemValues.Type == BasedOnType.Attribute)
                    properties.Add("ControlItemValues", ((Jalnora.Common.Properties.IAttributeReference)this.ItemValues).QualifiedName);
                else if (this.DataProviderItemValues != null)
                    properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);

                if (this.ItemDescriptions != null && this.ItemDescriptions.Type == BasedOnType.Attribute)
                    properties.Add("ControlItemDescription", ((Jalnora.Common.Properties.IAttributeReference)this.ItemDescriptions).QualifiedName);
                else if (this.DataProviderItemDescriptions != null)
                    properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
            }

            // The shared tail is written for every DataSourceFrom value, including values matched
            // by neither branch above.
            properties.Add("AddEmptyItem", this.EmptyItem);

            if (this.EmptyItem)
                properties.Add("EmptyItemText", this.EmptyItemText);

            if (this.Conditions != null)
                properties.Add("ControlWhere", this.Conditions.HighSecurityString(this.Conditions.IsSecure, this.Conditions));

            // No ContainsKey guard is needed, because neither branch in this method adds
            // ControlRestrictedBy.
            if (this.InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.HighSecurityString(this.InstantiatedAttributes.IsSecure, this.InstantiatedAttributes));

            properties.Add("ControlSortDescription", this.SortDescriptions);

            properties.Add("FilterOperator", (int)this.FilterOperator);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            // ControlType is written whatever the checked value is.
            properties.Add("ControlType", (int)this.ControlType);

            // ControlTitle is added only when it is non-null. The check value, uncheck value and
            // NotifyContextChange keys are always added, whatever their values.
            if (ControlTitle != null)
            {
                properties.Add("ControlTitle", this.ControlTitle);
            }
            properties.Add("ControlCheckValue", this.CheckedValue);
            properties.Add("ControlUnCheckValue", this.UncheckValue);
            properties.Add("NotifyContextChange", this.NotifyContextChange);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);

            // ControlValues uses the same null check and HighSecurityString call as the list and
            // combo box methods.
            if (this.Values != null)
                properties.Add("ControlValues", this.Values.HighSecurityString(this.Values.IsSecure, this.Values));

            // RadioDirection is stored as its integer value under the key ControlDirection.
            properties.Add("ControlDirection", (int)this.RadioDirection);

            // The empty-item pair follows the same rule as in the other core methods: AddEmptyItem
            // is always written, and EmptyItemText only when EmptyItem is true.
            properties.Add("AddEmptyItem", this.EmptyItem);

            if (this.EmptyItem)
                properties.Add("EmptyItemText", this.EmptyItemText);

            properties.Add("NotifyContextChange", this.NotifyContextChange);

        }
        #endregion
    }
}
