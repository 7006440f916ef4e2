/*
 * Extends a grid designer node so that the abstract form text for its content settings gets a
 * column-visibility section when runtime column selection is allowed. The override first lets the
 * base class write its own content into the shared StringBuilder. It then asks GetHideableColumns
 * for the hideable attribute, variable and SDT variable columns. Next it walks the grid's column
 * children, appending a two-cell layout row for each hideable one: a text block with the column
 * title and a visibility variable. The class attributes declare the named events, subroutines,
 * variables and user controls tied to each grid, each name template holding an {InternalName}
 * placeholder.
 */
using Jalnora.Architecture.BL.Framework;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Objects.Properties.Controls;
using Jalnora.Architecture.Common.Objects.Properties.Types;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Types;
using Jalnora.Architecture.Language.Definition;
using Jalnora.Architecture.Language.Parser.Combination;
using Jalnora.Architecture.Language.Parser.Declaration.Property;
using Jalnora.Architecture.Language.Parser.Types;
using Jalnora.Architecture.Language.Symbol;
using Jalnora.Common.Exceptions;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Core.Forms;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CodeSourceUtil;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Entities.Part;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Services;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ConditionalFormatting;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop.EditorServices;
using Jalnora.SELDAZO.Common.PropertyEngine;
using Jalnora.SELDAZO.Common.Diagnostics;
using LanviRa.Utils;
using LanviRa.Resources;
using LanviRa.Resources.Json;
using System.Runtime.CompilerServices;
using LanviRa.Utils.Storage;
using Jalnora.Genexus.Common.Types.DeclarationCategories;
using Jalnora.Genexus.Common.Objects.Toolbox;
using Jalnora.Genexus.Common.Objects.AwesomeReport;
using Jalnora.Core.Patterns;
using Jalnora.Core.UI.Services;
using Jalnora.Architecture.Common.Types.DeclarationCategories;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Utils.Helpers;
using CodeParse = Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every control, method and variable name template below embeds {InternalName}, so two grids
    // on the same panel get distinct names as long as their InternalName values differ.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName"),
    ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "GridFiltersUC_{InternalName}", false)]
    [CodeParse.MethodDef("ExportEvent", CodeParse.MethodType_Enum.Main, CodeParse.MethodVisibilityType_Enum.Protected, "'Export_{InternalName}'", true), Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridTotal",  VariableVisibilityType_Enum.Protected, "GridTotal_{InternalName}", true), Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns",  VariableVisibilityType_Enum.Protected, "GridColumns_{InternalName}", true), Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridTotals",  VariableVisibilityType_Enum.Protected, "GridTotals_{InternalName}", true), Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn",  VariableVisibilityType_Enum.Protected, "GridColumn_{InternalName}", true), ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "GridTotalsUC_{InternalName}", false), ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false),
    CodeParse.MethodDef("SwitchToGridView", CodeParse.MethodType_Enum.Main, CodeParse.MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true), 
    VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true), 
    VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true), 
    ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}", false),
    CodeParse.MethodDef("OrderByUCClick", CodeParse.MethodType_Enum.Main, CodeParse.MethodVisibilityType_Enum.Protected, "OrderByUC_{InternalName}.OrderByChanged", true), 
    CodeParse.MethodDef("SelectColumns", CodeParse.MethodType_Enum.Main, CodeParse.MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'", true),
    ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}", false),
    CodeParse.MethodDef("OnLineActivateSubroutine", CodeParse.MethodType_Enum.Subroutine, CodeParse.MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true),
    CodeParse.MethodDef("OnLineActivateEvent", CodeParse.MethodType_Enum.Main, CodeParse.MethodVisibilityType_Enum.Protected, "{InternalName}.OnLineActivate", true),
    CodeParse.MethodDef("HideShowColumns", CodeParse.MethodType_Enum.Subroutine, CodeParse.MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'", true),
    VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true),
    VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}", true),
    VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}", true),
    ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]  
    public partial class GridNode: BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        #region Methods
        
		#region AppendGridContentSettingsAbstractForm

		// NoInlining keeps the JIT from inlining this method, so it stays a separate frame at run
		// time.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
        {
			// The base content is appended first, so the column-selection rows always follow it in
			// sb.
			base.AppendGridContentSettingsAbstractForm(webFormPart, sb);

			// With runtime column selection off, the method adds nothing beyond the base output.
			if (AllowRuntimeColumnSelection)
			{
				IEnumerable<AttributeNode> atts;
				IEnumerable<VariableNode> vars;
				IEnumerable<SDTVariableNode> sdts;
				// The three out sequences act as filters for the loop below; a column that is not
				// in the matching sequence gets no row, even if it belongs to the grid.
				GetHideableColumns(out atts, out vars, out sdts);

    			// Rows follow the order of the GridColumnsNode children, not the order of the
    			// hideable sequences. For example, with designer columns A, B, C where only C and
    			// A are hideable, A's row is written before C's.
    			foreach (BaseDesignerNode child in GetChildByType<GridColumnsNode>().Children)
                {
                    // The three type checks are separate ifs rather than else-ifs, and each uses
                    // Enumerable.Contains with default equality against its own sequence. A child
                    // therefore gets a row only when it has the matching node type and is also in
                    // that type's sequence.
                    if (child is AttributeNode && atts.Contains(child as AttributeNode))
                    {
						AttributeNode childAtt = child as AttributeNode;
						// Each row is built from paired start and end calls: one row holding two
						// cells. Every StartRow and StartCell must keep its matching End call, or
						// the cells of the next row would nest inside this one.
						sb.Append(WebLayoutHelper.StartRow());
						sb.Append(WebLayoutHelper.StartCell());
						// The first cell holds a text block named from the attribute's
						// "RunTimeSelectionTextBlock" control key, and it shows the column's
						// title.
						sb.Append(WebLayoutHelper.TextBlock(childAtt.GetControlName("RunTimeSelectionTextBlock"), null, childAtt.ColumnTitle));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.StartCell());
						// The second cell holds the attribute's "IsVisibleVariable" variable, with
						// labelPosition set to None. The title is passed as the caption, but the
						// label is suppressed, so on the form the title shows only in the text
						// block to the left.
						sb.Append(WebLayoutHelper.Variable(childAtt.GetVariableName("IsVisibleVariable"), 
							null,
							childAtt.ColumnTitle,
							null, 
							new Dictionary<string,object>() { { "labelPosition", "None" } }
                        ));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.EndRow());
                    }
                    // Variable columns get the same two-cell row. Only the control key differs
                    // here: "VarRunTimeSelectorTextBlock" instead of the attribute's key.
                    if (child is VariableNode && vars.Contains(child as VariableNode))
                    {
						VariableNode childVar = child as VariableNode;
						sb.Append(WebLayoutHelper.StartRow());
						sb.Append(WebLayoutHelper.StartCell());
						sb.Append(WebLayoutHelper.TextBlock(childVar.GetControlName("VarRunTimeSelectorTextBlock"), null, childVar.ColumnTitle));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.StartCell());
						sb.Append(WebLayoutHelper.Variable(childVar.GetVariableName("IsVisibleVariable"), 
							null, 
							childVar.ColumnTitle, 
							null,
							new Dictionary<string,object>() { { "labelPosition", "None" } }
                        ));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.EndRow());
					}
					// SDT variable columns use their own keys as well: "RunTimeSelectorTextBlock"
					// for the text block and "IsVisibleSDTVariable" for the variable. The three
					// column kinds therefore never share a generated name key.
					if (child is SDTVariableNode && sdts.Contains(child as SDTVariableNode))
					{
						SDTVariableNode sdtVar = child as SDTVariableNode;
						sb.Append(WebLayoutHelper.StartRow());
						sb.Append(WebLayoutHelper.StartCell());
						sb.Append(WebLayoutHelper.TextBlock(sdtVar.GetControlName("RunTimeSelectorTextBlock"), null, sdtVar.ColumnTitle));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.StartCell());
						// As with the other kinds, the visibility variable's label is set to None,
						// so the SDT column's title is shown once, in the text block of the first
						// cell.
						sb.Append(WebLayoutHelper.Variable(sdtVar.GetVariableName("IsVisibleSDTVariable"), 
							null, 
							sdtVar.ColumnTitle, 
							null,
							new Dictionary<string,object>() { { "labelPosition", "None" } }
                        ));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.EndRow());
					}
                }
			}
        }

		#endregion

        #endregion
    }
}
