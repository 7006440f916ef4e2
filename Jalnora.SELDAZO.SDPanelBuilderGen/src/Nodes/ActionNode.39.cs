/*
 * Represents one action in a panel designer tree and turns it into a layout XML fragment. Its
 * design properties are kept in a property bag under their own names. The defaults for Type,
 * ButtonType and Variant come from the layout-definition actions node that matches the parent
 * ActionsNode's LayoutSlotName. Which properties are visible depends on whether the parent renders
 * as a toolbar and on Type and ButtonType. To generate layout, the node either builds a toolbar
 * item or clones a template `action` element from the layout root, found by a control id built
 * from ButtonType and Variant, and overwrites its attributes. The height and width estimates read
 * the same templates.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml;
using System.ComponentModel;
using System.Text;

using Artech.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.Strings;
using Artech.Common.Properties;

using Artech.Architecture.UI.Framework.Helpers;

using Artech.Architecture.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

using Artech.Genexus.Common.Resolvers;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{ }

		/// <summary>
		/// When InternalName is null or empty, the caption falls back to the base caption, so an
		/// unnamed action still shows a caption.
		/// </summary>
		public override string InternalCaption
		{
			get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}

		/// <summary>
		/// The value is stored under the key "Type". When it is unset, GetDefaultValue below
		/// supplies the default for this key from the parent's layout slot, or Button.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { this.SetPropertyValue("Type", value); }
		}

		/// <summary>
		/// This is shown only when the parent is not an ActionsNode (see IsVisibleProperty).
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { this.SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// Together with Variant, this forms the template control id
		/// "Action_{ButtonType}_{Variant}" that GetLayoutForButtonAction looks up. The value Custom
		/// bypasses the template lookup.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ButtonTypeEnum ButtonType
		{
			get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
			set { this.SetPropertyValue("ButtonType", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ButtonVariantEnum Variant
		{
			get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
			set { this.SetPropertyValue("Variant", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[DefaultValue(ImagePositionEnum.AboveText)]
		public ImagePositionEnum ImagePosition { get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); } set { this.SetPropertyValue("ImagePosition", value); } }

		/// <summary>
		/// This is visible for custom buttons and for toolbar actions.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[BaseClassType(BaseClassTypesEnum.Control)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Class { get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("Class"); } set { this.SetPropertyValue("Class", value); } }

		/// <summary>
		/// For custom buttons this value is emitted directly and also produces the estimated width
		/// with a "dip" suffix. It is hidden in toolbars but still passed to the toolbar Action
		/// helper.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[DefaultValue(0)]
		public int Width { get { return GetPropertyValue<int>("Width"); } set { this.SetPropertyValue("Width", value); } }

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[DefaultValue(0)]
		public int Height { get { return GetPropertyValue<int>("Height"); } set { this.SetPropertyValue("Height", value); } }

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode { get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); } set { this.SetPropertyValue("InvisibleMode", value); } }

		/// <summary>
		/// This is visible only when the parent renders as a toolbar, where it is passed to
		/// BeginActionBarItem.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Toolbar properties")]
		[DefaultValue(ToolbarActionPriority.Normal)]
		public ToolbarActionPriority Priority { get { return GetPropertyValue<ToolbarActionPriority>("Priority"); } set { this.SetPropertyValue("Priority", value); } }

		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Type, ButtonType and Variant get computed defaults. If a helper yields null, the base
		/// class decides instead, and all other property names go straight to the base class.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Type":
					value = this.GetTypeDefaultValue();
					break;

				case "ButtonType":
					value = this.GetButtonTypeDefaultValue();
					break;

				case "Variant":
					value = this.GetVariantDefaultValue();
					break;

				default:
					return base.GetDefaultValue(propertyName, properties, out value);
			}

			if (value != null)
				return true;

			return base.GetDefaultValue(propertyName, properties, out value);
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502: AvoidExcessiveComplexity")]
		private object GetTypeDefaultValue()
		{
			// The default is looked up in the layout definition. The first
			// LayoutDefinitionActionsNode whose InternalName equals the parent's LayoutSlotName
			// supplies DefaultType. The lookup expects the ActionsNode to have a LayoutContentNode
			// ancestor.
			if (this.Parent is ActionsNode)
			{
                ActionsNode parent = this.Parent as ActionsNode;
				if (!string.IsNullOrEmpty(parent.LayoutSlotName))
				{
					LayoutDefinitionActionsNode parentRendering = ((BaseDesignerNode)parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
					if (parentRendering != null)
						return parentRendering.DefaultType;
				}
			}

			// Button is used when the parent is not an ActionsNode, the slot name is empty, or no
			// definition node matches.
			return ActionTypeEnum.Button;
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502: AvoidExcessiveComplexity")]
		private object GetButtonTypeDefaultValue()
		{
			// This uses the same slot lookup as GetTypeDefaultValue, but reads DefaultButtonType.
			if (this.Parent is ActionsNode)
			{
                ActionsNode parent = this.Parent as ActionsNode;
				if (!string.IsNullOrEmpty(parent.LayoutSlotName))
				{
					LayoutDefinitionActionsNode parentRendering = ((BaseDesignerNode)parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
					if (parentRendering != null)
						return parentRendering.DefaultButtonType;
				}
			}

			// Level2 is the fallback when no matching slot definition exists.
			return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// If the parent has a LayoutDefinitionActionsNode with the same name then get button variant value from this node,
		/// otherwise return HighPriority.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			// This uses the same slot lookup, but reads DefaultVariant.
			if (this.Parent is ActionsNode)
			{
                ActionsNode parent = this.Parent as ActionsNode;
				if (!string.IsNullOrEmpty(parent.LayoutSlotName))
				{
					LayoutDefinitionActionsNode parentRendering = ((BaseDesignerNode)parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
					if (parentRendering != null)
						return parentRendering.DefaultVariant;
				}
			}

			return ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// In toolbar mode, Type, ButtonType, Variant, the image properties and the size properties
		/// are hidden, while Priority and Class are shown. Property names not listed here are
		/// always visible.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Type":
					return !this.IsIncludedInToolbar();

				case "Width":
				case "Height":
				case "InvisibleMode":
					// Example: Type Button with ButtonType Custom outside a toolbar makes Width,
					// Height and InvisibleMode visible. Any other button type hides them, because
					// its size comes from the template.
					return this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom && !this.IsIncludedInToolbar();

				case "Image":
				case "DisabledImage":
				case "ImagePosition":
					return this.IsIncludedInToolbar() ? false : this.Type == ActionTypeEnum.Image;

				case "Priority":
					return this.IsIncludedInToolbar();

				case "Class":
					if (this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom)
						return true;
					return this.IsIncludedInToolbar();

				case "ButtonType":
				case "Variant":
					return this.IsIncludedInToolbar() ? false : this.Type == ActionTypeEnum.Button;

				case "NoSkip":
					// NoSkip is meaningful only for actions that are not grouped under an
					// ActionsNode.
					return !(this.Parent is ActionsNode);
			}
			return true;
		}

		private string GetButtonActionLayoutObjectControlId()
		{
			// Example: Level2 and HighPriority give "Action_Level2_HighPriority", which must equal
			// a controlName attribute in the layout root.
			return "Action_" + this.ButtonType.ToString() + "_" + this.Variant.ToString();
		}

		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502: AvoidExcessiveComplexity")]
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The toolbar check comes first, so the Type property is ignored for toolbar actions.
			ActionsNode parent = this.Parent as ActionsNode;
			if (parent != null && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
				return GetLayoutForToolbarAction(layoutRoot);

			ActionTypeEnum type = this.Type;
			if (type == ActionTypeEnum.Button)
			{
				// Level1 buttons produce no layout (null) unless the settings ask for them. Every
				// other button type is rendered.
				if (((SDPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).GenerateLevel1ActionsInLayout || this.ButtonType != ButtonTypeEnum.Level1)
					return GetLayoutForButtonAction(layoutRoot);

				return null;
			}

			if (type == ActionTypeEnum.Image)
				return GetLayoutForImageAction(layoutRoot);

			// Any Type other than Button or Image is rejected.
			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.UnsupportedTypeAction, this.Name));
		}

		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder layout = new StringBuilder();

			// The action element is wrapped between begin and end action bar item markers. Unlike
			// the button path, the caption passes through GetCaption.
			layout.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginActionBarItem(this.Priority));
			layout.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height, this.GetCaption(layoutRoot), true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class));
			layout.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndActionBarItem());

			return layout.ToString();
		}

		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// The XPath searches the whole layout document and takes the first element with this
			// controlName.
			XmlNode layoutObject = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			if (layoutObject != null)
			{
				// The clone keeps the template inside layoutRoot unchanged, so later actions can
				// reuse it.
				layoutObject = layoutObject.Clone();

				SDLayoutHelper.SetProperty(layoutObject, "controlName", this.GetControlNameFromId("Action"));
				// Image actions carry no caption text.
				SDLayoutHelper.SetProperty(layoutObject, "caption", string.Empty);
				SDLayoutHelper.SetProperty(layoutObject, "onClickEvent", this.GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(layoutObject, "image", this.Image);
				SDLayoutHelper.SetProperty(layoutObject, "enabled", true);
				SDLayoutHelper.SetProperty(layoutObject, "disabledImage", this.DisabledImage);

				return layoutObject.OuterXml;
			}
			else
			{
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
			}
		}

		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			ButtonTypeEnum buttonType = this.ButtonType;

			XmlNode layoutObject = null;

			// Button types whose integer value is above 2 skip the template lookup. Custom is
			// built straight from the node's own properties, and any other such value throws.
			if ((int)buttonType > 2)
			{
				if (buttonType == ButtonTypeEnum.Custom)
					return SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height, this.Caption, true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class);

				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.UnsupportedButtonTypeAction, this.Name));
			}

			// A missing template for the ButtonType and Variant pair raises
			// SDPanelDesignerException below.
			layoutObject = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));

			if (layoutObject != null)
			{
				layoutObject = layoutObject.Clone();

				// set all properties that can be set on a button action
				SDLayoutHelper.SetProperty(layoutObject, "controlName", this.GetControlNameFromId("Action"));
				// The caption goes through GetCaption, so it may be upper-cased for Android.
				SDLayoutHelper.SetProperty(layoutObject, "caption", this.GetCaption(layoutRoot));
				SDLayoutHelper.SetProperty(layoutObject, "onClickEvent", this.GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(layoutObject, "image", this.Image);
				SDLayoutHelper.SetProperty(layoutObject, "enabled", true);
				SDLayoutHelper.SetProperty(layoutObject, "disabledImage", this.DisabledImage);
				SDLayoutHelper.SetProperty(layoutObject, "imagePosition", this.ImagePosition);

				return layoutObject.OuterXml;
			}
			else
			{
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
			}
		}

		private string GetCaption(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = (SDPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			// Upper-casing happens only when the layout root resolves to Android and the
			// CapitalizeAndroidActionDescriptions setting is on. Example: "Save" becomes "SAVE".
			if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android && settings.CapitalizeAndroidActionDescriptions)
				return this.Caption.ToUpper();

			return this.Caption;
		}

		/// <summary>
		/// This mirrors GetLayout's branching, so actions that produce no layout (toolbar actions
		/// and suppressed Level1 buttons) report 0. A missing template or height attribute also
		/// gives 0.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode parent = this.Parent as ActionsNode;
			if (parent != null && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
				return 0;

			XmlNode node = null;
			ActionTypeEnum type = this.Type;
			if (type == ActionTypeEnum.Button)
			{
				if (((SDPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).GenerateLevel1ActionsInLayout || this.ButtonType != ButtonTypeEnum.Level1)
				{
					node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				}
			}
			else if (type == ActionTypeEnum.Image)
			{
				node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			}

			// node can be null in case when a button/image type button is not defined in the
			// Action.baseframe layout
			if (node != null)
			{
				XmlAttribute heightAttribute = node.Attributes["height"];

				if (heightAttribute != null)
					return int.Parse(heightAttribute.Value);
			}

			return 0;
		}

		internal bool IsIncludedInToolbar()
		{
			// The Render value of the parent ActionsNode decides toolbar mode. Any other kind of
			// parent never counts as a toolbar.
			return (this.Parent is ActionsNode && (this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar);
		}

		/// <summary>
		/// This returns a string rather than a number so that custom widths can carry their unit.
		/// It does not check toolbar mode or Level1 suppression the way GetEstimatedHeight does.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1502: AvoidExcessiveComplexity")]
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			int intSize = 0;

			XmlAttribute widthAttribute = null;

			if (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom)
			{
				// Example: a custom button with Width 120 yields "120dip", and the default Width
				// of 0 yields "0dip".
				return this.Width.ToString() + "dip";
			}
			else if (Type == ActionTypeEnum.Button)
			{
				XmlNode node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				intSize = 0;

				widthAttribute = node != null ? (XmlAttribute)node.Attributes["width"] : null;
			}
			else if (Type == ActionTypeEnum.Image)
			{
				XmlNode node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
				intSize = 0;

				widthAttribute = node != null ? (XmlAttribute)node.Attributes["width"] : null;
			}

			if (widthAttribute != null)
			{
				// Example: a template width of "80" yields "80". A value of "0" or a non-numeric
				// value falls through to null.
				if (int.TryParse(widthAttribute.Value, out intSize) && intSize != 0)
				{
					return intSize.ToString();
				}
			}

			return null;
		}
	}
}
