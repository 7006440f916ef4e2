/*
 * Describes one action of a panel layout for the designer and turns it into layout XML. Every
 * property is kept in the node's property bag. GetDefaultValue and IsVisibleProperty make the
 * defaults and visible properties depend on the parent ActionsNode, its Render mode and the layout
 * definition slot named by its LayoutSlotName. GetLayout takes one of three paths. Toolbar actions
 * are built by SDLayoutHelper. Level1 to Level3 buttons and image actions are cloned from template
 * action elements in layoutRoot. Custom buttons are built directly. GetEstimatedHeight and
 * GetEstimatedWidth read the same templates to report a size.
 */
using Jalnora.Common.Properties;
using Jalnora.Elderen.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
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
		/// <summary>
		/// Only hands the parent node and designer part to the base class; this node keeps no state
		/// of its own outside the property bag.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart) { }

		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// A null or empty InternalName falls back to the base caption, so a designer
				// caption is shown even when no internal name is set.
				if (string.IsNullOrEmpty(this.InternalName))
				{
					return base.InternalCaption;
				}
				return this.InternalName;
			}
		}

		/// <summary>
		/// Stored under the key "Type". When no value is set, the default comes from
		/// GetTypeDefaultValue, which depends on the parent's layout slot.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<ActionTypeEnum>("Type");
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
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(false)]
		[NodePropertyDefinition]
		public bool NoSkip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("NoSkip");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("NoSkip", value);
			}
		}

		/// <summary>
		/// Stored under the key "Region"; nothing else in this class reads it.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		[NodePropertyDefinition]
		[DefaultValue(Region_Enum.Left)]
		public Region_Enum Region
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<Region_Enum>("Region");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Region", value);
			}
		}


		/// <summary>
		/// Shown only outside a toolbar and only when Type is Button. The default comes from the
		/// matching layout slot, or Level2 when there is no match.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ActionNode.ButtonTypeEnum ButtonType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<ActionNode.ButtonTypeEnum>("ButtonType");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ButtonType", value);
			}
		}

		/// <summary>
		/// Together with ButtonType it names the template that is looked up: ButtonType Level2 with
		/// Variant HighPriority gives the control id "Action_Level2_HighPriority".
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public ActionNode.ButtonVariantEnum Variant
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<ActionNode.ButtonVariantEnum>("Variant");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Variant", (object)value);
			}
		}

		/// <summary>
		/// Copied onto cloned button templates and passed to toolbar and custom actions. It is not
		/// written onto cloned image templates.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[DefaultValue(ImagePositionEnum.AboveText)]
		[NodePropertyDefinition]
		public ImagePositionEnum ImagePosition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<ImagePositionEnum>("ImagePosition");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ImagePosition", (object)value);
			}
		}

		/// <summary>
		/// Visible for custom buttons and for toolbar actions. It is passed to
		/// SDLayoutHelper.Action only, so cloned template buttons ignore it.
		/// </summary>
		[Category("Appearance")]
		[BaseClassType(ObjectDesigner.Types.Options.BaseClassTypesEnum.SDActionClass)]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[NodePropertyDefinition]
		public ClassType Class
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<ClassType>("Class");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Class", value);
			}
		}

		/// <summary>
		/// For a custom button this value is also the estimated width, in dip: a Width of 120 gives
		/// "120dip".
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue(0)]
		public int Width
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<int>("Width");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Width", (object)value);
			}
		}

		/// <summary>
		/// Used only when SDLayoutHelper.Action builds the markup (custom and toolbar actions).
		/// Height estimates come from the template, not from this value.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(0)]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public int Height
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<int>("Height");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Height", (object)value);
			}
		}

		/// <summary>
		/// Like Width and Height, it reaches the output only through SDLayoutHelper.Action.
		/// </summary>
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("InvisibleMode", (object)value);
			}
		}

		/// <summary>
		/// Visible only for toolbar actions and passed to BeginActionBarItem when the action bar
		/// item is opened.
		/// </summary>
		[Category("Toolbar properties")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(ToolbarActionPriority.Normal)]
		[NodePropertyDefinition]
		public ToolbarActionPriority Priority
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<ToolbarActionPriority>("Priority");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Priority", (object)value);
			}
		}

		/// <summary>
		/// Always true, whatever the parent or the property values are.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Only Variant, Type and ButtonType get computed defaults here. Any other property name
		/// leaves value null and falls through to the base resolver, as does a null result from a
		/// helper.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Variant")
			{
				value = this.GetVariantDefaultValue();
			}
			else if (propertyName == "Type")
			{
				value = this.GetTypeDefaultValue();
			}
			else if (propertyName != "ButtonType")
			{
				value = null;
			}
			else
			{
				value = this.GetButtonTypeDefaultValue();
			}
			if (value != null)
			{
				return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Finds the LayoutDefinitionActionsNode under the enclosing LayoutContentNode whose
		/// InternalName equals the parent's LayoutSlotName, and returns that slot's DefaultType. It
		/// returns Button when the parent is not an ActionsNode, has no slot name, or no definition
		/// matches.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetTypeDefaultValue()
		{
			ActionsNode parent = this.Parent as ActionsNode;
			if (parent == null || string.IsNullOrEmpty(parent.LayoutSlotName))
			{
				return ActionTypeEnum.Button;
			}
			// If several definitions share the slot name, FirstOrDefault takes the first. This
			// line expects an ActionsNode with a slot name to sit below a LayoutContentNode,
			// because the result of GetParent is used directly.
			LayoutDefinitionActionsNode firstOrDefault = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault<LayoutDefinitionActionsNode>((LayoutDefinitionActionsNode acts) => acts.InternalName == parent.LayoutSlotName);
			if (firstOrDefault == null)
			{
				return ActionTypeEnum.Button;
			}
			return firstOrDefault.DefaultType;
		}

		/// <summary>
		/// Uses the same slot lookup as GetTypeDefaultValue but returns the slot's
		/// DefaultButtonType, falling back to Level2.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetButtonTypeDefaultValue()
		{
			ActionsNode parent = this.Parent as ActionsNode;
			if (parent == null || string.IsNullOrEmpty(parent.LayoutSlotName))
			{
				return ActionNode.ButtonTypeEnum.Level2;
			}
			LayoutDefinitionActionsNode firstOrDefault = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault<LayoutDefinitionActionsNode>((LayoutDefinitionActionsNode acts) => acts.InternalName == parent.LayoutSlotName);
			if (firstOrDefault == null)
			{
				return ActionNode.ButtonTypeEnum.Level2;
			}
			return firstOrDefault.DefaultButtonType;
		}

		/// <summary>
		/// Uses the same slot lookup again, this time for DefaultVariant, falling back to
		/// HighPriority.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetVariantDefaultValue()
		{
			ActionsNode parent = this.Parent as ActionsNode;
			if (parent == null || string.IsNullOrEmpty(parent.LayoutSlotName))
			{
				return ActionNode.ButtonVariantEnum.HighPriority;
			}
			LayoutDefinitionActionsNode firstOrDefault = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault<LayoutDefinitionActionsNode>((LayoutDefinitionActionsNode acts) => acts.InternalName == parent.LayoutSlotName);
			if (firstOrDefault == null)
			{
				return ActionNode.ButtonVariantEnum.HighPriority;
			}
			return firstOrDefault.DefaultVariant;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Visibility depends on Type, ButtonType and whether the parent renders as a toolbar.
			// Names not listed here are always visible.
			switch (propertyName)
			{
				case "Variant":
				case "ButtonType":
					// A Button outside a toolbar shows both Variant and ButtonType. An Image
					// action, or any action inside a toolbar, hides them.
					return !this.IsIncludedInToolbar() && this.Type == ActionTypeEnum.Button;
				case "Class":
					// A custom button shows Class whatever the toolbar state is. Otherwise Class
					// is shown only inside a toolbar.
					if (this.Type == ActionTypeEnum.Button && this.ButtonType == ActionNode.ButtonTypeEnum.Custom)
					{
						return true;
					}
					return this.IsIncludedInToolbar();
				case "Width":
				case "Height":
				case "InvisibleMode":
					// Explicit sizing and invisible mode apply only to custom buttons that are not
					// in a toolbar.
					return this.Type == ActionTypeEnum.Button && this.ButtonType == ActionNode.ButtonTypeEnum.Custom && !this.IsIncludedInToolbar();
				case "Priority":
					return this.IsIncludedInToolbar();
				case "Image":
				case "DisabledImage":
				case "ImagePosition":
					// Image settings are shown only for Image actions outside a toolbar, even
					// though toolbar and button markup also receive Image and DisabledImage.
					return !this.IsIncludedInToolbar() && this.Type == ActionTypeEnum.Image;
				case "Type":
					return !this.IsIncludedInToolbar();
				case "NoSkip":
					// Visible only when the action is not under an ActionsNode.
					return !(this.Parent is ActionsNode);
				default:
					return true;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetButtonActionLayoutObjectControlId()
		{
			// Builds the template id from the enum names, for example "Action_Level3_LowPriority"
			// if those members are set. It must match a controlName attribute in the layout
			// definition.
			return "Action_" + this.ButtonType.ToString() + "_" + this.Variant.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Any Render value other than the enum default takes the toolbar path.
			// IsIncludedInToolbar tests for Toolbar specifically.
			ActionsNode parent = this.Parent as ActionsNode;
			if (parent != null && parent.Render != default(ActionsNode.ActionsRender_Enum))
			{
				return this.GetLayoutForToolbarAction(layoutRoot);
			}
			switch (this.Type)
			{
				case ActionTypeEnum.Button:
					// Returning null means this action produces no markup. GetEstimatedHeight
					// applies the same condition and reports 0, so layout and size estimates stay
					// consistent.
					if (!this.FormDesignerPart.GetSettingsProperties<global::Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings.SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout && this.ButtonType == ActionNode.ButtonTypeEnum.Level1)
					{
						return null;
					}
					return this.GetLayoutForButtonAction(layoutRoot);
				case ActionTypeEnum.Image:
					return this.GetLayoutForImageAction(layoutRoot);
				default:
					// Any Type other than Button or Image is reported with the node's Name.
					throw new SDPanelDesignerException(string.Format(global::LanviRa.Resources.Messages.UnsupportedTypeAction, this.Name));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			// Wraps exactly one Action element in a begin/end action bar item pair. Here the
			// caption goes through GetCaption, so Android capitalisation applies.
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
			stringBuilder.Append(SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height, this.GetCaption(layoutRoot), true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class));
			stringBuilder.Append(SDLayoutHelper.EndActionBarItem());
			return stringBuilder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// This XPath searches the whole layoutRoot document and takes the first action element
			// whose controlName is "Action_Image".
			XmlNode xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			if (xmlNode != null)
			{
				// XmlNode.Clone makes a deep copy, so the template inside layoutRoot stays
				// untouched and can serve later actions.
				xmlNode = xmlNode.Clone();
				SDLayoutHelper.SetProperty(xmlNode, "controlName", this.GetControlNameFromId("Action"));
				// Image actions always get an empty caption, whatever Caption is set to.
				SDLayoutHelper.SetProperty(xmlNode, "caption", string.Empty);
				SDLayoutHelper.SetProperty(xmlNode, "onClickEvent", this.GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(xmlNode, "image", this.Image);
				SDLayoutHelper.SetProperty(xmlNode, "enabled", true);
				SDLayoutHelper.SetProperty(xmlNode, "disabledImage", this.DisabledImage);
				return xmlNode.OuterXml;
			}
			// No image template was found. The message is formatted with ButtonType and Variant.
			throw new SDPanelDesignerException(string.Format(global::LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			XmlNode xmlNode;
			// Level1 to Level3 are cloned from a template that must exist in layoutRoot, otherwise
			// an exception is thrown. Custom buttons need no template.
			switch (this.ButtonType)
			{
				case ActionNode.ButtonTypeEnum.Level1:
				case ActionNode.ButtonTypeEnum.Level2:
				case ActionNode.ButtonTypeEnum.Level3:
					xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
					if (xmlNode != null)
					{
						xmlNode = xmlNode.Clone();
						// Each attribute below overwrites the template's value on the clone. The
						// template's other attributes, such as width and height, are kept
						// unchanged.
						SDLayoutHelper.SetProperty(xmlNode, "controlName", this.GetControlNameFromId("Action"));
						SDLayoutHelper.SetProperty(xmlNode, "caption", this.GetCaption(layoutRoot));
						SDLayoutHelper.SetProperty(xmlNode, "onClickEvent", this.GetEventNameFromId("Event"));
						SDLayoutHelper.SetProperty(xmlNode, "image", this.Image);
						SDLayoutHelper.SetProperty(xmlNode, "enabled", true);
						SDLayoutHelper.SetProperty(xmlNode, "disabledImage", this.DisabledImage);
						SDLayoutHelper.SetProperty(xmlNode, "imagePosition", this.ImagePosition);
						return xmlNode.OuterXml;
					}
					throw new SDPanelDesignerException(string.Format(global::LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
				case ActionNode.ButtonTypeEnum.Custom:
					// Uses Caption as stored, without GetCaption, so Android capitalisation is not
					// applied to custom buttons.
					return SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height, this.Caption, true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class);
				default:
					throw new SDPanelDesignerException(string.Format(global::LanviRa.Resources.Messages.UnsupportedButtonTypeAction, this.Name));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetCaption(XmlNode layoutRoot)
		{
			global::Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings.SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<global::Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings.SDPanelDesignerSettings>();
			// Upper-casing happens only when both conditions hold: the layout's operating system
			// is Android and the designer setting is on. ToUpper uses the current culture.
			if ((SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android) && settings.CapitalizeAndroidActionDescriptions)
			{
				return this.Caption.ToUpper();
			}
			return this.Caption;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			// Toolbar-rendered actions report 0 because they are not measured here.
			ActionsNode parent = this.Parent as ActionsNode;
			if (parent != null && parent.Render != default(ActionsNode.ActionsRender_Enum))
			{
				return 0;
			}
			ActionTypeEnum type = this.Type;
			XmlNode xmlNode;
			if (type == ActionTypeEnum.Image)
			{
				xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			}
			else
			{
				// Types other than Button or Image report 0. So do Level1 buttons when the
				// settings leave them out of the layout, matching the null that GetLayout returns
				// for them.
				if ((type != ActionTypeEnum.Button) || (!this.FormDesignerPart.GetSettingsProperties<global::Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings.SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout && this.ButtonType == ActionNode.ButtonTypeEnum.Level1))
				{
					return 0;
				}
				// Custom buttons also go through this lookup, with the id "Action_Custom_"
				// followed by the Variant name.
				xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
			}
			if (xmlNode == null)
			{
				return 0;
			}
			XmlAttribute heightAttribute = xmlNode.Attributes["height"];
			if (heightAttribute == null)
			{
				return 0;
			}
			// With height="48" on the template this returns 48. A value that is not an integer
			// makes int.Parse throw a FormatException.
			return int.Parse(heightAttribute.Value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsIncludedInToolbar()
		{
			// True only when the parent is an ActionsNode whose Render is exactly Toolbar.
			return this.Parent is ActionsNode && (this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			XmlNode xmlNode;
			// Unlike GetEstimatedHeight, this does not check the parent's Render mode, and a
			// Level1 button is still measured from its template.
			switch (this.Type)
			{
				case ActionTypeEnum.Button:
					if (this.ButtonType == ActionNode.ButtonTypeEnum.Custom)
					{
						// Custom widths carry the "dip" unit. Widths read from templates are
						// returned as bare numbers.
						return string.Format("{0}dip", this.Width);
					}
					xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
					break;
				case ActionTypeEnum.Image:
					xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
					break;
				default:
					return null;
			}
			if (xmlNode == null)
			{
				return null;
			}
			XmlAttribute xmlAttribute = xmlNode.Attributes["width"];
			int num;
			// TryParse means a width that is missing, not numeric or zero gives null instead of
			// throwing. A template width of "96" returns "96".
			if ((xmlAttribute == null) || (xmlAttribute.Value == null) || !int.TryParse(xmlAttribute.Value, out num) || (num == 0))
			{
				return null;
			}
			return num.ToString();
		}
	}
}
