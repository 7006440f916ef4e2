/*
 * Produces the generated event code for a grid node in a web panel designer. The class attributes
 * declare the grid's methods, controls and variables, and each name template carries
 * {InternalName}, so every grid gets its own set. Each generator method is bound to one declared
 * method id through BaseDesignerNodeMethodImplementer. It returns generated source text when its
 * feature flags hold, and null otherwise. GetMethod intercepts the SwitchToGridView id itself and
 * passes every other id to the base class. The flags that gate the output, such as
 * UseVisibilityVariables, AllowSelection and GenerateOnLineActivateEvent, come from the node's
 * inherited state.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Node

	// Each template is expanded with the grid's InternalName, so two grids on one panel get
	// distinct controls, variables and events.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
		InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]

	[MethodDef("SwitchToGridView", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.EventSubroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Code, MethodVisibilityType_Enum.Internal, "{InternalName}.OnLineActivate", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.EventSubroutine, MethodVisibilityType_Enum.Internal, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Code, MethodVisibilityType_Enum.Internal, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Code, MethodVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Code, MethodVisibilityType_Enum.Internal, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Code, MethodVisibilityType_Enum.Internal, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Code, MethodVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.EventSubroutine, MethodVisibilityType_Enum.Internal, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.EventSubroutine, MethodVisibilityType_Enum.Internal, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]

	[MethodDef("SelectColumns", MethodType_Enum.Code, MethodVisibilityType_Enum.Internal, "'E_SelectColumns({InternalName})'", true)]

	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Internal, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Internal, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Internal, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Internal, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Internal, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Internal, "GridOrder_{InternalName}", true)]

	[ControlDef("ColumnFilterSections", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Internal, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Internal, "GridMetadata_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Internal, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Internal, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Internal, "ExcelErr_{InternalName}", true)]

	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity
		#region ICodeGenerator Members
		,Jalnora.SELDAZO.Common.Interop.IGenerateObject
		,IVariablesDefinitionGenerator
		#endregion
	{		
		#region Methods Generators
		
		/// <summary>
		/// HideShowColumns
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			// These three lists are filled only by ShouldGenerateRuntimeColumnSelection. Because
			// of the short-circuit && below, they are read only when both checks are true.
			IEnumerable<AttributeNode> GridAttributesList;
			IEnumerable<VariableNode> VariablesList;
			IEnumerable<SDTVariableNode> SDTVariablesList;

			// Generation needs both runtime column selection to be allowed and at least the
			// condition checked by ShouldGenerateRuntimeColumnSelection to hold; otherwise the
			// method falls through to null.
			if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out GridAttributesList, out VariablesList, out SDTVariablesList))
			{
				StringBuilder outputCode = new StringBuilder();
				// GridColumn and GridConfiguration are looked up on the root form node rather than
				// on this grid, so the generated code refers to form-level variables.
				WebFormNode webFormNode = this.Instance.RootNode as WebFormNode;

				// The generated code is built in two buffers: outputCode first makes every column
				// visible, and outputCase1 collects the Case branches that hide columns again.
				outputCode.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
				StringBuilder outputCase1 = new StringBuilder();

				// Attribute columns are matched by their Description as a plain literal, with no
				// prefix.
				foreach (AttributeNode Attribut in GridAttributesList)
				{
					outputCode.AppendLine(Attribut.Name.AddLiteralPrefix(this.Instance.LiteralPrefix) + ".Visible = true");
					if (this.UseVisibilityVariables)
					{
						// With visibility variables on, each control's Visible setting is paired
						// with its IsVisibleVariable, so the two stay in step.
						outputCode.AppendLine("&" + Attribut.GetVariableName("IsVisibleVariable") + " = true");
					}
					// The generated comparison is against the saved column's AttributeName, so the
					// Description must match what was stored when the configuration was saved.
					outputCase1.AppendLine("Case &" + webFormNode.GetVariableName("GridColumn") + ".AttributeName =!\"" + Attribut.Description + "\"");
					outputCase1.AppendLine(Attribut.Name.AddLiteralPrefix(this.Instance.LiteralPrefix) + ".Visible = False");
					if (this.UseVisibilityVariables)
					{
						outputCase1.AppendLine("&" + Attribut.GetVariableName("IsVisibleVariable") + " = false");
					}
				}

				// Variable columns are matched with a "&" prefix: a variable described as "Total"
				// matches AttributeName "&Total".
				foreach (VariableNode VarDef in VariablesList)
				{
					outputCode.AppendLine("&" + VarDef.Name + ".Visible = true");
					if (this.UseVisibilityVariables)
					{
						outputCode.AppendLine("&" + VarDef.GetVariableName("IsVisibleVariable") + " = true");
					}
					outputCase1.AppendLine("Case &" + webFormNode.GetVariableName("GridColumn") + ".AttributeName =!\"&" + VarDef.Description + "\"");
					outputCase1.AppendLine("&" + VarDef.Name + ".Visible = False");
					if (this.UseVisibilityVariables)
					{
						outputCase1.AppendLine("&" + VarDef.GetVariableName("IsVisibleVariable") + " = false");
					}
				}

				// SDT variable columns are matched with an "SDT:" prefix and use their Variable
				// control name and IsVisibleSDTVariable flag. This keeps them apart from plain
				// variables that have the same description.
				foreach (SDTVariableNode VarSDT in SDTVariablesList)
				{
					outputCode.AppendLine(VarSDT.GetControlName("Variable") + ".Visible = true");
					if (this.UseVisibilityVariables)
					{
						outputCode.AppendLine("&" + VarSDT.GetVariableName("IsVisibleSDTVariable") + " = true");
					}
					outputCase1.AppendLine("Case &" + webFormNode.GetVariableName("GridColumn") + ".AttributeName =!\"SDT:" + VarSDT.Description + "\"");
					outputCase1.AppendLine(VarSDT.GetControlName("Variable") + ".Visible = False");
					if (this.UseVisibilityVariables)
					{
						outputCase1.AppendLine("&" + VarSDT.GetVariableName("IsVisibleSDTVariable") + " = false");
					}
				}

				// The save call comes after the reset to visible and before the loop that applies
				// hidden columns. The grid is identified by its InternalName as a string literal.
				outputCode.AppendLine("K2BSaveGridConfiguration.Call(&Pgmname, !\"" + this.InternalName + "\",&" + webFormNode.GetVariableName("GridConfiguration") + ", false)");

				// The generated loop walks the saved GridColumns. Only columns whose ShowAttribute
				// is False enter the Do Case, and a saved column that matches no Case branch
				// changes nothing.
				outputCode.AppendLine("For &" + webFormNode.GetVariableName("GridColumn") + " in &" + webFormNode.GetVariableName("GridConfiguration") + ".GridColumns");

				outputCode.AppendLine("If &" + webFormNode.GetVariableName("GridColumn") + ".ShowAttribute = False");

				outputCode.AppendLine("Do Case");
				// The Case branches collected above are inserted in the order: attributes, then
				// variables, then SDT variables.
				outputCode.AppendLine(outputCase1.ToString());
				outputCode.AppendLine("EndCase");

				outputCode.AppendLine("EndIf");

				outputCode.AppendLine("EndFor");
				return outputCode.ToString();
			}

			// Null is returned when column selection is off or the grid has nothing to generate.
			return null;
		}

		/// <summary>
		/// SelectColumns
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{			
			// The popup path is generated only when visibility variables are not in use, so this
			// method and the visibility-variable code in GenerateHideShowColumnsMethod are not
			// both driven by the same setting.
			if(GetAllowRuntimeColumnSelectionValue() && !this.UseVisibilityVariables && ShouldGenerateAllowRuntimeColumnSelection())
			{
                StringBuilder outputCode = new StringBuilder();
                // The popup is keyed by the program name and the grid's InternalName, the same
                // pair used by the save call in GenerateHideShowColumnsMethod.
                outputCode.AppendLine("K2BSelectColumns.Popup(&Pgmname,!\"" + this.InternalName + "\")");
                // The generated refresh follows the popup so the grid is redrawn with the chosen
                // columns.
                outputCode.AppendLine("refresh");
				return outputCode.ToString();
			}
			return null;
		}

		/// <summary>
		/// OnLineActivate Subroutine
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			// When enabled, the subroutine is declared with an empty body, as an empty string
			// rather than null. This keeps it apart from the disabled case, which returns null.
			if(AllowSelection && GenerateOnLineActivateEvent)
			{
				return string.Empty;
			}

			return null;
		}

		/// <summary>
		/// OnLineActivate Event Code
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			// The same condition as the subroutine generator keeps the event and the subroutine it
			// calls in step: either both are generated or neither is.
			if(AllowSelection && GenerateOnLineActivateEvent)
			{
				// The event body is a single Do call to the name declared for
				// OnLineActivateSubroutine.
				return string.Format("Do {0}", this.GetMethodName("OnLineActivateSubroutine"));
			}

			return null;
		}
		#endregion

		#region Methods Override		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetMethod (MethodDefAttribute method)
		{
			// SwitchToGridView is the only id handled in this switch. Every other method id,
			// including those bound through BaseDesignerNodeMethodImplementer, goes to the base
			// implementation.
			switch (method.Id)
			{
				case ("SwitchToGridView"):
					// Null is returned when view switching should not be generated, before any
					// child lookup is done.
					if (!ShouldGenerateSwitchGridView())
						return null;
					return GenerateSwitchGridViewCode ();
			}
			return base.GetMethod (method);
		}
		#endregion

		#region Methods
		
		/// <summary>
		/// Generate Switch GridView Code
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateSwitchGridViewCode() {
			// The switch code is built by the grid's columns child. Without a GridColumnsNode
			// child, no code is produced and null is returned.
			GridColumnsNode gridColumnsNode = base.GetChildByType<GridColumnsNode>();
			if(gridColumnsNode != null) {
				// The columns node appends its code to this builder, using the SwitchToGridView
				// method name and the content view options available to this grid.
				StringBuilder builder = new StringBuilder();
				((IGridElementContent)gridColumnsNode).AddSwitchGridViewCode(((IGrid)this).GetMethodName("SwitchToGridView"), ((IGrid)this).GetAvailableContentViewOptions(), builder);
				return builder.ToString();
			}
			return null;
		}

		#endregion
	}

	#endregion

}
