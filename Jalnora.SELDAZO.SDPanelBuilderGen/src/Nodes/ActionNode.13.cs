/*
 * Represents one action in an SD panel designer, exposing its settings as property-bag values and
 * rendering it as layout XML. Defaults for Type, ButtonType and Variant come from the
 * layout-definition actions entry whose InternalName matches the parent ActionsNode's
 * LayoutSlotName, with fixed fallbacks. Which properties are shown depends on Type, ButtonType and
 * whether the parent ActionsNode renders as a toolbar. GetLayout picks toolbar markup, a clone of
 * a template action element found in the layout XML by a control id built from ButtonType and
 * Variant, or markup built from the node's own properties. GetEstimatedHeight and
 * GetEstimatedWidth read the same template elements to size the action.
 */
using System;
using System.Xml;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Artech.Common.Properties;
using Artech.Common.Extensions;
using Artech.Architecture.UI.Framework.Explorer;
using Artech.Architecture.UI.Framework.Studio;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Udm.Framework;
using LanviRa.CrossReferenceUtils;
using OD = Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public ActionNode(BaseDesignerNode parent, OD.FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Falls back to the base caption only when InternalName is null or empty; otherwise the
		/// InternalName is what the designer shows.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (String.IsNullOrEmpty(InternalName))
					return base.InternalCaption;

				return InternalName;
			}
		}

		/// <summary>
		/// Each property stores its value in the node's property bag under a string key; that key
		/// must match the names tested in GetDefaultValue and IsVisibleProperty, or defaults and
		/// visibility stop applying.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		 public ActionTypeEnum Type
		{
			get
			{
				return base.GetPropertyValue<ActionTypeEnum>("Type");
			}
			set
			{
				SetPropertyValue("Type", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(false)]
		 [NodePropertyDefinition()]
		public bool NoSkip
		{
			get
			{
				return base.GetPropertyValue<bool>("NoSkip");
			}
			set
			{
				SetPropertyValue("NoSkip", value);
			}
		}

		/// <summary>
		/// Region is not read by any layout method in this class.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		[NodePropertyDefinition]
		[Category("Layout")]
		public Region_Enum Region
		{
			get
			{
				return base.GetPropertyValue<Region_Enum>("Region");
			}
			set
			{
				SetPropertyValue("Region", value);
			}
		}

		/// <summary>
		/// Together with Variant, this picks the template action element in the layout XML (see
		/// GetButtonActionLayoutObjectControlId), so both values must name an existing template.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[Category("Appearance")]
		public ButtonTypeEnum ButtonType
		{
			get
			{
				return base.GetPropertyValue<ButtonTypeEnum>("ButtonType");
			}
			set
			{
				SetPropertyValue("ButtonType", value);
			}
		}
	
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public ButtonVariantEnum Variant
		{
			get
			{
				return base.GetPropertyValue<ButtonVariantEnum>("Variant");
			}
			set
			{
				SetPropertyValue("Variant", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(ImagePositionEnum.AboveText)]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public ImagePositionEnum ImagePosition
		{
			get
			{
				return base.GetPropertyValue<ImagePositionEnum>("ImagePosition");
			}
			set
			{
				SetPropertyValue("ImagePosition", value);
			}
		}

		/// <summary>
		/// Emitted only for Custom buttons and toolbar actions, whose markup is built from
		/// properties rather than cloned from a template.
		/// </summary>
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[BaseClassType(BaseClassTypesEnum.ControlClass)]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue("")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Class
		{
			get
			{
				return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("Class");
			}
			set
			{
				SetPropertyValue("Class", value);
			}
		}

		/// <summary>
		/// A Width of 0 means no width is set; GetEstimatedWidth then returns null.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(0)]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public int Width
		{
			get
			{
				return base.GetPropertyValue<int>("Width");
			}
			set
			{
				SetPropertyValue("Width", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(0)]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		 public int Height
		{
			get
			{
				return base.GetPropertyValue<int>("Height");
			}
			set
			{
				SetPropertyValue("Height", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public InvisibleModeEnum InvisibleMode
		{
			get
			{
				return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			set
			{
				SetPropertyValue("InvisibleMode", value);
			}
		}

		/// <summary>
		/// Read only when the parent renders as a toolbar, where it is passed to
		/// BeginActionBarItem.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(ToolbarActionPriority.Normal)]
		[Category("Toolbar properties")]
		[NodePropertyDefinition]
		public ToolbarActionPriority Priority
    {
      get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
			set { SetPropertyValue("Priority", value); }
    }

		/// <summary>
		/// Every action node counts as included, whatever its parent or type.
		/// </summary>
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Only Type, Variant and ButtonType get computed defaults here; returning true tells the
		/// caller a value was supplied, and every other name defers to the base.
		/// </summary>
		public override bool  GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Type")
			{
				value = this.GetTypeDefaultValue();
				return true;
			}
			else if (propertyName == "Variant")
			{
				value = this.GetVariantDefaultValue();
				return true;
			}
			else if (propertyName == "ButtonType")
			{
				value = this.GetButtonTypeDefaultValue();
				return true;
			}
			
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// The default type comes from the layout definition: the nearest LayoutContentNode
		/// ancestor's definition elements are searched for an actions entry whose InternalName
		/// equals the parent's LayoutSlotName. With no ActionsNode parent, an empty slot name or no
		/// match, Button is used.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			ActionsNode parent;
			if ((this.Parent is ActionsNode) == true)
			{
				parent = this.Parent as ActionsNode;
			}
			else
			{
				return ActionTypeEnum.Button;
			}

			if (String.IsNullOrEmpty(parent.LayoutSlotName))
				return ActionTypeEnum.Button;

			// FirstOrDefault takes the first entry if several share the slot name.
			var actObj = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts =>acts.InternalName == parent.LayoutSlotName);
			if (actObj != null)
				return actObj.DefaultType;
			else
				return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Same slot lookup as GetTypeDefaultValue, returning the entry's DefaultButtonType, with
		/// Level2 as the fallback in each failing case.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			ActionsNode parent;
			if ((Parent is ActionsNode) == true)
			{
				parent = Parent as ActionsNode;
			}
			else
			{
				return ButtonTypeEnum.Level2;
			}

			if (String.IsNullOrEmpty(parent.LayoutSlotName))
				return ButtonTypeEnum.Level2;

			var actObj = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts =>acts.InternalName == parent.LayoutSlotName);
			if (actObj != null)
				return actObj.DefaultButtonType;
			else
				return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Same slot lookup again, returning DefaultVariant, with HighPriority as the fallback.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			ActionsNode parent;
			if ((Parent is ActionsNode) == true)
			{
				parent = Parent as ActionsNode;
			}
			else
			{
				return ButtonVariantEnum.HighPriority;
			}

			if (String.IsNullOrEmpty(parent.LayoutSlotName))
				return ButtonVariantEnum.HighPriority;

			var actObj = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts =>acts.InternalName == parent.LayoutSlotName);
			if (actObj != null)
				return actObj.DefaultVariant;
			else
				return ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// Visibility follows the render mode first. For example, a Button with ButtonType Custom
		/// outside a toolbar shows Width, Height, InvisibleMode and Class; inside a toolbar, Type,
		/// ButtonType and Variant are hidden while Class and Priority show.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "InvisibleMode":
				case "Width":
				case "Height":
					return Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom && !IsIncludedInToolbar();

				case "Type":
					return !IsIncludedInToolbar();

				// NoSkip is offered only when the action is not inside an ActionsNode.
				case "NoSkip":
					return !(Parent is ActionsNode);

				case "ImagePosition":
				case "Image":
				case "DisabledImage":
					return (!IsIncludedInToolbar() && Type == ActionTypeEnum.Image);

				case "ButtonType":
				case "Variant":
					return !IsIncludedInToolbar() && Type == ActionTypeEnum.Button;

				case "Class":
					return (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom) || IsIncludedInToolbar();

				case "Priority":
					return IsIncludedInToolbar();

				default:
					return true;
			}
		}

    /// <summary>
    /// Builds the controlName of the template to clone; ButtonType Level2 with Variant HighPriority
    /// gives "Action_Level2_HighPriority".
    /// </summary>
    private string GetButtonActionLayoutObjectControlId()
    {
      return "Action_" + ButtonType.ToString() + "_" + Variant.ToString();  
    }
    
    /// <summary>
    /// Image actions use a single template, whatever their ButtonType or Variant.
    /// </summary>
    private string GetImageActionLayoutObjectControlId()
    {
      return "Action_Image";  
    }

		/// <summary>
		/// The toolbar check runs first, so a toolbar action ignores Type entirely. A Level1 button
		/// returns null, meaning no markup, when the panel settings turn off Level1 generation; any
		/// Type other than Button or Image throws.
		/// </summary>
		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
      ActionsNode genActionsObject; 
			if (Parent is ActionsNode)
				genActionsObject = Parent as ActionsNode; 
			else
				genActionsObject = null;

      if (genActionsObject != null && genActionsObject.Render == ActionsNode.ActionsRender_Enum.Toolbar)
      {
        return GetLayoutForToolbarAction(layoutRoot);
      }
			
			if (Type == ActionTypeEnum.Button)
			{
        var settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
        if (!settings.GenerateLevel1ActionsInLayout && ButtonType == ButtonTypeEnum.Level1)
        {
          return null;
        }
        return GetLayoutForButtonAction(layoutRoot);
  		}
			else if (Type == ActionTypeEnum.Image)
			{
        return GetLayoutForImageAction(layoutRoot);
			}
      else
      {
        throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, this.Name));
      }
		}

		/// <summary>
		/// Wraps the action markup in an action-bar item carrying Priority; Width, Height, Class
		/// and the rest come from the node's own properties, not from a template.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
      var sb = new StringBuilder();
      sb.Append(SDLayoutHelper.BeginActionBarItem(Priority));
			sb.Append(SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"),
						 Width, Height, GetCaption(layoutRoot), true, InvisibleMode, true, Image,
					   DisabledImage, ImagePosition, Class));
			sb.Append(SDLayoutHelper.EndActionBarItem());
			return sb.ToString();
		}

    /// <summary>
    /// Looks up the image template by its fixed control id and overrides the per-action attributes,
    /// with an empty caption. A missing template throws rather than producing empty markup.
    /// </summary>
    private string GetLayoutForImageAction(XmlNode layoutRoot)
    {
      XmlNode node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));

      if (node != null)
      {
        // Cloning leaves the template inside layoutRoot unchanged, so later actions that look it
        // up still get the original attributes.
        node = node.Clone();
        SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("Action"));
        SDLayoutHelper.SetProperty(node, "caption", string.Empty);
        SDLayoutHelper.SetProperty(node, "onClickEvent", GetEventNameFromId("Event"));
        SDLayoutHelper.SetProperty(node, "image", Image);
        SDLayoutHelper.SetProperty(node, "enabled", true);
        SDLayoutHelper.SetProperty(node, "disabledImage", DisabledImage);
        return node.OuterXml;
      }
      else
      {
        throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
      }
    }

		/// <summary>
		/// Level1, Level2 and Level3 buttons clone the template named by ButtonType and Variant;
		/// Custom buttons are built straight from their properties, and any other ButtonType
		/// throws.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
      ButtonTypeEnum buttonType = ButtonType;

      if (buttonType == ButtonTypeEnum.Level1 ||
          buttonType == ButtonTypeEnum.Level2 ||
          buttonType == ButtonTypeEnum.Level3)
      {
        // SelectSingleNode searches the whole document and takes the first action element with
        // that controlName.
        XmlNode node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));

        if (node != null)
        {
          node = node.Clone();
          SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("Action"));
          SDLayoutHelper.SetProperty(node, "caption", GetCaption(layoutRoot));
          SDLayoutHelper.SetProperty(node, "onClickEvent", GetEventNameFromId("Event"));
          SDLayoutHelper.SetProperty(node, "image", Image);
          SDLayoutHelper.SetProperty(node, "enabled", true);
          SDLayoutHelper.SetProperty(node, "disabledImage", DisabledImage);
					SDLayoutHelper.SetProperty(node, "imagePosition", ImagePosition);
          return node.OuterXml;
        }
        else
        {
          throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
        }
      }
      else if (buttonType == ButtonTypeEnum.Custom)
      {
				// Uses Caption as is, so the Android uppercasing in GetCaption does not apply to
				// Custom buttons.
				return SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"),
						 Width, Height, Caption, true, InvisibleMode, true, Image,
					   DisabledImage, ImagePosition, Class);
      }
      else
      {
        throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, this.Name));
      }
		}

		/// <summary>
		/// Caption is uppercased only when the layout's operating system is Android and the panel
		/// setting asks for it; "Save" then becomes "SAVE", and every other case returns Caption
		/// unchanged.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			var settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();   

			if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) != Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDOSEnum.Android) 
       	return Caption;  

			// si configuración del panel es "Capitalize", capitalizo siempre caption de Android (Action, Tabs, etc.)
			if (settings.CapitalizeAndroidActionDescriptions)
				return Caption.ToUpperInvariant();

			return Caption;
		}

    /// <summary>
    /// Returns the template's height attribute as an integer, or 0 when nothing is rendered in the
    /// layout: toolbar actions, Level1 buttons while Level1 generation is off, or no matching
    /// template or height attribute.
    /// </summary>
    internal int GetEstimatedHeight(XmlNode layoutRoot)
    {
      ActionsNode genActionsObject = Parent as ActionsNode;
      if (genActionsObject != null && genActionsObject.Render == ActionsNode.ActionsRender_Enum.Toolbar)
      {
        return 0;
      }

      XmlNode node = null;

      if (Type == ActionTypeEnum.Button)
      {
        if (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || ButtonType != ButtonTypeEnum.Level1)
        {
          node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
        }
      }
      else if (Type == ActionTypeEnum.Image)
      {
        node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
      }

      if (node == null)
      {
        return 0;
      }

      var heightAttr = node.Attributes["height"];
      if (heightAttr == null)
      {
        return 0;
      }

			// int.Parse throws if the height attribute is not an integer, unlike the TryParse used
			// for width.
			return int.Parse((string)heightAttr.Value);
    }

    /// <summary>
    /// True only when the parent is an ActionsNode rendered as a toolbar; this drives much of
    /// IsVisibleProperty.
    /// </summary>
    internal bool IsIncludedInToolbar()
    {
      return (Parent is ActionsNode && (Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar);
		}

    /// <summary>
    /// Returns a width string, or null when no width can be estimated. A Custom button with Width
    /// 120 gives "120dip"; a template with width="80" gives "80" with no unit. A width that is
    /// missing, not an integer or 0 gives null.
    /// </summary>
    internal string GetEstimatedWidth(XmlNode layoutRoot)
    {
      int width = 0;
      XmlAttribute widthAttr = null;
      int widthImage = 0;
			XmlAttribute widthAttrImage = null;
			
			if (Type == ActionTypeEnum.Button)
      {
        if (ButtonType == ButtonTypeEnum.Custom)
				{
					// A Custom button has no template, so its configured Width is used. A Width
					// of 0 is unknown and gives null.
					if (Width == 0)
						return null;
					return string.Format("{0}dip", Width);
				}

        // Unlike GetEstimatedHeight, this lookup does not check the Level1 setting, so a Level1
        // button's template width is still returned.
        XmlNode node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
        if (node != null)
          widthAttr = node.Attributes["width"];

        if (widthAttr != null)
        {
          if (int.TryParse(widthAttr.Value, out width))
          {
            if (width != 0)
							return width.ToString();
          }
        }
      }
      else if (Type == ActionTypeEnum.Image)
      {
        XmlNode node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
        if (node != null)
          widthAttrImage = node.Attributes["width"];

        if (widthAttrImage != null)
        {
          if (int.TryParse(widthAttrImage.Value, out widthImage))
          {
            if (widthImage != 0)  
							return widthImage.ToString();
          }
        }
      }
      return null;  // a partir del layout no pude estimar el ancho, queda que la columna sea auto
    }
  }
}
