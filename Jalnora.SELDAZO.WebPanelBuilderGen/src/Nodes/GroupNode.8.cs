/*
 * Defines a designer node for a titled container group in a web panel tree. Its Caption, Theme and
 * ResponsiveSizes values live in the node's property bag, and resolver attributes send their
 * defaults and visibility to GetDefaultValue and IsVisibleProperty. It renders itself in two ways:
 * GetWebForm wraps the section's attributes in a begin/end group pair, while GetAbstractWebForm
 * names the group and its responsive table from the two ControlDef ids and lays the attributes out
 * with ResponsiveSizes. The child node types and the commands it offers depend on whether it sits
 * below a FiltersNode or an AttributesNode.
 */
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// GetAbstractWebForm resolves the two ControlDef ids declared here through
	/// GetControlNameFromId. The group control is named after the internal name, and the responsive
	/// table gets the MainGroupResponsiveTable_ prefix.
	/// </summary>
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons),
		InternalNameDescription = "ControlName",
		InternalNameVisible = true, CaptionProperties = "Caption")]
    [ControlDef("GroupControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Column, "{InternalName}", true)]
    [ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Column, "MainGroupResponsiveTable_{InternalName}", true)]
    public class GroupNode: BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
        [NodePropertyDefinition]
        [Description("Title")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.None)]
        [Description("Class")]
        [DefaultValue("Group_Tabular")]
        [Category("Appearance")]
        public ClassType Theme
        {
            // Read through GetClassType rather than GetPropertyValue. Both renderers allow for a
            // null result and emit an empty class string in that case.
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get {
                return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

        /// <summary>
        /// Only ResponsiveSizes has a visibility resolver. It is shown only when the root
        /// WebFormNode uses the Default generator. Any other property name throws, so a resolver
        /// attribute with no handler here surfaces as an error naming the property and this node's
        /// Path.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
                return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default;
            else
                throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        /// <summary>
        /// Returns true only when a non-null value was produced, so a missing InternalName means no
        /// default caption.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            string internalName;
            switch (propertyName)
            {
                case "Caption":
                    if ((internalName = properties.GetPropertyValue<string>("InternalName")) != null)
                        value = Regex.Replace(internalName, "([a-z])([A-Z])", "$1 $2");
                    else
                        value = null;
                    break;
                case "ResponsiveSizes":
                    // The default sizes come from the same helper used for attributes sections.
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            return (value != null);
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #region IDesignerTreeNode

        /// <summary>
        /// Falls back to the base caption when Caption is null or empty, so an untitled group still
        /// shows a label in the tree.
        /// </summary>
        public override string InternalCaption
        {
            get {
                if (string.IsNullOrEmpty(Caption))
                {
                    return base.InternalCaption;
                }
                return Caption;
            }
        }

        #endregion

        #region IGetWebForm
        /// <summary>
        /// Opens the group with the internal name, the theme text and the caption. The helper then
        /// appends the section's attributes into the same builder through ref, and the group is
        /// closed last so that the attributes end up inside it.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGroup(InternalName, Theme != null ? Theme.ToString() : string.Empty, Caption));
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGroup());
            return sb.ToString();
        }
        #endregion

        #region IAbstractWebFormGenerator
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // The group is named from the GroupControl id rather than from InternalName directly.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(((BaseDesignerNode)this).GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : string.Empty, Caption));

            // The attributes are placed in a responsive table named from the second ControlDef id
            // and sized by ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());
            return sb.ToString();
        }
        #endregion


        #region ISupportChildren

        /// <summary>
        /// The FiltersNode check runs first, so a group with both kinds of ancestor gets only the
        /// filter-level set: variables, actions, action groups and text blocks. Under an
        /// AttributesNode, attribute nodes are added on top of the general content types.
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
                // SDT variables are offered only when the group lies inside an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }
            // Nested groups, columns, tabs and line separators are allowed in every context.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        #endregion

        #region IGetCommands

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // The add-grid, add-attributes, SDT and multiple-selection commands are offered only
            // outside attributes and filters sections. Inside either, the sequence is empty.
            if (!this.IsInsideParentType<AttributesNode>() && !this.IsInsideParentType<FiltersNode>())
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
    }
}
