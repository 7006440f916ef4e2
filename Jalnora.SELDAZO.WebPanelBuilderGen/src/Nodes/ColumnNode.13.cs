/*
 * Defines a designer node for one column of a web panel layout. Its alignment, size and
 * responsive-size properties are read and written by name through GetPropertyValue and
 * SetPropertyValue. Whether the root web form uses the Responsive generator decides which of those
 * properties are shown. GetWebForm wraps the column's generated attribute markup in a cell, while
 * GetAbstractWebForm registers the column's container table with the root form and emits
 * responsive markup for it. GetSupportChildsTypes and GetCommands choose the child nodes and
 * add-commands offered, and narrow both when the column sits inside a filters node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Linq;
using System.Text;
using Artech.Common.Classes;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Services;
using Artech.Common.Framework.Types;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Catalog;
using Jalnora.SELDAZO.ObjectDesigner.Catalog.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Types;
using Jalnora.SELDAZO.ObjectDesigner.UI.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner.UI.Editors;
using Jalnora.SELDAZO.ObjectDesigner.UI.Editors.UITextTypeEditors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Expressions;
using Artech.Udm.Framework.Expressions.Iterations;
using Artech.Udm.Framework.Model;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Column" , false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties="InternalName")]
	[ControlDef("ColumnContainerTable", ControlType_Enum.View, ControlVisibilityType_Enum.Invisible, "ColumnContainerTable_{InternalName}", true)]
	public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands , IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty , IGetRowsCells 
	{
		/// <summary>
		/// Shows the InternalName when it has text; a null or empty name falls back to the base
		/// caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (!string.IsNullOrEmpty(InternalName))
					return InternalName;
				else
					return base.InternalCaption;
			}
		}

		/// <summary>
		/// Both GetDefaultValue and IsVisibleProperty below handle this property by name.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Align_Enum Align
		{
			get { return GetPropertyValue<Align_Enum>("Align"); }
			set { SetPropertyValue("Align", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
		public VerticalAlign_Enum VerticalAlign
		{
			get { return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
			set { SetPropertyValue("VerticalAlign", value); }
		}

		/// <summary>
		/// Free-text measure checked by MeasureValidResolver; an empty default is passed as is to
		/// BeginCell in GetWebForm, as is Width.
		/// </summary>
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver)), BaseDesignerNodeVisibleResolver("OnParentChange"), DefaultValue(""), Category("Size")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)), BaseDesignerNodeVisibleResolver("OnParentChange"), DefaultValue(""), Category("Size")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		/// <summary>
		/// Align, VerticalAlign, Height and Width are visible only when the root form's generator
		/// is not Responsive, and ResponsiveSizes only when it is, so the two groups never show
		/// together. Any other property name throws instead of returning false.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Align" || propertyName == "VerticalAlign" || propertyName == "Height" || propertyName == "Width")
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator!=WebFormGenerators_Enum.Responsive;
			if (propertyName == "ResponsiveSizes")
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
		throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName,this.Path)); 
		}
		
		 /// <summary>
		 /// Only ResponsiveSizes has a computed default. The result is true only when the helper
		 /// returned a non-null value, so a null default reports that no value was supplied. Other
		 /// names throw.
		 /// </summary>
		 public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		 {
            if (propertyName == "ResponsiveSizes")
			{
               value=WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
		    else
		    {
			   throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName,this.Path)); 
		    }
		    return value != null;
		 }
		 
		 /// <summary>
		 /// Delegates to the shared helper, passing this node as its generator.
		 /// </summary>
		 public string[][] GetRowsCells()
		 {
			 return WebFormHelper.GetRowsCells((IWebFormGenerator)this);
		 }
		
		public string GetWebForm(WebFormPart webFormPart)
		{
            StringBuilder strWebForm = new StringBuilder();

			// The enum values are turned into their member names before reaching BeginCell; a
			// value that matches no declared member gives null there.
			strWebForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align), Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign), Width, Height));
			// Must run between BeginCell and EndCell so that the attribute markup lands inside the
			// cell; the helper appends to the same builder through the ref argument.
			WebFormHelper.GenerateAttributesInFormSection(this, ref strWebForm, webFormPart);
			strWebForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());

            return strWebForm.ToString();
        }
		
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
            StringBuilder strWebForm = new StringBuilder();
			// The id matches the ControlDef attribute on this class, whose name pattern is
			// ColumnContainerTable_{InternalName}. The resolved name is added to the root form's
			// NonDeletableTables before the responsive markup is built for that table.
			string columnContainerTable=(string)GetControlNameFromId("ColumnContainerTable");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(columnContainerTable);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(columnContainerTable, ResponsiveSizes, this, ref strWebForm, webFormPart);
            return strWebForm.ToString();
        }

        /// <summary>
        /// Inside a FiltersNode only variables, actions, action groups and text blocks are added,
        /// plus the four layout types at the end. Elsewhere the full content list is offered,
        /// preceded by attribute-level types when inside an AttributesNode. SDTVariableNode is
        /// offered only when the node lies inside an SDT.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                if (IsInsideParentType<AttributesNode>())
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
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }

            // Yielded on every branch, so groups, nested columns, tabs and separators can always
            // be added.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
		}
        
        /// <summary>
        /// A column inside a FiltersNode offers no commands. Elsewhere it offers eight commands
        /// that add grids, attributes, an SDT or a multiple selection.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (IsInsideParentType<FiltersNode>())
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

		#region IHelpIdentifier Members

		/// <summary>
		/// Fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19990;
		}
		#endregion
	}
}
