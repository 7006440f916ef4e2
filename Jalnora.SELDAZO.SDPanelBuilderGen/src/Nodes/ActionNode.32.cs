/*
 * Represents one action in a panel designer and turns it into layout XML. Its properties live in
 * the node's property bag under their own names. Defaults for Type, ButtonType and Variant come
 * from the layout definition slot that the parent ActionsNode names. Which properties are visible
 * depends on Type, ButtonType and whether the parent renders as a toolbar. GetLayout builds a
 * toolbar item, builds a custom button directly, or clones an `action` template that it finds in
 * the layout definition XML by `controlName`. The estimated size methods read the `height` and
 * `width` attributes of that same template.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Common.Properties;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(Icons),
								InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator,
		INodeGetDefaultValue
	{
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Shows the action name the user typed; when InternalName is null or empty the base
		/// caption is used instead, so the node never shows a blank label.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;
				return this.InternalName;
			}
		}

		/// <summary>
		/// Has no fixed default: GetDefaultValue reads it from the parent's layout slot, falling
		/// back to Button. IsVisibleProperty hides it when the action sits in a toolbar, because
		/// toolbar layout ignores Type.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		public ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { this.SetPropertyValue("Type", value); }
		}

		/// <summary>
		/// IsVisibleProperty hides this whenever the parent is an ActionsNode, so it can only be
		/// edited for actions placed elsewhere.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { this.SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// Together with Variant this picks the `action` template by control id, and its Custom
		/// value skips templates and unlocks Width, Height, InvisibleMode and Class. Its default
		/// comes from the parent's layout slot, falling back to Level2.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[Category("Appearance")]
		public ButtonTypeEnum ButtonType
		{
			get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
			set { this.SetPropertyValue("ButtonType", value); }
		}

		/// <summary>
		/// The second half of the template id after ButtonType. Its default comes from the parent's
		/// layout slot, falling back to HighPriority.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[Category("Appearance")]
		public ButtonVariantEnum Variant
		{
			get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
			set { this.SetPropertyValue("Variant", value); }
		}

		/// <summary>
		/// Visible only for Image-type actions outside a toolbar. It is still written into the
		/// button template's `imagePosition` attribute and passed to the toolbar and custom
		/// layouts.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("Type:OnParentChange")]
		[DefaultValue(ImagePositionEnum.AboveText)]
		public ImagePositionEnum ImagePosition
		{
			get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
			set { this.SetPropertyValue("ImagePosition", value); }
		}

		/// <summary>
		/// Shown for custom buttons and for toolbar actions. It is used only by the markup that
		/// SDLayoutHelper.Action builds, never by cloned templates.
		/// </summary>
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.WebControl)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[BaseDesignerNodeVisibleResolverAttribute("ButtonType:Type")]
		[DefaultValue("")]
		[Category("Appearance")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { this.SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// Used only by custom buttons and toolbar items. GetEstimatedWidth turns it into a dip
		/// string, for example 120 becomes "120dip".
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("ButtonType:Type")]
		[DefaultValue(0)]
		[Category("Appearance")]
		public int Width
		{
			get { return GetPropertyValue<int>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("ButtonType:Type")]
		[DefaultValue(0)]
		[Category("Appearance")]
		public int Height
		{
			get { return GetPropertyValue<int>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("ButtonType:Type")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { this.SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// Visible only inside a toolbar, where it is passed to BeginActionBarItem.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[DefaultValue(ToolbarActionPriority.Normal)]
		[Category("Toolbar properties")]
		public ToolbarActionPriority Priority
		{
			get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
			set { this.SetPropertyValue("Priority", value); }
		}

		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Only Type, ButtonType and Variant are computed here. For any other name, value is set to
		/// null and the base class then fills the out parameter and decides the result. The three
		/// helpers never return null, so those names always return true.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Type":
					value = GetTypeDefaultValue();
					break;
				case "ButtonType":
					value = GetButtonTypeDefaultValue();
					break;
				case "Variant":
					value = GetVariantDefaultValue();
					break;
				default:
					value = null;
					break;
			}

			return value != null ? true : base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Finds the layout definition actions node whose InternalName equals the parent's
		/// LayoutSlotName; with FirstOrDefault the first match wins. For example, slot "Main"
		/// matching a definition node named "Main" yields that node's DefaultType. With no parent,
		/// no slot name or no matching node, the result is Button.
		/// </summary>
		object GetTypeDefaultValue()
		{
			ActionsNode parent = this.Parent as ActionsNode;

			if (parent == null || string.IsNullOrEmpty(parent.LayoutSlotName))
				return ActionTypeEnum.Button;
			LayoutDefinitionActionsNode defActsNode = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().Where(acts => acts.InternalName == parent.LayoutSlotName).FirstOrDefault();
			if (defActsNode != null)
				return defActsNode.DefaultType;

			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Same slot lookup as GetTypeDefaultValue, reading DefaultButtonType and falling back to
		/// Level2.
		/// </summary>
		object GetButtonTypeDefaultValue()
		{
			ActionsNode parent = this.Parent as ActionsNode;

			if (parent == null || string.IsNullOrEmpty(parent.LayoutSlotName))
				return ButtonTypeEnum.Level2;
			LayoutDefinitionActionsNode defActsNode = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().Where(acts => acts.InternalName == parent.LayoutSlotName).FirstOrDefault();
			if (defActsNode != null)
				return defActsNode.DefaultButtonType;

			return ButtonTypeEnum.Level2;			
		}

		/// <summary>
		/// Same slot lookup as GetTypeDefaultValue, reading DefaultVariant and falling back to
		/// HighPriority.
		/// </summary>
		object GetVariantDefaultValue()
		{
			ActionsNode parent = this.Parent as ActionsNode;

			if (parent == null || string.IsNullOrEmpty(parent.LayoutSlotName))
				return ButtonVariantEnum.HighPriority;
			LayoutDefinitionActionsNode defActsNode = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().Where(acts => acts.InternalName == parent.LayoutSlotName).FirstOrDefault();
			if (defActsNode != null)
				return defActsNode.DefaultVariant;

			return ButtonVariantEnum.HighPriority;			
		}

		/// <summary>
		/// Switch cases need compile-time constants, so property names are kept here. They must
		/// match the keys passed to GetPropertyValue and SetPropertyValue. Action and Event are ids
		/// handed to GetControlNameFromId and GetEventNameFromId.
		/// </summary>
		private static class PropertyNames
		{
			public const string 
				Type = "Type",
				ButtonType = "ButtonType",
				Variant = "Variant",
				Width = "Width",
				Height = "Height",
				ImagePosition = "ImagePosition",
				Image = "Image",
				DisabledImage = "DisabledImage",
				InvisibleMode = "InvisibleMode",
				Priority = "Priority",
				NoSkip = "NoSkip",
				Class = "Class",
				Action = "Action",
				Event="Event";
		}

		/// <summary>
		/// Any name not listed stays visible. Toolbar membership and the Type/ButtonType pair
		/// decide the listed ones.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case PropertyNames.NoSkip:
					if (this.Parent is ActionsNode)
						return false;
					else
						return true;

				case PropertyNames.Type:
					return !this.IsIncludedInToolbar();

				case PropertyNames.InvisibleMode:
				case PropertyNames.Width:
				case PropertyNames.Height:
					// Size and invisible mode apply only to custom buttons outside a toolbar. A
					// non-custom button or an image action always hides them.
					if (this.Type == ActionTypeEnum.Button && this.ButtonType == ActionNode.ButtonTypeEnum.Custom)
						return !this.IsIncludedInToolbar();
					return false;

				case PropertyNames.Priority:
					return this.IsIncludedInToolbar();

				case PropertyNames.ButtonType:
				case PropertyNames.Variant:
					if (this.IsIncludedInToolbar())
						return false;

					return (this.Type == ActionTypeEnum.Button);
				
				case PropertyNames.Class:
					// A custom button shows Class even inside a toolbar; otherwise Class is shown
					// only for toolbar actions.
					if (this.Type == ActionTypeEnum.Button && this.ButtonType == ActionNode.ButtonTypeEnum.Custom)
						return true;
					return this.IsIncludedInToolbar();
				
				// Image properties show only for Image-type actions outside a toolbar.
				case PropertyNames.Image:
				case PropertyNames.DisabledImage:
				case PropertyNames.ImagePosition:
					if (this.IsIncludedInToolbar())
						return false;
					return (this.Type == ActionTypeEnum.Image);
				
				default:
					return true;
			}
		}

		/// <summary>
		/// Builds the template id from enum names, for example Level1 with HighPriority gives
		/// "Action_Level1_HighPriority". Renaming an enum member breaks the template lookup.
		/// </summary>
		private string GetButtonActionLayoutObjectControlId()
		{
			return "Action_" + this.ButtonType.ToString() + "_" + this.Variant.ToString();
		}

		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}

		/// <summary>
		/// The toolbar check runs first, so Type is ignored for toolbar actions. A Level0 button
		/// returns null, meaning no markup, unless GenerateLevel1ActionsInLayout is set. Any Type
		/// other than Button or Image throws.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			ActionsNode acts = (this.Parent as ActionsNode);

			if (acts != null && acts.Render == ActionsNode.ActionsRender_Enum.Toolbar)
					return GetLayoutForToolbarAction(layoutRoot);
			ActionTypeEnum actType = this.Type;
			if (actType == ActionTypeEnum.Button)
			{
				if (!FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout && this.ButtonType == ActionNode.ButtonTypeEnum.Level0)
					return null;
				return GetLayoutForButtonAction(layoutRoot);
			}
			if ((actType == ActionTypeEnum.Image))
					return GetLayoutForImageAction(layoutRoot);
			throw new SDPanelDesignerException(String.Format(Messages.UnsupportedTypeAction, this.Name));
		}

		/// <summary>
		/// Wraps the markup from SDLayoutHelper.Action between BeginActionBarItem and
		/// EndActionBarItem, using the Priority value. The caption goes through GetCaption, so
		/// Android rules apply here too.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
			sb.Append(SDLayoutHelper.Action(this.GetControlNameFromId(PropertyNames.Action), this.GetEventNameFromId(PropertyNames.Event), this.Width, this.Height,
																GetCaption(layoutRoot),
																true, this.InvisibleMode, true,
																this.Image, this.DisabledImage,
																this.ImagePosition, this.Class));
			sb.Append(SDLayoutHelper.EndActionBarItem());

			return sb.ToString();
		}

		/// <summary>
		/// Every image action shares the single "Action_Image" template.
		/// </summary>
		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			XmlNode image = null;

			// Throws when the layout definition has no `action` element with that control id.
			image = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			if (image == null)
				throw new SDPanelDesignerException(String.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));

			//Create a clone of the Action layout
			XmlNode xActionBar = image.Clone();

			//Update the XML with Action values.
			SDLayoutHelper.SetProperty(xActionBar, "controlName", this.GetControlNameFromId(PropertyNames.Action));
			// Image actions always get an empty caption and are always written as enabled.
			SDLayoutHelper.SetProperty(xActionBar, "caption", String.Empty);
			SDLayoutHelper.SetProperty(xActionBar, "onClickEvent", this.GetEventNameFromId(PropertyNames.Event));
			SDLayoutHelper.SetProperty(xActionBar, "image", this.Image);
			SDLayoutHelper.SetProperty(xActionBar, "enabled", true);
			SDLayoutHelper.SetProperty(xActionBar, "disabledImage", this.DisabledImage);

			// Only the clone is edited, so the layout definition document stays unchanged for
			// later actions that use the same template.
			return xActionBar.OuterXml;
		}

		/// <summary>
		/// Level0 to Level2 buttons clone a template chosen by ButtonType and Variant. Custom
		/// buttons build markup directly, so they never need a template. Any other ButtonType
		/// throws.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			ButtonTypeEnum buttonType = this.ButtonType;
			XmlNode action = null;
			switch (buttonType)
			{
				case ButtonTypeEnum.Level0:
				case ButtonTypeEnum.Level1:
				case ButtonTypeEnum.Level2:
					action = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
					break;

				case ButtonTypeEnum.Custom:
					// Custom buttons pass this.Caption directly rather than GetCaption.
					return SDLayoutHelper.Action(this.GetControlNameFromId(PropertyNames.Action), this.GetEventNameFromId(PropertyNames.Event), this.Width, this.Height,
																	this.Caption,
																	true, this.InvisibleMode, true,
																	this.Image, this.DisabledImage,
																	this.ImagePosition, this.Class);

				default:
					throw new SDPanelDesignerException(String.Format(Messages.UnsupportedButtonTypeAction, this.Name));
			}

			// A Level0, Level1 or Level2 button whose template id is not in the layout definition
			// stops generation with an error naming that ButtonType and Variant.
			if (action == null)
				throw new SDPanelDesignerException(String.Format(Messages.SDLayoutDefinitionDoesNotContainButton, buttonType.ToString(), this.Variant.ToString()));

			//Create a clone of the Button Action layout
			XmlNode xActionBar = action.Clone();

			//Update the XML with Action values.
			SDLayoutHelper.SetProperty(xActionBar, "controlName", this.GetControlNameFromId(PropertyNames.Action));
			// The caption goes through GetCaption, so it can be upper-cased on Android.
			SDLayoutHelper.SetProperty(xActionBar, "caption", this.GetCaption(layoutRoot));
			SDLayoutHelper.SetProperty(xActionBar, "onClickEvent", this.GetEventNameFromId(PropertyNames.Event));
			SDLayoutHelper.SetProperty(xActionBar, "image", this.Image);
			SDLayoutHelper.SetProperty(xActionBar, "enabled", true);
			SDLayoutHelper.SetProperty(xActionBar, "disabledImage", this.DisabledImage);
			SDLayoutHelper.SetProperty(xActionBar, "imagePosition", this.ImagePosition);

			return xActionBar.OuterXml;
		}

		/// <summary>
		/// Upper-cases the caption only when the layout's operating system is Android and
		/// CapitalizeAndroidActionDescriptions is set; in every other case the caption is returned
		/// unchanged.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, FormDesignerPart.Model) != SDOSEnum.Android)
				return this.Caption;
			if (settings.CapitalizeAndroidActionDescriptions)
				return this.Caption.ToUpper();
			return this.Caption;
		}

		/// <summary>
		/// Toolbar actions count as 0 height. For others, the height attribute of the same template
		/// GetLayout would use is read; a Level0 button that is left out of the layout finds no
		/// template and gives 0. A missing attribute gives 0, and a non-numeric one makes int.Parse
		/// throw.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode acts = (this.Parent as ActionsNode);
			XmlNode act = null;
			if (acts != null && acts.Render == ActionsNode.ActionsRender_Enum.Toolbar)
			{
				return 0;
			}
			else
			{
				ActionTypeEnum actType = this.Type;
				if (actType == ActionTypeEnum.Button)
				{
					if (FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || this.ButtonType != ActionNode.ButtonTypeEnum.Level0)
						act = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				}
				else if (actType == ActionTypeEnum.Image)
				{
					act = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
				}
			}

			if (act != null)
			{
				XmlAttribute heightAtt = act.Attributes["height"];
				if (heightAtt != null)
					return int.Parse(heightAtt.Value);
			}
			return 0;
		}

		/// <summary>
		/// The single test that the visibility rules and layout paths use to detect a toolbar
		/// parent.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			return (this.Parent is ActionsNode && (this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar);
		}

		/// <summary>
		/// Custom buttons report their own Width with a "dip" suffix, for example Width 120 gives
		/// "120dip". Other buttons and image actions return the template's width as a bare number,
		/// such as "96". A missing, zero or non-numeric width returns null. Unlike the height
		/// estimate, this method does not check for toolbars or Level0 buttons.
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			XmlNode act = null;
			int width;
			if (this.Type == ActionTypeEnum.Button && this.ButtonType == ActionNode.ButtonTypeEnum.Custom)
				return String.Format("{0}dip", this.Width);
			else
			{
				if (this.Type == ActionTypeEnum.Button)
					act = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				else if (this.Type == ActionTypeEnum.Image)
					act = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			}

			if (act != null)
			{
				width = 0;
				XmlAttribute widthAtt = act.Attributes["width"];
				if (widthAtt != null && widthAtt.Value != null)
				{
					if (int.TryParse(widthAtt.Value, out width))
						if (width != 0)
							return width.ToString();
				}
			}
			return null;
		}
	}
}
