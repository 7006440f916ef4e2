/*
 * Models a designer node for one column of a web panel layout, which holds child controls and
 * turns itself into web form markup. Its visible properties depend on the root WebFormNode's
 * generator: Align, VerticalAlign, Height and Width are shown when the generator is not Original,
 * and ResponsiveSizes is shown when it is Original. GetWebForm wraps the children's markup in a
 * cell sized and aligned by those properties. GetAbstractWebForm first records the column's
 * container table name on the root node and then emits responsive markup. GetSupportChildsTypes
 * narrows the allowed children depending on whether the column sits under a FiltersNode, an
 * AttributesNode or an SDT.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef attribute declares the named control ColumnContainerTable, whose name comes
    // from the "{InternalName}" pattern; GetAbstractWebForm resolves that name through
    // GetControlNameFromId using the ControlsId constant below.
    [NodeDefinition("Column", false, "Column", InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	#region Valid children
	[ChildDefinition(typeof(VariableNode), true, true)]
	[ChildDefinition(typeof(AttributeNode), true, true)]
	[ChildDefinition(typeof(SDTVariableNode), true, true)]
	[ChildDefinition(typeof(GroupNode), true, true)]
	[ChildDefinition(typeof(ColumnsNode), true, true)]
	[ChildDefinition(typeof(TabsNode), true, true)]
	[ChildDefinition(typeof(LineSeparatorNode), true, true)]
	[ChildDefinition(typeof(AttributesNode), true, true)]
	[ChildDefinition(typeof(ActionsNode), true, true)]
	[ChildDefinition(typeof(ActionNode), true, true)]
	[ChildDefinition(typeof(ActionGroupNode), true, true)]
	[ChildDefinition(typeof(ImageNode), true, true)]
	[ChildDefinition(typeof(TextBlockNode), true, true)]
    [ChildDefinition(typeof(GridNode), true, true)]
	[ChildDefinition(typeof(FreeStyleGridNode), true, true)]
    [ChildDefinition(typeof(LayoutGridNode), true, true)]
    [ChildDefinition(typeof(LayoutContentNode), true, true)]
	[ChildDefinition(typeof(MultipleSelectionNode), true, true)]
	[ChildDefinition(typeof(UserRegionNode), true, true)]
	[ChildDefinition(typeof(WebComponentNode), true, true)]
	[ChildDefinition(typeof(EmbeddedPageNode), true, true)]
	[ChildDefinition(typeof(QueryViewerNode), true, true)]
	[ChildDefinition(typeof(WizardMainNode), false, true)]
	[ChildDefinition(typeof(CollectionViewNode), true, true)]
	#endregion
	#region Controls definition
	[ControlDef(ControlsId.ColumnContainerTable, ControlType_Enum.Normal, ControlVisibilityType_Enum.Editable, "{InternalName}", true, new String[] { "ColumnContainerTable_{InternalName}" })]
	#endregion	
	public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		public ColumnNode(BaseDesignerNode parent, ObjectDesigner.FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		// Falls back to the base caption when InternalName is null or empty, so a column with no
		// control name still shows a caption.
		public override string InternalCaption
		{
			get
			{
				return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
		}

        #region ResponsiveClasses

        // The visibility of this property is re-evaluated when the parent changes, and its default
        // is re-resolved when nodes are added or removed; the default comes from GetDefaultValue
        // below.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(BaseDesignerNode.DependencyProperties.OnParentChange)]
        [BaseDesignerNodeDefaultValueResolver(BaseDesignerNode.DependencyProperties.OnAddOrRemoveNode)]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>(nameof(ResponsiveSizes)); }
            set { SetPropertyValue(nameof(ResponsiveSizes), value); }
        }
		#endregion

		#region Enum
		// Member names are passed as strings to WebFormHelper.BeginCell through Enum.GetName, so
		// renaming a member changes the generated markup.
		public enum Align_Enum
		{
            Left,
            Center,
            Right
        }
        public enum VerticalAlign_Enum
        {
            BaseLine,
            Bottom,
            Middle,
            Top 
        }
		#endregion
		// Defaults to Left and is shown only when the root generator is not Original, which
		// IsVisibleProperty decides.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(BaseDesignerNode.DependencyProperties.OnParentChange)]
		[DefaultValue(Align_Enum.Left)]
        public Align_Enum Align
		{
			get { return GetPropertyValue<Align_Enum>(nameof(Align)); }
			set { SetPropertyValue(nameof(Align), value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(BaseDesignerNode.DependencyProperties.OnParentChange)]
        [DefaultValue(VerticalAlign_Enum.Top)]
        public VerticalAlign_Enum VerticalAlign
		{
			get { return GetPropertyValue<VerticalAlign_Enum>(nameof(VerticalAlign)); }
			set { SetPropertyValue(nameof(VerticalAlign), value); }
		}
		// Held as free text and checked by MeasureValidResolver; the empty default is passed
		// unchanged to BeginCell.
		[BaseDesignerNodeVisibleResolver(BaseDesignerNode.DependencyProperties.OnParentChange)]
        [Category("Size")]
        [DefaultValue("")]
        [NodePropertyDefinition(ValidResolverType = typeof(Artech.Genexus.Common.Resolvers.MeasureValidResolver))]
		public String Height
		{
			get { return GetPropertyValue<String>(nameof(Height)); }
			set { SetPropertyValue(nameof(Height), value); }
		}
		[BaseDesignerNodeVisibleResolver(BaseDesignerNode.DependencyProperties.OnParentChange)]
        [Category("Size")]
        [DefaultValue("")]
		[NodePropertyDefinition(ValidResolverType = typeof(Artech.Genexus.Common.Resolvers.MeasureValidResolver))]
		public String Width
		{
			get { return GetPropertyValue<String>(nameof(Width)); }
			set { SetPropertyValue(nameof(Width), value); }
		}

		// The four cell-layout properties and ResponsiveSizes are visible under opposite
		// conditions, so exactly one group is shown for a given generator. Any other property name
		// throws, so a new property that carries the visible-resolver attribute needs its own case
		// here.
		public bool IsVisibleProperty(string propertyName, Artech.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case nameof(Align):
				case nameof(VerticalAlign):
				case "Height":
				case "Width":
					return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Original);					
				case nameof(ResponsiveSizes):
					return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Original);
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		// Only ResponsiveSizes has a computed default, and any other name throws. The result is
		// true only when the helper returns a non-null value.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == nameof(ResponsiveSizes))
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));			
			return value != null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		// Classic output: for example, Align Center and VerticalAlign Top pass "Center" and "Top"
		// to BeginCell together with Width and Height. The children's markup goes between
		// BeginCell and EndCell.
		public string GetWebForm(Artech.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), this.Align), Enum.GetName(typeof(VerticalAlign_Enum), this.VerticalAlign), this.Width, this.Height));
			WebFormHelper.GenerateAttributesInFormSection(this, sb, webFormPart);
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
			return sb.ToString();
		}
		// ColumnsNode calls this once for each column while it builds its Flow or Percentages
		// layout.
		public string GetAbstractWebForm(Artech.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

            string controlNameColumnContainerTable = this.GetControlNameFromId(ControlsId.ColumnContainerTable);
			WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
			// The container table name is added to the root's NonDeletableTables before any markup
			// is produced, and this happens every time the method runs.
			webFormNode.NonDeletableTables.Add(controlNameColumnContainerTable);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(controlNameColumnContainerTable, ResponsiveSizes, this, ref sb, webFormPart);
			return sb.ToString();
		}
		// The FiltersNode check comes first, so a column under both a FiltersNode and an
		// AttributesNode gets only the four filter types. Outside filters, a column under an
		// AttributesNode also gets VariableNode, AttributeNode, ActionNode and ActionGroupNode,
		// and every column gets the fourteen general types. SDTVariableNode is added only inside
		// an SDT.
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
				if (SDTHandlingHelper.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}
			// These four container types are yielded in every context, including inside filters.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		#region WebSymbols Id

		// The constant must equal the id given in the ControlDef attribute on the class, or
		// GetControlNameFromId will not find the control.
		internal static class ControlsId
		{
			public const string ColumnContainerTable = "ColumnContainerTable";
		}
		#endregion
		public override int GetHelpPageId()
		{
			return 19990;
		}
	}
}
