/*
 * Supplies default values and visibility answers for a fixed set of named web form properties,
 * each method dispatching on the property name in a switch. Defaults come from the designer part's
 * settings object, from the knowledge base object, or from other values in the property bag passed
 * in. Visibility of the two layout properties follows the generator chosen on the form's root
 * node. Any name not handled throws a WebPanelDesignerException instead of returning false, so
 * callers must only ask about the listed names.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;

    using Artech.Common.Properties;
    using Artech.Architecture.Common.Objects;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using LanviRa.Utils;
    using Resources = Jalnora.SELDAZO.WebPanelBuilderGen.Resources;

    #endregion

    public partial class WebFormNode
    {

        /// <summary>
        /// Every handled name returns true with the default placed in the out value; the false
        /// branch of the bool is never used here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "LayoutObject":
                    // Takes the layout from the settings object of the designer part; the layout
                    // defaults assume the part always carries one.
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().LayoutObject;
                    return true;
                case "WebFormGenerator":
                    // The generator defaults to Responsive when the responsive defaults property
                    // of the knowledge base object reports it, and to Standard otherwise.
                    bool IsResponsiveLayoutActivated = LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.IsResponsive(KBObject);
                    value = IsResponsiveLayoutActivated ? WebFormGenerators_Enum.Responsive : WebFormGenerators_Enum.Standard;
                    return true;
                case "IncludeInMenu":
                {
                    WebPanel webPanel = KBObject as WebPanel;
                    // Menu inclusion defaults to true only when the web panel takes no parameters:
                    // null rules, null signatures and an empty signature list all give true, while
                    // a panel with one signature gives false.
                    value = webPanel.Rules == null || webPanel.Rules.Signatures == null || webPanel.Rules.Signatures.Count == 0;
                    return true;
                }
                case "TransactionName":
                    // The transaction name defaults to whatever EntityName currently holds in the
                    // same property bag.
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;
                case "ActivityLogDefaultItems":
                    value = ActivityLogDefaultItems.Default;
                    return true;
                case "ActivityLogValue":
                    value = LanviRa.Utils.PropertiesDefinition.ActivityLogProperty.Instance.GetValue(KBObject);
                    return true;
                case "ResponsiveLayoutObject":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayoutObject;
                    return true;
                case "SetMasterPage":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SetMasterPage;
                    return true;

            }

            throw new WebPanelDesignerException(string.Format(Resources.PropertyIsNotManaged, propertyName, GetType().FullName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "LayoutObject":
                    // The generator is read from the form's root node, not from this node, so
                    // exactly one of LayoutObject and ResponsiveLayoutObject is visible at a time.
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive;
                case "ResponsiveLayoutObject":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
                case "WizardMainPanel":
                    return WizardMainPanel != null;
                case "ActivityLogValue":
                    return LanviRa.Utils.PropertiesDefinition.ActivityLogProperty.Instance.IsVisible(propertyBag);
                case "ActivityLogDefaultItems":
                case "ActivityLogItems":
                    // Both activity log item properties appear only once ActivityLogValue differs
                    // from the default value of its type.
                    return ActivityLogValue != default(ActivityLogValue);
            }

            throw new WebPanelDesignerException(string.Format(Resources.PropertyIsNotManaged, propertyName, GetType().FullName));
        }

    }

}
