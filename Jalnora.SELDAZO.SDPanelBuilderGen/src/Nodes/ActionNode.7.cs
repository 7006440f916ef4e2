/*
 * Models one action inside a panel layout, covering its editable properties, which of them are
 * shown, their defaults, and how it is written out as layout XML. Defaults for Type, ButtonType
 * and Variant come from the layout definition slot that matches the parent ActionsNode's
 * LayoutSlotName, with fixed fallbacks otherwise. Property visibility depends on whether the
 * parent ActionsNode renders as a toolbar and on Type and ButtonType. GetLayout chooses toolbar,
 * button or image output; button and image output clone a template action element from the layout
 * root, found by a controlName built from ButtonType and Variant, and overwrite its attributes.
 * GetEstimatedHeight and GetEstimatedWidth read sizes from those same templates.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Support.I18N;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Attributes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Parts;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using GarmeLin.WorkWithDevices.Interfaces;
using Artech.Udm.Framework.Interfaces;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode :
		BaseStandaloneAction,
		INodeIsVisibleProperty,
		ISDLayoutGenerator,
		INodeGetDefaultValue
	{
		#region Constructors

		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Shows the action's InternalName once it is set; an empty or null InternalName falls back
		/// to the base caption.
		/// </summary>
		public override string InternalCaption
		{
			get { return string.IsNullOrEmpty((string)InternalName) ? base.InternalCaption : (string)InternalName; }
		}

		#endregion

		#region Costume properties

		/// <summary>
		/// Has no fixed DefaultValue: GetDefaultValue supplies it from the matching layout slot
		/// definition, or Button.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		/// <summary>
		/// Shown only when the parent is not an ActionsNode, per IsVisibleProperty.
		/// </summary>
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
		[DefaultValue(Region_Enum.Left), Category("Layout")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// Shown only for Button actions outside a toolbar; the default comes from the slot
		/// definition, or Level2.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ButtonTypeEnum ButtonType
		{
			get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
			set { SetPropertyValue("ButtonType", value); }
		}

		/// <summary>
		/// Together with ButtonType it forms the template controlName; the default comes from the
		/// slot definition, or HighPriority.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ButtonVariantEnum Variant
		{
			get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
			set { SetPropertyValue("Variant", value); }
		}

		/// <summary>
		/// Shown only for Image actions outside a toolbar, yet it is also written to button
		/// templates as imagePosition.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[DefaultValue(Helpers.ImagePositionEnum.AboveText)]
		public Helpers.ImagePositionEnum ImagePosition
		{
			get { return GetPropertyValue<Helpers.ImagePositionEnum>("ImagePosition"); }
			set { SetPropertyValue("ImagePosition", value); }
		}

		/// <summary>
		/// Shown for custom buttons and for every toolbar action.
		/// </summary>
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Form | BaseClassTypesEnum.FormToPopup)]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[DefaultValue("")]
		[Category("Appearance")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// For custom buttons this value becomes the estimated width in dip; 0 is the default.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(0)]
		[Category("Appearance")]
		public int Width
		{
			get { return GetPropertyValue<int>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(0)]
		[Category("Appearance")]
		public int Height
		{
			get { return GetPropertyValue<int>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		/// <summary>
		/// Passed to SDLayoutHelper.Action for custom buttons and toolbar items only.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(Helpers.InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public Helpers.InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<Helpers.InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// Shown only inside a toolbar and passed to BeginActionBarItem there.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Helpers.ToolbarActionPriority.Normal)]
		[Category("Toolbar properties")]
		public Helpers.ToolbarActionPriority Priority
		{
			get { return GetPropertyValue<Helpers.ToolbarActionPriority>("Priority"); }
			set { SetPropertyValue("Priority", value); }
		}
		#endregion

		#region Design time behavior

		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// The three helpers never return null, so Type, ButtonType and Variant are always answered
		/// here and never reach the base resolver.
		/// </summary>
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
			// Any other property name leaves value null and is resolved by the base class.
			if (value != null)
				return true;
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Looks up the LayoutDefinitionActionsNode for the parent's slot and uses its DefaultType.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				ActionsNode parent = this.Parent as ActionsNode;

				// The lookup needs a non-empty LayoutSlotName, then takes the first
				// LayoutDefinitionActionsNode among the nearest LayoutContentNode's layout
				// definition elements whose InternalName equals that slot name.
				if (!string.IsNullOrEmpty(parent.LayoutSlotName) &&
					((BaseDesignerNode)parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionActionsNode>().
					FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName) is LayoutDefinitionActionsNode definition)
				{
					return definition.DefaultType;
				}
			}

			// Used when the parent is not an ActionsNode, the slot name is empty, or no definition
			// matches.
			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Same slot lookup as GetTypeDefaultValue, returning the definition's DefaultButtonType or
		/// Level2.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				ActionsNode parent = this.Parent as ActionsNode;

				if (!string.IsNullOrEmpty(parent.LayoutSlotName) &&
					((BaseDesignerNode)parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionActionsNode>().
					FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName) is LayoutDefinitionActionsNode definition)
				{
					return definition.DefaultButtonType;
				}
			}

			return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Same slot lookup again, returning DefaultVariant or HighPriority.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				ActionsNode parent = this.Parent as ActionsNode;

				if (!string.IsNullOrEmpty(parent.LayoutSlotName) &&
					((BaseDesignerNode)parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionActionsNode>().
					FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName) is LayoutDefinitionActionsNode definition)
				{
					return definition.DefaultVariant;
				}
			}

			return ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// For a toolbar action, Type, ButtonType, Variant and the image properties are hidden,
		/// while Priority and Class are shown and Width/Height/InvisibleMode stay hidden.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Image":
				case "DisabledImage":
				case "ImagePosition":
					return this.IsIncludedInToolbar() ? false : this.Type == ActionTypeEnum.Image;

				case "ButtonType":
				case "Variant":
					return this.IsIncludedInToolbar() ? false : this.Type == ActionTypeEnum.Button;

				case "Class":
					// Class is shown for any custom button and for every toolbar action, whatever
					// its type.
					return (this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom) ? true : this.IsIncludedInToolbar();

				case "Type":
					return !this.IsIncludedInToolbar();

				case "Priority":
					return this.IsIncludedInToolbar();

				case "Width":
				case "Height":
				case "InvisibleMode":
					// Size and invisible mode apply only to custom buttons that are not in a
					// toolbar.
					return (this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom) ? !this.IsIncludedInToolbar() : false;

				case "NoSkip":
					return !(this.Parent is ActionsNode);
			}
			// Properties not listed are always visible.
			return true;
		}

		#endregion

		#region ISDLayoutGenerator implementation

		/// <summary>
		/// Names the template element for a button; for example, Level2 with HighPriority gives
		/// "Action_Level2_HighPriority".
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
		/// Returns null for a Level1 button when GenerateLevel1ActionsInLayout is off, so that
		/// action emits no markup; any type other than Button or Image throws.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			ActionsNode parent = this.Parent as ActionsNode;
			// Toolbar rendering takes precedence and ignores Type entirely.
			if (parent != null && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
				return this.GetLayoutForToolbarAction(layoutRoot);
			ActionTypeEnum type = this.Type;
			return
				type == ActionTypeEnum.Button
					? (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || this.ButtonType != ButtonTypeEnum.Level1
						? this.GetLayoutForButtonAction(layoutRoot)
						: null)
					: type == ActionTypeEnum.Image
						? this.GetLayoutForImageAction(layoutRoot)
						: throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, this.Name));
		}

		/// <summary>
		/// Builds the item from the node's own properties, wrapped in Begin/EndActionBarItem,
		/// without consulting any template in layoutRoot.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder layout = new StringBuilder();
			layout.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
			layout.Append(SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height, this.GetCaption(layoutRoot), true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class));
			layout.Append(SDLayoutHelper.EndActionBarItem());
			return layout.ToString();
		}

		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// The XPath searches the whole layout document for the first action element with the
			// fixed image control name.
			XmlNode xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", (object)this.GetImageActionLayoutObjectControlId()));
			if (xmlNode != null)
			{
				// Cloning keeps the shared template unchanged for the other actions that copy it.
				xmlNode = xmlNode.Clone();
				SDLayoutHelper.SetProperty(xmlNode, "controlName", (object)this.GetControlNameFromId("Action"));
				// Image actions carry no text, so the caption is blanked.
				SDLayoutHelper.SetProperty(xmlNode, "caption", (object)string.Empty);
				SDLayoutHelper.SetProperty(xmlNode, "onClickEvent", (object)this.GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(xmlNode, "image", (object)this.Image);
				SDLayoutHelper.SetProperty(xmlNode, "enabled", (object)true);
				SDLayoutHelper.SetProperty(xmlNode, "disabledImage", (object)this.DisabledImage);
				return xmlNode.OuterXml;
			}
			throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, (object)this.ButtonType.ToString(), (object)this.Variant.ToString()));
		}

		/// <summary>
		/// Level1 to Level3 buttons copy a layout template, while Custom buttons are generated
		/// directly from the node's own size, class and image settings.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			#region Check button form
			switch (this.ButtonType)
			{
				case ButtonTypeEnum.Level1:
				case ButtonTypeEnum.Level2:
				case ButtonTypeEnum.Level3:
					break;
				case ButtonTypeEnum.Custom:
					// This path passes Caption directly rather than through GetCaption, so Android
					// upper-casing is not applied here.
					return SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height, this.Caption, true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class);
				default:
					throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, this.Name));
			}
			#endregion

			#region Check button name
			// The template is chosen by ButtonType and Variant, so each combination needs its own
			// action element in the layout.
			XmlNode element = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", (object)this.GetButtonActionLayoutObjectControlId()));
			if (element != null)
			{
				// Cloned so that overwriting attributes does not alter the template itself.
				element = element.Clone();
				SDLayoutHelper.SetProperty(element, "controlName", (object)this.GetControlNameFromId("Action"));
				SDLayoutHelper.SetProperty(element, "caption", (object)this.GetCaption(layoutRoot));
				SDLayoutHelper.SetProperty(element, "onClickEvent", (object)this.GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(element, "image", (object)this.Image);
				SDLayoutHelper.SetProperty(element, "enabled", (object)true);
				SDLayoutHelper.SetProperty(element, "disabledImage", (object)this.DisabledImage);
				SDLayoutHelper.SetProperty(element, "imagePosition", (object)this.ImagePosition);
				return element.OuterXml;
			}
			#endregion

			// Reached when the layout has no template for this ButtonType/Variant pair.
			throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, (object)this.ButtonType.ToString(), (object)this.Variant.ToString()));
		}

		/// <summary>
		/// On Android, with CapitalizeAndroidActionDescriptions set, "Save" becomes "SAVE";
		/// otherwise the caption is returned unchanged.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android &&
			    settings.CapitalizeAndroidActionDescriptions)
			{
				return this.Caption.ToUpperInvariant();
			}

			return this.Caption;
		}

		/// <summary>
		/// Follows the same branching as GetLayout, but returns the template's height instead of
		/// markup.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode parent = this.Parent as ActionsNode;
			XmlNode node;
			if (parent != null && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
			{
				// Toolbar actions contribute no height estimate.
				node = null;
			}
			else
			{
				ActionTypeEnum type = this.Type;
				if (type == ActionTypeEnum.Button)
				{
					// A Level1 button that GetLayout would suppress also gets no node here; Custom
					// buttons still look up the "Action_Custom_<Variant>" template.
					node =
						this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || this.ButtonType != ButtonTypeEnum.Level1
							? layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]",
								(object)this.GetButtonActionLayoutObjectControlId()))
							: null;
				}
				else
				{
					node = type == ActionTypeEnum.Image
						? layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]",
							(object)this.GetImageActionLayoutObjectControlId()))
						: null;
				}
			}

			// Yields 0 when no node was found or it has no height attribute; otherwise the
			// attribute text is parsed as an integer.
			return (node?.Attributes["height"]) is XmlAttribute xmlAttribute ? int.Parse(xmlAttribute.Value) : 0;
		}

		/// <summary>
		/// True only when the direct parent is an ActionsNode rendered as a toolbar.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			return this.Parent is ActionsNode parent && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}

		/// <summary>
		/// Unlike the height estimate, this does not check for toolbar rendering or for suppressed
		/// Level1 buttons.
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			if (this.Type == ActionTypeEnum.Button)
			{
				// Custom buttons report their own Width with a unit; for example, 120 gives
				// "120dip".
				if (this.ButtonType == ButtonTypeEnum.Custom)
					return string.Format("{0}dip", this.Width);
				XmlNode buttonNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", (object)this.GetButtonActionLayoutObjectControlId()));
				int result2 = 0;
				// A template width is returned without a unit, and null is returned when the width
				// is missing, not an integer or zero.
				if (buttonNode != null && buttonNode.Attributes["width"] is XmlAttribute xmlAttribute1 && xmlAttribute1.Value != null && int.TryParse(xmlAttribute1.Value, out result2) && result2 != 0)
					return result2.ToString();
				return null;
			}

			if (this.Type == ActionTypeEnum.Image)
			{
				XmlNode xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", (object)this.GetImageActionLayoutObjectControlId()));
				int result1 = 0;
				if (xmlNode != null && xmlNode.Attributes["width"] is XmlAttribute xmlAttribute2 && xmlAttribute2.Value != null && int.TryParse(xmlAttribute2.Value, out result1) && result1 != 0)
					return result1.ToString();
			}

			// Reached for types other than Button and Image, and for image templates without a
			// usable width.
			return null;
		}
		#endregion
	}
}
