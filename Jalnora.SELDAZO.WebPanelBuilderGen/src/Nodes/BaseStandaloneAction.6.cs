/*
 * Generates the source text for a standalone action's user event, appending activity-log code and
 * then a call to the action's user subroutine into a shared StringBuilder. DoUserEvent first finds
 * the nearest enclosing grid; when there is one, the grid's effective row-selection mode decides
 * how row keys are gathered and logged, and without one a single logging call is written.
 * GetGridKeyItemLogData supplies the name and value for each grid item in both paths. The other
 * members are placement checks over the parent chain and builders for the security list-item code
 * and item assignments.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Utils;
using LanviRa.Resources;
using GridKey = LanviRa.Utils.ActivityLog.GridKey;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[ControlDef("ActionControl", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("UserSub", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		public void DoUserEvent(StringBuilder sb)
		{
			// Null here means the action sits outside any grid, which sends it to the non-grid
			// logging branch at the bottom.
			BaseGridNode containerGrid = GetContainerGrid(this);
			if (containerGrid != null)
			{
				// A fresh key for each call; LogActionAccess fills it only when logging is
				// Default.
				GridKey gridKey = new GridKey();

				RowSelectionEnum rowSelection = EffectiveRowSelection();

				switch (rowSelection)
				{
					case RowSelectionEnum.None:
						LogActionAccess(sb, containerGrid, gridKey);
						break;
					case RowSelectionEnum.Single:
						// In Single mode, code is emitted on both sides of the access log, so the
						// log text lands between these two calls.
						BjegA3ckjLXVqV70RcN(containerGrid, sb);
						LogActionAccess(sb, containerGrid, gridKey);
						UJLcmYcHA9cE4tj0GBi(containerGrid, sb);
						break;
					case RowSelectionEnum.Multiple:
						//Activity Log
						if (ActivityLogValue == ActivityLogValue.Default)
						{
							PODovrcjfmHFBpXPKZ1(ActivityLogDefaultItems, Jee63rcuQVmS5jQsXa0(this), TOs0ktc2jwDAvTdPGyh(), null, sb);
							CQMqsccQwkiKYOCGwnu(containerGrid, sb);
							foreach (IGridItem item in containerGrid.GridItems)
							{
								// Items with no key data, or whose data GetExpressionToLog cannot
								// turn into an expression, are skipped and add no log line.
								if (GetGridKeyItemLogData(item, out string name, out string value)
									&& LanviRa.Utils.ActivityLog.GetExpressionToLog((ITypedObject)mapxrycPpDbPO4x5moP(item), name, value, out var expressionToLog))
								{
									pPZZsoceApgtCSj5iTZ(expressionToLog.Item1, expressionToLog.Item2, sb);
								}
							}
							d8kAaUchND5mn1Fi0Oh(ActivityLogItems, sb);
							AETO08cM44gWbPJaSdB(containerGrid, sb);
							KV0TEdcEAigJ67VpHVk(RjMya3cNkMV2vNoDIiT(), ActivityLogClass, sb);
						}
						break;
					default:
						// Any mode beyond the three handled ones fails validation instead of
						// emitting partial code.
						FailValidation($"Unhandled Row Selection mode in grid {containerGrid.Name}.");
						break;
				}
			}
			else
			{
				yXOg5AcUOhUPRZvvXAA(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Jee63rcuQVmS5jQsXa0(this), OwZk91cDL1VO8cweAwm(), sb);
			}

			// Runs after every branch, so the user subroutine call always follows whatever logging
			// code was written.
			AQdIKOItyMvm2IYAgwy(sb, du1BEsIRXsqecBu8MYR("Do ", gO48a4c8b3VXjgfiLuB(this, "UserSub")));
		}

		private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, GridKey gridKey)
		{
			// With any value other than Default, this method appends nothing.
			if (ActivityLogValue == ActivityLogValue.Default)
			{
				foreach (var item in containerGrid.GridItems)
				{
					// Every grid item with key data adds its name and value to the same key, and
					// then one logging call uses the combined key.
					if (GetGridKeyItemLogData(item, out var name, out var value))
					{
						vUJVM1cFqdmej5nmPGa(gridKey, name, value, mapxrycPpDbPO4x5moP(item));
					}
				}

				yXOg5AcUOhUPRZvvXAA(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Jee63rcuQVmS5jQsXa0(this), gridKey, sb);
			}
		}

		private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
		{
			// Both outputs start as null. An SDT variable can get a name and still return false
			// when RowSelection is neither Single nor Multiple, so callers must use the outputs
			// only on a true result.
			name = value = null;
			if (jSkFbOcWAVCSf7CYgcg(item))
			{
				var attrNode = item as AttributeNode;
				VariableNode varNode = item as VariableNode;
				SDTVariableNode sdtVarNode = item as SDTVariableNode;
				if (attrNode != null)
				{
					// Attribute and plain variable items use the same helper result for both name
					// and value.
					name = (string) Hi9Y6QcT6ktNWK5BGqU(attrNode);
					value = (string) Hi9Y6QcT6ktNWK5BGqU(attrNode);
					return true;
				}
				else if (varNode != null)
				{
					name = (string) JdS68DcJIHdXBIjB3Ip(varNode);
					value = (string) JdS68DcJIHdXBIjB3Ip(varNode);
					return true;
				}
				else if (sdtVarNode != null)
				{
					name = (string) YZ8gmvcIYYVioc1mJoZ(TVbw2XcmMgPDJEe7qrD(sdtVarNode), DKMmXUcwMd4V3nZEX2v(sdtVarNode));
					// This reads RowSelection, not EffectiveRowSelection. Single takes a direct
					// value, while Multiple builds the value from "&" and another SDT helper
					// result.
					if (RowSelection == RowSelectionEnum.Single)
					{
						value = (string) QOnH64ccCMThFbbeuia(sdtVarNode);
						return true;
					}
					if (RowSelection == RowSelectionEnum.Multiple)
					{
						value = (string) du1BEsIRXsqecBu8MYR("&", xknVVOcsp595hHhsZW0(sdtVarNode));
						return true;
					}
				}
			}
			return false;
		}

		public BaseGridNode GetContainerGrid(BaseDesignerNode node)
		{
			// The walk starts at the parent, so a grid node never counts as its own container. The
			// first grid ancestor found is returned, or null when the root is reached.
			BaseDesignerNode parent = (BaseDesignerNode)node.Parent;
			while (parent != null && !(parent is BaseGridNode))
				parent = (BaseDesignerNode)parent.Parent;
			return parent as BaseGridNode;
		}

		private bool IsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		private bool IsStandaloneActionRelatedToGridOrFreestyle
		{
			get
			{
				// True for an action directly under a grid's actions node, or inside an action
				// group within that actions node.
				if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
					return true;
				if (Parent is ActionGroupNode && Parent.Parent is ActionsNode)
					return Parent.Parent.Parent is BaseGridNode;
				return false;
			}
		}

		/// <summary>
		/// A row-position subroutine is needed only for conditional confirmation of an action set
		/// up in the load event, and only when the check on the parent grid fails.
		/// </summary>
		internal bool NeedSetRowPositionSubrutine =>
			Confirm == ConfirmTypeEnum.Conditional && IsInitializedInLoadEvent() && !Nl5MRfcxhj4X7m5cJwO(GetParent<BaseGridNode>());

		private bool InsideActionsNode => Parent is ActionsNode || Parent.Parent is ActionsNode;

		internal string GenerateSecuritySDTLoadCode()
		{
			// Returns null when Security is off, so callers must handle a missing block.
			if (Security)
			{
				StringBuilder sb = new StringBuilder();
				string varName = (string) du1BEsIRXsqecBu8MYR("&", erQfAqIGicZhubnG7Xn(FormDesignerPart.RootElement, "ActivityListItem"));

				// The item is created first so the field assignments below act on a new instance.
				// It is added to the list last, after all its fields are set.
				AQdIKOItyMvm2IYAgwy(sb, du1BEsIRXsqecBu8MYR(varName, " = new()"));
				AQdIKOItyMvm2IYAgwy(sb, g5S9iIc94pQOFrkPasy(varName, ".Activity.EntityName = !\"", EntityName, "\""));
				AQdIKOItyMvm2IYAgwy(sb, g5S9iIc94pQOFrkPasy(varName, ".Activity.TransactionName = !\"", TransactionName,
					"\""));
				AQdIKOItyMvm2IYAgwy(sb, g5S9iIc94pQOFrkPasy(varName, ".Activity.UserActivityType = !\"", ActivityName,
					"\""));
				AQdIKOItyMvm2IYAgwy(sb,
					du1BEsIRXsqecBu8MYR(varName, ".Activity.PgmName = &Pgmname"));
				// For example, a StandardActivityType of X yields
				// "<var>.Activity.StandardActivityType = SELDAZOStandardActivityType.X".
				AQdIKOItyMvm2IYAgwy(sb, string.Format("{0}.Activity.StandardActivityType = SELDAZOStandardActivityType.{1}",
					varName, StandardActivityType));
				AQdIKOItyMvm2IYAgwy(sb, UgEykDcyvvwVFDgrkMC(new string[]
				{
					"&", (string) erQfAqIGicZhubnG7Xn(FormDesignerPart.RootElement, "ActivityList"), ".Add(", varName, ")"
				}));
				return sb.ToString();
			}

			return null;
		}

		/// <summary>
		/// Returns text of the form "&lt;left&gt; = &amp;&lt;right&gt;", with the left side built
		/// from the item and the form designer part, and the right side from the item alone.
		/// </summary>
		private string GetItemAssignment(IGridAttributeNode item) => (string) bjM01fcL0CqwBtrAmef(
			D2Me9EcADuAUXipyXTA(GBdJ0bciqjDymDrgbbx(item), UJ7g2ycvyRwgNPq0xMv(FormDesignerPart)), " = &",
			hZf8QUcVd4vSqVch71G(item));
	}
}
