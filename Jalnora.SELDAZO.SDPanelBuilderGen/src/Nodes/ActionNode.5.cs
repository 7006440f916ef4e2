/*
 * Defines the designer node for a single action, shown as a button or an image. The node keeps its
 * settings in a property bag through GetPropertyValue and SetPropertyValue. Defaults for Type,
 * ButtonType and Variant come from the layout-definition actions slot that the parent ActionsNode
 * names. Which properties are visible depends on whether the parent renders as a toolbar.
 * GetLayout chooses between a toolbar path, an image path and a button path. The image and button
 * paths look up a template <action> element in the layout XML by a derived control id, clone it
 * and override its attributes. The height and width estimates read the same template elements.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Util;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinitionAttribute("Action", false, @"LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

		#region Properties
		public override string InternalCaption
		{
			get
			{
				// The caption falls back to the base caption only when InternalName is null or
				// empty; an action with InternalName "Save" shows "Save".
				return (string.IsNullOrEmpty(this.InternalName)) ? base.InternalCaption : this.InternalName;
			}
		}

		/// <summary>
		/// IsVisibleProperty hides Type whenever the parent renders as a toolbar.
		/// GetTypeDefaultValue supplies its default from the parent's layout slot.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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

		/// <summary>
		/// IsVisibleProperty shows NoSkip only when the parent is not an ActionsNode.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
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
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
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
		/// Together with Variant, this selects the template element in the layout root. Only
		/// Level1, Level2, Level3 and Custom are accepted by GetLayoutForButtonAction.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[Category("Appearance")]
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
		/// Forms the second half of the template control id, so ButtonType Level2 with Variant
		/// HighPriority looks up "Action_Level2_HighPriority".
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[Category("Appearance")]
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
		[DefaultValue(ImagePositionEnum.AboveText)]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public ImagePositionEnum ImagePosition
		{
			get
			{
				return GetPropertyValue<ImagePositionEnum>("ImagePosition");
			}
			set
			{
				SetPropertyValue("ImagePosition", value);
			}
		}

		/// <summary>
		/// IsVisibleProperty shows Class for toolbar actions, and also for Button actions whose
		/// ButtonType is Custom.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		[BaseClassType(BaseClassTypesEnum.Control)]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[Category("Appearance")]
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
		/// For Custom buttons this value is passed straight to SDLayoutHelper.Action.
		/// GetEstimatedWidth reports it with a dip suffix, so 120 becomes "120dip".
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(0)]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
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
		[DefaultValue(0)]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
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
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get
			{
				return GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			set
			{
				SetPropertyValue("InvisibleMode", value);
			}
		}

		/// <summary>
		/// Visible only in toolbar mode; passed to SDLayoutHelper.BeginActionBarItem when the
		/// toolbar layout is built.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(ToolbarActionPriority.Normal)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Toolbar properties")]
		public ToolbarActionPriority Priority
		{
			get
			{
				return GetPropertyValue<ToolbarActionPriority>("Priority");
			}
			set
			{
				SetPropertyValue("Priority", value);
			}
		}

		#endregion Properties

		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Type, ButtonType and Variant are resolved here, and every other property is left to the
		/// base class. For the three local properties, the result is true whenever the helper
		/// returns non-null, which the boxed enum fallbacks below ensure.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Type")
				value = this.GetTypeDefaultValue();
			else if (propertyName == "ButtonType")
				value = this.GetButtonTypeDefaultValue();
			else if (propertyName == "Variant")
				value = this.GetVariantDefaultValue();
			else
				return base.GetDefaultValue(propertyName, properties, out value);

			return value != null;
		}

		/// <summary>
		/// Looks under the enclosing LayoutContentNode for a LayoutDefinitionActionsNode whose
		/// InternalName equals the parent's LayoutSlotName, and the first match wins. Without an
		/// ActionsNode parent, a slot name or a match, the default is Button.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				ActionsNode parent = this.Parent as ActionsNode;
				if (!string.IsNullOrEmpty(parent.LayoutSlotName))
				{
					LayoutDefinitionActionsNode layoutDefActions = parent.GetParent<LayoutContentNode>()
						.GetLayoutDefinitionUIElements()
						.GetChildrenByType<LayoutDefinitionActionsNode>()
						.FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
					if (layoutDefActions != null)
						return layoutDefActions.DefaultType;
				}
			}
			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Uses the same slot lookup as GetTypeDefaultValue but reads DefaultButtonType, falling
		/// back to Level2.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				ActionsNode parent = this.Parent as ActionsNode;
				if (!string.IsNullOrEmpty(parent.LayoutSlotName))
				{
					LayoutDefinitionActionsNode layoutDefActions = parent.GetParent<LayoutContentNode>()
						.GetLayoutDefinitionUIElements()
						.GetChildrenByType<LayoutDefinitionActionsNode>()
						.FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
					if (layoutDefActions != null)
						return layoutDefActions.DefaultButtonType;
				}
			}
			return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Uses the same slot lookup again for DefaultVariant, falling back to HighPriority when no
		/// slot applies.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				ActionsNode parent = this.Parent as ActionsNode;
				if (!string.IsNullOrEmpty(parent.LayoutSlotName))
				{
					LayoutDefinitionActionsNode layoutDefActions = parent.GetParent<LayoutContentNode>()
						.GetLayoutDefinitionUIElements()
						.GetChildrenByType<LayoutDefinitionActionsNode>()
						.FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
					if (layoutDefActions != null)
						return layoutDefActions.DefaultVariant;
				}
			}
			return ButtonVariantEnum.HighPriority;
		}

		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// Priority and Type are mutually exclusive: toolbar actions show only Priority,
				// and all other actions show only Type.
				case "Priority":
					return this.IsIncludedInToolbar();

				case "Type":
					return !this.IsIncludedInToolbar();

				case "Width":
				case "Height":
				case "InvisibleMode":
					// Explicit sizing and invisible mode apply only to a Custom button outside a
					// toolbar, since template-based buttons take these from the layout definition.
					return this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom && !this.IsIncludedInToolbar();

				case "ButtonType":
				case "Variant":
					return !this.IsIncludedInToolbar() && this.Type == ActionTypeEnum.Button;

				// A Custom button shows Class even outside a toolbar. In any other case,
				// visibility depends only on toolbar mode.
				case "Class":
					if (this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom)
						return true;
					return this.IsIncludedInToolbar();

				case "NoSkip":
					return !(this.Parent is ActionsNode);

				// Image settings are offered only for Image actions outside a toolbar.
				case "Image":
				case "DisabledImage":
				case "ImagePosition":
					return !this.IsIncludedInToolbar() && this.Type == ActionTypeEnum.Image;
			}
			// Any property not listed above, including unknown names, stays visible.
			return true;
		}

		private string GetButtonActionLayoutObjectControlId()
		{
			// Builds the template id from enum names; ButtonType Level1 with a Variant named X
			// yields "Action_Level1_X".
			return "Action_" + this.ButtonType.ToString() + "_" + this.Variant.ToString();
		}

		private string GetImageActionLayoutObjectControlId()
		{
			// Every Image action shares one fixed template id, whatever its ButtonType or Variant.
			return "Action_Image";
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			ActionsNode actionsNode = this.Parent as ActionsNode;
			ActionTypeEnum type = this.Type;
			// Toolbar mode is checked first, so a toolbar action gets toolbar markup regardless of
			// its Type.
			if ((actionsNode != null) && (actionsNode.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				return this.GetLayoutForToolbarAction(layoutRoot);
			}
			else if (type == ActionTypeEnum.Image)
			{
				return this.GetLayoutForImageAction(layoutRoot);
			}
			else if (type == ActionTypeEnum.Button)
			{
				if (this.ButtonType == ButtonTypeEnum.Level1)
				{
					// When the GenerateLevel1ActionsInLayout setting is off, Level1 buttons
					// produce no markup, and the caller receives null.
					bool generateButtonLayout = ((this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).GenerateLevel1ActionsInLayout);
					if (!generateButtonLayout)
						return null;
				}
				return this.GetLayoutForButtonAction(layoutRoot);
			}

			// Reached only when Type is neither Image nor Button outside a toolbar.
			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.UnsupportedTypeAction, this.Name));
		}

		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder resultLayout = new StringBuilder();

			// The action markup is wrapped between BeginActionBarItem and EndActionBarItem. The
			// node's Width, Height, Class and image settings are passed even though
			// IsVisibleProperty hides some of them in toolbar mode.
			resultLayout.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));

			resultLayout.Append(SDLayoutHelper.Action(this.GetControlNameFromId("Action"),
				this.GetEventNameFromId("Event"),
				this.Width,
				this.Height,
				this.GetCaption(layoutRoot),
				true,
				this.InvisibleMode,
				true,
				this.Image,
				this.DisabledImage,
				this.ImagePosition,
				this.Class));

			resultLayout.Append(SDLayoutHelper.EndActionBarItem());

			return resultLayout.ToString();
		}

		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// The XPath searches the whole layout document for the first action element carrying
			// the template id.
			XmlNode actionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			if (actionNode != null)
			{
				// Working on a clone leaves the template in layoutRoot unchanged, so many actions
				// can reuse it.
				actionNode = actionNode.Clone();
				SDLayoutHelper.SetProperty(actionNode, "controlName", this.GetControlNameFromId("Action"));
				// Image actions get an empty caption; only the image identifies them.
				SDLayoutHelper.SetProperty(actionNode, "caption", string.Empty);
				SDLayoutHelper.SetProperty(actionNode, "onClickEvent", this.GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(actionNode, "image", this.Image);
				SDLayoutHelper.SetProperty(actionNode, "enabled", true);
				SDLayoutHelper.SetProperty(actionNode, "disabledImage", this.DisabledImage);

				return actionNode.OuterXml;
			}

			// Thrown when the layout definition has no "Action_Image" template.
			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
		}

		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			if (this.ButtonType == ButtonTypeEnum.Custom)
			{
				// Custom buttons are built from the node's own properties with no template lookup.
				// The caption is passed as is rather than through GetCaption.
				return SDLayoutHelper.Action(this.GetControlNameFromId("Action"),
					this.GetEventNameFromId("Event"),
					this.Width,
					this.Height,
					this.Caption,
					true,
					this.InvisibleMode,
					true,
					this.Image,
					this.DisabledImage,
					this.ImagePosition,
					this.Class);
			}
			else if (this.ButtonType != ButtonTypeEnum.Level1 && this.ButtonType != ButtonTypeEnum.Level2 && this.ButtonType != ButtonTypeEnum.Level3)
			{
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.UnsupportedButtonTypeAction, this.Name));
			}
			else
			{
				// Level1, Level2 and Level3 buttons copy the template chosen by ButtonType and
				// Variant, then replace the identity, caption, event and image attributes.
				XmlNode buttonActionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
				if (buttonActionNode != null)
				{
					buttonActionNode = buttonActionNode.Clone();
					SDLayoutHelper.SetProperty(buttonActionNode, "controlName", this.GetControlNameFromId("Action"));
					SDLayoutHelper.SetProperty(buttonActionNode, "caption", this.GetCaption(layoutRoot));
					SDLayoutHelper.SetProperty(buttonActionNode, "onClickEvent", this.GetEventNameFromId("Event"));
					SDLayoutHelper.SetProperty(buttonActionNode, "image", this.Image);
					SDLayoutHelper.SetProperty(buttonActionNode, "enabled", true);
					SDLayoutHelper.SetProperty(buttonActionNode, "disabledImage", this.DisabledImage);
					SDLayoutHelper.SetProperty(buttonActionNode, "imagePosition", this.ImagePosition);

					return buttonActionNode.OuterXml;
				}
				else
				{
					// Thrown when the layout has no template for this ButtonType and Variant pair.
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
				}
			}
		}

		private string GetCaption(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			// Captions are upper-cased only when the layout targets Android and
			// CapitalizeAndroidActionDescriptions is on; with both true, "Save" becomes "SAVE".
			if ((SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android) && (settings.CapitalizeAndroidActionDescriptions))
				return this.Caption.ToUpperInvariant();
			return this.Caption;
		}

		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			XmlNode actionNode = null;
			ActionTypeEnum type;
			const int DEFAULT_HEIGHT = 0;
			ActionsNode parent = this.Parent as ActionsNode;
			// Toolbar actions add no height to the estimate.
			if ((parent != null) && (parent.Render == ActionsNode.ActionsRender_Enum.Toolbar))
				return DEFAULT_HEIGHT;

			type = this.Type;
			if (type == ActionTypeEnum.Button)
			{
				bool generateButtonLayout = ((this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).GenerateLevel1ActionsInLayout);
				// Mirrors GetLayout: a Level1 button with the setting off emits no markup, so it
				// skips the lookup and counts as 0.
				if ((generateButtonLayout) || (this.ButtonType != ButtonTypeEnum.Level1))
					actionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
			}
			else if (type == ActionTypeEnum.Image)
			{
				actionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			}

			if (actionNode != null)
			{
				XmlAttribute heightAttrib = actionNode.Attributes["height"];
				if (heightAttrib != null)
				{
					// Uses int.Parse, so a non-integer height attribute raises a FormatException
					// instead of falling back to 0.
					return int.Parse(heightAttrib.Value);
				}
			}

			// Returned when no template was found, the template has no height attribute, or Type
			// is neither Button nor Image.
			return DEFAULT_HEIGHT;
		}

		internal bool IsIncludedInToolbar()
		{
			// True only when the direct parent is an ActionsNode that renders as a toolbar.
			return (this.Parent is ActionsNode) && ((this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar);
		}

		/// <summary>
		/// Returns a width string, or null when none can be estimated. Unlike GetEstimatedHeight,
		/// this method neither checks toolbar mode nor skips Level1 buttons.
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			switch (this.Type)
			{
				case ActionTypeEnum.Button:
					switch (this.ButtonType)
					{
						case ButtonTypeEnum.Custom:
							// Only Custom buttons carry a unit suffix; template widths are
							// returned as bare numbers.
							return string.Format("{0}dip", this.Width);

						default:
							{
								XmlNode actionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
								int buttonActionWidth = 0;
								XmlAttribute buttonActionWidthAttrib = (actionNode == null) ? null : actionNode.Attributes["width"];
								if ((buttonActionWidthAttrib != null) && (buttonActionWidthAttrib.Value != null))
								{
									// TryParse makes a malformed width yield null rather than
									// throw. A parsed 0 is treated like a missing width.
									if (int.TryParse(buttonActionWidthAttrib.Value, out buttonActionWidth))
									{
										if (buttonActionWidth != 0)
										{
											return buttonActionWidth.ToString();
										}
									}
								}
							}
							break;
					}
					break;
				case ActionTypeEnum.Image:
					{
						XmlNode actionImageNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
						XmlAttribute actionImageWidthAttrib = (actionImageNode == null) ? null : actionImageNode.Attributes["width"];
						if ((actionImageWidthAttrib != null) && (actionImageWidthAttrib.Value != null))
						{
							int actionImageWidth;

							// Follows the same rules as the button branch: an unparsable or zero
							// "width" on the image template gives null.
							if (int.TryParse(actionImageWidthAttrib.Value, out actionImageWidth))
							{
								if (actionImageWidth != 0)
								{
									return actionImageWidth.ToString();
								}
							}
						}
					}
					break;
			}

			// Null is returned for a missing template or width, a zero width, and any Type other
			// than Button or Image.
			return null;
		}
	}
}
