/*
 * Represents one action (button or image) in a panel designer and turns it into layout XML. Its
 * properties are kept in the base node's property bag under string keys, and those keys are
 * matched again in GetDefaultValue and IsVisibleProperty. Defaults for Type, ButtonType and
 * Variant come from the layout slot definition named by the parent ActionsNode. Layout output
 * either wraps the action in an action-bar item when the parent renders actions specially, or
 * clones a template `action` element from the layout root, found by a control id built from
 * ButtonType and Variant. The height and width estimates read the same templates.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, @"LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		/// <summary>
		/// Holds no state of its own; every value lives in the property bag that the base
		/// constructor sets up.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart): base(parent, formDesignerPart)
		{
			
		}

		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Shows the action's own internal name when it has one, and falls back to the base
				// caption when InternalName is null or empty.
				return (string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName);
			}
		}

		/// <summary>
		/// The key string "Type" must match the cases in GetDefaultValue and IsVisibleProperty, or
		/// the default and visibility rules stop applying to this property.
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
				base.SetPropertyValue("Type", value);
			}
		}

		/// <summary>
		/// Shown only when the parent is not an ActionsNode (see IsVisibleProperty).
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
				base.SetPropertyValue("NoSkip", value);
			}
		}

		/// <summary>
		/// IsVisibleProperty has no case for "Region", so it takes the default branch and is always
		/// shown.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		[NodePropertyDefinition]
		[Category("Layout")]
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
				base.SetPropertyValue("Region", value);
			}
		}

		/// <summary>
		/// Together with Variant, this value forms the control id used to find the template
		/// element, so a combination with no template makes button layout throw.
		/// </summary>
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ActionNode.ButtonTypeEnum ButtonType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<ActionNode.ButtonTypeEnum>("ButtonType");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("ButtonType", value);
			}
		}
		
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ActionNode.ButtonVariantEnum Variant
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<ActionNode.ButtonVariantEnum>("Variant");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("Variant", value);
			}
		}

		/// <summary>
		/// Shown only for image actions outside a toolbar, but it is also written into cloned
		/// button templates and custom or toolbar actions.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(ImagePositionEnum.AboveText)]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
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
				base.SetPropertyValue("ImagePosition", value);
			}
		}
		
		/// <summary>
		/// Shown for custom buttons and for toolbar actions; it is passed to SDLayoutHelper.Action
		/// in both of those paths.
		/// </summary>
		[BaseClassType(BaseClassTypesEnum.Handler)]
		[Category("Appearance")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[NodePropertyDefinition]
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
				base.SetPropertyValue("Class", value);
			}
		}

		/// <summary>
		/// Used only by custom buttons and toolbar actions; GetEstimatedWidth turns it into a "dip"
		/// string, so the default 0 yields "0dip".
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
				base.SetPropertyValue("Width", value);
			}
		}
		[DefaultValue(0)]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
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
				base.SetPropertyValue("Height", value);
			}
		}

		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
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
				base.SetPropertyValue("InvisibleMode", value);
			}
		}

		/// <summary>
		/// Shown only inside a toolbar and passed to BeginActionBarItem to rank the item in the
		/// action bar.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(ToolbarActionPriority.Normal)]
		[NodePropertyDefinition]
		[Category("Toolbar properties")]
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
				base.SetPropertyValue("Priority", value);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsIncluded()
		{
			// Every action node counts as included, whatever its type or parent.
			return true;
		}

		/// <summary>
		/// Handles only Type, ButtonType and Variant itself. Any other name leaves value null and
		/// falls through to the base resolver, which sets value again through its own out
		/// parameter.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Type")
			{
				value = GetTypeDefaultValue();
			}
			else if (propertyName == "ButtonType")
			{
				value = GetButtonTypeDefaultValue();
			}
			else if (propertyName == "Variant")
			{
				value = GetVariantDefaultValue();
			}
			else
			{
				value = null;
			}

			// The three helpers return boxed enum values rather than null, so for these names the
			// base resolver is reached only if that lookup produced null.
			if (value != null)
			{
				return true;
			}
			else
			{
				return base.GetDefaultValue(propertyName, properties, out value);
			}
		}

		/// <summary>
		/// Looks for the layout definition's actions slot whose InternalName equals the parent's
		/// LayoutSlotName, taking the first match. If the parent is not an ActionsNode, has no slot
		/// name, or no slot matches, the result is Button.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetTypeDefaultValue()
		{
			ActionsNode actionsNode = Parent as ActionsNode;
			if (actionsNode != null && !string.IsNullOrEmpty(actionsNode.LayoutSlotName))
			{
				// Relies on an enclosing LayoutContentNode existing whenever the parent names a
				// slot; the result is used without a null check.
				LayoutDefinitionActionsNode layoutDefinitionActionsNode = actionsNode.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>()
					.FirstOrDefault((LayoutDefinitionActionsNode acts) => acts.InternalName == actionsNode.LayoutSlotName);
				if (layoutDefinitionActionsNode != null)
				{
					return layoutDefinitionActionsNode.DefaultType;
				}
			}
			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Same slot lookup as GetTypeDefaultValue; falls back to Level2 when there is no matching
		/// slot.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetButtonTypeDefaultValue()
		{
			ActionsNode actionsNode = Parent as ActionsNode;
			if (actionsNode != null && !string.IsNullOrEmpty(actionsNode.LayoutSlotName))
			{
				LayoutDefinitionActionsNode layoutDefinitionActionsNode = actionsNode.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>()
					.FirstOrDefault((LayoutDefinitionActionsNode acts) => acts.InternalName == actionsNode.LayoutSlotName);
				if (layoutDefinitionActionsNode != null)
				{
					return layoutDefinitionActionsNode.DefaultButtonType;
				}
			}
			return ActionNode.ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Same slot lookup again; falls back to HighPriority.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetVariantDefaultValue()
		{
			ActionsNode actionsNode = Parent as ActionsNode;
			if (actionsNode != null && !string.IsNullOrEmpty(actionsNode.LayoutSlotName))
			{
				LayoutDefinitionActionsNode layoutDefinitionActionsNode = actionsNode.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>()
					.FirstOrDefault((LayoutDefinitionActionsNode acts) => acts.InternalName == actionsNode.LayoutSlotName);
				if (layoutDefinitionActionsNode != null)
				{
					return layoutDefinitionActionsNode.DefaultVariant;
				}
			}
			return ActionNode.ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// Rules are checked in this order: toolbar membership first, then Type and ButtonType. For
		/// example, a button with ButtonType Custom inside a toolbar shows Class but hides Width,
		/// Height and InvisibleMode.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Type":
					// Toolbar actions have no Type choice; their layout always goes through the
					// toolbar path.
					return !IsIncludedInToolbar();
				case "NoSkip":
					return !(Parent is ActionsNode);
				case "Priority":
					return IsIncludedInToolbar();
				case "ButtonType":
				case "Variant":
					if (IsIncludedInToolbar())
					{
						return false;
					}
					// ButtonType and Variant matter only for buttons, because they pick the button
					// template.
					return Type == ActionTypeEnum.Button;
				case "Image":
				case "DisabledImage":
				case "ImagePosition":
					if (IsIncludedInToolbar())
					{
						return false;
					}
					return Type == ActionTypeEnum.Image;
				// Class is shown for a custom button in any parent, and otherwise only in a
				// toolbar.
				case "Class":
					if (Type == ActionTypeEnum.Button && ButtonType == ActionNode.ButtonTypeEnum.Custom)
					{
						return true;
					}
					return IsIncludedInToolbar();
				case "Width":
				case "Height":
				case "InvisibleMode":
					// Size and invisible mode apply only to custom buttons, since the other kinds
					// take them from their template.
					if (Type != ActionTypeEnum.Button || ButtonType != ActionNode.ButtonTypeEnum.Custom)
					{
						return false;
					}
					return !IsIncludedInToolbar();
				default:
					return true;
			}
		}

		/// <summary>
		/// With ButtonType Level2 and Variant HighPriority this gives "Action_Level2_HighPriority",
		/// which must match a controlName attribute in the layout root.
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
		/// Any Render value other than the enum's default sends the action down the toolbar path.
		/// Otherwise a button returns null when Level1 actions are turned off in the settings, and
		/// a Type other than Button or Image throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			ActionsNode actions = Parent as ActionsNode;
			if (actions != null && actions.Render != default(ActionsNode.ActionsRender_Enum))
			{
				return GetLayoutForToolbarAction(layoutRoot);
			}
			ActionTypeEnum type = Type;
			if (type == ActionTypeEnum.Button)
			{
				if (!FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout && ButtonType == ActionNode.ButtonTypeEnum.Level1)
				{
					return null;
				}
				return GetLayoutForButtonAction(layoutRoot);
			}
			if (type == ActionTypeEnum.Image)
			{
				return GetLayoutForImageAction(layoutRoot);
			}
			throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, Name));
		}

		/// <summary>
		/// Builds the element with SDLayoutHelper instead of a template, bracketed by the begin and
		/// end action-bar item markers, and uses the possibly upper-cased caption from GetCaption.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(SDLayoutHelper.BeginActionBarItem(Priority));
			stringBuilder.Append(SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, GetCaption(layoutRoot), true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class));
			stringBuilder.Append(SDLayoutHelper.EndActionBarItem());
			return stringBuilder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// Uses the single fixed id "Action_Image", so every image action shares one template.
			XmlNode xmlNode = layoutRoot.SelectSingleNode($"//action[@controlName=\"{GetImageActionLayoutObjectControlId()}\"]");
			if (xmlNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
			}
			// Cloning keeps the template in layoutRoot unchanged; editing it in place would leak
			// this action's names and images into every later action that uses the same template.
			xmlNode = xmlNode.Clone();
			SDLayoutHelper.SetProperty(xmlNode, "controlName", GetControlNameFromId("Action"));
			// Image actions always get an empty caption, whatever Caption holds.
			SDLayoutHelper.SetProperty(xmlNode, "caption", string.Empty);
			SDLayoutHelper.SetProperty(xmlNode, "onClickEvent", GetEventNameFromId("Event"));
			SDLayoutHelper.SetProperty(xmlNode, "image", Image);
			SDLayoutHelper.SetProperty(xmlNode, "enabled", true);
			SDLayoutHelper.SetProperty(xmlNode, "disabledImage", DisabledImage);
			return xmlNode.OuterXml;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			ActionNode.ButtonTypeEnum buttonType = ButtonType;
			// Levels 1 to 3 clone their template; Custom is built from its own size and class; any
			// other value throws.
			switch (buttonType)
			{
				case ActionNode.ButtonTypeEnum.Level1:
				case ActionNode.ButtonTypeEnum.Level2:
				case ActionNode.ButtonTypeEnum.Level3:
					XmlNode xmlNode = layoutRoot.SelectSingleNode($"//action[@controlName=\"{GetButtonActionLayoutObjectControlId()}\"]");
					if (xmlNode == null)
					{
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
				case ActionNode.ButtonTypeEnum.Custom:
					// Uses Caption directly, so the Android upper-casing in GetCaption does not
					// apply to custom buttons.
					return SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, Caption, true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class);
				default:
					throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, Name));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetCaption(XmlNode layoutRoot)
		{
			// Upper-cases only when the setting is on and the layout root resolves to Android; for
			// example "Save" becomes "SAVE".
			if (FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().CapitalizeAndroidActionDescriptions && SDLayoutHelper.GetSDOperatingSystem(layoutRoot, FormDesignerPart.Model) == SDOSEnum.Android)
			{
				return this.Caption.ToUpper();
			}
			return this.Caption;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			// Returns 0 for actions rendered by the parent (as in GetLayout), for Level1 buttons
			// that GetLayout skips, when no template is found, and when the template has no height
			// attribute.
			ActionsNode actionsNode = Parent as ActionsNode;
			if (actionsNode != null && actionsNode.Render != default(ActionsNode.ActionsRender_Enum))
			{
				return 0;
			}
			XmlNode xmlNode = null;
			ActionTypeEnum actionTypeEnum = Type;
			if (actionTypeEnum == ActionTypeEnum.Button)
			{
				if (FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || ButtonType != ActionNode.ButtonTypeEnum.Level1)
				{
					xmlNode = layoutRoot.SelectSingleNode($"//action[@controlName=\"{GetButtonActionLayoutObjectControlId()}\"]");
				}
			}
			else if (actionTypeEnum == ActionTypeEnum.Image)
			{
				xmlNode = layoutRoot.SelectSingleNode($"//action[@controlName=\"{GetImageActionLayoutObjectControlId()}\"]");
			}
			if (xmlNode != null)
			{
				XmlAttribute xmlAttribute = xmlNode.Attributes["height"];
				if (xmlAttribute != null)
				{
					// int.Parse throws when the height attribute is not an integer; only the width
					// estimate uses TryParse.
					return int.Parse(xmlAttribute.Value);
				}
			}
			return 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsIncludedInToolbar()
		{
			// Unlike GetLayout and GetEstimatedHeight, which test for any non-default Render, this
			// is true only for the Toolbar value.
			return (Parent is ActionsNode && ((ActionsNode)Parent).Render == ActionsNode.ActionsRender_Enum.Toolbar);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			// A custom button reports its own Width with a "dip" suffix, for example 120 becomes
			// "120dip".
			if (Type == ActionTypeEnum.Button && ButtonType == ActionNode.ButtonTypeEnum.Custom)
			{
				return $"{this.Width}dip";
			}
			if (Type == ActionTypeEnum.Button)
			{
				int result;
				// Template widths are returned as bare numbers; a missing, non-numeric or zero
				// width gives null, so the caller has no estimate.
				XmlAttribute xmlAttribute = layoutRoot.SelectSingleNode($"//action[@controlName=\"{GetButtonActionLayoutObjectControlId()}\"]").Attributes["width"];
				if (xmlAttribute != null && int.TryParse(xmlAttribute.Value, out result) && result != 0)
				{
					return result.ToString();
				}
				return null;
			}
			if (Type == ActionTypeEnum.Image)
			{
				int result2;
				// Same rule for the shared image template; for example width="48" returns "48".
				XmlAttribute xmlAttribute2 = layoutRoot.SelectSingleNode($"//action[@controlName=\"{GetImageActionLayoutObjectControlId()}\"]").Attributes["width"];
				if (xmlAttribute2 != null && int.TryParse(xmlAttribute2.Value, out result2) && result2 != 0)
				{
					return result2.ToString();
				}
			}
			return null;
		}
	}
}
