/*
 * Holds the designer properties of an action node, works out their defaults and visibility from
 * the node's parent, and turns the action into layout XML. Defaults for Type, ButtonType and
 * Variant come from the layout definition slot named by a parent ActionsNode, with fixed values
 * when there is no such slot. GetLayout picks one of three renderings: a toolbar item when the
 * parent ActionsNode renders as a toolbar, a button, or an image. Non-custom buttons and images
 * are built by cloning a template action element that is found in layoutRoot by control id. The
 * estimated height and width methods read the same template elements and attributes.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "Action", InternalNameDescription = "ActionName", InternalNameVisible = true, CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		/// <summary>
		/// Uses InternalName when it is set and falls back to the base caption only when
		/// InternalName is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.InternalName))
				{
					return base.InternalCaption;
				}
				return InternalName;
			}
		}

		/// <summary>
		/// IsVisibleProperty hides Type whenever the action sits in a toolbar, and
		/// GetTypeDefaultValue supplies the value when it is not set.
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
		[DefaultValue(false)]
		[NodePropertyDefinition]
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

		[DefaultValue(Region_Enum.Left)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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
		/// Level1 buttons are left out of the layout unless GenerateLevel1ActionsInLayout is on.
		/// Custom buttons are built from Width, Height and Class instead of a layout template.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public ActionNode.ButtonTypeEnum ButtonType
		{
			get
			{
				return GetPropertyValue<ActionNode.ButtonTypeEnum>("ButtonType");
			}
			set
			{
				SetPropertyValue("ButtonType", value);
			}
		}

		/// <summary>
		/// Joined with ButtonType to form the template control id. For example, Level2 with
		/// HighPriority looks for controlName "Action_Level2_HighPriority".
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ActionNode.ButtonVariantEnum Variant
		{
			get
			{
				return GetPropertyValue<ActionNode.ButtonVariantEnum>("Variant");
			}
			set
			{
				SetPropertyValue("Variant", value);
			}
		}

		/// <summary>
		/// Copied onto button templates and toolbar items, but not onto image templates.
		/// </summary>
		[DefaultValue(ImagePositionEnum.AboveText)]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition]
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
		/// Shown for custom buttons and for any action inside a toolbar. It is passed on only where
		/// SDLayoutHelper.Action builds the markup.
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue("")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[BaseClassType(BaseClassTypesEnum.SELDAZOWebControl_ThemeClass)]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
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
		/// Zero by default. GetEstimatedWidth reports it with a "dip" suffix for custom buttons, so
		/// 120 becomes "120dip".
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(0)]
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

		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[NodePropertyDefinition]
		[DefaultValue(0)]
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

		/// <summary>
		/// Used only when SDLayoutHelper.Action builds the markup, that is for custom buttons and
		/// toolbar items.
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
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
		/// Shown only inside a toolbar, where it opens the action bar item.
		/// </summary>
		[Category("Toolbar properties")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(ToolbarActionPriority.Normal)]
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

		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Every action node counts as included, whatever its properties are.
		/// </summary>
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Only Type, ButtonType and Variant are computed here. For any other name, value stays
		/// null and the base class decides.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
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
			}
			if (value != null)
			{
				return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Finds the first LayoutDefinitionActionsNode, under the enclosing LayoutContentNode,
		/// whose InternalName equals the parent's LayoutSlotName. It falls back to Button when
		/// there is no ActionsNode parent, the slot name is empty, or no slot matches. The next two
		/// methods repeat the same lookup.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			var parent = Parent as ActionsNode;
			if (parent != null && !string.IsNullOrEmpty(parent.LayoutSlotName))
			{
				var layoutDef = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
				if (layoutDef != null)
				{
					return layoutDef.DefaultType;
				}
			}
			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Same slot lookup as GetTypeDefaultValue, with Level2 as the fallback.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			var parent = Parent as ActionsNode;
			if (parent != null && !string.IsNullOrEmpty(parent.LayoutSlotName))
			{
				var layoutDef = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
				if (layoutDef != null)
				{
					return layoutDef.DefaultButtonType;
				}
			}
			return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Same slot lookup, with HighPriority as the fallback.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			var parent = Parent as ActionsNode;
			if (parent != null && !string.IsNullOrEmpty(parent.LayoutSlotName))
			{
				var layoutDef = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
				if (layoutDef != null)
				{
					return layoutDef.DefaultVariant;
				}
			}
			return ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// Inside a toolbar, the image properties, Priority and Class are shown, while Type,
		/// ButtonType, Variant and the size properties are hidden. Outside a toolbar, the result
		/// depends on Type and ButtonType. Names not listed are always visible.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Image":
				case "DisabledImage":
				case "ImagePosition":
					if (IsIncludedInToolbar())
					{
						return true;
					}
					return Type == ActionTypeEnum.Image;
				case "Type":
					return !IsIncludedInToolbar();
				case "ButtonType":
				case "Variant":
					if (IsIncludedInToolbar())
					{
						return false;
					}
					return Type == ActionTypeEnum.Button;
				case "InvisibleMode":
				case "Height":
				case "Width":
					// Width, Height and InvisibleMode need all three conditions: a Button type, a
					// Custom button type, and no toolbar. For example, a Level2 button hides all
					// three.
					if (Type != ActionTypeEnum.Button)
					{
						return false;
					}
					if (ButtonType != ActionNode.ButtonTypeEnum.Custom)
					{
						return false;
					}
					return !IsIncludedInToolbar();
				case "Priority":
					return IsIncludedInToolbar();
				case "Class":
					// A custom button shows Class whether or not it is in a toolbar. Every other
					// case shows it only inside a toolbar.
					if (Type != ActionTypeEnum.Button)
					{
						return IsIncludedInToolbar();
					}
					if (ButtonType == ActionNode.ButtonTypeEnum.Custom)
					{
						return true;
					}
					return IsIncludedInToolbar();
				case "NoSkip":
					return !(Parent is ActionsNode);
			}
			return true;
		}

		/// <summary>
		/// Builds the id of a template action element in layoutRoot. For example, Level3 with
		/// HighPriority gives "Action_Level3_HighPriority".
		/// </summary>
		private string GetButtonActionLayoutObjectControlId()
		{
			return "Action_" + ButtonType.ToString() + "_" + Variant.ToString();
		}

		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}

		/// <summary>
		/// The toolbar check comes first, so Type is ignored for toolbar actions. A null result
		/// means a suppressed Level1 button produces no markup. Types other than Button and Image
		/// throw.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			ActionsNode actionsNode = this.Parent as ActionsNode;
			if (actionsNode != null && actionsNode.Render == ActionsNode.ActionsRender_Enum.Toolbar)
			{
				return this.GetLayoutForToolbarAction(layoutRoot);
			}
			ActionTypeEnum type = this.Type;
			if (type == ActionTypeEnum.Button)
			{
				if (!((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout && this.ButtonType == ActionNode.ButtonTypeEnum.Level1)
				{
					return null;
				}
				return this.GetLayoutForButtonAction(layoutRoot);
			}
			if (type == ActionTypeEnum.Image)
			{
				return this.GetLayoutForImageAction(layoutRoot);
			}
			throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, InternalName));
		}

		/// <summary>
		/// Wraps the SDLayoutHelper.Action markup between the begin and end action bar item
		/// markers. It goes through GetCaption, so Android capitalization applies.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
			stringBuilder.Append(SDLayoutHelper.Action(base.GetControlNameFromId("Action"), base.GetEventNameFromId("Event"), this.Width, this.Height, this.GetCaption(layoutRoot), true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class));
			stringBuilder.Append(SDLayoutHelper.EndActionBarItem());
			return stringBuilder.ToString();
		}

		/// <summary>
		/// The template is cloned so layoutRoot stays unchanged for later actions. Images get an
		/// empty caption and no imagePosition. The error message is formatted with ButtonType and
		/// Variant even though the template id does not use them.
		/// </summary>
		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			XmlNode xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			if (xmlNode != null)
			{
				xmlNode = xmlNode.Clone();
				SDLayoutHelper.SetProperty(xmlNode, "controlName", base.GetControlNameFromId("Action"));
				SDLayoutHelper.SetProperty(xmlNode, "caption", string.Empty);
				SDLayoutHelper.SetProperty(xmlNode, "onClickEvent", base.GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(xmlNode, "image", this.Image);
				SDLayoutHelper.SetProperty(xmlNode, "enabled", true);
				SDLayoutHelper.SetProperty(xmlNode, "disabledImage", this.DisabledImage);
				return xmlNode.OuterXml;
			}
			throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
		}

		/// <summary>
		/// Level1 to Level3 fall through to the template lookup. Custom is built directly from the
		/// raw Caption, which skips GetCaption's Android uppercasing. Any other value throws.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			ActionNode.ButtonTypeEnum buttonType = this.ButtonType;
			switch (buttonType)
			{
				case ActionNode.ButtonTypeEnum.Level1:
				case ActionNode.ButtonTypeEnum.Level2:
				case ActionNode.ButtonTypeEnum.Level3:
					break;
				case ActionNode.ButtonTypeEnum.Custom:
					return SDLayoutHelper.Action(base.GetControlNameFromId("Action"), base.GetEventNameFromId("Event"), this.Width, this.Height, this.Caption, true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class);
				default:
					throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, InternalName));
			}
			XmlNode xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
			if (xmlNode != null)
			{
				// Each action edits its own copy, so the same template can serve several actions.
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
			throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
		}

		/// <summary>
		/// Uppercases the caption only when the layout's operating system is Android and
		/// CapitalizeAndroidActionDescriptions is on. For example, "Save" becomes "SAVE".
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings sDPanelDesignerSettings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
			if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, ((FormDesignerPart)FormDesignerPart).Model) == SDOSEnum.Android)
			{
				if (sDPanelDesignerSettings.CapitalizeAndroidActionDescriptions)
				{
					return Caption.ToUpperInvariant();
				}
			}
			return this.Caption;
		}

		/// <summary>
		/// Returns 0 for toolbar actions, for suppressed Level1 buttons, and when no template or
		/// height attribute is found. Otherwise it returns the template's height. int.Parse throws
		/// if that attribute is not an integer.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode actionsNode = this.Parent as ActionsNode;
			if (actionsNode != null && actionsNode.Render == ActionsNode.ActionsRender_Enum.Toolbar)
			{
				return 0;
			}
			XmlNode xmlNode = null;
			ActionTypeEnum type = this.Type;
			if (type != ActionTypeEnum.Button)
			{
				if (type == ActionTypeEnum.Image)
				{
					xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
				}
			}
			else if (((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || this.ButtonType != ActionNode.ButtonTypeEnum.Level1)
			{
				xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
			}
			XmlAttribute xmlAttribute = null;
			if (xmlNode != null)
			{
				xmlAttribute = xmlNode.Attributes["height"];
			}
			if (xmlAttribute != null)
			{
				return int.Parse(xmlAttribute.Value);
			}
			return 0;
		}

		/// <summary>
		/// True only when the parent is an ActionsNode whose Render is Toolbar.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			if (this.Parent is ActionsNode)
			{
				return (this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar;
			}
			return false;
		}

		/// <summary>
		/// Custom buttons return Width with a "dip" suffix. Otherwise it returns the template's
		/// width, without a unit, only when it parses as a non-zero integer, so width="0" or "abc"
		/// gives null. Toolbar placement is not checked here.
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			if (this.Type == ActionTypeEnum.Button)
			{
				if (this.ButtonType == ActionNode.ButtonTypeEnum.Custom)
				{
					return this.Width.ToString() + "dip";
				}
				XmlNode xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
				int result = 0;
				XmlAttribute xmlAttribute = null;
				if (xmlNode != null)
				{
					xmlAttribute = xmlNode.Attributes["width"];
				}
				if (xmlAttribute != null && xmlAttribute.Value != null && int.TryParse(xmlAttribute.Value, out result) && result != 0)
				{
					return result.ToString();
				}
			}
			if (this.Type == ActionTypeEnum.Image)
			{
				XmlNode xmlNode2 = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
				int result2 = 0;
				XmlAttribute xmlAttribute2 = null;
				if (xmlNode2 != null)
				{
					xmlAttribute2 = xmlNode2.Attributes["width"];
				}
				if (xmlAttribute2 != null && xmlAttribute2.Value != null && int.TryParse(xmlAttribute2.Value, out result2) && result2 != 0)
				{
					return result2.ToString();
				}
			}
			return null;
		}
	}
}
