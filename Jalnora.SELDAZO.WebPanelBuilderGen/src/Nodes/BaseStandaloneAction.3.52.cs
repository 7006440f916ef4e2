/*
 * Builds the helper text shown in an action's user sub and decides whether the action produces a
 * main event method. GenerateUserSubHelperCode looks for the grid that owns the action through its
 * parent chain. It then picks one of three help layouts from the effective row selection and the
 * grid's settings. GenerateMainMethodForAction returns null for actions that get no event of their
 * own, and otherwise hands off to GenerateMainMethodContentForAction.
 */
using System;
using System.Drawing.Design;
using System.Text;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diff;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Services.BuilderImport;
using Jalnora.SELDAZO.WebPanelBuilder.Framework;
using Artech.Udm.Framework;

using Jalnora.SELDAZO.WebPanelBuilder.GridNodes;
using Artech.Common.Helpers.Actions;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.UI.Framework.Messages;
using Jalnora.SELDAZO.ObjectDesigner.Reorganization;
using Artech.Genexus.Common.CustomTypes;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[VariableDef("Activity")]
	[MethodDef("UserSub", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region users sub helper

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sbHelp = new StringBuilder();
			BaseGridNode grid = null;

			// The grid is found only in two shapes: action, then ActionsNode, then grid; or
			// action, then ComboNode, then ActionsNode, then grid. Any other nesting leaves grid
			// null, so no help is produced.
			if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
			{
				grid = Parent.Parent as BaseGridNode;
			}
			else if (Parent is ComboNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode)
			{
				grid = Parent.Parent.Parent as BaseGridNode;
			}

			if (grid != null && this.EffectiveRowSelection() != RowSelectionEnum.None)
			{
				// Single selection gets the plain single-row template. Multiple selection uses the
				// selected-items list when the grid has one, and otherwise falls back to the
				// iterator-style template.
				if (this.EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					grid.AppendSingleRowHelpStart(sbHelp);
					sbHelp.IndentAppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
					grid.AppendSingleRowHelpEnd(sbHelp);
				}
				else if (grid.UsesSelectedItemsSDT)
				{
					grid.AppendSelectedRowsHelpStart(sbHelp);
					sbHelp.IndentAppendLine("////\t Specific User Code - You can use the following variables");
					// Lists the grid's variables three per line between the selected-rows start
					// and end markers.
					PutSelectedHelpItemsInLine(sbHelp, grid, 3);
					grid.AppendSelectedRowsHelpEnd(sbHelp);
				}
				else
				{
					GenerateDeprecatedUserSubHelperCode(sbHelp, grid);
				}
			}
			return sbHelp.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			int counter = 0;
			foreach (IGridItem gridItem in baseGridNode.GridItems)
			{
				if (gridItem.IsVariable)
				{
					counter++;
					// The first item on each line gets the comment prefix and tab indent, and
					// later items get a comma separator. Resetting the counter to 0 makes the next
					// item start a new prefixed line.
					if (counter == 1)
					{
						sbHelp.Append("////\t\t&" + gridItem.PropertyName);
					}
					else
					{
						sbHelp.Append(", &" + gridItem.PropertyName);
					}
					if (counter == maxVariablesPerLine)
					{
						counter = 0;
						sbHelp.AppendLine();
					}
				}
			}
			// Ends a partly filled last line. When there are no variables, or the count is an
			// exact multiple of the limit, nothing extra is appended.
			if (counter != 0)
			{
				sbHelp.AppendLine();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			sbHelp.AppendFormat("// Do {0}", baseGridNode.GetMethodName("ResetMultirowIterator"));
			sbHelp.AppendFormat("\r\n// Do {0}", baseGridNode.GetMethodName("GetNextMultirowItem"));
			sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode.GetVariableName("MultiRowHasNext"));
			sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendFormat("\r\n//\t\tDo {0}", baseGridNode.GetMethodName("GetNextMultirowItem"));
			sbHelp.Append("\r\n// EndDo");
		}

		#endregion

		#region Main method
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			// Enter-type events and actions inside a combo get no event method here.
			if (this.EventType == EventTypeEnum.Enter || Parent is ComboNode)
			{
				return null;
			}
			// Image or text actions placed directly in layout content produce no event.
			if (Parent is LayoutContentNode && (this.TypeOfAction == ActionTypeEnum.Image || this.TypeOfAction == ActionTypeEnum.Text))
			{
				return null;
			}
			// Actions in an ActionsNode that ActionsNodeMenuType reports as a menu produce no
			// separate event.
			if (Parent is ActionsNode && ActionsNodeMenuType((ActionsNode)Parent))
			{
				return null;
			}
			return GenerateMainMethodContentForAction();
		}

		#endregion
	}
}
