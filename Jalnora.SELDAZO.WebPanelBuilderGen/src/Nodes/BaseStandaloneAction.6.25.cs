/*
 * Generates code fragments for a standalone action node in a web panel designer; the class
 * attributes declare the variables, the control and the events whose names are templated on
 * {InternalName}. The members place the node by walking its Parent chain through grid, actions,
 * combo, columns and free-style section nodes. They combine that placement with the Confirm,
 * RowSelection and security name settings to decide what code to emit. The code is built as
 * strings that use variable names looked up by id through
 * FormDesignerPart.RootElement.GetVariableNameFromId.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Udm.Framework;
using Artech.Architecture.UI.Framework.Selection;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.NodeSerialization;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using LanviRa.Resources;
using Artech.Genexus.Common.Resolvers;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [BaseStandaloneActionNodeSerializer]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.SCRIPT, "{InternalName}_Action", IsLazy = true)]
	[ControlDef("ActionControl", ControlType_Enum.EditBox, ControlVisibilityType_Enum.DECLARE, "{InternalName}", IsLazy = true)]
	[MethodDef("ClickEvent", Type=MethodType_Enum.EVENT, VisibilityType=MethodVisibilityType_Enum.DECLARE, Template="&{InternalName}_Action.Click", IsLazy = true)]
	[MethodDef("UserSub", Type = MethodType_Enum.USER_SUBROUTINE, VisibilityType = MethodVisibilityType_Enum.PRIVATE, Template = "'U_{InternalName}'")]
	[MethodDef("Event", VisibilityType = MethodVisibilityType_Enum.DECLARE, Template = "'E_{InternalName}'" , IsLazy = true )]
	[MethodDef("SetRowPosition", Type = MethodType_Enum.USER_SUBROUTINE, VisibilityType = MethodVisibilityType_Enum.DECLARE, Template = "'E_SetRowPosition({InternalName})'", IsLazy = true)]
	[MethodDef("ConfirmNo", Type = MethodType_Enum.USER_SUBROUTINE, VisibilityType = MethodVisibilityType_Enum.PRIVATE, Template = "'U_ConfirmNo({InternalName})'")]
	public abstract partial class BaseStandaloneAction : NoSkipAction
	{
		#region GenXDGridKeyLogData

		#region "GetGridKeyItemLogData"

		/// <summary>
		/// Returns false with both outputs null for a non-key item or an unhandled node type. For
		/// an SDT variable whose RowSelection is neither Single nor Multiple it also returns false,
		/// with name already set and value null.
		/// </summary>
		bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
        {
            name = null;
            value = null;

            if (!item.IsKey)
            {
                return false;
            }

            if (item is AttributeNode)
            {
                // An attribute is referenced by its bare name, so name and value are equal; a
                // variable gets the & prefix, so Customer becomes &Customer.
                name = item.Name;
                value = item.Name;
            }
            else if (item is VariableNode)
            {
                name = item.Name;
                value = "&" + item.Name;
            }
            else if (item is SDTVariableNode)
            {
                SDTVariableNode sdtItem = (SDTVariableNode)item;
                name = sdtItem.Variable.Name;

                // With single selection the value is the SDT expression from GetSDT; with multiple
                // selection it is the variable itself.
                if (RowSelection == RowSelectionEnum.Single)
                {
                    value = sdtItem.GetSDT();
                }
                else if (RowSelection == RowSelectionEnum.Multiple)
                {
                    value = "&" + sdtItem.Name;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }

		#endregion

		#endregion

		#region Get if is Initialized In Load Event

		public BaseGridNode GetContainerGrid(BaseDesignerNode node)
		{
			// The search starts at the parent, so a grid passed in is never returned for itself;
			// the result is the nearest BaseGridNode ancestor, or null once the root is passed.
			BaseDesignerNode p = node.Parent;

			while (p != null)
			{
				if (p is BaseGridNode)
				{
					return p as BaseGridNode;
				}

				p = p.Parent;
			}

			return null;
		}

		/// <summary>
		/// Matches grid columns or a free-style section at any depth above the node;
		/// NeedSetRowPositionSubrutine uses this result.
		/// </summary>
		bool IsInitializedInLoadEvent() => IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();

		#endregion

		#region Helpers

		/// <summary>
		/// Matches exactly two shapes, grid &gt; actions &gt; this and grid &gt; actions &gt; combo
		/// &gt; this; &amp;&amp; binds tighter than ||, so each line is one whole alternative.
		/// </summary>
		bool IsStandaloneActionRelatedToGridOrFreestyle =>
			Parent is ActionsNode && Parent.Parent is BaseGridNode ||                   //Standalone inside Grid
			Parent is ComboNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode;   //Standalone inside Combo


		/// <summary>
		/// A conditional confirmation on an action under grid columns or a free-style section needs
		/// the row-position subroutine, unless the enclosing grid's loop has a composed row id.
		/// </summary>
		internal bool NeedSetRowPositionSubrutine => Confirm == ConfirmTypeEnum.Conditional && IsInitializedInLoadEvent() && !GetParent<BaseGridNode>().HasComposedRowIdLoopPart;

		/// <summary>
		/// Looks only at the parent and the grandparent, so an action nested one level down, such
		/// as inside a combo, still counts.
		/// </summary>
		bool InsideActionsNode => Parent is ActionsNode || Parent.Parent is ActionsNode;

		bool InsideGridColumnsNode => Parent is GridColumnsNode || Parent.Parent is GridColumnsNode;

		/// <summary>
		/// Any one non-empty name among activity, transaction and entity turns security on.
		/// </summary>
		protected bool HasSecurityEnabled => !String.IsNullOrEmpty(ActivityName) || !String.IsNullOrEmpty(TransactionName) || !String.IsNullOrEmpty(EntityName);

		#endregion

		#region "Variables"

		#region Security Code

		/// <summary>
		/// Returns null when security is off. Otherwise it returns lines that each start with CRLF
		/// plus tabs, which create the activity list item, fill its Activity fields and add it to
		/// the ActivityList variable.
		/// </summary>
		internal string GenerateSecuritySDTLoadCode(string tabs)
		{
			if (HasSecurityEnabled)
			{
				StringBuilder sb = new StringBuilder();

				string activityListItem = "&" + FormDesignerPart.RootElement.GetVariableNameFromId("ActivityListItem");

				sb.AppendFormat("\r\n{1}{0} = new()", activityListItem, tabs);
				// Names are written as !"..." literals, and an empty name still produces an
				// assignment of an empty literal.
				sb.AppendFormat("\r\n{2}{0}.Activity.EntityName = !\"{1}\"", activityListItem, EntityName, tabs);
				sb.AppendFormat("\r\n{2}{0}.Activity.TransactionName = !\"{1}\"", activityListItem, TransactionName, tabs);
				sb.AppendFormat("\r\n{2}{0}.Activity.UserActivityType = !\"{1}\"", activityListItem, ActivityName, tabs);
				sb.AppendFormat("\r\n{1}{0}.Activity.PgmName = &Pgmname", activityListItem, tabs);
				sb.AppendFormat("\r\n{1}{0}.Activity.StandardActivityType = SELDAZOStandardActivityType.{2}", activityListItem, tabs, StandardActivityType);
				sb.AppendFormat("\r\n{2}&{0}.Add({1})", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), activityListItem, tabs);

				return sb.ToString();
			}
			else
			{
				return null;
			}
		}

		#endregion

		#region "DoesRowExist Subroutine Body"

		string GetRowExistsAssignment(IGridAttributeNode item)
		{
			// Builds one assignment that copies the item's assigned variable into the variable
			// registered for its attribute id, in the form "&X = &Y".
			return "&" + FormDesignerPart.RootElement.GetVariableNameFromId(item.GetAttributeIdBasedOnName())  + " = &" + item.AssignedVariableName;
		}

		#endregion
		#endregion
	}

}
