using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using System.ComponentModel;
using System.Xml;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using System.Text;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Exceptions;
using System.Collections.Generic;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Defaults;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}
		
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

		[NodePropertyDefinition]
		[Category("Layout")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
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
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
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

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultResolver(typeof(Genexus.Common.Resolvers.ControlClassDefaultResolver))]
		[BaseClassType(BaseClassTypesEnum.Class)]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(0)]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public int Width
		{
			get { return GetPropertyValue<int>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(0)]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public int Height
		{
			get { return GetPropertyValue<int>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		[NodePropertyDefinition]
		[Category("Toolbar properties")]
		[DefaultValue(ToolbarActionPriority.Normal)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ToolbarActionPriority Priority
		{
			get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
			set { SetPropertyValue("Priority", value); }
		}
	
		/// <summary>
		/// Action nodes are always included, whatever their parent or properties.
		/// </summary>
		public override bool IsIncluded()
		{
			return true;
		}

        /// <summary>
        /// Type, Variant and ButtonType take defaults from the layout slot of the parent actions
        /// node; every other property, or a null result, falls back to the base default list.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
			// Unset the value of the properties that are not yet resolved.

			value = null;

			// Set the default value of the Type property.
			if(propertyName == "Type")
            {
				value = GetTypeDefaultValue();
			}
			// Set the default value of the Variant property.
			else if (propertyName == "Variant")
			{
				value = GetVariantDefaultValue();
			}
			// Set the default value of the ButtonType property.
			else if (propertyName == "ButtonType")
			{
				value = GetButtonTypeDefaultValue();
			}

			// If the property has still not been resolved, call the base method to get the default value from the default properties list.
			if (value == null)
            {
				// Reached only for properties not handled above, since the three helpers always
				// return a value.
				return base.GetDefaultValue(propertyName, properties, out value);
            }
			
			return true;
        }

		/// <summary>
		/// Resolves the default value for the Type property based on the layout slot of the parent actions node.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			var parent = Parent as ActionsNode;

			// If the parent actions node is assigned to a layout slot, the default is taken from that slot in the layout definition.
			if (parent != null && !string.IsNullOrEmpty(parent.LayoutSlotName))
			{
				// Get the default action group for the layout slot in which the action node has been added.
				LayoutDefinitionActionsNode defaultActionGroup =  (Parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements() as BaseDesignerNode)
					.GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => (string) acts.InternalName == (string) parent.LayoutSlotName);

				if (defaultActionGroup != null)
                {
					return defaultActionGroup.DefaultType;
				}
			}

			// Used when there is no parent actions node, no slot name, or no matching group in the
			// layout definition.
			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Resolves the default value for the ButtonType property based on the layout slot of the parent actions node.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			var parent = Parent as ActionsNode;

			// If the parent actions node is assigned to a layout slot, the default is taken from that slot in the layout definition.
			if (parent != null && !string.IsNullOrEmpty(parent.LayoutSlotName))
			{
				// Get the default action group for the layout slot in which the action node has been added.
				LayoutDefinitionActionsNode defaultActionGroup = (Parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements() as BaseDesignerNode)
					.GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => (string)acts.InternalName == (string)parent.LayoutSlotName);

				if (defaultActionGroup != null)
				{
					return defaultActionGroup.DefaultButtonType;
				}
			}

			return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Resolves the default value for the Variant property based on the layout slot of the parent actions node.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			var parent = Parent as ActionsNode;

			// If the parent actions node is assigned to a layout slot, the default is taken from that slot in the layout definition.
			if (parent != null && !string.IsNullOrEmpty(parent.LayoutSlotName))
			{
				// Get the default action group for the layout slot in which the action node has been added.
				LayoutDefinitionActionsNode defaultActionGroup = (Parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements() as BaseDesignerNode)
					.GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => (string)acts.InternalName == (string)parent.LayoutSlotName);

				if (defaultActionGroup != null)
				{
					return defaultActionGroup.DefaultVariant;
				}
			}

			return ButtonVariantEnum.HighPriority;
		}
		
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
			switch (propertyName)
            {
				case "Type":
					// Toolbar actions have no Type choice; they are always rendered as toolbar
					// items.
					return IsIncludedInToolbar() ? false : true;
				
				case "Priority":
					return IsIncludedInToolbar() ? true : false;
				
				case "NoSkip":
					// NoSkip is offered only for actions placed outside an actions node.
					return !(this.Parent is ActionsNode);
					
				case "Image":
				case "ImagePosition":
				case "DisabledImage":
					if (IsIncludedInToolbar())
						return false;
					return Type == ActionTypeEnum.Image;

				case "ButtonType":
				case "Variant":
					if(IsIncludedInToolbar())
						return false;
					return Type == ActionTypeEnum.Button;

				case "Class":
					// Class is shown for custom buttons and for every toolbar action, since both
					// are generated with an explicit class.
					if (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom)
						return true;
					return IsIncludedInToolbar();

				case "Width":
				case "Height":
				case "InvisibleMode":
					// Size and invisible mode apply only to custom buttons outside a toolbar;
					// template buttons take them from the layout definition.
					return (ButtonType == ButtonTypeEnum.Custom) && IsIncludedInToolbar() == false && Type == ActionTypeEnum.Button;
			}

			return true;
        }
		
		private string GetButtonActionLayoutObjectControlId()
        {
            // The control id must match a controlName in the layout definition, e.g. Level2 with
            // HighPriority looks up "Action_Level2_HighPriority"; renaming enum members breaks the
            // lookup.
            return "Action_" + ButtonType.ToString() + "_" + Variant.ToString();
        }

		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Generates the appropriate layout for an action node, by using the container or type specific methods.
			var parent = Parent as ActionsNode;
			ActionTypeEnum actionType = this.Type;

            // Any parent actions node whose render is not List (toolbar or otherwise) takes the
            // toolbar path, so Type and ButtonType are ignored there; GetEstimatedHeight uses the
            // same test to return 0.
            if (parent is ActionsNode && parent.Render != ActionsNode.ActionsRender_Enum.List)
            {
                return GetLayoutForToolbarAction(layoutRoot);
            }
			else if (actionType == ActionTypeEnum.Button)
			{
				// Level 1 actions are only generated when the settings allow it.
				if (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout == false && ButtonType == ButtonTypeEnum.Level1)
				{
					return null;
				}
				
				return GetLayoutForButtonAction(layoutRoot);
			}
			else if (actionType == ActionTypeEnum.Image)
			{
				return GetLayoutForImageAction(layoutRoot);
			}

			// Reached when the node is not under a non-List actions node and Type is neither
			// Button nor Image.
			throw new Exception.SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, this.Name));
		}

		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
			// Toolbar actions always pass enabled true and use Width, Height and Class even though
			// those properties are hidden in the editor for toolbar actions.
			sb.Append(SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height, this.GetCaption(layoutRoot), true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class));
			sb.Append(SDLayoutHelper.EndActionBarItem());
			return sb.ToString();
		}

		private string GetLayoutForImageAction(XmlNode layoutRoot)
        {
			XmlNode action = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			
			if (action == null)
				throw new Exception.SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));

			// The template node is cloned so the layout definition itself is never modified; every
			// generated action starts from the unchanged template.
			var actionClone = action.Clone();
			SDLayoutHelper.SetProperty(actionClone, "controlName", this.GetControlNameFromId("Action"));
			// Image actions always get an empty caption, whatever the node's Caption holds.
			SDLayoutHelper.SetProperty(actionClone, "caption", string.Empty);
			SDLayoutHelper.SetProperty(actionClone, "onClickEvent", this.GetEventNameFromId("Event"));
			SDLayoutHelper.SetProperty(actionClone, "image", this.Image);
			SDLayoutHelper.SetProperty(actionClone, "enabled", true);
			SDLayoutHelper.SetProperty(actionClone, "disabledImage", this.DisabledImage);

			return actionClone.OuterXml;
		}

		/// <summary>
		/// Generates the layout for a button action node.
		/// </summary>
		/// <remarks>
		/// This method is accessible for testing purposes.
		/// </remarks>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
        {
            ButtonTypeEnum buttonType = ButtonType;
            // Only these three button types have templates in the layout definition; any other
            // value except Custom reaches the exception below.
            if (buttonType == ButtonTypeEnum.Level1 || buttonType == ButtonTypeEnum.Level2 || buttonType == ButtonTypeEnum.IconPromo)
            {
                XmlNode action = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
                if (action == null)
                    throw new Exception.SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));

                var actionClone = action.Clone();
                SDLayoutHelper.SetProperty(actionClone, "controlName", this.GetControlNameFromId("Action"));
                SDLayoutHelper.SetProperty(actionClone, "caption", this.GetCaption(layoutRoot));
                SDLayoutHelper.SetProperty(actionClone, "onClickEvent", this.GetEventNameFromId("Event"));
                SDLayoutHelper.SetProperty(actionClone, "image", this.Image);
                SDLayoutHelper.SetProperty(actionClone, "enabled", true);
                SDLayoutHelper.SetProperty(actionClone, "disabledImage", this.DisabledImage);
                SDLayoutHelper.SetProperty(actionClone, "imagePosition", this.ImagePosition);
                return actionClone.OuterXml;
            }
            else if (buttonType == ButtonTypeEnum.Custom)
            {
                // Custom buttons are built from the node's own properties instead of a layout
                // template, and use Caption directly, so the Android capitalization setting is not
                // applied to them.
                return SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height, this.Caption, true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class);
            }
            // Reached for button types with neither a template nor custom generation.
            throw new Exception.SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, this.Name));
        }

		/// <summary>
		/// Returns the caption to generate for the node. 
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
        {
			SDPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
            // Captions are upper-cased only when the target OS is Android and the setting is
            // enabled; toolbar and template buttons share this rule.
            return (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, ((KBObjectPart)this.FormDesignerPart).Model) == SDOSEnum.Android && settings.CapitalizeAndroidActionDescriptions) ? this.Caption.ToUpperInvariant() : this.Caption;
        }

        /// <summary>
        /// Gets the estimated height to auto generate for the action.
        /// </summary>
        /// <returns>An estimated height of the action.
        /// If it doesn't include the height, returns 0.</returns>
        internal int GetEstimatedHeight(XmlNode layoutRoot)
        {
			XmlAttribute heightAttribute;
			ActionsNode parent = Parent as ActionsNode;

            // The height is only set for actions outside of an actions node or in an actions node rendered as a list.
			if (parent != null && parent.Render != ActionsNode.ActionsRender_Enum.List)
			{
				return 0;
			}

			ActionTypeEnum actionType = this.Type;
			XmlNode action = null;
			if (actionType == ActionTypeEnum.Button)
			{
				// Mirrors the Level1 filter in GetLayout, so a suppressed action contributes no
				// height.
				if (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || this.ButtonType != ButtonTypeEnum.Level1)
				{
					action = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				}
			}
			else if (actionType == ActionTypeEnum.Image)
			{
				action = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			}

			if (action != null)
			{
				heightAttribute = (action.Attributes["height"] as XmlAttribute);
				if (heightAttribute != null)
				{
				    // int.Parse throws on a non-numeric height attribute, unlike the width path,
				    // which uses TryParse and returns null instead.
				    return int.Parse(heightAttribute.Value);
				}
			}
			return 0;
		}

		internal bool IsIncludedInToolbar()
		{
			// Only the Toolbar render counts here, whereas GetLayout sends any non-List render to
			// the toolbar path.
			return (this.Parent is ActionsNode) && (this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}
		/// <summary>
		/// Gets the estimated width to auto generate for the action.
		/// </summary>
		/// <returns>An estimated width of the action.
		/// If it doesn't include the width, returns null.</returns>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
        {
			int widthPixels = 0;
            if (this.Type == ActionTypeEnum.Button)
            {
				if (ButtonType == ButtonTypeEnum.Custom)
                {
					// Custom buttons report their own Width property in dip units, e.g. Width 120
					// gives "120dip", while template widths come back as bare numbers such as
					// "88".
					return string.Format("{0}dip", this.Width);
				}
				else
				{
					XmlNode action = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
					if (action != null)
					{
						widthPixels = 0;
                        XmlAttribute widthAttribute = (action.Attributes["width"] as XmlAttribute);
						// A missing, null or non-numeric width makes the estimate unknown (null)
						// rather than zero; a parsed 0 falls through to the final null as well, so
						// callers never receive "0".
						if (widthAttribute == null || widthAttribute.Value == null || int.TryParse(widthAttribute.Value, out widthPixels) == false)
						{
							return null;
						}

						if (widthPixels != 0)
							return widthPixels.ToString();
                    }
				}
			}
			else if (this.Type == ActionTypeEnum.Image)
			{
				XmlNode action = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
				if (action != null)
				{
					widthPixels = 0;
					XmlAttribute widthAttribute = (action.Attributes["width"] as XmlAttribute);

					if (widthAttribute == null || widthAttribute.Value == null || int.TryParse(widthAttribute.Value, out widthPixels) == false)
					{
						return null;
					}

					if (widthPixels != 0)
						return widthPixels.ToString();
				}
			}

			return null;
        }

	}
}
