/*
 * Produces the text of generated grid code for a grid node: hiding and showing columns chosen at
 * run time, opening the column picker, the on-line-activate hook and the toggle between content
 * views. Each generator checks the node's settings and returns either the code as a string or
 * null. Methods tagged BaseDesignerNodeMethodImplementer use the same names as the MethodDef
 * entries on the class. The GetMethod override sends SwitchToGridView to its own generator and
 * every other method to the base class.
 */
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.WebForms.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Grid Class.
	/// </summary>
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
		InternalNameDescription="Name",
		InternalNameVisible=true,
		CaptionProperties="InternalName",
		ManagesChildrenSet=true)]
	[
	ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}"),
	ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "Export_{InternalName}"),
	ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ExportToCsv_{InternalName}"),
	ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ImportFromCsvControl_{InternalName}"),
	MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Export_{InternalName}'"),
	MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}.OrderByChanged"),
	MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}.ColumnOrderChanged"),
	MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ExportToCsv_{InternalName}'"),
	MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ToggleContentView_{InternalName}'"),
	MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ImportFromCsv_{InternalName}'"),
	VariableDef("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration_{InternalName}", true),
	VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true),
	// Columns
	VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true),
	VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true),
	VariableDef("GridMetadata", VariableVisibilityType_Enum.Protected, "GridMetadata_{InternalName}", true),
	VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Protected, "GridMetadataColumnGroup_{InternalName}", true),
	VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Protected, "GridMetadataColumn_{InternalName}", true),
	VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Protected, "GridMetadataActionGroup_{InternalName}", true),
	VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Protected, "FreezeColumnTitles_{InternalName}", true),
	VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}", true),
	VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}", true),
	VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Protected, "SelectedColumnOrder_{InternalName}", true),
	MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyGridConfiguration({InternalName})'"),
	MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyFreezeColumnTitles({InternalName})'"),
	MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'"),
	MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'"),
	MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'"),
	MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}.OnLineActivate"),
	ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}"),
	ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ColumnFilterSections_{InternalName}"),
	ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "SELDAZOSelectColumns{InternalName}"),
	ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "FreezeColumnTitlesContainer_{InternalName}")
	]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
	
		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			// Short-circuit order matters: ShouldGenerateRuntimeColumnSelection runs only when
			// runtime column selection is allowed, and its three out lists drive all the loops
			// below.
			if(GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out var attributes, out var variables, out var sdts))
			{
				// Two buffers are built in step: result sets every column visible, and resultElse
				// collects Case branches that hide a column. resultElse is later placed inside a
				// Do Case, so it must be complete before that point.
				StringBuilder result = new StringBuilder();
				StringBuilder resultElse = new StringBuilder();

				// HostNode must be a WebFormNode, because its GridColumn and GridConfiguration
				// variable names are read at the save call and the loop below even when all three
				// lists are empty.
				WebFormNode webform = HostNode as WebFormNode;

				result.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

				foreach(AttributeNode attribute in attributes)
				{
					// For an attribute named CustomerId this emits "&ColumnCustomerId.Visible =
					// true", and the else buffer gets a Case matching AttributeName against
					// !"CustomerId".
					result.AppendLine($"&Column{attribute.Name}.Visible = true");
					// The IsVisible variables are only emitted in row-subfile mode, and they are
					// kept in step with the column's Visible flag in both buffers.
					if(GenerateRowSubfileBasedAttribute)
					{
						result.AppendLine($"&IsVisible{attribute.Name} = true");
					}
					resultElse.AppendLine($"Case &{webform.GridColumn}.AttributeName =!\"{attribute.Name}\"");
					resultElse.AppendLine($"&Column{attribute.Name}.Visible = False");
					if(GenerateRowSubfileBasedAttribute)
					{
						resultElse.AppendLine($"&IsVisible{attribute.Name} = false");
					}
				}

				foreach(VariableNode variable in variables)
				{
					result.AppendLine($"&Column{variable.Name}.Visible = true");
					if(GenerateRowSubfileBasedAttribute)
					{
						result.AppendLine($"&IsVisible{variable.Name} = true");
					}
					// Variables are matched in the configuration by their name with a leading
					// ampersand, unlike attributes, which are matched by their bare name.
					resultElse.AppendLine($"Case &{webform.GridColumn}.AttributeName =!\"&{variable.Name}\"");
					resultElse.AppendLine($"&Column{variable.Name}.Visible = False");
					if(GenerateRowSubfileBasedAttribute)
					{
						resultElse.AppendLine($"&IsVisible{variable.Name} = false");
					}
				}

				foreach(SDTVariableNode sdt in sdts)
				{
					// SDT columns use the node's Variable for the column and IsVisible names, but
					// they are matched in the configuration as "SDT:" plus the node's Name.
					result.AppendLine($"&Column{sdt.Variable}.Visible = true");
					if(GenerateRowSubfileBasedAttribute)
					{
						result.AppendLine($"&IsVisible{sdt.Variable} = true");
					}
					resultElse.AppendLine($"Case &{webform.GridColumn}.AttributeName =!\"SDT:{sdt.Name}\"");
					resultElse.AppendLine($"&Column{sdt.Variable}.Visible = False");
					if(GenerateRowSubfileBasedAttribute)
					{
						resultElse.AppendLine($"&IsVisible{sdt.Variable} = false");
					}
				}

				// Placed after all columns are made visible and before the hiding loop; it passes
				// the program name, this grid's name and the configuration variable.
				result.AppendLine($"SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"{Name}\",&{webform.GridConfiguration}, false)");

				// Only configuration entries with ShowAttribute False reach the Do Case, so a
				// column with no matching entry keeps the Visible = true set above.
				result.AppendLine($"For &{webform.GridColumn} in &{webform.GridConfiguration}.GridColumns");
				result.AppendLine($"If &{webform.GridColumn}.ShowAttribute = False");
				result.AppendLine("Do Case");
				result.AppendLine(resultElse.ToString());
				result.AppendLine("EndCase");
				result.AppendLine("EndIf");
				result.AppendLine("EndFor");

				return result.ToString();
			}

			// Null when runtime column selection is off or ShouldGenerateRuntimeColumnSelection
			// returns false.
			return null;
		}
		
		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			// The picker event is generated only when rows are not subfile-based and both
			// selection checks pass; otherwise null is returned.
			if(GetAllowRuntimeColumnSelectionValue() && !GenerateRowSubfileBasedAttribute && ShouldGenerateAllowRuntimeColumnSelection())
			{
				StringBuilder result = new StringBuilder();

				// Opens the picker with the program name and this grid's name, then emits a
				// refresh.
				result.AppendLine($"SELDAZOSelectColumns.Popup(&Pgmname,!\"{Name}\")");

				result.AppendLine("refresh");

				return result.ToString();
			}

			return null;
		}
		
		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			if(AllowSelection && GenerateOnLineActivateEvent)
			{
				// An empty string rather than null when both settings are on, so this case stays
				// distinct from the disabled one, which returns null.
				return string.Empty;
			}

			return null;
		}
		
		[BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			if(AllowSelection && GenerateOnLineActivateEvent)
			{
				// Uses the same condition as GenerateOnLineActivateEventSubroutine, so the emitted
				// Do always names the subroutine that method enables.
				return string.Format("Do {0}", this.GetMethod("OnLineActivateSubroutine"));
			}

			return null;
		}

		// Handles SwitchToGridView here: it returns null when only one view is allowed, and the
		// generated toggle code otherwise. Any other method name falls through to the base class.
		public override string GetMethod(MethodDefAttribute method)
		{
			if(method.Name == "SwitchToGridView")
			{
				if(!AllowMoreThanOneView)
				{
					return null;
				}

				return GenerateSwitchGridViewCode();
			}

			return base.GetMethod(method);
		}

		/// <summary>
		/// Returns the event generated code for toggle grid view buttons.
		/// </summary>
		public string GenerateSwitchGridViewCode()
		{
			// The toggle code depends on the GridColumnsNode child; without one the method returns
			// null.
			GridColumnsNode gridColumns = GetChildByType<GridColumnsNode>();

			if(gridColumns != null)
			{
				StringBuilder result = new StringBuilder();

				// The GridColumnsNode child writes into the builder in place, using the resolved
				// SwitchToGridView method name and this grid's available content view options.
				gridColumns.AddSwitchGridViewCode(GetMethod("SwitchToGridView"), this.GetAvailableContentViewOptions(), result);
				return result.ToString();
			}

			return null;
		}
	}

}
