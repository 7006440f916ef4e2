/*
 * Describes a column in a web panel layout and produces its form markup in two forms. The first is
 * an abstract responsive section whose container table is registered as non-deletable. The second
 * is a classic table cell wrapping the column's attributes. Which properties show depends on the
 * root WebFormNode's generator: ResponsiveSizes appears only under Construct, and Align,
 * VerticalAlign, Height and Width appear under any other generator. Allowed child types and
 * offered commands narrow when the column sits inside a FiltersNode. Every member that touches the
 * root assumes it is a WebFormNode.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using Jalnora.Udm.Framework;
using Jalnora.Common.Helpers;
using Jalnora.Common.Framework;
using Jalnora.Common.Properties;
using Jalnora.GXplorer.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Behavior, "ColumnContainerTable_{InternalName}", true)]
	public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed column
		/// still shows a label.
		/// </summary>
		public override string InternalCaption
		{
			get { return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName; }
		}

        #region Properties

        #region Common Properties

        /// <summary>
        /// Visible only when the root generator is Construct. Its default comes from
        /// GetDefaultValue, which the class answers only for this property name.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes { get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); } set { SetPropertyValue("ResponsiveSizes", value); } }

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Align_Enum Align { get { return GetPropertyValue<Align_Enum>("Align"); } set { SetPropertyValue("Align", value); } }

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public VerticalAlign_Enum VerticalAlign { get { return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); } set { SetPropertyValue("VerticalAlign", value); } }

		/// <summary>
		/// Height and Width take measure strings checked by MeasureValidResolver and default to
		/// empty. They are visible only when the generator is not Construct.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[Category("Size")]
		[DefaultValue("")]
		public string Height { get { return GetPropertyValue<string>("Height"); } set { SetPropertyValue("Height", value); } }
		
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Size")]
		[DefaultValue("")]
        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        public string Width { get { return GetPropertyValue<string>("Width"); } set { SetPropertyValue("Width", value); } }
		#endregion

		#endregion

		#region IGetCommands Members
		/// <summary>
		/// Being an iterator, this body runs only when enumerated. A column inside a FiltersNode
		/// yields no commands, and any other column yields the same eight commands in this fixed
		/// order.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if(this.IsInsideParentType<FiltersNode>())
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

        #region IAbstractWebFormGenerator Members
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sbAbstractWebForm = new StringBuilder();
            string tableAssignedToControl;

            // The id matches the ControlDef declared on the class, whose name template is
            // "ColumnContainerTable_{InternalName}".
            tableAssignedToControl = this.GetControlNameFromId("ColumnContainerTable");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableAssignedToControl);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(tableAssignedToControl, this.ResponsiveSizes, this, ref sbAbstractWebForm, webFormPart);

            return sbAbstractWebForm.ToString();
        }
        #endregion

        #region IWebFormWorkPanel

        public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sbWebForm=null;
			#region Treatment of attributes for current control
			sbWebForm = new StringBuilder();
            // Alignment enums are passed by name. Opening the cell before the attributes and
            // closing it after them keeps the generated attributes inside this one cell.
            sbWebForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align), Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign), Width, Height));

			WebFormHelper.GenerateAttributesInFormSection(this, ref sbWebForm, webFormPart);
			#endregion
			sbWebForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
			return sbWebForm.ToString();
		}
		#endregion
        /// <summary>
        /// Checks are ordered: a FiltersNode ancestor wins over an AttributesNode one. For example,
        /// a column under filters allows only Variable, Action, Combo and TextBlock plus the four
        /// shared container types below, eight in all.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an AttributesNode, field-level children are offered in addition to, not
                // instead of, the general list that follows.
                if (this.IsInsideParentType<AttributesNode>())
                {
                    yield return typeof(VariableNode);
                    yield return typeof(AttributeNode);
                    yield return typeof(ActionNode);
                    yield return typeof(ComboNode);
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
                // SDTVariableNode is offered only when the column is nested within an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            // These four structural types are yielded on every path, including the filters path.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

		public override int GetHelpPageId()
		{
            return 19990;
		}


		#region INodeIsVisibleProperty Members

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
            // Any property name not listed here throws, so adding a property with a visibility
            // resolver needs a case here too.
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    // Under the Construct generator only the responsive sizes are editable.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Construct;
                case "Align":
                case "VerticalAlign":
                case "Height":
                case "Width":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Construct;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

		#endregion

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Only ResponsiveSizes has a computed default. Any other name throws, and false is
            // returned when the helper yields null.
            switch(propertyName)
            {
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    return value != null;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Row and cell layout is computed entirely by WebFormHelper from this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
    }
}
