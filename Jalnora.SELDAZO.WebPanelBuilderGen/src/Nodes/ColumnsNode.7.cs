/*
 * Defines a designer node that lays its child column nodes side by side in a single table row and
 * renders that markup for either the classic or the abstract (responsive) web form generator. The
 * root WebFormNode's generator setting decides which layout properties the designer shows: cell
 * spacing and padding for the classic path, responsive sizes for the abstract one. GetWebForm
 * emits a table with one row and hands the row content to WebFormHelper. GetAbstractWebForm
 * instead wraps each child column's own abstract output in a separate cell. GetRowsCells reports
 * the same one-row layout as a list of column names.
 */
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Layout;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDefAttribute("MainColumnsTable", ControlType_Enum.Generic, ControlVisibilityType_Enum.WebAPI, "{InternalName}_MainColumnsTable", true)]
	[NodeDefinition("Columns",false,"LanviRa.Resources.Icons, Columns"
		,typeof(LanviRa.Resources.Icons), InternalNameVisible = true
		, InternalNameDescription="ControlName", CaptionProperties="InternalName")]
	public class ColumnsNode : BaseDesignerNode, IWebFormGenerator, IGetRowsCells, INodeIsVisibleProperty, IAbstractWebFormGenerator
	{
#region IWebFormDesignerNodeEditor Members
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(1)]
		[Category("Appearance")]
		[NodePropertyDefinition(NotNull=true)]
		public int CellPadding
		{
			get { return GetPropertyValue<int>("CellPadding"); }
			set { SetPropertyValue("CellPadding", value); }
		}
		[NodePropertyDefinition(NotNull=true)]
		[DefaultValue(2)]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int CellSpacing
		{
			get { return GetPropertyValue<int>("CellSpacing"); }
			set { SetPropertyValue("CellSpacing", value); }
		}
		[DefaultValue("Table")]
		[Category("Appearance")]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.Table)]
		[NodePropertyDefinition]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, global::Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// Spacing and padding are shown only when the root form does not use the abstract
			// generator, and ResponsiveSizes only when it does, so the two sets are never visible
			// together.
			if (propertyName == "CellSpacing" || propertyName == "CellPadding")
			{
				return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract);
			}
			else if (propertyName == "ResponsiveSizes")
			{
				return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract);
			}
			// Any other property name throws, so each property that names this resolver must be
			// handled by one of the branches above.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
#endregion
#region Base class overrides
		public override string InternalCaption
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// A null or empty InternalName falls back to the base caption.
				if (string.IsNullOrEmpty(this.InternalName))
				{
					return (string)base.InternalCaption;
				}
				else
				{
					return this.InternalName;
				}
			}
		}
#endregion
		public string[][] GetRowsCells()
		{
			// Always one row; cells follow child order. With three columns named A, B and C the
			// result is {{"A","B","C"}}, and with no children the row is an empty array.
			string[][] rows = new string[1][];
			List<string> cells = new List<string>();
			// The foreach casts every child to ColumnNode, so a child of any other type raises an
			// InvalidCastException here and in GetAbstractWebForm.
			foreach (ColumnNode col in this.Children)
			{
				cells.Add(col.InternalName);
			}
			rows[0] = cells.ToArray();
			return rows;
		}
#region Generate WebForm
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// A null Theme is passed as an empty class string rather than null.
			sb.Append(WebForm.BeginTable(this.InternalName, (this.Theme != null ? this.Theme.ToString() : string.Empty), this.CellSpacing, this.CellPadding));
			sb.Append("<TR>");
			// The helper appends this node's section content directly into sb, between the opening
			// and closing row tags.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append("</TR>");
			sb.Append(WebForm.EndTable());
			return sb.ToString();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, GetControlNameFromId("MainColumnsTable"), this.Theme != null ? this.Theme.ToString() : string.Empty));
			sb.Append(WebLayoutHelper.BeginTableRow());
			// Each column gets its own cell, so n columns yield n cells inside the single row.
			foreach (ColumnNode node in this.Children)
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(node.GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			return sb.ToString();
		}
		public override int GetHelpPageId()
		{
			return 19923;
		}
#endregion

	}
}
