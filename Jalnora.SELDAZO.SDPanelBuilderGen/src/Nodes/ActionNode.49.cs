/*
 * Represents an action item in an SD panel designer and turns it into layout XML. Its properties
 * live in the node's property bag. The Type, ButtonType and Variant defaults come from the layout
 * slot of the enclosing actions group, and the visibility rules depend on whether the parent group
 * renders as a toolbar. GetLayout picks one of three paths: a toolbar action bar item, a clone of
 * a button or image template found in the layout root by controlName, or custom markup built by
 * SDLayoutHelper. The height and width estimates read the same templates, so their lookups line up
 * with the generation paths.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
  [NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ActionName",
    CaptionProperties = "InternalName")]
  public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
      : base(parent, formDesignerPart)
    {
    }

    /// <summary>
    /// Falls back to the base caption when InternalName is null or empty, so an unnamed action
    /// still shows a caption in the designer.
    /// </summary>
    public override string InternalCaption
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        if (string.IsNullOrEmpty(InternalName))
        {
          return base.InternalCaption;
        }

        return InternalName;
      }
    }

    /// <summary>
    /// Stored in the property bag under "Type". Its default comes from GetTypeDefaultValue through
    /// GetDefaultValue, and the resolver attributes tie its visibility and default to parent
    /// changes.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
    public ActionTypeEnum Type
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetPropertyValue<ActionTypeEnum>("Type"); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPropertyValue("Type", value); }
    }

    /// <summary>
    /// IsVisibleProperty shows this only when the parent is not an ActionsNode.
    /// </summary>
    [DefaultValue(false)]
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    public bool NoSkip
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetPropertyValue<bool>("NoSkip"); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPropertyValue("NoSkip", value); }
    }

    [DefaultValue(Region_Enum.Left)]
    [NodePropertyDefinition]
    [Category("Layout")]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    public Region_Enum Region
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetPropertyValue<Region_Enum>("Region"); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPropertyValue("Region", value); }
    }

    /// <summary>
    /// The default comes from the parent's layout slot, or Level2 when there is none. It is shown
    /// only for Button actions outside a toolbar, and together with Variant it selects the layout
    /// template.
    /// </summary>
    [NodePropertyDefinition]
    [Category("Appearance")]
    [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
    [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
    public ButtonTypeEnum ButtonType
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPropertyValue("ButtonType", value); }
    }

    /// <summary>
    /// The default comes from the parent's layout slot, or HighPriority when there is none. It is
    /// the second half of the template id "Action_&lt;ButtonType&gt;_&lt;Variant&gt;".
    /// </summary>
    [NodePropertyDefinition]
    [Category("Appearance")]
    [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
    [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
    public ButtonVariantEnum Variant
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPropertyValue("Variant", value); }
    }

    /// <summary>
    /// Shown only for Image actions outside a toolbar. The value is still written into cloned
    /// button templates and passed to toolbar and custom markup.
    /// </summary>
    [NodePropertyDefinition]
    [DefaultValue(ImagePositionEnum.AboveText)]
    [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
    public ImagePositionEnum ImagePosition
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPropertyValue("ImagePosition", value); }
    }

    /// <summary>
    /// Shown for custom buttons and for every action in a toolbar. It is passed only to the
    /// SDLayoutHelper.Action markup; template clones do not use it.
    /// </summary>
    [NodePropertyDefinition]
    [Category("Appearance")]
    [DefaultValue("")]
    [DefaultResolver(typeof(Jalnora.Genexus.Common.Resolvers.ControlClassDefaultResolver))]
    [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
    [BaseClassType(BaseClassTypesEnum.Widget)]
    public ClassType Class
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetPropertyValue<ClassType>("Class"); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPropertyValue("Class", value); }
    }

    /// <summary>
    /// Shown only for custom buttons outside a toolbar. GetEstimatedWidth reports it with a "dip"
    /// suffix, so the default 0 becomes "0dip".
    /// </summary>
    [NodePropertyDefinition]
    [Category("Appearance")]
    [DefaultValue(0)]
    [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
    public int Width
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetPropertyValue<int>("Width"); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPropertyValue("Width", value); }
    }

    [NodePropertyDefinition]
    [Category("Appearance")]
    [DefaultValue(0)]
    [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
    public int Height
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetPropertyValue<int>("Height"); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPropertyValue("Height", value); }
    }

    [NodePropertyDefinition]
    [Category("Appearance")]
    [DefaultValue(InvisibleModeEnum.KeepSpace)]
    [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
    public InvisibleModeEnum InvisibleMode
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPropertyValue("InvisibleMode", value); }
    }

    /// <summary>
    /// Shown only inside a toolbar, where it is handed to BeginActionBarItem.
    /// </summary>
    [NodePropertyDefinition]
    [Category("Toolbar properties")]
    [DefaultValue(ToolbarActionPriority.Normal)]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    public ToolbarActionPriority Priority
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPropertyValue("Priority", value); }
    }

    /// <summary>
    /// Reports the node as included whatever its parent or settings are.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool IsIncluded()
    {
      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
    {
      // The value is cleared first so that an unhandled property name reaches the base call. The
      // three helpers return boxed enum values, which are never null, so Type, ButtonType and
      // Variant always return true here and never consult the base.
      value = null;
      if (propertyName == "Type")
      {
        value = GetTypeDefaultValue();
      }
      else if (propertyName == "ButtonType")
      {
        value = GetButtonTypeDefaultValue();
      }
      else if (propertyName == "Variant")
      {
        value = GetVariantDefaultValue();
      }

      if (value != null)
      {
        return true;
      }

      return base.GetDefaultValue(propertyName, properties, out value);
    }

    /// <summary>
    /// If the parent actions group is bound to a layout slot, the default value for the Type property
    /// is taken from the matching layout definition actions; otherwise it is ActionTypeEnum.Button.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private object GetTypeDefaultValue()
    {
      // A slot default applies only when the parent is an ActionsNode with a non-empty
      // LayoutSlotName. The first LayoutDefinitionActionsNode whose InternalName equals that slot
      // name is then taken from the layout definition of the nearest LayoutContentNode ancestor.
      // With no parent group, no slot name or no match, the result is Button.
      if (Parent is ActionsNode)
      {
        ActionsNode parent = Parent as ActionsNode;
        if (!string.IsNullOrEmpty(parent.LayoutSlotName))
        {
          LayoutDefinitionActionsNode acts = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().
            FirstOrDefault(a => a.InternalName == parent.LayoutSlotName);
          if (acts != null)
          {
            return acts.DefaultType;
          }
        }

      }

      return ActionTypeEnum.Button;
    }

    /// <summary>
    /// Returns the default button type of the matching layout definition actions, or Level2
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private object GetButtonTypeDefaultValue()
    {
      // This uses the same slot lookup as GetTypeDefaultValue but reads DefaultButtonType from the
      // match.
      if (Parent is ActionsNode)
      {
        ActionsNode actions = Parent as ActionsNode;
        if (!string.IsNullOrEmpty(actions.LayoutSlotName))
        {
          LayoutDefinitionActionsNode acts = ((LayoutContentNode)actions.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().
            FirstOrDefault(a => a.InternalName == actions.LayoutSlotName);
          if (acts != null)
          {
            return acts.DefaultButtonType;
          }
        }
      }

      return ButtonTypeEnum.Level2;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private object GetVariantDefaultValue()
    {
      // This uses the same slot lookup again, reading DefaultVariant, with HighPriority as the
      // fallback.
      if (Parent is ActionsNode)
      {
        ActionsNode parent = Parent as ActionsNode;
        if (!string.IsNullOrEmpty(parent.LayoutSlotName))
        {
          LayoutDefinitionActionsNode acts = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().
            FirstOrDefault(a => a.InternalName == parent.LayoutSlotName);
          if (acts != null)
          {
            return acts.DefaultVariant;
          }
        }
      }

      return ButtonVariantEnum.HighPriority;
    }

    /// <summary>
    /// Toolbar actions only show the priority and class properties; image properties
    /// apply to image actions and size properties to custom buttons outside a toolbar.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
    {
      // Worked case: a toolbar action with Type Button and ButtonType Custom shows Priority and
      // Class but hides Type, ButtonType, Variant, Width, Height and InvisibleMode. Property names
      // not listed here stay visible.
      if (propertyName == "NoSkip")
      {
        return !(Parent is ActionsNode);
      }
      else if (propertyName == "ButtonType" ||
               propertyName == "Variant")
      {
        // A Type change, or a move into a toolbar, also hides these two, because they matter only
        // for non-toolbar Button actions.
        return !IsIncludedInToolbar() && Type == ActionTypeEnum.Button;
      }
      else if (propertyName == "Type")
      {
        return !IsIncludedInToolbar();
      }
      else if (propertyName == "Priority")
      {
        return IsIncludedInToolbar();
      }
      else if (propertyName == "Image" ||
               propertyName == "DisabledImage" ||
               propertyName == "ImagePosition")
      {
        return !IsIncludedInToolbar() &&
               Type == ActionTypeEnum.Image;
      }
      else if (propertyName == "Class")
      {
        // Operator precedence groups this as (Button and Custom) or toolbar.
        return Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom ||
               IsIncludedInToolbar();
      }
      else if (propertyName == "Width" ||
               propertyName == "Height" ||
               propertyName == "InvisibleMode")
      {
        return
          Type == ActionTypeEnum.Button &&
          ButtonType == ButtonTypeEnum.Custom &&
          !IsIncludedInToolbar();
      }

      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetButtonActionLayoutObjectControlId()
    {
      // Builds the controlName of the template searched for in the layout root. For example,
      // ButtonType Level2 with Variant HighPriority gives "Action_Level2_HighPriority".
      return "Action_" + ButtonType.ToString() + "_" + Variant.ToString();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetImageActionLayoutObjectControlId()
    {
      // Every image action shares this single template id, whatever its type settings are.
      return "Action_Image";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetLayout(LayoutSize s, XmlNode layoutRoot)
    {
      // A toolbar parent takes precedence over Type, so toolbar actions skip the type checks below
      // entirely.
      ActionsNode parent = Parent as ActionsNode;
      if (!(parent is null)
          && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
      {
        return GetLayoutForToolbarAction(layoutRoot);
      }

      ActionTypeEnum type = Type;
      if (type == ActionTypeEnum.Button)
      {
        // When GenerateLevel1ActionsInLayout is off, Level1 buttons produce null instead of
        // markup. GetEstimatedHeight mirrors this check so that a skipped action adds no height.
        if (!FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout
            && ButtonType == ButtonTypeEnum.Level1)
        {
          return null;
        }

        return GetLayoutForButtonAction(layoutRoot);
      }
      else if (type == ActionTypeEnum.Image)
      {
        return GetLayoutForImageAction(layoutRoot);
      }
      else
      {
        // Any Type other than Button or Image fails with a designer exception that names the
        // action.
        throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, Name));
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetLayoutForToolbarAction(XmlNode layoutRoot)
    {
      StringBuilder layout = new StringBuilder();
      // The action markup sits between the begin and end action bar item parts, and the item's
      // Priority goes on the opening part. The caption passes through GetCaption, so Android
      // capitalization applies here.
      layout.Append(SDLayoutHelper.BeginActionBarItem(Priority));
      layout.Append(SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, GetCaption(layoutRoot), true,
                                          InvisibleMode, true, Image, DisabledImage, ImagePosition, Class));
      layout.Append(SDLayoutHelper.EndActionBarItem());
      return layout.ToString();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetLayoutForImageAction(XmlNode layoutRoot)
    {
      XmlNode n;
      // The XPath searches the whole layout document for the first action element whose
      // controlName matches the image template id.
      n = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));

      if (n == null)
      {
        // The message is formatted with ButtonType and Variant even on this image path.
        throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
      }

      // The template is cloned so that the shared element in layoutRoot stays unchanged for later
      // actions. The properties below are set only on the copy.
      n = n.Clone();
      SDLayoutHelper.SetProperty(n, "controlName", GetControlNameFromId("Action"));
      // Image actions are written with an empty caption, and imagePosition is not set on the
      // clone.
      SDLayoutHelper.SetProperty(n, "caption", string.Empty);
      SDLayoutHelper.SetProperty(n, "onClickEvent", GetEventNameFromId("Event"));
      SDLayoutHelper.SetProperty(n, "image", Image);
      SDLayoutHelper.SetProperty(n, "enabled", true);
      SDLayoutHelper.SetProperty(n, "disabledImage", DisabledImage);

      return n.OuterXml;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal string GetLayoutForButtonAction(XmlNode layoutRoot)
    {
      ButtonTypeEnum bt = ButtonType;

      XmlNode n;

      // Level1, Level2 and Level3 are rendered from a template in the layout definition. Custom is
      // built from the node's own size, class and mode values, and any other value throws.
      if (bt == ButtonTypeEnum.Level1 || bt == ButtonTypeEnum.Level2 || bt == ButtonTypeEnum.Level3)
      {
        n = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));

        if (n == null)
        {
          throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
        }

        n = n.Clone();
        SDLayoutHelper.SetProperty(n, "controlName", GetControlNameFromId("Action"));
        // Template buttons take the caption from GetCaption. The custom branch below passes
        // Caption directly, so it is never uppercased for Android.
        SDLayoutHelper.SetProperty(n, "caption", GetCaption(layoutRoot));
        SDLayoutHelper.SetProperty(n, "onClickEvent", GetEventNameFromId("Event"));
        SDLayoutHelper.SetProperty(n, "image", Image);
        SDLayoutHelper.SetProperty(n, "enabled", true);
        SDLayoutHelper.SetProperty(n, "disabledImage", DisabledImage);
        SDLayoutHelper.SetProperty(n, "imagePosition", ImagePosition);
        return n.OuterXml;
      }
      else if (bt == ButtonTypeEnum.Custom)
      {
        return SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, Caption, true,
                                     InvisibleMode, true, Image, DisabledImage, ImagePosition, Class);
      }

      throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, Name));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetCaption(XmlNode layoutRoot)
    {
      SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
      // Caption is uppercased only when the layout root resolves to Android and the
      // CapitalizeAndroidActionDescriptions setting is enabled. ToUpper with no arguments uses the
      // current culture.
      if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, FormDesignerPart.Model) == SDOSEnum.Android
      && settings.CapitalizeAndroidActionDescriptions)
      {
        return Caption.ToUpper();
      }

      return Caption;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal int GetEstimatedHeight(XmlNode layoutRoot)
    {
      // Toolbar actions report 0 because they are not laid out as standalone controls.
      var actions = Parent as ActionsNode;
      if (!(actions is null)
          && actions.Render == ActionsNode.ActionsRender_Enum.Toolbar)
      {
        return 0;
      }

      XmlNode actionLayoutNode = null;
      var type = Type;

      if (type == ActionTypeEnum.Button)
      {
        // This is the inverse of the Level1 skip in GetLayout: the template is looked up only for
        // actions that actually produce markup.
        if (FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout
            || ButtonType != ButtonTypeEnum.Level1)
        {
          // A custom button is looked up as "Action_Custom_<Variant>". If no such template exists,
          // its estimate falls through to 0.
          actionLayoutNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]",
                                                                       GetButtonActionLayoutObjectControlId()));
        }
      }
      else if (type == ActionTypeEnum.Image)
      {
        actionLayoutNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
      }

      if (actionLayoutNode != null)
      {
        XmlAttribute height = actionLayoutNode.Attributes["height"];
        if (height != null)
        {
          // The height attribute goes through int.Parse, so a template whose height is not an
          // integer makes this method throw rather than return 0.
          return int.Parse(height.Value);
        }
      }
      return 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal bool IsIncludedInToolbar()
    {
      // This is the toolbar test shared by IsVisibleProperty. It holds only when the direct parent
      // is an ActionsNode rendered as a toolbar.
      return Parent is ActionsNode && (Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal string GetEstimatedWidth(XmlNode layoutRoot)
    {
      XmlNode layoutObjectStream = null;
      int estimatedWidth = 0;

      // Unlike the height estimate, this method does not check the toolbar case first.
      if (Type == ActionTypeEnum.Button)
      {
        if (ButtonType == ButtonTypeEnum.Custom)
        {
          // A custom button reports its own Width in dip. For example, Width 120 yields "120dip".
          return string.Format("{0}dip", Width);
        }

        layoutObjectStream = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]",
                                                                       GetButtonActionLayoutObjectControlId()));
        XmlAttribute actionWidth = layoutObjectStream.Attributes["width"];

        // A template width is returned as a bare number without a unit. A missing, non-numeric or
        // zero width yields null, meaning no estimate.
        if (actionWidth != null && actionWidth.Value != null &&
            int.TryParse(actionWidth.Value, out estimatedWidth) && estimatedWidth != 0)
        {
          return estimatedWidth.ToString();
        }

        return null;
      }

      // Types other than Button and Image have no template, so there is no width to estimate.
      if (Type != ActionTypeEnum.Image)
      {
        return null;
      }

      // For image actions the width is read from the image layout object stream
      layoutObjectStream = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
      XmlAttribute imageWidth = layoutObjectStream.Attributes["width"];
      // Parsing follows the same rules as for buttons: only a non-zero integer width is returned.
      if (imageWidth != null && imageWidth.Value != null &&
          int.TryParse(imageWidth.Value, out estimatedWidth) && estimatedWidth != 0)
      {
        return estimatedWidth.ToString();
      }

      return null;
    }
  }
}
