/*
 * Represents one action inside a panel designer and turns it into layout markup. Defaults for
 * Type, ButtonType and Variant come from the layout definition's actions slot that matches the
 * parent ActionsNode's LayoutSlotName, with fixed fallbacks when there is no such slot.
 * IsVisibleProperty decides which properties the grid shows, mostly from Type, ButtonType and
 * whether the parent renders as a toolbar. GetLayout then picks one of three paths: toolbar markup
 * built by SDLayoutHelper, custom button markup built directly, or a cloned template action
 * element from layoutRoot matched by control name. The height and width estimates read the same
 * templates.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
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
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinitionAttribute("Action",
    false,
    "LanviRa.Resources.Icons, Action",
    typeof(LanviRa.Resources.Icons),
    InternalNameVisible = true, 
    InternalNameDescription ="ActionName", 
    CaptionProperties ="InternalName")]
    public partial class ActionNode
        : BaseStandaloneAction,
        INodeIsVisibleProperty,
        ISDLayoutGenerator,
        INodeGetDefaultValue
    {
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }

		/// <summary>
		/// Falls back to the base caption until an internal name is set, so the node is labelled
		/// with its action name once it has one.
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
        /// No DefaultValue attribute is declared here; GetDefaultValue supplies the default through
        /// GetTypeDefaultValue.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ActionTypeEnum Type
        {
            get { return GetPropertyValue<ActionTypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

		/// <summary>
		/// Shown by IsVisibleProperty only when the parent is not an ActionsNode.
		/// </summary>
		[DefaultValue(false)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public Region_Enum Region
        {
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

		/// <summary>
		/// Visible only outside a toolbar and when Type is Button. Its default comes from the
		/// matching slot, or Level2 when there is none.
		/// </summary>
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ButtonTypeEnum ButtonType
		{
			get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
			set { SetPropertyValue("ButtonType", value); }
		}

		/// <summary>
		/// Combined with ButtonType to form the template control name, so each pair needs a
		/// matching action in the layout definition.
		/// </summary>
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ButtonVariantEnum Variant
		{
			get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
			set { SetPropertyValue("Variant", value); }
		}

        /// <summary>
        /// Listed as visible only for Image actions outside a toolbar. It is still written into
        /// button templates and into toolbar and custom button markup.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [DefaultValue(ImagePositionEnum.AboveText)]
        [NodePropertyDefinition]
        public ImagePositionEnum ImagePosition
        {
            get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
            set { SetPropertyValue("ImagePosition", value); }
        }

		/// <summary>
		/// Visible for custom buttons and for every action inside a toolbar.
		/// </summary>
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Level1ToolbarButton)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[DefaultValue("")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// For custom buttons this value is emitted directly, and GetEstimatedWidth reports it with
		/// a dip suffix, for example 120 becomes "120dip".
		/// </summary>
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[NodePropertyDefinition]
		[DefaultValue(0)]
		public int Width
		{
			get { return GetPropertyValue<int>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[NodePropertyDefinition]
		[DefaultValue(0)]
		public int Height
		{
			get { return GetPropertyValue<int>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

        /// <summary>
        /// Shown only for toolbar actions; it is passed to BeginActionBarItem when toolbar markup
        /// is built.
        /// </summary>
        [DefaultValue(ToolbarActionPriority.Normal)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
        [Category("Toolbar properties")]
        public ToolbarActionPriority Priority
        {
            get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
            set { SetPropertyValue("Priority", value); }
        }

		public override bool IsIncluded()
        {
            return true;
        }

		/// <summary>
		/// Each of the three helpers always returns a non-null value, so Type, ButtonType and
		/// Variant are always answered here. A null value marks a property this node does not
		/// handle, and that property falls through to the base resolver.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch(propertyName)
			{
			case "Variant":
				value = this.GetVariantDefaultValue();
				break;
			case "ButtonType":
				value = this.GetButtonTypeDefaultValue();
				break;
			case "Type":
				value = this.GetTypeDefaultValue();
				break;
			default:
				value = null;
				break;
			}
			
			if(value != null)
				return true;

			return base.GetDefaultValue(propertyName, properties, out value);
		}

        /// <summary>
        /// Uses the slot's DefaultType when the parent is an ActionsNode whose slot name matches a
        /// layout definition actions node. In every other case it returns Button.
        /// </summary>
        private object GetTypeDefaultValue()
        {
            ActionsNode parent = this.Parent as ActionsNode;
            if (parent == null || string.IsNullOrEmpty(parent.LayoutSlotName))
            {
				return ActionTypeEnum.Button;
            }
	        
            // Walks up to the enclosing LayoutContentNode and searches its layout definition for
            // actions nodes whose InternalName equals the slot name. When names repeat, the first
            // match wins.
            LayoutDefinitionActionsNode actionsNode =
                parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>()
                .FirstOrDefault(acts =>(acts.InternalName == parent.LayoutSlotName));
            
            if (actionsNode == null)
                return ActionTypeEnum.Button;
	        
            return actionsNode.DefaultType;
        }

		/// <summary>
		/// Same lookup as GetTypeDefaultValue, but it reads DefaultButtonType and falls back to
		/// Level2.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			ActionsNode parent = this.Parent as ActionsNode;
			if (parent == null || string.IsNullOrEmpty(parent.LayoutSlotName))
			{
				return ButtonTypeEnum.Level2;
			}
			
			LayoutDefinitionActionsNode actionsNode = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()
				.GetChildrenByType<LayoutDefinitionActionsNode>()
				.FirstOrDefault(acts => (acts.InternalName == parent.LayoutSlotName));
			
			if (actionsNode == null)
				return ButtonTypeEnum.Level2;
			
			return actionsNode.DefaultButtonType;
		}
		
		/// <summary>
		/// Same lookup again, reading DefaultVariant and falling back to HighPriority.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			ActionsNode parent = this.Parent as ActionsNode;
			if (parent == null || string.IsNullOrEmpty(parent.LayoutSlotName))
			{
				return ButtonVariantEnum.HighPriority;
			}
			
			LayoutDefinitionActionsNode actionsNode = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()
				.GetChildrenByType<LayoutDefinitionActionsNode>()
				.FirstOrDefault(acts => (acts.InternalName == parent.LayoutSlotName));
			
			if (actionsNode == null)
				return ButtonVariantEnum.HighPriority;
			
			return actionsNode.DefaultVariant;
		}

        /// <summary>
        /// Any property name not listed below stays visible.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                // Image-related properties are hidden inside a toolbar even though toolbar markup
                // still passes them through.
                case "Image":
                case "ImagePosition":
                case "DisabledImage":
                    if (this.IsIncludedInToolbar())
                        return false;
                    return this.Type == ActionTypeEnum.Image;
                case "Width":
				case "Height":
				case "InvisibleMode":
					// Size and invisibility settings apply only to a Button action of Custom type
					// that is outside a toolbar, because only that path emits them.
					if (this.Type != ActionTypeEnum.Button || this.ButtonType != ActionNode.ButtonTypeEnum.Custom)
						return false;
					return !this.IsIncludedInToolbar();
                case "NoSkip":
                    return !(this.Parent is ActionsNode);
                case "Type":
                    return !this.IsIncludedInToolbar();
				// A custom button shows Class wherever it is. Any other action shows it only
				// inside a toolbar.
				case "Class":
					if (this.Type == ActionTypeEnum.Button && this.ButtonType == ActionNode.ButtonTypeEnum.Custom)
						return true;
					return this.IsIncludedInToolbar();
				case "Priority":
					return this.IsIncludedInToolbar();
                case "ButtonType":
                case "Variant":
                    if (this.IsIncludedInToolbar())
                        return false;
					return this.Type == ActionTypeEnum.Button;
            }

            return true;
        }
    
		/// <summary>
		/// For example, ButtonType Level2 with Variant HighPriority gives
		/// "Action_Level2_HighPriority", which must equal a controlName attribute in the layout
		/// definition.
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
		/// The toolbar check comes first, so Type is ignored for toolbar actions. A Level1 button
		/// returns null when the settings disable Level1 actions in the layout, meaning no markup
		/// is produced. A Type other than Button or Image raises an exception.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			ActionsNode parentActionsNode = this.Parent as ActionsNode;
			if (parentActionsNode != null && parentActionsNode.Render == ActionsNode.ActionsRender_Enum.Toolbar)
				return this.GetLayoutForToolbarAction(layoutRoot);

			ActionTypeEnum type = this.Type;
			
			if (type == ActionTypeEnum.Button)
			{
				if (!(this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout) && this.ButtonType == ActionNode.ButtonTypeEnum.Level1)
				{
				    return null;
				}

			    return this.GetLayoutForButtonAction(layoutRoot);
			}

			if (type == ActionTypeEnum.Image)
				return this.GetLayoutForImageAction(layoutRoot);

			throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, this.Name));
		}
		
		/// <summary>
		/// The Action markup is wrapped in BeginActionBarItem and EndActionBarItem, with Priority
		/// placed on the item. Width, Height, InvisibleMode and Class are passed whatever Type is.
		/// </summary>
		string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
		    StringBuilder newNodeLayout = new StringBuilder();
            newNodeLayout.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
		    newNodeLayout.Append(SDLayoutHelper.Action(
		        this.GetControlNameFromId("Action"),
		        this.GetEventNameFromId("Event"),
		        this.Width,
		        this.Height,
		        this.GetCaption(layoutRoot),
		        true,
		        this.InvisibleMode,
		        true,
		        this.Image,
		        this.DisabledImage,
		        this.ImagePosition,
		        this.Class));
		    newNodeLayout.Append(SDLayoutHelper.EndActionBarItem());

		    return newNodeLayout.ToString();
		}

		/// <summary>
		/// The template is found by the fixed control name "Action_Image". The missing-template
		/// message still reports ButtonType and Variant. The caption is forced to empty, so an
		/// image action shows no text.
		/// </summary>
		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			XmlNode template = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			
			if (template == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
			
			// The template is cloned before its properties are set, so the layout definition keeps
			// an untouched template for later actions that match the same control name.
			template = template.Clone();
			
			SDLayoutHelper.SetProperty(template, "onClickEvent", this.GetEventNameFromId("Event"));
			SDLayoutHelper.SetProperty(template, "controlName", this.GetControlNameFromId("Action"));
			
			SDLayoutHelper.SetProperty(template, "enabled", true);
			SDLayoutHelper.SetProperty(template, "image", this.Image);
			SDLayoutHelper.SetProperty(template, "disabledImage", this.DisabledImage);
			
			SDLayoutHelper.SetProperty(template, "caption", string.Empty);
			
			return template.OuterXml;
		}
        
		/// <summary>
		/// This relies on the order of ButtonTypeEnum members. Values up to Level3 use a template,
		/// Custom is built directly, and any other value above Level3 raises an exception. The
		/// custom path uses Caption rather than GetCaption, so the Android capitalization is not
		/// applied there.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
            ActionNode.ButtonTypeEnum buttonType = ButtonType;
            
            XmlNode template = null;
            
			if(buttonType > ActionNode.ButtonTypeEnum.Level3)
			{
				if (buttonType == ActionNode.ButtonTypeEnum.Custom)
					return SDLayoutHelper.Action(
						this.GetControlNameFromId("Action"),
						this.GetEventNameFromId("Event"),
						this.Width,
						this.Height,
						this.Caption,
						true,
						this.InvisibleMode,
						true,
						this.Image,
						this.DisabledImage,
						this.ImagePosition,
						this.Class);

				throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, this.Name));
			}

			// The XPath searches the whole layout document, and the first action with that
			// controlName is used.
			template = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
			
			if (template == null)
			    throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
			
			template = template.Clone();
				
			SDLayoutHelper.SetProperty(template, "onClickEvent", this.GetEventNameFromId("Event"));
			// Unlike the image path, the caption is kept here, and it may be uppercased by
			// GetCaption.
			SDLayoutHelper.SetProperty(template, "caption", this.GetCaption(layoutRoot));
			SDLayoutHelper.SetProperty(template, "controlName", this.GetControlNameFromId("Action"));

			SDLayoutHelper.SetProperty(template, "enabled", true);
			SDLayoutHelper.SetProperty(template, "image", this.Image);

			SDLayoutHelper.SetProperty(template, "disabledImage", this.DisabledImage);
			SDLayoutHelper.SetProperty(template, "imagePosition", this.ImagePosition);
				
			return template.OuterXml;

		}
		
		/// <summary>
		/// The caption is uppercased only when the layout targets Android and the
		/// CapitalizeAndroidActionDescriptions setting is on. Otherwise Caption is returned
		/// unchanged.
		/// </summary>
		string GetCaption(XmlNode layoutRoot)
        {
            SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            if ((SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android) && settings.CapitalizeAndroidActionDescriptions)
                return this.Caption.ToUpperInvariant();
            return this.Caption;
        }
		
		/// <summary>
		/// Returns 0 for toolbar actions, for a Level1 button when the settings disable Level1
		/// actions in the layout, and when no template or height attribute is found. Custom buttons
		/// are not treated specially, so their Height property is not read.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode parentActionsNode = this.Parent as ActionsNode;
			if (parentActionsNode != null && parentActionsNode.Render == ActionsNode.ActionsRender_Enum.Toolbar)
				return 0;
			
			ActionTypeEnum actionType = this.Type;
			XmlNode template = null;
			
			if (actionType == ActionTypeEnum.Button)
			{
				if (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || this.ButtonType != ActionNode.ButtonTypeEnum.Level1)
					template = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
			}
			else if (actionType == ActionTypeEnum.Image)
			{
				template = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			}
			
			if (template == null)
				return 0;
			
			XmlAttribute attribute = template.Attributes["height"];
			if (attribute == null)
				return 0;
			
			// int.Parse throws when the height text is not a number, while GetEstimatedWidth
			// returns null in that case.
			int heightValue = int.Parse(attribute.Value);
			
			return heightValue;
		}
		
		//Si as açs deste nodo están en un panel de acciones toolbar
		internal bool IsIncludedInToolbar()
		{
			// Same check as the one at the top of GetLayout; it decides the visibility of most
			// properties.
			return (this.Parent is ActionsNode && (this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar);
		}
		
		/// <summary>
		/// Returns a string. A custom button gives its Width with a dip suffix, and a template
		/// width gives a bare number, for example "80". A missing template, a missing or
		/// non-numeric width, a width of 0, or a Type other than Button or Image all give null.
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
        {
			int widthValue;

			if (this.Type == ActionTypeEnum.Button)
			{
				if (this.ButtonType == ActionNode.ButtonTypeEnum.Custom)
					return string.Format("{0}dip", this.Width);
				
				XmlNode template = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]" , this.GetButtonActionLayoutObjectControlId()));
				XmlAttribute widthAttribute = null;
				if (template != null)
				{
				    XmlNode widthXmlNode = template.Attributes["width"];
				    widthAttribute = (XmlAttribute)widthXmlNode;
				}
				if (widthAttribute == null)
				    return null;

				// A zero width falls through to the final null, so callers treat it the same as
				// having no width.
				if (!int.TryParse(widthAttribute.Value, out widthValue)) return null;
					
				if(widthValue !=0)
				{
				  return widthValue.ToString();
				}
			}
			else if(this.Type == ActionTypeEnum.Image)
			{
				XmlNode template = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]" , this.GetImageActionLayoutObjectControlId()));
				XmlAttribute widthAttribute = null;
				if (template != null)
				{
				    XmlNode widthXmlNode = template.Attributes["width"];
				    widthAttribute = (XmlAttribute)widthXmlNode;
				}
				if (widthAttribute == null)
				    return null;

				if (!int.TryParse(widthAttribute.Value, out widthValue)) return null;
				
				if(widthValue !=0)
				{
				 return widthValue.ToString();
				}
			}

			return null;
        }
	}
}
