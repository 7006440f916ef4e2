/*
 * Each private method here records how one kind of control on the designer node is generated, by
 * adding entries to a dictionary the caller passes in. Every method first adds a ControlType entry
 * and then adds the settings that kind of control needs. The Toggle, LanviRa Dynamic Combo,
 * Stepper and Switch kinds pack their settings into one XML-shaped string stored under
 * WebUserControlProperties. The list, combo, check box and radio kinds add each setting as its own
 * entry and store enums as ints. All entries go in through Dictionary.Add, so the dictionary must
 * not already hold these keys, or an ArgumentException is thrown.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Custom;
using Jalnora.Architecture.UI.Framework.Grids;
using Jalnora.Architecture.UI.Framework.TypeConverters;
using Jalnora.Common.Exceptions;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Core.Mappings;
using Jalnora.Core.Mappings.Impl;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Colors;
using Jalnora.Genexus.Common.Parts.Layout.Fields;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.CommonUI.Codeless;
using Jalnora.SELDAZO.CommonUI.Codeless.TypeConverters;
using Jalnora.SELDAZO.CommonUI.PartsHandlers;
using Jalnora.SELDAZO.CommonUI.UITypeEditors;
using Jalnora.SELDAZO.ObjectDesigner.UI.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Footprints;
using Jalnora.Packages.Integration.IntegrationCommon.UI.Editors;
using Jalnora.Packages.Integration.IntegrationWidgets.Packages.IntegrationWidgets;
using Jalnora.Packages.Integration.Mappings;
using Jalnora.Packages.KnowledgeBase.Patterns.Profiles.Common;
using Jalnora.Packages.KnowledgeBase.Table.Layout;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.Udm.Framework.Structure;
using LanviRa.Resources;

using SELDAZO.Packages.Editors.UI;
using Jalnora.SELDAZO.CommonUI.Editors;
using Jalnora.SELDAZO.Common.Util;
using Jalnora.Genexus.Common.Objects.Properties;
using Jalnora.SELDAZO.WebPanelBuilderConsts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode:
                BaseDesignerNode,
                INodeIsVisibleProperty,
                INodeValidProperty,
                IGetTypedObject    
    {               
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetLanviRaToggleControlInfo(ref Dictionary<string, object> properties)
        {
            StringBuilder sb;
 
            // For this user-control kind, ControlType holds a fixed display name string rather
            // than the numeric ControlType enum value used by the built-in list, combo, check box
            // and radio kinds.
            properties.Add(WebPanelPropConstants.ControlType, "Toggle Bar LanviRa");

            sb = new StringBuilder();
            // The string is one Properties root holding one Property element per setting, each
            // with a Name taken from WebPanelPropConstants and a Value taken from the node.
            sb.Append("<Properties>");
            // EmptyItemText and NoResultsFoundText are XML-escaped before they are interpolated
            // into the properties string. Booleans come out as "True" or "False" from bool.ToString.
            sb.Append($"<Property><Name>{WebPanelPropConstants.IncludeEmptyItem}</Name><Value>{EmptyItem.ToString()}</Value></Property>");            

            sb.Append($"<Property><Name>{WebPanelPropConstants.EmptyItemText}</Name><Value>{System.Security.SecurityElement.Escape(EmptyItemText)}</Value></Property>");

            sb.Append($"<Property><Name>{WebPanelPropConstants.NoResultsFoundText}</Name><Value>{System.Security.SecurityElement.Escape(NoResultsFoundText)}</Value></Property>");

            sb.Append($"<Property><Name>{WebPanelPropConstants.ToggleStyle}</Name><Value>{ToggleStyle.ToString()}</Value></Property>");

            sb.Append("</Properties>");
            // The whole XML string goes in as a single dictionary value, so the consumer parses it
            // instead of reading separate keys.
            properties.Add(WebPanelPropConstants.WebUserControlProperties, sb.ToString());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetLanviRaDynamicComboControlInfo(ref Dictionary<string, object> properties)
        {
            StringBuilder sb;

            // This uses its own display name, distinct from the Toggle kind, but fills the same
            // WebUserControlProperties key with a longer list of settings.
            properties.Add(WebPanelPropConstants.ControlType, "Dynamic Combo Box LanviRa (UC 1.0)");
            sb = new StringBuilder();
            
            sb.Append("<Properties>");

            // These two flags go in ahead of the empty-item settings, and they are always written
            // whether true or false.
            sb.Append($"<Property><Name>{WebPanelPropConstants.IncludeSearch}</Name><Value>{IncludeSearch.ToString()}</Value></Property>");

            sb.Append($"<Property><Name>{WebPanelPropConstants.EnableAddItem}</Name><Value>{EnableAddItem.ToString()}</Value></Property>");

            sb.Append($"<Property><Name>{WebPanelPropConstants.IncludeEmptyItem}</Name><Value>{EmptyItem.ToString()}</Value></Property>");

            sb.Append($"<Property><Name>{WebPanelPropConstants.EmptyItemText}</Name><Value>{System.Security.SecurityElement.Escape(EmptyItemText)}</Value></Property>");

            sb.Append($"<Property><Name>{WebPanelPropConstants.NoResultsFoundText}</Name><Value>{System.Security.SecurityElement.Escape(NoResultsFoundText)}</Value></Property>");

            // Unlike EmptyItemText and NoResultsFoundText above, these two values are interpolated
            // unchanged. A null caption becomes an empty Value element, giving <Value></Value>.
            sb.Append($"<Property><Name>{WebPanelPropConstants.AddItemCaption}</Name><Value>{AddItemCaption}</Value></Property>");

            // The stored name is the SearchFieldPlaceholder constant, but its value comes from
            // SearchFieldInviteMessage.
            sb.Append($"<Property><Name>{WebPanelPropConstants.SearchFieldPlaceholder}</Name><Value>{SearchFieldInviteMessage}</Value></Property>");

            sb.Append("</Properties>");
            properties.Add(WebPanelPropConstants.WebUserControlProperties, sb.ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetStepperControlInfo(ref Dictionary<string, object> properties)
        {
            StringBuilder sb;

            properties.Add(WebPanelPropConstants.ControlType, "Stepper LanviRa");

            sb = new StringBuilder();
            sb.Append("<Properties>");

            // The three numbers are written with string interpolation, which formats them with the
            // current culture. For example, a step of 1.5 can come out as 1,5 under a culture that
            // uses a comma as the decimal separator.
            sb.Append($"<Property><Name>{WebPanelPropConstants.Step}</Name><Value>{StepperStep}</Value></Property>");

            sb.Append($"<Property><Name>{WebPanelPropConstants.MinValue}</Name><Value>{StepperMinValue}</Value></Property>");
                       
            sb.Append($"<Property><Name>{WebPanelPropConstants.MaxValue}</Name><Value>{StepperMaxValue}</Value></Property>");

            sb.Append("</Properties>");
            // The Stepper properties string always has exactly these three elements, with no
            // conditional entries.
            properties.Add(WebPanelPropConstants.WebUserControlProperties, sb.ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
        {
            StringBuilder sb;

            properties.Add(WebPanelPropConstants.ControlType, "Switch");

            sb = new StringBuilder();
            sb.Append("<Properties>");
            // The checked and unchecked values are left out entirely when they are null or empty,
            // so the consumer sees no property at all rather than an empty value.
            if (!string.IsNullOrEmpty(SwitchCheckedValue))
                sb.Append($"<Property><Name>{WebPanelPropConstants.CheckedValue}</Name><Value>{SwitchCheckedValue}</Value></Property>");
            if (!string.IsNullOrEmpty(SwitchUncheckedValue))
                sb.Append($"<Property><Name>{WebPanelPropConstants.UncheckedValue}</Name><Value>{SwitchUncheckedValue}</Value></Property>");
            // The on and off texts are always written. A null text interpolates as an empty Value
            // element.
            sb.Append($"<Property><Name>{WebPanelPropConstants.OnText}</Name><Value>{SwitchOn}</Value></Property>");
            sb.Append($"<Property><Name>{WebPanelPropConstants.OffText}</Name><Value>{SwitchOff}</Value></Property>");
            sb.Append("</Properties>");
            properties.Add(WebPanelPropConstants.WebUserControlProperties, sb.ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
        {
            // The cast stores the numeric value of the ControlType enum. The same key holds a name
            // string for the user-control kinds, so readers of this key must handle both forms.
            properties.Add(WebPanelPropConstants.ControlType, (int)ControlType);

            // AddEmptyItem is always present, while EmptyItemText is added only when EmptyItem is
            // true. If EmptyItem is false, the dictionary has no EmptyItemText key.
            properties.Add(WebPanelPropConstants.AddEmptyItem, EmptyItem);
            if (EmptyItem)
                properties.Add(WebPanelPropConstants.EmptyItemText, EmptyItemText);
            properties.Add(WebPanelPropConstants.NotifyContextChange, NotifyContextChange);
            // The item list is converted through TypeConvertersHelperWeb against the design
            // knowledge base. When Values is null, no ControlValues key is added.
            // SetComboBoxControlInfo adds the same set of entries in the same order.
            if (Values != null)
                properties.Add(WebPanelPropConstants.ControlValues,
                                                TypeConvertersHelperWeb.GetContentListItemValues(Design.KB, Values));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
        {
            // The dynamic variant records InputType as an int alongside ControlType, before any
            // data-source settings.
            properties.Add(WebPanelPropConstants.ControlType, (int)ControlType);
            properties.Add(WebPanelPropConstants.InputType, (int)InputType);

            // Only the DataProvider and Attributes choices produce a DataSourceFrom entry, each
            // mapped to a constant marker. Any other enum value leaves the key out.
            if (DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
            {
                properties.Add(WebPanelPropConstants.DataSourceFrom, WebPanelPropConstants.DataProvider);
            }
            else if (DataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
            {
                properties.Add(WebPanelPropConstants.DataSourceFrom, WebPanelPropConstants.Attributes);
            }            

            // The DataProvider object itself is stored, not a text form of it. Parameters, by
            // contrast, are flattened to text through Pipe().
            if (DataProvider != null)
                properties.Add(WebPanelPropConstants.DataProvider, DataProvider);
            if (Parameters != null)
                properties.Add(WebPanelPropConstants.DataProviderParameters, Parameters.Pipe());

            // Item values are expanded to text, using the knowledge base's context and current
            // model, only when their Kind is Const. Any other kind adds no ControlItemValues
            // entry.
            if ((ItemValues != null) && (ItemValues.Kind == BasedOnType.Const))
            {
                properties.Add(WebPanelPropConstants.ControlItemValues,
                                        ItemValues.GetExpansionToText(
                                                            this.KB.DesignModel.GetKBContext(), KB.CurrentModel));
            }

            // Item descriptions follow the same rule as item values: they are added only when
            // present and Const-based.
            if ((ItemDescriptions != null) && (ItemDescriptions.Kind == BasedOnType.Const))
            {
                properties.Add(WebPanelPropConstants.ControlItemDescription,
                                        ItemDescriptions.GetExpansionToText(
                                                            this.KB.DesignModel.GetKBContext(), this.KB.CurrentModel));
            }

            // Here a where clause is added only when Pipe() yields a non-empty string, so empty
            // conditions produce no ControlWhere key. The dynamic combo box version adds it
            // whenever Conditions is non-null.
            if (Conditions != null && !string.IsNullOrEmpty(Conditions.Pipe()))
                properties.Add(WebPanelPropConstants.ControlWhere, Conditions.Pipe());

            if (InstantiatedAttributes != null)
                properties.Add(WebPanelPropConstants.ControlRestrictedBy, InstantiatedAttributes.Pipe());

            // The data-provider field specifiers are stored as given, and only when they are
            // non-null.
            if (DataProviderItemValues != null)
                properties.Add(WebPanelPropConstants.DPItemValuesFieldSpecifier, DataProviderItemValues);

            if (DataProviderItemDescriptions != null)
                properties.Add(WebPanelPropConstants.DPItemDescriptionFieldSpecifier, DataProviderItemDescriptions);

            // Every entry from this point on is written unconditionally. CaseSensitive appears
            // only in the list box variant.
            properties.Add(WebPanelPropConstants.FilterOperator, (int)FilterOperator);
            properties.Add(WebPanelPropConstants.ControlSortDescription, SortDescriptions);
            properties.Add(WebPanelPropConstants.CaseSensitive, CaseSensitive);
            properties.Add(WebPanelPropConstants.AddEmptyItem, EmptyItem);
            // Unlike the plain list box, EmptyItemText is written here even when EmptyItem is
            // false.
            properties.Add(WebPanelPropConstants.EmptyItemText, EmptyItemText);
            properties.Add(WebPanelPropConstants.NotifyContextChange, NotifyContextChange);

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            // This mirrors the dynamic list box, with the same DataSourceFrom mapping and
            // Const-only item expansion. The differences are that the field specifiers come before
            // the conditions, and that there is no CaseSensitive entry.
            properties.Add(WebPanelPropConstants.ControlType, (int)ControlType);
            properties.Add(WebPanelPropConstants.InputType, (int)InputType);

            if (DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
            {
                properties.Add(WebPanelPropConstants.DataSourceFrom, WebPanelPropConstants.DataProvider);
            }
            else if (DataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
            {
                properties.Add(WebPanelPropConstants.DataSourceFrom, WebPanelPropConstants.Attributes);
            }

            if (DataProvider != null)
                properties.Add(WebPanelPropConstants.DataProvider, DataProvider);
            if (Parameters != null)
                properties.Add(WebPanelPropConstants.DataProviderParameters, Parameters.Pipe());

            if ((ItemValues != null) && (ItemValues.Kind == BasedOnType.Const))
            {
                properties.Add(WebPanelPropConstants.ControlItemValues,
                                        ItemValues.GetExpansionToText(
                                                            this.KB.DesignModel.GetKBContext(), KB.CurrentModel));
            }

            if ((ItemDescriptions != null) && (ItemDescriptions.Kind == BasedOnType.Const))
            {
                properties.Add(WebPanelPropConstants.ControlItemDescription,
                                        ItemDescriptions.GetExpansionToText(
                                                            this.KB.DesignModel.GetKBContext(), this.KB.CurrentModel));
            }

            if (DataProviderItemValues != null)
                properties.Add(WebPanelPropConstants.DPItemValuesFieldSpecifier, DataProviderItemValues);

            if (DataProviderItemDescriptions != null)
                properties.Add(WebPanelPropConstants.DPItemDescriptionFieldSpecifier, DataProviderItemDescriptions);

            // Any non-null Conditions is written, even if Pipe() returns an empty string. In that
            // case ControlWhere holds an empty value rather than being left out.
            if (Conditions != null)
                properties.Add(WebPanelPropConstants.ControlWhere, Conditions.Pipe());

            if (InstantiatedAttributes != null)
                properties.Add(WebPanelPropConstants.ControlRestrictedBy, InstantiatedAttributes.Pipe());

            // These five entries are always present, and EmptyItemText is written without checking
            // EmptyItem.
            properties.Add(WebPanelPropConstants.FilterOperator, (int)FilterOperator);
            properties.Add(WebPanelPropConstants.ControlSortDescription, SortDescriptions);
            properties.Add(WebPanelPropConstants.AddEmptyItem, EmptyItem);
            properties.Add(WebPanelPropConstants.EmptyItemText, EmptyItemText);
            properties.Add(WebPanelPropConstants.NotifyContextChange, NotifyContextChange);

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            // This builds the same entries as the list box: the type as an int, AddEmptyItem
            // always, and EmptyItemText only when EmptyItem is true.
            properties.Add(WebPanelPropConstants.ControlType, (int)ControlType);
            properties.Add(WebPanelPropConstants.AddEmptyItem, EmptyItem);
            if (EmptyItem)
                properties.Add(WebPanelPropConstants.EmptyItemText, EmptyItemText);
            properties.Add(WebPanelPropConstants.NotifyContextChange, NotifyContextChange);
            // When Values is null, the combo box gets no ControlValues key.
            if (Values != null)
                properties.Add(WebPanelPropConstants.ControlValues,
                                                        TypeConvertersHelperWeb.GetContentListItemValues(Design.KB, Values));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add(WebPanelPropConstants.ControlType, (int)ControlType);
            // The title is added only when it is non-null. The check and uncheck values and
            // NotifyContextChange are always written.
            if (ControlTitle != null)
                properties.Add(WebPanelPropConstants.ControlTitle, ControlTitle);
            // CheckedValue and UncheckValue go under separate keys, so the generator can tell the
            // two states apart.
            properties.Add(WebPanelPropConstants.ControlCheckValue, CheckedValue);
            properties.Add(WebPanelPropConstants.ControlUnCheckValue, UncheckValue);
            properties.Add(WebPanelPropConstants.NotifyContextChange, NotifyContextChange);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            // A radio button records its item list only when Values is non-null, converted the
            // same way as for the list and combo boxes.
            properties.Add(WebPanelPropConstants.ControlType, (int)ControlType);

            if (Values != null)
                properties.Add(WebPanelPropConstants.ControlValues,
                                                        TypeConvertersHelperWeb.GetContentListItemValues(Design.KB, Values));

            // The layout direction is stored as the numeric value of RadioDirection.
            properties.Add(WebPanelPropConstants.ControlDirection, (int)RadioDirection);
            properties.Add(WebPanelPropConstants.NotifyContextChange, NotifyContextChange);

            // The empty-item pair uses the same rule as the list box: AddEmptyItem is always
            // written, and EmptyItemText only when EmptyItem is true.
            properties.Add(WebPanelPropConstants.AddEmptyItem, EmptyItem);
            if (EmptyItem)
                properties.Add(WebPanelPropConstants.EmptyItemText, EmptyItemText);
        }
    }
}
