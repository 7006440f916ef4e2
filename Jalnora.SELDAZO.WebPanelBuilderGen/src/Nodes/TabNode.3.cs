/*
 * Defines the designer node for one tab of a web panel form. It keeps a title and responsive sizes
 * in the node's property bag. It answers the designer's questions about which properties are
 * visible, what their defaults are and which child node types may be added, and it turns the tab's
 * content into form text. There are two generation paths, a plain one and an abstract one, and
 * ResponsiveSizes is read only by the abstract path. Both paths hand the text building to
 * WebFormHelper.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Core.PropertiesFramework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The tab registers two generated controls, the tab control itself and a responsive table;
	/// GetAbstractWebForm looks up the second one's name again by its id.
	/// </summary>
	[ControlDef(StandardControlId.TabControl, ControlType_Enum.XControl, ControlVisibilityType_Enum.NoControlWrapInHtml, "{InternalName}", true, "{InternalName}_TabControl")]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.XControl, ControlVisibilityType_Enum.NoControlWrapInHtml, "MaintabResponsiveTable_{InternalName}", true)]
	[NodeDefinition("Tab",
		false,
		"Tab",
		InternalNameVisible = false,
		CaptionProperties = "Description")]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {

		/// <summary>
		/// Kept in the property bag; its default comes from GetDefaultValue, which falls back to
		/// InternalName.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[System.ComponentModel.Description("Title")]
		public string Description
        {
			set { SetPropertyValue<string>("Description", value); }
			get { return GetPropertyValue<string>("Description"); }
		}

		/// <summary>
		/// Its default is resolved again when nodes are added or removed, and its visibility when
		/// the parent changes; both resolvers end up in the methods below.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            set { SetPropertyValue<ResponsiveSizes>("ResponsiveSizes", value); }
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
        }

		/// <summary>
		/// Only ResponsiveSizes has a visibility rule; any other property name throws a designer
		/// exception naming the property and this node's path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			
			if (propertyName == "ResponsiveSizes")
			{
                // Shown only when the root form uses the abstract generator, matching the fact
                // that only GetAbstractWebForm reads it.
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
			}
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Returns true when value holds a usable default; unknown property names throw instead of
		/// returning false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "ResponsiveSizes")
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				// A null result from the helper reports that there is no default.
				return (value != null);
			}
			if (propertyName == "Description")
			{
				// Reads InternalName from the bag passed in rather than from this node.
				value = properties.GetPropertyValue<string>("InternalName");
				return true;
			}
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}


		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder webFormText = new StringBuilder();
            WebFormHelper.GenerateAttributesInFormSection(this, webFormText, webFormPart);

            return webFormText.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder webFormText = new StringBuilder();
            // Wraps the content in the responsive table control declared on the class, sized by
            // this tab's ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"), this.ResponsiveSizes, this, ref webFormText, webFormPart);
            return webFormText.ToString();

        }

		/// <summary>
		/// Child types depend on the enclosing section. Inside a filters section only variables,
		/// actions, action groups and text blocks are allowed. Inside an attributes section,
		/// field-level types are added ahead of the general list. The four layout types at the end
		/// are offered in every case.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			//No puede ir un tab adentro de otro tab... No tiene sentido.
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
				// SDT variables are offered only when this tab sits inside an SDT.
				if (SDTHandlingHelper.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public override string InternalCaption
		{
			get
			{
				// A null or empty Description falls back to the base caption, so an untitled tab
				// still shows a caption.
				return string.IsNullOrEmpty(this.Description) ? base.InternalCaption : this.Description;
			}
		}

        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
