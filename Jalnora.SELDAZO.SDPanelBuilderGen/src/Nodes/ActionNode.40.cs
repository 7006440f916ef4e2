/*
 * Represents one action in a panel designer tree and turns it into layout XML. Each property is
 * read from and written to the node's property bag. The default Type, ButtonType and Variant come
 * from the layout slot named by the parent ActionsNode, and which properties are shown depends on
 * Type, ButtonType and whether the parent renders as a toolbar. GetLayout either wraps the action
 * as a toolbar item, clones a template action element from the layout root found by controlName,
 * or builds a custom button directly. The estimated size methods read height and width from the
 * same templates.
 */
using System;
using System.Linq;
using System.Xml;
using System.Text;
using System.ComponentModel;

using LanviRa.Resources;

using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public ActionNode(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}
		public override string InternalCaption
		{
			get
			{
				// An action with no InternalName falls back to the base caption, so the caption is
				// never an empty internal name.
				return (string.IsNullOrEmpty((string)(this.InternalName)) ? base.InternalCaption : this.InternalName);
			}
		}

		/// <summary>
		/// The default for this property comes from the "Type" case of GetDefaultValue, which looks
		/// it up in the parent's layout slot.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ButtonTypeEnum ButtonType
		{
			get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
			set { SetPropertyValue("ButtonType", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ButtonVariantEnum Variant
		{
			get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
			set { SetPropertyValue("Variant", value); }
		}

		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue(ImagePositionEnum.AboveText)]
		public ImagePositionEnum ImagePosition
		{
			get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
			set { SetPropertyValue("ImagePosition", value); }
		}

		/// <summary>
		/// Shown only for custom buttons or toolbar items, as decided by the "Class" case of
		/// IsVisibleProperty.
		/// </summary>
		[BaseClassType(BaseClassTypesEnum.Button)]
		[NodePropertyDefinition]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[DefaultValue("")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(0)]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public int Width
		{
			get { return GetPropertyValue<int>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(0)]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public int Height
		{
			get { return GetPropertyValue<int>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue(ToolbarActionPriority.Normal)]
		[Category("Toolbar properties")]
		public ToolbarActionPriority Priority
		{
			get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
			set { SetPropertyValue("Priority", value); }
		}

		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Only "ButtonType", "Variant" and "Type" have defaults computed here. Any other name
		/// leaves value null and goes to the base implementation. A null from a helper would also
		/// fall through to the base.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ButtonType":
					value = GetButtonTypeDefaultValue();
					break;
				case "Variant":
					value = GetVariantDefaultValue();
					break;
				case "Type":
					value = GetTypeDefaultValue();
					break;
				default:
					value = null;
					break;
			}

			if (value == null)
				return base.GetDefaultValue(propertyName, properties, out value);

			return true;
		}

		/// <summary>
		/// Finds the LayoutDefinitionActionsNode whose InternalName equals the parent's
		/// LayoutSlotName and uses its DefaultType. For example, a parent slot "Bottom" matches the
		/// layout definition entry named "Bottom". With no slot name, no match, or a parent that is
		/// not an ActionsNode, the result is Button.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				ActionsNode parent = this.Parent as ActionsNode;

				if (string.IsNullOrEmpty(parent.LayoutSlotName))
					return ActionTypeEnum.Button;

				LayoutDefinitionActionsNode layoutAction = (this.Parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault
					(acts => acts.InternalName == parent.LayoutSlotName);

				if (layoutAction != null)
					return layoutAction.DefaultType;
			}

			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Same slot lookup as GetTypeDefaultValue, returning the slot's DefaultButtonType. It
		/// falls back to Level2 when there is no slot name, no matching slot, or no ActionsNode
		/// parent.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				ActionsNode parent = this.Parent as ActionsNode;

				if (string.IsNullOrEmpty(parent.LayoutSlotName))
					return ButtonTypeEnum.Level2;

				LayoutDefinitionActionsNode layoutAction = (this.Parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault
					(acts => acts.InternalName == parent.LayoutSlotName);

				if (layoutAction != null)
					return layoutAction.DefaultButtonType;
			}
			return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Same slot lookup, returning the slot's DefaultVariant. The fallback is HighPriority.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				ActionsNode parent = this.Parent as ActionsNode;

				if (string.IsNullOrEmpty(parent.LayoutSlotName))
					return ButtonVariantEnum.HighPriority;

				LayoutDefinitionActionsNode layoutAction = (this.Parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault
					(acts => acts.InternalName == parent.LayoutSlotName);

				if (layoutAction != null)
					return layoutAction.DefaultVariant;
			}
			return ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// Toolbar hosting hides Type, size and image settings and reveals Priority. For example,
		/// with Type Button, ButtonType Custom and a parent that does not render as a toolbar,
		/// Width, Height, InvisibleMode and Class are visible. Class is also visible for any
		/// toolbar action. Names not listed here are always visible.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Width":
				case "Height":
				case "InvisibleMode":
					return (this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom && !this.IsIncludedInToolbar());
				case "Type":
					return (!this.IsIncludedInToolbar());
				case "Image":
				case "DisabledImage":
				case "ImagePosition":
					return (!this.IsIncludedInToolbar() && this.Type == ActionTypeEnum.Image);
				case "Variant":
				case "ButtonType":
					return (!this.IsIncludedInToolbar() && this.Type == ActionTypeEnum.Button);
				case "Class":
					return (this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom) || this.IsIncludedInToolbar();
				case "Priority":
					return this.IsIncludedInToolbar();
				case "NoSkip":
					return (!(this.Parent is ActionsNode));
			}

			return true;
		}

		/// <summary>
		/// Builds the controlName of the template element to clone. For example, Level2 with
		/// HighPriority gives "Action_Level2_HighPriority". A layout without that element makes the
		/// button and size lookups fail or return nothing.
		/// </summary>
		private string GetButtonActionLayoutObjectControlId()
		{
			return "Action_" + ButtonType.ToString() + "_" + Variant.ToString();
		}

		/// <summary>
		/// Every image action shares the same template element, whatever its ButtonType or Variant.
		/// </summary>
		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}

		/// <summary>
		/// Any parent render other than Normal produces a toolbar item. This is broader than
		/// IsIncludedInToolbar, which checks only Toolbar. A null return means the action
		/// contributes nothing to the layout, and types other than Button and Image throw.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			if ((this.Parent as ActionsNode) != null)
			{
				// Get toolbar item
				if ((this.Parent as ActionsNode).Render != ActionsNode.ActionsRender_Enum.Normal)
					return GetLayoutForToolbarAction(layoutRoot);
			}

			// Get action corresponding to action type
			switch (this.Type)
			{
				case ActionTypeEnum.Button:
					// Level1 actions are left out of the layout unless the settings ask for them
					if (!this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout && ButtonType == ButtonTypeEnum.Level1)
						return null;
					// Button actions that are not omitted for Level1 are resolved by
					// GetLayoutForButtonAction.
					return GetLayoutForButtonAction(layoutRoot);
				case ActionTypeEnum.Image:
					return GetLayoutForImageAction(layoutRoot);
			}

			// Reached for any Type other than Button or Image, so unsupported action types fail
			// loudly instead of producing no layout.
			throw new SDPanelDesignerException(String.Format(Messages.UnsupportedTypeAction, this.Name));
		}

		/// <summary>
		/// Wraps the generated action between BeginActionBarItem and EndActionBarItem, so Priority
		/// applies to the whole item. The caption goes through GetCaption, so the Android
		/// capitalization applies here.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			//Adding action layout
			StringBuilder returnLayout = new StringBuilder();

			returnLayout.Append(SDLayoutHelper.BeginActionBarItem(Priority));
			returnLayout.Append(SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height, this.GetCaption(layoutRoot),
				true, this.InvisibleMode, true, Image, DisabledImage, this.ImagePosition, this.Class));
			returnLayout.Append(SDLayoutHelper.EndActionBarItem());

			return returnLayout.ToString();
		}

		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// Only the first matching action element anywhere in the layout root is used.
			XmlNode actionNode = (XmlNode)layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));

			if (actionNode == null)
				throw new SDPanelDesignerException(String.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));

			// Cloning keeps the template in the layout root unchanged, so later actions that share
			// the same template start from the original attributes.
			actionNode = (XmlNode)actionNode.Clone();

			SDLayoutHelper.SetProperty(actionNode, "controlName", this.GetControlNameFromId("Action"));
			// Image actions always get an empty caption, whatever the Caption property holds.
			SDLayoutHelper.SetProperty(actionNode, "caption", string.Empty);
			SDLayoutHelper.SetProperty(actionNode, "onClickEvent", this.GetEventNameFromId("Event"));
			SDLayoutHelper.SetProperty(actionNode, "image", this.Image);
			SDLayoutHelper.SetProperty(actionNode, "enabled", true);
			SDLayoutHelper.SetProperty(actionNode, "disabledImage", DisabledImage);

			return actionNode.OuterXml;
		}

		/// <summary>
		/// Every ButtonType that compares at or below Level3 in the enum's numeric order uses a
		/// layout template. Custom is built entirely from the node's own properties. Anything else
		/// throws.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			ButtonTypeEnum buttonType = this.ButtonType;

			if (buttonType <= ButtonTypeEnum.Level3)
			{
				XmlNode actionNode = (XmlNode)layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));

				if (actionNode == null)
					throw new SDPanelDesignerException(String.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));

				// Clones the template for the same reason as the image path: the shared template
				// must stay unchanged.
				actionNode = (XmlNode)actionNode.Clone();

				SDLayoutHelper.SetProperty(actionNode, "controlName", this.GetControlNameFromId("Action"));
				// Unlike the custom path below, the caption here passes through GetCaption and can
				// be uppercased.
				SDLayoutHelper.SetProperty(actionNode, "caption", this.GetCaption(layoutRoot));
				SDLayoutHelper.SetProperty(actionNode, "onClickEvent", this.GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(actionNode, "image", this.Image);
				SDLayoutHelper.SetProperty(actionNode, "enabled", true);
				SDLayoutHelper.SetProperty(actionNode, "disabledImage", DisabledImage);
				// The template path also copies ImagePosition, whereas the image path above does
				// not set it.
				SDLayoutHelper.SetProperty(actionNode, "imagePosition", this.ImagePosition);

				return actionNode.OuterXml;
			}

			// Custom buttons doesn't need any layout definition
			if (buttonType == ButtonTypeEnum.Custom)
				return SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height, this.Caption, true, InvisibleMode, true, Image, DisabledImage, this.ImagePosition, this.Class);

			throw new SDPanelDesignerException(String.Format(Messages.UnsupportedButtonTypeAction, this.Name));
		}

		/// <summary>
		/// Uppercases the caption only when the setting is on and the layout's operating system
		/// resolves to Android. For example, "Save" becomes "SAVE". Otherwise the caption is
		/// returned unchanged.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			string caption = Caption;
			if (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().CapitalizeAndroidActionDescriptions &&
				SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android)
			{
				caption = caption.ToUpper();
			}
			return caption;
		}

		/// <summary>
		/// Follows the same branches as GetLayout. A non-Normal render returns 0, and a Level1
		/// button left out of the layout returns 0. Otherwise the height attribute of the matching
		/// template is returned, and int.Parse throws if that attribute is not an integer.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode parent = this.Parent as ActionsNode;

			// Get toolbar item
			if (parent != null && parent.Render != ActionsNode.ActionsRender_Enum.Normal)
				return 0;

			XmlNode actionNode = null;

			ActionTypeEnum actionType = this.Type;

			if (actionType == ActionTypeEnum.Button)
			{
				// Level1 actions left out of the layout take no space
				if (!this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout && this.ButtonType == ButtonTypeEnum.Level1)
					return 0;

				// Custom buttons also go through this lookup. They get a height only if the layout
				// happens to contain an element whose controlName matches their id.
				actionNode = (XmlNode)layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
			}
			else if (actionType == ActionTypeEnum.Image)
			{
				actionNode = (XmlNode)layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			}

			if (actionNode != null)
			{
				XmlAttribute heightAttribute = actionNode.Attributes["height"];

				if (heightAttribute != null)
					return int.Parse(heightAttribute.Value);
			}

			// Returned when no template matches or the template has no height attribute.
			return 0;
		}

		/// <summary>
		/// True only for a parent whose Render is exactly Toolbar. Other non-Normal renders still
		/// count as not in the toolbar for property visibility.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			return this.Parent is ActionsNode && (this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}

		/// <summary>
		/// The result formats differ between branches. A custom button with Width 120 gives
		/// "120dip", while a template width of 80 gives "80" with no unit. A missing, unparsable or
		/// zero template width yields null, as does any other action type.
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			if (this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom)
				return String.Format("{0}dip", this.Width);
			else if (this.Type == ActionTypeEnum.Image)
			{
				XmlNode actionNode = (XmlNode)layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));

				if (actionNode != null)
				{
					XmlAttribute widthAttribute = actionNode.Attributes["width"];
					int width = 0;

					if (widthAttribute != null && widthAttribute.Value != null && int.TryParse(widthAttribute.Value, out width) && width != 0)
						return width.ToString();
				}
			}
			else if (this.Type == ActionTypeEnum.Button)
			{
				XmlNode actionNode = (XmlNode)layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));

				if (actionNode != null)
				{
					XmlAttribute widthAttribute = actionNode.Attributes["width"];
					int width = 0;

					if (widthAttribute != null && widthAttribute.Value != null && int.TryParse(widthAttribute.Value, out width) && width != 0)
						return width.ToString();
				}
			}

			return null;
		}
	}
}
