/*
 * Works out which SDT a variable node belongs to by walking up its chain of designer parents, and
 * writes generated script lines into a caller's StringBuilder to hide the node and attach its
 * contextual help. The SDT lookups stop at the first grid, attributes or layout content ancestor
 * that settles the answer, and otherwise move one parent higher. AppendInitializationCode writes
 * the visibility lines and then the help lines. AppendLoadEventInitializationCode covers the
 * AbstractWebForm help for nodes inside grid columns or free style sections, which the
 * initialization path skips. Both paths end in AppendContextHelpUserControlLoadCode, which uses
 * item and list variable names taken from the nearest WebFormNode.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common.Framework.Commands;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.BuildUtils;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Parts;
using Jalnora.Elderen.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Elderen.Common.Objects;
using Jalnora.Elderen.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.TypeUtilities;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Properties;
using Jalnora.Common.Framework.Rules;
using Jalnora.SELDAZO.WebPanelBuilderGen.TypeUtilities.ColumnTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  // The first argument of each ControlDef and VariableDef is the key that the code below passes to
  // lookups, such as GetControlNodeByType("Variable"), "ContextHelpImage" and
  // "ColumnsFilterSection".
  [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
  [ControlDef("RequiredTextBlock", ControlType_Enum.VR, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
  [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.VR, ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}", true)]
  [ControlDef("TableContainer", ControlType_Enum.VR, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
  [ControlDef("Label", ControlType_Enum.VR, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
  [ControlDef("Variable", ControlType_Enum.VR, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]
  [ControlDef("LeftText", ControlType_Enum.VR, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
  [ControlDef("ContextHelpImage", ControlType_Enum.VR, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage", true)]
  [ControlDef("RightText", ControlType_Enum.VR, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
  [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
  [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
  [ControlDef("GridSettingsContainer", ControlType_Enum.VR, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
  [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
  [ControlDef("ColumnsFilterSection", ControlType_Enum.VR, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
  [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
  public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn
  {
    // This is true only when some GridNode ancestor exists and GridNodeHasColumnFilters reports
    // filters for it, so a node outside any GridNode always gives false.
    private bool NeedsIsVisibleVariable()
    {
      GridNode gridNode = this.GetParent<GridNode>();
      if (gridNode != null)
        return this.GridNodeHasColumnFilters(gridNode);
      return false;
    }

    public string GetColumnFiltersSectionControlName()
    {
      return (string) this.GetControlNodeByType("ColumnsFilterSection");
    }

    // Having a BaseGridNode ancestor is not enough: this node must also be listed in that grid's
    // GridSDTVariables, otherwise the result is null.
    public BaseGridNode GetBaseGridNodeIfInsideGrid()
    {
      BaseGridNode parent = this.GetParent<BaseGridNode>();
      if (parent != null && parent.GridSDTVariables.Contains((IGridSDTVariableNode) this))
        return parent;
      else
        return (BaseGridNode) null;
    }

    // This returns null when the reference is null, when GetObject yields nothing, or when the
    // object is not an SDT.
    public Jalnora.Elderen.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
    {
      if (objref != (KBObjectReference) null)
      {
        KBObject baseSDT = objref.GetObject();
        if (baseSDT != null && baseSDT is Jalnora.Elderen.Common.Objects.SDT)
          return (Jalnora.Elderen.Common.Objects.SDT) (object) baseSDT;
      }
      return (Jalnora.Elderen.Common.Objects.SDT) null;
    }

    // The lookup starts at the direct parent; a parentless node throws WebPanelDesignerException
    // with Field appended to the message.
    public string GetVariableSDT()
    {
      BaseDesignerNode baseDesignerNode = (BaseDesignerNode) this.Parent;
      if (baseDesignerNode == null)
        throw new WebPanelDesignerException(Resources.SDTVariableNode_NullParentException + this.Field);
      else
        return this.GetVariableSDT(baseDesignerNode);
    }

    // Recursive lookup: a grid not of type GridTemplate and an attributes node not of type
    // AttributesSD return their own SDT value, while those two types defer to their parent. Layout
    // content returns its SDT or an empty string, and any other node type gives an empty string.
    // Example: an AttributesSD node under a non-template grid returns the grid's SDT value.
    public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
    {
      if (baseDesignerNode is BaseGridNode)
      {
        BaseGridNode baseGridNode = baseDesignerNode as BaseGridNode;
        if (baseGridNode.Type != KBCategory.GridTemplate)
          return baseGridNode.SDT.Value;
        else
          return this.GetVariableSDT((BaseDesignerNode) baseGridNode.Parent);
      }
      else if (baseDesignerNode is AttributesNode)
      {
        AttributesNode attributesNode = baseDesignerNode as AttributesNode;
        if (attributesNode.Type != KBCategory.AttributesSD)
          return attributesNode.SDT.Value;
        else
          return this.GetVariableSDT((BaseDesignerNode) baseDesignerNode.Parent);
      }
      else if (baseDesignerNode is LayoutContentNode)
      {
        LayoutContentNode layoutContentNode = baseDesignerNode as LayoutContentNode;
        if (layoutContentNode.SDT == null)
          return string.Empty;
        else
          return layoutContentNode.SDT.Value;
      }
      else
        return string.Empty;
    }

    // This returns the SDT reference that governs this node and sets levelSDT as well. A node with
    // no parent gives null and an empty level.
    internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
    {
      if (node.Parent == null)
      {
        levelSDT = string.Empty;
        return (KBObjectReference) null;
      }
      else if (node.Parent is GridColumnsNode)
      {
        // A column's grid sits two levels up, above the GridColumnsNode.
        BaseGridNode baseGridNode = node.Parent.Parent as BaseGridNode;
        levelSDT = baseGridNode.SDT.Value;
        return (KBObjectReference) baseGridNode.SDT;
      }
      else if (node.Parent is AttributesNode)
      {
        AttributesNode attributesNode = node.Parent as AttributesNode;
        if (attributesNode.SDT != null)
        {
          levelSDT = attributesNode.SDT.Value;
          return attributesNode.SDT;
        }
        else if (node.Parent.Parent is FreeStyleSectionNode)
        {
          BaseGridNode parent = node.Parent.Parent.Parent as BaseGridNode;
          levelSDT = parent.SDT.Value;
          return (KBObjectReference) parent.SDT;
        }
        else if (node.Parent.Parent is LayoutContentNode)
        {
          LayoutContentNode layoutContentNode = node.Parent.Parent as LayoutContentNode;
          if (layoutContentNode.SDT != null)
          {
            // Layout content with its own SDT returns that reference with an empty level. Without
            // one, the grid above it supplies both the reference and the level.
            levelSDT = string.Empty;
            return (KBObjectReference) layoutContentNode.SDT;
          }
          else
          {
            BaseGridNode parent = node.Parent.Parent.Parent as BaseGridNode;
            levelSDT = parent.SDT.Value;
            return (KBObjectReference) parent.SDT;
          }
        }
        else
          return this.GetParentSDTAndLevel((BaseDesignerNode) node.Parent, out levelSDT);
      }
      else
        return this.GetParentSDTAndLevel((BaseDesignerNode) node.Parent, out levelSDT);
    }

    // grid_type and gridNode are not read here; only the contextual help load code is appended.
    public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
    {
      this.AppendContextualHelpLoadEventInitializationCode(sb);
    }

    private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
    {
      // Code is emitted only when help text exists and the nearest WebFormNode uses the
      // AbstractWebForm handler.
      if (!StringUtil.IsEmptyString(ContextualHelpValue) && (WebFormGenerators_Enum.AbstractWebForm == this.GetParent<WebFormNode>().WebFormHandler))
        this.AppendContextHelpUserControlLoadCode(sb);
    }

    // Visibility lines always come before the contextual help lines.
    internal void AppendInitializationCode(StringBuilder sb)
    {
      this.AppendVisibilityInitializationCode(sb);
      this.AppendContextualHelpInitializationCode(sb);
    }

    private void AppendVisibilityInitializationCode(StringBuilder sb)
    {
      // Visible nodes and direct children of grid columns emit nothing. For the WebForm handler
      // outside a grid, the whole table container is hidden rather than only the variable control.
      if (this.Visible || this.Parent is GridColumnsNode)
        return;
      if (this.GetParent<WebFormNode>().WebFormHandler != WebFormGenerators_Enum.WebForm)
        sb.AppendLine(this.GetControlNodeByType("Variable") + ".Visible = False");
      else if (this.ParentIsGrid())
        sb.AppendLine(this.GetControlNodeByType("Variable") + ".Visible = False");
      else
        sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
    }

    // The check looks for these parent types at any depth. When it is true,
    // AppendContextualHelpInitializationCode emits nothing for AbstractWebForm, so
    // AppendContextualHelpLoadEventInitializationCode adds the help item instead.
    private bool ContextHelpIsInitializedInLoadEvent()
    {
      if (!this.IsInsideParentType<GridColumnsNode>())
        return this.IsInsideParentType<FreeStyleSectionNode>();
      else
        return true;
    }

    internal void AppendContextualHelpInitializationCode(StringBuilder sb)
    {
      // Hidden nodes get no help code, even when help text is set.
      if (StringUtil.IsEmptyString(ContextualHelpValue) || !this.Visible)
        return;
      WebFormGenerators_Enum webFormHandler = this.GetParent<WebFormNode>().WebFormHandler;
      if (webFormHandler == WebFormGenerators_Enum.WebForm)
      {
        // Outside grid columns the help becomes the tooltip of the help image. Inside a column it
        // is built into the column title HTML, and the generated code encodes the help value with
        // LanviRaEncodeForHtmlAttribute.Udp before placing it in the title attribute.
        if (!(this.Parent is GridColumnsNode))
        {
          sb.AppendLine(this.GetControlNodeByType("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
        }
        else
        {
          sb.AppendLine(this.GetControlNodeByType("Variable") + ".TitleFormat = 3");
          sb.AppendLine(this.GetControlNodeByType("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + this.GetDescriptionValue() + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
        }
      }
      else
      {
        // Handlers other than WebForm and AbstractWebForm get no help code from this method.
        if (this.ContextHelpIsInitializedInLoadEvent() || webFormHandler != WebFormGenerators_Enum.AbstractWebForm)
          return;
        this.AppendContextHelpUserControlLoadCode(sb);
      }
    }

    // The emitted order matters: the item is created with new, then attached to the variable
    // control, then given its position and Html, and only then added to the list. Each call reuses
    // the same item variable name from the WebFormNode, so the new assignment keeps earlier items
    // from being overwritten.
    private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
    {
      WebFormNode parent = (WebFormNode) this.GetParent<WebFormNode>();
      string str = (string) parent.GetNode("ContextualHelpControlsListItem");
      sb.AppendLine("&" + str + " = new SELDAZOControlsList.ControlsListItem()");
      sb.AppendLine("&" + str + ".AttachedControl = " + this.GetControlNodeByType("Variable") + ".InternalName");
      // Dynamic controls and InputCombo controls get an extra Position line set to "up".
      if (this.IsDynamicControlInfo || this.IsControlInfo(LanviRaControlType_Enum.InputCombo))
        sb.AppendLine("&" + str + ".Position = \"up\"");
      sb.AppendLine("&" + str + ".Html = " + this.ContextualHelpValue);
      sb.AppendLine("&" + (string) parent.GetNode("ContextualHelpControlsList") + ".Add(&" + str + ")");
    }

    // TemplateComposite and BulletedListDynamic always count as dynamic, and control types other
    // than LoadingLite never do. For LoadingLite the answer depends on the input type.
    internal bool IsDynamicControlInfo
    {
      get
      {
        if (this.IsControlInfo(LanviRaControlType_Enum.TemplateComposite) || this.IsControlInfo(LanviRaControlType_Enum.BulletedListDynamic))
          return true;
        if (!this.IsControlInfo(LanviRaControlType_Enum.LoadingLite))
          return false;
        ControlInfoNode childByType = this.GetChildByType<ControlInfoNode>();
        // A child ControlInfoNode decides first: only the Descriptions input type counts as
        // dynamic.
        if (childByType != null)
          return childByType.ControlInfoInputType == Jalnora.Elderen.Common.Properties.ATT.InputType_Enum.Descriptions;
        // Without a ControlInfoNode, the InputType property is read from the SDT level item that
        // FieldSpecifier names, using the context of the SDT object.
        SDTItem sdtItem = this.GetSDTFromReference(this.SDT).GetLevelItem((IDataName) this.FieldSpecifier);
        return (sdtItem.GetPropertiesObject(this.SDT.GetObject().Context).GetPropertyValue<int>("InputType") == 1);
      }
    }
  }
}
