/*
 * Defines the designer node for a group of controls in a web panel designer and produces its form
 * markup. Caption, Theme and ResponsiveSizes are kept in the node's property bag, and the designer
 * asks GetDefaultValue and IsVisibleProperty for their defaults and visibility. GetWebForm and
 * GetAbstractWebForm each open a group, let WebFormHelper write the contained items and then close
 * the group. The commands offered and the child node types accepted depend on whether the group
 * sits under a FiltersNode or an AttributesNode ancestor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using Artech.Genexus.Common.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Text.RegularExpressions;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Editors.LayoutEditor;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two ControlDef ids, "GroupControl" and "GroupMainTabResponsiveTable", are the ones
    /// GetAbstractWebForm passes to GetControlNameFromId to name the group and its responsive
    /// table.
    /// </summary>
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
    [ControlDef("GroupControl", ControlType_Enum.Group, ControlVisibilityType_Enum.Visible, "{InternalName}", true)]
    [ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Visible, "MainGroupResponsiveTable_{InternalName}", true)]
    public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// When no caption is set, the default comes from GetDefaultValue, which builds it from the
        /// InternalName property.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [Description("Title")]
        [NodePropertyDefinition]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        [DefaultValue("Group_Tabular")]
        [Description("Class")]
        [BaseClassType(BaseClassTypesEnum.Group)]
        [NodePropertyDefinition]
        [Category("Appearance")]
        public ClassType Theme
        {
            get
            {
                // Theme is read through GetClassType and cast to ClassType, unlike the other
                // properties, which use GetPropertyValue.
                return (ClassType)GetClassType(this, "Theme");
            }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// The default comes from the "ResponsiveSizes" case of GetDefaultValue, and visibility
        /// from IsVisibleProperty.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // ResponsiveSizes is the only property with a visibility resolver here; any other name
            // throws WebPanelDesignerException with the property name and this node's Path.
            if (propertyName == "ResponsiveSizes")
            {
                // The property is shown only when the root element of the form designer uses the
                // WebPanel generator.
                WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;

                return (webForm.WebFormGenerator == WebFormGenerators_Enum.WebPanel);
            }
            else
                throw new WebPanelDesignerException(
                    string.Format(
                        LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented,
                        propertyName,
                        Path)
                    );
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            string internalName;

            value = null;
            // Only "Caption" and "ResponsiveSizes" have defaults; any other name throws, naming
            // the property and Path.
            switch (propertyName)
            {
                case "Caption":
                    // A space goes between each lowercase letter and the uppercase letter after
                    // it, so "CustomerData" becomes "Customer Data" and "HTTPServer" stays as it
                    // is; a null InternalName leaves value null.
                    if ((internalName = properties.GetPropertyValue<string>("InternalName")) != null)
                        value = Regex.Replace(internalName, "([a-z])([A-Z])", "$1 $2");

                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;

                default:
                    throw new WebPanelDesignerException(
                        string.Format(
                            LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented,
                            propertyName,
                            Path)
                        );
            }

            // True only when a default was produced, so a Caption request with no InternalName
            // reports false.
            return (value != null);
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// A null or empty Caption falls back to the base caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                return string.IsNullOrEmpty(this.Caption) ? base.InternalCaption : this.Caption;
            }
        }

        #region IWebFormGenerator Members

        /// <summary>
        /// Writes the group start, the contained attributes and the group end, in that order, into
        /// one builder; a null Theme gives an empty class string.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            var webform = new StringBuilder();

            webform.Append(WebForm.BeginGroup(this.InternalName, (this.Theme != null) ? this.Theme.ToString() : string.Empty, this.Caption));
            WebFormHelper.GenerateAttributesInFormSection(this, ref webform, webFormPart);
            webform.Append(WebForm.EndGroup());

            return webform.ToString();
        }

        #endregion

        #region IAbstractWebFormGenerator

        /// <summary>
        /// Uses the control names from the ControlDef ids and passes ResponsiveSizes, so the
        /// contained items are laid out in a responsive table inside the group.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            var webform = new StringBuilder();

            webform.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), (this.Theme != null) ? this.Theme.ToString() : string.Empty, this.Caption));
            WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref webform, webFormPart);
            webform.Append(WebLayoutHelper.EndGroup());

            return webform.ToString();
        }

        #endregion

        #region IGetCommands Members

        /// <summary>
        /// The iterator is lazy: it yields eight add commands only when no AttributesNode or
        /// FiltersNode ancestor exists, and nothing otherwise.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            GroupNode parent = this;

            if (!parent.IsInsideParentType<AttributesNode>() && !parent.IsInsideParentType<FiltersNode>())
            {
                yield return new CommandAddGridFromTransaction();
                yield return new CommandAddGridFromDataProvider();
                yield return new CommandAddGridFromSDT();
                yield return new CommandAddAttributesFromTransaction();
                yield return new CommandAddAttributesFromDataProvider();
                yield return new CommandAddAttributesFromSDT();
                yield return new CommandAddSDT();
                yield return new CommandAddMultipleSelection();
            }
        }

        #endregion

        public override int GetHelpPageId()
        {
            return 19922;
        }

        /// <summary>
        /// Inside a FiltersNode, only four item types are allowed. Inside an AttributesNode,
        /// field-level types are yielded before the general list, not instead of it.
        /// SDTVariableNode is added only within an SDT. The last four types are yielded in every
        /// case.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                if (this.IsInsideParentType<AttributesNode>())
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
                yield return typeof(GridNode);
                yield return typeof(LayoutGridNode);
                yield return typeof(LayoutContentNode);
                yield return typeof(FreeStyleGridNode);
                yield return typeof(MultipleSelectionNode);
                yield return typeof(UserRegionNode);
                yield return typeof(QueryViewerNode);
                yield return typeof(WizardMainNode);
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }
    }
}
