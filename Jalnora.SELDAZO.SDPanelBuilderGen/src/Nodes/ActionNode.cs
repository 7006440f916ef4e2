/*
 * Defines the designer node for one action in a panel, whose typed properties read and write a
 * property bag by name. Defaults for Type, ButtonType and Variant come from the layout
 * definition's actions slot named by the parent ActionsNode, and IsVisibleProperty shows or hides
 * properties based on Type, ButtonType and whether the parent renders as a toolbar. GetLayout
 * emits the action's layout XML as a string. Buttons of level 1 to 3 and image actions clone a
 * template action from layoutRoot, while custom buttons and toolbar actions are built through
 * SDLayoutHelper. GetEstimatedHeight and GetEstimatedWidth read the same templates to size the
 * action.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using Artech.Common.Helpers.Structure;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Artech.Udm.Framework.References;
	using Artech.Genexus.Common.Resolvers;
	using System.Xml;
	using System.Linq;
	using LanviRa.Resources;
	using System.Text;
    using System.ComponentModel;

    /// <summary>
    /// Registered under the node name "Action"; the caption shown in the designer comes from
    /// InternalCaption below.
    /// </summary>
    [NodeDefinition("Action", false, "Action", InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]	 
	public class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart): base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Falls back to the base caption only when InternalName is null or empty.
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
		/// Stored under the key "Type". When unset, its value comes from GetTypeDefaultValue
		/// through GetDefaultValue, and IsVisibleProperty hides it inside a toolbar.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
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
		/// Shown by IsVisibleProperty only when the parent is not an ActionsNode.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
		[DefaultValue(false)]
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
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Layout")]
        [NodePropertyDefinition()]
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
		/// Chooses between a cloned layout template (Level1 to Level3) and a directly built control
		/// (Custom). When unset, the default comes from the parent's layout slot, or Level2 if
		/// there is none.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[Category("Appearance")]
		[NodePropertyDefinition()]
		public ButtonTypeEnum ButtonType
		{
			get
			{
				return GetPropertyValue<ButtonTypeEnum>("ButtonType");
			}
			set
			{
				SetPropertyValue("ButtonType", value);
			}
		}

		/// <summary>
		/// Together with ButtonType, this forms the template control name, so Level2 with
		/// HighPriority looks up "Action_Level2_HighPriority".
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		[NodePropertyDefinition()]
		public ButtonVariantEnum Variant
		{
			get
			{
				return GetPropertyValue<ButtonVariantEnum>("Variant");
			}
			set
			{
				SetPropertyValue("Variant", value);
			}
		}

		/// <summary>
		/// Member names are turned into strings to build template control names, so renaming a
		/// member changes which layout template is found.
		/// </summary>
		public enum ButtonTypeEnum
		{
			Level1,
			Level2,
			Level3,
			Custom
		}

		public enum ButtonVariantEnum
		{
			HighPriority,
			LowPriority
		}

		/// <summary>
		/// Copied into every generated action: cloned templates, custom buttons and toolbar items.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition()]
		[DefaultValue(ImagePositionEnum.AboveText)]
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
		/// Passed only to SDLayoutHelper.Action, which runs for custom buttons and toolbar items;
		/// it is visible in exactly those cases.
		/// </summary>
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [NodePropertyDefinition()]
		[BaseClassType(BaseClassTypesEnum.Control)]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [DefaultValue("")]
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
		/// Used only by custom buttons and toolbar items. GetEstimatedWidth treats 0 as "no
		/// estimate" and returns null.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[NodePropertyDefinition()]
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

		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[NodePropertyDefinition()]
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

		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[NodePropertyDefinition()]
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
		/// Given to SDLayoutHelper.BeginActionBarItem when the action renders in a toolbar;
		/// otherwise it is ignored.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
		[DefaultValue(ToolbarActionPriority.Normal)]
		[Category("Toolbar properties")]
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


		public override bool IsIncluded()
		{
			return true;
		}

        /// <summary>
        /// Returns true as soon as one of the three helpers yields a value. Any other property
        /// name, with value still null, falls to the base class, which sets the out value itself.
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
            }
            return value != null || base.GetDefaultValue(propertyName, properties, out value);
        }

        /// <summary>
        /// Finds the parent's layout slot by matching a LayoutDefinitionActionsNode's InternalName
        /// to the parent's LayoutSlotName and takes that slot's DefaultType. Without a parent
        /// ActionsNode, a slot name or a matching slot, it returns Button. The two methods below
        /// repeat the same lookup and must stay in step.
        /// </summary>
        private object GetTypeDefaultValue()
        {
            var parentActions = this.Parent as ActionsNode;
            if (parentActions != null && !string.IsNullOrEmpty(parentActions.LayoutSlotName))
            {
                // Walks up to the enclosing LayoutContentNode to reach the layout definition; if
                // several slots share the name, FirstOrDefault takes the first.
                LayoutNodes.LayoutDefinitionActionsNode actionsPlacement = parentActions.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutNodes.LayoutDefinitionActionsNode>()
                    .FirstOrDefault(acts => acts.InternalName == parentActions.LayoutSlotName);
                if (actionsPlacement != null)
                {
                    return actionsPlacement.DefaultType;
                }
            }
            return ActionTypeEnum.Button;
        }

        /// <summary>
        /// Same slot lookup as GetTypeDefaultValue, returning the slot's DefaultButtonType, or
        /// Level2 when no slot matches.
        /// </summary>
        private object GetButtonTypeDefaultValue()
        {
            var parentActions = this.Parent as ActionsNode;
            if (parentActions != null && !string.IsNullOrEmpty(parentActions.LayoutSlotName))
            {
                LayoutNodes.LayoutDefinitionActionsNode actionsPlacement = parentActions.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutNodes.LayoutDefinitionActionsNode>()
                    .FirstOrDefault(acts => acts.InternalName == parentActions.LayoutSlotName);
                if (actionsPlacement != null)
                {
                    return actionsPlacement.DefaultButtonType;
                }
            }
            return ButtonTypeEnum.Level2;
        }

        /// <summary>
        /// Same slot lookup, returning the slot's DefaultVariant, or HighPriority when no slot
        /// matches.
        /// </summary>
        private object GetVariantDefaultValue()
        {
            var parentActions = this.Parent as ActionsNode;
            if (parentActions != null && !string.IsNullOrEmpty(parentActions.LayoutSlotName))
            {
                LayoutNodes.LayoutDefinitionActionsNode actionsPlacement = parentActions.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutNodes.LayoutDefinitionActionsNode>()
                    .FirstOrDefault(acts => acts.InternalName == parentActions.LayoutSlotName);
                if (actionsPlacement != null)
                {
                    return actionsPlacement.DefaultVariant;
                }
            }
            return ButtonVariantEnum.HighPriority;
        }

		/// <summary>
		/// For example, a custom button outside a toolbar shows Width, Height, InvisibleMode and
		/// Class but hides Image. Inside a toolbar, Type, ButtonType and Variant are hidden and
		/// Priority, Class and the image properties are shown.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "NoSkip":
					return !(Parent is ActionsNode);
				case "Height":
				case "InvisibleMode":
				case "Width":
					// Size and invisible mode apply only to custom buttons that are built
					// directly, not to template buttons or toolbar items.
					return Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom && !IsIncludedInToolbar();
				case "Class":
					return (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom) || IsIncludedInToolbar();
				case "Priority":
					return IsIncludedInToolbar();
				case "Type":
					return !IsIncludedInToolbar();
				case "Variant":
				case "ButtonType":
					return !IsIncludedInToolbar() && Type == ActionTypeEnum.Button;
				case "DisabledImage":
				case "ImagePosition":
				case "Image":
					// Template buttons also receive Image, DisabledImage and ImagePosition in
					// GetLayoutForButtonAction, even though these are only shown for toolbar and
					// image actions.
					return IsIncludedInToolbar() || (Type == ActionTypeEnum.Image);
				default:					
					return true;
			}
		}

		/// <summary>
		/// The in-layout path runs when there is no parent ActionsNode or the parent renders
		/// InLayout; every other Render value goes to the toolbar path. A Level1 button yields null
		/// unless GenerateLevel1ActionsInLayout is set, and an action Type other than Button or
		/// Image throws.
		/// </summary>
		public string GetLayout(LayoutSize s,XmlNode layoutRoot)
		{
			ActionsNode parentActionsNode = Parent as ActionsNode;

			if (parentActionsNode == null || parentActionsNode.Render == ActionsNode.ActionsRender_Enum.InLayout)
			{ 
				switch (Type)
				{
					case ActionTypeEnum.Button:
						if (!FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout && ButtonType == ActionNode.ButtonTypeEnum.Level1)
							return null;
						return GetLayoutForButtonAction(layoutRoot);
					case ActionTypeEnum.Image:
						return GetLayoutForImageAction(layoutRoot);
					default:
						throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, this.InternalName));
				}				
			}
			else
			{
				return GetLayoutForToolbarAction(layoutRoot);
			}
		}

		

		/// <summary>
		/// Wraps one SDLayoutHelper.Action element between begin and end action bar markers,
		/// passing the current size, invisible mode, images and class, with the caption adjusted by
		/// GetCaption.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(SDLayoutHelper.BeginActionBarItem(Priority));
			sb.Append(SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, GetCaption(layoutRoot),
					true, InvisibleMode, true, Image, DisabledImage,ImagePosition,Class));
			sb.Append(SDLayoutHelper.EndActionBarItem());
			return sb.ToString();			
		}

		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// The template is the first action element anywhere under layoutRoot whose controlName
			// is "Action_Image".
			XmlNode ctrlTemplate = layoutRoot.SelectSingleNode(string.Format(@"//action[@controlName=""{0}""]", GetImageActionLayoutObjectControlId()));

            if (ctrlTemplate != null)
            {
                // Each call edits a deep copy so that the template in layoutRoot stays unchanged
                // for later actions and size estimates.
                ctrlTemplate = ctrlTemplate.Clone();
                SDLayoutHelper.SetProperty(ctrlTemplate, "controlName", GetControlNameFromId("Action"));
                // Image actions always get an empty caption.
                SDLayoutHelper.SetProperty(ctrlTemplate, "caption", string.Empty);
                SDLayoutHelper.SetProperty(ctrlTemplate, "onClickEvent", GetEventNameFromId("Event"));
                SDLayoutHelper.SetProperty(ctrlTemplate, "image", Image);
                SDLayoutHelper.SetProperty(ctrlTemplate, "enabled", true);
                SDLayoutHelper.SetProperty(ctrlTemplate, "disabledImage", DisabledImage);
                SDLayoutHelper.SetProperty(ctrlTemplate, "imagePosition", ImagePosition);

                return ctrlTemplate.OuterXml;
            }

            throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));

		}

		/// <summary>
		/// Level1 to Level3 copy the template named by ButtonType and Variant, and throw if
		/// layoutRoot lacks it. Custom builds the control from this node's own properties and uses
		/// Caption unchanged, so the Android upper-casing in GetCaption does not apply to it.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			XmlNode ctrlTemplate;

			switch (ButtonType)
			{
				case ButtonTypeEnum.Level1:
				case ButtonTypeEnum.Level2:
				case ButtonTypeEnum.Level3:
					ctrlTemplate = layoutRoot.SelectSingleNode(string.Format(@"//action[@controlName=""{0}""]", this.GetButtonActionLayoutObjectControlId()));

					if (ctrlTemplate != null)
					{
						// Cloned for the same reason as in GetLayoutForImageAction: the template
						// must stay untouched for reuse.
						ctrlTemplate = ctrlTemplate.Clone();
						SDLayoutHelper.SetProperty(ctrlTemplate, "controlName", GetControlNameFromId("Action"));
						SDLayoutHelper.SetProperty(ctrlTemplate, "caption", GetCaption(layoutRoot));
						SDLayoutHelper.SetProperty(ctrlTemplate, "onClickEvent", GetEventNameFromId("Event"));
						SDLayoutHelper.SetProperty(ctrlTemplate, "image", Image);
                        SDLayoutHelper.SetProperty(ctrlTemplate, "enabled", true);
                        SDLayoutHelper.SetProperty(ctrlTemplate, "disabledImage", DisabledImage);
                        SDLayoutHelper.SetProperty(ctrlTemplate, "imagePosition", ImagePosition);
                        
						return ctrlTemplate.OuterXml;
					}
					else
					{
						throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
					}
				case ButtonTypeEnum.Custom:
                    return SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, Caption,
                                                true,  InvisibleMode, true, Image, DisabledImage, ImagePosition, Class);
				default:
					throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, this.InternalName));
			}
		}

        /// <summary>
        /// Upper-cases with invariant culture only when the layout's operating system is Android
        /// and CapitalizeAndroidActionDescriptions is on, so "Save" becomes "SAVE".
        /// </summary>
        private string GetCaption(XmlNode layoutRoot)
        {
            SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android && settings.CapitalizeAndroidActionDescriptions)
                return Caption.ToUpperInvariant();
            return Caption;
        }

		/// <summary>
		/// For example, Level3 with LowPriority gives "Action_Level3_LowPriority".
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
		/// Reads the integer "height" attribute of the same template GetLayout would use, so
		/// height="40" gives 40. It returns 0 for toolbar rendering, skipped Level1 buttons, custom
		/// buttons without a template, a missing template or a missing attribute. int.Parse throws
		/// if the attribute is not a number.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
            ActionsNode parentActionsNode = Parent as ActionsNode;

            if (parentActionsNode == null || parentActionsNode.Render == ActionsNode.ActionsRender_Enum.InLayout)
            {
                XmlNode actCtrl = null;
                switch (this.Type)
                {
                    case ActionTypeEnum.Button:
                        // This mirrors the Level1 skip in GetLayout, so a button that produces no
                        // layout also adds no height.
                        if (FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || ButtonType != ButtonTypeEnum.Level1)
                            actCtrl = layoutRoot.SelectSingleNode(string.Format(@"//action[@controlName=""{0}""]", GetButtonActionLayoutObjectControlId()));
                        break;
                    case ActionTypeEnum.Image:
                        actCtrl = layoutRoot.SelectSingleNode(string.Format(@"//action[@controlName=""{0}""]", GetImageActionLayoutObjectControlId()));
                        break;
                }

                if (actCtrl != null)
                {
                    var height = actCtrl.Attributes["height"];
                    if (height != null)
                    {
                        return int.Parse(height.Value);
                    }
                }
            }
		    return 0;
		}

		/// <summary>
		/// True only for a parent ActionsNode whose Render is Toolbar, whereas GetLayout routes any
		/// Render other than InLayout to the toolbar path.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			return (this.Parent is ActionsNode && ((ActionsNode)this.Parent).Render == ActionsNode.ActionsRender_Enum.Toolbar);
		}



		/// <summary>
		/// A custom button reports its own Width with a "dip" suffix, so 120 gives "120dip" and 0
		/// gives null. Other buttons and image actions return the template's "width" attribute as a
		/// bare number, such as "96", and give null when it is missing, not numeric or 0. Unlike
		/// GetEstimatedHeight, this method does not check for toolbar rendering or the Level1
		/// setting.
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			if (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom)
			{
				if (this.Width == 0)
					return null;
				return string.Format("{0}dip", this.Width);
			}

			if (Type == ActionTypeEnum.Button)
			{
				// As in GetEstimatedHeight, a missing template for this ButtonType and Variant
				// gives no estimate.
				XmlNode actCtrl = layoutRoot.SelectSingleNode(string.Format(@"//action[@controlName=""{0}""]", GetButtonActionLayoutObjectControlId()));
				if (actCtrl == null)
					return null;
				
				int intw = 0;
				var width = actCtrl.Attributes["width"];
				// TryParse keeps a non-numeric width from throwing; such a value counts as no
				// estimate.
				if (width != null && width.Value != null && int.TryParse(width.Value, out intw))
				{
					if (intw != 0)
						return intw.ToString();						
				}
			}
			else if (Type == ActionTypeEnum.Image )
			{
				
				// A missing "Action_Image" template gives no estimate here as well.
				XmlNode actCtrl = layoutRoot.SelectSingleNode(string.Format(@"//action[@controlName=""{0}""]", GetImageActionLayoutObjectControlId()));
				if (actCtrl == null)
					return null;

				int intw = 0;
				var width = actCtrl.Attributes["width"];
				if (width != null && width.Value != null && int.TryParse(width.Value, out intw))
				{
					if (intw != 0)
						return intw.ToString();						
				}
			}
			return null;
		}

	}

}
