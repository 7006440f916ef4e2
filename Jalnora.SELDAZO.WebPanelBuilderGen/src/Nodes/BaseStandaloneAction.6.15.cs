/*
 * Generates source text for a standalone action's user event by appending lines to a
 * StringBuilder: optional activity-log calls come first, then a `Do` of the action's user
 * subroutine. When the action has a grid ancestor, the grid's key items are turned into log
 * name/value pairs. How those pairs are collected depends on the row selection mode: one
 * access-log call for none or single selection, or per-item log entries inside a
 * multiple-selection block. Security code fills an activity list item from the entity, transaction
 * and activity names. A few predicates describe where the action sits in the designer node tree.
 */
using System;
using System.Text;
using Jalnora.Common.Classes;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Classes.Validations;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PatternsResolvers;
using Jalnora.SELDAZO.Common.Properties.Inherited;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.PatternResolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeParse.XsltSupport;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.Common.PropertyTypeConverters.Inherited;
using LanviRa.Utils;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Types;
using Jalnora.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Activity")]
    [MethodDef("ConfirmNo", MethodType_Enum.FormClass, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.FormClass, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]
    [ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [MethodDef("UserSub", MethodType_Enum.FormClass, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
    {
		/// <summary>
		/// Every path except an unhandled selection mode ends with the `Do` of the UserSub method.
		/// Any logging code is emitted before that call, so it is written ahead of the user
		/// subroutine in the generated event.
		/// </summary>
		public void DoUserEvent(StringBuilder sb)
        {
            BaseGridNode containerGrid;
            LanviRa.Utils.ActivityLog.GridKey gridKey;
            string gridKeyElement;
            string gridKeyDataIwg;
            BaseStandaloneAction.RowSelectionEnum sel;

            containerGrid = GetContainerGrid(this);
            // Without a grid ancestor there are no key values, so the access log gets an empty
            // grid key and is emitted whatever ActivityLogValue is. The early return skips the
            // selection handling below.
            if (containerGrid == null)
            {
                #region Standalone action. It's not a Grid Action.

                AddActionAccessLog(this.ActivityLogClass, this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, this.GetModel(), GetEmptyGridKey(), sb);
                sb.AppendLine("Do " + this.GetMethodCodeFromMethodDefinition("UserSub"));
                return;
            	#endregion
            }

            // Only the None and Single cases fill this key, through LogActionAccess; the Multiple
            // case logs each item directly instead.
            gridKey = new LanviRa.Utils.ActivityLog.GridKey();

            #region Single and Multiple Selection commons
            sel = EffectiveRowSelection();
            switch (sel)
            {
                case BaseStandaloneAction.RowSelectionEnum.None:
                    LogActionAccess(sb, containerGrid, gridKey);
                    break;
                case BaseStandaloneAction.RowSelectionEnum.Single:
                    #region single row
                    // The access log is emitted between the single-selection start and end, so the
                    // key expressions are placed inside that selection block.
                    AddSingleSelectionStart(containerGrid, sb);
                    LogActionAccess(sb, containerGrid, gridKey);
                    AddSingleSelectionEnd(containerGrid, sb);

                    #endregion
                    break;
                case BaseStandaloneAction.RowSelectionEnum.Multiple:
                    #region multiple rows

                    // With any value other than FullData, multiple selection emits no logging at
                    // all, only the final `Do` line. With FullData the order is: header, selection
                    // start, one item per resolvable key element, custom items, selection end,
                    // footer.
                    if (this.ActivityLogValue == ActivityLogValue.FullData)
                    {
                        AddActivityLogHeader(this.ActivityLogDefaultItems, this.GetModel(), GetActivityLogHeaderSettings(), null, sb);
                        AddMultipleSelectionStart(containerGrid, sb);

                        foreach (var item in containerGrid.GridItems)
                        {
                            if (GetGridKeyItemLogData(item, out gridKeyElement, out gridKeyDataIwg))
                            {
                                // Key items for which GetExpressionToLog returns false are
                                // skipped, so no log item is written for them.
                                if (LanviRa.Utils.ActivityLog.GetExpressionToLog(GetTypedObject(item), gridKeyElement, gridKeyDataIwg, out (string ElementToLog, string Value) elementToLog))
                                    AddActivityLogItem(elementToLog.ElementToLog, elementToLog.Value, sb);
                            }
                        }

                        AddActivityLogItems(this.ActivityLogItems, sb);
                        AddMultipleSelectionEnd(containerGrid, sb);
                        AddActivityLogFooter(GetActivityLogFooterSettings(), this.ActivityLogClass, sb);
                    }

                    #endregion
                    break;
                default:
                    // An unknown mode is reported as a generator error, but code generation
                    // continues and the `Do` line below is still appended.
                    LogGeneratorError("Unhandled Row Selection mode in grid " + GetNodeName(containerGrid) + ".");
                    break;
            }
            #endregion

            sb.AppendLine("Do " + this.GetMethodCodeFromMethodDefinition("UserSub"));
        }

        /// <summary>
        /// Emits nothing unless ActivityLogValue is FullData. Otherwise every grid key item that
        /// yields log data is added to gridKey, and then a single access-log call is written for
        /// the whole key.
        /// </summary>
        private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, LanviRa.Utils.ActivityLog.GridKey gridKey)
        {
            string gridKeyElement;
            string gridKeyDataIwg;

            if (this.ActivityLogValue != ActivityLogValue.FullData)
                return;

            foreach (var item in containerGrid.GridItems)
            {
                if (GetGridKeyItemLogData(item, out gridKeyElement, out gridKeyDataIwg))
                {
                    gridKey.AddItem(gridKeyElement, gridKeyDataIwg, GetTypedObject(item));
                }
            }
            AddActionAccessLog(this.ActivityLogClass, this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, this.GetModel(), gridKey, sb);
        }

        /// <summary>
        /// Both out values stay null whenever the method returns false, which covers non-key items
        /// and unsupported item types. For a variable item named CustomerId the result is name
        /// "CustomerId" and value "&amp;CustomerId"; an attribute item would give "CustomerId" for
        /// both.
        /// </summary>
        private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
        {
            SDTVariableNode sdtVariable;

            name = null;
            value = null;
            if (!IsGridKeyItem(item))
                return false;

            if (item is AttributeNode)
            {
                name = item.DataIwgName;
                value = item.DataIwgName;
                return true;
            }
            if (item is VariableNode)
            {
                name = item.DataIwgName;
                value = "&" + item.DataIwgName;
                return true;
            }
            if (!(item is SDTVariableNode))
                return false;

            sdtVariable = (SDTVariableNode)item;
            name = sdtVariable.Variable.Name;
            // This uses RowSelection, not EffectiveRowSelection as DoUserEvent does. Any mode
            // other than Single or Multiple makes the item unusable for logging.
            switch (RowSelection)
            {
                case RowSelectionEnum.Single:
                    value = GridItemDataSDTName(sdtVariable);
                    break;
                case RowSelectionEnum.Multiple:
                    value = "&" + GridItemDataSDTColNames(sdtVariable);
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The node itself is never tested; the search starts at its parent. The walk stops at the
        /// first BaseGridNode ancestor. It returns null when it reaches a parent that is missing or
        /// not a BaseDesignerNode.
        /// </summary>
        public BaseGridNode GetContainerGrid(BaseDesignerNode node)
        {
            BaseDesignerNode parent;
            parent = node.Parent as BaseDesignerNode;
            while (parent != null && !(parent is BaseGridNode))
                parent = parent.Parent as BaseDesignerNode;
            return parent as BaseGridNode;
        }
        
        /// <summary>
        /// True when any ancestor is a grid columns node or a free-style section node.
        /// </summary>
        private bool IsInitializedInLoadEvent()
        {
            return (this.IsInsideParentType<GridColumnsNode>() || (this.IsInsideParentType<FreeStyleSectionNode>()));
        }

        /// <summary>
        /// Matches exactly two shapes: an Actions node directly under a grid, or an action group
        /// inside such an Actions node.
        /// </summary>
        private bool IsStandaloneActionRelatedToGridOrFreestyle
        {
            get
            {
                return (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode) ||
                       this.Parent is ActionGroupNode  && this.Parent.Parent is ActionsNode  && this.Parent.Parent.Parent is BaseGridNode;
            }
        }

        /// <summary>
        /// A row-position subroutine is needed only when all three hold: confirmation is
        /// conditional, the action is inside grid columns or a free-style section, and the parent
        /// grid does not keep its current row when the user answers no.
        /// </summary>
        internal bool NeedSetRowPositionSubrutine => this.Confirm == ConfirmTypeEnum.Conditional &&
               this.IsInitializedInLoadEvent() &&
               !this.GetParent<BaseGridNode>().KeepCurrentRowOnConfirmNo;

        /// <summary>
        /// True when either the parent or the grandparent is an Actions node, so actions inside a
        /// group also match.
        /// </summary>
        private bool InsideActionsNode => (this.Parent is ActionsNode ||
                                          (this.Parent.Parent is ActionsNode));

		#region Security

		/// <summary>
		/// Any one of the three names being non-empty is enough to turn security on.
		/// </summary>
		protected bool HasSecurityEnabled
		{
			get
			{
				return (!String.IsNullOrEmpty(this.ActivityName) ||
						!String.IsNullOrEmpty(this.TransactionName) ||
						!String.IsNullOrEmpty(this.EntityName));
			}
		}

		/// <summary>
		/// Returns null when security is off. Otherwise the generated code creates a new form-level
		/// ActivityListItem, copies the entity, transaction and activity names into it as
		/// `!`-prefixed quoted literals, sets the program name and standard activity type, and adds
		/// the item to the form-level ActivityList.
		/// </summary>
		internal string GenerateSecuritySDTLoadCode()
		{
			StringBuilder sb;
            string SDTItem;
            if (HasSecurityEnabled)
            {
				sb = new StringBuilder();
                SDTItem = "&" + GetFormLevelVariableName(this.FormDesignerPart.RootElement, "ActivityListItem");
				sb.AppendLine(String.Format("{0} = new()", SDTItem));//a new instance                
                sb.AppendLine(String.Format("{0}.Activity.EntityName = !\"{1}\"", SDTItem, this.EntityName));
                sb.AppendLine(String.Format("{0}.Activity.TransactionName = !\"{1}\"", SDTItem, this.TransactionName));
                sb.AppendLine(String.Format("{0}.Activity.UserActivityType = !\"{1}\"", SDTItem, this.ActivityName));
                sb.AppendLine(SDTItem + ".Activity.PgmName = &Pgmname");
                sb.AppendLine(String.Format("{0}.Activity.StandardActivityType = SELDAZOStandardActivityType.{1}", SDTItem, this.StandardActivityType));
                sb.AppendLine("&" + GetFormLevelVariableName(this.FormDesignerPart.RootElement, "ActivityList") + ".Add(" + SDTItem + ")");
				return sb.ToString();
			}
			return null;
		}

		#endregion

		#region Forms paths
		/// <summary>
		/// Produces a line of the form `Table = &amp;QualifiedName`, with the table resolved from
		/// the item's attribute against the form's model.
		/// </summary>
		private string GetAttributeAssignment(IGridAttributeNode item)
        {
            return GetTableName(item.Attribute, this.FormDesignerPart.Model) + " = &" + item.QualifiedName;
        }
	    #endregion
    }
}
