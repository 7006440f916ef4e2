/*
 * Defines a designer node for one action: it stores its properties in the node's property bag,
 * works out their defaults and visibility from where the node sits, and renders the action as
 * layout XML. The defaults for Type, ButtonType and Variant come from the layout definition
 * actions node whose InternalName matches the parent ActionsNode's LayoutSlotName; if there is no
 * match, fixed values are used. GetLayout picks one of three paths. Actions in a toolbar and
 * custom buttons build their markup through SDLayoutHelper. Level1–Level3 buttons and image
 * actions clone a template action element from the layout root, found by controlName, and
 * overwrite its attributes for this instance. GetEstimatedHeight and GetEstimatedWidth read size
 * attributes from those same templates.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using LanviRa.Resources;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common.Resolvers;

using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof (Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		/// <summary>
		/// The user-entered InternalName wins, and the base caption is used only when InternalName
		/// is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return (string.IsNullOrEmpty(InternalName)) ? base.InternalCaption : InternalName;
			}
		}

		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Visibility is decided in IsVisibleProperty and the default in GetDefaultValue. Inside a
		/// toolbar this property is hidden, and GetLayout ignores it there.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.Category("Layout")]
		[System.ComponentModel.DefaultValue(Region_Enum.Left)]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// Visible only when Type is Button and the action is outside a toolbar. Its default comes
		/// from the matching layout slot, or Level2.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[System.ComponentModel.Category("Appearance")]
		public ButtonTypeEnum ButtonType
		{
			get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
			set { SetPropertyValue("ButtonType", value); }
		}

		/// <summary>
		/// Together with ButtonType, Variant forms the template controlName used to find the button
		/// markup in the layout definition.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[System.ComponentModel.Category("Appearance")]
		public ButtonVariantEnum Variant
		{
			get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
			set { SetPropertyValue("Variant", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[System.ComponentModel.DefaultValue(ImagePositionEnum.AboveText)]
		public ImagePositionEnum ImagePosition
		{
			get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
			set { SetPropertyValue("ImagePosition", value); }
		}

		/// <summary>
		/// Shown for custom buttons, and for any action inside a toolbar.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[BaseClassType(BaseClassTypesEnum.SDLayoutDesigner)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue("")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// Used only for custom buttons. GetEstimatedWidth reports it as a dip value, so the
		/// default 0 gives "0dip".
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue(0)]
		public int Width
		{
			get { return GetPropertyValue<int>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue(0)]
		public int Height
		{
			get { return GetPropertyValue<int>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.Category("Toolbar properties")]
		[System.ComponentModel.DefaultValue(ToolbarActionPriority.Normal)]
		public ToolbarActionPriority Priority
		{
			get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
			set { SetPropertyValue("Priority", value); }
		}

		/// <summary>
		/// Always true, whatever the parent or the property values.
		/// </summary>
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Handles three property names itself and always reports them as resolved. Any other name
		/// goes to the base, which sets value and the return result.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Type")
			{
				value = GetTypeDefaultValue();
				return true;
			}

			if (propertyName == "ButtonType")
			{
				value = GetButtonTypeDefaultValue();
				return true;
			}

			if (propertyName == "Variant")
			{
				value = GetVariantDefaultValue();
				return true;
			}

			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Example: the parent is an ActionsNode with LayoutSlotName "Top", and the enclosing
		/// LayoutContentNode's layout definition has an actions node named "Top"; that node's
		/// DefaultType is returned. With no parent ActionsNode, an empty slot name or no match, the
		/// result is Button.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				ActionsNode actionParent = this.Parent as ActionsNode;
			
				// An empty slot name skips the lookup entirely, so the fixed fallback is used.
				if (!string.IsNullOrEmpty(actionParent.LayoutSlotName))
				{
					//obtain the layout definition action corresponding to the slot (action's parent)
					LayoutDefinitionActionsNode acts = actionParent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(act => act.InternalName == actionParent.LayoutSlotName);
					//if we find the corresponding layout action, get the type
					if(acts!=null)
						return acts.DefaultType;
				}
			}

			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Same slot lookup as GetTypeDefaultValue, but reads DefaultButtonType and falls back to
		/// Level2.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				ActionsNode actionParent = this.Parent as ActionsNode;

				if (!string.IsNullOrEmpty(actionParent.LayoutSlotName))
				{
					//obtain the layout definition action corresponding to the slot (action's parent)
					LayoutDefinitionActionsNode acts = actionParent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(act => act.InternalName == actionParent.LayoutSlotName);
					//if we find the corresponding layout action, get the type
					if (acts != null)
						return acts.DefaultButtonType;
				}
			}

			return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Same slot lookup again, reading DefaultVariant and falling back to HighPriority.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				ActionsNode actionParent = this.Parent as ActionsNode;

				if (!string.IsNullOrEmpty(actionParent.LayoutSlotName))
				{
					//obtain the layout definition action corresponding to the slot (action's parent)
					LayoutDefinitionActionsNode acts = actionParent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(act => act.InternalName == actionParent.LayoutSlotName);
					//if we find the corresponding layout action, get the type
					if (acts != null)
						return acts.DefaultVariant;
				}
			}

			return ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// Toolbar membership splits the properties. Priority shows only inside a toolbar, while
		/// Type, ButtonType, Variant and the image properties are hidden there. Any name not listed
		/// here is visible.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Priority":
					{
						return IsIncludedInToolbar();
					}
				// Hidden under any ActionsNode parent, whatever its render mode.
				case "NoSkip":
					{
						return !(this.Parent is ActionsNode);
					}
				case "Type":
					{
						return !IsIncludedInToolbar();
					}
				case "ButtonType":
				case "Variant":
					{
						if (IsIncludedInToolbar())
							return false;
						return (this.Type == ActionTypeEnum.Button);
					}
				case "Class":
					{
						// A custom button shows Class even outside a toolbar; otherwise Class
						// appears only in a toolbar.
						if ((this.Type == ActionTypeEnum.Button) && (this.ButtonType == ButtonTypeEnum.Custom))
							return true;
						return IsIncludedInToolbar();
					}
				case "Image":
				case "DisabledImage":
				case "ImagePosition":
					{
						if (IsIncludedInToolbar())
							return false;
						return (this.Type == ActionTypeEnum.Image);
					}
				case "InvisibleMode":
				case "Width":
				case "Height":
					{
						// Size and invisible mode apply only to a custom button outside a toolbar.
						// For example, Type Button with ButtonType Level2 hides all three.
						if ((this.Type == ActionTypeEnum.Button) && (this.ButtonType == ButtonTypeEnum.Custom))
							return !IsIncludedInToolbar();
						return false;
					}
				default:
					{
						break;
					}
			}

			return true;
		}

		/// <summary>
		/// Calculates and returns the button action object layout id
		/// </summary>
		private string GetButtonActionLayoutObjectControlId()
		{
			// Example: ButtonType Level2 and Variant HighPriority give
			// "Action_Level2_HighPriority". An action element in the layout definition must carry
			// this exact controlName for the template lookups to succeed.
			return "Action_" + this.ButtonType.ToString() + "_" + this.Variant.ToString();
		}

		/// <summary>
		/// Calculates and returns the image action object layout id
		/// </summary>
		private string GetImageActionLayoutObjectControlId()
		{
			// Every image action shares one template id, whatever its variant or button type.
			return "Action_Image";
		}

		/// <summary>
		/// The toolbar check comes before Type, so a toolbar action renders the same way whatever
		/// its Type. Callers must accept null, which is returned for a Level1 button when the
		/// GenerateLevel1ActionsInLayout setting is off. Any Type other than Button or Image
		/// throws.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The type of the action can be defined by an external parent if the action is in a toolbar or in any other similar component
			// If it is not defined explicitly, it will depend on the Type associated with the LayoutDefinition define by a Layout Definition item

			if ((this.Parent is ActionsNode) && (((ActionsNode)this.Parent).Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				return GetLayoutForToolbarAction(layoutRoot);
			}

			ActionTypeEnum t = this.Type;

			if (t == ActionTypeEnum.Button)
			{
				// Skips Level1 buttons when the setting is off. GetEstimatedHeight applies the
				// same condition so it matches the output.
				if ((!this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout) && (this.ButtonType == ButtonTypeEnum.Level1))
					return null;

				return GetLayoutForButtonAction(layoutRoot);
			}
			else if (t == ActionTypeEnum.Image)
			{
				return GetLayoutForImageAction(layoutRoot);
			}
			else
			{
				throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, this.Name));
			}
		}

		/// <summary>
		/// Builds the markup directly, with no template lookup: SDLayoutHelper.Action output
		/// wrapped between a bar item opened with Priority and its closing item. Visible and
		/// Enabled are fixed to true.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder layout = new StringBuilder();

			layout.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));

			layout.Append(SDLayoutHelper.Action(
				this.GetControlNameFromId("Action"),
				this.GetEventNameFromId("Event"),
				Width,
				Height,
				GetCaption(layoutRoot),
				true/*Visible*/,
				InvisibleMode,
				true/*Enabled*/,
				Image,
				DisabledImage,
				this.ImagePosition,
				this.Class));

			layout.Append(SDLayoutHelper.EndActionBarItem());

			return layout.ToString();
		}

		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// The XPath searches every depth of layoutRoot and takes the first action element
			// whose controlName equals the fixed image template id.
			XmlNode imageAction = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));

			if (imageAction != null)
			{
				// The template is cloned so that overwriting attributes leaves layoutRoot
				// unchanged for the next action that reuses the same template.
				imageAction = imageAction.Clone();

				SDLayoutHelper.SetProperty(imageAction, "controlName", this.GetControlNameFromId("Action"));

				// Image actions always get an empty caption, so the node's Caption is not used on
				// this path.
				SDLayoutHelper.SetProperty(imageAction, "caption", string.Empty);

				SDLayoutHelper.SetProperty(imageAction, "onClickEvent", this.GetEventNameFromId("Event"));

				SDLayoutHelper.SetProperty(imageAction, "image", this.Image);

				SDLayoutHelper.SetProperty(imageAction, "enabled", true);

				// Unlike the button path, imagePosition is not overwritten here, so the template's
				// value is kept.
				SDLayoutHelper.SetProperty(imageAction, "disabledImage", this.DisabledImage);

				return imageAction.OuterXml;
			}

			throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
		}

		/// <summary>
		/// Custom buttons are built from the node's own properties and use Caption directly,
		/// without the Android capitalization in GetCaption. Level1–Level3 go on to the template
		/// path. Any other value throws.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			switch (this.ButtonType)
			{
				case ButtonTypeEnum.Level1:
				case ButtonTypeEnum.Level2:
				case ButtonTypeEnum.Level3:
					break;
				case ButtonTypeEnum.Custom:
					return SDLayoutHelper.Action(
						this.GetControlNameFromId("Action"),
						this.GetEventNameFromId("Event"),
						Width,
						Height,
						Caption,
						true/*Visible*/,
						InvisibleMode,
						true/*Enabled*/,
						Image,
						DisabledImage,
						this.ImagePosition,
						this.Class);
				default:
					throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, this.Name));
			}

			// The template id combines ButtonType and Variant, so each pair needs its own element
			// in the layout definition.
			XmlNode xmlActionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));

			if (xmlActionNode != null)
			{
				// The clone keeps the shared template in layoutRoot unchanged.
				xmlActionNode = xmlActionNode.Clone();

				SDLayoutHelper.SetProperty(xmlActionNode, "controlName", this.GetControlNameFromId("Action"));

				// The caption goes through GetCaption so the Android capitalization setting
				// applies.
				SDLayoutHelper.SetProperty(xmlActionNode, "caption", GetCaption(layoutRoot));

				SDLayoutHelper.SetProperty(xmlActionNode, "onClickEvent", this.GetEventNameFromId("Event"));

				SDLayoutHelper.SetProperty(xmlActionNode, "image", this.Image);

				SDLayoutHelper.SetProperty(xmlActionNode, "enabled", true);

				SDLayoutHelper.SetProperty(xmlActionNode, "disabledImage", this.DisabledImage);

				SDLayoutHelper.SetProperty(xmlActionNode, "imagePosition", this.ImagePosition);

				return xmlActionNode.OuterXml;
			}

			// Reached when no action element with the computed controlName exists in layoutRoot.
			throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
		}

		/// <summary>
		/// Example: on Android with CapitalizeAndroidActionDescriptions on, "Save" becomes "SAVE".
		/// On any other system, or with the setting off, Caption is returned as it is.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			// The operating system is read from the layout root together with the model.
			if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android)
			{
				//capitalize deffault android caption
				if (settings.CapitalizeAndroidActionDescriptions)
					return Caption.ToUpper();
			}

			return Caption;
		}

		/// <summary>
		/// Toolbar actions add no height. Level1 buttons are skipped when the setting is off,
		/// matching GetLayout returning null for them. A missing template or missing height
		/// attribute gives 0, while a height that is not an integer makes int.Parse throw.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode actionParent = this.Parent as ActionsNode;

			if ((actionParent != null) && (actionParent.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				return 0;
			}

			XmlNode xmlActionNode = null;

			if (Type == ActionTypeEnum.Button)
			{
				// The condition is the inverse of the one in GetLayout, so a height is looked up
				// only for buttons that are actually rendered.
				if (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || (ButtonType != ButtonTypeEnum.Level1))
				{
					xmlActionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
				}
			}
			else if (Type == ActionTypeEnum.Image)
			{
				xmlActionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			}

			if (xmlActionNode != null)
			{
				XmlAttribute heightAttributeValue = xmlActionNode.Attributes["height"];

				if (heightAttributeValue != null)
				{
					return int.Parse(heightAttributeValue.Value);
				}
			}

			return 0;
		}

		/// <summary>
		/// The same test appears inline in GetLayout and GetEstimatedHeight; IsVisibleProperty uses
		/// this method.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			return (this.Parent is ActionsNode) && (((ActionsNode)this.Parent).Render == ActionsNode.ActionsRender_Enum.Toolbar);
		}

		/// <summary>
		/// Returns a string rather than a number. A custom button gives its Width with a unit, for
		/// example 120 gives "120dip". A template gives a bare number such as "80". A zero,
		/// non-numeric or missing width, a missing template, or an unsupported Type gives null.
		/// Toolbar placement and the Level1 setting are not checked here.
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			int width = 0;

			XmlNode xmlActionNode = null;

			XmlAttribute widthAttributeValue = null;

			// Custom buttons never consult a template, because their size is a node property.
			if ((Type == ActionTypeEnum.Button) && (ButtonType == ButtonTypeEnum.Custom))
			{
				return string.Format("{0}dip", this.Width);
			}

			if (Type == ActionTypeEnum.Button)
			{
				xmlActionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
			}
			else if (Type == ActionTypeEnum.Image)
			{
				xmlActionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			}
			else
			{
				return null;
			}

			if (xmlActionNode != null)
			{
				widthAttributeValue = xmlActionNode.Attributes["width"];

				if (widthAttributeValue != null)
				{
					// TryParse makes a non-numeric width attribute return null instead of
					// throwing, unlike the height estimate.
					if (int.TryParse(widthAttributeValue.Value, out width))
					{
						// A parsed width of 0 is treated the same as no width and yields null.
						if (width != 0)
						{
							return width.ToString();
						}
					}
				}
			}

			return null;
		}
	}
}
