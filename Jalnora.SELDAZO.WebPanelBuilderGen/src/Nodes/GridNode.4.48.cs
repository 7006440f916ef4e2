/*
 * Generates source text for a grid's runtime column selection: each generator returns code for one
 * event or subroutine declared in the class attributes. The three generators return null when
 * AllowRuntimeColumnSelection is off. Each one gets the hideable attribute, variable and SDT
 * column nodes from GetHideableColumns and reads the collection and item variable names from the
 * GridColumns and GridColumn properties of the top WebFormNode. The generated HideShowColumns code
 * runs LoadAvailableColumns through PerformCall, loads and saves the column list, and then hides
 * the columns marked as not shown.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Common.Model;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.DependencyTracking;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Util;
using Jalnora.Udm.Framework.References;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef gives a generated member a name template
	// containing {InternalName}, the grid's name, which the name property in NodeDefinition refers
	// to.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("GridTotalsUC", ControlType_Enum.Output, ControlVisibilityType_Enum.Declared, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Output, ControlVisibilityType_Enum.Declared, "Export_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Output, ControlVisibilityType_Enum.Declared, "OrderByUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Output, ControlVisibilityType_Enum.Declared, "SELDAZOSelectColumns{InternalName}", false)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Declared, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Declared, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Declared, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Declared, "GridOrders_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Declared, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Declared, "GridTotals_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Declared, "GridTotal_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Builds code that refills the GridColumns collection with one GridColumn per hideable
		// column: attributes first, then variables, then SDTs. Unlike the other two generators, it
		// still returns text when there are no hideable columns; that text is only the line
		// creating the empty collection.
		[BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		public string GenerateLoadAvailableColumns()
		{
			if (AllowRuntimeColumnSelection)
			{
				StringBuilder sb = new StringBuilder();
				IEnumerable<AttributeNode> hideableAtts;
				IEnumerable<VariableNode> hideableVars;
				IEnumerable<SDTVariableNode> hideableSdts;

				GetHideableColumns(out hideableAtts, out hideableVars, out hideableSdts);

				// The top parent must be a ConcreteDesignerNode for the cast to succeed. It must
				// also be a WebFormNode, otherwise webF is null and the next GetPropertyValue call
				// throws.
				WebFormNode webF = ((ConcreteDesignerNode)this.TopParent) as WebFormNode;

				sb.AppendLine("&" + webF.GetPropertyValue("GridColumns") + " = new()");
				foreach (AttributeNode item in hideableAtts)
				{
					sb.AppendLine("&" + webF.GetPropertyValue("GridColumn") + " = new()");
					// Attributes are keyed by their bare unqualified name, variables by "&" plus
					// the name, and SDTs by "SDT:" plus the name. These keys must match the Case
					// values written in GenerateHideShowColumnsMethod, or the saved columns will
					// never match a branch.
					sb.AppendLine("&" + webF.GetPropertyValue("GridColumn") + ".AttributeName = !\"" + item.GetUnqualifiedName() + "\"");
					sb.AppendLine("&" + webF.GetPropertyValue("GridColumn") + ".ColumnTitle = !\"" + item.DisplayName + "\"");
					// The bool item.Visible is formatted with bool.ToString. A visible column
					// yields "&X.ShowAttribute = True", where X is the GridColumn name.
					sb.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webF.GetPropertyValue("GridColumn"), item.Visible));
					sb.AppendLine("&" + webF.GetPropertyValue("GridColumns") + ".Add(&" + webF.GetPropertyValue("GridColumn") + ")");
				}
				foreach (VariableNode item in hideableVars)
				{
					sb.AppendLine("&" + webF.GetPropertyValue("GridColumn") + " = new()");
					sb.AppendLine("&" + webF.GetPropertyValue("GridColumn") + ".AttributeName = !\"&" + item.GetUnqualifiedName() + "\"");
					sb.AppendLine("&" + webF.GetPropertyValue("GridColumn") + ".ColumnTitle = !\"" + item.DisplayName + "\"");
					sb.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webF.GetPropertyValue("GridColumn"), item.Visible));
					sb.AppendLine("&" + webF.GetPropertyValue("GridColumns") + ".Add(&" + webF.GetPropertyValue("GridColumn") + ")");
				}
				foreach (SDTVariableNode item in hideableSdts)
				{
					sb.AppendLine("&" + webF.GetPropertyValue("GridColumn") + " = new()");
					sb.AppendLine("&" + webF.GetPropertyValue("GridColumn") + ".AttributeName = !\"SDT:" + item.GetUnqualifiedName() + "\"");
					sb.AppendLine("&" + webF.GetPropertyValue("GridColumn") + ".ColumnTitle = !\"" + item.DisplayName + "\"");
					sb.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webF.GetPropertyValue("GridColumn"), item.Visible));
					sb.AppendLine("&" + webF.GetPropertyValue("GridColumns") + ".Add(&" + webF.GetPropertyValue("GridColumn") + ")");
				}

				return sb.ToString();
			}
			return null;
		}
		// Generates the HideShowColumns subroutine. It returns null if runtime selection is off or
		// there are no hideable columns of any kind.
		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			if (AllowRuntimeColumnSelection)
			{
				StringBuilder sb = new StringBuilder();
				StringBuilder showCases = new StringBuilder();
				IEnumerable<AttributeNode> hideableAtts;
				IEnumerable<VariableNode> hideableVars;
				IEnumerable<SDTVariableNode> hideableSdts;

				GetHideableColumns(out hideableAtts, out hideableVars, out hideableSdts);

				if (!hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSdts.IsEmpty())
				{
					WebFormNode webF = ((ConcreteDesignerNode)this.TopParent) as WebFormNode;

					// The collection is first filled with designer defaults through
					// LoadAvailableColumns. Only then is it passed to SELDAZOLoadGridColumns,
					// keyed by &Pgmname and this grid's GridId property, so the call always
					// receives a complete column list.
					sb.AppendLine("Do " + this.PerformCall("LoadAvailableColumns"));
					sb.AppendLine("SELDAZOLoadGridColumns.Call(&Pgmname,\"" + this.GetPropertyValue("GridId") + "\",&" + webF.GetPropertyValue("GridColumns") + ")");
					sb.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

					// Each loop writes to two buffers. The sb buffer gets an unconditional "make
					// visible" line, so every column starts shown. The showCases buffer gets a
					// Case branch that hides that column. When ShowModeAll is set, the
					// IsVisibleVariable flag is also set true in sb and false in the branch.
					foreach (AttributeNode item in hideableAtts)
					{
						// The control to hide is found differently for each kind. For attributes
						// it comes from IDataAttributeDependency.CreateVariableFor with this part
						// as a WebPanel. Variables use "&" plus the Variable value. SDTs use the
						// Variable property text as it is, with no "&" added.
						sb.AppendLine(string.Format("{0}.Visible = {1}", IDataAttributeDependency.CreateVariableFor(item, this.Part as WebPanel), "true"));
						if (this.ShowModeAll)
							sb.AppendLine(string.Format("&{0} = {1}", item.GetPropertyValue("IsVisibleVariable"), "true"));
						showCases.AppendLine("Case &" + webF.GetPropertyValue("GridColumn") + ".AttributeName =!\"" + item.GetUnqualifiedName() + "\"");
						showCases.AppendLine(string.Format("{0}.Visible = {1}", IDataAttributeDependency.CreateVariableFor(item, this.Part as WebPanel), "False"));
						if (this.ShowModeAll)
							showCases.AppendLine(string.Format("&{0} = {1}", item.GetPropertyValue("IsVisibleVariable"), "false"));
					}
					foreach (VariableNode item in hideableVars)
					{
						sb.AppendLine(string.Format("&{0}.Visible = true", item.Variable));
						if (this.ShowModeAll)
							sb.AppendLine(string.Format("&{0} = true", item.GetPropertyValue("IsVisibleVariable")));
						showCases.AppendLine("Case &" + webF.GetPropertyValue("GridColumn") + ".AttributeName =!\"&" + item.GetUnqualifiedName() + "\"");
						showCases.AppendLine(string.Format("&{0}.Visible = False", item.Variable));
						if (this.ShowModeAll)
							showCases.AppendLine(string.Format("&{0} = false", item.GetPropertyValue("IsVisibleVariable")));
					}
					foreach (SDTVariableNode item in hideableSdts)
					{
						sb.AppendLine(string.Format("{0}.Visible = {1}", item.GetPropertyValue<string>("Variable"), "true"));
						if (this.ShowModeAll)
							sb.AppendLine(string.Format("&{0} = {1}", item.GetPropertyValue("IsVisibleSDTVariable"), "true"));
						showCases.AppendLine("Case &" + webF.GetPropertyValue("GridColumn") + ".AttributeName =!\"SDT:" + item.GetUnqualifiedName() + "\"");
						showCases.AppendLine(string.Format("{0}.Visible = {1}", item.GetPropertyValue<string>("Variable"), "False"));
						if (this.ShowModeAll)
							showCases.AppendLine(string.Format("&{0} = {1}", item.GetPropertyValue("IsVisibleSDTVariable"), "false"));
					}

					// The columns are saved before the hide loop, so the stored list reflects the
					// synced collection. The loop then runs the Case branch for each column whose
					// ShowAttribute is False. For example, a saved entry "&Total" with
					// ShowAttribute False selects the "&Total" branch and emits "&Total.Visible =
					// False".
					sb.AppendLine("SELDAZOSaveGridColumns.Call(&Pgmname,\"" + this.GetPropertyValue("GridId") + "\",&" + webF.GetPropertyValue("GridColumns") + ", false)");
					sb.AppendLine("For &" + webF.GetPropertyValue("GridColumn") + " in &" + webF.GetPropertyValue("GridColumns"));
					sb.AppendLine("If &" + webF.GetPropertyValue("GridColumn") + ".ShowAttribute = False");
					sb.AppendLine("Do Case");
					sb.AppendLine(showCases.ToString());
					sb.AppendLine("EndCase");
					sb.AppendLine("EndIf");
					sb.AppendLine("EndFor");
					return sb.ToString();
				}
			}
			return null;
		}
		// Generates the SelectColumns event body. It returns null unless runtime selection is on,
		// ShowModeAll is off, and at least one hideable column exists.
		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			if (AllowRuntimeColumnSelection && !this.ShowModeAll)
			{
				StringBuilder sb = new StringBuilder();
				IEnumerable<AttributeNode> hideableAtts;
				IEnumerable<VariableNode> hideableVars;
				IEnumerable<SDTVariableNode> hideableSdts;

				GetHideableColumns(out hideableAtts, out hideableVars, out hideableSdts);

				if (!hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSdts.IsEmpty())
				{
					// Writes the popup call, keyed by &Pgmname and GridId, followed by a refresh
					// line. Both lines end with an explicit "\n" rather than AppendLine, so they
					// use LF line endings regardless of platform.
					sb.AppendFormat("SELDAZOSelectColumns.Popup(&Pgmname,\"{0}\")\n", this.GetPropertyValue("GridId"));
					sb.AppendFormat("refresh\n");
					return sb.ToString();
				}
			}
			return null;
		}
	}
}
