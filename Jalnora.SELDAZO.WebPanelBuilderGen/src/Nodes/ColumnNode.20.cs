/*
 * Defines a designer node for one column of a web panel layout. It holds the column's alignment,
 * size and responsive-size properties, and it emits form markup in two modes. The root web form's
 * generator decides which of these properties the designer shows: the DVelop generator shows
 * ResponsiveSizes, and any other generator shows alignment and size. GetWebForm wraps the column's
 * attribute content in a cell, while GetAbstractWebForm registers the column's container table as
 * non-deletable and then emits responsive attributes. The child node types allowed and the
 * commands offered depend on whether the column sits inside a filters section or an attributes
 * section.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnContainerTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Designer_only, "ColumnContainerTable_{InternalName}", true)]
    public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{

		public override string InternalCaption
		{
			// When no internal name is set, this falls back to the base caption so that unnamed
			// columns still show a label.
			get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : (string)InternalName; }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes { get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); } set { SetPropertyValue("ResponsiveSizes", value); } }
		
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Align_Enum Align { get { return GetPropertyValue<Align_Enum>("Align"); } set { SetPropertyValue("Align", value); } }
		
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        public VerticalAlign_Enum VerticalAlign { get { return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); } set { SetPropertyValue("VerticalAlign", value); } }
		
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[Category("Size")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Height { get { return GetPropertyValue<string>("Height"); } set { SetPropertyValue("Height", value); } }
		
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[Category("Size")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Width { get { return GetPropertyValue<string>("Width"); } set { SetPropertyValue("Width", value); } }
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Align":
				case "VerticalAlign":
				case "Width":
				case "Height":
					// These four layout properties are hidden under the DVelop generator, which is
					// the opposite of ResponsiveSizes below. For these five properties, exactly
					// one of the two sets is visible. The root element must be a WebFormNode,
					// because the cast yields null for any other type and the member access then
					// throws.
					return (((this.FormDesignerPart.RootElement as WebFormNode)).WebFormGenerator != WebFormGenerators_Enum.DVelop);
				case "ResponsiveSizes":
    	            return (((this.FormDesignerPart.RootElement as WebFormNode)).WebFormGenerator == WebFormGenerators_Enum.DVelop);
				default:
					// Property names without a case here throw instead of defaulting to visible,
					// so every property that uses this resolver needs a case.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
					// As with visibility, names without a case throw, so each property tagged with
					// a default resolver must be handled here.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            // The method reports success only when the helper produced a non-null value, so a null
            // result means no default is applied.
            return value != null;
        }

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder webForm = new StringBuilder();
            {
                webForm = new StringBuilder();
                // The enum values are passed to the cell helper as their member names, for example
                // "Align" values become their declared names. Width and Height pass through as raw
                // measure strings, which may be empty.
                webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), this.Align), Enum.GetName(typeof(VerticalAlign_Enum), this.VerticalAlign), this.Width, this.Height));
                // The attribute content is appended into the same builder between BeginCell and
                // EndCell, so the cell encloses everything this column contains.
                WebFormHelper.GenerateAttributesInFormSection(this, ref webForm, webFormPart);
                webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
                return webForm.ToString();
            }
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder webForm = new StringBuilder();
            {
                // The name comes from the ColumnContainerTable control definition, whose pattern
                // appends this node's internal name.
                string controlName = this.GetControlNameFromId("ColumnContainerTable");
                (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);
                WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, this.ResponsiveSizes, this, ref webForm,
                    webFormPart);
                return webForm.ToString();
            }
        }
		
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Inside a filters section, the children are limited to variables, actions, action
			// groups and text blocks, plus the layout containers that are yielded at the end.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes section, field-level nodes are offered in addition to the
				// general content list below.
				if (this.IsInsideParentType<AttributesNode>())
				{
					yield return typeof(VariableNode);
					yield return typeof(AttributeNode);
					yield return typeof(ActionNode);
					yield return typeof(ActionGroupNode);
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
				// SDT variable nodes are offered only when the column lies inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}
			// These layout containers are yielded in every branch, so a column can always nest
			// groups, columns, tabs and separators.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}
		
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Inside a filters section no commands are offered; elsewhere the grid, attribute, SDT
			// and multiple-selection commands are returned in this order.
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
			return 19990;
		}
	}
}
