/*
 * Models one action in a panel designer tree, keeping its settings through the base class's
 * property get/set calls. GetDefaultValue fills Type, ButtonType and Variant from the layout slot
 * definition that the parent actions node points to. IsVisibleProperty decides which settings
 * show, based on the action type, the button type and whether the parent renders as a toolbar.
 * GetLayout and its helpers turn the action into markup strings, either by cloning a template
 * action element found in the layout definition XML or by building one through SDLayoutHelper. The
 * estimate methods read size attributes from those same template elements.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Enum;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Expressions;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Model.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Editors;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.Packages.Patterns.Expressions.Legacy360;
using Jalnora.Packages.Patterns.Helpers.Expressions;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
    {
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Falls back to the base caption only when InternalName is null or empty, so a named
		/// action shows its internal name.
		/// </summary>
		public override string InternalCaption
		{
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
		/// Its default comes from GetDefaultValue below, which follows the parent's layout slot
		/// definition.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			get {return GetPropertyValue<bool>("NoSkip");}
			set {SetPropertyValue("NoSkip",value);}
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

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ButtonVariantEnum Variant
		{
			get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
			set { SetPropertyValue("Variant", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(ImagePositionEnum.AboveText)]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public ImagePositionEnum ImagePosition
		{
			get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
			set { SetPropertyValue("ImagePosition", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[DefaultValue("")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[BaseClassType(BaseClassTypesEnum.Control)]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class",value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[DefaultValue(0)]
		public int Width
		{
			get { return GetPropertyValue<int>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[DefaultValue(0)]
		public int Height
		{
			get { return GetPropertyValue<int>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Toolbar properties")]
		[DefaultValue(ToolbarActionPriority.Normal)]
		public ToolbarActionPriority Priority
		{
			get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
			set { SetPropertyValue("Priority", value); }
		}

		/// <summary>
		/// Every action is reported as included, whatever its parent or settings.
		/// </summary>
		public override bool IsIncluded()
		{
			return true;
		}
		/// <summary>
		/// Only Type, ButtonType and Variant are resolved here. Whenever the matching helper yields
		/// a non-null value, the method returns true without consulting the base class. Any other
		/// property name reaches the base with value reset to null.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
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
			if (value != null)
			{
				return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}
		
		/// <summary>
		/// The slot lookup runs only when the parent is an ActionsNode with a non-empty
		/// LayoutSlotName. It searches the enclosing LayoutContentNode's layout definition for
		/// actions nodes whose InternalName equals that slot name, and the first match wins. For
		/// example, a slot named "Footer" with a matching definition yields that definition's
		/// DefaultType. An empty slot name or no match yields Button.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				ActionsNode parentNode = this.Parent as ActionsNode;
				
				if (!string.IsNullOrEmpty(parentNode.LayoutSlotName))
				{
					var actions =  parentNode.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parentNode.LayoutSlotName);
					if (actions != null) 
						return actions.DefaultType;
				}
			}
			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Uses the same slot lookup as GetTypeDefaultValue, but reads DefaultButtonType. It falls
		/// back to Level2 when there is no ActionsNode parent, the slot name is empty, or nothing
		/// matches.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				ActionsNode parentNode = this.Parent as ActionsNode;
				if (!string.IsNullOrEmpty(parentNode.LayoutSlotName))
				{
					var actions =  parentNode.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parentNode.LayoutSlotName);
					if (actions != null) 
						return actions.DefaultButtonType;
				}
			}
			return ButtonTypeEnum.Level2;
		}
		
		/// <summary>
		/// Uses the same slot lookup again, reading DefaultVariant, and falls back to HighPriority.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				ActionsNode parentNode = this.Parent as ActionsNode;
				if (!string.IsNullOrEmpty(parentNode.LayoutSlotName))
				{
					var actions =  parentNode.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parentNode.LayoutSlotName);
					if (actions != null) 
						return actions.DefaultVariant;
				}
			}
			return ButtonVariantEnum.HighPriority;
		}
		
		/// <summary>
		/// Visibility depends on the current Type and ButtonType values and on toolbar membership.
		/// For example, a Custom button outside a toolbar shows Width, Height, InvisibleMode and
		/// Class. Inside a toolbar those three are hidden, while Class and Priority are shown.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Type":
					return !this.IsIncludedInToolbar();
				case "NoSkip":
					// NoSkip is shown only when the parent is not an ActionsNode.
					return !(this.Parent is ActionsNode);
				case "InvisibleMode":
				case "Height":
				case "Width":
					// Size and invisible mode apply only to custom buttons, and never inside a
					// toolbar.
					if (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom)
						return !this.IsIncludedInToolbar();
					return false;
				case "Priority":
					return this.IsIncludedInToolbar();
				case "ButtonType":
				case "Variant":
					// Button styling is hidden in toolbars and otherwise shown only for Button
					// actions.
					if (this.IsIncludedInToolbar())
					{
						return false;
					}
					else
					{
						if (Type == ActionTypeEnum.Button)
							return true;
						return false;
					}
				case "DisabledImage":
				case "Image":
				case "ImagePosition":
					// Image settings are shown only for Image actions outside a toolbar.
					if (this.IsIncludedInToolbar())
						return false;
					else
						return Type == ActionTypeEnum.Image;
				case "Class":
					// Class stays visible for a custom button even inside a toolbar.
					if(Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom)
					    return true;
					else
						return this.IsIncludedInToolbar();
				default:
					// Any property name not listed above is visible.
					return true;
			}
		}
		
		#region Layout
		/// <summary>
		/// Builds the controlName used to find this button's template element in the layout
		/// definition. For example, ButtonType Level2 with Variant HighPriority gives
		/// "Action_Level2_HighPriority".
		/// </summary>
		private string GetButtonActionLayoutObjectControlId()
		{
			return "Action_" + this.ButtonType.ToString() +"_" + this.Variant.ToString();
		}

		/// <summary>
		/// Every image action shares one template element, whatever its variant.
		/// </summary>
		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}

		/// <summary>
		/// Toolbar rendering takes precedence over Type, so a toolbar action never consults the
		/// image or button templates. A Level1 button returns null, meaning no markup, when
		/// GenerateLevel1ActionsInLayout is off. A Type other than Image or Button throws.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			var a = Parent as ActionsNode;
			if (a != null && a.Render == ActionsNode.ActionsRender_Enum.Toolbar)
			{
				return GetLayoutForToolbarAction(layoutRoot);
			}
			switch (Type)
			{
				case ActionTypeEnum.Image:
					return GetLayoutForImageAction(layoutRoot);
				case ActionTypeEnum.Button:
					if (!this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout && ButtonType == ButtonTypeEnum.Level1)
					{
						return null;
					}
					return GetLayoutForButtonAction(layoutRoot);
				default:
					throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, this.Name));
			}
		}

		/// <summary>
		/// Wraps a single SDLayoutHelper.Action element between BeginActionBarItem, which receives
		/// the action's Priority, and EndActionBarItem. The caption passes through GetCaption, so
		/// Android capitalization applies here too.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(SDLayoutHelper.BeginActionBarItem(Priority));
			
			sb.Append(SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, GetCaption(layoutRoot), true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class));
			
			sb.Append(SDLayoutHelper.EndActionBarItem());
			
			return sb.ToString();
	    }

		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// The XPath "//" searches the whole layout definition for the first action element
			// with this controlName.
			XmlNode action = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			
			if (action != null)
			{
				// The clone is a deep copy, so the property changes below do not alter the
				// template inside layoutRoot, and later actions still find it unchanged.
				action = action.Clone();
				
				SDLayoutHelper.SetProperty(action, "controlName", this.GetControlNameFromId("Action"));
				// Image actions are written with an empty caption, whatever Caption holds.
				SDLayoutHelper.SetProperty(action, "caption", string.Empty);
				SDLayoutHelper.SetProperty(action, "onClickEvent", this.GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(action, "image", this.Image);
				SDLayoutHelper.SetProperty(action, "enabled", true);
				SDLayoutHelper.SetProperty(action, "disabledImage", this.DisabledImage);

				return action.OuterXml;
			}

			// A missing image template is reported with the ButtonType and Variant texts in the
			// message.
			throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
		}

		/// <summary>
		/// Main, Level1 and Level2 clone their template element by id and overwrite its per-action
		/// attributes, including caption and imagePosition. Custom builds the element entirely from
		/// this node's own Width, Height, InvisibleMode and Class. Any other button type throws.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			switch (this.ButtonType)
			{
				case ButtonTypeEnum.Main:
				case ButtonTypeEnum.Level1:
				case ButtonTypeEnum.Level2:
					XmlNode action = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));

					if (action != null)
					{
						action = action.Clone();
						SDLayoutHelper.SetProperty(action, "controlName", this.GetControlNameFromId("Action"));
						SDLayoutHelper.SetProperty(action, "caption", this.GetCaption(layoutRoot));
						SDLayoutHelper.SetProperty(action, "onClickEvent", this.GetEventNameFromId("Event"));
						SDLayoutHelper.SetProperty(action, "image", this.Image);
						SDLayoutHelper.SetProperty(action, "enabled", true);
						SDLayoutHelper.SetProperty(action, "disabledImage", this.DisabledImage);
						SDLayoutHelper.SetProperty(action, "imagePosition", this.ImagePosition);

						return action.OuterXml;
					}
					
					throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));					
				case ButtonTypeEnum.Custom:
					// Unlike the template branch, this passes Caption as is, without GetCaption's
					// Android capitalization.
					return SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height, this.Caption, true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class);
				default:
					throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, this.Name));
			}

		}

		/// <summary>
		/// Uppercases with the invariant culture only when the CapitalizeAndroidActionDescriptions
		/// setting is on and the layout's operating system is Android. For example, "Save" becomes
		/// "SAVE".
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			if (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().CapitalizeAndroidActionDescriptions && SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android)
			{
				return this.Caption.ToUpperInvariant();
			}

			return this.Caption;
		}

		/// <summary>
		/// Returns 0 for toolbar actions, for Level1 buttons that GetLayout would skip, and when no
		/// template or height attribute exists. Otherwise it reads the height from the same
		/// template GetLayout clones.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode actionsNode = this.Parent as ActionsNode;
			if (actionsNode != null && actionsNode.Render == ActionsNode.ActionsRender_Enum.Toolbar)
			{
				return 0;
			}

			XmlNode node = null;
			if (Type == ActionTypeEnum.Button)
			{
				if (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || this.ButtonType != ButtonTypeEnum.Level1)
				{
					node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				}
			}
			else if (Type == ActionTypeEnum.Image)
			{
				node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			}

			if (node != null)
			{
				XmlAttribute heightAttribute = node.Attributes["height"];
				if (heightAttribute != null)
				{
					// int.Parse throws a FormatException when the attribute text is not an
					// integer.
					return int.Parse(heightAttribute.Value);
				}
			}
			return 0;
		}

		/// <summary>
		/// True only when the parent is an ActionsNode rendered as a Toolbar. IsVisibleProperty
		/// relies on this to hide or show settings.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			return this.Parent is ActionsNode && (this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}

		/// <summary>
		/// Returns the width as text, or null. For Image actions and template-based buttons, it
		/// gives the template's width attribute as a plain number, or null when that attribute is
		/// missing, non-numeric or zero. For a Custom button it gives the node's own Width with a
		/// "dip" suffix, so Width 120 gives "120dip" and Width 0 gives "0dip".
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			if (Type == ActionTypeEnum.Image)
			{
				XmlNode node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
				int width = 0;
				XmlAttribute widthAttribute = node != null ? node.Attributes["width"] : null;
				if (widthAttribute != null)
				{
					if (int.TryParse(widthAttribute.Value, out width))
					{
						if (width != 0)
						{
							return width.ToString();
						}
					}
				}
			}
			else if (Type == ActionTypeEnum.Button && (this.ButtonType == ButtonTypeEnum.Main || this.ButtonType == ButtonTypeEnum.Level1 || this.ButtonType == ButtonTypeEnum.Level2))
			{
				XmlNode node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
				int width = 0;
				XmlAttribute widthAttribute = node != null ? node.Attributes["width"] : null;
				if (widthAttribute != null)
				{
					if (int.TryParse(widthAttribute.Value, out width))
					{
						if (width != 0)
						{
							return width.ToString();
						}
					}
				}
			}
			else if (Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom)
			{
				return string.Format("{0}dip" , this.Width);
			}

			// Reached for Button types outside Main, Level1, Level2 and Custom, and when no usable
			// template width was found.
			return null;
		}
		#endregion
	}

}
