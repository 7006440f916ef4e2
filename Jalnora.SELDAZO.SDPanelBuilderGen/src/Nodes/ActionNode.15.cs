/*
 * Represents one action inside a panel designer and turns it into layout XML text. Its properties
 * live in the base property bag under keys equal to their names. Defaults for Type, ButtonType and
 * Variant come from the layout slot that the parent ActionsNode points to. Which properties are
 * shown depends on Type, ButtonType and whether the parent renders as a toolbar. GetLayout either
 * wraps toolbar markup from SDLayoutHelper or clones a template action element from layoutRoot and
 * overwrites its attributes. GetEstimatedHeight and GetEstimatedWidth read the same templates to
 * size the action without producing its markup.
 */
using System;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Resolvers;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Xml;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		/// <summary>
		/// Passes parent and designer part straight to the base class; the node keeps no state of
		/// its own beyond the property bag.
		/// </summary>
		public ActionNode(BaseDesignerNode parent, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Uses InternalName as the caption and falls back to the base caption only when
		/// InternalName is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.InternalName)) return base.InternalCaption;
				return this.InternalName;
			}
		}

		/// <summary>
		/// The string keys passed to GetPropertyValue and SetPropertyValue must match the names
		/// tested in GetDefaultValue and IsVisibleProperty, or defaults and visibility stop
		/// applying to this property.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			get
			{
				return GetPropertyValue<ActionTypeEnum>("Type");
			}
			set
			{
				SetPropertyValue("Type", value);
			}
		}

		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			get
			{
				return GetPropertyValue<bool>("NoSkip");
			}
			set
			{
				SetPropertyValue("NoSkip", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Layout")]
		[DefaultValue(Region_Enum.Left)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			get
			{
				return GetPropertyValue<Region_Enum>("Region");
			}
			set
			{
				SetPropertyValue("Region", value);
			}
		}

		/// <summary>
		/// Visible only for Button-type actions outside a toolbar (see IsVisibleProperty); its
		/// default comes from the parent's layout slot, falling back to Level2.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public ButtonTypeEnum ButtonType
		{
			get
			{
				return GetPropertyValue<ButtonTypeEnum>("ButtonType");
			}
			set
			{
				SetPropertyValue("ButtonType", value);
			}
		}

		/// <summary>
		/// Combined with ButtonType to form the template control id, so changing it changes which
		/// layout template GetLayoutForButtonAction clones.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public ButtonVariantEnum Variant
		{
			get
			{
				return GetPropertyValue<ButtonVariantEnum>("Variant");
			}
			set
			{
				SetPropertyValue("Variant", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[DefaultValue(Helpers.ImagePositionEnum.AboveText)]
		public Helpers.ImagePositionEnum ImagePosition
		{
			get
			{
				return GetPropertyValue<Helpers.ImagePositionEnum>("ImagePosition");
			}
			set
			{
				SetPropertyValue("ImagePosition", value);
			}
		}

		/// <summary>
		/// Shown for custom buttons and for any toolbar action, because both paths pass Class to
		/// SDLayoutHelper.Action instead of taking it from a template.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.Control)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue("")]
		public ClassType Class
		{
			get
			{
				return GetPropertyValue<ClassType>("Class");
			}
			set
			{
				SetPropertyValue("Class", value);
			}
		}

		/// <summary>
		/// Only used by custom buttons and toolbar items; GetEstimatedWidth reports a custom
		/// button's width as this value plus "dip", so 120 becomes "120dip".
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(0)]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public int Width
		{
			get
			{
				return GetPropertyValue<int>("Width");
			}
			set
			{
				SetPropertyValue("Width", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(0)]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public int Height
		{
			get
			{
				return GetPropertyValue<int>("Height");
			}
			set
			{
				SetPropertyValue("Height", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(Helpers.InvisibleModeEnum.KeepSpace)]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public Helpers.InvisibleModeEnum InvisibleMode
		{
			get
			{
				return GetPropertyValue<Helpers.InvisibleModeEnum>("InvisibleMode");
			}
			set
			{
				SetPropertyValue("InvisibleMode", value);
			}
		}

		/// <summary>
		/// Only visible when the parent renders as a toolbar; it is passed to BeginActionBarItem
		/// when toolbar markup is built.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Toolbar properties")]
		[DefaultValue(Helpers.ToolbarActionPriority.Normal)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Helpers.ToolbarActionPriority Priority
		{
			get
			{
				return GetPropertyValue<Helpers.ToolbarActionPriority>("Priority");
			}
			set
			{
				SetPropertyValue("Priority", value);
			}
		}

		/// <summary>
		/// Actions are always included, whatever their parent or settings.
		/// </summary>
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// The helpers for Type, ButtonType and Variant always return a boxed enum, so for those
		/// names the base class is never consulted; every other name leaves value null and is
		/// delegated to the base, which sets value itself.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Type")
				value = GetTypeDefaultValue();
			else if (propertyName == "ButtonType")
				value = GetButtonTypeDefaultValue();
			else if (propertyName == "Variant")
				value = GetVariantDefaultValue();
			else
				value = null;

			if (value != null) return true;
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Finds the LayoutDefinitionActionsNode whose InternalName equals the parent's
		/// LayoutSlotName, taking the first match among the layout definition's children, and uses
		/// its DefaultType. It returns Button when the parent is not an ActionsNode, the slot name
		/// is empty, or no definition matches.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			ActionsNode parent = this.Parent as ActionsNode;
			if (!(this.Parent is ActionsNode)) return ActionTypeEnum.Button;
			if (string.IsNullOrEmpty(parent.LayoutSlotName)) return ActionTypeEnum.Button;

			LayoutDefinitionActionsNode objToBuildFrom =
				((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().
					GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
			if (objToBuildFrom != null)
				return objToBuildFrom.DefaultType;

			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Same slot lookup as GetTypeDefaultValue, returning the slot's DefaultButtonType and
		/// falling back to Level2.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			ActionsNode parent = this.Parent as ActionsNode;
			if (!(this.Parent is ActionsNode)) return ActionNode.ButtonTypeEnum.Level2;
			if (string.IsNullOrEmpty(parent.LayoutSlotName)) return ActionNode.ButtonTypeEnum.Level2;

			LayoutDefinitionActionsNode objToBuildFrom =
				((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().
					GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
			if (objToBuildFrom != null)
				return objToBuildFrom.DefaultButtonType;

			return ActionNode.ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Same slot lookup again, returning the slot's DefaultVariant and falling back to
		/// HighPriority.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			ActionsNode parent = this.Parent as ActionsNode;
			if (!(this.Parent is ActionsNode)) return ActionNode.ButtonVariantEnum.HighPriority;
			if (string.IsNullOrEmpty(parent.LayoutSlotName)) return ActionNode.ButtonVariantEnum.HighPriority;

			LayoutDefinitionActionsNode objToBuildFrom =
				((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().
					GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
			if (objToBuildFrom != null)
				return objToBuildFrom.DefaultVariant;

			return ActionNode.ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// Visibility table: a non-toolbar Button with ButtonType Custom shows Width, Height,
		/// InvisibleMode and Class. In a toolbar, Type, ButtonType, Variant and the image
		/// properties are hidden, while Class and Priority are shown. NoSkip appears only when the
		/// parent is not an ActionsNode. Names not listed are always visible.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "NoSkip") return !(this.Parent is ActionsNode);
			else if (propertyName == "Width" || propertyName == "Height" || propertyName == "InvisibleMode") return (this.Type == ActionTypeEnum.Button && this.ButtonType == ActionNode.ButtonTypeEnum.Custom && !this.IsIncludedInToolbar());
			else if (propertyName == "Class") return ((this.Type == ActionTypeEnum.Button && this.ButtonType == ActionNode.ButtonTypeEnum.Custom) || this.IsIncludedInToolbar());
			else if (propertyName == "ButtonType" || propertyName == "Variant") return (!this.IsIncludedInToolbar() && this.Type == ActionTypeEnum.Button);
			else if (propertyName == "ImagePosition" || propertyName == "Image" || propertyName == "DisabledImage") return (!this.IsIncludedInToolbar() && this.Type == ActionTypeEnum.Image);
			else if (propertyName == "Type") return !this.IsIncludedInToolbar();
			else if (propertyName == "Priority") return this.IsIncludedInToolbar();
			else return true;
		}

		/// <summary>
		/// Builds the controlName looked up in the layout template. For example, Level2 with
		/// HighPriority gives "Action_Level2_HighPriority".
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
		/// A toolbar parent takes precedence over Type. Level1 buttons produce null when the
		/// GenerateLevel1ActionsInLayout setting is off. Any Type other than Button or Image falls
		/// through to the exception.
		/// </summary>
		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			ActionsNode parent = this.Parent as ActionsNode;
			if (parent != null && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
				return GetLayoutForToolbarAction(layoutRoot);
			else
			{
				ActionTypeEnum type = this.Type;
				if (type == ActionTypeEnum.Button)
				{
					if (!this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout &&
						this.ButtonType == ActionNode.ButtonTypeEnum.Level1)
						return null;

					return GetLayoutForButtonAction(layoutRoot);
				}
				else if (type == ActionTypeEnum.Image)
					return GetLayoutForImageAction(layoutRoot);
			}

			throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, this.Name));
		}

		/// <summary>
		/// Wraps the action markup between BeginActionBarItem and EndActionBarItem. The caption
		/// goes through GetCaption, so Android capitalization applies here too.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
			sb.Append(SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height, this.GetCaption(layoutRoot), true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class));
			sb.Append(SDLayoutHelper.EndActionBarItem());
			return sb.ToString();
		}

		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// The template is found by the fixed id "Action_Image"; if it is missing, the
			// exception below is thrown.
			XmlNode actionLayoutNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));

			if (actionLayoutNode != null)
			{
				// Clones the template so that setting attributes does not alter layoutRoot, which
				// other actions look up afterwards.
				actionLayoutNode = (XmlNode)actionLayoutNode.Clone();

				SDLayoutHelper.SetProperty(actionLayoutNode, "controlName", this.GetControlNameFromId("Action"));
				// Image actions always get an empty caption, whatever Caption holds.
				SDLayoutHelper.SetProperty(actionLayoutNode, "caption", string.Empty);
				SDLayoutHelper.SetProperty(actionLayoutNode, "onClickEvent", this.GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(actionLayoutNode, "image", this.Image);
				SDLayoutHelper.SetProperty(actionLayoutNode, "enabled", true);
				SDLayoutHelper.SetProperty(actionLayoutNode, "disabledImage", this.DisabledImage);

				return actionLayoutNode.OuterXml;
			}

			throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
		}

		/// <summary>
		/// Level1 to Level3 clone the template matching ButtonType and Variant and throw when it is
		/// absent. Custom builds the markup directly from this node's properties, using Caption
		/// as-is without GetCaption's Android uppercasing. DeleteFromGrid and any unlisted value
		/// throw.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			XmlNode actionLayoutNode;
			switch (this.ButtonType)
			{
				case ButtonTypeEnum.Level1:
				case ButtonTypeEnum.Level2:
				case ButtonTypeEnum.Level3:
					{
						actionLayoutNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));

						if (actionLayoutNode != null)
						{
							actionLayoutNode = (XmlNode)actionLayoutNode.Clone();

							SDLayoutHelper.SetProperty(actionLayoutNode, "controlName", this.GetControlNameFromId("Action"));
							SDLayoutHelper.SetProperty(actionLayoutNode, "caption", this.GetCaption(layoutRoot));

							SDLayoutHelper.SetProperty(actionLayoutNode, "onClickEvent", this.GetEventNameFromId("Event"));
							SDLayoutHelper.SetProperty(actionLayoutNode, "image", this.Image);
							SDLayoutHelper.SetProperty(actionLayoutNode, "enabled", true);
							SDLayoutHelper.SetProperty(actionLayoutNode, "disabledImage", this.DisabledImage);
							SDLayoutHelper.SetProperty(actionLayoutNode, "imagePosition", this.ImagePosition);

							return actionLayoutNode.OuterXml;
						}

						throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
					}

				case ButtonTypeEnum.Custom:
					{
						return SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height, this.Caption, true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class);
					}

				case ButtonTypeEnum.DeleteFromGrid:
				default:
					throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, this.Name));
			}
		}

		/// <summary>
		/// Uppercases the caption only when the layout's operating system is Android and the
		/// CapitalizeAndroidActionDescriptions setting is on; otherwise it returns Caption
		/// unchanged.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			var projectSettings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			if (layoutRoot.GetSDOperatingSystem(this.FormDesignerPart.Model) == SDOSEnum.Android)
			{
				if (projectSettings.CapitalizeAndroidActionDescriptions)
					return this.Caption.ToUpper();
			}

			return this.Caption;
		}

		/// <summary>
		/// Follows the same branches as GetLayout, so toolbar actions, suppressed Level1 buttons
		/// and other types give 0. For Custom buttons the lookup uses the same "Action_Custom_..."
		/// id pattern, so a height is found only if the layout has such a template.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			// Returns 0 if not defined or cannot be calculated
			ActionsNode parent = this.Parent as ActionsNode;

			if (parent != null && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
				return 0;
			else
			{
				XmlNode node;
				ActionTypeEnum type = this.Type;
				if (type == ActionTypeEnum.Button)
				{
					if (!this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout &&
						this.ButtonType == ActionNode.ButtonTypeEnum.Level1)
						node = null;
					else
						node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
				}
				else if (type == ActionTypeEnum.Image)
				{
					node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
				}
				else
					return 0;

				if (node == null) return 0;

				XmlAttribute attribHeight = (XmlAttribute)node.Attributes["height"];
				if (attribHeight == null) return 0;

				// int.Parse throws a FormatException when the height attribute is not an integer.
				return int.Parse(attribHeight.Value);
			}
		}

		/// <summary>
		/// True only when the parent is an ActionsNode rendered as a toolbar; IsVisibleProperty
		/// uses this to switch between toolbar and layout properties.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			return (this.Parent is ActionsNode) && ((this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar);
		}

		/// <summary>
		/// Unlike the height estimate, this does not check the toolbar parent or the Level1
		/// setting; it only branches on Type.
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			// Returns null if not defined or cannot be calculated, can return all value that can be sent in a layout, i.e. 100%, 100dip
			int width_pixels = 0;

			if (this.Type == ActionTypeEnum.Image)
			{
				XmlNode node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));

				width_pixels = 0;
				XmlAttribute attribWidth = node == null ? null : (XmlAttribute)node.Attributes["width"];

				// A missing, unparsable or zero width leaves the method to return null. A width of
				// "80" is returned as "80", with no unit.
				if (attribWidth != null && int.TryParse(attribWidth.Value, out width_pixels) && width_pixels != 0)
					return width_pixels.ToString();
			}
			else if (this.Type == ActionTypeEnum.Button)
			{
				if (this.ButtonType == ActionNode.ButtonTypeEnum.Custom)
				{
					// Returns Width unconditionally, so a Width of 0 yields "0dip" rather than
					// null.
					return this.Width + "dip";
				}
				else
				{
					XmlNode node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));

					width_pixels = 0;
					XmlAttribute attribWidth = node == null ? null : (XmlAttribute)node.Attributes["width"];

					if (attribWidth != null && int.TryParse(attribWidth.Value, out width_pixels) && width_pixels != 0)
						return width_pixels.ToString();
				}
			}

			return null;
		}
	}
}
