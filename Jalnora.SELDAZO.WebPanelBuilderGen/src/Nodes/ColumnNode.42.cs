/*
 * Designer node for a layout column whose output and editable properties depend on the root
 * WebFormNode's WebFormGenerator setting. IsVisibleProperty shows Height, Width, Align and
 * VerticalAlign only when the generator is not AbstractWebForm, and shows ResponsiveSizes only
 * when it is. GetWebForm renders a cell from the first group of properties, while
 * GetAbstractWebForm renders responsive attributes from ResponsiveSizes. Allowed child types and
 * offered commands are narrowed when the column sits inside a FiltersNode. Property values are
 * read and written through GetPropertyValue and SetPropertyValue, keyed by the property's name
 * string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{	
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.VISIBLE, "ColumnContainerTable_{InternalName}", true)]
	public class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		public override string InternalCaption
		{
			// Falls back to the base caption when InternalName is null or empty, so an unnamed
			// column still shows a caption.
			get { return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}

		/// <summary>
		/// ResponsiveSizes is the only property here with a default value resolver, which is why
		/// GetDefaultValue handles just this name; the key string must match the case labels below.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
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
		/// Height and Width are free-form strings checked by MeasureValidResolver, with an empty
		/// string as the default.
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)), BaseDesignerNodeVisibleResolver("OnParentChange"), DefaultValue(""), Category("Size")]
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
		
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{				
				case "Height":
				case "Width":
				case "Align":
				case "VerticalAlign":
					// Assumes the root element is a WebFormNode; with another root type the
					// as-cast gives null and this line throws.
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractWebForm);
				case "ResponsiveSizes":
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractWebForm);
				default:
					// Any property that is given a visibility resolver needs a case here, because
					// unknown names throw instead of defaulting to visible.
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Gets the default value for a property.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="properties">The properties.</param>
		/// <param name="value">The default value.</param>
		/// <returns>True if a value is found, false otherwise.</returns>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{	
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			
			// Returns false when the helper yields null, so a null default counts as no value
			// found.
			return (value != null);			
		}
		
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			
			// Enum.GetName passes the member names as strings, and gives null for a value that is
			// not a defined member.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align), Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign), Width, Height));				
			
			// The attributes must be written between BeginCell and EndCell so that they land
			// inside the cell; reordering these calls would break the markup.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
							
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());				
			
			return sb.ToString();			
		}

		/// <summary>
		/// Builds the HTML
		/// </summary>
		/// <param name="webFormPart">The part thas is being generated/compiled</param> 
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// Resolves the control id "ColumnContainerTable" that the class-level ControlDef
			// declares with the pattern ColumnContainerTable_{InternalName}. The name is added to
			// the root's NonDeletableTables before the attributes are generated.
			string tableName = (string)GetControlNameFromId("ColumnContainerTable");  
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableName);
						
			WebFormHelper.GenerateResponsiveAttributesInFormSection(tableName, ResponsiveSizes, this, ref sb, webFormPart);

			return sb.ToString();
				
		}
		
		/// <summary>
		/// The FiltersNode check takes precedence over the AttributesNode check. Inside filters,
		/// four types are allowed plus the four common ones at the end. Elsewhere, four more are
		/// allowed only inside an AttributesNode, fourteen are always allowed, and SDTVariableNode
		/// is allowed only inside an SDT.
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
				if (this.IsInsideSDT ())
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These four container types are yielded on every path.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}
		

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Inside a FiltersNode the sequence is empty, so no add commands are offered there.
			if (!this.IsInsideParentType<FiltersNode> ())
			{
				yield return new CommandAddGridFromTransaction ();
				yield return new CommandAddGridFromDataProvider ();
				yield return new CommandAddGridFromSDT ();
				yield return new CommandAddAttributesFromTransaction ();
				yield return new CommandAddAttributesFromDataProvider ();
				yield return new CommandAddAttributesFromSDT ();
				yield return new CommandAddSDT ();
				yield return new CommandAddMultipleSelection ();
			}			
		}

		public override int GetHelpPageId()
		{
			// Fixed help page id, returned regardless of the node's context.
			return 19990;
		}	
	}
}
