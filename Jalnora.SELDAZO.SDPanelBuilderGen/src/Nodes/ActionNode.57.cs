/*
 * Represents one action of a panel in the designer. It keeps its settings in a property bag, takes
 * defaults from the layout definition slot named by its parent actions node, and hides properties
 * that do not apply. It also turns itself into layout XML. GetLayout takes one of three paths: a
 * toolbar item built by SDLayoutHelper when the parent ActionsNode renders as a toolbar; a copy of
 * an image template action found in the layout root; or a button that is either copied from a
 * template keyed by button type and variant, or built directly for Custom buttons.
 * GetEstimatedHeight and GetEstimatedWidth read the same template actions, so their results track
 * what GetLayout would emit.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.ComponentModel;
using Artech.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using System.Linq;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common.Resolvers;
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
		/// Falls back to the base caption when InternalName is null or empty; otherwise the
		/// internal name is shown.
		/// </summary>
		public override string InternalCaption
		{
			get 
			{ 
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;

				return this.InternalName; 
			}
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[Category("Layout")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue(Region_Enum.Left)]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition]
		public ButtonTypeEnum ButtonType
		{
			get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
			set { SetPropertyValue("ButtonType", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public ButtonVariantEnum Variant
		{
			get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
			set { SetPropertyValue("Variant", value); }
		}

		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue(ImagePositionEnum.AboveText)]
		public ImagePositionEnum ImagePosition
		{
			get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
			set { SetPropertyValue("ImagePosition", value); }
		}

		/// <summary>
		/// The CSS class for the button action.
		/// </summary>
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.SDCallableControlWebPanel)]
		[DefaultValue("")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}
		
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(0)]
		public int Width
		{
			get { return GetPropertyValue<int>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(0)]
		public int Height
		{
			get { return GetPropertyValue<int>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		[Category("Toolbar properties")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue(ToolbarActionPriority.Normal)]
		public ToolbarActionPriority Priority
		{
			get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
			set { SetPropertyValue("Priority", value); }
		}

		public override bool IsIncluded()
		{
			// Every action node counts as included, whatever its parent.
			return true;
		}

		/// <summary>
		/// Only ButtonType, Variant and Type get values here; any other name leaves value null and
		/// falls through to the base resolver. For these three names the helpers return a boxed
		/// value or their enum fallback, so they reach the base resolver only if a matched slot's
		/// default is itself null.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "ButtonType")
			{
				value = this.GetButtonTypeDefaultValue();
			}
			else if (propertyName == "Variant")
			{
				value = this.GetVariantDefaultValue();
			}
			else if (propertyName == "Type")
			{
				value = this.GetTypeDefaultValue();
			}

			if (value != null)
				return true;

            return base.GetDefaultValue(propertyName, properties, out value);
        }

		/// <summary>
		/// Applies only under an ActionsNode with a non-empty LayoutSlotName. It searches the
		/// enclosing LayoutContentNode's layout definition for actions nodes whose InternalName
		/// equals that slot name, and the first match wins. With no such parent, slot or match the
		/// result is Button.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				ActionsNode parentActions = this.Parent as ActionsNode;
				if (!string.IsNullOrEmpty(parentActions.LayoutSlotName))
				{
					LayoutDefinitionActionsNode layoutAction = ((LayoutContentNode)parentActions.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parentActions.LayoutSlotName);
					if (layoutAction != null)
						return layoutAction.DefaultType;
				}
			}

			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Same slot lookup as GetTypeDefaultValue, taking the slot's DefaultButtonType; without a
		/// match the default is Level2.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				ActionsNode parentActions = this.Parent as ActionsNode;
				if (!string.IsNullOrEmpty(parentActions.LayoutSlotName))
				{
					LayoutDefinitionActionsNode layoutAction = ((LayoutContentNode)parentActions.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parentActions.LayoutSlotName);
					if (layoutAction != null)
						return layoutAction.DefaultButtonType;
				}
			}

			return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Same slot lookup again, taking DefaultVariant; without a match the default is
		/// HighPriority.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				ActionsNode parentActions = this.Parent as ActionsNode;
				if (!string.IsNullOrEmpty(parentActions.LayoutSlotName))
				{
					LayoutDefinitionActionsNode layoutAction = ((LayoutContentNode)parentActions.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parentActions.LayoutSlotName);
					if (layoutAction != null)
						return layoutAction.DefaultVariant;
				}
			}

			return ButtonVariantEnum.HighPriority;
		}		

		/// <summary>
		/// In a toolbar, only Class, Priority and the unlisted properties show, and Type, Variant,
		/// ButtonType, image and size settings are hidden. Outside a toolbar, a Custom button shows
		/// Height, Width, InvisibleMode and Class; a Level2 button shows neither. Image properties
		/// show only for image actions.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Height":
				case "Width":
                case "InvisibleMode":
                    return this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom && !this.IsIncludedInToolbar();

				case "Type":
                    return !this.IsIncludedInToolbar();

				case "Variant":
					return !this.IsIncludedInToolbar() && this.Type == ActionTypeEnum.Button;

				case "Image":
				case "DisabledImage":
				case "ImagePosition":
					return !this.IsIncludedInToolbar() && this.Type == ActionTypeEnum.Image;

				case "ButtonType":
					return !this.IsIncludedInToolbar() && this.Type == ActionTypeEnum.Button;

				case "Class":
					return (this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom) || this.IsIncludedInToolbar();

				case "NoSkip":
					// Hidden under any ActionsNode parent, whether or not it renders as a toolbar.
					return !(this.Parent is ActionsNode);

				case "Priority":
					return this.IsIncludedInToolbar();
			}

			// Properties not listed above are always visible.
			return true;
		}

		#region Layout Methods
		/// <summary>
		/// Names the template action in the layout root, so a Level2 button with HighPriority
		/// variant looks up "Action_Level2_HighPriority".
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
		/// The toolbar check comes before the Type switch, so a toolbar action ignores Type and
		/// ButtonType entirely.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			var parentActions = this.Parent as ActionsNode;
			if (parentActions != null && parentActions.Render == ActionsNode.ActionsRender_Enum.Toolbar)
				return GetLayoutForToolbarAction(layoutRoot);

			switch (Type)
			{
				case ActionTypeEnum.Button:
					// A Level1 button yields null instead of markup unless
					// GenerateLevel1ActionsInLayout is on, so callers must cope with a null
					// layout; GetEstimatedHeight mirrors this by returning 0.
					if (!this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout && this.ButtonType == ButtonTypeEnum.Level1)
						return null;
					return GetLayoutForButtonAction(layoutRoot);
				case ActionTypeEnum.Image:
					return this.GetLayoutForImageAction(layoutRoot);
				default:
					// Any Type other than Button or Image raises a designer exception naming the
					// action.
					throw new SDPanelDesignerException(String.Format(Messages.UnsupportedTypeAction, this.Name));					
			}
		}

		/// <summary>
		/// Wraps the action markup between begin and end action bar items that carry Priority; the
		/// caption goes through GetCaption, so Android capitalization applies here too.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder actionLayout = new StringBuilder();
			actionLayout.Append(SDLayoutHelper.BeginActionBarItem(Priority));
			actionLayout.Append(SDLayoutHelper.Action(this.FormDesignerPart.GetControlNameFromId("Action"),
				this.FormDesignerPart.GetEventNameFromId("Event"),
				this.Width,
				this.Height,
				this.GetCaption(layoutRoot),
				visible: true,
				inVisibleMode: this.InvisibleMode,
				enabled: true,
				image: this.Image,
				disabledImage: this.DisabledImage,
				imagePosition: this.ImagePosition,
				@class: this.Class));
			actionLayout.Append(SDLayoutHelper.EndActionBarItem());
			return actionLayout.ToString();
		}

		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// The XPath matches the first action element anywhere under the layout root whose
			// controlName is "Action_Image".
			XmlNode imageAction = (XmlNode)layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			if (imageAction != null)
			{
				// The template is cloned so that its attributes in the layout root stay unchanged
				// for the next action that uses it.
				imageAction = (XmlNode)imageAction.Clone();
				SDLayoutHelper.SetProperty(imageAction, "controlName", this.FormDesignerPart.GetControlNameFromId("Action"));
				// Image actions always get an empty caption, whatever Caption holds.
				SDLayoutHelper.SetProperty(imageAction, "caption", string.Empty);
				SDLayoutHelper.SetProperty(imageAction, "onClickEvent", this.FormDesignerPart.GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(imageAction, "image", this.Image);
				SDLayoutHelper.SetProperty(imageAction, "enabled", true);
				SDLayoutHelper.SetProperty(imageAction, "disabledImage", this.DisabledImage);
				return imageAction.OuterXml;
			}
			else
			{
				// The error message is formatted with ButtonType and Variant even though the
				// missing template is the image one.
				throw new SDPanelDesignerException(String.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
			}
		}

		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			// Level2, Level1 and UploadFile copy a template from the layout; Custom is built from
			// this node's own size, class and visibility settings; any other value throws.
			ButtonTypeEnum buttonType = this.ButtonType;

			// Standard button types
			if (buttonType == ButtonTypeEnum.Level2 ||
				buttonType == ButtonTypeEnum.Level1 ||
				buttonType == ButtonTypeEnum.UploadFile)
			{
				XmlNode buttonAction = (XmlNode)layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
				if (buttonAction != null)
				{
					buttonAction = (XmlNode)buttonAction.Clone();
					SDLayoutHelper.SetProperty(buttonAction, "controlName", this.FormDesignerPart.GetControlNameFromId("Action"));
					// Template buttons take their caption from GetCaption, while the Custom branch
					// below passes Caption unchanged.
					SDLayoutHelper.SetProperty(buttonAction, "caption", this.GetCaption(layoutRoot));
					SDLayoutHelper.SetProperty(buttonAction, "onClickEvent", this.FormDesignerPart.GetEventNameFromId("Event"));
					SDLayoutHelper.SetProperty(buttonAction, "image", this.Image);
					SDLayoutHelper.SetProperty(buttonAction, "enabled", true);
					SDLayoutHelper.SetProperty(buttonAction, "disabledImage", this.DisabledImage);
					SDLayoutHelper.SetProperty(buttonAction, "imagePosition", this.ImagePosition);
					// OuterXml returns the copied element with its overridden attributes, as a
					// standalone fragment.
					return buttonAction.OuterXml;
				}
				else
				{
					throw new SDPanelDesignerException(String.Format(Messages.SDLayoutDefinitionDoesNotContainButton, buttonType.ToString(), this.Variant.ToString()));
				}
			}
			// Custom button type
			else if (buttonType == ButtonTypeEnum.Custom)
			{
				return SDLayoutHelper.Action(this.FormDesignerPart.GetControlNameFromId("Action"),
						this.FormDesignerPart.GetEventNameFromId("Event"),
						this.Width,
						this.Height,
						this.Caption,
						visible: true,
						inVisibleMode: this.InvisibleMode,
						enabled: true,
						image: this.Image,
						disabledImage: this.DisabledImage,
						imagePosition: this.ImagePosition,
						@class: this.Class);
			}
			else
			{
				throw new SDPanelDesignerException(String.Format(Messages.UnsupportedButtonTypeAction, this.Name));
			}
		}

		/// <summary>
		/// Upper-cases the caption only when the layout targets Android and
		/// CapitalizeAndroidActionDescriptions is on, so "Save" becomes "SAVE"; ToUpper uses the
		/// current culture.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android)
			{
				SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
				if (settings.CapitalizeAndroidActionDescriptions)
				{
					return this.Caption.ToUpper();
				}
			}
			return this.Caption;
		}

		/// <summary>
		/// Returns the height attribute of the template action that GetLayout would copy, or 0 when
		/// the action is in a toolbar, when the template or its height attribute is missing, or
		/// when a Level1 button is left out of the layout.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			if (IsIncludedInToolbar())
			{
				// Actions in actionbar don't have a height, the height is
				// calculated on higher level
				return 0;
			}
			else
			{
				XmlNode node = null;
				if (this.Type == ActionTypeEnum.Button)
				{
					// A Custom button also looks up a template by its "Action_Custom_<variant>" id
					// here, so its height comes from such a template if one exists.
					if (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || this.ButtonType != ButtonTypeEnum.Level1)
						node = (XmlNode)layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
				}
				else if (this.Type == ActionTypeEnum.Image)
				{
					node = (XmlNode)layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
				}
				if (node != null)
				{
					XmlAttribute heightAttr = node.Attributes["height"];
					if (heightAttr != null)
					{
						// int.Parse throws if the attribute is not an integer, unlike the TryParse
						// used in GetEstimatedWidth.
						return int.Parse(heightAttr.Value);
					}
				}
				return 0;
			}
		}

		/// <summary>
		/// True only when the direct parent is an ActionsNode that renders as a toolbar; every
		/// toolbar decision in this class goes through this test or the equivalent one in
		/// GetLayout.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			return this.Parent is ActionsNode && ((ActionsNode)this.Parent).Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}

		/// <summary>
		/// Returns a string so it can carry either a bare template width or a "dip" value; null
		/// means no estimate.
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			int width = 0;

			if (this.Type == ActionTypeEnum.Image)
			{
				XmlNode imageAction = (XmlNode)layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
				width = 0;
				XmlAttribute widthAttr = imageAction != null ? imageAction.Attributes["width"] : null;
				// A missing, non-numeric or zero width all give null; for example width="0"
				// returns null, while width="120" returns "120".
				if (widthAttr != null && widthAttr.Value != null && int.TryParse(widthAttr.Value, out width) && width != 0)
				{
					return width.ToString();
				}
				return null;
			}
			else if (this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom)
			{
				// Custom buttons skip the template and report their own Width property in dip
				// units.
				return string.Format("{0}dip", Width);
			}
			else if (this.Type == ActionTypeEnum.Button)
			{
				XmlNode buttonAction = (XmlNode)layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
				width = 0;
				XmlAttribute widthAttr = buttonAction != null ? buttonAction.Attributes["width"] : null;
				if (widthAttr != null && widthAttr.Value != null && int.TryParse(widthAttr.Value, out width) && width != 0)
				{
					return width.ToString();
				}
				return null;
			}

            // Reached for any Type other than Image or Button, which returns no width estimate.
            return null;
		}

		#endregion

	}
}
