/*
 * Helpers for code generation of a standalone action node placed in a designer form: reading key
 * values from grid items, locating the enclosing grid, classifying where the node sits among
 * grids, action lists and columns, and emitting the code that loads the security activity list.
 * The class attributes declare the subs, events, variables and control the node contributes, with
 * names built from the {InternalName} template. GenerateSecuritySDTLoadCode returns null when no
 * security names are set, so callers must handle that case. The placement checks look only at the
 * node's own parent chain, at most three levels up.
 */
using System;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Controls;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Nodes.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    [VariableDef("Activity")]
    [ControlDef("ActionControl", ControlType_Enum.DataConsumer, ControlVisibilityType_Enum.Web, "{InternalName}", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "'E_{InternalName}'", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Web, "{InternalName}_Action", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Web, "'E_SetRowPosition({InternalName})'", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Yields a display name and a value expression for a key grid item, returning false with
        /// both outputs null for non-key items and unrecognised item types. Example: attribute
        /// CustomerId gives name and value "CustomerId", while variable Qty gives name "Qty" and
        /// value "&amp;Qty".
        /// </summary>
        private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
        {
            // Outputs are cleared first so every early false return leaves them null.
            name = null;
            value = null;
            if (!item.IsKey)
            {
                return false;
            }
            if (item is AttributeNode)
            {
                name = item.Name;
                value = item.Name;
                return true;
            }
            else if (item is VariableNode)
            {
                name = item.Name;
                value = "&" + item.Name;
                return true;
            }
            else if (item is SDTVariableNode)
            { // Complex SDT Variable Type (SDT member value)
                // The name comes from the SDT member, while the value depends on RowSelection:
                // Single uses the current item reference unchanged and Multiple prefixes the
                // selected item reference with "&". Any other mode returns false, although name
                // has already been set.
                var unProcessedParentSDT = (SDTVariableNode)item;
                name = unProcessedParentSDT.SDTMember.Name;
                if (RowSelection == RowSelectionEnum.Single)
                {
                    value = unProcessedParentSDT.CurrentItemReference;
                    return true;
                }
                else if (RowSelection == RowSelectionEnum.Multiple)
                {
                    value = "&" + unProcessedParentSDT.SelectedItemReference;
                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// The search starts at the node's parent, so the node itself is never returned even when
        /// it is a grid; the result is null if no ancestor is a BaseGridNode.
        /// </summary>
        public BaseGridNode GetContainerGrid(BaseDesignerNode node)
        {
            BaseDesignerNode parent = (BaseDesignerNode)node.Parent;

            while (parent != null && !(parent is BaseGridNode))
            {
                parent = (BaseDesignerNode)parent.Parent;
            }
            return parent as BaseGridNode;
        }

        /// <summary>
        /// Verifies if this standalone action is initialized inside any event regarding the SDT or DB tables load.
        /// </summary>
        private bool IsInitializedInLoadEvent()
        {
            // Placement under grid columns or a free-style section is treated as initialisation
            // within the load event.
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }

        /// <summary>
        /// True when the node sits directly in a grid's Actions node, or in a combo whose Actions
        /// node belongs directly to a grid.
        /// </summary>
        private bool IsStandaloneActionRelatedToGridOrFreestyle
        {
            get
            {
                if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
                {
                    // If this standalone node is inside an Actions node of a grid
                    return true;
                }
                else if (Parent is ComboNode && Parent.Parent is ActionsNode)
                {
                    //If the standalone node is inside a combo of an Actions node, the Actions node must belong to a grid
                    return Parent.Parent.Parent is BaseGridNode;
                }
                return false;
            }
        }

        /// <summary>
        /// Indicates if this standalone action needs a user sub method for setting the current row position.
        /// </summary>
        internal bool NeedSetRowPositionSubrutine { get { return (Confirm == ConfirmTypeEnum.Conditional) && (IsInitializedInLoadEvent()) && !GetParent<BaseGridNode>().IsBlockList; } }

        /// <summary>
        /// Returns true if this head action is inside an Actions node.
        /// </summary>
        private bool InsideActionsNode { get { return Parent is ActionsNode || Parent.Parent is ActionsNode; } }

        /// <summary>
        /// Same two-level parent check as InsideActionsNode, but for a grid columns node.
        /// </summary>
        private bool InsideGridColumnsNode { get { return Parent is GridColumnsNode || Parent.Parent is GridColumnsNode; } }

        /// <summary>
        /// Indicates whether the effective Activity.Name has been defined or not.
        /// </summary>
        protected bool HasSecurityEnabled { get { return !String.IsNullOrEmpty(ActivityName) || !String.IsNullOrEmpty(TransactionName) || !String.IsNullOrEmpty(EntityName); } }

        /// <summary>
        /// Each emitted statement begins with CRLF followed by tabs, so the result starts with a
        /// line break. A fresh activity item gets entity, transaction and activity names as
        /// literals, the program name and the standard activity type, for example
        /// &amp;Item.Activity.EntityName = !"Order" when EntityName is Order. The item is then
        /// added to the activity list; both variable names are resolved from the root element by
        /// id.
        /// </summary>
        internal string GenerateSecuritySDTLoadCode(string tabs)
        {
            if (HasSecurityEnabled)
            {
                StringBuilder code = new StringBuilder();
                string sdtItem = "&" + FormDesignerPart.RootElement.GetVariableNameFromId("ActivityListItem");
                code.AppendFormat("\r\n{1}{0} = new()", sdtItem, tabs);
                code.AppendFormat("\r\n{2}{0}.Activity.EntityName = !\"{1}\"", sdtItem, EntityName, tabs);
                code.AppendFormat("\r\n{2}{0}.Activity.TransactionName = !\"{1}\"", sdtItem, TransactionName, tabs);
                code.AppendFormat("\r\n{2}{0}.Activity.UserActivityType = !\"{1}\"", sdtItem, ActivityName, tabs);
                code.AppendFormat("\r\n{1}{0}.Activity.PgmName = &Pgmname", sdtItem, tabs);
                code.AppendFormat("\r\n{1}{0}.Activity.StandardActivityType = SELDAZOStandardActivityType.{2}", sdtItem, tabs, StandardActivityType);

                // The add comes last so the item is appended only after all its fields are filled.
                code.AppendFormat("\r\n{2}&{0}.Add({1})", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), sdtItem, tabs);

                return code.ToString();
            }
            return null;
        }

        /// <summary>
        /// Returns a string like :DETAILATTRIBUTE = &ATTRIBUTE
        /// </summary>
        private string GetAttributeAssignment(IGridAttributeNode item)
        {
            // Combines the attribute name resolved against the model with the item's variable
            // name; attribute Price with variable Price yields "Price = &Price".
            return item.AttributeReference.GetName(FormDesignerPart.Model) + " = &" + item.VariableName;
        }
    }
}
