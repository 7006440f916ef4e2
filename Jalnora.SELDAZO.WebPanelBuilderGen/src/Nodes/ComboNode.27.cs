/*
 * Generates a combo box whose items are the node's child actions, producing its variables, its
 * classic and abstract web form markup, its event code, its security checks and its initialization
 * code. Each generator branches on where the node sits: under a GridColumnsNode it renders as grid
 * columns, under an ActionsNode it may leave invocation and initialization to the parent, and
 * elsewhere it renders as a table. Most output also depends on the shared
 * WebPanelDesignerSettings, mainly ExecuteComboActionOnClick. Initialize builds the item list in a
 * fixed order: clear, placeholder, add items, security removals, then condition removals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Collections;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  /// <summary>
  /// The ids declared here (Combo, Action, ActionControl, Event, ClickEvent and the container
  /// tables) are the keys passed to GetVariableNameFromId, GetControlNameFromId and
  /// GetEventNameFromId below, and each name template substitutes {InternalName}.
  /// </summary>
  [NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
  [ControlDef("ActionControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "{InternalName}", true)]
  [ControlDef("Table_ComboActionContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "Table_ComboActionsContainer_{InternalName}", true)]
  [VariableDef("Combo", VariableVisibilityType_Enum.Internal, "{InternalName}_Combo", false)]
  [VariableDef("Action", VariableVisibilityType_Enum.Internal, "{InternalName}_Action", true)]
  [MethodDef("ClickEvent", MethodType_Enum.Private, MethodVisibilityType_Enum.Internal, "&{InternalName}_Combo.Click", true)]
  [ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
  [MethodDef("Event", MethodType_Enum.Private, MethodVisibilityType_Enum.Internal, "'E_{InternalName}'", true)]
  public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
  {
    #region Constructors
    public ComboNode(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode parent, FormDesignerPart formDesignerPart)
      : base(parent, formDesignerPart)
    { }
    #endregion

    #region Properties

    /// <summary>
    /// The default comes from the ComboSelectorCaption setting through GetDefaultValue. An empty
    /// caption suppresses both the placeholder item in AppendClearComboContentsCode and the
    /// empty-value case in GetMethod.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeDefaultValueResolver("")]
    public String Caption
    {
      get
      {
        return base.GetPropertyValue<String>("Caption");
      }
      set
      {
        this.SetPropertyValue("Caption", value);
      }
    }

    /// <summary>
    /// This text is written verbatim between quotes in the msg call of GetMethod. It is only used
    /// when Caption is not empty.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeDefaultValueResolver("")]
    public String PleaseSelectItemMessage
    {
      get
      {
        return base.GetPropertyValue<String>("PleaseSelectItemMessage");
      }
      set
      {
        this.SetPropertyValue("PleaseSelectItemMessage", value);
      }
    }

    /// <summary>
    /// IsVisibleProperty hides this property when the parent is an ActionsNode or a
    /// GridColumnsNode.
    /// </summary>
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [NodePropertyDefinition]
    [DefaultValue(true)]
    override public bool NoSkip
    {
      get
      {
        return base.GetPropertyValue<bool>("NoSkip");
      }
      set
      {
        this.SetPropertyValue("NoSkip", value);
      }
    }

    /// <summary>
    /// Per IsVisibleProperty, this is shown only when the parent is an ActionsNode that is not
    /// inside a grid.
    /// </summary>
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [System.ComponentModel.Category("Layout")]
    [NodePropertyDefinition]
    [System.ComponentModel.DefaultValue(Region_Enum.Left)]
    [Description("Position")]
    public Region_Enum Region
    {
      get
      {
        return base.GetPropertyValue<Region_Enum>("Region");
      }
      set
      {
        this.SetPropertyValue("Region", value);
      }
    }

    /// <summary>
    /// This is shown only for an ActionsNode parent inside a grid, and its choices come from
    /// GetValues.
    /// </summary>
    [System.ComponentModel.Category("Layout")]
    [BaseDesignerNodeValuesResolver]
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [System.ComponentModel.DefaultValue("Grid-Associated (Left)")]
    public String Position
    {
      get
      {
        return base.GetPropertyValue<String>("Position");
      }
      set
      {
        this.SetPropertyValue("Position", value);
      }
    }

    /// <summary>
    /// Offers choices only for Position, taken from the layout object of the root web form. Any
    /// other property name yields an empty sequence.
    /// </summary>
    public IEnumerable<ValuesItem> GetValues(string propertyName)
    {
      if (propertyName == "Position")
      {
        LayoutObject layoutObject = null;
        WebFormNode webformNode = this.FormDesignerPart.RootElement as WebFormNode;
        // A Panel generator reads regions from the responsive layout object, and every other
        // generator reads them from the classic one.
        if (webformNode.WebFormGenerator == WebFormGenerators_Enum.Panel)
        {
          layoutObject = LayoutObjectCache.GetLayoutObject(webformNode.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
        }
        else
        {
          layoutObject = LayoutObjectCache.GetLayoutObject(webformNode.LayoutObject.EntityKey, this.FormDesignerPart.Model);
        }

        // Each region string is used as both value and display text, so the stored Position is
        // exactly the displayed region name.
        return layoutObject.AvailableActionsRegions.Select(
          s => new ValuesItem(s, s)
        );
      }
      else
      {
        return Enumerable.Empty<ValuesItem>();
      }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Resolves defaults only for Caption and PleaseSelectItemMessage, both read from the settings.
    /// Any other name throws, so a new property with a default resolver needs its own branch here.
    /// </summary>
    public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
    {
      if (propertyName == "Caption")
      {
        value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
        return true;
      }

      if (propertyName == "PleaseSelectItemMessage")
      {
        value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
        return true;
      }
      throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
    }

    /// <summary>
    /// This is a lazy iterator, so nothing is created until it is enumerated. The VARCHAR Combo
    /// variable is always produced. The BITMAP Action variable is produced only under a
    /// GridColumnsNode, which is the only place the form and Initialize reference it.
    /// </summary>
    public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
    {
      Variable comboVariable = new Variable(variablesPart);
      comboVariable.Type = eDBType.VARCHAR;
      comboVariable.SetPropertyValue("ControlType", 0);
      yield return new FormVariable(comboVariable, "Combo");

      // The action image variable is only needed inside grids.
      if (!(this.Parent is GridColumnsNode))
        yield break;

      Variable actionVariable = new Variable(variablesPart);
      actionVariable.Type = eDBType.BITMAP;
      yield return new FormVariable(actionVariable, "Action");
    }

    /// <summary>
    /// In a grid, the combo is a column whose width comes from ComboSelectorWidth. When the action
    /// does not run on click, a second image column is wired to the Event method through eventGX.
    /// Outside a grid, the output is a plain variable plus an optional image control that triggers
    /// the same event.
    /// </summary>
    public override string GetWebForm(WebFormPart webFormPart)
    {
      StringBuilder sb = new StringBuilder();
      Dictionary<string, object> props;

      if (this.Parent is GridColumnsNode)
      {
        // In grids, the combo and the action image are rendered as grid columns.
        props = new Dictionary<string, object>();
        props["ColTitleExpression"] = string.Empty;
        props["ColAutoResize"] = false;
        props["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;

        sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Combo"), string.Empty, string.Empty, true, null, props));

        if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
        {
          props = new Dictionary<string, object>();
          props["ColTitleExpression"] = string.Empty;
          props["ColAutoResize"] = false;
          props["eventGX"] = this.GetEventNameFromId("Event");
          props["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
          props["title"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

          sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Action"), null, string.Empty, true, null, props));
        }
      }
      else
      {
        sb.Append(WebForm.Variable(this.GetVariableNameFromId("Combo"), string.Empty, null));

        // If the action is not executed on click, an image triggers it.
        if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
        {
          props = new Dictionary<string, object>();
          // The alt attribute is added only for a non-empty tooltip. The tooltip is still passed
          // separately to WebForm.Image.
          if (!string.IsNullOrEmpty(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
          {
            props.Add("alt", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
          }

          sb.Append(
            Jalnora.Genexus.Common.Helpers.WebForm.Image(
              this.GetControlNameFromId("ActionControl"),
              "Image_Action",
              this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(),
              this.GetEventNameFromId("Event"),
              this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip,
              props
            )
          );
        }
      }

      return sb.ToString();
    }

    /// <summary>
    /// Chooses the grid-column form or the standalone table form by the same parent test that
    /// GetWebForm uses.
    /// </summary>
    public override string GetAbstractWebForm(WebFormPart webFormPart)
    {
      if (this.Parent is GridColumnsNode)
        return GetAbstractWebFormInGrid();
      else
        return GetAbstractWebFormOutsideGrid();
    }

    /// <summary>
    /// Builds a one-row table: the first cell holds the combo with its label hidden, and an
    /// optional second cell holds the action image. Every Begin call must stay paired with its End
    /// call, including inside the conditional branch.
    /// </summary>
    private string GetAbstractWebFormOutsideGrid()
    {
      StringBuilder sb = new StringBuilder();
      // The entire cell holding the combo.
      sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
      sb.Append(WebLayoutHelper.BeginTableRow());
      sb.Append(WebLayoutHelper.BeginTableCell());

      // The combo goes there.
      Dictionary<string, object> props = new Dictionary<string, object>();
      props["labelPosition"] = "None";

      sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, props));

      sb.Append(WebLayoutHelper.EndTableCell());

      // If the action is not executed on click, an image in another cell triggers it.
      if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
      {
        Dictionary<string, object> elProps = new Dictionary<string, object>();
        elProps["eventGX"] = this.GetEventNameFromId("Event");
        elProps["title"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
        sb.Append(WebLayoutHelper.BeginTableCell());
        sb.Append(WebLayoutHelper.Image(GetControlNameFromId("ActionControl"), "Image_Action",
                                        this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().
                                          ComboSelectorImage.ToString(), elProps));
        sb.Append(WebLayoutHelper.EndTableCell());
      }

      // End row & end table.
      sb.Append(WebLayoutHelper.EndTableRow());
      sb.Append(WebLayoutHelper.EndTable());

      return sb.ToString();
    }

    /// <summary>
    /// Inside a grid there is no table wrapper. The combo and the optional image are emitted as two
    /// simple grid columns.
    /// </summary>
    private string GetAbstractWebFormInGrid()
    {
      StringBuilder sb = new StringBuilder();
      Dictionary<string, object> props;

      sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Combo"), null, string.Empty, null, null));

      // The image column is only needed when the action is not executed on click.
      if (!(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick))
      {
        props = new Dictionary<string, object>();
        props["ColTitleExpression"] = string.Empty;
        props["ColAutoResize"] = false;
        props["eventGX"] = this.GetEventNameFromId("Event");
        props["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().
          ComboSelectorImageWidth;
        props["title"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
        sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), null, null, null, props));
      }

      return sb.ToString();
    }

    /// <summary>
    /// Runs once per MethodDef. Ids other than Event and ClickEvent throw. Returning null means no
    /// body is generated, either because a parent ActionsNode handles invocation or because this id
    /// is not the active trigger.
    /// </summary>
    public override string GetMethod(MethodDefAttribute method)
    {
      string methodId = (string)method.InternalId;
      if (methodId != "Event" && methodId != "ClickEvent")
        throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));

      WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);

      // If its parent is actions and it handles the invocation, there is no need to generate the invocation
      // for the combo, since it will be generated by the actions node.
      if (this.Parent is ActionsNode && (((ActionsNode)this.Parent).HandlesActionInvocation))
        return null;

      // The click event is used when the action executes on click, otherwise the image event is used.
      if ((methodId == "ClickEvent") != settings.ExecuteComboActionOnClick)
        return null;

      // This comparison acts as an exclusive or. With ExecuteComboActionOnClick true, ClickEvent
      // gives (true != true) = false and is generated, while Event gives (false != true) = true
      // and returns null. With the setting false, the roles swap, so only one of the two methods
      // ever gets a body.
      StringBuilder sb = new StringBuilder();
      // With no ActionNode children, the result is an empty string rather than null.
      if (this.GetChildrenByType<ActionNode>().Count() > 0)
      {
        sb.Append("Do Case");

        // The empty item shows a message asking to select an action.
        if (!String.IsNullOrEmpty(this.Caption))
        {
          // The empty-value case exists only when Caption is set, which mirrors the empty-key
          // placeholder item added by AppendClearComboContentsCode.
          sb.AppendFormat("\r\nCase &{0} = !''", this.GetVariableNameFromId("Combo"));
          sb.AppendFormat("\r\n\tmsg(!'{0}')", this.PleaseSelectItemMessage);
        }

        foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
        {
          sb.AppendLine();
          // Each case matches the combo value against the action's InternalName, which is the key
          // passed to AddItem in Initialize. The two must stay identical or the case is never
          // reached.
          sb.AppendFormat("Case &{0} = !'{1}'", this.GetVariableNameFromId("Combo"), action.InternalName);
          sb.AppendLine();
          sb.Append(action.GenerateMainMethodContentForAction());
        }
        sb.Append("\r\nEndCase");
      }

      return sb.ToString();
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

    /// <summary>
    /// Returns the owning grid in three situations: the combo sits directly in grid columns, it
    /// sits in a combo that sits in grid columns, or it has a FreeStyleSection ancestor (in which
    /// case that section's grid is returned). Otherwise it returns null.
    /// </summary>
    public BaseDesignerNode GetGridIfIsInRowGridAction
    {
      get
      {
        if (this.Parent is GridColumnsNode)
          return this.GetParent<BaseGridNode>(); // We are in a grid column.

        // Actions in row grids actions. Grid column > Combo.
        if ((this.Parent is ComboNode) && (this.Parent.Parent is GridColumnsNode))
          return this.GetParent<BaseGridNode>();

        FreeStyleSectionNode freeStyleParent = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
        // We are in a free style panel inside grid column.
        if (freeStyleParent != null)
          return freeStyleParent.GetParent<BaseGridNode>();

        return null;
      }
    }
    /// <summary>
    /// Numbers each emitted permission check from beforeIndex upward, skipping actions that produce
    /// no SDT load code. For example, with beforeIndex 3 and three actions where the second has no
    /// code, the checks use indexes 3 and 4, afterIndex ends at 5, and the method returns true. The
    /// caller can continue its numbering from afterIndex.
    /// </summary>
    public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
    {
      StringBuilder loadSDTstr = new StringBuilder();
      StringBuilder checkPermissionstr = new StringBuilder();
      string pendingActivity = null;
      afterIndex = beforeIndex;
      foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
      {
        pendingActivity = action.GenerateSecuritySDTLoadCode(tabs);
        if (pendingActivity == null)
          continue;

        loadSDTstr.Append(pendingActivity);
        // The activity list index matches the position at which this action's load code was
        // appended. The item is removed by its InternalName when the list item is not authorized.
        checkPermissionstr.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex, tabs);
        checkPermissionstr.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", this.GetVariableNameFromId("Combo"), action.InternalName, tabs);
        checkPermissionstr.AppendFormat("\r\n{0}EndIf", tabs);
        afterIndex++;
      }

      loadSDT = loadSDTstr.ToString();
      checkPermission = checkPermissionstr.ToString();
      return (afterIndex != beforeIndex); // If the index has changed, then..
    }
    #endregion

    #region Initialize
    /// <summary>
    /// Only Refresh and Load produce code, None yields an empty string, and any other event throws.
    /// IsInitializedInLoadEvent picks the one allowed event: nodes inside grid columns or free
    /// style sections must use Load, and all others must use Refresh. Calling with the wrong one
    /// throws.
    /// </summary>
    public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
    {
      if ((event_type == Event_Type.Refresh) || (event_type == Event_Type.Load))
      { // All the logic is in the combo node in order to avoid replicating the logic for security in each action.
        if (event_type == Event_Type.Refresh)
        { // The combo action must not be initialized in the refresh (a NOSKIP is needed to allow list refresh in grids).
          if (IsInitializedInLoadEvent())
            throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, this.Caption));
        }
        else
        {
          if (!IsInitializedInLoadEvent())
            throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, this.Caption)); // Just to avoid inconsistencies.
        }

        // If the parent is an actions node means we do not need to initialize it (they will do it).
        if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
        {
          return string.Empty;
        }

        // If action initialization is handled by grid we do not need to initialize it
        if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
        {
          return string.Empty;
        }

        StringBuilder sb = new StringBuilder();

        // In grids, the action image is loaded in the load event.
        if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
        {
          sb.AppendFormat("\r\n{2}&{0}.FromImage({1})\r\n", this.GetVariableNameFromId("Action"), base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(FormDesignerPart.Model), tabs);
        }

        // Clearing and adding the placeholder come before the AddItem loop, so the placeholder is
        // always the first item.
        AppendClearComboContentsCode(tabs, sb);

        // Generate the add items.
        foreach (ActionNode action in this.Children)
        {
          // Each item uses the action's InternalName as its key and its Caption as its display
          // text, both written inside quotes.
          sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", this.GetVariableNameFromId("Combo"), action.InternalName, action.Caption, tabs);
        }

        // The activity list must be loaded if it's needed.
        bool firstActivity = true;
        int activityIndex = 1;
        StringBuilder checkSecurityCode = new StringBuilder();

        // Each child's Initialize is queried twice, once with LoadSDT and once with CheckSecurity,
        // always as a Refresh and with the same index. activityIndex advances only after a child
        // returns load code. For example, children A (code), B (none) and C (code) get indexes 1
        // and 2, keeping checks aligned with list positions.
        foreach (IInitialize ci in this.Children)
        {
          string linecode = ci.Initialize(tabs, Event_Type.Refresh, "LoadSDT", activityIndex);
          if (!string.IsNullOrEmpty(linecode))
          {
            if (firstActivity)
            {
              firstActivity = false;
              // The activity list is created once, just before the first child's load code, and
              // only when at least one child needs it.
              sb.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
            }
            sb.Append(linecode);
            checkSecurityCode.Append(ci.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", activityIndex++));
          }
        }

        // The authorization call is emitted only if some child loaded an activity. The collected
        // checks follow it so that they read the authorized results.
        if (!firstActivity)
        {
          sb.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
          sb.Append(checkSecurityCode);
        }

        // Remove the ones whose condition is not met.
        foreach (ActionNode action in this.Children)
        {
          if (action.Condition != null && !string.IsNullOrEmpty(action.Condition.Data))
          {
            sb.AppendFormat("\r\n{1}If not ({0})", action.Condition.Data, tabs);
            sb.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", this.GetVariableNameFromId("Combo"), action.InternalName, tabs);
            sb.AppendFormat("\r\n{0}EndIf", tabs);
          }
        }
        return sb.ToString();
      }
      else if (event_type == Event_Type.None)
      {
        return string.Empty;
      }
      else
      {
        throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
      }
    }

    /// <summary>
    /// Always emits Clear. When Caption is set, it also adds an item with an empty key. For
    /// example, with Caption "Select" and the start/end setting off, it emits AddItem(!'',
    /// 'Select'). With the setting on, the caption is wrapped between the start and end caption
    /// symbols.
    /// </summary>
    public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
    {
      sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".Clear()");

      if (String.IsNullOrEmpty(this.Caption))
      {
        return;
      }

      if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
      {
        sb.AppendLine(
          "&" +
          this.GetVariableNameFromId("Combo") + ".AddItem(!''" +
          ", SELDAZOSymbols.ComboActionStartCaption + '" + this.Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
      }
      else
      {
        sb.AppendLine(
          "&" +
          this.GetVariableNameFromId("Combo") + ".AddItem(!''" +
          ", '" + this.Caption + "')");
      }
    }

    /// <summary>
    /// A null or empty rowClass emits an empty ColumnClass, which resets the cell's class instead
    /// of leaving the previous one.
    /// </summary>
    internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
    {
      if (String.IsNullOrEmpty(rowClass))
        sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
      else
        sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
    }
    #endregion

    #region Interfaces implementation.
    /// <summary>
    /// NoSkip is shown only outside ActionsNode and GridColumnsNode parents. Region and Position
    /// are shown only under an ActionsNode, split by whether that node sits in a grid. Every other
    /// property is visible.
    /// </summary>
    public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
    {
      if (propertyName == "NoSkip")
      {
        if (this.Parent is ActionsNode)
        {
          // If the parent is in actions no skip is not available.
          return false;
        }
        else
        {
          return !(this.Parent is GridColumnsNode);
        }
      }
      else if (propertyName == "Region")
      {
        if (this.Parent is ActionsNode)
        {
          return !(this.Parent.Parent is BaseGridNode);
        }
        return false;
      }
      else if (propertyName == "Position")
      {
        if (this.Parent is ActionsNode)
        {
          return (this.Parent.Parent is BaseGridNode);
        }
        return false;
      }

      return true;
    }
    #endregion

    #region Internal methods.
    /// <summary>
    /// This decides which event Initialize accepts: true when IsInsideParentType reports a
    /// GridColumnsNode or a FreeStyleSectionNode.
    /// </summary>
    internal bool IsInitializedInLoadEvent()
    {
      return (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>());
    }

    /// <summary>
    /// Produces a runtime expression on the combo's item count. That count reflects what remains
    /// after Initialize's security and condition removals.
    /// </summary>
    public string GetVisibilityCheckCondition()
    {
      return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
    }

    /// <summary>
    /// True if any child action has conditional visibility, and false when there are no child
    /// actions.
    /// </summary>
    public bool HasConditionalVisibility()
    {
      return GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
    }

    #endregion

    public override int GetHelpPageId()
    {
      return 19954;
    }
  }
}
