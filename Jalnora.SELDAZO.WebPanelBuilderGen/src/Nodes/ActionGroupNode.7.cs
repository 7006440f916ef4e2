/*
 * Produces the designer node for a group of actions and the code generated for it, in one of two
 * styles set by the root web form's generator. In HTML mode the group is a combo variable: each
 * child action is an item, and either a click on the combo or a separate image runs the selected
 * one. In CSS-friendly mode the group is a user control holding a table with one button per child
 * action, and its visibility follows the buttons. The generator asks the node for its variables
 * (GetVariables), its form markup (GetWebForm, GetAbstractWebForm), its events (GetMethod) and its
 * init code (Initialize). Inside grid columns the node mostly hands per-row work to its child
 * actions. Security checks take slots in the root's activity list through an index passed from
 * group to group.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  using System;
  using System.ComponentModel;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text;
  using Jalnora.SELDAZO.Common;
  using Jalnora.SELDAZO.Common.CodeParseHelper;
  using Jalnora.SELDAZO.Common.Helpers;
  using Jalnora.SELDAZO.Common.PropertyDefinitions;
  using Jalnora.SELDAZO.ObjectDesigner;
  using Jalnora.SELDAZO.ObjectDesigner.Generator;
  using Jalnora.SELDAZO.ObjectDesigner.Interop;
  using Jalnora.SELDAZO.ObjectDesigner.UDM;
  using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
  using Artech.Common.Properties;
  using Artech.Genexus.Common;
  using Artech.Genexus.Common.Helpers;
  using Artech.Genexus.Common.Parts;
  using Artech.Architecture.Common.Objects;
  using LanviRa.Resources;
  using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
  using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;

  /// <summary>
  /// The ids declared here ("Combo", "Action", "ActionGroupUC", "Event", "ClickEvent", and the
  /// others) are the keys passed to GetVariableNameFromId, GetControlNameFromId and
  /// GetEventNameFromId below; GetMethod switches on the MethodDef ids.
  /// </summary>
  [NodeDefinition("ActionGroup", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
  [VariableDef("Action", VariableVisibilityType_Enum.Internal, "{InternalName}_Action")]
  [VariableDef("Combo", VariableVisibilityType_Enum.Internal, "{InternalName}_Combo", false)]
  [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "&{InternalName}_Combo.Click")]
  [ControlDef("ActionGroupUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Internal, "ActionGroupUC_{InternalName}")]
  [ControlDef("ActionGroupContents", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Internal, "ActionGroupContents_{InternalName}")]
  [ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Internal, "Table_ComboActionsNoSkipContainer_{InternalName}")]
  [MethodDef("UpdateVisibility", MethodType_Enum.Method, MethodVisibilityType_Enum.Internal, "'UpdateVisibility_{InternalName}'")]
  [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_{InternalName}'")]
  public class ActionGroupNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues, IStandardGridActionGroupColumn, IStandardGridColumn
  {
    #region Constructor
    public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
      : base(parent, formDesignerPart)
    {
    }
    #endregion

    #region Action Properties

    [NodePropertyDefinition]
    [BaseDesignerNodeDefaultValueResolver("")]
    public string Caption
    {
      get
      {
        return GetPropertyValue<string>("Caption");
      }
      set
      {
        this.SetPropertyValue("Caption", value);
      }
    }

    [NodePropertyDefinition]
    [BaseDesignerNodeDefaultValueResolver("")]
    public string PleaseSelectItemMessage
    {
      get
      {
        return GetPropertyValue<string>("PleaseSelectItemMessage");
      }
      set
      {
        this.SetPropertyValue("PleaseSelectItemMessage", value);
      }
    }

    /// <summary>
    /// Stored through the shared ElementRelativePositionProperty instance on Attributes rather than
    /// through GetPropertyValue, so reads and writes go through that definition's logic.
    /// </summary>
    [NodePropertyDefinition(Definition=typeof(ElementRelativePositionProperty))]
    public override ElementRelativePositionEnum ElementRelativePosition
    {
      get
      {
        return PropertyDefinitions.ElementRelativePositionProperty.Instance.GetValue(this.Attributes);
      }
      set
      {
        PropertyDefinitions.ElementRelativePositionProperty.Instance.SetValue(this.Attributes, value);
      }
    }

    [Category("Layout"), NodePropertyDefinition]
    [DefaultValue(Region_Enum.Left)]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [Description("Position")]
    public Region_Enum Region
    {
      get
      {
        return GetPropertyValue<Region_Enum>("Region");
      }
      set
      {
        this.SetPropertyValue("Region", value);
      }
    }

    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [DefaultValue("Grid-Associated (Left)") ]
    [BaseDesignerNodeValuesResolver]
    [Category("Layout")]
    public string Position
    {
      get
      {
        return GetPropertyValue<string>("Position");
      }
      set
      {
        this.SetPropertyValue("Position", value);
      }
    }

    /// <summary>
    /// Lists the action regions of the layout object that applies to this form: the responsive
    /// layout object in CSS-friendly mode, otherwise the classic one. Each region name is both the
    /// value and the display text. Other property names get an empty list.
    /// </summary>
    public IEnumerable<ValuesItem> GetValues(string propertyName)
    {
      if (propertyName == "Position")
      {
        LayoutObject layoutObject = null;
        WebFormNode formNode = this.FormDesignerPart.RootElement as WebFormNode;
        if (formNode.WebFormGenerator == WebFormGenerators_Enum.CSSFriendly)
          layoutObject = LayoutObjectCache.GetLayoutObject(formNode.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
        else
          layoutObject = LayoutObjectCache.GetLayoutObject(formNode.LayoutObject.EntityKey, this.FormDesignerPart.Model);

        return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
      }
      return Enumerable.Empty<ValuesItem>();
    }

    /// <summary>
    /// Caption and PleaseSelectItemMessage take their defaults from the model's
    /// WebPanelDesignerSettings. Any other name throws, so a new property with a default resolver
    /// needs its own case here.
    /// </summary>
    public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
    {
      switch (propertyName)
      {
        case "Caption":
          {
            value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
            return true;
          }
        case "PleaseSelectItemMessage":
          {
            value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
            return true;
          }
      }
      throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
    }
    #endregion

    #region IWebFormAction interface implementation
    /// <summary>
    /// The node's Name is the action id.
    /// </summary>
    string IWebFormAction.Id
    {
      get { return this.Name; }
    }

    bool IWebFormAction.ShouldBeGenerated
    {
      get { return true; }
    }

    /// <summary>
    /// Combo is always declared (VARCHAR, ControlType 0). The bitmap Action variable is declared
    /// only when the group sits directly in grid columns, where it is the clickable image column.
    /// Each block's braces scope its own v.
    /// </summary>
    public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
    {
      {
        Variable v = new Variable(varPart);
        v.Type = eDBType.VARCHAR;
        v.SetPropertyValue("ControlType", 0);
        yield return new FormVariable(v, "Combo");
      }
      if(this.Parent is GridColumnsNode)
      {
        Variable v = new Variable(varPart);
        v.Type = eDBType.BITMAP;
        yield return new FormVariable(v, "Action");
      }
    }

    /// <summary>
    /// Only the "Combo" and "Action" variables declared in GetVariables are referenced here. The
    /// image that runs the selected action (a grid column or a standalone image) is emitted only
    /// when ExecuteComboActionOnClick is off. When it is on, the combo's own click does the work
    /// (see GetMethod).
    /// </summary>
    public override string GetWebForm(WebFormPart webFormPart)
    {
      StringBuilder sb = new StringBuilder();
      if (this.Parent is GridColumnsNode)
      {
        Dictionary<string, object> prop = new Dictionary<string, object>();
        prop["ColTitleExpression"] = string.Empty;
        prop["ColAutoResize"] = false;
        prop["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
        sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Combo"), "", "", true, null, prop));

        if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
        {
          Dictionary<string, object> prop1 = new Dictionary<string, object>();
          prop1["ColTitleExpression"] = string.Empty;
          prop1["ColAutoResize"] = false;
          // Clicking the image column fires the "Event" method, which GetMethod generates for
          // exactly this mode.
          prop1["eventGX"] = this.GetEventNameFromId("Event");
          prop1["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
          prop1["title"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
          sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Action"), null, string.Empty, true, null, prop1));
        }
      }
      else
      {
        sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("Combo"), "", null));

        if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
        {
          Dictionary<string, object> prop = new Dictionary<string, object>();
          // The tooltip becomes the alt attribute only when it is set, so an empty tooltip leaves
          // no empty alt.
          if (!string.IsNullOrEmpty(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
            prop.Add("alt", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
          sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(this.GetControlNameFromId("ActionControl"), "Image_Action", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), this.GetEventNameFromId("Event"), this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, prop));
        }
      }

      return sb.ToString();
    }

    /// <summary>
    /// Picks the markup by parent. Directly under grid columns, each child action renders itself;
    /// elsewhere the group wraps its children in a user control.
    /// </summary>
    public override string GetAbstractWebForm(WebFormPart webFormPart)
    {
      if (this.Parent is GridColumnsNode)
        return this.GetAbstractWebFormInGrid();
      else
        return this.GetAbstractWebFormOutsideGrid();
    }

    /// <summary>
    /// The user control gets HeaderCaption from Caption. Its "Contents" slot holds a responsive
    /// table with one row and one cell per child ActionNode. Each cell is a button wired to that
    /// child's own Event. The Begin/End calls must stay paired and nested in this order.
    /// </summary>
    private string GetAbstractWebFormOutsideGrid()
    {
      StringBuilder sb = new StringBuilder();
          
      Dictionary<string, object> prop = new Dictionary<string, object>();
      prop.Add("HeaderCaption", this.Caption);
      sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginUserControl(this.Model, this.GetControlNameFromId("ActionGroupUC"), "K2BT_ActionGroup", prop));
      {
        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTableForUserControlSlot(this.GetControlNameFromId("ActionGroupContents"), "Contents"));
        foreach (ActionNode combo_a in this.GetChildrenByType<ActionNode>())
        {
          sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
          sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());
          sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.Button(combo_a.GetControlNameFromId("ActionControl"), "LanviRaButton_ActionInGroup", combo_a.Caption, combo_a.GetEventNameFromId("Event")));
          sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTableCell());
          sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTableRow());
        }
        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
      }
      sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndUserControl());

      return sb.ToString();
    }

    /// <summary>
    /// The group adds no wrapper here; the output is just the concatenation of each child action's
    /// in-grid markup.
    /// </summary>
    private string GetAbstractWebFormInGrid()
    {
      StringBuilder sb = new StringBuilder();

      foreach (ActionNode combo_a in this.GetChildrenByType<ActionNode>())
      {
        sb.Append(combo_a.GenerateActionInGrid());
      }

      return sb.ToString();
    }


    /// <summary>
    /// Only CSS-friendly forms get header setup, and it is delegated to every child action; other
    /// generators add nothing.
    /// </summary>
    internal void AppendColumnHeaderInitialization(StringBuilder sb)
    {
      if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.CSSFriendly)
        return;

      foreach (ActionNode actionNode in this.GetChildrenByType<ActionNode>())
         (actionNode).AppendColumnHeaderInitialization(sb);
    }
    /// <summary>
    /// In HTML mode the class goes on the single combo column. For example, rowClass "Odd" emits
    /// "&amp;&lt;combo&gt;.ColumnClass = "Odd"", while a null or empty rowClass emits an empty
    /// class. In other modes each child action sets its own cell class.
    /// </summary>
    internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
    {
      if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML)
      {
        if (!String.IsNullOrEmpty(rowClass))
        {
          sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
        }
        else
        {
          sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
        }
      }
      else
      {
        foreach (ActionNode actionNode in this.GetChildrenByType<ActionNode>())
          (actionNode).AppendConditionalCellClassCode(sb, rowClass);
      }
    }
    #endregion

    #region IMethodsGenerator

    /// <summary>
    /// Returns null, meaning no subroutine, unless the form is CSS-friendly and no ancestor is a
    /// GridColumnsNode.
    /// </summary>
    [BaseDesignerNodeMethodImplementer("UpdateVisibility")]
    public string GenerateUpdateVisibilitySubroutineCode()
    {
      if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.CSSFriendly &&
        !this.IsInsideParentType<GridColumnsNode>())
      {
        StringBuilder sb = new StringBuilder();
        // The group's user control is visible when at least one child action control is visible.
        // With two actions A and B the line reads "If A.Visible = True or B.Visible = True". With
        // no child actions the user control is hidden without a condition.
        if (!this.GetChildrenByType<ActionNode>().Any())
          return this.GetControlNameFromId("ActionGroupUC") + ".Visible = " + bool.FalseString + Environment.NewLine;
        sb.AppendLine("If " + string.Join(" or ", this.GetChildrenByType<ActionNode>().Select(a => a.GetControlNameFromId("ActionControl") + ".Visible = " + bool.TrueString)));
        sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = " + bool.TrueString);
        sb.AppendLine("Else");
        sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = " + bool.FalseString);
        sb.AppendLine("EndIf");
        return sb.ToString();
      }
      return null;
    }

    /// <summary>
    /// "Event" and "ClickEvent" share one body, and ExecuteComboActionOnClick decides which of them
    /// gets code: ClickEvent when it is on, Event (the image click) when it is off. The other one
    /// returns null. Null is also returned in CSS-friendly mode, where each button has its own
    /// event, and when a parent ActionsNode handles invocation itself.
    /// </summary>
    public override string GetMethod(MethodDefAttribute method)
    {
      switch ((string)method.InternalId)
      {
        case "Event":
        case "ClickEvent":
          {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.CSSFriendly)
              return null;

            WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);

            if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation)
              return null;

            if ((string)method.InternalId == "ClickEvent")
            {
              if (!settings.ExecuteComboActionOnClick)
                return null;
            }
            else if (settings.ExecuteComboActionOnClick)
              return null;

            StringBuilder sb = new StringBuilder();
            // With no child actions the result is an empty string rather than null.
            if (!this.GetChildrenByType<ActionNode>().Any())
              return sb.ToString();

            sb.AppendLine("Do Case");
            // The empty combo value matches the caption placeholder item that
            // AppendClearComboContentsCode adds when Caption is set, so choosing it shows
            // PleaseSelectItemMessage instead of running an action.
            if (!String.IsNullOrEmpty(this.Caption))
            {
              sb.AppendLine("Case &" + this.GetVariableNameFromId("Combo") + " = !''");
              sb.AppendLine("msg(!'" + this.PleaseSelectItemMessage + "')");
            }

            foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
            {
              // Items are matched by InternalName, the same value Initialize passes to AddItem, so
              // each case compares against the value of one child's item.
              sb.AppendLine("Case &" + this.GetVariableNameFromId("Combo") + " = !'" + action.InternalName + "'");
              sb.AppendLine(action.GenerateMainMethodContentForAction());
            }
            sb.AppendLine("EndCase");
            // After a selection is handled, the combo is reset to the empty value, which is the
            // value of the placeholder item when Caption is set.
            sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".SetEmpty()");
            return sb.ToString();
          }
      }

      // Any other method id declared on this type (for example "UpdateVisibility", which the
      // MethodImplementer attribute handles) must not reach here, or this throws.
      throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
    }

    public string GetMethodParameters(MethodDefAttribute method)
    {
      return null;
    }

    public bool KeepUserParameters(MethodDefAttribute method)
    {
      return false;
    }

    public override string GetTableContainerControlName()
    {
      return this.GetControlNameFromId("Table_ComboActionNoSkipContainer");
    }
    #endregion

    #region Get grid if is grid action
    /// <summary>
    /// Directly in grid columns, or in a group that is itself in grid columns, the enclosing grid
    /// is returned. Otherwise the nearest FreeStyleSection ancestor decides: its grid, or null when
    /// there is no such ancestor.
    /// </summary>
    public BaseDesignerNode GetGridIfIsInRowGridAction
    {
      get {
        if (this.Parent is GridColumnsNode || (this.Parent is ActionGroupNode && this.Parent.Parent is GridColumnsNode))
          return this.GetParent<BaseGridNode>();
        else
        {
          FreeStyleSectionNode freeStyleSectionNode = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");

          if (freeStyleSectionNode == null)
            return null;
          else
            return freeStyleSectionNode.GetParent<BaseGridNode>();
        }
      }
    }
    #endregion

    /// <summary>
    /// beforeIndex is the next free ActivityList index. Each child that returns load code takes one
    /// index and gets a check "If not ...Item(n).IsAuthorized" wrapping that child's hide code.
    /// Children with null load code take no index. Example: beforeIndex 3 with children A (code), B
    /// (null), C (code) checks items 3 and 4, sets afterIndex to 5 and returns true.
    /// </summary>
    public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
    {
      StringBuilder sbLoadSDT = new StringBuilder();
      StringBuilder sbCheckPermission = new StringBuilder();
      afterIndex = beforeIndex;

      foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
      {
        string loadSDTAux = action.GenerateSecuritySDTLoadCode();
        if (loadSDTAux != null)
        {
          sbLoadSDT.Append(loadSDTAux);

          sbCheckPermission.AppendLine(string.Format("If not &{0}.Item({1}).IsAuthorized", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex));
          action.HideAction(sbCheckPermission);
          sbCheckPermission.AppendLine("EndIf");
          afterIndex++;
        }
      }
      loadSDT = sbLoadSDT.ToString();
      checkPermission = sbCheckPermission.ToString();
      return afterIndex != beforeIndex;
    }

    /// <summary>
    /// Refresh and Load must match where the combo lives. Inside grid columns or a free-style
    /// section it is filled in Load, elsewhere in Refresh, and the wrong event throws. Start sets
    /// up the CSS-friendly control. Any other event type throws at the end.
    /// </summary>
    public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
    {
      if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
      {

        if (event_type == Event_Type.Refresh && this.IsInitializedInLoadEvent())
          throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.ComboActionMustBeInitializedInLoad, this.Caption));
        else if (event_type == Event_Type.Load && !this.IsInitializedInLoadEvent())
          throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.ComboActionMustBeInitializedInRefresh, this.Caption));


        // These parent setups initialize their actions themselves, so the group adds nothing.
        if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
          return String.Empty;

        if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
          return String.Empty;

        if (((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML))
        {
          StringBuilder sb = new StringBuilder();
          // In HTML mode, on Load in grid columns, the per-row Action bitmap is set from the
          // configured selector image.
          if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
          {
            sb.AppendLine("&" + this.GetVariableNameFromId("Action") 
                    + ".FromImage(" 
                    + this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(this.Model) + ")");
          }

          this.AppendClearComboContentsCode(tabs, sb);

          // Items are added in child order, with InternalName as the value and Caption as the
          // text. They come after the placeholder from the clear step, so the placeholder stays
          // first.
          foreach (ActionNode action in this.Children.OfType<ActionNode>())
            sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'" + action.InternalName + "', !'" + action.Caption + "')");

          // Every child implementing IInitialize is asked for "LoadSDT" code with index aId. The
          // first non-empty result also creates the ActivityList. aId++ passes the current value
          // and then advances, so a child's LoadSDT and CheckSecurity share one index. For
          // example, children A (code), B (empty) and C (code) get 1 and 2.
          bool first = true;
          int aId = 1;
          StringBuilder onClickSecuritySB = new StringBuilder();
          foreach (IInitialize init in this.Children.OfType<IInitialize>())
          {
            string code = init.Initialize(tabs, Event_Type.Refresh, "LoadSDT", aId);
            if (!string.IsNullOrEmpty(code))
            {
              if (first)
              {
                first = false;
                sb.AppendLine("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + " = new K2BActivityList()");
              }
              sb.AppendLine(code);
              onClickSecuritySB.AppendLine(init.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", aId++));
            }
          }
          // Permission checks must run after the authorization call, which needs the whole list
          // loaded, so they are gathered in onClickSecuritySB and appended afterwards.
          if (!first)
          {
            sb.AppendLine("K2BIsAuthorizedActivityList.Call(&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ")");
            sb.Append(onClickSecuritySB);
          }

          // Items are first added without conditions and then removed for each child whose
          // condition is false at run time. Children without a condition always stay.
          foreach (ActionNode a in this.Children.OfType<ActionNode>())
          {
            if (!string.IsNullOrEmpty(a.GetConditionText()))
            {
              sb.AppendLine("If not (" + a.GetConditionText() + ")");
              sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".RemoveItem(!'" + a.InternalName + "')");
              sb.AppendLine("EndIf");
            }
          }
          return sb.ToString();
        }
        return string.Empty;
      }
      else if (event_type == Event_Type.Start)
      {
        // Only CSS-friendly forms outside grid columns get Start code: the header caption and
        // every child button made visible. UpdateVisibility can then hide the group based on those
        // flags.
        if (((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.CSSFriendly))
        {
          StringBuilder sb = new StringBuilder();
          if (!this.IsInsideParentType<GridColumnsNode>())
          {
            sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".HeaderCaption = \"" + this.Caption + "\"");

            foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
              sb.AppendLine(action.GetControlNameFromId("ActionControl") + ".Visible = " + bool.TrueString);
          }
          return sb.ToString();
        }
        else
        {
          return string.Empty;
        }
          
      }

      throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, Description));
    }

    /// <summary>
    /// The column class depends on this group's 1-based position among its sibling groups.
    /// </summary>
    internal string GetGridActionColumnClass()
    {
      return CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(this.GetActionGroupPositionInGrid());
    }

    /// <summary>
    /// A 1-based index among sibling ActionGroupNodes in child order. For example, the third group
    /// under the same parent gives 3.
    /// </summary>
    int GetActionGroupPositionInGrid()
    {
      return this.Parent.GetChildrenByType<ActionGroupNode>().ToList().IndexOf(this) + 1;
    }

    /// <summary>
    /// Only HTML mode, where the combo exists. Clearing comes first so that repeated Refresh or
    /// Load runs do not pile up duplicate items. A non-empty Caption becomes an item with the empty
    /// value, optionally wrapped in the K2BSymbols start and end captions.
    /// </summary>
    public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
    {
      if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.HTML)
        return;

      sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".Clear()");

      if (!string.IsNullOrEmpty(this.Caption))
      {
        if (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
          sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', K2BSymbols.ComboActionStartCaption + '" + this.Caption + "' + K2BSymbols.ComboActionEndCaption)");
        else
          sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', '" + this.Caption + "')");
      }
    }


    /// <summary>
    /// Region shows only for a group under an ActionsNode outside a grid, and Position only under
    /// an ActionsNode inside a grid, so at most one of them is visible. Every other property is
    /// always visible.
    /// </summary>
    public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
    {
      switch (propertyName)
      {
        case "Region":
          return this.Parent is ActionsNode && !(this.Parent.Parent is BaseGridNode);
        case "Position":
          return this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode;
      }
      return true;
    }


    #region IBaseDesignerNodes interface implementation
    /// <summary>
    /// Adds only warnings to output and never fails validation.
    /// </summary>
    protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
    {
      PropertyDefinitions.ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
      return true;
    }
    #endregion

    #region Control generation

    /// <summary>
    /// In CSS-friendly mode the user control's visibility is checked. In HTML mode the combo's item
    /// count is, after Initialize has removed items whose conditions failed.
    /// </summary>
    public string GetVisibilityCheckCondition()
    {
      if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.CSSFriendly)
        return this.GetControlNameFromId("ActionGroupUC") + ".Visible = " + bool.TrueString;
      else
        return "&" + this.GetVariableNameFromId("Combo") + ".Count > 0";
    }

    /// <summary>
    /// True when any child action has conditional visibility; with no children it is false.
    /// </summary>
    public bool HasConditionalVisibility()
    {
      return this.GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
    }
    #endregion

    /// <summary>
    /// Checks any ancestor, not just the direct parent. Initialize uses this to choose between Load
    /// and Refresh.
    /// </summary>
    internal bool IsInitializedInLoadEvent()
    {
      return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
    }

    public override int GetHelpPageId()
    {
      return 19954;
    }


    public string GetCaption()
    {
      return this.Caption;
    }

    /// <summary>
    /// Every child must implement IStandardGridActionGroupMember. Cast is lazy and throws
    /// InvalidCastException at the first child that does not, during enumeration.
    /// </summary>
    public IEnumerable<IStandardGridActionGroupMember> GetMemberActions()
    {
      return this.Children.Cast<IStandardGridActionGroupMember>();
    }
  }
}
