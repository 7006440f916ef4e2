/*
 * Represents a free-style grid in the form designer and turns it into web form markup. Its
 * variable, SDT variable, attribute and in-row action lists are all gathered from the
 * FreeStyleSectionNode child, keeping only elements that sit outside every Grid and whose
 * FreeStyleGrid ancestor check lands on this node. Two renderers, GridWebForm for the table layout
 * and GetGridAbstractWebForm for the responsive layout, share GetPropertiesForGridControl and wrap
 * each section child's own markup. The four per-breakpoint column counts default to Columns and
 * are shown only for one generator kind. Several base-class hooks are overridden to do nothing,
 * return false or return empty text.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   using Jalnora.Architecture.Common.Objects;
   using Jalnora.Common.Collections;
   using Jalnora.Common.Helpers.Structure;
   using Jalnora.Common.Properties;
   using Jalnora.Genexus.Common.Objects;
   using Jalnora.SELDAZO.Common.Helpers.PopOver;
   using Jalnora.SELDAZO.ObjectDesigner;
   using Jalnora.SELDAZO.ObjectDesigner.Interop;
   using Jalnora.SELDAZO.ObjectDesigner.Types;
   using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
   using Jalnora.SELDAZO.ObjectDesigner.UDM;
   using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
   using System;
   using System.Collections.Generic;
   using System.ComponentModel;
   using System.Linq;
   using System.Text;

   using CommonHelper = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;
   using GxHelper = Jalnora.Genexus.Common.Helpers.WebForm;
   using GenexusCommon = Jalnora.Genexus.Common;

   /// <summary>
   /// The node name registered here is the same name the ancestor::FreeStyleGrid queries below look
   /// for.
   /// </summary>
   [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
   InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
   {
      public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

      /// <summary>
      /// The actions container is not stored; each read looks it up among this node's children by
      /// type.
      /// </summary>
      public override ActionsNode IWebFormActionsContainer
      {
         get
         {
            return GetChildByType<ActionsNode>();
         }
      }

      /// <summary>
      /// Free-style grids emit no standard actions subroutine, so StandardActionSubroutineCode
      /// below returns null to match.
      /// </summary>
      public override bool GenerateStandardActionsSubroutine()
      {
         return false;
      }

      public override string StandardActionSubroutineCode()
      {
         return null;
      }

      /// <summary>
      /// Falls back to the base caption only when InternalName is null or empty; otherwise the
      /// internal name is the caption.
      /// </summary>
      public override string InternalCaption
      {
         get
         {
            if (string.IsNullOrEmpty(InternalName))
            return (string)base.InternalCaption;
            else
            return (string)InternalName;
         }
      }

      /// <summary>
      /// Defaults to 1 and also seeds the four breakpoint column counts below.
      /// </summary>
      [NodePropertyDefinition, Category("Appearance"), DefaultValue(1)]
      public int Columns
      {
         get { return GetPropertyValue<int>(
         "Columns"); }
         set { SetPropertyValue("Columns", value); }
      }

      /// <summary>
      /// Each breakpoint count gets its default from Columns through GetDefaultValue, so a design
      /// with Columns set to 3 is offered 3 for ColumnsExtraSmall until it is changed.
      /// </summary>
      [BaseDesignerNodeDefaultValueResolver("Columns")]
      [BaseDesignerNodeVisibleResolver("OnParentChange")]
      [NodePropertyDefinition, Category("Appearance")]
      public int ColumnsExtraSmall
      {
         get { return GetPropertyValue<int>(
         "ColumnsExtraSmall"); }
         set { SetPropertyValue("ColumnsExtraSmall", value); }
      }

      [BaseDesignerNodeDefaultValueResolver("Columns")]
      [BaseDesignerNodeVisibleResolver("OnParentChange")]
      [NodePropertyDefinition, Category("Appearance")]
      public int ColumnsSmall
      {
         get { return GetPropertyValue<int>(
         "ColumnsSmall"); }
         set { SetPropertyValue("ColumnsSmall", value); }
      }

      [BaseDesignerNodeDefaultValueResolver("Columns")]
      [BaseDesignerNodeVisibleResolver("OnParentChange")]
      [NodePropertyDefinition, Category("Appearance")]
      public int ColumnsMedium
      {
         get { return GetPropertyValue<int>(
         "ColumnsMedium"); }
         set { SetPropertyValue("ColumnsMedium", value); }
      }

      [BaseDesignerNodeDefaultValueResolver("Columns")]
      [BaseDesignerNodeVisibleResolver("OnParentChange")]
      [NodePropertyDefinition, Category("Appearance")]
      public int ColumnsLarge
      {
         get { return GetPropertyValue<int>(
         "ColumnsLarge"); }
         set { SetPropertyValue("ColumnsLarge", value); }
      }

      /// <summary>
      /// Read through GetClassType rather than GetPropertyValue, so it yields a ClassType;
      /// renderers turn it into text and use an empty string when it is null.
      /// </summary>
      [BaseClassType(BaseClassTypesEnum.Grid)]
      [BaseDesignerNodeVisibleResolver("Scroll")]
      [NodePropertyDefinition, Category("Appearance"), DefaultValue("FreeStyleGrid_WPB"), Description("Class")]
      public override ClassType Theme
      {
         get { return (ClassType)GetClassType(this, "Theme"); }
         set { SetPropertyValue("Theme", value); }
      }


      /// <summary>
      /// For any of the four breakpoint names, value becomes the current Columns as a boxed int,
      /// which is never null, so the method returns true; for example Columns = 2 and
      /// "ColumnsLarge" gives value 2 and true. Any other name leaves value null and is handed to
      /// the base, which sets value itself.
      /// </summary>
      public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
      {
         value = null;
         if (propertyName == "ColumnsSmall")
         value = GetPropertyValue<int>("Columns");
         if (propertyName == "ColumnsMedium")
         value = GetPropertyValue<int>("Columns");
         if (propertyName == "ColumnsExtraSmall")
         value = GetPropertyValue<int>("Columns");
         if (propertyName == "ColumnsLarge")
         value = GetPropertyValue<int>("Columns");
         if (value != null)
         {
            return true;
         }
         return base.GetDefaultValue(propertyName, properties, out value);
      }


      /// <summary>
      /// The breakpoint column counts are visible only when the root element's WebFormGenerator
      /// equals one specific WebFormGenerators_Enum value; every other property follows the base
      /// rule.
      /// </summary>
      public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
      {
         if ((propertyName == "ColumnsExtraSmall") || (propertyName == "ColumnsSmall") || (propertyName == "ColumnsMedium") || (propertyName ==
         "ColumnsLarge"))
         {
            return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveOutsystems;
         }
         return base.IsVisibleProperty(propertyName, propertyBag);
      }

      /// <summary>
      /// Proposes "&lt;grid name&gt;_SelectionSummary" (for a grid named Products,
      /// "Products_SelectionSummary") and passes the node to SetNewInternalName only after that
      /// candidate is set. The summary renders as a grid with one field node per GridItems entry,
      /// in GridItems order.
      /// </summary>
      internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
      {
         SelectionSummaryNode ret = new SelectionSummaryNode(this, this.FormDesignerPart);
         ret.CandidateInternalName = this.InternalName + "_SelectionSummary";
         this.FormDesignerPart.SetNewInternalName(ret);
         ret.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
         foreach (var item in GridItems)
         {
            var ssfn = new SelectionSummaryFieldNode(ret, this.FormDesignerPart);
            ssfn.GridFieldName = item.InternalName;
            ret.Children.Add(ssfn);
         }
         return ret;
      }

      /// <summary>
      /// Without a section, vs stays an empty list and the result is empty.
      /// </summary>
      internal override BaseCollection<IGridVariableNode> GridVariables
      {
         get
         {
            IEnumerable<BaseDesignerNode> vs = new List<BaseDesignerNode>();
            BaseCollection<IGridVariableNode> ret = new BaseCollection<IGridVariableNode>();
            FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
            if (section != null)
            vs = section.SelectElements(".//Variable");
            foreach (VariableNode variable in vs)
            {
               // Variables inside any Grid node are left out, and taking only the last
               // FreeStyleGrid ancestor returned means that when free-style grids are nested, each
               // variable is claimed by just one of them.
               if (variable.SelectSingleElement("ancestor::Grid") == null)
               {
                  var ancestors = variable.SelectElements("ancestor::FreeStyleGrid");
                  if (ancestors[ancestors.Count - 1] == this)
                  ret.Add(variable);
               }
            }
            return ret;
         }
      }

      /// <summary>
      /// Same selection rule as GridVariables, applied to SDTVariable elements.
      /// </summary>
      internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
      {
         get
         {
            IEnumerable<BaseDesignerNode> vs = new List<BaseDesignerNode>();
            BaseCollection<IGridSDTVariableNode> ret = new BaseCollection<IGridSDTVariableNode>();
            FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
            if (section != null)
            vs = section.SelectElements(".//SDTVariable");
            foreach (SDTVariableNode variable in vs)
            {
               if (variable.SelectSingleElement("ancestor::Grid") == null)
               {
                  var ancestors = variable.SelectElements("ancestor::FreeStyleGrid");
                  if (ancestors[ancestors.Count - 1] == this)
                  ret.Add(variable);
               }
            }
            return ret;
         }
      }

      /// <summary>
      /// Same selection rule as GridVariables, applied to Attribute elements.
      /// </summary>
      internal override BaseCollection<IGridAttributeNode> GridAttributes
      {
         get
         {
            IEnumerable<BaseDesignerNode> atts = new List<BaseDesignerNode>();
            BaseCollection<IGridAttributeNode> ret = new BaseCollection<IGridAttributeNode>();
            FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
            if (section != null)
               atts = section.SelectElements(".//Attribute");
            foreach (AttributeNode att in atts)
            {
               if (att.SelectSingleElement("ancestor::Grid") == null)
               {
                  var ancestors = att.SelectElements("ancestor::FreeStyleGrid");
                  if (ancestors[ancestors.Count - 1] == this)
                  ret.Add(att);
               }
            }
            return ret;
         }
      }

      /// <summary>
      /// Collects Action and Combo elements under the section and keeps only those whose
      /// GetGridIfIsInRowGridAction is this grid.
      /// </summary>
      internal override BaseCollection<IInitialize> InGridActions
      {
         get
         {
            var actions = new BaseCollection<IInitialize>();
            FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
            if (section != null)
            {
               foreach (IInitialize action in section.SelectElements(".//Action | .//Combo"))
               {
                  if (action is ActionNode)
                  {
                     // An Action whose parent is a ComboNode is skipped, so only the Combo entry
                     // itself can be added for it.
                     if (!(action.IParent is ComboNode))
                     {
                        ActionNode a = action as ActionNode;
                        if (this == a.GetGridIfIsInRowGridAction)
                        actions.Add(action);
                     }
                  }
                  else
                  {
                     ComboNode a = action as ComboNode;
                     if (this == a.GetGridIfIsInRowGridAction)
                     actions.Add(action);
                  }
               }
            }
            return actions;
         }
      }

      internal override bool HandlesOrderSelectionInGrid()
      {
         return false;
      }

      /// <summary>
      /// Free-style grids add no grid-specific load code.
      /// </summary>
      internal override void AppendSpecificLoadCode(StringBuilder sb)
      {
      }

      /// <summary>
      /// Writes each variable's visibility initialization first, then each attribute's free-style
      /// refresh code, using the same filtered lists as GridVariables and GridAttributes.
      /// </summary>
      internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
      {
         foreach (VariableNode v in this.GridVariables)
         v.AppendVisibilityInitializationCode(sb);
         foreach (AttributeNode a in this.GridAttributes)
         a.AppendFreeStyleRefreshCode(sb);
      }

      internal override void GenerateCheckAllCode(StringBuilder sb)
      {
      }

      /// <summary>
      /// Free-style grids have no runtime column selection, so this part of the form is empty.
      /// </summary>
      protected override string getRuntimeColumnSelectionWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
      {
         return string.Empty;
      }

      /// <summary>
      /// Builds the table layout: open grid, one row, optional selection cell, one cell holding
      /// every section child's markup, then close.
      /// </summary>
      protected override string GridWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows)
      {
         StringBuilder ret = new StringBuilder();
         Dictionary<string, object> props;
         bool addCheckVariable;
         GetPropertiesForGridControl(out props, out addCheckVariable);
         ret.Append(GxHelper.BeginFreeStyleGrid(GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows,
         this.Columns, conditions, orders, 1, 0, props));
         // With row selection, the ItemSelected variable takes its own left, top-aligned cell and
         // the content goes into a second cell; otherwise a single cell holds the content.
         if (addCheckVariable)
         {
            ret.Append("<TR><TD align=\"left\" valign=\"top\" >");
            ret.Append(GxHelper.Variable(GetVariableNameFromId("ItemSelected")));
            ret.Append("</TD><TD>");
         }
         else
         ret.Append("<TR><TD>");
         // Children that do not implement IWebFormGenerator add nothing; the rest appear in their
         // Children order.
         foreach (BaseDesignerNode child in this.GetChildByType<FreeStyleSectionNode>().Children)
         {
            if (child is IWebFormGenerator)
            ret.Append((child as IWebFormGenerator).GetWebForm(webFormPart));
         }
         ret.Append("</TD></TR>");
         ret.Append(GxHelper.EndFreeStyleGrid());
         return ret.ToString();
      }

      /// <summary>
      /// When HasMultipleSelectionDragAndDrop is true, both AllowDrag and AllowDrop are added
      /// regardless of the individual flags; otherwise each one is added only when its own property
      /// is true.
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
            props.Add("AllowDrag", true);
            if (AllowDrop)
            props.Add("AllowDrop", true);
         }
         // ControlBaseTable is added only when a base transaction is set and the grid type is
         // WithBaseTable, and collection only for SDTGrid, so other grid types carry neither key.
         if (this.BaseTrn != null && this.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
         props.Add("ControlBaseTable", this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));
         if (this.GridType == BaseGridNode.GridType_Enum.SDTGrid)
         props.Add("collection", this.GetSDTCollection());
         addCheckVariable = ShouldIncludeRowSelection();
      }

      /// <summary>
      /// Empty for the same reason as getRuntimeColumnSelectionWebForm.
      /// </summary>
      protected override string GetRuntimeColumnSelectionAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
      {
         return string.Empty;
      }

      /// <summary>
      /// Builds the responsive layout: grid, full-width container table, one row with an optional
      /// selection cell and a content cell, an optional pop-over row, then the closing tags.
      /// </summary>
      protected override string GetGridAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int
      maxRows)
      {
         StringBuilder ret = new StringBuilder();
         Dictionary<string, object> props;
         bool addCheckVariable;
         GetPropertiesForGridControl(out props, out addCheckVariable);
         // Indexer assignment writes these keys whether or not the dictionary already holds them;
         // MaxCols carries Columns, and each multi_columns key carries one breakpoint count.
         props["RenderingMode"] = "Responsive";
         props["MaxCols"] = this.Columns;
         props["multi_columns_xs"] = this.ColumnsExtraSmall;
         props["multi_columns_sm"] = this.ColumnsSmall;
         props["multi_columns_md"] = this.ColumnsMedium;
         props["multi_columns_lg"] = this.ColumnsLarge;
         ret.Append(CommonHelper.BeginGrid(GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows,
         conditions, orders, props));
         ret.Append(CommonHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
         ret.Append(CommonHelper.BeginTableRow());
         if (addCheckVariable)
         {
            // The selection checkbox cell takes its CSS class from the designer settings, and its
            // label position is set to None.
            var detailSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            var propsDictionary = new Dictionary<string, object>();
            propsDictionary["labelPosition"] = "None";
            ret.Append(CommonHelper.BeginTableCell("", detailSettings.CheckBoxCellFreeStyleClass));
            ret.Append(CommonHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, propsDictionary));
            ret.Append(CommonHelper.EndTableCell());
         }
         ret.Append(CommonHelper.BeginTableCell());
         // Inside the content cell a responsive table gives each IAbstractWebFormGenerator child
         // its own row and cell; other children are skipped.
         ret.Append(CommonHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));
         foreach (BaseDesignerNode child in GetChildByType<FreeStyleSectionNode>().Children)
         {
            if (child is IAbstractWebFormGenerator)
            {
               ret.Append(CommonHelper.BeginTableRow());
               ret.Append(CommonHelper.BeginTableCell());
               ret.Append((child as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
               ret.Append(CommonHelper.EndTableCell());
               ret.Append(CommonHelper.EndTableRow());
            }
         }
         ret.Append(CommonHelper.EndResponsiveTable());
         ret.Append(CommonHelper.EndTableCell());
         ret.Append(CommonHelper.EndTableRow());
         // The pop-over controls go in a separate row after the content row, inside a section with
         // the invisible table class, and only when PopOverHelper decides they are needed.
         if (PopOverHelper.ShouldGeneratePopOverControls(this))
         {
            ret.Append(CommonHelper.BeginTableRow());
            ret.Append(CommonHelper.BeginTableCell("", ""));
            ret.AppendLine(CommonHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
            ret.Append(PopOverHelper.GetAbstractPopOverControls(this, this.FormDesignerPart.Model));
            ret.AppendLine(CommonHelper.EndSection());
            ret.Append(CommonHelper.EndTableCell());
            ret.Append(CommonHelper.EndTableRow());
         }
         ret.Append(CommonHelper.EndTable());
         ret.Append(CommonHelper.EndGrid());
         return ret.ToString();
      }

      /// <summary>
      /// Free-style grids never ask for the new check-all code, and GenerateCheckAllCode above
      /// writes nothing.
      /// </summary>
      public override bool ShouldGenerateNewCheckAll()
      {
         return false;
      }

      /// <summary>
      /// Of the in-grid actions, only ComboNode entries are initialized here, each for the Load
      /// event with an empty first argument.
      /// </summary>
      internal override void LoadComboActions(StringBuilder sb)
      {
         foreach (IInitialize node in InGridActions.Where(n => n is ComboNode))
         sb.Append(node.Initialize(string.Empty, Event_Type.Load));
      }

      /// <summary>
      /// An iterator: GridVariables is rebuilt when the result is enumerated, and a variable is
      /// yielded if it is a selected key or is shown in the selected grid.
      /// </summary>
      internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
      {
         foreach (var variable in this.GridVariables)
         {
            if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
            yield return variable;
         }
      }

      /// <summary>
      /// The checks run in this order: a nested grid never needs a key, even with ForceMultirow;
      /// ForceMultirow then forces one; then any Action with Confirm set to Conditional that
      /// belongs to this grid; and finally the base row-selection rule decides.
      /// </summary>
      internal override bool NeedGenerateGridKey
      {
         get
         {
            if (this.IsNestedGrid)
            return false;
            if (this.ForceMultirow)
            return true;
            // The search starts from this node rather than the section, so PertainsToThisFreestyle
            // filters out actions owned by inner Grid or FreeStyleGrid nodes.
            var actions = this.SelectElements(@".//Action[@Confirm = ""Conditional""]");
            foreach (ActionNode atn in actions)
            {
               if (!PertainsToThisFreestyle(atn))
               continue;
               return true;
            }
            return this.ShouldGenerateNewRowSelection();
         }
      }

      /// <summary>
      /// Applies the same ownership rule as GridVariables to a single node: it must be outside
      /// every Grid, and the last FreeStyleGrid ancestor returned must be this node.
      /// </summary>
      private bool PertainsToThisFreestyle(BaseDesignerNode node)
      {
         if (node.SelectSingleElement(@"ancestor::Grid") == null)
         {
            var ancestors = node.SelectElements(@"ancestor::FreeStyleGrid");
            if (ancestors[ancestors.Count - 1] == this)
            return true;
         }
         return false;
      }
   }
}
