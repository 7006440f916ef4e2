/*
 * Represents one action in a panel designer and turns it into layout XML. Its properties live in
 * the node's property bag. IsVisibleProperty shows or hides them according to Type, ButtonType and
 * whether the parent ActionsNode renders as a toolbar. GetDefaultValue derives Type, ButtonType
 * and Variant from the layout-definition slot named by the parent's LayoutSlotName. GetLayout
 * either builds a toolbar item or clones an `action` template element from the layout root, looked
 * up by a control id made from the button settings. The estimate methods read the same templates
 * to report height and width.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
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
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so a node that has
		/// not been named still shows a caption.
		/// </summary>
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (string.IsNullOrEmpty(this.InternalName))
				{
					return base.InternalCaption;
				}
				return this.InternalName;
			}
		}

		/// <summary>
		/// When no value is stored, GetDefaultValue supplies one from the parent's layout slot,
		/// with Button as the fallback.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<ActionTypeEnum>("Type");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Type", value);
			}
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
			get
			{
				return base.GetPropertyValue<bool>("NoSkip");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("NoSkip", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
		public Region_Enum Region
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<Region_Enum>("Region");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Region", value);
			}
		}

		/// <summary>
		/// Level1, Level2 and Level3 select a template in the layout root together with Variant.
		/// Custom instead builds the action from Width, Height and Class.
		/// </summary>
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition]
		public ButtonTypeEnum ButtonType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<ButtonTypeEnum>("ButtonType");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ButtonType", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ButtonVariantEnum Variant
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<ButtonVariantEnum>("Variant");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Variant", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[DefaultValue(ImagePositionEnum.AboveText)]
		[NodePropertyDefinition]
		public ImagePositionEnum ImagePosition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<ImagePositionEnum>("ImagePosition");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ImagePosition", value);
			}
		}

		/// <summary>
		/// Visible for custom buttons and for every toolbar item, because both paths pass Class to
		/// SDLayoutHelper.Action.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[DefaultValue("")]
		[BaseClassType(BaseClassTypesEnum.Button)]
		[NodePropertyDefinition]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		public ClassType Class
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<ClassType>("Class");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Class", value);
			}
		}

		/// <summary>
		/// Used only by the custom-button and toolbar paths. GetEstimatedWidth reports it as
		/// "{Width}dip", so the default 0 yields "0dip".
		/// </summary>
		[DefaultValue(0)]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public int Width
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<int>("Width");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Width", value);
			}
		}

		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(0)]
		[NodePropertyDefinition]
		public int Height
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<int>("Height");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Height", value);
			}
		}

		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public InvisibleModeEnum InvisibleMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("InvisibleMode", value);
			}
		}

		/// <summary>
		/// Shown only inside a toolbar and passed to BeginActionBarItem when the toolbar item is
		/// built.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Toolbar properties")]
		[DefaultValue(ToolbarActionPriority.Normal)]
		[NodePropertyDefinition]
		public ToolbarActionPriority Priority
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<ToolbarActionPriority>("Priority");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Priority", value);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Only Type, ButtonType and Variant are handled here. A non-null result from their helper
		/// returns true with that value; any other property, or a null result, goes to the base.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Type")
			{
				value = this.GetTypeDefaultValue();
			}
			else if (propertyName == "ButtonType")
			{
				value = this.GetButtonTypeDefaultValue();
			}
			else if (propertyName == "Variant")
			{
				value = this.GetVariantDefaultValue();
			}
			if (value != null)
			{
				return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Takes the first LayoutDefinitionActionsNode whose InternalName equals the parent's
		/// LayoutSlotName and returns its DefaultType. For example, a slot name "Top" with a
		/// matching definition gives that definition's type. A parent that is not an ActionsNode,
		/// an empty slot name, or no match all give Button. The two helpers below repeat this
		/// lookup for other fields.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetTypeDefaultValue()
		{
			if (base.Parent is ActionsNode)
			{
				ActionsNode parent = base.Parent as ActionsNode;
				if (!string.IsNullOrEmpty(parent.LayoutSlotName))
				{
					LayoutDefinitionActionsNode layoutDefinitionActionsNode = ((BaseDesignerNode)parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
					if (layoutDefinitionActionsNode != null)
					{
						return layoutDefinitionActionsNode.DefaultType;
					}
				}
			}
			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Same slot lookup as GetTypeDefaultValue, returning DefaultButtonType, or Level2 when no
		/// definition applies.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetButtonTypeDefaultValue()
		{
			if (base.Parent is ActionsNode)
			{
				ActionsNode parent = base.Parent as ActionsNode;
				if (!string.IsNullOrEmpty(parent.LayoutSlotName))
				{
					LayoutDefinitionActionsNode layoutDefinitionActionsNode = ((BaseDesignerNode)parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
					if (layoutDefinitionActionsNode != null)
					{
						return layoutDefinitionActionsNode.DefaultButtonType;
					}
				}
			}
			return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Same slot lookup, returning DefaultVariant, or HighPriority when no definition applies.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetVariantDefaultValue()
		{
			if (base.Parent is ActionsNode)
			{
				ActionsNode parent = base.Parent as ActionsNode;
				if (!string.IsNullOrEmpty(parent.LayoutSlotName))
				{
					LayoutDefinitionActionsNode layoutDefinitionActionsNode = ((BaseDesignerNode)parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
					if (layoutDefinitionActionsNode != null)
					{
						return layoutDefinitionActionsNode.DefaultVariant;
					}
				}
			}
			return ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// Being inside a toolbar overrides Type. Type, ButtonType, Variant and the image
		/// properties hide, while Priority and Class show. Outside a toolbar, a Button of type
		/// Custom shows Width, Height, InvisibleMode and Class. Properties not listed stay visible.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
			case "NoSkip":
				return !(base.Parent is ActionsNode);
			case "Width":
			case "Height":
			case "InvisibleMode":
				return this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom && !this.IsIncludedInToolbar();
			case "ButtonType":
			case "Variant":
				return !this.IsIncludedInToolbar() && this.Type == ActionTypeEnum.Button;
			case "Class":
				return (this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom) || this.IsIncludedInToolbar();
			case "Image":
			case "DisabledImage":
			case "ImagePosition":
				return !this.IsIncludedInToolbar() && this.Type == ActionTypeEnum.Image;
			case "Type":
				return !this.IsIncludedInToolbar();
			case "Priority":
				return this.IsIncludedInToolbar();
			default:
				return true;
			}
		}

		/// <summary>
		/// For example, ButtonType Level2 with Variant HighPriority gives
		/// "Action_Level2_HighPriority". That id is matched against the controlName attribute of
		/// template actions in the layout root.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetButtonActionLayoutObjectControlId()
		{
			return string.Concat(new string[]
			{
				"Action_",
				this.ButtonType.ToString(),
				"_",
				this.Variant.ToString()
			});
		}

		/// <summary>
		/// Image actions share one template, whatever their button settings.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}

		/// <summary>
		/// Returns an XML fragment, or null when Level1 buttons are excluded by the designer
		/// setting. The toolbar check runs first, so Type is not consulted for toolbar items. A
		/// Type other than Button or Image throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			ActionsNode actionsNode = base.Parent as ActionsNode;
			if (actionsNode != null && actionsNode.Render == ActionsNode.ActionsRender_Enum.Toolbar)
			{
				return this.GetLayoutForToolbarAction(layoutRoot);
			}
			ActionTypeEnum type = this.Type;
			if (type == ActionTypeEnum.Button)
			{
				if (!base.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout && this.ButtonType == ButtonTypeEnum.Level1)
				{
					return null;
				}
				return this.GetLayoutForButtonAction(layoutRoot);
			}
			if (type == ActionTypeEnum.Image)
			{
				return this.GetLayoutForImageAction(layoutRoot);
			}
			throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, this.Name));
		}

		/// <summary>
		/// Wraps the action markup between the begin and end action-bar item markers. Toolbar items
		/// always use Width, Height, InvisibleMode and Class, whatever ButtonType says.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
			stringBuilder.Append(SDLayoutHelper.Action(base.GetControlNameFromId("Action"), base.GetEventNameFromId("Event"), this.Width, this.Height, this.GetCaption(layoutRoot), true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class));
			stringBuilder.Append(SDLayoutHelper.EndActionBarItem());
			return stringBuilder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// A missing template throws, with a message built from ButtonType and Variant.
			XmlNode xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			if (xmlNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
			}
			// The template is cloned so that overwriting its attributes leaves layoutRoot
			// unchanged for the next action that uses the same template.
			xmlNode = (XmlNode)xmlNode.Clone();
			SDLayoutHelper.SetProperty(xmlNode, "controlName", base.GetControlNameFromId("Action"));
			// Image actions get an empty caption.
			SDLayoutHelper.SetProperty(xmlNode, "caption", string.Empty);
			SDLayoutHelper.SetProperty(xmlNode, "onClickEvent", base.GetEventNameFromId("Event"));
			SDLayoutHelper.SetProperty(xmlNode, "image", this.Image);
			SDLayoutHelper.SetProperty(xmlNode, "enabled", true);
			SDLayoutHelper.SetProperty(xmlNode, "disabledImage", this.DisabledImage);
			return xmlNode.OuterXml;
		}

		/// <summary>
		/// Level1 to Level3 clone a template and overwrite its control name, caption, event,
		/// images, enabled state and image position. Custom builds markup directly and passes
		/// Caption without GetCaption, so Android capitalization is not applied there. Any other
		/// ButtonType throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			ButtonTypeEnum buttonType = this.ButtonType;
			if (buttonType == ButtonTypeEnum.Level1 || buttonType == ButtonTypeEnum.Level2 || buttonType == ButtonTypeEnum.Level3)
			{
				XmlNode xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
				if (xmlNode == null)
				{
					buttonType = this.ButtonType;
					throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, buttonType.ToString(), this.Variant.ToString()));
				}
				xmlNode = (XmlNode)xmlNode.Clone();
				SDLayoutHelper.SetProperty(xmlNode, "controlName", base.GetControlNameFromId("Action"));
				SDLayoutHelper.SetProperty(xmlNode, "caption", this.GetCaption(layoutRoot));
				SDLayoutHelper.SetProperty(xmlNode, "onClickEvent", base.GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(xmlNode, "image", this.Image);
				SDLayoutHelper.SetProperty(xmlNode, "enabled", true);
				SDLayoutHelper.SetProperty(xmlNode, "disabledImage", this.DisabledImage);
				SDLayoutHelper.SetProperty(xmlNode, "imagePosition", this.ImagePosition);
				return xmlNode.OuterXml;
			}
			if (buttonType == ButtonTypeEnum.Custom)
			{
				return SDLayoutHelper.Action(base.GetControlNameFromId("Action"), base.GetEventNameFromId("Event"), this.Width, this.Height, this.Caption, true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class);
			}
			throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, this.Name));
		}

		/// <summary>
		/// Upper-cases only when the layout targets Android and the
		/// CapitalizeAndroidActionDescriptions setting is on. ToUpper uses the current culture.
		/// Otherwise Caption is returned as is.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetCaption(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = base.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, ((KBObjectPart)base.FormDesignerPart).Model) != SDOSEnum.Android)
			{
				return this.Caption;
			}
			if (!settings.CapitalizeAndroidActionDescriptions)
			{
				return this.Caption;
			}
			return this.Caption.ToUpper();
		}

		/// <summary>
		/// Returns the template's height attribute, or 0 for toolbar items, for Level1 buttons
		/// skipped by the setting, and for a missing template or attribute. This mirrors the
		/// conditions under which GetLayout emits nothing. A non-numeric height makes int.Parse
		/// throw FormatException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode actionsNode = base.Parent as ActionsNode;
			if (actionsNode != null && actionsNode.Render == ActionsNode.ActionsRender_Enum.Toolbar)
			{
				return 0;
			}
			XmlNode xmlNode = null;
			ActionTypeEnum actionTypeEnum = this.Type;
			if (actionTypeEnum == ActionTypeEnum.Button)
			{
				if (base.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || this.ButtonType != ButtonTypeEnum.Level1)
				{
					xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
				}
			}
			else if (actionTypeEnum == ActionTypeEnum.Image)
			{
				xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			}
			if (xmlNode == null)
			{
				return 0;
			}
			XmlAttribute xmlAttribute = xmlNode.Attributes["height"];
			if (xmlAttribute == null)
			{
				return 0;
			}
			return int.Parse(xmlAttribute.Value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsIncludedInToolbar()
		{
			// Both conditions must hold: a toolbar-rendered parent that is not an ActionsNode
			// cannot occur here, and any other parent counts as not in a toolbar.
			return base.Parent is ActionsNode && (base.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}

		/// <summary>
		/// Unlike GetEstimatedHeight, this does not check for toolbars or the Level1 setting.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			// Custom buttons report their own Width with a unit, for example Width 120 gives
			// "120dip".
			if (this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom)
			{
				return string.Format("{0}dip", this.Width);
			}
			XmlNode xmlNode;
			if (this.Type == ActionTypeEnum.Button)
			{
				xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
			}
			else if (this.Type == ActionTypeEnum.Image)
			{
				xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			}
			else
			{
				return null;
			}
			if (xmlNode == null)
			{
				return null;
			}
			XmlAttribute xmlAttribute = xmlNode.Attributes["width"];
			int width;
			// Template widths come back as a bare number, for example width="80" gives "80". A
			// missing, unparsable or zero width gives null, as does a Type other than Button or
			// Image.
			if (xmlAttribute == null || xmlAttribute.Value == null || !int.TryParse(xmlAttribute.Value, out width) || width == 0)
			{
				return null;
			}
			return width.ToString();
		}
	}
}
