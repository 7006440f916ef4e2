/*
 * Defines the designer node for one panel action. It exposes the action's editable properties and
 * works out their defaults and visibility from the parent node. It also turns the action into
 * layout XML text. Defaults for Type, ButtonType and Variant come from the layout-definition
 * actions slot whose InternalName equals the parent ActionsNode's LayoutSlotName, with fixed
 * fallbacks otherwise. GetLayout emits one of three things: a toolbar item, a custom button built
 * from the node's own sizes, or a copy of a template action element found in the layout root.
 * GetEstimatedHeight and GetEstimatedWidth read the same template elements to size the action
 * without generating it.
 */
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Utils;
using LanviRa.Resources;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) :
			base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// A null or empty InternalName falls back to the base caption; otherwise the name itself
		/// is shown.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.InternalName))
				{
					return base.InternalCaption;
				}
				return this.InternalName;
			}
		}

		/// <summary>
		/// GetDefaultValue supplies the default through GetTypeDefaultValue, and IsVisibleProperty
		/// hides this property when the action sits in a toolbar.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { this.SetPropertyValue("Type", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this only when the parent is not an ActionsNode.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// Not handled in IsVisibleProperty, so it falls to the default case and is always visible.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Layout")]
		[DefaultValue(Region_Enum.Left)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { this.SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// Custom switches GetLayoutForButtonAction to SDLayoutHelper.Action with explicit Width,
		/// Height and Class. Level1 to Level3 copy a template element instead.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		[NodePropertyDefinition()]
		public ButtonTypeEnum ButtonType
		{
			get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
			set { this.SetPropertyValue("ButtonType", value); }
		}

		/// <summary>
		/// Combined with ButtonType to form the template control name: Level2 with HighPriority
		/// gives Action_Level2_HighPriority.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		[NodePropertyDefinition()]
		public ButtonVariantEnum Variant
		{
			get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
			set { this.SetPropertyValue("Variant", value); }
		}

		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition()]
		[DefaultValue(ImagePositionEnum.AboveText)]
		public ImagePositionEnum ImagePosition
		{
			get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
			set { this.SetPropertyValue("ImagePosition", value); }
		}

		/// <summary>
		/// Visible for custom buttons or for any toolbar action, the two paths that pass Class to
		/// SDLayoutHelper.Action.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultResolver(typeof(Jalnora.Genexus.Common.Resolvers.ControlClassDefaultResolver))]
		[BaseClassType(BaseClassTypesEnum.Web)]
		[DefaultValue("")]
		[Category("Appearance")]
		[NodePropertyDefinition()]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { this.SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// Used directly only for custom buttons and toolbar items; GetEstimatedWidth reports it
		/// with a dip suffix.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[DefaultValue(0)]
		[NodePropertyDefinition()]
		public int Width
		{
			get { return GetPropertyValue<int>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}

		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[DefaultValue(0)]
		[NodePropertyDefinition()]
		public int Height
		{
			get { return GetPropertyValue<int>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}

		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[NodePropertyDefinition()]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.InvisibleModeEnum>("InvisibleMode"); }
			set { this.SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// Visible only inside a toolbar, where it is passed to SDLayoutHelper.BeginActionBarItem.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Toolbar properties")]
		[DefaultValue(ToolbarActionPriority.Normal)]
		[NodePropertyDefinition()]
		public ToolbarActionPriority Priority
		{
			get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
			set { this.SetPropertyValue("Priority", value); }
		}

		/// <summary>
		/// Reports inclusion unconditionally, whatever the node's state or parent.
		/// </summary>
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Handles the three parent-dependent properties locally; every other name, or a null local
		/// result, goes to the base implementation.
		/// </summary>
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
			if (value != null)
				return true;
			return base.GetDefaultValue(propertyName, properties, out value);
		}


		/// <summary>
		/// Reads the default from the layout slot the parent ActionsNode is bound to, or falls back
		/// to Button when there is no ActionsNode parent, no slot name, or no matching slot.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			if (Parent is ActionsNode)
			{
				ActionsNode parent = Parent as ActionsNode;
				if (!string.IsNullOrEmpty(parent.LayoutSlotName))
				{
					// Searches the LayoutContentNode ancestor's layout-definition elements for
					// actions slots, taking the first whose InternalName equals the parent's slot
					// name; later duplicates are ignored.
					LayoutDefinitionActionsNode acts = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().
						FirstOrDefault(slot => slot.InternalName == parent.LayoutSlotName);

					if (acts != null)
						return acts.DefaultType;
				}
			}

			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Same slot lookup as GetTypeDefaultValue, returning the slot's DefaultButtonType or
		/// Level2.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			if (Parent is ActionsNode)
			{
				ActionsNode parent = Parent as ActionsNode;
				if (!string.IsNullOrEmpty(parent.LayoutSlotName))
				{
					LayoutDefinitionActionsNode acts = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().
						FirstOrDefault(slot => slot.InternalName == parent.LayoutSlotName);

					if (acts != null)
						return acts.DefaultButtonType;
				}
			}

			return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Same slot lookup again, returning the slot's DefaultVariant or HighPriority.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			if (Parent is ActionsNode)
			{
				ActionsNode parent = Parent as ActionsNode;
				if (!string.IsNullOrEmpty(parent.LayoutSlotName))
				{
					LayoutDefinitionActionsNode acts = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().
						FirstOrDefault(slot => slot.InternalName == parent.LayoutSlotName);

					if (acts != null)
						return acts.DefaultVariant;
				}
			}

			return ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// Visibility depends on whether the action is in a toolbar and on the current Type and
		/// ButtonType. For example, a Button with ButtonType Custom outside a toolbar shows Class,
		/// Width, Height and InvisibleMode but hides Image.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "NoSkip":
					return !(this.Parent is ActionsNode);
				case "Type":
					return !IsIncludedInToolbar();
				case "Priority":
					return IsIncludedInToolbar();
				case "ButtonType":
				case "Variant":
					return !IsIncludedInToolbar() && this.Type == ActionTypeEnum.Button;
				case "Class":
					// Toolbar actions always show Class, whatever Type holds, because the toolbar
					// item receives it.
					return (this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom) || IsIncludedInToolbar();
				case "Image":
				case "DisabledImage":
				case "ImagePosition":
					return !IsIncludedInToolbar() && this.Type == ActionTypeEnum.Image;
				case "Width":
				case "Height":
				case "InvisibleMode":
					return this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom && !IsIncludedInToolbar();
				default:
					return true;
			}
		}

		/// <summary>
		/// Builds the name of the template action element in the layout root, for example
		/// Action_Level3_HighPriority.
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
		/// Toolbar parents win over Type. A Level1 button yields null (nothing emitted) unless the
		/// GenerateLevel1ActionsInLayout setting is on. Any Type other than Button or Image throws.
		/// </summary>
		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			ActionsNode parent = Parent as ActionsNode;

			if (parent != null && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
			{
				return this.GetLayoutForToolbarAction(layoutRoot);
			}
			else if (this.Type == ActionTypeEnum.Button)
			{
				if (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout
					|| ButtonType != ButtonTypeEnum.Level1)
				{
					return GetLayoutForButtonAction(layoutRoot);
				}
				return null;
			}
			else if (this.Type == ActionTypeEnum.Image)
			{
				return GetLayoutForImageAction(layoutRoot);
			}
			else
			{
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.UnsupportedTypeAction, Name));
			}
		}

		/// <summary>
		/// Wraps one SDLayoutHelper.Action element in an action-bar item carrying Priority, always
		/// enabled and using the platform-adjusted caption.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
			sb.Append(SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, GetCaption(layoutRoot), true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class));
			sb.Append(SDLayoutHelper.EndActionBarItem());
			return sb.ToString();
		}

		private string GetLayoutForImageAction(System.Xml.XmlNode layoutRoot)
		{
			// The leading // makes the XPath search the whole document, and only the first
			// matching template is used.
			XmlNode actionLayout = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));

			if (actionLayout != null)
			{
				// Works on a copy so the template in layoutRoot stays unchanged for the next
				// action that needs it.
				actionLayout = actionLayout.Clone();
				SDLayoutHelper.SetProperty(actionLayout, "controlName", this.GetControlNameFromId("Action"));
				// Image actions always get an empty caption, so only the image identifies them.
				SDLayoutHelper.SetProperty(actionLayout, "caption", string.Empty);
				SDLayoutHelper.SetProperty(actionLayout, "onClickEvent", this.GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(actionLayout, "image", this.Image);
				SDLayoutHelper.SetProperty(actionLayout, "enabled", true);
				SDLayoutHelper.SetProperty(actionLayout, "disabledImage", this.DisabledImage);

				return actionLayout.OuterXml;
			}
			else
			{
				// Thrown when the layout root holds no Action_Image template.
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
			}
		}

		/// <summary>
		/// Custom buttons are built from the node's own properties with the unadjusted Caption. The
		/// three level types copy and overwrite a template; any other ButtonType throws.
		/// </summary>
		internal string GetLayoutForButtonAction(System.Xml.XmlNode layoutRoot)
		{
			if (ButtonType == ButtonTypeEnum.Custom)
			{
				return SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, Caption, true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class);
			}

			if (ButtonType == ButtonTypeEnum.Level1 || ButtonType == ButtonTypeEnum.Level2 || ButtonType == ButtonTypeEnum.Level3)
			{
				XmlNode actionLayout = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));

				if (actionLayout != null)
				{
					actionLayout = actionLayout.Clone();
					SDLayoutHelper.SetProperty(actionLayout, "controlName", this.GetControlNameFromId("Action"));
					// Unlike custom buttons, template buttons use GetCaption, so Android
					// capitalisation applies here.
					SDLayoutHelper.SetProperty(actionLayout, "caption", this.GetCaption(layoutRoot));
					SDLayoutHelper.SetProperty(actionLayout, "onClickEvent", this.GetEventNameFromId("Event"));
					SDLayoutHelper.SetProperty(actionLayout, "image", this.Image);
					SDLayoutHelper.SetProperty(actionLayout, "enabled", true);
					SDLayoutHelper.SetProperty(actionLayout, "disabledImage", this.DisabledImage);
					SDLayoutHelper.SetProperty(actionLayout, "imagePosition", this.ImagePosition);

					return actionLayout.OuterXml;
				}
				else
				{
					// Thrown when the layout root has no template for this ButtonType and Variant
					// pair.
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
				}
			}

			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.UnsupportedButtonTypeAction, Name));
		}

		/// <summary>
		/// Upper-cases the caption only when both the layout targets Android and
		/// CapitalizeAndroidActionDescriptions is set; otherwise Caption is returned as is.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
			if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android && settings.CapitalizeAndroidActionDescriptions)
			{
				return Caption.ToUpper();
			}
			else
			{
				return Caption;
			}
		}

		/// <summary>
		/// Toolbar actions count as zero height. Otherwise the height attribute of the matching
		/// template is returned, or 0 when there is no template, no attribute, or the action is a
		/// Level1 button that GetLayout would skip.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode parent = Parent as ActionsNode;

			XmlNode actionNode = null;

			ActionTypeEnum type = Type;

			if (parent != null && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
			{
				return 0;
			}
			else if (type == ActionTypeEnum.Button && (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout
			   || ButtonType != ButtonTypeEnum.Level1))
			{
				actionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
			}
			else if (type == ActionTypeEnum.Image)
			{
				actionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			}

			if (actionNode != null)
			{
				XmlAttribute heightAttr = actionNode.Attributes["height"];
				// int.Parse throws a FormatException if the attribute is not an integer.
				if (heightAttr != null)
					return int.Parse(heightAttr.Value);
			}

			return 0;
		}

		/// <summary>
		/// True only when the direct parent is an ActionsNode rendered as a toolbar.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			return this.Parent is ActionsNode && ((ActionsNode)Parent).Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}

		/// <summary>
		/// Unlike GetEstimatedHeight, this does not check for a toolbar parent or skipped Level1
		/// buttons. It returns null when no template, attribute or non-zero integer width is found.
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			XmlNode actionNode = null;

			ActionTypeEnum type = Type;

			if (type == ActionTypeEnum.Button)
			{
				if (ButtonType == ButtonTypeEnum.Custom)
				{
					// A custom button with Width 120 gives "120dip", while template widths come
					// back as bare numbers such as "120".
					return string.Format("{0}dip", Width);
				}

				actionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
			}
			else if (type == ActionTypeEnum.Image)
			{
				actionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			}

			if (actionNode != null)
			{
				XmlAttribute widthAttr = actionNode.Attributes["width"];

				int width = 0;
				if (widthAttr != null && widthAttr.Value != null && int.TryParse(widthAttr.Value, out width) && width != 0)
				{
					return width.ToString();
				}
			}
			return null;
		}
	}
}
