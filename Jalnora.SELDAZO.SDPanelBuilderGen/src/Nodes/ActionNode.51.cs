/*
 * Represents one action in an SD panel designer. It exposes the action's settings through a
 * property bag, decides which settings are visible and what their defaults are from the enclosing
 * actions container, and turns the action into layout XML. GetLayout first checks whether the
 * parent ActionsNode renders as a toolbar. If it does not, image and non-custom button actions
 * clone a template `<action>` element found in layoutRoot by a control id and overwrite its name,
 * caption, event and images. Toolbar actions and custom buttons are built from the node's own
 * properties instead. The estimate methods read height and width from the same templates.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM.EngineAttributes;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties="InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public ActionNode(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode parent, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Shows the action's InternalName when it has one, and falls back to the base caption when
		/// it is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.InternalName))
				{
					return base.InternalCaption;
				}
				else
				{
					return this.InternalName;
				}
			}
		}

		/// <summary>
		/// There is no fixed default attribute here. GetDefaultValue supplies the default from the
		/// parent's layout slot.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			get
			{
				return this.GetPropertyValue<ActionTypeEnum>("Type");
			}
			set
			{
				this.SetPropertyValue("Type", value);
			}
		}

		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), DefaultValue(false)]
		public bool NoSkip
		{
			get
			{
				return this.GetPropertyValue<bool>("NoSkip");
			}
			set
			{
				this.SetPropertyValue("NoSkip", value);
			}
		}

		[NodePropertyDefinition, Category("Layout"), DefaultValue(Region_Enum.Left), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			get
			{
				return this.GetPropertyValue<Region_Enum>("Region");
			}
			set
			{
				this.SetPropertyValue("Region", value);
			}
		}

		/// <summary>
		/// Visibility is decided in IsVisibleProperty: hidden inside a toolbar and otherwise shown
		/// only while Type is Button. The default comes from the layout slot, like Type.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange"), Category("Appearance"), BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public ButtonTypeEnum ButtonType
		{
			get
			{
				return this.GetPropertyValue<ButtonTypeEnum>("ButtonType");
			}
			set
			{
				this.SetPropertyValue("ButtonType", value);
			}
		}

		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange"), Category("Appearance"), BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public ButtonVariantEnum Variant
		{
			get
			{
				return this.GetPropertyValue<ButtonVariantEnum>("Variant");
			}
			set
			{
				this.SetPropertyValue("Variant", value);
			}
		}

		[NodePropertyDefinition, DefaultValue(ImagePositionEnum.AboveText), BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public ImagePositionEnum ImagePosition
		{
			get
			{
				return this.GetPropertyValue<ImagePositionEnum>("ImagePosition");
			}
			set
			{
				this.SetPropertyValue("ImagePosition", value);
			}
		}

		/// <summary>
		/// IsVisibleProperty shows Class for custom buttons and for any toolbar action. Both
		/// SDLayoutHelper.Action call sites pass it.
		/// </summary>
		[NodePropertyDefinition, DefaultValue(""), BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.Wui_Button), DefaultResolver(typeof(ControlClassDefaultResolver)), BaseDesignerNodeVisibleResolver("ButtonType:Type"), Category("Appearance")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Class
		{
			get
			{
				return this.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("Class");
			}
			set
			{
				this.SetPropertyValue("Class", value);
			}
		}

		/// <summary>
		/// For custom buttons, GetEstimatedWidth reports this value with a "dip" suffix. It is
		/// otherwise used only by the SDLayoutHelper.Action paths.
		/// </summary>
		[NodePropertyDefinition, DefaultValue(0), BaseDesignerNodeVisibleResolver("ButtonType:Type"), Category("Appearance")]
		public int Width
		{
			get
			{
				return this.GetPropertyValue<int>("Width");
			}
			set
			{
				this.SetPropertyValue("Width", value);
			}
		}

		[NodePropertyDefinition, DefaultValue(0), BaseDesignerNodeVisibleResolver("ButtonType:Type"), Category("Appearance")]
		public int Height
		{
			get
			{
				return this.GetPropertyValue<int>("Height");
			}
			set
			{
				this.SetPropertyValue("Height", value);
			}
		}

		[NodePropertyDefinition, DefaultValue(InvisibleModeEnum.KeepSpace), BaseDesignerNodeVisibleResolver("ButtonType:Type"), Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get
			{
				return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			set
			{
				this.SetPropertyValue("InvisibleMode", value);
			}
		}

		/// <summary>
		/// Used only when the action is laid out inside a toolbar, where it is passed to
		/// BeginActionBarItem.
		/// </summary>
		[NodePropertyDefinition, DefaultValue(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.ToolbarActionPriority.Normal), Category("Toolbar properties"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.ToolbarActionPriority Priority
		{
			get
			{
				return this.GetPropertyValue<Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.ToolbarActionPriority>("Priority");
			}
			set
			{
				this.SetPropertyValue("Priority", value);
			}
		}

		/// <summary>
		/// Unconditionally reports the node as included.
		/// </summary>
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Handles Type, ButtonType and Variant itself and passes every other property name to the
		/// base implementation with value reset through the out parameter.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Type")
				value = GetTypeDefaultValue();
			else if (propertyName == "ButtonType")
				value = GetButtonTypeDefaultValue();
			else if (propertyName == "Variant")
				value = GetVariantDefaultValue();

			// A non-null result means one of the three helpers handled the property. Otherwise the
			// base class decides.
			if (value != null)
			{
				return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Resolves the Type default from the layout slot named by the parent ActionsNode. Example:
		/// a parent whose LayoutSlotName is "S" takes DefaultType from the
		/// LayoutDefinitionActionsNode named "S". With no ActionsNode parent, an empty slot name or
		/// no matching definition, the result is Button.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				var ownerNode = (this.Parent as ActionsNode);
				// The braced block after this return is a plain scope, so it runs whenever the
				// slot name is non-empty.
				if (string.IsNullOrEmpty(ownerNode.LayoutSlotName))
					return ActionTypeEnum.Button;
				{
					// Walks up to the enclosing LayoutContentNode and searches its layout
					// definition for an actions slot with the same InternalName. If several match,
					// the first one wins.
					var node = ((LayoutContentNode)ownerNode.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == ownerNode.LayoutSlotName);
					if (node != null)
						return node.DefaultType;
					else
						return ActionTypeEnum.Button;
				}
			}
			else
			{
				return ActionTypeEnum.Button;
			}
		}

		/// <summary>
		/// Same lookup as GetTypeDefaultValue, but takes DefaultButtonType and falls back to
		/// Level2.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				var ownerNode = (this.Parent as ActionsNode);
				if (string.IsNullOrEmpty(ownerNode.LayoutSlotName))
					return ButtonTypeEnum.Level2;
				{
					var node = ((LayoutContentNode)ownerNode.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == ownerNode.LayoutSlotName);
					if (node != null)
						return node.DefaultButtonType;
					else
						return ButtonTypeEnum.Level2;
				}
			}
			else
			{
				return ButtonTypeEnum.Level2;
			}
		}

		/// <summary>
		/// Same lookup again, taking DefaultVariant with HighPriority as the fallback.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				var ownerNode = (this.Parent as ActionsNode);
				if (string.IsNullOrEmpty(ownerNode.LayoutSlotName))
					return ButtonVariantEnum.HighPriority;
				{
					var node = ((LayoutContentNode)ownerNode.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == ownerNode.LayoutSlotName);
					if (node != null)
						return node.DefaultVariant;
					else
						return ButtonVariantEnum.HighPriority;
				}
			}
			else
			{
				return ButtonVariantEnum.HighPriority;
			}
		}

		/// <summary>
		/// Example: with Type Button, ButtonType Custom and no toolbar parent, Class, Width, Height
		/// and InvisibleMode are visible while Image and Priority are hidden. Inside a toolbar,
		/// Type, ButtonType, Variant and the image properties are hidden, and Class and Priority
		/// are shown. Names not listed are always visible.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "NoSkip":
					// NoSkip is offered only for actions that do not sit inside an ActionsNode.
					return !(this.Parent is ActionsNode);
				case "Type":
					return !IsIncludedInToolbar();
				case "Variant":
				case "ButtonType":
					if (IsIncludedInToolbar())
						return false;
					return this.Type == ActionTypeEnum.Button;
				case "Image":
				case "ImagePosition":
				case "DisabledImage":
					return (this.Type == ActionTypeEnum.Image) && (!IsIncludedInToolbar());
				case "Class":
					if ((this.Type == ActionTypeEnum.Button) && (this.ButtonType == ButtonTypeEnum.Custom))
						return true;
					return IsIncludedInToolbar();
				case "Width":
				case "Height":
				case "InvisibleMode":
					return (this.Type == ActionTypeEnum.Button) && (this.ButtonType == ButtonTypeEnum.Custom) && (!IsIncludedInToolbar());
				case "Priority":
					return IsIncludedInToolbar();
				default:
					break;
			}
			return true;
		}

		/// <summary>
		/// Builds the template id to look up in the layout definition. Example: Level2 with
		/// HighPriority gives "Action_Level2_HighPriority".
		/// </summary>
		private string GetButtonActionLayoutObjectControlId()
		{
			return $"Action_{ButtonType.ToString()}_{Variant.ToString()}";
		}

		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}

		/// <summary>
		/// Returns the action's layout XML as a string. It returns null for a Level1 button when
		/// the designer settings do not generate Level1 actions in the layout.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			ActionsNode node = null;
			ActionTypeEnum type;

			if (this.Parent is ActionsNode)
				node = (this.Parent as ActionsNode);

			// Both halves of this condition test the same thing: the parent is not an ActionsNode
			// rendered as a toolbar.
			if ((!IsIncludedInToolbar()) && (node == null || node.Render != ActionsNode.ActionsRender_Enum.Toolbar))
			{
				type = this.Type;

				if (type == ActionTypeEnum.Image)
				{ // Image actions
					return GetLayoutForImageAction(layoutRoot);
				}
				else if (type == ActionTypeEnum.Button)
				{ // Button actions
					// With the setting on, every button type is laid out. With it off, only Level1
					// is skipped.
					if (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout)
					{
						return GetLayoutForButtonAction(layoutRoot);
					}
					else if (this.ButtonType != ButtonTypeEnum.Level1)
						return GetLayoutForButtonAction(layoutRoot);
					else
						return null;
				}
				// A Type other than Image or Button cannot be rendered and raises a designer
				// exception.
				throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, this.Name));
			}
			else
			{ // Standalone Toolbar actions
				return GetLayoutForToolbarAction(layoutRoot);
			}
		}

		/// <summary>
		/// Wraps the action in an action-bar item carrying Priority. It builds the control directly
		/// from the node's properties rather than from a template, using the OS-aware caption.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder layout = new StringBuilder();
			layout.Append(SDLayoutHelper.BeginActionBarItem(Priority));
			layout.Append(SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), this.Width, this.Height, this.GetCaption(layoutRoot), true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class));
			layout.Append(SDLayoutHelper.EndActionBarItem());
			return layout.ToString();
		}

		/// <summary>
		/// Needs an "Action_Image" template in layoutRoot and raises a designer exception when it
		/// is absent. The exception message is filled with ButtonType and Variant.
		/// </summary>
		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			XmlNode action = (XmlNode)(layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId())));
			if (action != null)
			{
				// Cloning keeps the template in layoutRoot unchanged, so later actions can reuse
				// it.
				action = (XmlNode)action.Clone();
				SDLayoutHelper.SetProperty(action, "controlName", GetControlNameFromId("Action")); // Replace the action control name (SDPanelAction_0XXXXXXX) with the real name (actionname)
				SDLayoutHelper.SetProperty(action, "caption", string.Empty); // Clean the caption
				SDLayoutHelper.SetProperty(action, "onClickEvent", GetEventNameFromId("Event")); // Replace the Event_OnClick with the real event name
				SDLayoutHelper.SetProperty(action, "image", Image);
				SDLayoutHelper.SetProperty(action, "enabled", true); // The action must appear enabled to be clickable
				SDLayoutHelper.SetProperty(action, "disabledImage", DisabledImage);
				return action.OuterXml;
			}
			else
				throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
		}

		/// <summary>
		/// Levels 1 to 3 copy a template chosen by ButtonType and Variant. Custom buttons are
		/// generated from Width, Height, Class and the other node properties.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			XmlNode action;

			switch (this.ButtonType)
			{
				case ButtonTypeEnum.Level1: // Level 1 Actions
				case ButtonTypeEnum.Level2:
				case ButtonTypeEnum.Level3:
					action = (XmlNode)(layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId())));
					if (action != null)
					{
						action = (XmlNode)action.Clone();
						SDLayoutHelper.SetProperty(action, "controlName", GetControlNameFromId("Action")); // Replace the action control name (SDPanelAction_0XXXXXXX) with the real name (actionname)
						SDLayoutHelper.SetProperty(action, "caption", this.GetCaption(layoutRoot));
						SDLayoutHelper.SetProperty(action, "onClickEvent", GetEventNameFromId("Event")); // Replace the Event_OnClick with the real event name
						SDLayoutHelper.SetProperty(action, "image", Image);
						SDLayoutHelper.SetProperty(action, "enabled", true);
						SDLayoutHelper.SetProperty(action, "disabledImage", DisabledImage);
						SDLayoutHelper.SetProperty(action, "imagePosition", this.ImagePosition);
						return action.OuterXml;
					}
					else
						throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
				case ButtonTypeEnum.Custom: // Custom Actions
					// This path passes Caption directly rather than through GetCaption, so Android
					// capitalization is not applied.
					return SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), this.Width, this.Height, this.Caption, true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class);
				default:
					break;
			}

			// Reached only for a ButtonType outside Level1 to Level3 and Custom.
			throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, this.Name));
		}

		/// <summary>
		/// Returns the caption in upper case only when the layout targets Android and
		/// CapitalizeAndroidActionDescriptions is set. Example: "Save" becomes "SAVE".
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings;
			settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
			if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android)
			{
				if (settings.CapitalizeAndroidActionDescriptions)
				{
					return this.Caption.ToUpper();
				}
			}

			return this.Caption;
		}

		/// <summary>
		/// Mirrors GetLayout's branching to find the template the action would use and returns its
		/// "height" attribute. It returns 0 for toolbar actions, for suppressed Level1 buttons,
		/// when no template is found or when the template has no height.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode node = null;
			XmlNode action = null;
			ActionTypeEnum type;

			if (this.Parent is ActionsNode)
				node = (this.Parent as ActionsNode);

			if ((!IsIncludedInToolbar()) && (node == null || node.Render != ActionsNode.ActionsRender_Enum.Toolbar))
			{
				type = this.Type;
				if (type == ActionTypeEnum.Button)
				{
					if (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || this.ButtonType != ButtonTypeEnum.Level1)
					{
						action = (XmlNode)(layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId())));
					}
				}
				else if (type == ActionTypeEnum.Image)
				{
					action = (XmlNode)(layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId())));
				}
			}
			if (action != null)
			{
				XmlAttribute height = (XmlAttribute)action.Attributes["height"];

				if (height != null)
					return int.Parse(height.Value);
			}
			return 0;
		}

		/// <summary>
		/// True only when the parent is an ActionsNode whose Render is Toolbar. Visibility, layout
		/// and height estimation all rely on this test.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			return this.Parent is ActionsNode && (this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}

		/// <summary>
		/// Unlike GetEstimatedHeight, this does not check for a toolbar parent. It returns the
		/// width as a string, or null when no usable width exists.
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			XmlNode action;
			XmlAttribute width;
			int size;

			if (this.Type == ActionTypeEnum.Button)
			{
				if (this.ButtonType != ButtonTypeEnum.Custom)
				{
					action = (XmlNode)(layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId())));
					size = 0;
					width = (XmlAttribute)action.Attributes["width"];
					// A width that is missing, not an integer, or zero yields null. Example:
					// width="96" returns "96".
					if (width != null)
						if (int.TryParse(width.Value, out size))
							if (size != 0)
								return size.ToString();
					return null;
				}
				else
				{
					// Custom buttons report their own Width. Example: 120 becomes "120dip".
					return string.Format("{0}dip", this.Width);
				}
			}
			else if (this.Type == ActionTypeEnum.Image)
			{
				action = (XmlNode)(layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId())));
				size = 0;
				width = (XmlAttribute)action.Attributes["width"];
				if (width != null)
					if (int.TryParse(width.Value, out size))
						if (size != 0)
							return size.ToString();
			}
			// Types other than Button and Image have no estimated width.
			return null;
		}
	}
}
