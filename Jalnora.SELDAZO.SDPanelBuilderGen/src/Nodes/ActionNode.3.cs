/*
 * Represents one action in a panel designer tree and turns it into layout markup. Its editable
 * settings live in a keyed property store, and the node supplies defaults and property-grid
 * visibility for them. Defaults for Type, ButtonType and Variant come from the layout-definition
 * actions slot named by the parent ActionsNode's LayoutSlotName; when no slot applies, fixed
 * values are used. GetLayout picks one of three outputs. An action bar item is built from scratch
 * when the parent's Render is not its default value. Level1–Level3 buttons and image actions copy
 * a template action element from the layout root, matched by a derived control name. Custom
 * buttons are built from their own size and class. The estimate methods read width and height from
 * the same template elements.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using System;
	using System.ComponentModel;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Text;
	using System.Xml;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
	using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
	using Jalnora.Common.Properties;
	using Jalnora.Genexus.Common.Resolvers;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

	[NodeDefinition("Action", false, "Action", InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart): base(parent, formDesignerPart) { }

		/// <summary>
		/// Shows InternalName when one is set and otherwise falls back to the base caption, so a
		/// renamed action is listed by its own name.
		/// </summary>
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (String.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				else
				{
					return InternalName;
				}
			}
		}

		/// <summary>
		/// Stored under the key "Type"; that key must match the string cases in GetDefaultValue and
		/// IsVisibleProperty, or the computed default and visibility rules stop applying.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => GetPropertyValue<ActionTypeEnum>("Type");
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => SetPropertyValue("Type", value);
		}

		[DefaultValue(false)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => GetPropertyValue<bool>("NoSkip");
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => SetPropertyValue("NoSkip", value);
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		[DefaultValue(Region_Enum.Left)]
		public Region_Enum Region
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => GetPropertyValue<Region_Enum>("Region");
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => SetPropertyValue("Region", value);
		}

		/// <summary>
		/// Chooses the output path in GetLayoutForButtonAction: Level1 to Level3 copy a template
		/// element, while Custom is built from Width, Height, InvisibleMode and Class.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[Category("Appearance")]
		public ButtonTypeEnum ButtonType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => GetPropertyValue<ButtonTypeEnum>("ButtonType");
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => SetPropertyValue("ButtonType", value);
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[Category("Appearance")]
		public ButtonVariantEnum Variant
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => GetPropertyValue<ButtonVariantEnum>("Variant");
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => SetPropertyValue("Variant", value);
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[DefaultValue(ImagePositionEnum.AboveText)]
		public ImagePositionEnum ImagePosition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => GetPropertyValue<ImagePositionEnum>("ImagePosition");
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => SetPropertyValue("ImagePosition", value);
		}

		/// <summary>
		/// Used for output only by the Custom button and toolbar paths; the template copies keep
		/// the class the template element already has.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.FlowLayoutPanel)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[DefaultValue("")]
		public ClassType Class
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => GetPropertyValue<ClassType>("Class");
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => SetPropertyValue("Class", value);
		}

		/// <summary>
		/// Read only for Custom buttons and toolbar items; GetEstimatedWidth reports it with a
		/// unit, so Width 120 gives "120dip".
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[DefaultValue(0)]
		public int Width
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => GetPropertyValue<int>("Width");
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => SetPropertyValue("Width", value);
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[DefaultValue(0)]
		public int Height
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => GetPropertyValue<int>("Height");
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => SetPropertyValue("Height", value);
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => SetPropertyValue("InvisibleMode", value);
		}

		/// <summary>
		/// Passed to BeginActionBarItem, so it affects only actions emitted through the toolbar
		/// path.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Toolbar properties")]
		[DefaultValue(ToolbarActionPriority.Normal)]
		public ToolbarActionPriority Priority
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => GetPropertyValue<ToolbarActionPriority>("Priority");
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => SetPropertyValue("Priority", value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Answers the three keys resolved from the layout slot and reports them as found. Every
		/// other key is handed to the base class, which sets both the value and the result.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if(propertyName == "Type")
			{
				value = GetTypeDefaultValue();
			}
			else if(propertyName == "ButtonType")
			{
				value = GetButtonTypeDefaultValue();
			}
			else if(propertyName == "Variant")
			{
				value = GetVariantDefaultValue();
			}
			else
			{
				value = null;
				return base.GetDefaultValue(propertyName, properties, out value);
			}
			return true;
		}

		/// <summary>
		/// Walks from the parent ActionsNode up to its LayoutContentNode, then takes the first
		/// layout-definition actions node whose InternalName equals the parent's LayoutSlotName. If
		/// the parent is not an ActionsNode, the slot name is empty, or no slot matches, the result
		/// is Button. It returns object because the value feeds GetDefaultValue's out object.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetTypeDefaultValue()
		{
			if(Parent is ActionsNode parentActions)
			{
				if(!String.IsNullOrEmpty(parentActions.LayoutSlotName))
				{
					LayoutDefinitionActionsNode parent = ((BaseDesignerNode)parentActions.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parentActions.LayoutSlotName);
					if(parent != null)
					{
						return parent.DefaultType;
					}
				}
			}
			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Same slot lookup as GetTypeDefaultValue, but it takes the slot's DefaultButtonType and
		/// falls back to Level2.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetButtonTypeDefaultValue()
		{
			if(Parent is ActionsNode parentActions)
			{
				if(!String.IsNullOrEmpty(parentActions.LayoutSlotName))
				{
					LayoutDefinitionActionsNode parent = ((BaseDesignerNode)parentActions.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parentActions.LayoutSlotName);
					if(parent != null)
					{
						return parent.DefaultButtonType;
					}
				}
			}
			return ActionNode.ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Same slot lookup again; it uses the slot's DefaultVariant and falls back to
		/// HighPriority.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetVariantDefaultValue()
		{
			if(Parent is ActionsNode parentActions)
			{
				if(!String.IsNullOrEmpty(parentActions.LayoutSlotName))
				{
					LayoutDefinitionActionsNode parent = ((BaseDesignerNode)parentActions.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parentActions.LayoutSlotName);
					if(parent != null)
					{
						return parent.DefaultVariant;
					}
				}
			}
			return ActionNode.ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// Visibility depends on whether the parent renders as a toolbar, then on Type and
		/// ButtonType. For example, inside a toolbar Type, ButtonType and Variant are hidden while
		/// Image and Priority show. Outside a toolbar, a Custom button shows Width, Height, Class
		/// and InvisibleMode.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch(propertyName)
			{
				case "Type":
					// Toolbar items are emitted without consulting Type, so the field is hidden
					// there.
					return !IsIncludedInToolbar();

				case "Image":
					return (IsIncludedInToolbar() || Type == ActionTypeEnum.Image);

				case "Priority":
					return IsIncludedInToolbar();

				case "DisabledImage":
					return (IsIncludedInToolbar() || Type == ActionTypeEnum.Image);

				case "ImagePosition":
					return (IsIncludedInToolbar() || Type == ActionTypeEnum.Image);

				case "Variant":
					// Variant, like ButtonType below, only selects a template for a non-toolbar
					// Button.
					if(IsIncludedInToolbar())
					{
						return false;
					}
					else
					{
						return Type == ActionTypeEnum.Button;
					}

				case "ButtonType":
					if(IsIncludedInToolbar())
					{
						return false;
					}
					else
					{
						return Type == ActionTypeEnum.Button;
					}

				// Width, Height and InvisibleMode apply only to a non-toolbar Custom button; for
				// example, a Custom button whose parent renders as Toolbar hides all three.
				case "Width":
					if(Type != ActionTypeEnum.Button)
					{
						return false;
					}
					else
					{
						return (ButtonType == ActionNode.ButtonTypeEnum.Custom && !IsIncludedInToolbar());
					}

				case "Height":
					if(Type != ActionTypeEnum.Button)
					{
						return false;
					}
					else
					{
						return (ButtonType == ActionNode.ButtonTypeEnum.Custom && !IsIncludedInToolbar());
					}

				// For non-Button types Class shows only inside a toolbar; for buttons it shows
				// when the button is Custom or the action is in a toolbar.
				case "Class":
					if(Type != ActionTypeEnum.Button)
					{
						return IsIncludedInToolbar();
					}
					else
					{
						return (ButtonType == ActionNode.ButtonTypeEnum.Custom || IsIncludedInToolbar());
					}

				case "InvisibleMode":
					if(Type != ActionTypeEnum.Button)
					{
						return false;
					}
					else
					{
						return (ButtonType == ActionNode.ButtonTypeEnum.Custom && !IsIncludedInToolbar());
					}

				case "NoSkip":
					// Hidden whenever the parent is an ActionsNode, whatever that parent's Render
					// value is.
					return !(Parent is ActionsNode);

				default:
					// Any property not listed here stays visible.
					return true;
			}
		}

		/// <summary>
		/// Builds the template control name from the enum names. For example, Level2 and
		/// HighPriority give "Action_Level2_HighPriority", which must equal a controlName attribute
		/// in the layout root.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetButtonActionLayoutObjectControlId()
		{
			return "Action_" + ButtonType.ToString() + "_" + Variant.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}

		/// <summary>
		/// Returns an XML fragment as a string, or null when a Level1 button is not generated. The
		/// parent's Render check comes first, so Type is ignored for any action rendered as a bar.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			if(Parent is ActionsNode parentAction)
			{
				if(parentAction.Render != default(ActionsNode.ActionsRender_Enum))
				{
					return GetLayoutForToolbarAction(layoutRoot);
				}
			}
			ActionTypeEnum type = Type;
			switch(type)
			{
				case ActionTypeEnum.Button:
					// Level1 buttons produce no markup unless the designer settings ask for them;
					// GetEstimatedHeight applies the same test.
					if(!(((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout))
					{
						if(ButtonType == ActionNode.ButtonTypeEnum.Level1)
						{
							return null;
						}
					}
					return GetLayoutForButtonAction(layoutRoot);

				case ActionTypeEnum.Image:
					return GetLayoutForImageAction(layoutRoot);

				default:
					// Any Type other than Button or Image stops generation with a designer
					// exception naming the action.
					throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.UnsupportedTypeAction, InternalName));
			}
		}

		/// <summary>
		/// Wraps a fully built action between the begin and end markers of an action bar item. Its
		/// caption goes through GetCaption, so it follows the Android capitalization rule.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(SDLayoutHelper.BeginActionBarItem(Priority));
			builder.Append(SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, GetCaption(layoutRoot), true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class));
			builder.Append(SDLayoutHelper.EndActionBarItem());
			return builder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// The XPath returns the first action element in document order with the fixed image
			// control name.
			XmlNode action = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			if(action != null)
			{
				// XmlNode.Clone makes a deep copy, so the attribute overrides below never alter
				// the shared layout template.
				action = action.Clone();
			}
			else
			{
				throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
			}
			SDLayoutHelper.SetProperty(action, "controlName", GetControlNameFromId("Action"));
			// Image actions always get an empty caption, whatever Caption holds.
			SDLayoutHelper.SetProperty(action, "caption", String.Empty);
			SDLayoutHelper.SetProperty(action, "onClickEvent", GetEventNameFromId("Event"));
			SDLayoutHelper.SetProperty(action, "image", Image);
			SDLayoutHelper.SetProperty(action, "enabled", true);
			SDLayoutHelper.SetProperty(action, "disabledImage", DisabledImage);
			return action.OuterXml;
		}

		/// <summary>
		/// Level1 to Level3 copy a template element and override its identity, event, caption and
		/// images. Custom builds the element from the node's own settings. Any other button type
		/// throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			ActionNode.ButtonTypeEnum buttonType = ButtonType;
			if(buttonType == ActionNode.ButtonTypeEnum.Level1 || buttonType == ActionNode.ButtonTypeEnum.Level2 || buttonType == ActionNode.ButtonTypeEnum.Level3)
			{
				// A template must exist for each ButtonType and Variant pair in use; a missing
				// pair throws instead of falling back.
				XmlNode action = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				if(action == null)
				{
					throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
				}
				action = action.Clone();
				SDLayoutHelper.SetProperty(action, "controlName", GetControlNameFromId("Action"));
				SDLayoutHelper.SetProperty(action, "caption", GetCaption(layoutRoot));
				SDLayoutHelper.SetProperty(action, "onClickEvent", GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(action, "image", Image);
				SDLayoutHelper.SetProperty(action, "enabled", true);
				SDLayoutHelper.SetProperty(action, "disabledImage", DisabledImage);
				SDLayoutHelper.SetProperty(action, "imagePosition", ImagePosition);
				return action.OuterXml;
			}
			if(buttonType == ActionNode.ButtonTypeEnum.Custom)
			{
				// Uses Caption directly rather than GetCaption, so Custom buttons are not
				// uppercased for Android.
				return SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, Caption, true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class);
			}
			throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.UnsupportedButtonTypeAction, InternalName));
		}

		/// <summary>
		/// Uppercases only when the operating system detected from the layout root and model is
		/// Android and the setting is on. For example, "Save" becomes "SAVE"; otherwise the caption
		/// is returned unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetCaption(XmlNode layoutRoot)
		{
			var settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();

			return SDLayoutHelper.GetSDOperatingSystem(layoutRoot, ((FormDesignerPart)FormDesignerPart).Model) == SDOSEnum.Android && settings.CapitalizeAndroidActionDescriptions
				? Caption.ToUpperInvariant()
				: Caption;
		}

		/// <summary>
		/// Mirrors the choices made in GetLayout, so bar-rendered actions and skipped Level1
		/// buttons count as 0. It also returns 0 when the template or its height attribute is
		/// missing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			if(Parent is ActionsNode parentAction)
			{
				if(parentAction.Render != default(ActionsNode.ActionsRender_Enum))
				{
					return 0;
				}
			}
			XmlNode button = null;
			ActionTypeEnum type = Type;
			if(type == ActionTypeEnum.Button)
			{
				if(((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || ButtonType != ActionNode.ButtonTypeEnum.Level1)
				{
					button = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				}
			}
			else if(type == ActionTypeEnum.Image)
			{
				button = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			}
			if(button != null)
			{
				XmlAttribute height = button.Attributes["height"];
				if(height != null)
				{
					// int.Parse throws a FormatException if the template's height is not a plain
					// integer.
					return int.Parse(height.Value);
				}
			}
			return 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsIncludedInToolbar()
		{
			return Parent is ActionsNode && (Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}

		/// <summary>
		/// Returns a width string or null. A Custom button gives "Ndip" from Width, even when Width
		/// is 0. Template-based widths come back as a bare integer with no unit, and a missing,
		/// unparsable or zero width gives null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			int buttonWidth = 0;
			XmlAttribute buttonAttribute = null;
			int imageWidth = 0;
			XmlAttribute imageAttribute = null;
			if(Type == ActionTypeEnum.Button && ButtonType == ActionNode.ButtonTypeEnum.Custom)
			{
				return String.Format("{0}dip", Width);
			}
			if(Type == ActionTypeEnum.Button)
			{
				// A template that lacks this control name gives null, the same as a missing width
				// attribute.
				XmlNode button = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				buttonWidth = 0;
				// The null-conditional access stops a missing template from throwing at this
				// point.
				buttonAttribute = button?.Attributes["width"];
				if(buttonAttribute != null && buttonAttribute.Value != null)
				{
					if(!int.TryParse(buttonAttribute.Value, out buttonWidth))
					{
						return null;
					}
				}
				else
				{
					return null;
				}
				// A zero width is treated as unknown rather than reported as "0".
				if(buttonWidth == 0)
				{
					return null;
				}
				return buttonWidth.ToString();
			}
			// Uses the fixed image control name; unlike the button branch above, the node is used
			// without a null-conditional check.
			if(Type == ActionTypeEnum.Image)
			{
				XmlNode image = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
				imageWidth = 0;
				imageAttribute = image.Attributes["width"];
				if(imageAttribute != null && imageAttribute.Value != null)
				{
					if(!int.TryParse(imageAttribute.Value, out imageWidth))
					{
						return null;
					}
				}
				else
				{
					return null;
				}
				if(imageWidth == 0)
				{
					return null;
				}
				return imageWidth.ToString();
			}
			// Types other than Button and Image have no width estimate.
			return null;
		}
	}
}
