/*
 * ColumnNode models one column in a web panel designer tree and turns it into form markup. Its
 * settings are kept in the node's property bag through GetPropertyValue and SetPropertyValue. The
 * root WebFormNode's generator decides which settings the designer shows. When the generator is
 * BootstrapResponsive, only ResponsiveSizes is shown and GetAbstractWebForm emits responsive
 * markup. Otherwise Width, Height, Align and VerticalAlign are shown and GetWebForm wraps the
 * column's content in a cell. The child types and commands offered depend on whether the column
 * sits inside a filters, attributes or SDT context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebControls;
using LanviRa.Resources;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("ColumnContainerTable", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.Visible, "ColumnContainerTable_{InternalName}", true)]
    public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        #region Public Properties

        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty, so an unnamed column
        /// still shows a caption.
        /// </summary>
        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ((string.IsNullOrEmpty(InternalName)) ? base.InternalCaption : InternalName); }
        }

        /// <summary>
        /// The resolver attributes route this property's default value to GetDefaultValue and its
        /// visibility to IsVisibleProperty. Its value is read in GetAbstractWebForm to size the
        /// container table.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ResponsiveSizes", value); }
        }


        /// <summary>
        /// The value is passed to BeginCell by its enum member name. It is shown only for
        /// non-responsive generators.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
        public Align_Enum Align
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (Align_Enum) GetPropertyValue<Align_Enum>("Align"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Align", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
        public VerticalAlign_Enum VerticalAlign
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (VerticalAlign_Enum) GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("VerticalAlign", value); }
        }

        /// <summary>
        /// The empty default means no height is given to BeginCell. MeasureValidResolver validates
        /// the entered text.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Size")]
        [DefaultValueAttribute("")]
        public string Height
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Height"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Height", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Size")]
        [DefaultValueAttribute("")]
        public string Width
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Width"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Width", value); }
        }
        #endregion

        #region Overridden methods
        /// <summary>
        /// Shows Width, Height, Align and VerticalAlign only when the root form's generator is not
        /// BootstrapResponsive, and ResponsiveSizes only when it is, so the two groups never show
        /// together. Any other property name throws a WebPanelDesignerException that names the
        /// property and this node's Path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if(string.Equals(propertyName, "Width"))
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.BootstrapResponsive; 
            else if(string.Equals(propertyName, "Height"))
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.BootstrapResponsive; 
            else if(string.Equals(propertyName, "Align"))
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.BootstrapResponsive;
            else if(string.Equals(propertyName, "VerticalAlign"))
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.BootstrapResponsive;
            else if(string.Equals(propertyName, "ResponsiveSizes"))
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BootstrapResponsive;
            else throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }    
        
        /// <summary>
        /// Only ResponsiveSizes has a default, which is computed from this node by WebFormHelper.
        /// Any other property name throws. The method returns true only when the helper produced a
        /// non-null value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
			// Clearing value first means a null helper result makes the method return false.
			value = null;
			if(string.Equals(propertyName, "ResponsiveSizes")){
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            return (value != null);
        }

        /// <summary>
        /// Delegates to WebFormHelper to get the rows and cells under this column as a jagged
        /// string array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        
        /// <summary>
        /// Builds markup for the non-responsive generator: open a cell, write the attributes
        /// section, close the cell.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Enum.GetName turns Align and VerticalAlign into their member names. Width and Height
            // pass through as raw strings, empty unless the user set them.
            stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof (Align_Enum), Align), Enum.GetName(typeof (VerticalAlign_Enum), VerticalAlign), Width, Height)); 
            // Must run between BeginCell and EndCell so the generated attributes land inside the
            // cell. The builder is passed by ref so the helper appends to the same text.
            WebFormHelper.GenerateAttributesInFormSection(this, ref stringBuilder, webFormPart);
            stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
            return stringBuilder.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Resolves the name of the ColumnContainerTable control declared in the ControlDef
            // attribute on this class.
            string containerTable = this.GetControlNameFromId("ColumnContainerTable");
            WebFormNode formWebNode = FormDesignerPart.RootElement as WebFormNode;
            // Records the container table on the shared root node before the markup is generated.
            formWebNode.NonDeletableTables.Add(containerTable);
			// Emits responsive markup for the container table, keyed to this column's
			// ResponsiveSizes.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(containerTable, this.ResponsiveSizes, this, ref stringBuilder, webFormPart);
            return stringBuilder.ToString();
        }
        #endregion

        #region Supported Childs
        /// <summary>
        /// The FiltersNode check runs first. A column under a filters node gets only four leaf
        /// types and never the general list, even if an attributes node is also an ancestor.
        /// Outside filters, an AttributesNode ancestor adds attribute-level children. Fourteen
        /// general types follow, with SDTVariableNode added only inside an SDT.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
			if(IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				if(IsInsideParentType<AttributesNode>())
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
				if(CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// Every branch ends with these four layout containers, so a column can always nest
			// groups, columns, tabs and separators.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
        }
        #endregion

        #region IGetCommands Members
        /// <summary>
        /// Yields nothing under a FiltersNode ancestor. Otherwise it offers eight commands for
        /// adding grids, attributes, SDTs and multiple selection. Because this is an iterator, the
        /// check runs each time the result is enumerated.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
			if(!IsInsideParentType<FiltersNode>())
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

        #region Virtual methods
        /// <summary>
        /// Returns a fixed help page id for column nodes.
        /// </summary>
        public override int GetHelpPageId()
        {
			return 19990;
        }
        #endregion
	}
}
