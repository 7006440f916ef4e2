/*
 * Represents one action in a panel designer and turns it into layout markup. Its settings are read
 * from and written to the node's property bag by name. When the parent is an ActionsNode with a
 * layout slot, the defaults for Type, ButtonType and Variant come from the matching slot
 * definition. IsVisibleProperty decides which settings the designer shows, based on Type,
 * ButtonType and whether the parent renders as a toolbar. GetLayout and the estimate methods share
 * one routing rule. They either build a toolbar item, or copy a template action element from
 * layoutRoot whose controlName is derived from Type, ButtonType and Variant.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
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
using System.Linq;
using System.Text;
using System.Xml;
using LanviRa.Resources;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed action
		/// still shows a caption.
		/// </summary>
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (string.IsNullOrEmpty((string)this.InternalName))
				{
					return (string)base.InternalCaption;
				}
				return (string)this.InternalName;
			}
		}

		/// <summary>
		/// Has no DefaultValue attribute; its default is computed in GetDefaultValue from the
		/// parent's layout slot, falling back to Button.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<ActionTypeEnum>("Type");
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
		[DefaultValue(false)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<bool>("NoSkip");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("NoSkip", value);
			}
		}

		/// <summary>
		/// IsVisibleProperty has no case for Region, so the designer always shows it.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		[DefaultValue(Region_Enum.Left)]
		public Region_Enum Region
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<Region_Enum>("Region");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Region", value);
			}
		}

		/// <summary>
		/// Selects the template: Level1 to Level3 are copied from layoutRoot, while Custom is built
		/// from Width, Height, Class and InvisibleMode.
		/// </summary>
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition]
		public ButtonTypeEnum ButtonType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<ButtonTypeEnum>("ButtonType");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ButtonType", value);
			}
		}

		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ButtonVariantEnum Variant
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<ButtonVariantEnum>("Variant");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Variant", value);
			}
		}

		/// <summary>
		/// Shown only for Image actions outside a toolbar, yet GetLayoutForButtonAction also writes
		/// it into Level1 to Level3 button templates.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[DefaultValue(ImagePositionEnum.AboveText)]
		[NodePropertyDefinition]
		public ImagePositionEnum ImagePosition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<ImagePositionEnum>("ImagePosition");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ImagePosition", value);
			}
		}

		/// <summary>
		/// Shown for Custom buttons and for toolbar actions; the default is supplied by
		/// ControlClassDefaultResolver.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[DefaultValue("")]
		[BaseClassType(BaseClassTypesEnum.Control)]
		[NodePropertyDefinition]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		public ClassType Class
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<ClassType>("Class");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Class", value);
			}
		}

		/// <summary>
		/// Used in layout for Custom buttons and toolbar items; GetEstimatedWidth turns 120 into
		/// "120dip".
		/// </summary>
		[DefaultValue(0)]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public int Width
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<int>("Width");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Width", value);
			}
		}

		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(0)]
		[NodePropertyDefinition]
		public int Height
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<int>("Height");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Height", value);
			}
		}

		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("InvisibleMode", value);
			}
		}

		/// <summary>
		/// Passed to BeginActionBarItem; shown only when the parent renders as a toolbar.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Toolbar properties")]
		[NodePropertyDefinition]
		[DefaultValue(ToolbarActionPriority.Normal)]
		public ToolbarActionPriority Priority
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<ToolbarActionPriority>("Priority");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Priority", value);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Handles Type, ButtonType and Variant itself. Each helper returns a boxed enum and never
		/// null, so for these three names the base is never consulted. Every other name falls
		/// through to the base implementation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// An out parameter must be assigned before returning; null here means this method
			// handled no property.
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
			if (value != null)
			{
				return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Resolves the default in steps. A parent that is not an ActionsNode, or one with an empty
		/// LayoutSlotName, yields Button. Otherwise it looks among the layout definition UI
		/// elements of the enclosing LayoutContentNode for a LayoutDefinitionActionsNode with that
		/// name. The first match supplies DefaultType, and no match also yields Button.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetTypeDefaultValue()
		{
			if (!(this.Parent is ActionsNode))
			{
				return ActionTypeEnum.Button;
			}
			ActionsNode parent = this.Parent as ActionsNode;
			if (string.IsNullOrEmpty((string)parent.LayoutSlotName))
			{
				return ActionTypeEnum.Button;
			}
			// Matches names with string ==, which is ordinal and case-sensitive, so slot "Top"
			// does not match a definition named "top".
			LayoutDefinitionActionsNode layoutDefinitionActionsNode = ((BaseDesignerNode)parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => (string)acts.InternalName == (string)parent.LayoutSlotName);
			if (layoutDefinitionActionsNode == null)
			{
				return ActionTypeEnum.Button;
			}
			return layoutDefinitionActionsNode.DefaultType;
		}

		/// <summary>
		/// Uses the same lookup chain as GetTypeDefaultValue but reads DefaultButtonType, with
		/// Level2 as every fallback.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetButtonTypeDefaultValue()
		{
			if (!(this.Parent is ActionsNode))
			{
				return ButtonTypeEnum.Level2;
			}
			ActionsNode parent = this.Parent as ActionsNode;
			if (string.IsNullOrEmpty((string)parent.LayoutSlotName))
			{
				return ButtonTypeEnum.Level2;
			}
			LayoutDefinitionActionsNode layoutDefinitionActionsNode = ((BaseDesignerNode)parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => (string)acts.InternalName == (string)parent.LayoutSlotName);
			if (layoutDefinitionActionsNode == null)
			{
				return ButtonTypeEnum.Level2;
			}
			return layoutDefinitionActionsNode.DefaultButtonType;
		}

		/// <summary>
		/// Uses the same lookup chain again, reading DefaultVariant, with HighPriority as every
		/// fallback.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetVariantDefaultValue()
		{
			if (!(this.Parent is ActionsNode))
			{
				return ButtonVariantEnum.HighPriority;
			}
			ActionsNode parent = this.Parent as ActionsNode;
			if (string.IsNullOrEmpty((string)parent.LayoutSlotName))
			{
				return ButtonVariantEnum.HighPriority;
			}
			LayoutDefinitionActionsNode layoutDefinitionActionsNode = ((BaseDesignerNode)parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => (string)acts.InternalName == (string)parent.LayoutSlotName);
			if (layoutDefinitionActionsNode == null)
			{
				return ButtonVariantEnum.HighPriority;
			}
			return layoutDefinitionActionsNode.DefaultVariant;
		}

		/// <summary>
		/// For example, a Custom Button outside a toolbar shows Type, ButtonType, Variant, Class,
		/// Width, Height and InvisibleMode, and hides the image settings and Priority. Inside a
		/// toolbar, only Class and Priority remain among the cases handled here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
			case "NoSkip":
				return !(this.Parent is ActionsNode);
			case "Type":
				return !this.IsIncludedInToolbar();
			case "ButtonType":
			case "Variant":
				if (this.IsIncludedInToolbar())
				{
					return false;
				}
				return this.Type == ActionTypeEnum.Button;
			case "Image":
			case "DisabledImage":
			case "ImagePosition":
				if (this.IsIncludedInToolbar())
				{
					return false;
				}
				return this.Type == ActionTypeEnum.Image;
			case "Class":
				// A Custom button always shows Class, and a toolbar action shows it whatever its
				// Type.
				if (this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom)
				{
					return true;
				}
				return this.IsIncludedInToolbar();
			case "Width":
			case "Height":
			case "InvisibleMode":
				if (this.Type != ActionTypeEnum.Button || this.ButtonType != ButtonTypeEnum.Custom)
				{
					return false;
				}
				return !this.IsIncludedInToolbar();
			case "Priority":
				return this.IsIncludedInToolbar();
			}
			// Any name not listed above, Region included, stays visible.
			return true;
		}

		/// <summary>
		/// ButtonType Level2 with Variant HighPriority gives "Action_Level2_HighPriority", which
		/// must equal a controlName attribute in layoutRoot.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetButtonActionLayoutObjectControlId()
		{
			return "Action_" + this.ButtonType.ToString() + "_" + this.Variant.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}

		/// <summary>
		/// Routes the action to one builder. An ActionsNode parent whose Render is anything other
		/// than AboveControls produces a toolbar item. Otherwise Type decides. A Level1 button
		/// returns null when GenerateLevel1ActionsInLayout is off, so callers must accept null. Any
		/// Type other than Button or Image throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			ActionsNode actionsNode = this.Parent as ActionsNode;
			if (actionsNode != null && actionsNode.Render != ActionsNode.ActionsRender_Enum.AboveControls)
			{
				return this.GetLayoutForToolbarAction(layoutRoot);
			}
			ActionTypeEnum actionTypeEnum = this.Type;
			if (actionTypeEnum == ActionTypeEnum.Button)
			{
				if (!base.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout && this.ButtonType == ButtonTypeEnum.Level1)
				{
					return null;
				}
				return this.GetLayoutForButtonAction(layoutRoot);
			}
			if (actionTypeEnum == ActionTypeEnum.Image)
			{
				return this.GetLayoutForImageAction(layoutRoot);
			}
			throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, this.Name));
		}

		/// <summary>
		/// Wraps a single Action between begin and end action-bar markup. It passes Width, Height,
		/// Class and the image settings whatever the Type, and takes the caption from GetCaption so
		/// the Android capitalization applies.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
			stringBuilder.Append(SDLayoutHelper.Action(base.GetControlNameFromId("Action"), base.GetEventNameFromId("Event"), this.Width, this.Height, this.GetCaption(layoutRoot), true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class));
			stringBuilder.Append(SDLayoutHelper.EndActionBarItem());
			return stringBuilder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// The XPath searches the whole document and takes the first action element with a
			// matching controlName.
			XmlNode node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			if (node == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
			}
			// Works on a copy so the template in layoutRoot stays unchanged and can be reused by
			// other actions.
			node = node.Clone();
			SDLayoutHelper.SetProperty(node, "controlName", base.GetControlNameFromId("Action"));
			// Image actions get an empty caption, so only the image is shown.
			SDLayoutHelper.SetProperty(node, "caption", string.Empty);
			SDLayoutHelper.SetProperty(node, "onClickEvent", base.GetEventNameFromId("Event"));
			SDLayoutHelper.SetProperty(node, "image", this.Image);
			SDLayoutHelper.SetProperty(node, "enabled", true);
			SDLayoutHelper.SetProperty(node, "disabledImage", this.DisabledImage);
			return node.OuterXml;
		}

		/// <summary>
		/// Level1 to Level3 are copied from a template and overwritten with this action's names,
		/// caption and images. Custom is built directly from the node's properties. Any other
		/// ButtonType throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			ButtonTypeEnum buttonType = this.ButtonType;
			if (buttonType == ButtonTypeEnum.Level1 || buttonType == ButtonTypeEnum.Level2 || buttonType == ButtonTypeEnum.Level3)
			{
				XmlNode xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
				if (xmlNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
				}
				xmlNode = xmlNode.Clone();
				SDLayoutHelper.SetProperty(xmlNode, "controlName", base.GetControlNameFromId("Action"));
				SDLayoutHelper.SetProperty(xmlNode, "caption", this.GetCaption(layoutRoot));
				SDLayoutHelper.SetProperty(xmlNode, "onClickEvent", base.GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(xmlNode, "image", this.Image);
				SDLayoutHelper.SetProperty(xmlNode, "enabled", true);
				SDLayoutHelper.SetProperty(xmlNode, "disabledImage", this.DisabledImage);
				SDLayoutHelper.SetProperty(xmlNode, "imagePosition", this.ImagePosition);
				return xmlNode.OuterXml;
			}
			if (buttonType != ButtonTypeEnum.Custom)
			{
				throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, this.Name));
			}
			// Uses Caption directly, so the Android capitalization in GetCaption does not reach
			// Custom buttons.
			return SDLayoutHelper.Action(base.GetControlNameFromId("Action"), base.GetEventNameFromId("Event"), this.Width, this.Height, this.Caption, true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class);
		}

		/// <summary>
		/// Upper-cases the caption only when the layout's operating system is Android and
		/// CapitalizeAndroidActionDescriptions is on, turning "Save" into "SAVE". ToUpper follows
		/// the current culture.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetCaption(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings sdpanelDesignerSettings = base.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, base.FormDesignerPart.Model) == SDOSEnum.Android && sdpanelDesignerSettings.CapitalizeAndroidActionDescriptions)
			{
				return this.Caption.ToUpper();
			}
			return this.Caption;
		}

		/// <summary>
		/// Follows the same routing as GetLayout. A toolbar-rendered action, a skipped Level1
		/// button, a missing template or a missing height attribute all give 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode actionsNode = this.Parent as ActionsNode;
			if (actionsNode != null && actionsNode.Render != ActionsNode.ActionsRender_Enum.AboveControls)
			{
				return 0;
			}
			XmlNode xmlNode = null;
			ActionTypeEnum b = this.Type;
			if (b == ActionTypeEnum.Button)
			{
				if (base.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || this.ButtonType != ButtonTypeEnum.Level1)
				{
					xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
				}
			}
			else if (b == ActionTypeEnum.Image)
			{
				xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			}
			if (xmlNode != null)
			{
				XmlAttribute xmlAttribute = xmlNode.Attributes["height"];
				if (xmlAttribute != null)
				{
					// int.Parse throws FormatException on a non-numeric height; height="40" yields
					// 40.
					return int.Parse(xmlAttribute.Value);
				}
			}
			return 0;
		}

		/// <summary>
		/// True only for Render == Toolbar. Render values other than AboveControls and Toolbar
		/// still go to GetLayoutForToolbarAction, but they count as not in a toolbar for
		/// visibility.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsIncludedInToolbar()
		{
			return this.Parent is ActionsNode && (this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}

		/// <summary>
		/// A Custom button returns its own Width with a "dip" suffix, so 0 gives "0dip". Other
		/// buttons and image actions return the template's width as a bare number string. Unlike
		/// GetEstimatedHeight, Level1 buttons are not skipped here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			if (this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom)
			{
				return string.Format("{0}dip", this.Width);
			}
			XmlAttribute xmlAttribute = null;
			if (this.Type == ActionTypeEnum.Button)
			{
				XmlNode xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
				if (xmlNode != null)
				{
					xmlAttribute = xmlNode.Attributes["width"];
				}
			}
			else if (this.Type == ActionTypeEnum.Image)
			{
				XmlNode xmlNode2 = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
				if (xmlNode2 != null)
				{
					xmlAttribute = xmlNode2.Attributes["width"];
				}
			}
			int width;
			// A missing, non-numeric or zero width yields null, so width="0" and an absent
			// attribute are treated alike.
			if (xmlAttribute != null && xmlAttribute.Value != null && int.TryParse(xmlAttribute.Value, out width) && width != 0)
			{
				return width.ToString();
			}
			return null;
		}
	}
}
