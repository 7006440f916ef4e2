/*
 * Models one action node of a panel designer: each property is stored by name through
 * GetPropertyValue and SetPropertyValue, three of them take defaults from the parent actions
 * slot's layout definition, and which properties are shown depends on Type, ButtonType and whether
 * the parent actions node renders as a toolbar. GetLayout turns the node into an XML fragment.
 * Toolbar actions are built by SDLayoutHelper inside an action bar item. Button and image actions
 * copy a template action element found in the layout root and overwrite its attributes. The height
 * and width estimates read the same template elements, keyed by the same control names.
 */
using System;
using System.Linq;
using System.Xml;
using System.Text;
using System.ComponentModel;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;

using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		/// <summary>Instantiates the ActionNode for use in <see cref="SD Panel"/> objects.</summary>
		/// <param name="parent">The ActionsNode that is the parent of this ActionNode.</param>
		/// <param name="formDesignerPart">The FormDesignerPart where the node is located.</param>
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// When InternalName is set it becomes the caption; a null or empty name falls back to the
		/// base caption.
		/// </summary>
		public override string InternalCaption
		{
			get { return string.IsNullOrEmpty(InternalName) ? (string)base.InternalCaption : (string)InternalName; }
		}

		/// <summary>Defines which kind of action this node represents.</summary>		
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ActionTypeEnum Type
		{ 
			// The string key must match the property name exactly, because GetDefaultValue and
			// IsVisibleProperty switch on these same strings.
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		[NodePropertyDefinition, DefaultValue(false), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition, DefaultValue(Region_Enum.Left), BaseDesignerNodeVisibleResolver("OnParentChange"), Category("Layout")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>Defines the type the dynamically created PatternButton will take.</summary>		
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Type:OnParentChange"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), Category("Appearance")]
		public ButtonTypeEnum ButtonType
		{ 
			get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
			set { SetPropertyValue("ButtonType", value); }
		}

		/// <summary>Defines the variant the dynamically created PatternButton will take.</summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("Type:OnParentChange"), Category("Appearance")]
		public ButtonVariantEnum Variant
		{ 
			get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
			set { SetPropertyValue("Variant", value); }
		}

		/// <summary>Defines the image position of the dynamically created DynamicIconButton.</summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Type:OnParentChange"), DefaultValue(ImagePositionEnum.AboveText)]
		public ImagePositionEnum ImagePosition
		{
			get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
			set {  SetPropertyValue("ImagePosition", value); }
		}

		/// <summary>Defines the Class of the dynamically created control.</summary>
		[NodePropertyDefinition, BaseClassType(BaseClassTypesEnum.ControlClass), Category("Appearance"), DefaultValue(""), DefaultResolver(typeof(Jalnora.Genexus.Common.Resolvers.ControlClassDefaultResolver)), BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}
		/// <summary>
		/// Width and Height feed SDLayoutHelper.Action for custom and toolbar actions;
		/// GetEstimatedWidth reports Width in dip for custom buttons.
		/// </summary>
		[NodePropertyDefinition, Category("Appearance"), DefaultValue(0), BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public int Width
		{
			get { return GetPropertyValue<int>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition, Category("Appearance"), DefaultValue(0), BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public int Height
		{
			get { return GetPropertyValue<int>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition, Category("Appearance"), DefaultValue(InvisibleModeEnum.KeepSpace), BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// Passed to BeginActionBarItem, so it only affects output when the parent renders as a
		/// toolbar, which is also the only case where it is visible.
		/// </summary>
		[NodePropertyDefinition, Category("Toolbar properties"), DefaultValue(ToolbarActionPriority.Normal), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ToolbarActionPriority Priority
		{
			get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
			set { SetPropertyValue("Priority", value); }
		}

		/// <summary>ACTION nodes are <e>INCLUDED</e> in the output.</summary>
		/// <returns><para>True always.</para>
		/// <para>False never.</para>
		/// </returns>
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Type, ButtonType and Variant get slot-dependent defaults from the helpers below. A null
		/// from a helper, or any other property name, falls through to the base resolver; otherwise
		/// the computed value is returned with true.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch(propertyName)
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
			if(value == null)
				return base.GetDefaultValue(propertyName, properties, out value);
			return true;
		}

		/// <summary>
		/// Finds the nearest LayoutContentNode ancestor and searches its layout definition for the
		/// actions element whose InternalName equals the parent's LayoutSlotName. The first match's
		/// DefaultType wins. With no ActionsNode parent, an empty slot name or no match, the
		/// default is Button.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			if(this.Parent is ActionsNode)
			{
				ActionsNode parent = this.Parent as ActionsNode;
				if(!string.IsNullOrEmpty(parent.LayoutSlotName))
				{
					var actionTypes = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>()
						.FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);

					if(actionTypes != null)
						return actionTypes.DefaultType;
				}
			}
			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Same slot lookup as the Type default, but reads DefaultButtonType and falls back to
		/// Level2.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			if(this.Parent is ActionsNode)
			{
				ActionsNode parent = this.Parent as ActionsNode;
				if(!string.IsNullOrEmpty(parent.LayoutSlotName))
				{
					var actionTypes = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>()
						.FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);

					if(actionTypes != null)
						return actionTypes.DefaultButtonType;
				}
			}
			return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Same slot lookup again, reading DefaultVariant with HighPriority as the fallback;
		/// together with the ButtonType default this decides which template control name GetLayout
		/// looks for.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			if(this.Parent is ActionsNode)
			{
				ActionsNode parent = this.Parent as ActionsNode;
				if(!string.IsNullOrEmpty(parent.LayoutSlotName))
				{
					var actionTypes = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>()
						.FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);

					if(actionTypes != null)
						return actionTypes.DefaultVariant;
				}
			}
			return ButtonVariantEnum.HighPriority;
		}

		/// <summary>Determines the visibility of the indicated property.</summary>
		/// <returns>True or false indicating the visibility of the given property.</returns>
		/// <param name="propertyName">The property to determine the visibility for.</param>
		/// <param name="propertyBag">The container of properties.</param>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Example: with Type Button, ButtonType Custom and a parent that is not a toolbar,
			// Width, Height, InvisibleMode, Class, Type, ButtonType and Variant are shown, and the
			// image properties are hidden. Inside a toolbar, Type, ButtonType, Variant, the image
			// properties, Width, Height and InvisibleMode are hidden, while Class and Priority are
			// shown. Unlisted names are always visible.
			switch (propertyName)
			{
				case "Width":
				case "Height":
				case "InvisibleMode":
					return Type == ActionTypeEnum.Button && ButtonType == ActionNode.ButtonTypeEnum.Custom && !this.IsIncludedInToolbar();
				case "Class":
					return (Type == ActionTypeEnum.Button && ButtonType == ActionNode.ButtonTypeEnum.Custom) || this.IsIncludedInToolbar();
				case "Type":
					return !this.IsIncludedInToolbar();
				case "ButtonType":
				case "Variant":
					return this.IsIncludedInToolbar() ? false : Type == ActionTypeEnum.Button;
				case "NoSkip":
					return !(this.Parent is ActionsNode);
				case "Image":
				case "DisabledImage":
				case "ImagePosition":
					return this.IsIncludedInToolbar() ? false : Type == ActionTypeEnum.Image;
				case "Priority":
					return this.IsIncludedInToolbar();
			}
			return true;
		}

		private string GetButtonActionLayoutObjectControlId()
		{
			// For ButtonType Level2 and Variant HighPriority this gives
			// "Action_Level2_HighPriority". It must match a controlName attribute on a template
			// action in the layout root, or layout generation throws.
			return "Action_" + ButtonType.ToString() + "_" + Variant.ToString();
		}

		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}

		/// <summary>
		/// A toolbar parent short-circuits before the type switch. Level1 buttons yield null unless
		/// GenerateLevel1ActionsInLayout is on, so callers must accept a null fragment. Any type
		/// other than Button or Image throws.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			var action = this.Parent as ActionsNode;
			var type = Type;
			if(action == null)
			{
				type = this.Type;
			}
			else if(action.Render == ActionsNode.ActionsRender_Enum.Toolbar)
			{
				return GetLayoutForToolbarAction(layoutRoot);
			}
			switch(type)
			{
				case ActionTypeEnum.Button:
					if(FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || this.ButtonType != ButtonTypeEnum.Level1)
					{
						return GetLayoutForButtonAction(layoutRoot);
					}
					return null;
				case ActionTypeEnum.Image:
					return GetLayoutForImageAction(layoutRoot);
				default:
					throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, this.Name));
			}
		}


		/// <summary>
		/// Toolbar actions are built from the node's own properties rather than a template and
		/// wrapped in begin and end action bar item markup. The caption goes through GetCaption, so
		/// Android capitalization applies.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
			sb.Append(SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), this.Width, this.Height, GetCaption(layoutRoot), true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class));
			sb.Append(SDLayoutHelper.EndActionBarItem());
			return sb.ToString();
		}
		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// The XPath searches the whole layout document and takes the first action whose
			// controlName is the fixed image id; if there is none, the method throws.
			var action = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId())) as XmlNode;
			if(action == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
			}
			// Cloning keeps the template inside layoutRoot unchanged, so later actions that use
			// the same template start from the original attributes.
			action = (XmlNode)action.Clone();
			SDLayoutHelper.SetProperty(action, "controlName", GetControlNameFromId("Action"));
			// Image actions are written with an empty caption, so only the image is shown.
			SDLayoutHelper.SetProperty(action, "caption", string.Empty);
			SDLayoutHelper.SetProperty(action, "onClickEvent", GetEventNameFromId("Event"));
			SDLayoutHelper.SetProperty(action, "image", this.Image);
			SDLayoutHelper.SetProperty(action, "enabled", true);
			SDLayoutHelper.SetProperty(action, "disabledImage", this.DisabledImage);
			return action.OuterXml;
		}

		/// <summary>
		/// Level1, Level2 and Default share the template path keyed by ButtonType and Variant.
		/// Custom is built from properties and passes Caption directly, so Android capitalization
		/// is not applied there. Any other button type throws.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			switch(this.ButtonType)
			{
				case ButtonTypeEnum.Level1:
				case ButtonTypeEnum.Level2:
				case ButtonTypeEnum.Default:
					var action = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId())) as XmlNode;
					if(action == null)
					{
						throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
					}
					action = (XmlNode)action.Clone();
					SDLayoutHelper.SetProperty(action, "controlName", GetControlNameFromId("Action"));
					SDLayoutHelper.SetProperty(action, "caption", GetCaption(layoutRoot));
					SDLayoutHelper.SetProperty(action, "onClickEvent", GetEventNameFromId("Event"));
					SDLayoutHelper.SetProperty(action, "image", this.Image);
					SDLayoutHelper.SetProperty(action, "enabled", true);
					SDLayoutHelper.SetProperty(action, "disabledImage", this.DisabledImage);
					SDLayoutHelper.SetProperty(action, "imagePosition", this.ImagePosition);
					return action.OuterXml;
				case ButtonTypeEnum.Custom:
					return SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), this.Width, this.Height, this.Caption, true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class);
				default:
					throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, this.Name));
			}
		}

		/// <summary>
		/// Upper-cases the caption only when the layout's operating system resolves to Android and
		/// CapitalizeAndroidActionDescriptions is set; parameterless ToUpper uses the current
		/// culture.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			if(SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android)
			{
				SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
				if(settings.CapitalizeAndroidActionDescriptions)
				{
					return Caption.ToUpper();
				}
			}
			return Caption;
		}

		/// <summary>
		/// Returns the integer height attribute of the same template GetLayout would clone. The
		/// result is 0 for toolbar parents, for Level1 buttons that are not generated, for
		/// unmatched types, and when the template or its height attribute is missing. int.Parse
		/// throws if the attribute is not an integer.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode parent = this.Parent as ActionsNode;
			if(parent == null || parent.Render != ActionsNode.ActionsRender_Enum.Toolbar)
			{
				XmlNode action = null;
				switch(this.Type)
				{
					case ActionTypeEnum.Button:
						if(FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || this.ButtonType != ButtonTypeEnum.Level1)
							action = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
						break;
					case ActionTypeEnum.Image:
						action = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
						break;
				}
				if(action != null)
				{
					XmlAttribute attr = (XmlAttribute)action.Attributes["height"];
					return attr != null ? int.Parse(attr.Value) : 0;
				}
			}
			return 0;
		}

		internal bool IsIncludedInToolbar()
		{
			// True only when the parent is an ActionsNode that renders as a toolbar; callers use
			// this to hide template-based properties and switch GetLayout to the toolbar path.
			return (this.Parent as ActionsNode) != null && (this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}

		/// <summary>
		/// A custom button with Width 120 returns "120dip". A template width of 80 returns the bare
		/// "80". A zero, non-numeric or missing width yields null. This estimate does not check
		/// toolbar placement or the Level1 rule.
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			if(this.Type == ActionTypeEnum.Button && this.ButtonType == ActionNode.ButtonTypeEnum.Custom)
			{
				return string.Format("{0}dip", this.Width);
			}

			int button_width = 0, image_width = 0;
			switch(this.Type)
			{
				case ActionTypeEnum.Button:
					// As in the height estimate, a missing template yields the default.
					var button_action = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
					var button_attr = button_action != null ? (XmlAttribute)button_action.Attributes["width"] : null;
					if(button_attr != null)
					{
						if(int.TryParse(button_attr.Value, out button_width) && button_width != 0)
							return button_width.ToString();
					}
					break;
				case ActionTypeEnum.Image:
					var image_action = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
					var image_attr = image_action != null ? (XmlAttribute)image_action.Attributes["width"] : null;
					if(image_attr != null)
					{
						if(int.TryParse(image_attr.Value, out image_width) && image_width != 0)
							return image_width.ToString();
					}
					break;
			}

			// Null signals that no width estimate is available, including for action types other
			// than Button and Image.
			return null;
		}
	}
}
