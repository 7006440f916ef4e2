/*
 * Models a column in a web panel form designer and turns it into form markup. Which layout
 * properties the designer shows depends on the root form's generator. For the AbstractWebPanel
 * generator only ResponsiveSizes is shown, and for every other generator Width, Height, Align and
 * VerticalAlign are shown instead. GetWebForm wraps the column's content in a table cell, while
 * GetAbstractWebForm emits responsive attributes tied to a container table. The allowed child node
 * types and the add commands both depend on whether the column sits inside a filters or attributes
 * section.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Artech.Genexus.Common.Resolvers;
using System;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ColumnContainerTable", ControlType_Enum.HTML, ControlVisibilityType_Enum.DESIGN_TIME, "ColumnContainerTable_{InternalName}", true)]
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when InternalName is null or empty, so an unnamed
				// column still shows a caption.
				return ( string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName );
			}
		}

		/// <summary>
		/// The visibility resolver routes to IsVisibleProperty, and the default value resolver
		/// routes to GetDefaultValue, which is the only default this node computes.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		[NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Align_Enum Align
		{
			get { return GetPropertyValue<Align_Enum>("Align"); }
			set { SetPropertyValue("Align", value); }
		}

		[NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public VerticalAlign_Enum VerticalAlign
		{
			get { return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
			set { SetPropertyValue("VerticalAlign", value); }
		}

		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("")]
		[Category("Size")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Size")]
		[DefaultValue("")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		/// <summary>
		/// The two groups of property names are complementary. For any given generator, either the
		/// four classic layout properties are visible or ResponsiveSizes is, never both. Any other
		/// property name throws instead of returning false.
		/// </summary>
		public  bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Width" || propertyName == "Height" || propertyName == "Align" || propertyName == "VerticalAlign" )
			{
				return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractWebPanel);
			}
			else if (propertyName == "ResponsiveSizes" )
			{
				return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractWebPanel);
			}
			else
			{
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Only ResponsiveSizes has a default. If the helper yields null, the method returns false
		/// and value is left null.
		/// </summary>
		public  bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if(propertyName == "ResponsiveSizes")
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return (value != null);
			}
			else
			{
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		public  string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Classic generation emits a cell open, then the section's attributes, then a cell close.
		/// Align and VerticalAlign are passed as their enum member names, and Width and Height are
		/// passed as raw strings, which default to empty.
		/// </summary>
		public  string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), this.Align), Enum.GetName(typeof(VerticalAlign_Enum), this.VerticalAlign), this.Width, this.Height));
			WebFormHelper.GenerateAttributesInFormSection(this, ref builder, webFormPart);
			builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
			return builder.ToString();
		}

		public  string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder builder= new StringBuilder();
			// The name is resolved from the id "ColumnContainerTable", the same id declared in the
			// ControlDef attribute on the class. It is added to the root's NonDeletableTables on
			// every call before the responsive attributes are generated.
			string contentTableForNewSections = (string)GetControlNameFromId("ColumnContainerTable");
			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(contentTableForNewSections);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(contentTableForNewSections, ResponsiveSizes, this, ref builder, webFormPart);
			return builder.ToString();
		}

		/// <summary>
		/// Children inside a FiltersNode are limited to VariableNode, ActionNode, ComboNode and
		/// TextBlockNode, plus the four layout types yielded at the end. Elsewhere, an
		/// AttributesNode ancestor adds VariableNode, AttributeNode, ActionNode and ComboNode ahead
		/// of the general content types. SDTVariableNode is offered only inside an SDT.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			BaseDesignerNode parent = this;
			if (parent.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				if (parent.IsInsideParentType<AttributesNode>())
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
				if (CommonHelpers.IsInsideSDT(parent))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These four container and separator types are yielded in every branch, including
			// inside filters.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		/// <summary>
		/// Inside a FiltersNode the sequence is empty, so a filter column offers none of the grid,
		/// attribute, SDT or multiple-selection commands.
		/// </summary>
		public  IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			BaseDesignerNode target = this;
			if (!target.IsInsideParentType<FiltersNode>())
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

		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19990;
		}
	}
}
