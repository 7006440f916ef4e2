/*
 * Produces the source text for a standalone action's generated methods: the main event, the click
 * event, the row-position loop, the confirm-cancel subroutine and helper comments for the user
 * subroutine and confirmation flag. Each generator is bound to a method name through
 * BaseDesignerNodeMethodImplementer and returns null when the action's placement or settings call
 * for no code. Most decisions read the node's parent chain (ActionsNode, ActionGroupNode,
 * LayoutContentNode, BaseGridNode) together with Type, EventType and Confirm. IsValid separately
 * checks whether image-related properties hold a required value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Phases;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.InteractiveCondition, "{InternalName}", true)]
	[MethodDef("Event", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.InteractiveCondition, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.InteractiveCondition, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Custom, MethodVisibilityType_Enum.InteractiveCondition, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("UserSub", MethodType_Enum.Custom, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Custom, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[VariableDef("Action", VariableVisibilityType_Enum.InteractiveCondition, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Accepts only Image, DisableImage and DisableType; any other property name throws
		/// WebPanelDesignerException. A false result means a value is missing where one is
		/// required.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			if (propertyName == "Image")
			{
				// Image must be non-null only for image actions; for any other Type every value,
				// including null, passes.
				if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					return value != null;

				return true;
			}

			if (propertyName == "DisableImage")
			{
				// DisableImage is required only when all three hold: image action, DisableType set
				// to Disable, and a non-empty condition text. With Type=Image and
				// DisableType=Disable but no condition, a null value still passes.
				if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image &&
					propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable &&
					!string.IsNullOrEmpty(GetConditionText(propertyBag)))
				{
					return value != null;
				}

				return true;
			}

			if (propertyName == "DisableType")
			{
				return true;
			}

			throw new WebPanelDesignerException(string.Format("Invalid property: {0}", propertyName));
		}

		public virtual bool IsComboAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return false; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			yield break;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
			// Checks run in order: Enter events, actions inside a group, and ActionsNode parents
			// that generate no artifact all yield null before placement is tested.
			if (EventType == EventTypeEnum.Enter)
				return null;

			if (((IBaseDesignerNode)this).GetParentGeneratedPart<Node>() is ActionGroupNode)
				return null;

			if (((IBaseDesignerNode)this).GetParent<Node>() is ActionsNode)
			{
				if (!GeneratesArtifact((ActionsNode)((IBaseDesignerNode)this).GetParent<Node>()))
					return null;
			}

			if (!(((IBaseDesignerNode)this).GetParentGeneratedPart<Node>() is LayoutContentNode))
				return null;

			// Only text or image actions placed in layout content get their body here;
			// GenerateMainMethodForAction returns null for exactly that case, so the body is
			// emitted once.
			if (Type == ActionTypeEnum.Text || Type == ActionTypeEnum.Image)
				return GenerateMainMethodContentForAction();

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			if (!NeedSetRowPositionSubrutine)
				return null;

			// The grid ancestor is used without a null check, so the NeedSetRowPositionSubrutine
			// flag is expected only for actions under a grid.
			BaseGridNode baseGridNode = ((IBaseDesignerNode) this).GetParent<BaseGridNode>();
			StringBuilder sb = new StringBuilder();
			IEnumerable<string> conditions;

			if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				// The row counts as the changed one when any non-key column reports
				// .Changed, so the generated If joins the conditions with " or ". With no non-key
				// items the If is left with an empty condition.
				conditions = baseGridNode.GridAttributes.Where(gridItem => !gridItem.IsKey).Select(gridAttNode => gridAttNode.AttributeName + ".Changed");
				// With non-key attributes CustomerName and CustomerPhone this emits "If
				// CustomerName.Changed or CustomerPhone.Changed" inside the For Each.
				sb.KBAppendLine(string.Format("For Each line in {0}", this.GetGridName(baseGridNode)));
				sb.KBAppendLine(string.Format("If {0}", string.Join(" or ", conditions.ToArray())));
				DoUserEvent(sb);
				// Exit leaves the loop after the first changed row, so the user event runs at most
				// once for base-table grids.
				sb.KBAppendLine("Exit");
				sb.KBAppendLine("EndIf");
				sb.KBAppendLine("EndFor");
			}
			else if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				// Cast<SDTVariableNode> throws InvalidCastException if any non-key SDT grid item
				// is of another node type.
				conditions = baseGridNode.GridSDTVariables.Where(gridItem => !gridItem.IsKey).Cast<SDTVariableNode>().Select(gridVarNode => gridVarNode.VariableName + ".Changed");
				sb.KBAppendLine(string.Format("For Each line in {0}", this.GetGridName(baseGridNode)));
				sb.KBAppendLine(string.Format("If {0}", string.Join(" or ", conditions.ToArray())));
				DoUserEvent(sb);
				// No Exit is emitted here, so the user event runs for every changed row.
				sb.KBAppendLine("EndIf");
				sb.KBAppendLine("EndFor");
			}
			else
			{
				// Every other grid type builds its conditions from GridVariables names.
				conditions = baseGridNode.GridVariables.Where(gridItem => !gridItem.IsKey).Select(gridVarNode => gridVarNode.VariableName + ".Changed");
				sb.KBAppendLine(string.Format("For Each line in {0}", this.GetGridName(baseGridNode)));
				sb.KBAppendLine(string.Format("If {0}", string.Join(" or ", conditions.ToArray())));
				DoUserEvent(sb);
				sb.KBAppendLine("EndIf");
				sb.KBAppendLine("EndFor");
			}

			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoSubroutineCode()
		{
			// The subroutine body is a single comment line; it is produced only for conditional
			// confirmation with GenerateConfirmNoSubroutine set.
			if (Confirm == ConfirmTypeEnum.Conditional && GenerateConfirmNoSubroutine)
			{
				StringBuilder sb = new StringBuilder();
				sb.KBAppendLine("// This subrutine is executed when the user cancels the confirmation dialog");
				return sb.ToString();
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				// The variable names come from the level's WebFormNode. With ConfirmationRequired
				// "Req" and ConfirmMessage "Msg" the result is three CRLF-separated lines: "//&Req
				// = True", "//&Msg = \".........\"" and an active "&Req = True".
				WebFormNode webFormNode = ((IBaseDesignerNode)((IBaseDesignerNode)this).GetParent(PartType.Level)) as WebFormNode;
				return
					string.Format("//&{0} = True\r\n" +
						"//&{1} = \".........\"",
						webFormNode.GetPropertyValueString("ConfirmationRequired"),
						webFormNode.GetPropertyValueString("ConfirmMessage")) +
					string.Format("\r\n&{0} = True",
						webFormNode.GetPropertyValueString("ConfirmationRequired"));
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sbHelp = new StringBuilder();
			BaseGridNode baseGridNode = null;

			// The grid is found either as the parent of the ActionsNode holding the action, or
			// three levels up when the action sits in an ActionGroupNode inside an ActionsNode;
			// any other placement leaves it null.
			if (((IBaseDesignerNode)this).GetParent<Node>() is ActionsNode)
				baseGridNode = ((IBaseDesignerNode)((IBaseDesignerNode)this).GetParent<Node>()).GetParent<Node>() as BaseGridNode;
			else if (((IBaseDesignerNode)this).GetParent<Node>() is ActionGroupNode &&
				((IBaseDesignerNode)((IBaseDesignerNode)this).GetParent<Node>()).GetParent<Node>() is ActionsNode)
				baseGridNode = ((IBaseDesignerNode)((IBaseDesignerNode)((IBaseDesignerNode)this).GetParent<Node>()).GetParent<Node>()).GetParent<Node>() as BaseGridNode;

			// Returns an empty string, not null, when no grid is found or row selection is None.
			if (baseGridNode == null || EffectiveRowSelection() == RowSelectionEnum.None)
				return sbHelp.ToString();

			if (EffectiveRowSelection() == RowSelectionEnum.Single)
			{
				sbHelp.KBAppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
			}
			else
			{
				// For multi-row selection, a grid with no items gets the older iterator loop as
				// comments; otherwise the selected variables are listed three per line.
				if (baseGridNode.GridItems.Count == 0)
					GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
				else
				{
					sbHelp.KBAppendLine("////\t Specific User Code - You can use the following variables");
					PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
				}
			}

			return sbHelp.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			// Counts the items on the current output line and resets after each line break. Five
			// eligible items A to E with a maximum of 3 give "////\t\t&A, &B, &C", a line break,
			// then "////\t\t&D, &E".
			int linesWritten = 0;

			foreach (IGridItem gridItem in baseGridNode.GridItems)
			{
				if (!this.IsDispSelectionGridItem(gridItem))
					continue;

				linesWritten++;

				if (linesWritten == 1)
					sbHelp.KBAppendText("////\t\t&" + gridItem.InternalName);
				else
					sbHelp.KBAppendText(", &" + gridItem.InternalName);

				if (linesWritten == maxVariablesPerLine)
				{
					linesWritten = 0;
					sbHelp.KBAppendLine();
				}
			}

			// Closes a partial last line; when the item count is a multiple of the maximum, the
			// loop already ended the line.
			if (linesWritten != 0)
				sbHelp.KBAppendLine();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			// Writes a commented iterator loop built from the grid's full subroutine names and its
			// MultiRowHasNext variable name.
			sbHelp.KBAppendLine("// Do " + baseGridNode.GetFullSubroutineName("ResetMultirowIterator"));
			sbHelp.KBAppendLine("// Do " + baseGridNode.GetFullSubroutineName("GetNextMultirowItem"));
			sbHelp.KBAppendLine("// Do While &" + baseGridNode.GetPropertyValueString("MultiRowHasNext") + " = True");
			sbHelp.KBAppendLine("//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.KBAppendLine("//\t\tDo " + baseGridNode.GetFullSubroutineName("GetNextMultirowItem"));
			sbHelp.KBAppendLine("// EndDo");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			// Enter events never get a main event method.
			if (EventType == EventTypeEnum.Enter)
				return null;

			// Inside an action group, the SELDAZOCore generator supplies the event itself, so
			// none is generated here.
			if (((IBaseDesignerNode)this).GetParentGeneratedPart<Node>() is ActionGroupNode)
			{
				WebFormNode webFormNode = ((IBaseDesignerNode)((IBaseDesignerNode)this).GetParent(PartType.Level)) as WebFormNode;
				if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.SELDAZOCore)
					return null;
			}

			// Text and image actions in layout content get their body from GenerateClickEventCode
			// instead, so returning null here avoids a duplicate.
			if (((IBaseDesignerNode)this).GetParentGeneratedPart<Node>() is LayoutContentNode)
			{
				if (Type == ActionTypeEnum.Text || Type == ActionTypeEnum.Image)
					return null;
			}

			// An ActionsNode parent that generates no artifact suppresses the event.
			if (((IBaseDesignerNode)this).GetParent<Node>() is ActionsNode)
			{
				if (!GeneratesArtifact((ActionsNode)((IBaseDesignerNode)this).GetParent<Node>()))
					return null;
			}

			// Shares GenerateMainMethodContentForAction with the click event, so both paths emit
			// the same body.
			return GenerateMainMethodContentForAction();
		}
	}
}
