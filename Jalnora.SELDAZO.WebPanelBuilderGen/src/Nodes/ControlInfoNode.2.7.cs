/*
 * Fills a string-keyed property dictionary with the settings of one web panel control, using one
 * private method per kind of control. Each method first adds a "ControlType" entry. Four of them
 * write a fixed text name and pack their settings into a single "<Properties>" XML string under
 * "WebUserControlProperties". The other six write the numeric ControlType and add each setting as
 * its own key, turning collection values into XML with DeclarationUtility.ConvertToXml.
 * Dictionary.Add throws on a key that is already present, so each method needs a dictionary that
 * does not yet hold any of its keys, and two of these methods cannot both run on the same
 * dictionary.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Util;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, @"LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
    {
        /// <summary>
        /// Builds the toggle bar entry from the empty-item settings and the toggle style.
        /// NoInlining keeps this method and each sibling as its own stack frame, so an exception
        /// from a duplicate Add shows which control kind was being written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetLanviRaToggleControlInfo(ref Dictionary<string, object> properties)
        {
            // LanviRa user controls are identified by a fixed control type name rather than the
            // numeric ControlType, and their settings travel as one XML string under
            // "WebUserControlProperties".
            properties.Add("ControlType", "Toggle Bar LanviRa");
            StringBuilder sbWebControlProperties;
            sbWebControlProperties = new StringBuilder();
            // The fragments from GetWebControlProperty are appended in order inside one enclosing
            // <Properties> element, so the order of the calls below is the order of the settings
            // in the stored string.
            sbWebControlProperties.Append("<Properties>");
            sbWebControlProperties.Append(WebUserControlProperty.GetWebControlProperty("IncludeEmptyItem", EmptyItem));
            sbWebControlProperties.Append(WebUserControlProperty.GetWebControlProperty("EmptyItemText", EmptyItemText));
            sbWebControlProperties.Append(WebUserControlProperty.GetWebControlProperty("NoResultsFoundText", NoResultsFoundText));
            // ToggleStyle is written as its ToString text, not as a number.
            sbWebControlProperties.Append(WebUserControlProperty.GetWebControlProperty("ToggleStyle", ToggleStyle.ToString()));
            sbWebControlProperties.Append("</Properties>");
            // The dictionary receives the finished string, so later changes to the builder could
            // not reach the stored value.
            properties.Add("WebUserControlProperties", sbWebControlProperties.ToString());
        }

        /// <summary>
        /// Uses the same XML scheme as the toggle bar and adds search and add-item settings. Two
        /// names differ from the property names: EmptyItem is written as IncludeEmptyItem, and
        /// SearchFieldInviteMessage as SearchFieldPlaceholder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetLanviRaDynamicComboControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", "Dynamic Combo Box LanviRa (UC 1.0)");

            StringBuilder sbWebControlProperties;

            sbWebControlProperties = new StringBuilder();
            sbWebControlProperties.Append("<Properties>");
            sbWebControlProperties.Append(WebUserControlProperty.GetWebControlProperty("IncludeSearch", IncludeSearch));
            sbWebControlProperties.Append(WebUserControlProperty.GetWebControlProperty("EnableAddItem", EnableAddItem));
            sbWebControlProperties.Append(WebUserControlProperty.GetWebControlProperty("IncludeEmptyItem", EmptyItem));
            sbWebControlProperties.Append(WebUserControlProperty.GetWebControlProperty("EmptyItemText", EmptyItemText));
            sbWebControlProperties.Append(WebUserControlProperty.GetWebControlProperty("NoResultsFoundText", NoResultsFoundText));
            sbWebControlProperties.Append(WebUserControlProperty.GetWebControlProperty("AddItemCaption", AddItemCaption));
            sbWebControlProperties.Append(WebUserControlProperty.GetWebControlProperty("SearchFieldPlaceholder", SearchFieldInviteMessage));
            sbWebControlProperties.Append("</Properties>");
            properties.Add("WebUserControlProperties", sbWebControlProperties.ToString());
        }

        /// <summary>
        /// Writes the stepper's three numeric settings (step, minimum and maximum) into the XML
        /// under their short names, with no checks on their values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetStepperControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", "Stepper LanviRa");
            StringBuilder sbWebControlProperties;
            sbWebControlProperties = new StringBuilder();
            sbWebControlProperties.Append("<Properties>");
            sbWebControlProperties.Append(WebUserControlProperty.GetWebControlProperty("Step", StepperStep));
            sbWebControlProperties.Append(WebUserControlProperty.GetWebControlProperty("MinValue", StepperMinValue));
            sbWebControlProperties.Append(WebUserControlProperty.GetWebControlProperty("MaxValue", StepperMaxValue));
            sbWebControlProperties.Append("</Properties>");
            properties.Add("WebUserControlProperties", sbWebControlProperties.ToString());
        }

        /// <summary>
        /// Writes a switch whose checked and unchecked values are optional but whose on and off
        /// texts are always written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", "Switch");
            StringBuilder sbWebControlProperties;
            sbWebControlProperties = new StringBuilder();
            sbWebControlProperties.Append("<Properties>");
            // A null or empty checked or unchecked value is left out of the XML entirely. For
            // example, SwitchCheckedValue "" and SwitchUncheckedValue "N" yield only the
            // UncheckedValue, OnText and OffText fragments.
            if (!string.IsNullOrEmpty(SwitchCheckedValue))
                sbWebControlProperties.Append(WebUserControlProperty.GetWebControlProperty("CheckedValue", SwitchCheckedValue));
            if (!string.IsNullOrEmpty(SwitchUncheckedValue))
                sbWebControlProperties.Append(WebUserControlProperty.GetWebControlProperty("UncheckedValue", SwitchUncheckedValue));
            sbWebControlProperties.Append(WebUserControlProperty.GetWebControlProperty("OnText", SwitchOn));
            sbWebControlProperties.Append(WebUserControlProperty.GetWebControlProperty("OffText", SwitchOff));
            sbWebControlProperties.Append("</Properties>");
            properties.Add("WebUserControlProperties", sbWebControlProperties.ToString());
        }

        /// <summary>
        /// Writes static list box settings as separate keys, with the ControlType enum cast to int.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)ControlType);
            properties.Add("AddEmptyItem", EmptyItem);
            // EmptyItemText is added only when EmptyItem is true, so with EmptyItem false the
            // dictionary holds AddEmptyItem=false and no text key.
            if (this.EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
            }
            properties.Add("NotifyContextChange", NotifyContextChange);
            if (Values != null)
            {
                // Values is serialised together with its own ToString text. When Values is null,
                // the ControlValues key is absent.
                properties.Add("ControlValues", DeclarationUtility.ConvertToXml(Values.ToString(), Values));
            }

        }

        /// <summary>
        /// Writes a list box whose items come from attributes or a data provider. The optional
        /// sources are added only when set, while the filter, sort, case, empty-item and notify
        /// keys are always present.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)ControlType);
            properties.Add("InputType", (int)InputType);

            // Only these two data source kinds are mapped to text. Any other DataSourceFrom value
            // leaves the DataSourceFrom key out.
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
                // Parameters is flattened to one string by GetStringFromList before it is stored.
                properties.Add("DataProviderParameters", GetStringFromList(Parameters));
            }
            if (ItemValues != null)
            {
                // Item values are stored only when they are based on a collection. Any other
                // BasedOn leaves ControlItemValues out, even though ItemValues is set.
                if (ItemValues.BasedOn == BasedOnType.Collection)
                {
                    properties.Add("ControlItemValues", DeclarationUtility.ConvertToXml(ItemValues.ToString(), ItemValues));
                }
            }
            if (ItemDescriptions != null)
            {

                if (ItemDescriptions.BasedOn == BasedOnType.Collection)
                {
                    properties.Add("ControlItemDescription", DeclarationUtility.ConvertToXml(ItemDescriptions?.ToString(), ItemDescriptions));
                }
            }
            if (Conditions != null)
            {
                // Conditions is joined once to test for blank text and again to store it. A list
                // that joins to only whitespace therefore adds no ControlWhere key.
                if (!string.IsNullOrEmpty(GetStringFromList(Conditions).Trim()))
                {
                    properties.Add("ControlWhere", GetStringFromList(Conditions));
                }
            }
            if (InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", GetStringFromList(InstantiatedAttributes));
            }
            if (DataProviderItemValues != null)
            {
                // The data provider field specifiers are stored as the objects themselves, not as
                // converted text.
                properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
            }
            if (DataProviderItemDescriptions != null)
            {
                properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
            }

            // FilterOperator is stored as its int value.
            properties.Add("FilterOperator", (int)FilterOperator);
            properties.Add("ControlSortDescription", SortDescriptions);

            properties.Add("CaseSensitive", CaseSensitive);

            properties.Add("AddEmptyItem", EmptyItem);
            // Unlike the static list box, EmptyItemText is written whether or not EmptyItem is
            // set.
            properties.Add("EmptyItemText", EmptyItemText);
            properties.Add("NotifyContextChange", NotifyContextChange);
        }


        /// <summary>
        /// Writes the same keys as the dynamic list box except CaseSensitive, which this method
        /// never adds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)ControlType);
            properties.Add("InputType", (int)InputType);

            // Any DataSourceFrom other than these two leaves the key out, as in the list box.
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
                properties.Add("DataProviderParameters", GetStringFromList(Parameters));
            }
            if (ItemValues != null)
            {
                // As in the list box, item values and descriptions are serialised only when
                // BasedOn is Collection.
                if (ItemValues.BasedOn == BasedOnType.Collection)
                {
                    properties.Add("ControlItemValues", DeclarationUtility.ConvertToXml(ItemValues.ToString(), ItemValues));
                }
            }
            if (ItemDescriptions != null)
            {
                if (ItemDescriptions.BasedOn == BasedOnType.Collection)
                {
                    properties.Add("ControlItemDescription", DeclarationUtility.ConvertToXml(ItemDescriptions?.ToString(), ItemDescriptions));
                }
            }
            if (DataProviderItemValues != null)
            {
                properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
            }
            if (DataProviderItemDescriptions != null)
            {
                properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
            }
            // ControlWhere is added whenever Conditions is non-null, even if the joined text is
            // empty, because there is no blank check here.
            if (Conditions != null)
            {
                properties.Add("ControlWhere", GetStringFromList(Conditions));
            }
            if (InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", GetStringFromList(InstantiatedAttributes));
            }
            properties.Add("FilterOperator", (int)FilterOperator);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("AddEmptyItem", EmptyItem);
            // EmptyItemText is written regardless of EmptyItem.
            properties.Add("EmptyItemText", EmptyItemText);
            properties.Add("NotifyContextChange", NotifyContextChange);
        }

        /// <summary>
        /// Writes the same keys, under the same conditions, as SetListBoxControlInfo: AddEmptyItem
        /// and NotifyContextChange always, EmptyItemText only when EmptyItem is true, and
        /// ControlValues only when Values is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)ControlType);

            properties.Add("AddEmptyItem", EmptyItem);
            if (this.EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
            }

            properties.Add("NotifyContextChange", NotifyContextChange);

            if (Values != null)
            {
                properties.Add("ControlValues", DeclarationUtility.ConvertToXml(Values.ToString(), Values));
            }
        }

        /// <summary>
        /// Writes check box settings. The title is optional, while the checked and unchecked values
        /// are always added, even when they are null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)ControlType);

            // A null ControlTitle leaves the key absent rather than storing null.
            if (ControlTitle != null)
            {
                properties.Add("ControlTitle", ControlTitle);
            }

            // The node's CheckedValue and UncheckValue are stored under the ControlCheckValue and
            // ControlUnCheckValue keys.
            properties.Add("ControlCheckValue", CheckedValue);
            properties.Add("ControlUnCheckValue", UncheckValue);

            properties.Add("NotifyContextChange", NotifyContextChange);
        }

        /// <summary>
        /// Writes radio button settings: the static values, the layout direction and the same
        /// conditional empty-item text rule as the static list box.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)ControlType);

            if (Values != null)
            {
                properties.Add("ControlValues", DeclarationUtility.ConvertToXml(Values.ToString(), Values));
            }

            // RadioDirection is stored as its int value.
            properties.Add("ControlDirection", (int)RadioDirection);

            properties.Add("NotifyContextChange", NotifyContextChange);

            properties.Add("AddEmptyItem", EmptyItem);
            // EmptyItemText is added only when EmptyItem is true.
            if (this.EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
            }
        }
    }
}
