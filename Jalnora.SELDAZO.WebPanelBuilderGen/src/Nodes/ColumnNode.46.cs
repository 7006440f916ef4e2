/*
 * Represents a single column in a web panel designer tree and turns it into form markup. Its
 * settings live in the node's property bag through GetPropertyValue and SetPropertyValue. Which
 * settings are shown depends on the generator chosen on the root WebFormNode. With the Abstract
 * generator only ResponsiveSizes is shown and GetAbstractWebForm renders the column. With any
 * other generator Align, VerticalAlign, Width and Height are shown and GetWebForm renders it. The
 * child types and commands offered also depend on whether the column sits under a FiltersNode or
 * an AttributesNode.
 */
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof (LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="ControlName", CaptionProperties="InternalName")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ColumnContainerTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.DesignTimeOnly, "ColumnContainerTable_{InternalName}", true)]
	public partial class ColumnNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetRowsCells
	{
		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed column
		/// still gets a caption; a column named "Col1" shows "Col1".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (String.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				else
				{
					return InternalName;
				}
			}
		}
		
		/// <summary>
		/// Visibility comes from IsVisibleProperty and the default from GetDefaultValue, so the
		/// property shows only when the root form uses the Abstract generator.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				this.SetPropertyValue("ResponsiveSizes", value);
			}
		}
		
		/// <summary>
		/// GetWebForm passes this to BeginCell as the enum member name, not as a number; a value
		/// that matches no member gives a null name.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		public ColumnNode.Align_Enum Align
		{
			get
			{
				return GetPropertyValue<ColumnNode.Align_Enum>("Align");
			}
			set
			{
				this.SetPropertyValue("Align", value);
			}
		}
		
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		public ColumnNode.VerticalAlign_Enum VerticalAlign
		{
			get
			{
				return GetPropertyValue<ColumnNode.VerticalAlign_Enum>("VerticalAlign");
			}
			set
			{
				this.SetPropertyValue("VerticalAlign", value);
			}
		}
		
		/// <summary>
		/// Checked by MeasureValidResolver; the empty default reaches BeginCell as an empty string
		/// when no height is set.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(ValidResolverType=typeof (Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[System.ComponentModel.Category("Size")]
		[System.ComponentModel.DefaultValue("")]
		public string Height
		{
			get
			{
				return GetPropertyValue<string>("Height");
			}
			set
			{
				this.SetPropertyValue("Height", value);
			}
		}
		
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(ValidResolverType=typeof (Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[System.ComponentModel.Category("Size")]
		[System.ComponentModel.DefaultValue("")]
		public string Width
		{
			get
			{
				return GetPropertyValue<string>("Width");
			}
			set
			{
				this.SetPropertyValue("Width", value);
			}
		}
		/// <summary>
		/// The two cases are complementary: for a given root generator, either the four layout
		/// properties or ResponsiveSizes is visible, never both. The root element must be a
		/// WebFormNode, or the cast yields null and the member access fails. Any other property
		/// name throws WebPanelDesignerException with the name and this node's Path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Align":
				case "VerticalAlign":
				case "Width":
				case "Height":
				{
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Abstract;
				}
				case "ResponsiveSizes":
				{
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Abstract;
				}
				default:
				{
					throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
				}
			}
		}
		/// <summary>
		/// Only ResponsiveSizes has a computed default, taken from the helper for attribute
		/// sections. The method returns true only when that value is non-null. Any other name
		/// throws, which is why value needs no assignment on that path.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
				{
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				}
				default:
				{
					throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
				}
			}
			return value != null;
		}
		/// <summary>
		/// Hands the row and cell layout entirely to WebFormHelper.GetRowsCells for this node.
		/// </summary>
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		
		/// <summary>
		/// The order matters: the cell is opened with alignment and size, the attribute markup is
		/// appended into the same builder by reference, and the cell is then closed, so the child
		/// content ends up inside the cell.
		/// </summary>
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sbHtml = new StringBuilder();
			sbHtml.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof (ColumnNode.Align_Enum), this.Align), Enum.GetName(typeof (ColumnNode.VerticalAlign_Enum), this.VerticalAlign), this.Width, this.Height));
			WebFormHelper.GenerateAttributesInFormSection(this, ref sbHtml, webFormPart);
			sbHtml.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
			return sbHtml.ToString();
		}
		
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sbHtml = new StringBuilder();
			string attributesSectionTable;
			// The id matches the ControlDef on this class, so the name refers to the design-time
			// container table declared there.
			attributesSectionTable = this.GetControlNameFromId("ColumnContainerTable");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(attributesSectionTable);
			// ResponsiveSizes is read here; when no value has been stored, the default from
			// GetDefaultValue presumably applies.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(attributesSectionTable, this.ResponsiveSizes, this, ref sbHtml, webFormPart);
			return sbHtml.ToString();
		}
		/// <summary>
		/// The FiltersNode check runs first, so a column under both a FiltersNode and an
		/// AttributesNode gets the filter list. Under filters it allows Variable, Action, Combo and
		/// TextBlock nodes plus the four common types at the end. Otherwise AttributesNode ancestry
		/// adds Variable, Attribute, Action and Combo ahead of the general list.
		/// </summary>
		protected override System.Collections.Generic.IEnumerable<System.Type> GetSupportChildsTypes()
		{
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof (VariableNode);
				yield return typeof (ActionNode);
				yield return typeof (ComboNode);
				yield return typeof (TextBlockNode);
			}
			else
			{
				if (this.IsInsideParentType<AttributesNode>())
				{
					yield return typeof (VariableNode);
					yield return typeof (AttributeNode);
					yield return typeof (ActionNode);
					yield return typeof (ComboNode);
				}
				yield return typeof (ActionsNode);
				yield return typeof (AttributesNode);
				yield return typeof (WebComponentNode);
				yield return typeof (EmbeddedPageNode);
				yield return typeof (ImageNode);
				yield return typeof (TextBlockNode);
				yield return typeof (GridNode);
				yield return typeof (LayoutGridNode);
				yield return typeof (LayoutContentNode);
				yield return typeof (FreeStyleGridNode);
				yield return typeof (MultipleSelectionNode);
				yield return typeof (UserRegionNode);
				yield return typeof (QueryViewerNode);
				yield return typeof (WizardMainNode);
				// SDTVariableNode is offered only when CommonHelpers reports the column lies
				// inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof (SDTVariableNode);
				}
			}
			// These four container types are yielded on every path.
			yield return typeof (GroupNode);
			yield return typeof (ColumnsNode);
			yield return typeof (TabsNode);
			yield return typeof (LineSeparatorNode);
		}
		/// <summary>
		/// Under a FiltersNode the sequence is empty. Otherwise it yields eight commands, created
		/// as new instances on each enumeration.
		/// </summary>
		public System.Collections.Generic.IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
		{
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield break;
			}
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddSDT();
			yield return new CommandAddMultipleSelection();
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
