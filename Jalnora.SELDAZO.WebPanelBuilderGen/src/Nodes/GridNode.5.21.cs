using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = nameof(InternalName), ManagesChildrenSet = true)]

	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", asVisibleVariable: true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", asVisibleVariable: true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", asVisibleVariable: true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", asVisibleVariable: true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", asVisibleVariable: true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", asVisibleVariable: true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", asVisibleVariable: true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", asVisibleVariable: true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", asVisibleVariable: true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", asVisibleVariable: true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", asVisibleVariable: true)]

	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Link, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}")]
	[ControlDef("SelectColumns", ControlType_Enum.Link, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}")]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Link, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Link, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Link, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}")]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Link, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.Link, ControlVisibilityType_Enum.Private, "Export_{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.Link, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}")]

	[MethodDef("ExportToCsvEvent", MethodType_Enum.WBEvent, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", asVisibleMethod: true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.WBEvent, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", asVisibleMethod: true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", asVisibleMethod: true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", asVisibleMethod: true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", asVisibleMethod: true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", asVisibleMethod: true)]
	[MethodDef("ExportEvent", MethodType_Enum.WBEvent, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", asVisibleMethod: true)]
	[MethodDef("SelectColumns", MethodType_Enum.WBEvent, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", asVisibleMethod: true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.WBEvent, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", asVisibleMethod: true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.WBEvent, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", asVisibleMethod: true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.WBEvent, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", asVisibleMethod: true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.WBEvent, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", asVisibleMethod: true)]
	
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{			
			IEnumerable<AttributeNode> visibleAtt;
			IEnumerable<VariableNode> visibleVars;
			IEnumerable<SDTVariableNode> visibleSDTNode;

			if(GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out visibleAtt, out visibleVars, out visibleSDTNode))
			{
				WebFormNode webForm = this.ParentNode as WebFormNode;
				StringBuilder gencode = new StringBuilder();
				gencode.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
				
				StringBuilder invisibleColumnsCode = new StringBuilder();
				
				
				foreach(AttributeNode att in visibleAtt)
				{
					#if GX16
					gencode.AppendLine(this.NameWithPrefix(att.Name) + ".Visible = true");
					#endif
					#if !GX16
					gencode.AppendLine(this.NameWithPrefix(att) + ".Visible = true");
					#endif
					if (ShouldGenerateAllowRuntimeColumnSelection())
					{
						gencode.AppendLine("&" + att.IsVisibleVariable + " = true");
					}

					invisibleColumnsCode.AppendLine("Case &" + webForm.GridColumn + ".AttributeName =!\"" + att.Name + "\"");

					#if GX16
					invisibleColumnsCode.AppendLine(this.NameWithPrefix( att.Name) + ".Visible = False");
					#endif
					#if !GX16
					invisibleColumnsCode.AppendLine(this.NameWithPrefix( att) + ".Visible = False");
					#endif

					if (ShouldGenerateAllowRuntimeColumnSelection())
					{
						invisibleColumnsCode.AppendLine("&" + att.IsVisibleVariable + " = false");
					}
				}
				
				foreach(VariableNode var in visibleVars)
				{
					gencode.AppendLine("&" + NameWithPrefix( var.VariableName) + ".Visible = true");
					if (ShouldGenerateAllowRuntimeColumnSelection())
					{
						gencode.AppendLine("&" + var.IsVisibleVariable + " = true");
					}

					invisibleColumnsCode.AppendLine("Case &" + webForm.GridColumn + ".AttributeName =!\"&" + var.Name + "\"");
					invisibleColumnsCode.AppendLine("&" + NameWithPrefix( var.VariableName) + ".Visible = False");

					if (ShouldGenerateAllowRuntimeColumnSelection())
					{
						invisibleColumnsCode.AppendLine("&" + var.IsVisibleVariable + " = false");
					}
				}
				
				foreach(SDTVariableNode node in visibleSDTNode)
				{
					gencode.AppendLine(node.Variable + ".Visible = true");
					if (ShouldGenerateAllowRuntimeColumnSelection())
					{
						gencode.AppendLine("&" + node.IsVisibleSDTVariable + " = true");	
					}

					invisibleColumnsCode.AppendLine("Case &" + webForm.GridColumn + ".AttributeName =!\"SDT:" + node.Name + "\"");						
					invisibleColumnsCode.AppendLine(node.Variable + ".Visible = False");

					if (ShouldGenerateAllowRuntimeColumnSelection())
					{
						invisibleColumnsCode.AppendLine("&" + node.IsVisibleSDTVariable + " = false");
					}
				}

				gencode.AppendLine("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"" + this.InternalName + "\",&" + webForm.GridConfiguration + ", false)");
				gencode.AppendLine("For &" + webForm.GridColumn + " in &" + webForm.GridConfiguration + ".GridColumns");
				gencode.AppendLine("If &" + webForm.GridColumn + ".ShowAttribute = False");
				gencode.AppendLine("Do Case");
				gencode.AppendLine(invisibleColumnsCode.ToString());
				gencode.AppendLine("EndCase");
				gencode.AppendLine("EndIf");
				gencode.AppendLine("EndFor");
				
				return gencode.ToString();
			}	
			return null;
		}

		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			if (ShouldGenerateAllowRuntimeColumnSelection() && GetAllowRuntimeColumnSelectionValue())
			{
				StringBuilder callCode = new StringBuilder();
				//PopUp
				callCode.AppendLine("SELDAZOSelectColumns.Popup(&Pgmname,!\"" + InternalName+"\")");
				callCode.AppendLine("refresh");

				return callCode.ToString();
			}
			return null;
		}
		
		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			if (this.AllowSelection && this.GenerateOnLineActivateEvent)
			{
				return string.Empty;		
			}
			return null;
		}
		
		[BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			if (this.AllowSelection && this.GenerateOnLineActivateEvent)
			{
				return string.Format("Do {0}", this.GetMethod("OnLineActivateSubroutine"));
			}
			return null;
		}

		public override string GetMethod(MethodDefAttribute method)
		{
			if (method.MethodName == "SwitchToGridView")
			{
				if (!GridSwitchViewEnabled)
					return null;

				return GenerateSwitchGridViewCode();
			}
			return base.GetMethod(method);
		}

		public string GenerateSwitchGridViewCode()
		{
			GridColumnsNode gridColumns = GetChildByType<GridColumnsNode>();

			StringBuilder codeBuilder;
			if (gridColumns != null)
			{
				codeBuilder = new StringBuilder();
				gridColumns.AddSwitchGridViewCode(VariableName(this.InternalName), this.GetAvailableContentViewOptions(), codeBuilder);
				return codeBuilder.ToString();
			}
			return null;
		}
	}
}
