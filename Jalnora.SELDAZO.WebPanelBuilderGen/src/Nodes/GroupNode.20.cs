/*
 * Models a titled group in a web panel designer and turns it into web form markup in two forms: a
 * classic group and an abstract layout group that holds a responsive table. Both generators write
 * a begin-group block, let WebFormHelper append the child contents into the same StringBuilder,
 * and then close the group. The child node types and commands it offers depend on whether the
 * group sits under a filters node, an attributes node or neither. Caption, Theme and
 * ResponsiveSizes are kept in the base node's named property store. Defaults and visibility for
 * Caption and ResponsiveSizes are resolved by name through GetDefaultValue and IsVisibleProperty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Links;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Common.Collections;
using Artech.Common.Framework.IO;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.IO;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Interfaces;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Selection;
using Artech.GXplorer.Common;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.Common.Services;
using Artech.Common.Controls;
using Artech.Architecture.Common.Packages;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Properties;


using Artech.Packages.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Udm.Framework.ExtensionOptions.Nodes;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Group Node
    /// </summary>
    [ControlDef(controlID: "GroupControl", controlType: ControlType_Enum.User, controlVisibility: ControlVisibilityType_Enum.Hidden, controlName: "{InternalName}", isRuntimeControl: true)]
    [ControlDef(controlID: "GroupMainTabResponsiveTable", controlType: ControlType_Enum.User, controlVisibility: ControlVisibilityType_Enum.Hidden, controlName: "MainGroupResponsiveTable_{InternalName}", isRuntimeControl: true)]
    [NodeDefinition("Group", acceptRepeatedNodes: false, baseIconResourceName: "LanviRa.Resources.Icons, Group",
                    baseIconType: typeof(Icons), CaptionProperties = "Caption", InternalNameDescription = "ControlName", InternalNameVisible = true)]
    public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// Group: Caption: text to display in the header of this group
        /// </summary>
        [NodePropertyDefinition]
        [Description("Title"), BaseDesignerNodeDefaultValueResolverAttribute("InternalName")]
        public string Caption
        {            
            // The value is stored in the base node's property store under the key "Caption", the
            // same name that GetDefaultValue handles, so an unset caption can be filled from the
            // internal name.
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        /// <summary>
        /// Class type
        /// </summary>
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.WebControl)]
        [Description("Class")]
        [DefaultValue("Group_Tabular")]
        [Category("Appearance")]
        public ClassType Theme
        {            
            // The getter goes through GetClassType, but the setter stores the value under the
            // plain "Theme" key. Both generators check this value for null and write an empty
            // string in that case.
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Group: Responsive sizes settings
        /// Used when the group uses a responsive table
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            // This value is passed to the responsive-table generation in GetAbstractWebForm. Its
            // default comes from GetDefaultValue and its visibility from IsVisibleProperty.
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Determines if the given property is visible on properties grid
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="propertyBag"></param>
        /// <returns>true if property is visible, false otherwise</returns>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only ResponsiveSizes has a visibility rule. Any other name throws, so putting a
            // visible resolver attribute on another property needs a new case here.
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    // The responsive sizes are shown only when the root web form node uses the
                    // Bootstrap generator. Sizes only matter for the responsive layout output.
                    if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap)
                        return true;
                    else
                        return false;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));

            }
        }

        /// <summary>
        /// Determines if the given propertyName has default value 
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="properties"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Assigned first so the out parameter has a value on every path, including the
            // throwing default case.
            value = null;
            switch (propertyName)
            {
                case "Caption":
                    {
                        // Inserts a space at each lowercase-to-uppercase boundary of the internal
                        // name. For example, "CustomerFirstName" becomes "Customer First Name",
                        // while "ABCDef" stays unchanged because it has no lowercase letter
                        // followed by an uppercase one.
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                        return value != null;
                    }
                case "ResponsiveSizes":
                    {
                        // The default is computed by WebFormHelper from this node. False is
                        // returned when the helper gives null, so no default is applied.
                        value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                        return value != null;
                    }
                default:
                    // Names without a case here fail loudly with the property name and node path.
                    // Every property whose default resolver points to this method must be listed.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// Get cell contents in the IWebFormGenerator node implementing GetRowsCells interface
        /// Properties provided to developer for changes to the text or icon values used when inserted
        /// </summary>
        /// <returns>Cell contents text and icons</returns>
        public string[][] GetRowsCells() { return WebFormHelper.GetRowsCells(this); }

        /// <summary>
        /// If no caption has been defined for the node the base internal caption is used.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                // A null or empty caption falls back to the base internal caption, so the node
                // always shows some label.
                if (string.IsNullOrEmpty(Caption))
                    return base.InternalCaption;
                else
                    return this.Caption;
            }
        }

        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder webFormContent = new StringBuilder();

            // The order is fixed: the begin markup, then the children appended by reference into
            // the same builder, then the end markup. The child contents must stay between the two
            // group tags.
            webFormContent.Append(WebForm.BeginGroup(InternalName, Theme != null ? Theme.ToString() : string.Empty, Caption));
            WebFormHelper.GenerateAttributesInFormSection(this, ref webFormContent, webFormPart);
            webFormContent.Append(WebForm.EndGroup());

            return webFormContent.ToString();
        }

        /// <summary>
        /// Gets the webform to Abstract Web Form.
        /// </summary>
        /// <param name="webFormPart">The web form part.</param>
        /// <returns>Generated HTML at an Abstract Web Form Level.</returns>
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder webFormContent = new StringBuilder();
            // The control names are resolved from the ids declared in the ControlDef attributes on
            // this class, so renaming an id here or there breaks the link. The group control and
            // its inner responsive table get separate names.
            webFormContent.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : string.Empty, Caption));
            // The group's ResponsiveSizes and the responsive table name are passed on, so the
            // helper can lay the children out inside that table.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref webFormContent, webFormPart);
            webFormContent.Append(WebLayoutHelper.EndGroup());

            return webFormContent.ToString();
        }

        /// <summary>
        /// Gets the node types that can be added to the group.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // The filters check comes first, so a group under both a filters node and an
            // attributes node gets the filters list. There, only variables, actions, action groups
            // and text blocks are offered, plus the four structural types at the end.
            if (IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Under an attributes node, field-level types including AttributeNode are offered
                // in addition to the general list below.
                if (IsInsideParentType<AttributesNode>())
                {
                    yield return typeof(VariableNode);
                    yield return typeof(AttributeNode);
                    yield return typeof(ActionNode);
                    yield return typeof(ActionGroupNode);
                    yield return typeof(TextBlockNode);
                }

                yield return typeof(ActionsNode);
                yield return typeof(AttributesNode);
                yield return typeof(WebComponentNode);
                yield return typeof(EmbeddedPageNode);
                yield return typeof(ImageNode);
                yield return typeof(TextBlockNode);

                //Responsive tables
                yield return typeof(GridNode);
                yield return typeof(LayoutGridNode);
                yield return typeof(LayoutContentNode);
                yield return typeof(FreeStyleGridNode);

                yield return typeof(MultipleSelectionNode);
                yield return typeof(UserRegionNode);
                yield return typeof(QueryViewerNode);
                yield return typeof(WizardMainNode);

                // SDT variables are offered only when this group lies inside an SDT, as decided by
                // CommonHelpers.IsInsideSDT.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }

            // These layout types are yielded after the if/else, so every group can nest groups,
            // columns, tabs and separators in any context.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// Adds the options commands.
        /// </summary>
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
        {
            // Inside an attributes or filters node the sequence ends empty, so none of the grid,
            // attribute, SDT or multiple-selection generation commands appear there.
            if (IsInsideParentType<AttributesNode>() || IsInsideParentType<FiltersNode>())
                yield break;

            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddSDT();
            yield return new CommandAddMultipleSelection();
        }

        /// <summary>
        /// Gets the help page id.
        /// </summary>
        /// <returns>Help page id</returns>
        public override int GetHelpPageId()
        {
            // A fixed id that points the help system to the group help page.
            return 19922; //Help Group
        }
    }
}
