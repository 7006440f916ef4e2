/*
 * Defines a designer node that places its child ColumnNode entries side by side in a single table
 * row and renders them as web-form markup. GetWebForm emits a fixed table sized by CellSpacing and
 * CellPadding. GetAbstractWebForm emits a responsive table sized by ResponsiveSizes, with one cell
 * per child. IsVisibleProperty reads the root WebFormNode's generator setting so that only the
 * sizing properties for the active generator are shown. GetRowsCells reports the children's
 * internal names as a one-row grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Windows.Forms;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common;
using LanviRa.Resources;
using Jalnora.Common.Collections;
using System.Text;
using Jalnora.Common.UIDataTransfer;
using Jalnora.Genexus.Common.Parts.DynamicForm;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common;
using LanviRa.Resources.Misc;
using Jalnora.Genexus.Common.Entities;
using LanviRa.Resources.Wizard;
using LanviRa.Resources.Console;
using LanviRa.Resources.Diagnostics;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription="ControlName", CaptionProperties="InternalName")]
	[ControlDef("MainColumnsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "{InternalName}_MainColumnsTable", true)]
	public class ColumnsNode
	:
		Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode,
		Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator,
		Jalnora.SELDAZO.ObjectDesigner.Interop.IGetRowsCells,
		Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty,
		Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator

	{
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#region "Properties"
		[Category("Appearance")]
		[Description("Class")]
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.WorkWithPlusTable | BaseClassTypesEnum.WorkWithTable | BaseClassTypesEnum.Table)]
		[DefaultValue("Table")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
		{
			get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}
		#endregion

		#region "Properties"
		[NodePropertyDefinition(NotNull=true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[DefaultValue(1)]
		public int CellPadding
		{
			get { return GetPropertyValue<int>("CellPadding"); }
			set { SetPropertyValue("CellPadding", value); }
		}
		#endregion

		#region "Properties"
		[NodePropertyDefinition(NotNull=true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[DefaultValue(2)]
		public int CellSpacing
		{
			get { return GetPropertyValue<int>("CellSpacing"); }
			set { SetPropertyValue("CellSpacing", value); }
		}
		#endregion

		/// <summary>
		/// The CellSpacing/CellPadding case and the ResponsiveSizes case return opposite results,
		/// so exactly one sizing style is shown at a time. Any other property name throws
		/// WebPanelDesignerException with the name and this node's path. A new property marked with
		/// BaseDesignerNodeVisibleResolver therefore needs its own case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch(propertyName)
			{
				case "CellSpacing":
				case "CellPadding":
				{
					// The root element must be a WebFormNode; if it is not, the as cast yields
					// null and the member access throws.
					return (this.FormDesignerPart.RootElement as Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode).WebFormGenerator != Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.HTML5Layout;
				}
				case "ResponsiveSizes":
				{
					return (this.FormDesignerPart.RootElement as Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.HTML5Layout;
				}
				default:
				{
					throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
				}
			}
		}

		public override string InternalCaption
		{
			get
			{
				{
					// Falls back to the base caption when no internal name is set, so an empty
					// name never becomes an empty caption.
					if(string.IsNullOrEmpty(this.InternalName))
					{
						return base.InternalCaption;
					}
					return this.InternalName;
				}
			}
		}

		/// <summary>
		/// Always returns exactly one row, with one cell per child in Children order. For example,
		/// children named A and B give [["A","B"]], and no children give one empty row. Every child
		/// is cast to ColumnNode, so a child of any other type throws InvalidCastException.
		/// </summary>
		public string[][] GetRowsCells()
		{
			List<string> cells = new List<string>();
			string[][] rows = new string [1][];
			foreach(var column in this.Children)
			{
				cells.Add(((ColumnNode)column).InternalName);
			}
			rows[0] = cells.ToArray();
			return rows;
		}

		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sbWebFormPart = new StringBuilder();
			// A null Theme becomes an empty class string rather than failing.
			sbWebFormPart.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.InternalName,(this.Theme!=null)?this.Theme.ToString():string.Empty,this.CellSpacing,this.CellPadding));
			sbWebFormPart.Append("<TR>");
			// The helper writes the children's content in place through the ref builder, so it
			// must run after the opening <TR> and before the closing </TR>.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sbWebFormPart, webFormPart);
			sbWebFormPart.Append("</TR>");
			sbWebFormPart.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			return sbWebFormPart.ToString();
		}

		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sbWebFormPart = new StringBuilder();
			// The table name comes from the MainColumnsTable control declared on the class, whose
			// pattern "{InternalName}_MainColumnsTable" ties the generated control to this node's
			// name.
			sbWebFormPart.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainColumnsTable"), (this.Theme!=null)?this.Theme.ToString():string.Empty));
			sbWebFormPart.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			// Each child gets its own cell, and its markup comes from its own GetAbstractWebForm.
			// Every child must be a ColumnNode or the cast throws.
			foreach(var column in this.Children)
			{
				sbWebFormPart.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sbWebFormPart.Append(((ColumnNode)column).GetAbstractWebForm(webFormPart));
				sbWebFormPart.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			}
			// Row and table are closed in the reverse order of opening so that the markup nests
			// correctly.
			sbWebFormPart.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sbWebFormPart.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			return sbWebFormPart.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19923;
		}
	}
}
