/*
 * Defines a designer node for one action (image, text or button) in a web form tree, keeping each
 * property in a property bag through GetPropertyValue and SetPropertyValue. Resolver attributes on
 * the properties send default, visibility and validity questions to the GetDefaultValue,
 * IsVisibleProperty and IsValid overrides, and GetValues lists the Position choices from the
 * current layout object. Output depends first on the parent node: nothing or an exception under a
 * ComboNode, a grid column cell under a GridColumnsNode, and a standalone control anywhere else.
 * Within each branch the Type picks image, text or button markup, and a button in a grid column
 * always throws. Further helpers emit column class code lines, visibility checks and control names
 * that other generation code reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers.Structures;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands.Move;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Utils.Strings;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  /// <summary>
  /// Declares a table control whose name pattern includes InternalName;
  /// GetTableContainerControlName resolves it through the id "ContainerTable".
  /// </summary>
  [ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "ActionContainerTable_{InternalName}", true)]
  [NodeDefinitionAttribute("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
  public class ActionNode : BaseStandaloneAction, IWebFormAction, IWebFormGenerator, IInitialize, INodeGetValues
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

    /// <summary>
    /// Its default, validity and visibility are settled by the Type cases of GetDefaultValue,
    /// IsValid and IsVisibleProperty further down.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeValidResolver("OnParentChange")]
    [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    public override ActionTypeEnum Type
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetPropertyValue<ActionTypeEnum>("Type"); }

      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPropertyValue("Type", value); }
    }

    /// <summary>
    /// Shown only when the parent is an AttributesNode, as IsVisibleProperty decides.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [DefaultValue(true)]
    public override bool NoSkip
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetPropertyValue<bool>("NoSkip"); }

      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPropertyValue("NoSkip", value); }
    }

    /// <summary>
    /// Read through GetClassType rather than GetPropertyValue. Its default comes from
    /// GetThemeDefaultValue and depends on Type, and IsValid accepts any value for it.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeValidResolver("Type")]
    [BaseDesignerNodeDefaultValueResolver("Type")]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [Category("Appearance")]
    [Description("Class")]
    public ClassType Theme
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return (ClassType)GetClassType(this, "Theme"); }

      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPropertyValue("Theme", value); }
    }

    /// <summary>
    /// Shown only for Image actions in a GridColumnsNode. The default is ImageActionColumnWidth
    /// from the designer settings, and 0 means no column width arguments are emitted.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("Type")]
    [BaseDesignerNodeDefaultValueResolver(null)]
    public uint ImageColumnWidth
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetPropertyValue<uint>("ImageColumnWidth"); }

      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPropertyValue("ImageColumnWidth", value); }
    }

    /// <summary>
    /// Shown only when the parent is an ActionsNode that does not sit in a BaseGridNode. Position
    /// covers the opposite case, so at most one of the two is visible.
    /// </summary>
    [NodePropertyDefinition]
    [Category("Layout")]
    [DefaultValue(Region_Enum.Left)]
    [Description("Position")]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    public Region_Enum Region
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetPropertyValue<Region_Enum>("Region"); }

      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPropertyValue("Region", value); }
    }

    /// <summary>
    /// Shown only for an ActionsNode inside a BaseGridNode. Its choices come from GetValues, which
    /// lists the layout object's AvailableActionsRegions.
    /// </summary>
    [NodePropertyDefinition]
    [Category("Layout")]
    [DefaultValue("Grid-Associated (Left)")]
    [BaseDesignerNodeValuesResolver]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    public string Position
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetPropertyValue<string>("Position"); }

      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPropertyValue("Position", value); }
    }

    /// <summary>
    /// Hidden under a ComboNode. Passed on as the ReturnOnClick argument when the action is
    /// rendered as a grid column.
    /// </summary>
    [NodePropertyDefinition]
    [Category("Prompt")]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    public bool ReturnOnClick
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetPropertyValue<bool>("ReturnOnClick"); }

      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPropertyValue("ReturnOnClick", value); }
    }

    /// <summary>
    /// The four ShowIn flags form a chain of defaults: each smaller size defaults to the value read
    /// for the next larger size. For example, with ShowInLarge false and ShowInMedium unset,
    /// ShowInMedium defaults to false.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [Category("Responsive Design")]
    public bool ShowInExtraSmall
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetPropertyValue<bool>("ShowInExtraSmall"); }

      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPropertyValue("ShowInExtraSmall", value); }
    }

    [NodePropertyDefinition]
    [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [Category("Responsive Design")]
    public bool ShowInSmall
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetPropertyValue<bool>("ShowInSmall"); }

      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPropertyValue("ShowInSmall", value); }
    }

    [NodePropertyDefinition]
    [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [Category("Responsive Design")]
    public bool ShowInMedium
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetPropertyValue<bool>("ShowInMedium"); }

      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPropertyValue("ShowInMedium", value); }
    }

    /// <summary>
    /// Top of the default chain with a fixed default of true. Like the other ShowIn flags, it is
    /// visible only when the generator is WebPanel.
    /// </summary>
    [NodePropertyDefinition]
    [DefaultValue(true)]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [Category("Responsive Design")]
    public bool ShowInLarge
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetPropertyValue<bool>("ShowInLarge"); }

      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPropertyValue("ShowInLarge", value); }
    }

    /// <summary>
    /// The default is ShowActionsOnlyIfAvailable from the designer settings.
    /// HasConditionalVisibility reads it as the final deciding value.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeDefaultValueResolver("")]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [Category("Grid")]
    public bool ShowActionOnlyIfAvailable
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }

      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
    }

    /// <summary>
    /// Supplies a value list only for Position; every other property name gets an empty sequence.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public IEnumerable<ValuesItem> GetValues(string propertyName)
    {
      if (propertyName == "Position")
      {
        LayoutObject lo = null;

        // The root element is taken as the WebFormNode. Its generator decides which layout object
        // key is looked up in LayoutObjectCache: the responsive layout object for WebPanel, the
        // plain LayoutObject otherwise.
        var rtgblo =
          FormDesignerPart.RootElement as WebFormNode;

        if (rtgblo.WebFormGenerator == WebFormGenerators_Enum.WebPanel)
        {
          lo = LayoutObjectCache.GetLayoutObject(rtgblo.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
        }
        else
        {
          lo = LayoutObjectCache.GetLayoutObject(rtgblo.LayoutObject.EntityKey, FormDesignerPart.Model);
        }

        // Each region string serves as both the value and the display text of its ValuesItem.
        return
          from s in lo.AvailableActionsRegions
          select new ValuesItem(s, s);
      }

      return Enumerable.Empty<ValuesItem>();

    }

    /// <summary>
    /// Returns true when a default was produced here. Theme returns false when no default was
    /// found, and any name not listed is passed to the base class.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
    {
      switch (propertyName)
      {
        case "ShowInExtraSmall":
          value = properties.GetPropertyValue<bool>("ShowInSmall");
          return true;
        case "ShowInSmall":
          value = properties.GetPropertyValue<bool>("ShowInMedium");
          return true;
        case "ShowInMedium":
          value = properties.GetPropertyValue<bool>("ShowInLarge");
          return true;
        case "Type":
          // Grid columns default to Text, and an ActionsNode parent supplies its own default type.
          // Button is the fallback whenever neither applies or the ActionsNode returned null.
          value = null;
          if (Parent is GridColumnsNode)
          {
            value = ActionTypeEnum.Text;
          }
          else if (Parent is ActionsNode)
          {
            value = (Parent as ActionsNode).GetDefaultActionType();
          }
          if (value == null)
          {
            value = ActionTypeEnum.Button;
          }
          return true;
        case "ImageColumnWidth":
          // Both settings-driven defaults read the WebPanelDesignerSettings of the owning
          // FormDesignerPart, so a changed setting affects every node that keeps its default.
          value = (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ImageActionColumnWidth;
          return true;
        case "ShowActionOnlyIfAvailable":
          value = (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ShowActionsOnlyIfAvailable;
          return true;
        case "Tooltip":
          // Type is read from the property bag, so the pending value decides. For Image actions
          // the tooltip is InternalName with a space inserted at each lowercase-to-uppercase
          // boundary, e.g. "doPDFExport" becomes "do PDFExport". Other types get an empty tooltip.
          if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
          {
            value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
          }
          else
          {
            value = string.Empty;
          }
          return true;
        case "Theme":
          value = GetThemeDefaultValue();
          // A null theme is reported as "no default" instead of being stored as a value.
          return value != null;
        default:
          return base.GetDefaultValue(propertyName, properties, out value);
      }
    }

    /// <summary>
    /// Prefers the class that the parent ActionsNode's layout defines for the current Type. If
    /// there is none, it falls back to a fixed class name per type.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private object GetThemeDefaultValue()
    {
      object value = null;

      if (Parent is ActionsNode)
      {
        ActionsNode actionsNode = Parent as ActionsNode;

        switch (Type)
        {
          case ActionTypeEnum.Button:
            value = actionsNode.GetLayoutDefinedButtonClassValue();
            break;
          case ActionTypeEnum.Image:
            value = actionsNode.GetLayoutDefinedImageClassValue();
            break;
          case ActionTypeEnum.Text:
            value = actionsNode.GetLayoutDefinedTextClassValue();
            break;
        }
      }

      if (value == null)
      {
        switch (Type)
        {
          case ActionTypeEnum.Button:
            // Button fallback differs by generator: WebPanel roots get one class name and every
            // other generator gets another.
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanel)
            {
              value = new ClassType(Model, "LanviRaButton_MainAction");
            }
            else
            {
              value = new ClassType(Model, "Button_Standard");
            }
            break;
          case ActionTypeEnum.Image:
            value = new ClassType(Model, "Image_Action");
            break;
          case ActionTypeEnum.Text:
            // Text actions fall back to a ClassType built from an empty name, not to null.
            value = new ClassType(Model, "");
            break;
        }
      }

      return value;
    }

    /// <summary>
    /// Any property not handled here uses the base class rule.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
    {
      switch (propertyName)
      {
        case "ShowInExtraSmall":
        case "ShowInSmall":
        case "ShowInMedium":
        case "ShowInLarge":
          // The responsive flags apply only to the WebPanel generator.
          return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanel);
        case "Theme":
        case "ReturnOnClick":
        case "Type":
          // Theme, ReturnOnClick and Type are hidden for actions inside a combo, because the combo
          // supplies the rendering; GetWebForm returns nothing for such actions.
          return !(Parent is ComboNode);
        case "Region":
          // Region and Position depend on the same two conditions in opposite ways. Under an
          // ActionsNode in a grid only Position shows, under any other ActionsNode only Region
          // shows, and with any other parent neither shows.
          if (Parent is ActionsNode)
          {
            return !(Parent.Parent is BaseGridNode);
          }
          return false;
        case "Position":
          if (Parent is ActionsNode)
          {
            return (Parent.Parent is BaseGridNode);
          }
          return false;
        case "NoSkip":
          return (Parent is AttributesNode);
        case "ImageColumnWidth":
          // Reads Type from the property bag, so switching the type in the editor updates
          // visibility before the change is stored.
          return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && Parent is GridColumnsNode;
        case "ShowActionOnlyIfAvailable":
          // True for a grid's action list, or for a combo placed in a grid's action list.
          return (Parent is ActionsNode && Parent.Parent is BaseGridNode)
            || (Parent is ComboNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode);
        default:
          return base.IsVisibleProperty(propertyName, propertyBag);
      }
    }

    /// <summary>
    /// Rejects Button only when the parent is a GridColumnsNode, which matches the exception the
    /// grid generators throw for buttons. Theme always passes.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
    {
      if ("Type" == propertyName)
      {
        // The value must be an ActionTypeEnum here, because it is cast directly.
        if (((ActionTypeEnum)value) == ActionTypeEnum.Button)
        {
          if (this.Parent is GridColumnsNode)
          {
            return false;
          }
        }
        return true;
      }

      if ("Theme" == propertyName)
      {
        return true;
      }
      return base.IsValid(propertyName, propertyBag, value);
    }

    /// <summary>
    /// Shows InternalName when it is set, and otherwise whatever the base class gives.
    /// </summary>
    public override string InternalCaption
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        if (!string.IsNullOrEmpty(InternalName))
        {
          return InternalName;
        }
        return base.InternalCaption;
      }
    }

    /// <summary>
    /// Builds the control markup through WebForm helpers. Combo children yield an empty string,
    /// grid columns yield a grid variable, and any other parent yields an image, a variable or a
    /// button.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetWebForm(WebFormPart webFormPart)
    {
      StringBuilder sb = new StringBuilder();

      if (this.Parent is ComboNode)
      {
        return sb.ToString();
      }

      string baseThemeClass = null;

      if (this.Parent is GridColumnsNode)
      {
        var args = new Dictionary<string, object>();

        switch (this.Type)
        {
          case ActionTypeEnum.Button:
            // Buttons cannot be grid cells; IsValid already rejects this type for grid columns.
            throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);

          case ActionTypeEnum.Image:
            // A width is set only when it is positive. With 0 the auto-resize column behaviour
            // stays in place.
            if (this.ImageColumnWidth > 0)
            {
              args["ColAutoResize"] = false;
              args["ColWidth"] = ImageColumnWidth;
            }

            // The event is the name resolved from the "Event" id for Click actions. Every other
            // EventType uses the literal "Enter".
            args["eventGX"] = this.EventType == EventTypeEnum.Click ? this.GetEventNameFromId("Event") : "Enter";
            args["ReturnOnClick"] = ReturnOnClick;

            // alt is added only when AlternateText is non-null, so an empty string is still
            // emitted.
            if (this.AlternateText != null)
            {
              args.Add("alt", this.AlternateText);
            }

            sb.Append(WebForm.GridVariable((string)this.GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, args));
            break;
          case ActionTypeEnum.Text:
            args["eventGX"] = this.EventType == EventTypeEnum.Click ? this.GetEventNameFromId("Event") : "Enter";
            args["ColReadOnly"] = true;
            args["ReturnOnClick"] = ReturnOnClick;

            sb.Append(WebForm.GridVariable((string)this.GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, args));
            break;
        }
      }
      else
      {
        switch (this.Type)
        {
          case ActionTypeEnum.Image:
            {
              baseThemeClass = Theme.ToString();

              Image img = null;
              string imageKey = string.Empty;

              // The image key stays empty when there is no image reference or when the reference
              // does not resolve to an Image in the model.
              KBObjectReference imgReference = this.Image;
              if (imgReference != null)
              {
                img = imgReference.GetKBObject(this.FormDesignerPart.Model) as Image;
              }

              if (img != null)
              {
                imageKey = img.Key.ToString();
              }

              var args = new Dictionary<string, object>();

              if (this.AlternateText != null)
              {
                args.Add("alt", this.AlternateText);
              }

              sb.Append(WebForm.Image((string)this.GetControlNameFromId("ActionControl"), baseThemeClass, imageKey, (this.EventType == EventTypeEnum.Click ? this.GetEventNameFromId("Event") : "Enter"), Tooltip, args));
            }
            break;
          case ActionTypeEnum.Text:
            {
              // Only the Text branch allows a null Theme, using an empty class instead. The Image
              // and Button branches call Theme.ToString directly.
              baseThemeClass = (Theme != null) ? this.Theme.ToString() : string.Empty;

              var args = new Dictionary<string, object>();
              args.Add("eventGX", this.EventType == EventTypeEnum.Click ? this.GetEventNameFromId("Event") : "Enter");
              args.Add("ReadOnly", true);
              // Text actions are emitted as read-only variables, with the tooltip passed as the
              // title attribute.
              args.Add("title", this.Tooltip);

              sb.Append(WebForm.Variable((string)this.GetVariableNameFromId("Action"), baseThemeClass, null, args));
            }
            break;
          case ActionTypeEnum.Button:
            {
              baseThemeClass = Theme.ToString();
              var args = new Dictionary<string, object>();

              args.Add("title", this.Tooltip);

              // Buttons carry the Caption as their text, and the event is chosen with the same
              // Click-or-Enter rule as elsewhere.
              sb.Append(WebForm.Button((string)this.GetControlNameFromId("ActionControl"), baseThemeClass, this.Caption, (this.EventType == EventTypeEnum.Click ? this.GetEventNameFromId("Event") : "Enter"), args));
            }
            break;
        }
      }

      return sb.ToString();
    }

    /// <summary>
    /// The grid branch of GetAbstractWebForm, built with WebLayoutHelper. Compared with GetWebForm
    /// it adds responsive column classes, and for Text actions it adds a visibility flag and a
    /// fixed text action class.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GenerateActionInGrid()
    {
      StringBuilder sb = new StringBuilder();
      var args = new Dictionary<string, object>();

      ActionTypeEnum actionType = this.Type;

      switch (actionType)
      {
        case ActionTypeEnum.Image:
          if (ImageColumnWidth > 0)
          {
            args["ColAutoResize"] = false;
            args["ColWidth"] = ImageColumnWidth;
          }

          args["eventGX"] = this.EventType == EventTypeEnum.Click ? this.GetEventNameFromId("Event") : "Enter";
          args["ReturnOnClick"] = ReturnOnClick;
          // The responsive classes computed from the four ShowIn flags are joined with single
          // spaces into one ColumnClass value.
          args["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());

          if (this.AlternateText != null)
          {
            args.Add("alt", this.AlternateText);
          }

          sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), Theme.ToString(), "", null, args));
          break;

        case ActionTypeEnum.Text:
          {
            args["eventGX"] = this.EventType == EventTypeEnum.Click ? this.GetEventNameFromId("Event") : "Enter";
            args["ColReadOnly"] = true;
            args["ReturnOnClick"] = ReturnOnClick;
            // Text columns carry the node's Visible value as ColVisible; the Image branch sets no
            // such argument.
            args["ColVisible"] = this.Visible;
            args["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());

            var finalTheme = string.Empty;
            if (this.Theme != null)
              finalTheme = Theme.ToString();

            // The theme, or an empty string when Theme is null, is combined with the fixed text
            // action class through UniqueWordList.AddUniqueWord.
            sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), UniqueWordList.AddUniqueWord(finalTheme, "K2BT_TextAction"), "", null, args));
          }
          break;

        case ActionTypeEnum.Button:
          // Same restriction as IsValid and GetWebForm: a button cannot be a grid column.
          throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
      }

      return sb.ToString();
    }

    /// <summary>
    /// Shared static renderer for actions outside a grid. It adds one responsive class for the
    /// given type to baseTheme, separated by a space, and returns null for a type it does not
    /// handle.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Image image, string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText,
bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
    {
      string theme = baseTheme;

      string imageKey = string.Empty;

      Dictionary<string, object> args;

      switch (actionType)
      {
        case ActionTypeEnum.Image:
          // The result is always baseTheme, a space, then the responsive class, so an empty
          // baseTheme leaves a leading space.
          theme = theme + " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

          if (image != null)
          {
            imageKey = image.Key.ToString();
          }

          args = new Dictionary<string, object>();
          args.Add("eventGX", eventName);
          args.Add("title", tooltip);

          if (alternateText != null)
          {
            args.Add("alt", alternateText);
          }
          // The image key stays empty when no Image object is passed.
          return WebLayoutHelper.Image(controlName, theme, imageKey, args);
        case ActionTypeEnum.Button:
          theme = theme + " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
          args = new Dictionary<string, object>();
          args.Add("title", tooltip);
          return WebLayoutHelper.Button(controlName, theme, caption, eventName, args);
        case ActionTypeEnum.Text:
          theme = theme + " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

          args = new Dictionary<string, object>();
          args.Add("eventGX", eventName);
          args.Add("ReadOnly", true);
          args.Add("title", tooltip);
          // Text actions are rendered without a label.
          args["labelPosition"] = "None";

          return WebLayoutHelper.Variable(variableName, theme, string.Empty, null, args);
      }

      return null;
    }

    /// <summary>
    /// Collects the inputs for the static overload according to Type. Text uses the variable name
    /// and Button and Image use the control name, so the unused one stays null.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GenerateActionOutsideGrid()
    {
      Image img = null;
      string baseTheme = null;
      string actionVariableName = null;
      string actionControlName = null;
      string actionEvent = null;

      switch (this.Type)
      {
        case ActionTypeEnum.Text:
          baseTheme = (Theme != null) ? this.Theme.ToString() : string.Empty;
          // Text actions always get the fixed text action class, merged with the theme or with an
          // empty string when Theme is null.
          baseTheme = UniqueWordList.AddUniqueWord(baseTheme, "K2BT_TextAction");
          actionVariableName = (string)this.GetVariableNameFromId("Action");

          if (this.EventType == EventTypeEnum.Click)
            actionEvent = (string)this.GetEventNameFromId("Event");
          else
            actionEvent = "Enter";
          break;

        case ActionTypeEnum.Button:
          baseTheme = Theme.ToString();
          actionControlName = (string)this.GetControlNameFromId("ActionControl");

          if (this.EventType == EventTypeEnum.Click)
            actionEvent = (string)this.GetEventNameFromId("Event");
          else
            actionEvent = "Enter";
          break;

        case ActionTypeEnum.Image:
          // The Image reference is resolved against the designer's model; a reference that does
          // not resolve to an Image leaves img null.
          if (this.Image != null)
          {
            img = this.Image.GetKBObject(this.FormDesignerPart.Model) as Image;
          }

          if (this.EventType == EventTypeEnum.Click)
            actionEvent = (string)this.GetEventNameFromId("Event");
          else
            actionEvent = "Enter";
          baseTheme = Theme.ToString();
          actionControlName = (string)this.GetControlNameFromId("ActionControl");
          break;
      }

      // Caption, Tooltip, AlternateText and the four responsive flags pass through unchanged
      // whatever the type.
      return GenerateActionOutsideGrid(this.Type, baseTheme, img, actionControlName, actionVariableName, this.Caption, actionEvent, this.Tooltip, this.AlternateText,
                                      this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
    }

    /// <summary>
    /// Unlike GetWebForm, which returns an empty string for combo children, this path throws for
    /// them. Grid columns go to GenerateActionInGrid and every other parent goes to
    /// GenerateActionOutsideGrid.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetAbstractWebForm(WebFormPart webFormPart)
    {
      if (this.Parent is ComboNode)
      {
        throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECCannotGenerateWebFormForActionInCombo);
      }
      else if (this.Parent is GridColumnsNode)
      {
        return GenerateActionInGrid();
      }
      else
      {
        return GenerateActionOutsideGrid();
      }
    }

    /// <summary>
    /// Writes one assignment line for the column header class. Each class gets a ThemeClass:
    /// prefix, and the classes are joined as concatenations with a quoted space. For example,
    /// classes a and b give &amp;Var.ColumnHeaderClass = ThemeClass:a + !" " + ThemeClass:b.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void AppendColumnHeaderInitialization(StringBuilder sb)
    {
      string variableName = "&" + this.GetVariableNameFromId("Action");

      var classes = new List<string>();

      // Responsive classes are added only for the WebPanel generator; other generators start from
      // an empty list.
      if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanel)
      {
        classes = WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
      }

      var columnClasses = String.Join(" + !\" \" + ", classes.Select(x => "ThemeClass:" + x).ToArray());

      sb.AppendLine(variableName + ".ColumnHeaderClass = " + columnClasses);
    }

    /// <summary>
    /// Builds the same kind of assignment line as AppendColumnHeaderInitialization, but for
    /// ColumnClass. A non-empty rowClass is added after the responsive classes, so it is the last
    /// term in the expression.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
    {
      string variableName = "&" + this.GetVariableNameFromId("Action");

      var cellClasses = new List<string>();

      if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanel)
      {
        cellClasses = WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
      }

      if (!string.IsNullOrEmpty(rowClass))
      {
        cellClasses.Add(rowClass);
      }

      var columnClasses = String.Join(" + !\" \" + ", cellClasses.Select(x => "ThemeClass:" + x).ToArray());

      sb.AppendLine(variableName + ".ColumnClass = " + columnClasses);
    }

    /// <summary>
    /// Text actions are checked through their &amp;-prefixed variable, while Button and Image are
    /// checked through their control name. Any other type throws NotImplementedException with the
    /// InternalName in the message.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetVisibilityCheckCondition()
    {
      switch (Type)
      {
        case ActionTypeEnum.Text:
          return "&" + this.GetVariableNameFromId("Action") + ".Visible = True";
        case ActionTypeEnum.Button:
        case ActionTypeEnum.Image:
          return ((string)this.GetControlNameFromId("ActionControl")) + ".Visible = True";
        default:
          throw new System.NotImplementedException(String.Format(LanviRa.Resources.Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
      }
    }

    /// <summary>
    /// Visibility is conditional when a non-empty Condition or security is present. If not, it is
    /// never conditional when the effective row selection is None. In every remaining case
    /// ShowActionOnlyIfAvailable decides.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool HasConditionalVisibility()
    {
      var r = this.Condition;
      string condition = r != null ? this.Condition.Data : null;

      if (!String.IsNullOrEmpty(condition) || HasSecurityEnabled)
        return true;

      if (EffectiveRowSelection() == ActionRowSelectionEnum.None)
        return false;

      return ShowActionOnlyIfAvailable;
    }

    /// <summary>
    /// Image actions in a grid column report the &amp;-prefixed variable, because GetWebForm
    /// renders them as grid variables rather than image controls. Any type without a case throws
    /// WebPanelDesignerException.
    /// </summary>
    internal override string ControlName
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        switch (Type)
        {
          case ActionTypeEnum.Button:
            return (string)GetControlNameFromId("ActionControl");
          case ActionTypeEnum.Image:
            if (Parent is GridColumnsNode)
            {
              return "&" + this.GetVariableNameFromId("Action");
            }
            else
            {
              return (string)GetControlNameFromId("ActionControl");
            }
          case ActionTypeEnum.Text:
            return "&" + this.GetVariableNameFromId("Action");
          default:
            throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECErrorGettingControlNameForAction, this.Type));
        }
      }
    }

    /// <summary>
    /// The "Action" id here is the same id every generator passes to GetVariableNameFromId.
    /// </summary>
    internal override string VariableInternalId
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return "Action";
      }
    }

    /// <summary>
    /// True exactly when the parent is a ComboNode, the case in which GetWebForm emits nothing and
    /// GetAbstractWebForm throws.
    /// </summary>
    public override bool IsComboAction
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.Parent is ComboNode;
      }
    }

    /// <summary>
    /// Verify if the usage of this action will be in a grid row
    /// Ex.:
    ///   GridAction1(standalone): Action inside Grid => True
    ///   GridAction2(included in GridAction1): Action inside Grid included in Grid => True
    ///   GridActionInsideFreeStyleSection: Action inside FreeStyleSection inside Grid => True
    ///   GridOutsideActionInsideFreeStyleSection: Action inside FreeStyleSection outside grid => False
    ///   GridActionInCombo: Action inside combo => True
    /// </summary>
    /// <returns>The grid if the action is used in a grid row; otherwise null</returns>
    public BaseDesignerNode GetGridIfIsInRowGridAction
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        if (this.Parent is GridColumnsNode)
          return this.GetParent<BaseGridNode>();

        // A combo placed directly in grid columns still renders its actions per row.
        if (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode)
          return this.GetParent<BaseGridNode>();

        // The last check looks for a FreeStyleSection ancestor and returns that section's
        // enclosing BaseGridNode. With no such ancestor the action does not count as a grid row
        // action.
        var freestyleSection = (FreeStyleSectionNode)this.SelectSingleElement(@"ancestor::FreeStyleSection");
        if (freestyleSection == null)
          return null;

        return freestyleSection.GetParent<BaseGridNode>();
      }
    }

    /// <summary>
    /// Resolves the table control that the ControlDef attribute on the class declares under the id
    /// "ContainerTable".
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetTableContainerControlName()
    {
      return (string)GetControlNameFromId("ContainerTable");
    }

    /// <summary>
    /// Each call returns the same fixed help page identifier.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int GetHelpPageId()
    {
      return 19952;
    }
  }
}
