/*
 * Defines a designer node that lays out its ColumnNode children side by side in a single table
 * row. Which properties are shown depends on the root WebFormNode's generator: responsive forms
 * show ResponsiveSizes, and all others show CellPadding and CellSpacing. GetWebForm emits a
 * classic table whose row content comes from WebFormHelper. GetAbstractWebForm builds a responsive
 * table with one cell per child column, filled by that child's own abstract output. GetRowsCells
 * reports the same layout as a single row of child names.
 */
using Jalnora.Core.UI;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using LanviRa.Utils.Exceptions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition(Icon = typeof(Icons), IconName = "Columns",
						 CaptionProperties = new string[] { "InternalName" },
						 InternalNameVisible = true,
						 InternalNameDescription = "ControlName", critical = false)]
	[IconDef(Icon = typeof(Icons), IconName = "Columns")]
	[ControlDef(Name = "MainColumnsTable",
				ControlType = ControlType_Enum.OtherControl,
				ControlVisibility = ControlVisibilityType_Enum.NONPRIMITIVE,
				IDName = "{InternalName}_MainColumnsTable")]

	public class ColumnsNode : BaseDesignerNode, IWebFormGenerator, IGetRowsCells, INodeIsVisibleProperty, IAbstractWebFormGenerator
	{

		// The resolver routes visibility of this property to IsVisibleProperty, which shows it
		// only for responsive forms.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		[DefaultValue("Table")]
		[BaseClassType(BaseClassTypesEnum.WebPanel)]
		[System.ComponentModel.Description("Class")]
		[Category("Appearance")]
		[NodePropertyDefinition()]
		public ClassType Theme
		{
			// Read through GetClassType rather than GetPropertyValue, unlike the other properties
			// here.
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}



		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(1)]
		[NodePropertyDefinition(NotNull = true)]
		[Category("Appearance")]
		public int CellPadding
		{
			get { return GetPropertyValue<int>("CellPadding"); }
			set { SetPropertyValue("CellPadding", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(2)]
		[NodePropertyDefinition(NotNull = true)]
		[Category("Appearance")]
		public int CellSpacing
		{
			get { return GetPropertyValue<int>("CellSpacing"); }
			set { SetPropertyValue("CellSpacing", value); }
		}

		// Only the three properties tagged with the resolver are handled, and any other name
		// throws. The root element must be a WebFormNode, because the result of the as-cast is
		// dereferenced directly.
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
				case "CellPadding":
				case "CellSpacing":
					// This is the exact negation of the ResponsiveSizes case, so a form shows
					// either the responsive sizes or padding and spacing, never both.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented,
																						propertyName, this.Path));
			}
		}

		public override string InternalCaption
		{
			// Falls back to the base caption when InternalName is null or empty.
			get { return (!String.IsNullOrEmpty(this.InternalName)) ? this.InternalName : base.InternalCaption; }
		}

		public override string ImageName
		{
			get { return "Columns"; }
		}

		// The result is always one row. For example, ColumnNode children A, B, C give
		// [["A","B","C"]]. Other child types are skipped, and with no columns the row is empty.
		public string[][] GetRowsCells()
		{
			string[][] output;
			output = new string[1][];
			var childs = new List<String>();
			foreach (ColumnNode childColumn in this.Children.OfType<ColumnNode>())
			{
				childs.Add(childColumn.InternalName);
			}
			output[0] = childs.ToArray();
			return output;
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder output = new StringBuilder();

			// A null Theme becomes an empty class string rather than failing.
			output.Append(WebForm.BeginTable(this.InternalName, this.Theme != null ? this.Theme.ToString() : string.Empty, this.CellSpacing, this.CellPadding));

			output.Append("<TR>");
			// The helper appends the row's content straight into output by ref, so it must run
			// between the opening and closing TR.
			WebFormHelper.GenerateAttributesInFormSection(this, ref output, webFormPart);
			output.Append("</TR>");

			output.Append(WebForm.EndTable());

			return output.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder output = new StringBuilder();

			// The table id comes from the MainColumnsTable control definition, whose IDName
			// pattern is {InternalName}_MainColumnsTable.
			output.Append(WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes,
									   this.GetControlNameFromId("MainColumnsTable"),
									   Theme != null ? Theme.ToString() : string.Empty));

			//Abro tanto la tabla como la row
			output.Append(WebLayoutHelper.BeginTableRow());

			// Each ColumnNode child gets its own cell, in child order. Other child types produce
			// nothing.
			foreach (ColumnNode childColumn in this.Children.OfType<ColumnNode>())
			{
				output.Append(WebLayoutHelper.BeginTableCell());

				//Hago lo mismo que en ColumnNode	
				output.Append(childColumn.GetAbstractWebForm(webFormPart));

				output.Append(WebLayoutHelper.EndTableCell());
			}

			//Cierro tanto la tabla como la row
			output.Append(WebLayoutHelper.EndTableRow());
			output.Append(WebLayoutHelper.EndTable());
			return output.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19923;
		}
	}
}
