/*
 * Defines the designer node for a titled group container in a web panel tree. It renders itself in
 * two ways: GetWebForm wraps the attributes-section output between group begin and end markers for
 * the classic form, and GetAbstractWebForm does the same for the responsive layout. That
 * responsive version uses control names built from the two ControlDef ids. Property values live in
 * the base node's property bag. Defaults and visibility are answered by GetDefaultValue and
 * IsVisibleProperty. Which child types and commands are offered depends on whether the group sits
 * inside a filters node or an attributes node.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// GetAbstractWebForm passes the two ControlDef ids to GetControlNameFromId, and their name
    /// patterns carry an {InternalName} placeholder.
    /// </summary>
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.TabularGenerator, ControlVisibilityType_Enum.AddChildVisible, "MainGroupResponsiveTable_{InternalName}", true)]
	[ControlDef("GroupControl", ControlType_Enum.TabularGenerator, ControlVisibilityType_Enum.AddChildVisible, "{InternalName}", true)]
    public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// When Caption is empty, InternalCaption falls back to the base caption. GetDefaultValue
        /// builds the default from InternalName.
        /// </summary>
        [NodePropertyDefinition()]
		[Description("Title")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        [Category("Appearance")]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.Panel)]
		[NodePropertyDefinition()]
		[DefaultValue("Group_Tabular")]
        public ClassType Theme
        {
            // Theme is read through GetClassType and can be null, which both generators turn into
            // an empty class string.
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
        #region INodeIsVisibleProperty Members

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // ResponsiveSizes is shown only when the root web form uses automatically arranged
            // controls.
            if (propertyName == "ResponsiveSizes")
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AutomaticallyArrangedControls;

            // Any other property name that reaches here throws, and the message carries the
            // property name and this node's path.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        #endregion

        #region INodeGetDefaultValue Members

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            if (propertyName == "ResponsiveSizes")
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            else if (propertyName == "Caption")
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
            else
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));

            // Returns false when the resolved value is null, for example when the responsive-sizes
            // helper produces none.
            return value != null;
        }

        #endregion

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        public override string InternalCaption
        {
            get { return string.IsNullOrEmpty(Caption) ? base.InternalCaption : Caption; }
        }

        #region IWebFormGenerator Members

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGroup(InternalName, (this.Theme != null) ? this.Theme.ToString() : String.Empty, Caption));
            // The builder is passed by ref so that the helper appends the children's markup
            // between the begin and end markers.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGroup());

            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // The outer group control and the inner responsive table get distinct names from the
            // two ControlDef ids. The table is laid out according to ResponsiveSizes.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), (this.Theme != null) ? this.Theme.ToString() : String.Empty, Caption));
            WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), this.ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());

            return sb.ToString();
        }

        #endregion

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Inside a filters node, only variables, actions, action groups and text blocks are
            // offered, plus the four container types added at the end.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an attributes node, attribute-level children are offered before the
                // general list of page elements.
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

                // SDTVariableNode is offered only when this group lies within an SDT context.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }

            // These four types are yielded in every case, so a group can always hold nested
            // groups, columns, tabs and separators.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // A group inside an attributes node or a filters node offers no commands. Elsewhere it
            // offers the eight grid, attribute and SDT generation commands below.
            if (this.IsInsideParentType<AttributesNode>())
                yield break;
            if (this.IsInsideParentType<FiltersNode>())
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

		public override int GetHelpPageId()
		{
			return 19922;
		}
    }
}
