/*
 * Defines the designer node for a titled group container in a web panel, whose property values
 * live in the node's property bag. The default-value and visibility resolvers derive a caption
 * from the internal name and show ResponsiveSizes only under the classic theme generator.
 * GetWebForm and GetAbstractWebForm wrap the generated attribute section between a begin-group and
 * end-group fragment. The allowed child node types and the offered commands depend on whether the
 * group sits inside a filters section, an attributes section or an SDT.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common.CustomTypes;

using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Text.RegularExpressions;
using System.Text;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Optional, "MainGroupResponsiveTable_{InternalName}", true)]
	[ControlDef("GroupControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Optional, "{InternalName}", true)]
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{		
		#region Properties ....................................
		/// <summary>
		/// The caption is tied to InternalName, and the Caption branch of GetDefaultValue builds
		/// its default from that name.
		/// </summary>
		[Description("Title")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

        /// <summary>
        /// When no class is set, the generators below pass an empty class string rather than a null
        /// one.
        /// </summary>
        [BaseClassType(BaseClassTypesEnum.Undefined)]
        [Category("Appearance")]
        [DefaultValue("Group_Tabular")]
        [NodePropertyDefinition]
		[Description("Class")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        #endregion

        #region IWebFormGenerator, IAbstractWebFormGenerator Members

        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // Only ResponsiveSizes has a visibility rule: it is shown only when the root web form
            // node uses the ThemeClassic generator. Any other property name throws.
            if (propertyName == "ResponsiveSizes")
            {
                WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
                return (webFormNode.WebFormGenerator == WebFormGenerators_Enum.ThemeClassic);
            }
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "Caption")
            {
                // Inserts a space wherever a lowercase letter is directly followed by an uppercase
                // one, so "CustomerName" becomes the default caption "Customer Name".
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
            }
            else if (propertyName == "ResponsiveSizes")
            {
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            // Reports success only when a value was produced, so a null helper result or a null
            // InternalName counts as no default.
            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        public override string InternalCaption
        {
            // Falls back to the base caption when Caption is null or empty, so the tree never
            // shows a blank label.
            get { return string.IsNullOrEmpty(Caption) ? base.InternalCaption : Caption; }
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // The classic output names the group directly by InternalName, whereas the abstract
            // output below resolves control names by id.
            sb.Append(WebForm.BeginGroup(InternalName, Theme != null ? Theme.ToString() : "", this.Caption));
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append(WebForm.EndGroup());
            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // The ids "GroupControl" and "GroupMainTabResponsiveTable" must match the ControlDef
            // attributes on this class. The ResponsiveSizes value decides how the nested attribute
            // table is laid out.
            sb.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : "", this.Caption));
            WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndGroup());
            return sb.ToString();
        }

        #endregion

		#region .IGetCommands Members

		/// <summary>
		/// Devuelve los tipos de nodos hijos soportados por este nodo
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
            // The filters check runs first, so a group that is inside both a filters section and
            // an attributes section gets the reduced filters list. That list is variables,
            // actions, action groups and text blocks, plus the four container types at the end.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an attributes section, the field-level types are offered before the
                // general content types, so TextBlockNode is yielded a second time on that path.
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
                // SDT variables can be added only when the group is nested in an SDT, and never on
                // the filters path.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }
            // These container types are offered in every context, so groups, columns and tabs can
            // always be nested.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
		}



		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
            // Groups inside attributes or filters sections offer no generation commands. The grid
            // and attribute wizards are available only to groups in the general layout.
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
		#endregion

        #region Overrides of BaseDesignerNode

        public override int GetHelpPageId()
        {
            return 19922;
        }

        #endregion
    }
}
