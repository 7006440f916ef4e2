/*
 * Defines a column node in the web form designer tree, whose properties are read and written by
 * name through the base node's property storage. Which properties are shown depends on the root
 * WebFormNode's generator: the WebPanel generator shows only ResponsiveSizes, while any other
 * generator shows Align, VerticalAlign, Width and Height instead. GetWebForm wraps the column's
 * attribute output in a cell. GetAbstractWebForm first registers the column's container table as
 * non-deletable on the root node, then emits responsive attributes for that table. Allowed child
 * types and the offered commands both narrow when the column sits inside a FiltersNode or
 * AttributesNode ancestor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using LanviRa.Resources;

using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common;
using Jalnora.Core.UI;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Forms;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.TypeEditors;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.TypesAdaptors;
using ImageHelper = Jalnora.SELDAZO.ObjectDesigner.Interop.ImageHelper;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef id "ColumnContainerTable" is the one GetAbstractWebForm resolves, using the
	/// name pattern ColumnContainerTable_{InternalName}.
	/// </summary>
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnContainerTable", ControlType_Enum.HtmlTable, ControlVisibilityType_Enum.None, "ColumnContainerTable_{InternalName}", true)] 
	public class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Properties

		public override string InternalCaption
		{
			// Falls back to the base caption while InternalName is null or empty, so a freshly
			// added column still shows a caption.
			get { 
				return (string.IsNullOrEmpty((string)InternalName)) ? base.InternalCaption : InternalName; 
			}
		}

		/// <summary>
		/// The visibility resolver is tied to parent changes and the default resolver to adding or
		/// removing nodes, so both are re-evaluated when the tree shape changes.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]			
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}	

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public Align_Enum Align
		{
			get { return GetPropertyValue<Align_Enum>("Align"); }
			set { SetPropertyValue("Align", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public VerticalAlign_Enum VerticalAlign
		{
			get { return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
			set { SetPropertyValue("VerticalAlign", value); }
		}

		/// <summary>
		/// Width and Height are free-form strings checked by MeasureValidResolver and default to
		/// empty.
		/// </summary>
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
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}
			
		#endregion
	
		#region IWebFormGenerator Members
		/// <summary>
		/// Every property registered with a visibility resolver must have a case here, or the
		/// designer gets an exception naming the property and this node's path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Width":
				case "Height":
				case "VerticalAlign":
				case "Align":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebPanel;
				case "ResponsiveSizes":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator==WebFormGenerators_Enum.WebPanel;
				default: 
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Only ResponsiveSizes has a computed default, taken from the helper that derives it for
		/// an attributes section.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			// A null from the helper reports that no default exists, rather than supplying null as
			// the default.
			return value != null;
			}	
		public string[][] GetRowsCells()
		{
			return (string[][])WebFormHelper.GetRowsCells((object)this);
		}

		/// <summary>
		/// The Align and VerticalAlign enum values are passed as their names, together with Width
		/// and Height unchanged, to open the cell. The attributes section is then appended inside
		/// that cell before it is closed.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder generatedCode = new StringBuilder();
			generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), this.Align),
													   		 Enum.GetName(typeof(VerticalAlign_Enum), this.VerticalAlign),
					    							   		 this.Width,
													   		 this.Height));
			WebFormHelper.GenerateAttributesInFormSection((object)this, ref generatedCode, (object)webFormPart);
			generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
			return generatedCode.ToString();
		}

		/// <summary>
		/// Registering the container table as non-deletable comes before generation, so the table
		/// stays protected even though only responsive attributes are emitted for it.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder generatedCode = new StringBuilder();
			string containerWebTableName = (string)this.GetControlNameFromId("ColumnContainerTable");
			((this.FormDesignerPart.RootElement) as WebFormNode).NonDeletableTables.Add(containerWebTableName);
			WebFormHelper.GenerateResponsiveAttributesInFormSection((object)containerWebTableName,(object)ResponsiveSizes, this,ref generatedCode, (object)webFormPart);
			return generatedCode.ToString();
		}

		/// <summary>
		/// Inside a FiltersNode, only variables, actions, combos and text blocks are offered, plus
		/// the four container types at the end.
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
				// Columns under an AttributesNode also accept attribute-level children, including
				// AttributeNode, ahead of the general list.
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
				// SDT variables are offered only when the column is inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These four structural types are offered in every case, including inside filters.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}
	
		/// <summary>
		/// Inside a FiltersNode no commands are offered; everywhere else the same eight
		/// add-commands are returned in this fixed order.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{	
			if (!this.IsInsideParentType<FiltersNode>())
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
		
		#endregion
	}
}
