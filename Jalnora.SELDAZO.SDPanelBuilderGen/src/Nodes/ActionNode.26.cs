/*
 * Models one action in a panel designer and turns it into layout XML. Its defaults for Type,
 * ButtonType and Variant come from the layout definition's actions entry that matches the parent
 * ActionsNode's LayoutSlotName. IsVisibleProperty hides or shows properties depending on whether
 * the parent renders as a toolbar and on the chosen Type and ButtonType. GetLayout either wraps
 * the action in an action-bar item, clones a template action element from layoutRoot keyed by a
 * control id, or builds a custom action through SDLayoutHelper. GetEstimatedHeight and
 * GetEstimatedWidth read the same templates to size the action.
 */
using System;
using System.Linq;
using System.Xml;
using System.Text;
using System.ComponentModel;
using Artech.Common.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.Layout;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "ActionName",
		CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		#region Constructors

		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed action
		/// still shows some caption in the designer.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				return InternalName;
			}
		}
		
		/// <summary>
		/// Its default is resolved by GetDefaultValue through GetTypeDefaultValue, and the resolver
		/// attributes tie its visibility and default to the parent node.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		#region Level2

		[DefaultValue(false)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[Category("Layout")]
		[DefaultValue(Region_Enum.Left)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ButtonTypeEnum ButtonType
		{
			get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
			set { SetPropertyValue("ButtonType", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ButtonVariantEnum Variant
		{
			get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
			set { SetPropertyValue("Variant", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[DefaultValue(ImagePositionEnum.AboveText)]
		public ImagePositionEnum ImagePosition
		{
			get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
			set { SetPropertyValue("ImagePosition", value); }
		}

		/// <summary>
		/// Shown only for custom buttons or toolbar actions (see IsVisibleProperty), and it is
		/// passed through to SDLayoutHelper.Action on those two paths only.
		/// </summary>
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.Control)]
		[DefaultResolver(typeof(Jalnora.Genexus.Common.Resolvers.ControlClassDefaultResolver))]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue("")]
		[NodePropertyDefinition]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		#endregion

		#region CustomButton

		/// <summary>
		/// Width feeds custom buttons and toolbar items directly, and it also becomes the estimated
		/// width of a custom button.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(0)]
		public int Width
		{
			get { return GetPropertyValue<int>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(0)]
		public int Height
		{
			get { return GetPropertyValue<int>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		#endregion

		#region Toolbar

		/// <summary>
		/// Used only when the parent renders as a toolbar, where it is passed to
		/// BeginActionBarItem.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Toolbar properties")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(ToolbarActionPriority.Normal)]
		public ToolbarActionPriority Priority
		{
			get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
			set { SetPropertyValue("Priority", value); }
		}

		#endregion

		#endregion

		#region Public methods

		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Handles three property names here, and each helper returns a non-null boxed enum, so for
		/// those names the method returns true without consulting the base. Any other name leaves
		/// value null and defers to the base class.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "ButtonType")
				value = GetButtonTypeDefaultValue();
			else if (propertyName == "Type")
				value = GetTypeDefaultValue();
			else if (propertyName == "Variant")
				value = GetVariantDefaultValue();

			if (value != null)
				return true;
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Without an ActionsNode parent or a slot name the default is Button. Otherwise it takes
		/// the first layout-definition actions node whose InternalName equals the slot name and
		/// returns its DefaultType, falling back to Button when none matches.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			ActionsNode parent = Parent as ActionsNode;
			if (parent == null || string.IsNullOrEmpty(parent.LayoutSlotName))
				return ActionTypeEnum.Button;

			// The search climbs to the enclosing LayoutContentNode and looks only at its
			// layout-definition UI elements of type LayoutDefinitionActionsNode.
			LayoutDefinitionActionsNode node = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>()
				.FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
			if (node != null)
				return node.DefaultType;

			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Same lookup as GetTypeDefaultValue, but it returns the slot's DefaultButtonType, with
		/// Level2 as the fallback.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			ActionsNode parent = Parent as ActionsNode;
			if (parent == null || string.IsNullOrEmpty(parent.LayoutSlotName))
				return ButtonTypeEnum.Level2;

			LayoutDefinitionActionsNode node = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>()
				.FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
			if (node != null)
				return node.DefaultButtonType;

			return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Same lookup again, returning the slot's DefaultVariant, with HighPriority as the
		/// fallback.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			ActionsNode parent = Parent as ActionsNode;
			if (parent == null || string.IsNullOrEmpty(parent.LayoutSlotName))
				return ButtonVariantEnum.HighPriority;

			LayoutDefinitionActionsNode node = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>()
				.FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
			if (node != null)
				return node.DefaultVariant;

			return ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// The toolbar check wins for most names. For example, a custom Button outside a toolbar
		/// shows Width, Height, InvisibleMode and Class, while inside a toolbar it hides those
		/// three and still shows Class and Priority. Names not listed are always visible.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ButtonType":
				case "Variant":
					if (IsIncludedInToolbar())
						return false;
					else return Type == ActionTypeEnum.Button;
				case "Type":
					return !IsIncludedInToolbar();
				case "NoSkip":
					// Depends only on the parent's type, not on its render mode, so NoSkip is
					// hidden under any ActionsNode.
					return !(Parent is ActionsNode);
				case "Image":
				case "ImagePosition":
				case "DisabledImage":
					if (IsIncludedInToolbar())
						return false;
					else return Type == ActionTypeEnum.Image;
				case "Width":
				case "Height":
				case "InvisibleMode":
					// Sizing properties apply only to a Button whose ButtonType is Custom, and
					// even then not inside a toolbar.
					if (Type != ActionTypeEnum.Button || ButtonType != ButtonTypeEnum.Custom)
						return false;
					else return !IsIncludedInToolbar();
				case "Class":
					if (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom)
						return true;
					else return IsIncludedInToolbar();
				case "Priority":
					return IsIncludedInToolbar();
			}
			return true;
		}

		/// <summary>
		/// Built from the enum member names; for example, Level2 with HighPriority gives
		/// "Action_Level2_HighPriority". A controlName attribute in the layout template must match
		/// it exactly, or the lookups below find nothing.
		/// </summary>
		private string GetButtonActionLayoutObjectControlId()
		{
			return "Action_" + ButtonType + "_" + Variant;
		}

		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}

		/// <summary>
		/// The toolbar test runs before Type is read, so the Type of a toolbar action has no effect
		/// here. A Level1 button yields null (no layout) unless GenerateLevel1ActionsInLayout is
		/// set, and any Type other than Button or Image throws.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			ActionsNode parent = Parent as ActionsNode;
			if (parent != null && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
				return GetLayoutForToolbarAction(layoutRoot);

			if (Type == ActionTypeEnum.Button)
			{
				if (FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || ButtonType != ButtonTypeEnum.Level1)
					return GetLayoutForButtonAction(layoutRoot);
				else return null;
			}
			else if (Type == ActionTypeEnum.Image)
				return GetLayoutForImageAction(layoutRoot);
			else throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, Name));
		}

		/// <summary>
		/// Wraps one SDLayoutHelper.Action call between the begin and end action-bar markers. It
		/// uses GetCaption, so the Android capitalization setting applies to toolbar items as well.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(SDLayoutHelper.BeginActionBarItem(Priority));
			builder.Append(SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, GetCaption(layoutRoot),
				true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class));
			builder.Append(SDLayoutHelper.EndActionBarItem());
			return builder.ToString();
		}

		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// The XPath searches the whole layout document and takes the first action element
			// whose controlName equals "Action_Image".
			XmlNode actionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			if (actionNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType, this.Variant));
			// Each call edits a deep copy, so the template in layoutRoot stays unchanged for later
			// actions that reuse it.
			actionNode = actionNode.Clone();
			SDLayoutHelper.SetProperty(actionNode, "controlName", GetControlNameFromId("Action"));
			// Image actions always get an empty caption, whatever Caption holds.
			SDLayoutHelper.SetProperty(actionNode, "caption", string.Empty);
			SDLayoutHelper.SetProperty(actionNode, "onClickEvent", GetEventNameFromId("Event"));
			SDLayoutHelper.SetProperty(actionNode, "image", Image);
			SDLayoutHelper.SetProperty(actionNode, "enabled", true);
			SDLayoutHelper.SetProperty(actionNode, "disabledImage", DisabledImage);
			return actionNode.OuterXml;
		}

		/// <summary>
		/// Level2, Level1 and Cancel buttons are produced by cloning the template chosen by
		/// ButtonType and Variant and then overwriting its identity, caption, event and image
		/// properties. Custom buttons are built from Width, Height, InvisibleMode and Class. Any
		/// other ButtonType throws.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			ButtonTypeEnum buttonType = ButtonType;
			if (buttonType == ButtonTypeEnum.Level2 || buttonType == ButtonTypeEnum.Level1 || buttonType == ButtonTypeEnum.Cancel)
			{
				XmlNode actionNode = layoutRoot.SelectSingleNode(
					string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				if (actionNode != null)
				{
					actionNode = actionNode.Clone();
					SDLayoutHelper.SetProperty(actionNode, "controlName", GetControlNameFromId("Action"));
					SDLayoutHelper.SetProperty(actionNode, "caption", GetCaption(layoutRoot));
					SDLayoutHelper.SetProperty(actionNode, "onClickEvent", GetEventNameFromId("Event"));
					SDLayoutHelper.SetProperty(actionNode, "image", Image);
					SDLayoutHelper.SetProperty(actionNode, "enabled", true);
					SDLayoutHelper.SetProperty(actionNode, "disabledImage", DisabledImage);
					SDLayoutHelper.SetProperty(actionNode, "imagePosition", ImagePosition);
					return actionNode.OuterXml;
				}
				else throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType, this.Variant));
			}
			else if (buttonType == ButtonTypeEnum.Custom)
				return SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, Caption,
					true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class);
			else throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, Name));
		}

		/// <summary>
		/// Upper-cases the caption only when the layout targets Android and
		/// CapitalizeAndroidActionDescriptions is set; for example "Save" becomes "SAVE". Otherwise
		/// it returns Caption unchanged.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			string caption;
			if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, FormDesignerPart.Model) == SDOSEnum.Android
				&& ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).CapitalizeAndroidActionDescriptions)
			{
				caption = Caption.ToUpper();
			}
			else
			{
				caption = Caption;
			}
			return caption;
		}

		/// <summary>
		/// Toolbar actions return 0. The template is chosen by the same rules as GetLayout, so a
		/// Level1 button that produces no layout also estimates 0. The height comes from the
		/// template's height attribute, and a value that is not an integer makes int.Parse throw.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode parent = Parent as ActionsNode;
			if (parent != null && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
				return 0;

			XmlNode actionNode = null;
			ActionTypeEnum t = Type;
			if (t == ActionTypeEnum.Image)
				actionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			else if (t == ActionTypeEnum.Button
				&& (FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || ButtonType != ButtonTypeEnum.Level1))
				actionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));

			if (actionNode != null)
			{
				XmlAttribute heightAttribute = actionNode.Attributes["height"];
				if (heightAttribute != null)
					return int.Parse(heightAttribute.Value);
			}

			return 0;
		}

		/// <summary>
		/// A toolbar action is one whose direct parent is an ActionsNode rendered as a Toolbar.
		/// Both IsVisibleProperty and GetLayout branch on this.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			return Parent is ActionsNode && ((ActionsNode)Parent).Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}

		/// <summary>
		/// A custom Button returns its own Width with a unit; for example, 120 gives "120dip".
		/// Otherwise it returns the template's width attribute as a bare number without a unit. A
		/// missing, unparsable or zero width, or a Type that is neither Button nor Image, gives
		/// null.
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			if (ButtonType == ButtonTypeEnum.Custom && (Type == ActionTypeEnum.Button))
				return Width + "dip";

			int parsedAttribute;
			int parsedAttributeValue;
			if (Type == ActionTypeEnum.Button)
			{
				XmlNode actionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				XmlAttribute widthAttribute = actionNode.Attributes["width"];
				parsedAttribute = 0;
				if (widthAttribute != null && int.TryParse(widthAttribute.Value, out parsedAttribute))
				{
					if (parsedAttribute != 0)
						return parsedAttribute.ToString();
				}
			}
			else if (Type == ActionTypeEnum.Image)
			{
				XmlNode actionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
				parsedAttributeValue = 0;
				XmlAttribute widthAttribute = actionNode.Attributes["width"];
				if (widthAttribute != null && int.TryParse(widthAttribute.Value, out parsedAttributeValue))
				{
					if (parsedAttributeValue != 0)
						return parsedAttributeValue.ToString();
				}
			}

			return null;
		}

		#endregion
	}
}
