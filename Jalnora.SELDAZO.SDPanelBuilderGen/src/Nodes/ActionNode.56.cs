/*
 * Represents one action in a panel designer and turns it into layout markup. Its editable
 * properties live in the base node's property bag. Defaults for Type, ButtonType and Variant come
 * from the layout-definition slot named by the parent actions container. IsVisibleProperty hides
 * properties that do not apply to the current type or rendering mode. GetLayout picks a toolbar,
 * button or image path from the parent's Render mode and Type. The button and image paths clone a
 * template action element from the layout XML, and the estimate methods read width and height from
 * that same template.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{

	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = nameof(InternalName))]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ActionNode(BaseDesignerNode parent, global::Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Shows the action's InternalName when it has one, for example "Save"; a null or empty
		/// name falls back to the base caption.
		/// </summary>
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return InternalName;
			}
		}

		/// <summary>
		/// No DefaultValue attribute here: the default is computed by GetDefaultValue through
		/// GetTypeDefaultValue, with Button as the fallback.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ActionTypeEnum>("Type");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Type", value);
			}
		}

		/// <summary>
		/// IsVisibleProperty shows this only when the parent is not an ActionsNode.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<bool>("NoSkip");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("NoSkip", value);
			}
		}

		/// <summary>
		/// IsVisibleProperty has no case for Region, so it falls through to the final return true
		/// and stays visible.
		/// </summary>
		[Category("Layout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		public Region_Enum Region
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<Region_Enum>("Region");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Region", value);
			}
		}

		/// <summary>
		/// Default comes from GetButtonTypeDefaultValue, falling back to Level2. It is visible only
		/// for Button actions outside a toolbar.
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public ActionNode.ButtonTypeEnum ButtonType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ActionNode.ButtonTypeEnum>("ButtonType");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ButtonType", value);
			}
		}

		/// <summary>
		/// Together with ButtonType this picks the layout template, for example Level2 and
		/// HighPriority give "Action_Level2_HighPriority".
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public ActionNode.ButtonVariantEnum Variant
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ActionNode.ButtonVariantEnum>("Variant");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Variant", value);
			}
		}

		/// <summary>
		/// Visible only for Image actions outside a toolbar, but the level-button, custom and
		/// toolbar outputs also pass it on.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[DefaultValue(Helpers.ImagePositionEnum.AboveText)]
		public Helpers.ImagePositionEnum ImagePosition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<Helpers.ImagePositionEnum>("ImagePosition");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ImagePosition", value);
			}
		}

		/// <summary>
		/// Visible for custom buttons, or for any action whose parent renders as a toolbar.
		/// </summary>
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Control)]
		[DefaultValue("")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultResolver(typeof(global::Jalnora.Genexus.Common.Resolvers.ControlClassDefaultResolver))]
		public global::Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Class
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ClassType>("Class");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Class", value);
			}
		}

		/// <summary>
		/// Passed to custom and toolbar markup, and GetEstimatedWidth returns it with a "dip"
		/// suffix for custom buttons.
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue(0)]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public int Width
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<int>("Width");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Width", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(0)]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public int Height
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<int>("Height");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Height", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(Helpers.InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public Helpers.InvisibleModeEnum InvisibleMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<Helpers.InvisibleModeEnum>("InvisibleMode");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("InvisibleMode", value);
			}
		}

		/// <summary>
		/// Visible only inside a toolbar, where it is handed to BeginActionBarItem to open the bar
		/// item.
		/// </summary>
		[Category("Toolbar properties")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Helpers.ToolbarActionPriority.Normal)]
		public Helpers.ToolbarActionPriority Priority
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<Helpers.ToolbarActionPriority>("Priority");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Priority", value);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Only Type, ButtonType and Variant get computed defaults here. A non-null result ends the
		/// lookup with true; any other name, or a null result, is left to the base class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (string.Equals(propertyName, "Type"))
			{
				value = GetTypeDefaultValue();
			}
			else if (string.Equals(propertyName, "ButtonType"))
			{
				value = GetButtonTypeDefaultValue();
			}
			else if (string.Equals(propertyName, "Variant"))
			{
				value = GetVariantDefaultValue();
			}
			if (value != null)
			{
				return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Looks for the first layout-definition actions node whose InternalName equals the
		/// parent's LayoutSlotName and takes its DefaultType. It falls back to Button when the
		/// parent is not an ActionsNode, when the slot name is null or empty, or when nothing
		/// matches.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetTypeDefaultValue()
		{
			if (base.Parent is ActionsNode)
			{
				var actionsNode = base.Parent as ActionsNode;
				if (!string.IsNullOrEmpty(actionsNode.LayoutSlotName))
				{
					// The lookup walks up to the enclosing LayoutContentNode and compares names
					// with an ordinal, case-sensitive string.Equals. The same expression is
					// repeated in the two methods below, so a change must be made in all three.
					var layoutDefinitionActionsNode = actionsNode.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault((LayoutDefinitionActionsNode acts) => string.Equals(acts.InternalName, actionsNode.LayoutSlotName));
					if (layoutDefinitionActionsNode != null)
					{
						return layoutDefinitionActionsNode.DefaultType;
					}
				}
			}
			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Same slot lookup as GetTypeDefaultValue, taking DefaultButtonType and falling back to
		/// Level2.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetButtonTypeDefaultValue()
		{
			if (base.Parent is ActionsNode)
			{
				var actionsNode = base.Parent as ActionsNode;
				if (!string.IsNullOrEmpty(actionsNode.LayoutSlotName))
				{
					var layoutDefinitionActionsNode = actionsNode.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault((LayoutDefinitionActionsNode acts) => string.Equals(acts.InternalName, actionsNode.LayoutSlotName));
					if (layoutDefinitionActionsNode != null)
					{
						return layoutDefinitionActionsNode.DefaultButtonType;
					}
				}
			}
			return ActionNode.ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Same slot lookup again, taking DefaultVariant and falling back to HighPriority.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetVariantDefaultValue()
		{
			if (base.Parent is ActionsNode)
			{
				var actionsNode = base.Parent as ActionsNode;
				if (!string.IsNullOrEmpty(actionsNode.LayoutSlotName))
				{
					var layoutDefinitionActionsNode = actionsNode.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault((LayoutDefinitionActionsNode acts) => string.Equals(acts.InternalName, actionsNode.LayoutSlotName));
					if (layoutDefinitionActionsNode != null)
					{
						return layoutDefinitionActionsNode.DefaultVariant;
					}
				}
			}
			return ActionNode.ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// Each case decides visibility from Type, ButtonType and IsIncludedInToolbar, and unlisted
		/// names are always visible. For example, Width on an inline Button with ButtonType Custom
		/// is visible; inside a toolbar it is hidden.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
			case "NoSkip":
				return !(base.Parent is ActionsNode);
			// Size and invisible-mode settings apply only to custom buttons that are not in a
			// toolbar.
			case "Width":
			case "Height":
			case "InvisibleMode":
				if (Type != ActionTypeEnum.Button)
				{
					return false;
				}
				if (ButtonType != ActionNode.ButtonTypeEnum.Custom)
				{
					return false;
				}
				return !IsIncludedInToolbar();
			case "ButtonType":
			case "Variant":
				if (IsIncludedInToolbar())
				{
					return false;
				}
				return Type == ActionTypeEnum.Button;
			// A custom button returns true at once. Otherwise the property is shown only in a
			// toolbar.
			case "Class":
				if (Type == ActionTypeEnum.Button && ButtonType == ActionNode.ButtonTypeEnum.Custom)
				{
					return true;
				}
				return IsIncludedInToolbar();
			// Image settings are only for Image actions, and a toolbar hides them even when Type
			// is Image.
			case "Image":
			case "DisabledImage":
			case "ImagePosition":
				if (IsIncludedInToolbar())
				{
					return false;
				}
				return Type == ActionTypeEnum.Image;
			case "Type":
				return !IsIncludedInToolbar();
			case "Priority":
				return IsIncludedInToolbar();
			}
			return true;
		}

		/// <summary>
		/// Built from the enum member names, so renaming a ButtonTypeEnum or ButtonVariantEnum
		/// member changes which controlName must exist in the layout XML.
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
		/// The parent check comes first, so any non-Inline render takes the toolbar path whatever
		/// Type is. IsIncludedInToolbar, by contrast, tests for Toolbar only. A Level1 button
		/// returns null, producing no markup, unless GenerateLevel1ActionsInLayout is set. A Type
		/// other than Button or Image throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			ActionsNode actionsNode = base.Parent as ActionsNode;
			if (actionsNode != null && actionsNode.Render != ActionsNode.ActionsRender_Enum.Inline)
			{
				return GetLayoutForToolbarAction(layoutRoot);
			}
			ActionTypeEnum actionTypeEnum = Type;
			if (actionTypeEnum == ActionTypeEnum.Button)
			{
				if (!((SDPanelDesignerSettings)base.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).GenerateLevel1ActionsInLayout && ButtonType == ActionNode.ButtonTypeEnum.Level1)
				{
					return null;
				}
				return GetLayoutForButtonAction(layoutRoot);
			}
			if (actionTypeEnum == ActionTypeEnum.Image)
			{
				return GetLayoutForImageAction(layoutRoot);
			}
			throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, Name));
		}

		/// <summary>
		/// Wraps the action markup between BeginActionBarItem and EndActionBarItem. It uses
		/// GetCaption, so Android capitalization applies here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			var stringBuilder = new System.Text.StringBuilder();
			_ = stringBuilder.Append(SDLayoutHelper.BeginActionBarItem(Priority));
			_ = stringBuilder.Append(SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, GetCaption(layoutRoot), true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class));
			_ = stringBuilder.Append(SDLayoutHelper.EndActionBarItem());
			return stringBuilder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// The XPath "//" searches the whole layout document for an action element whose
			// controlName is "Action_Image".
			XmlNode xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			if (xmlNode != null)
			{
				// The template is cloned so that the attributes set below never alter the shared
				// element in layoutRoot, which later actions and the estimate methods read again.
				xmlNode = xmlNode.Clone();
				SDLayoutHelper.SetProperty(xmlNode, "controlName", GetControlNameFromId("Action"));
				// Image actions get an empty caption, whatever Caption holds.
				SDLayoutHelper.SetProperty(xmlNode, "caption", string.Empty);
				SDLayoutHelper.SetProperty(xmlNode, "onClickEvent", GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(xmlNode, "image", Image);
				SDLayoutHelper.SetProperty(xmlNode, "enabled", true);
				SDLayoutHelper.SetProperty(xmlNode, "disabledImage", DisabledImage);
				return xmlNode.OuterXml;
			}
			throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
		}

		/// <summary>
		/// Level1, Level2 and Level3 copy the matching template and overwrite its identity,
		/// caption, event and image attributes. Custom builds markup straight from the node's
		/// properties. Any other ButtonType throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			var bType = ButtonType;
			if (bType == ActionNode.ButtonTypeEnum.Level1 || bType == ActionNode.ButtonTypeEnum.Level2 || bType == ActionNode.ButtonTypeEnum.Level3)
			{
				XmlNode xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				if (xmlNode == null)
				{
					// A missing template is an error rather than a silent skip, so every level and
					// variant combination used must exist in the layout definition.
					throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
				}
				xmlNode = xmlNode.Clone();
				SDLayoutHelper.SetProperty(xmlNode, "controlName", GetControlNameFromId("Action"));
				SDLayoutHelper.SetProperty(xmlNode, "caption", GetCaption(layoutRoot));
				SDLayoutHelper.SetProperty(xmlNode, "onClickEvent", GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(xmlNode, "image", Image);
				SDLayoutHelper.SetProperty(xmlNode, "enabled", true);
				SDLayoutHelper.SetProperty(xmlNode, "disabledImage", DisabledImage);
				SDLayoutHelper.SetProperty(xmlNode, "imagePosition", ImagePosition);
				return xmlNode.OuterXml;
			}
			if (bType == ActionNode.ButtonTypeEnum.Custom)
			{
				// Passes Caption directly rather than GetCaption, so the Android uppercase setting
				// does not reach custom buttons.
				return SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, Caption, true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class);
			}
			throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, Name));
		}

		/// <summary>
		/// Uppercases only when the layout's operating system resolves to Android and
		/// CapitalizeAndroidActionDescriptions is on. ToUpper uses the current culture.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetCaption(XmlNode layoutRoot)
		{
			var settings = (SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, FormDesignerPart.Model) == SDOSEnum.Android && settings.CapitalizeAndroidActionDescriptions)
			{
				return Caption.ToUpper();
			}
			return Caption;
		}

		/// <summary>
		/// Returns 0 for actions of a non-Inline parent, matching GetLayout's toolbar path. It also
		/// returns 0 for a Level1 button that GetLayout would skip, and when the template or its
		/// height attribute is missing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			var actionsNode = Parent as ActionsNode;
			if (actionsNode != null && actionsNode.Render != ActionsNode.ActionsRender_Enum.Inline)
			{
				return 0;
			}
			XmlNode xmlNode = null;
			ActionTypeEnum actionTypeEnum = Type;
			if (actionTypeEnum == ActionTypeEnum.Button)
			{
				if (((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).GenerateLevel1ActionsInLayout || ButtonType != ActionNode.ButtonTypeEnum.Level1)
				{
					xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				}
			}
			else if (actionTypeEnum == ActionTypeEnum.Image)
			{
				xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			}
			if (xmlNode != null)
			{
				XmlAttribute xmlAttribute = (XmlAttribute)xmlNode.Attributes["height"];
				if (xmlAttribute != null)
				{
					// int.Parse throws FormatException for a non-integer height; height="48" gives
					// 48.
					return int.Parse(xmlAttribute.Value);
				}
			}
			return 0;
		}

		/// <summary>
		/// True only when the parent is an ActionsNode rendered as Toolbar; any other parent or
		/// render mode gives false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsIncludedInToolbar()
		{
			if (!(base.Parent is ActionsNode))
			{
				return false;
			}
			return (base.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}

		/// <summary>
		/// Unlike the height estimate, this ignores the parent's render mode and the Level1
		/// setting. Custom buttons return their Width with a unit, for example 120 gives "120dip"
		/// and 0 gives "0dip".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			XmlNode xmlNode = null;
			if (Type == ActionTypeEnum.Button)
			{
				if (ButtonType == ActionNode.ButtonTypeEnum.Custom)
				{
					return $"{Width}dip";
				}
				xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
			}
			else if (Type == ActionTypeEnum.Image)
			{
				xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			}
			if (xmlNode != null)
			{
				XmlAttribute xmlAttribute = (XmlAttribute)xmlNode.Attributes["width"];
				if (xmlAttribute != null)
				{
					int num = 0;
					// A template width that is missing, not an integer, or zero yields null. A
					// width of "96" comes back as "96" with no unit suffix.
					if (int.TryParse(xmlAttribute.Value, out num) && num != 0)
					{
						return num.ToString();
					}
				}
			}
			return null;
		}
	}

}
