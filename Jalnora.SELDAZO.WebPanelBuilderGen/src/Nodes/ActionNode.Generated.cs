/*
 * Supplies the property behavior behind ActionNode's designer attributes. It provides the Position
 * value list, Type validation, defaults for resolvable properties, and which properties the
 * designer shows. Each method switches on the property name and passes names it does not handle to
 * the base class. These names must match the keys used by the property accessors. Most answers
 * depend on where the node sits: grid columns, actions node or combo, and what contains that
 * parent. They also depend on whether the form uses the responsive generator.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Common.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    partial class ActionNode
    {
        #region Properties

        /// <summary>
        /// Returns the values available for the property with the given name.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            // Only Position has a value list. Every other name gets an empty sequence.
            if (propertyName == "Position")
            {
                LayoutObject layoutObject = null;
                WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
                // The responsive generator reads its ResponsiveLayoutObject, and otherwise
                // LayoutObject is used. Both are fetched through LayoutObjectCache by entity key.
                if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Responsive)
                    layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                else
                    layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, FormDesignerPart.Model);
                // Each region name serves as both the display text and the stored value.
                return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
            }
            return Enumerable.Empty<ValuesItem>();
        }

        /// <summary>
        /// Indicates whether the value of the property  is valid or not.
        /// </summary>
        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Theme":
                    // Any Theme value is accepted.
                    return true;
                case "Type":
                    {
                        // Button is invalid only under a grid columns node, the same case where
                        // both web form generators throw.
                        if ((ActionTypeEnum)value == ActionTypeEnum.Button)
                        {
                            if (Parent is GridColumnsNode)
                                return false;
                        }
                        return true;
                    }
                default:
                    return base.IsValid(propertyName, propertyBag, value);
            }
        }


        /// <summary>
        /// First asks a parent ActionsNode for the layout-defined class matching Type. If there is
        /// no such parent, or it gives null, a fixed class per Type is used. For Button that class
        /// also depends on the generator. Null results only for a Type no case covers, and
        /// GetDefaultValue then reports no default.
        /// </summary>
        private object GetThemeDefaultValue()
        {
            object defaultValue = null;
            if (Parent is ActionsNode)
            {
                ActionsNode actionsNode = Parent as ActionsNode;
                switch (Type)
                {
                    case ActionTypeEnum.Text:
                        defaultValue = actionsNode.GetLayoutDefinedTextClassValue();
                        break;
                    case ActionTypeEnum.Image:
                        defaultValue = actionsNode.GetLayoutDefinedImageClassValue();
                        break;
                    case ActionTypeEnum.Button:
                        defaultValue = actionsNode.GetLayoutDefinedButtonClassValue();
                        break;
                }
            }
            if (defaultValue != null)
                return defaultValue;
            switch (Type)
            {
                case ActionTypeEnum.Text:
                    return new ClassType(FormDesignerPart.Model, "Attribute");
                case ActionTypeEnum.Button:

                    if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
                        return new ClassType(FormDesignerPart.Model, "LanviRaButton_MainAction");
                    else
                        return new ClassType(FormDesignerPart.Model, "Button_Standard");

                case ActionTypeEnum.Image:
                    return new ClassType(FormDesignerPart.Model, "Image_Action");
            }

            return null;
        }

        /// <summary>
        /// Returns the default value for the property with the given name in the context of the given properties.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Theme":
                    value = GetThemeDefaultValue();
                    return value != null;
                case "Type":
                    // Type always gets a default: Text in a grid column, otherwise the actions
                    // node's default, and Button when neither applies or the actions node returns
                    // null.
                    value = null;
                    if (Parent is GridColumnsNode)
                        value = ActionTypeEnum.Text;
                    else if (Parent is ActionsNode)
                        value = (Parent as ActionsNode).GetDefaultActionType();
                    if (value == null)
                        value = ActionTypeEnum.Button;
                    return true;
                case "Tooltip":
                    value = string.Empty;
                    // Only Image actions get a default tooltip. It is made from InternalName by
                    // inserting a space at each lowercase-to-uppercase boundary, so ExportToExcel
                    // gives "Export To Excel". Other types default to an empty string.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    }
                    return true;
                // Each responsive flag defaults to the next larger size. With nothing set, all
                // four follow ShowInLarge's default of true. Clearing ShowInMedium also clears
                // Small and ExtraSmall unless those are set explicitly.
                case "ShowInExtraSmall":
                    value = properties.GetPropertyValue<bool>("ShowInSmall");
                    return true;
                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
                case "ShowActionOnlyIfAvailable":
                    // These two defaults are read from the web panel designer settings at the time
                    // of the call.
                    value = (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ShowActionsOnlyIfAvailable;
                    return true;
                case "ImageColumnWidth":
                    value = (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ImageActionColumnWidth;
                    return true;
            }

            return base.GetDefaultValue(propertyName, properties, out value);
        }

        /// <summary>
        /// Indicates whether the property whose name is <paramref name="propertyName"/> is visible in the context of the given <paramref name="propertyBag"/>.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Theme":
                case "Type":
                case "ReturnOnClick":
                    // Members of a combo hide Theme, Type and ReturnOnClick.
                    return !(Parent is ComboNode);
                case "Region":
                    {
                        // Region and Position never show together. An actions node under a grid
                        // shows Position, any other actions node shows Region, and other parents
                        // show neither.
                        if (Parent is ActionsNode)
                            return !(Parent.Parent is BaseGridNode);
                        return false;
                    }
                case "Position":
                    {
                        if (Parent is ActionsNode)
                            return Parent.Parent is BaseGridNode;
                        return false;
                    }
                case "ImageColumnWidth":
                    {
                        // ImageColumnWidth is shown only for Image actions in a grid column.
                        if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                            return Parent is GridColumnsNode;
                        return false;
                    }
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    {
                        // The four responsive flags are shown only for the responsive generator.
                        return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
                    }
                case "ShowActionOnlyIfAvailable":
                    {
                        // Shown for actions in a grid's actions node, either directly or inside a
                        // combo in that actions node.
                        if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
                        {
                            return true;
                        }
                        if (Parent is ComboNode && Parent.Parent is ActionsNode)
                        {
                            return Parent.Parent.Parent is BaseGridNode;
                        }
                        return false;
                    }
                case "NoSkip":
                    // NoSkip is shown only under an attributes node.
                    return Parent is AttributesNode;

                default:
                    return base.IsVisibleProperty(propertyName, propertyBag);
            }
        }

        #endregion
    }
}
