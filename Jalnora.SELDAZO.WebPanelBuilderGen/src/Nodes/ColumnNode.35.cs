/*
 * Represents a layout column in the web panel designer. Its alignment, size and responsive-size
 * settings live in the node's property bag and are read and written through GetPropertyValue and
 * SetPropertyValue. Which of these settings are shown depends on whether the root WebFormNode uses
 * the ResponsiveWebPanel generator. GetWebForm wraps the column's attributes in cell markup for
 * the classic layout. GetAbstractWebForm records the column's container table on the root and
 * emits responsive attribute markup. The child node types and commands on offer change depending
 * on whether the column sits inside a FiltersNode or an AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons),
		InternalNameVisible=true, InternalNameDescription="ControlName", CaptionProperties="InternalName")]
	[ControlDef("ColumnContainerTable", ControlType_Enum.HTMLTag, ControlVisibilityType_Enum.Custom, 
		"ColumnContainerTable_{InternalName}", true)]
	public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		
		public override string InternalCaption
		{
			get 
			{ 
				// Falls back to the base caption when InternalName is null or empty, so an unnamed
				// column still gets a label.
				return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; 
			}
		}
		
		#region Properties

		#region Common Properties
		#region Responsive Sizes

		/// <summary>
		/// IsVisibleProperty shows this property only when the root uses the responsive generator,
		/// and GetDefaultValue supplies its default.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion
		#endregion

		#region Layout

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public Align_Enum Align
		{
			get { return GetPropertyValue<Align_Enum>("Align"); }
			set { SetPropertyValue("Align", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public VerticalAlign_Enum VerticalAlign
		{
			get { return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
			set { SetPropertyValue("VerticalAlign", value); }
		}

		#endregion

		#region Size

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
        [Category("Size")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
        [Category("Size")]
		public String Width
		{
			get { return GetPropertyValue<String>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		#endregion

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Align":
				case "VerticalAlign":
				case "Height":
				case "Width":
					// Align, VerticalAlign, Height and Width are shown only outside the responsive
					// generator, and ResponsiveSizes only inside it, so exactly one of the two
					// groups is visible. The cast needs the root element to be a WebFormNode,
					// because a failed `as` cast yields null and the dereference would then throw.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebPanel;
				case "ResponsiveSizes":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebPanel;
				default:
					// Any property name without a case here throws, so a new property that uses
					// the visibility resolver needs a matching case in this switch.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}
		
		/// <summary>
		/// Only ResponsiveSizes has a computed default; any other name throws.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "ResponsiveSizes")
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			
			// Reports success only when the helper produced a value, so a null default counts as
			// having no default.
			return value != null;
		}
		#endregion
		
		public string[][] GetRowsCells()
		{	
			return WebFormHelper.GetRowsCells(this);
		}

		#region IWebFormGenerator Members

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder HTML = new StringBuilder();

			// Enum.GetName turns the enum values into their member names, for example "Center",
			// before they are passed with Width and Height into the opening cell tag.
			HTML.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align), Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign), Width, Height));
			// The attribute markup is appended between the opening and closing cell, so these
			// three calls must stay in this order.
			WebFormHelper.GenerateAttributesInFormSection(this, ref HTML, webFormPart);
			HTML.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
		
			return HTML.ToString();
		}

		#endregion

		#region IAbstractGenerator Members
		
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder builder = new StringBuilder();

			// Resolves the name of the ColumnContainerTable control declared on the class, whose
			// pattern is "ColumnContainerTable_{InternalName}".
			string controlName = (string)GetControlNameFromId("ColumnContainerTable");
			
			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);
			
			// Writes the responsive attributes against that table name, using this column's
			// ResponsiveSizes.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, ResponsiveSizes, this, ref builder, webFormPart);
				
			return builder.ToString();
		}
		
		#endregion

		#region IBaseDesignerNode Members

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// The FiltersNode test runs first, so a column inside both a FiltersNode and an
			// AttributesNode gets the filter set of children.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside attributes, the field-level types are added before the general list. This
				// means VariableNode, ActionNode and ComboNode are offered only within filters or
				// attributes.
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
				// An SDT variable child is allowed only when the column lies inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These structural containers are offered in every case, including inside filters.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		#endregion

		
		#region IGetCommands Members
		
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			var thisAux = this;
			// Inside filters no commands are offered, so the sequence is empty.
			if  (!thisAux.IsInsideParentType<FiltersNode>())
			{
				yield return new Commands.CommandAddGridFromTransaction();
				yield return new Commands.CommandAddGridFromDataProvider();
				yield return new Commands.CommandAddGridFromSDT();
				yield return new Commands.CommandAddAttributesFromTransaction();
				yield return new Commands.CommandAddAttributesFromDataProvider();
				yield return new Commands.CommandAddAttributesFromSDT();
				yield return new Commands.CommandAddSDT();
				yield return new Commands.CommandAddMultipleSelection();
			}
			
			yield break;
		}

		#endregion

		#region Help
		public override int GetHelpPageId()
		{
			return 19990;
		}
		#endregion Help
	}
}
