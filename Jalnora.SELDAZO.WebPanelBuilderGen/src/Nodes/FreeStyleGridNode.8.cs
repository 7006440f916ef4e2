/*
 * Represents a free-style grid in the designer: a grid whose row layout comes from a
 * FreeStyleSectionNode child rather than from columns. It gathers the variables, SDT variables,
 * attributes and in-row actions that belong to this grid and not to a nested Grid or another
 * FreeStyleGrid. These collections then drive refresh, load, selection-summary and grid-key
 * generation. Two rendering paths produce markup: GridWebForm writes classic web-form tags and
 * GetGridAbstractWebForm writes a responsive layout. Both start from the property dictionary built
 * by GetPropertiesForGridControl and walk the section's children in order. Several base hooks are
 * overridden to turn off standard actions, order selection and check-all generation.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Helper;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Core.Data;
using Jalnora.Core.UI;
using Jalnora.Core.UI.Data;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Actions;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SD;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.CommonWebPrompt;
using Jalnora.SELDAZO.Common.Helpers.Images;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.UnknowAttributes;
using Jalnora.SELDAZO.Domain;
using Jalnora.SELDAZO.E2E.Wrappers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.HTMLGeneratorInfra;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.TAB;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.OD.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.MDA;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Events;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Expressions;
using Jalnora.Udm.Framework.References;
using LanviRa.Resources;
using Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   /// <summary>
   /// Registers the node as FreeStyleGrid with its icon resource; the caption is taken from
   /// InternalName, which matches the fallback in InternalCaption.
   /// </summary>
   [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true,
        InternalNameDescription = "Name",
        CaptionProperties = "InternalName",
        ManagesChildrenSet = true)]
   public class FreeStyleGridNode : BaseGridNode
   {
      public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
         : base(parent, formDesignerPart)
      {
      }

      /// <summary>
      /// The actions container is looked up among the direct children each time it is read, so it
      /// is never cached.
      /// </summary>
      public override ActionsNode IWebFormActionsContainer
      {
         get { return this.GetChildByType<ActionsNode>(); }
      }

      /// <summary>
      /// Returning false here and null from StandardActionSubroutineCode means no standard actions
      /// subroutine is generated for this grid.
      /// </summary>
      public override bool GenerateStandardActionsSubroutine()
      {
         return false;
      }

      public override String StandardActionSubroutineCode()
      {
         return null;
      }

      public override string InternalCaption
      {
         get
         {
            // When InternalName is null or empty, the caption falls back to the base class
            // caption, so an unnamed grid still shows something in the designer.
            return (string.IsNullOrEmpty((string)InternalName) ? base.InternalCaption : InternalName);
         }
      }

      [DefaultValue("FreeStyleGrid_WPB")]
      [BaseClassType(BaseClassTypesEnum.DefaultScroll)]
      [Category("Appearance"), NodePropertyDefinitionAttribute, Description("Class")]
      [BaseDesignerNodeVisibleResolver("Scroll")]
      public override ClassType Theme
      {
         // The getter resolves the class through GetClassType under the key "Theme", and the
         // setter stores under the same key; the two strings must stay identical or set values
         // will not be read back.
         get { return (ClassType)GetClassType(this, "Theme"); }
         set { SetPropertyValue("Theme", value); }
      }


      public override IContentPageProperties GetContentPageProperties()
      {
         // Content page properties come from the free-style section child, which also owns the
         // columns and children used when rendering.
         return GetChildByType<FreeStyleSectionNode>();
      }

      /// <summary>
      /// Builds a summary rendered as a grid with one field per grid item. For example, a grid
      /// named Orders proposes Orders_SelectionSummary, which is then passed to SetNewInternalName
      /// before any field is added.
      /// </summary>
      internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
      {
         SelectionSummaryNode selectionSummaryNode = new SelectionSummaryNode(this, FormDesignerPart);
         selectionSummaryNode.CandidateInternalName = InternalName + "_SelectionSummary";
         FormDesignerPart.SetNewInternalName(selectionSummaryNode);
         selectionSummaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

         foreach (IGridItem gridItem in GridItems)
         {
            SelectionSummaryFieldNode selectionSummaryFieldNode = new SelectionSummaryFieldNode(selectionSummaryNode, FormDesignerPart);
            selectionSummaryFieldNode.GridFieldName = gridItem.InternalName;
            selectionSummaryNode.Children.Add(selectionSummaryFieldNode);
         }
         return selectionSummaryNode;
      }

      internal override BaseCollection<IGridVariableNode> GridVariables
      {
         get
         {
            // Starting from an empty list means a grid with no section yields an empty collection
            // instead of failing.
            IEnumerable<BaseDesignerNode> nodes = new List<BaseDesignerNode>();
            BaseCollection<IGridVariableNode> nodeList = new BaseCollection<IGridVariableNode>();
            FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
            if (freeStyleSectionNode != null)
            {
               nodes = freeStyleSectionNode.SelectElements<VariableNode>(".//Variable");
            }

            foreach (VariableNode variable in nodes)
            {
               // A variable counts only if it has no Grid ancestor and the last FreeStyleGrid
               // ancestor returned is this node. Variables under a nested Grid are therefore left
               // to that grid. Last() has elements to work with because this node contains the
               // section and so is itself an ancestor.
               if (variable.SelectSingleElement("ancestor::Grid") == null && variable.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
               {
                  nodeList.Add(variable);
               }
            }
            return nodeList;
         }
      }

      /// <summary>
      /// Uses the same subtree search and ownership filter as GridVariables, applied to SDTVariable
      /// elements.
      /// </summary>
      internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
      {
         get
         {
            IEnumerable<BaseDesignerNode> nodes = new List<BaseDesignerNode>();
            BaseCollection<IGridSDTVariableNode> nodeList = new BaseCollection<IGridSDTVariableNode>();
            FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
            if (freeStyleSectionNode != null)
            {
               nodes = freeStyleSectionNode.SelectElements<SDTVariableNode>(".//SDTVariable");
            }

            foreach (SDTVariableNode variable in nodes)
            {
               if (variable.SelectSingleElement("ancestor::Grid") == null && variable.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
               {
                  nodeList.Add(variable);
               }
            }
            return nodeList;
         }
      }

      /// <summary>
      /// Uses the same subtree search and ownership filter as GridVariables, applied to Attribute
      /// elements.
      /// </summary>
      internal override BaseCollection<IGridAttributeNode> GridAttributes
      {
         get
         {
            IEnumerable<BaseDesignerNode> nodes = new List<BaseDesignerNode>();
            BaseCollection<IGridAttributeNode> nodeList = new BaseCollection<IGridAttributeNode>();
            FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
            if (freeStyleSectionNode != null)
            {
               nodes = freeStyleSectionNode.SelectElements<AttributeNode>(".//Attribute");
            }

            foreach (AttributeNode variable in nodes)
            {
               if (variable.SelectSingleElement("ancestor::Grid") == null && variable.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
               {
                  nodeList.Add(variable);
               }
            }
            return nodeList;
         }
      }

      /// <summary>
      /// Collects the actions and action groups whose in-row grid resolves to this grid. The query
      /// selects only Action and ActionGroup elements, so anything that is not an ActionNode is
      /// handled as an ActionGroupNode.
      /// </summary>
      internal override BaseCollection<IInitialize> InGridActions
      {
         get
         {
            BaseCollection<IInitialize> list = new BaseCollection<IInitialize>();
            FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
            if (freeStyleSectionNode != null)
               foreach (IInitialize gridAction in freeStyleSectionNode.SelectElements<IInitialize>(".//Action | .//ActionGroup"))
               {
                  if (gridAction is ActionNode)
                  {
                     // Actions inside a group are skipped because the group itself is collected
                     // and covers them.
                     if (!(gridAction.IParent is ActionGroupNode))
                     {
                        ActionNode action = gridAction as ActionNode;
                        if (this == action.GetGridIfIsInRowGridAction)
                        {
                           list.Add(gridAction);
                        }
                     }

                  }
                  else
                  {
                     ActionGroupNode actionGroup = gridAction as ActionGroupNode;
                     if (this == actionGroup.GetGridIfIsInRowGridAction)
                     {
                        list.Add(gridAction);
                     }
                  }
               }
            return list;
         }
      }

      internal override bool HandlesOrderSelectionInGrid()
      {
         return false;
      }

      internal override void AppendSpecificLoadCode(StringBuilder sb)
      {

      }

      internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
      {

         // Both collections are recomputed by a fresh subtree search on every access. Variables
         // get visibility initialization first, then attributes get free-style refresh code.
         foreach (VariableNode variable in GridVariables)
         {
            variable.AppendVisibilityInitializationCode(sb);
         }

         foreach (AttributeNode attribute in GridAttributes)
         {
            attribute.AppendFreeStyleRefreshCode(sb);
         }
      }

      internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
      {
         //NO OP
      }

      protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
      {
         return string.Empty;
      }

      /// <summary>
      /// Emits the whole classic grid as one row. When row selection applies, the first cell holds
      /// the ItemSelected checkbox and the second holds the content; otherwise a single cell holds
      /// the content.
      /// </summary>
      protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
      {
         StringBuilder sb = new StringBuilder();
         Dictionary<string, object> props;
         bool addCheckVariable;

         GetPropertiesForGridControl(out props, out addCheckVariable);

         FreeStyleSectionNode freeStyleSection = GetChildByType<FreeStyleSectionNode>();

         // The control name, the theme text (empty when Theme is null), maxRows and the section's
         // column count are passed to the grid opener together with the given conditions and
         // orders.
         sb.Append(WebForm.BeginFreeStyleGrid(
            GetControlNameFromId("Grid"),
            Theme != null ? Theme.ToString() : string.Empty,
            maxRows,
            freeStyleSection.Columns,
            conditions,
            orders,
            1,
            0,
            props));

         if (addCheckVariable)
         {
            // The checkbox branch ends by opening the content cell, so the single closing pair
            // written after the loop matches both branches.
            sb.Append("<TR><TD align=\"left\" valign=\"top\" >");

            sb.Append(WebForm.Variable(GetVariableNameFromId("ItemSelected")));

            sb.Append("</TD><TD>");
         }
         else
         {
            sb.Append("<TR><TD>");
         }

         // Children that do not implement IWebFormGenerator contribute no markup, and the rest
         // appear in their child order.
         foreach (BaseDesignerNode item in GetChildByType<FreeStyleSectionNode>().Children)
         {
            if (item is IWebFormGenerator)
            {
               sb.Append(((IWebFormGenerator)item).GetWebForm(webFormPart));
            }
         }
         sb.Append("</TD></TR>");

         sb.Append(WebForm.EndFreeStyleGrid());

         return sb.ToString();
      }

      /// <summary>
      /// Each drag or drop key is added only when true, so an absent key means the feature is off.
      /// Multiple-selection drag and drop forces both keys regardless of the individual AllowDrag
      /// and AllowDrop flags.
      /// </summary>
      private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
      {
         props = new Dictionary<string, object>();
         if (HasMultipleSelectionDragAndDrop())
         {
            props.Add("AllowDrag", true);
            props.Add("AllowDrop", true);
         }
         else
         {
            if (AllowDrag)
            {
               props.Add("AllowDrag", true);
            }
            if (AllowDrop)
            {
               props.Add("AllowDrop", true);
            }
         }
         // The base table name is written only when a base transaction exists and the grid type is
         // WithBaseTable. An SDT grid instead names its collection.
         if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
         {
            props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));
         }
         if (GridType == GridType_Enum.SDTGrid)
         {
            props.Add("collection", GetSDTCollection());
         }

         addCheckVariable = ShouldIncludeRowSelection();
      }

      protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
      {
         return string.Empty;
      }

      /// <summary>
      /// Builds the responsive markup: grid, then a full-width table with one row holding an
      /// optional checkbox cell and a content cell, then an optional pop-over row.
      /// </summary>
      protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
      {
         StringBuilder sb = new StringBuilder();
         Dictionary<string, object> props;
         bool addCheckVariable;

         GetPropertiesForGridControl(out props, out addCheckVariable);

         FreeStyleSectionNode freeStyleSection = GetChildByType<FreeStyleSectionNode>();

         // The indexer is used instead of Add, so these keys replace any value already in the
         // shared dictionary rather than throwing on a duplicate key.
         props["RenderingMode"] = "Responsive";
         props["MaxCols"] = freeStyleSection.Columns;
         props["multi_columns_xs"] = freeStyleSection.ColumnsExtraSmall;
         props["multi_columns_sm"] = freeStyleSection.ColumnsSmall;
         props["multi_columns_md"] = freeStyleSection.ColumnsMedium;
         props["multi_columns_lg"] = freeStyleSection.ColumnsLarge;

         this.AddPagingModeProperties(props);

         // The unique-property handling is applied only to base-table grids.
         if (GridType == GridType_Enum.WithBaseTable)
            Jalnora.SELDAZO.Common.ExtendProperties.UniqueHelper.AddUniquePropertyIfNeeded(this.Unique, props);

         sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, conditions, orders, props));

         sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));

         sb.Append(WebLayoutHelper.BeginTableRow());

         if (addCheckVariable)
         {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            Dictionary<string, object> collection = new Dictionary<string, object>();
            // The labelPosition value None is handed to the checkbox variable so it is written
            // without a label.
            collection["labelPosition"] = "None";

            sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, settings.CheckBoxCellFreeStyleClass));

            sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, collection));

            sb.Append(WebLayoutHelper.EndTableCell());
         }

         sb.Append(WebLayoutHelper.BeginTableCell());

         sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

         // Each generator child is wrapped in its own row and cell, so the children stack
         // vertically inside the responsive table in child order.
         foreach (BaseDesignerNode item in GetChildByType<FreeStyleSectionNode>().Children)
         {
            if (item is IAbstractWebFormGenerator)
            {
               sb.Append(WebLayoutHelper.BeginTableRow());
               sb.Append(WebLayoutHelper.BeginTableCell());
               sb.Append(((IAbstractWebFormGenerator)item).GetAbstractWebForm(webFormPart));
               sb.Append(WebLayoutHelper.EndTableCell());
               sb.Append(WebLayoutHelper.EndTableRow());
            }
         }

         sb.Append(WebLayoutHelper.EndResponsiveTable());

         sb.Append(WebLayoutHelper.EndTableCell());

         sb.Append(WebLayoutHelper.EndTableRow());

         // Pop-over controls go into a separate row after the content row, inside a section with
         // the invisible table class.
         if (this.ShouldGeneratePopOverControls())
         {
            sb.Append(WebLayoutHelper.BeginTableRow());

            sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, string.Empty));

            sb.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));

            sb.Append(this.GetAbstractPopOverControls(FormDesignerPart.Model));

            sb.AppendLine(WebLayoutHelper.EndSection());

            sb.Append(WebLayoutHelper.EndTableCell());

            sb.Append(WebLayoutHelper.EndTableRow());
         }

         sb.Append(WebLayoutHelper.EndTable());

         sb.Append(WebLayoutHelper.EndGrid());

         return sb.ToString();
      }

      public override bool ShouldGenerateNewCheckAll()
      {
         return false;
      }

      internal override void LoadComboActions(StringBuilder sb)
      {
         // Only action groups are initialized for Load here; plain in-row actions are filtered
         // out.
         foreach (IInitialize gridAction in this.InGridActions.Where(n => n is ActionGroupNode))
         {
            sb.Append(gridAction.Initialize(string.Empty, Event_Type.Load, null));
         }
      }

      /// <summary>
      /// The iterator is lazy, so GridVariables is evaluated when the result is enumerated, not
      /// when this method is called. It yields variables that are a selected key or that should
      /// appear in the selected grid.
      /// </summary>
      internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
      {
         foreach (IGridVariableNode variable in GridVariables)
         {
            if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
            {
               yield return variable;
            }
         }
      }

      /// <summary>
      /// A nested grid never needs a key, and ForceMultirow always does. Otherwise a key is needed
      /// if any Conditional-confirm action belongs to this grid, and failing that, only if new row
      /// selection is generated.
      /// </summary>
      internal override bool NeedGenerateGridKey
      {
         get
         {
            if (IsNestedGrid)
            {
               return false;
            }
            if (!ForceMultirow)
            {
               // The search covers this node's whole subtree, including nested grids, so each
               // match is checked for ownership before it counts.
               foreach (ActionNode gridAction in this.SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]"))
               {
                  if (PertainsToThisFreestyle(gridAction))
                  {
                     return true;
                  }
               }
               return ShouldGenerateNewRowSelection();
            }
            return true;
         }
      }

      /// <summary>
      /// Applies the same ownership rule as the grid collections: no Grid ancestor, and this node
      /// is the last FreeStyleGrid ancestor returned.
      /// </summary>
      private bool PertainsToThisFreestyle(BaseDesignerNode node)
      {
         if (node.SelectSingleElement("ancestor::Grid") == null && node.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
         {
            return true;
         }
         return false;
      }
   }
}
