using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;

#if !K2BNET
using System.Drawing.Design;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
#else
using Artech.GXplorer.Common;
#endif

#if !K2BNET
#endif
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Action", VariableVisibilityType_Enum.ReadOnlyProperty, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnlyProperty, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ReadOnlyProperty, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnlyProperty, "&{InternalName}_Action.Click", true)]
	[ControlDef("ActionControl", ControlType_Enum.LocalUtility, ControlVisibilityType_Enum.ReadOnlyProperty, "{InternalName}", true)]
	public abstract partial class BaseStandaloneAction
	{
		#region VariablesGenerator
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			yield break;
		}
		#endregion

		#region MethodsGenerator

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
			if (this.EventType == BaseStandaloneAction.EventTypeEnum.Enter)
			{
				return null;
			}
			if (this.Parent is ComboNode)
			{
				return null;
			}
			if ((Parent is ActionsNode) && (((ActionsNode)this.Parent).IsThumbActionRow()))
			{
				return null;
			}
			if (Parent is LayoutContentNode)
			{
				if (this.SignType == ActionTypeEnum.Image)
				{
					return GenerateMainMethodContentForAction();
				}
				else if (this.SignType == ActionTypeEnum.Text)
				{
					return GenerateMainMethodContentForAction();
				}
			}
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			if (NeedSetRowPositionSubrutine)
			{
				StringBuilder sb = new StringBuilder();
				BaseGridNode gridNode = null;

				gridNode = this.GetParent<BaseGridNode>();

				if (gridNode.GetNodeType() == BaseGridNode.GridType_Enum.WithBaseTable)
				{
					sb.AppendLine("For Each line in " + gridNode.GetReferenceOrName("Grid"));
					IEnumerable<string> keyConditions = gridNode.GridAttributes.Where(ga => ga.AssignId_ForVar == true).Select(ga => string.Format(Constants.FMT_CURRENT_EQUALS_VARIABLE,
				Encoding.MakeValidInStructuredDocuments(NameMapping.VariableResolver.GetClientVarFromServerVar(ga.key.Name)),
				Encoding.MakeValidInStructuredDocuments(ga.Variable.Name)
						));

					sb.AppendLine("If " + String.Join(" and ", keyConditions.ToArray()));

					DoUserEvent(sb);   //user specific processing

					sb.AppendLine("Exit");
					sb.AppendLine("EndIf");
					sb.AppendLine("EndFor");
				}
				else if (gridNode.GetNodeType() == BaseGridNode.GridType_Enum.SDTGrid)
				{
					IEnumerable<string> conditions = gridNode.GridSDTVariables.Where(ga => ga.AssignId_ForVar == true).Cast<SDTVariableNode>().Select(ga => string.Format(Constants.FMT_CURRENT_EQUALS_VARIABLE,
						Encoding.MakeValidInStructuredDocuments(NameMapping.VariableResolver.GetClientVarFromServerVar(ga.Name)),
						Encoding.MakeValidInStructuredDocuments(ga.Variable.Name)
						));

					sb.AppendLine("For Each line in " + gridNode.GetReferenceOrName("Grid"));
					sb.AppendLine("If " + String.Join(" and ", conditions.ToArray()));

					DoUserEvent(sb);   //user specific processing

					sb.AppendLine("EndIf");
					sb.AppendLine("EndFor");
				}
				else
				{
					sb.AppendLine("For Each line in " + gridNode.GetReferenceOrName("Grid"));
					IEnumerable<string> keyConditionsLine = gridNode.GridVariables.Where(ga => ga.AssignId_ForVar == true).Select(ga => string.Format(Constants.FMT_CURRENT_EQUALS_VARIABLE,
				Encoding.MakeValidInStructuredDocuments(NameMapping.VariableResolver.GetClientVarFromServerVar(ga.Variable.Name)),
				Encoding.MakeValidInStructuredDocuments(ga.Variable.Name)
						));

					sb.AppendLine("If " + String.Join(" and ", keyConditionsLine.ToArray()));

					DoUserEvent(sb);   //user specific processing

					sb.AppendLine("EndIf");
					sb.AppendLine("EndFor");
				}

				return sb.ToString();
			}
			return null;
		}

		/// <summary>
		/// Subrutine called when user selected No in the Confirmation dialog
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoSubroutineCode()
		{
			if ((this.Confirm == ConfirmTypeEnum.Conditional) && this.GenerateConfirmNoSubroutine)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");

				return sb.ToString();
			}

			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				// Ahora la confirmación debe hacerse en pref.require, por lo que en el evento manejado por el control para asignar la variable
				// solo se te pone a true la variable correspondiente.
				var webFormNode = this.Parent.GetParent<LayoutContentNode>().ParentObject as WebFormNode;
				return String.Format("//&{0} = True\r\n//&{1} = \".........\"", webFormNode.GetInternalVariableName("ConfirmationRequired"), webFormNode.GetInternalVariableName("ConfirmMessage"))
					+ string.Format(Environment.NewLine + "&{0} = True", webFormNode.GetInternalVariableName("ConfirmationRequired"));
			}
			return null;
		}
		// ------------------------
		// Subroutine to provide User Specific Code, it appears always.
		// ----------------------------------------------------
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sbHelp = new StringBuilder();
			BaseGridNode gridNode = null;

			if ((this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode))
			{
				gridNode = this.Parent.Parent as BaseGridNode;
			}
			else if ((this.Parent is ComboNode) && (this.Parent.Parent is ActionsNode) && (this.Parent.Parent.Parent is BaseGridNode))
			{
				gridNode = this.Parent.Parent.Parent as BaseGridNode;
			}
			else
			{
				return sbHelp.ToString();
			}

			if (this.EffectiveRowSelection() == RowSelectionEnum.None)
			{
				return sbHelp.ToString();
			}

			if (this.EffectiveRowSelection() == RowSelectionEnum.Single)
			{
				gridNode.GenerateSingleRowHelperCodeHeader(sbHelp);
				sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
				gridNode.GenerateSingleRowHelperCodeFooter(sbHelp);
			}
			else if (gridNode.NeedComplexContentProcessing())
			{
				gridNode.GenerateMultiRowHelperCodeHeader(sbHelp);
				sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
				PutSelectedHelpItemsInLine(sbHelp, gridNode, 3);
				gridNode.GenerateMultiRowHelperCodeFooter(sbHelp);
			}
			else
			{
				GenerateDeprecatedUserSubHelperCode(sbHelp, gridNode);
			}

			return sbHelp.ToString();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			Int32 i = 0;

			foreach (IGridItem gridItem in baseGridNode.GridItems)
			{
				if (i == maxVariablesPerLine)
				{
					////		&Name1, &Name2, &Name3
					sbHelp.AppendLine();
					i = 0;
				}
				i++;

				if (i == 1)
				{
					sbHelp.Append("////		&" + gridItem.GetReferenceOrNameOfSimpleGridOrGridControl());
				}
				else
				{
					sbHelp.Append(", &" + gridItem.GetReferenceOrNameOfSimpleGridOrGridControl());
				}
			}
			if (i != 0)
			{
				sbHelp.AppendLine();
			}
		}
		#region Nuevo enfoque para generacion de codigo con ayuda contextual
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			sbHelp.AppendFormat("// Do {0}", baseGridNode.GetRefOrName("ResetMultirowIterator"));
			sbHelp.AppendFormat("\r\n// Do {0}", baseGridNode.GetRefOrName("GetNextMultirowItem"));
			sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode.GetInternalVariableName("MultiRowHasNext"));
			sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendFormat("\r\n//\t\tDo {0}", baseGridNode.GetRefOrName("GetNextMultirowItem"));
			sbHelp.Append("\r\n// EndDo");
		}
		#endregion
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			if (this.EventType == BaseStandaloneAction.EventTypeEnum.Enter)
			{
				return null;
			}
			if (this.Parent is ComboNode)
			{
				return null;
			}
			if (Parent is LayoutContentNode)
			{
				if ((this.SignType == ActionTypeEnum.Image) || (this.SignType == ActionTypeEnum.Text))
				{
					return null;
				}
			}
			if (Parent is ActionsNode)
			{
				if (((ActionsNode)this.Parent).IsThumbActionRow())
				{
					return null;
				}
			}
			return GenerateMainMethodContentForAction();
		}
		// This is the part relative to clearing the selected items

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("For &" + baseGridNode.GetInternalVariableName("SelectedItem") + " in &" + baseGridNode.GetInternalVariableName("AllSelectedItems"));
				sb.AppendLine("&" + baseGridNode.GetInternalVariableName("SelectedItem") + ".IsSelected = False");
				sb.AppendLine("EndFor");
			}
			else
			{
				sb.AppendLine("For &" + baseGridNode.GetInternalVariableName("SelectedItem") + " in &" + baseGridNode.GetInternalVariableName("AllSelectedItems"));
				sb.AppendLine("For Each Line in " + baseGridNode.GetReferenceOrName("Grid"));
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(),
					 baseGridNode.GetInternalVariableName("SelectedItem"));
				sb.AppendLine("&" + baseGridNode.GetInternalVariableName("SelectedItem") + ".IsSelected = False");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
			return;
		}

		#endregion
	}

}
