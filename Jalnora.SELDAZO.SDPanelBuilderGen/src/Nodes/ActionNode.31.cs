/*
 * Represents one action in a panel designer tree and turns it into layout XML. Its properties live
 * in the node's property bag. GetDefaultValue fills Type, ButtonType and Variant from the layout
 * definition slot named by the parent ActionsNode, and IsVisibleProperty shows or hides properties
 * by Type, ButtonType and whether the action sits in a toolbar. GetLayout picks one of three
 * paths. Toolbar items and custom buttons are built through SDLayoutHelper. Level buttons and
 * image actions clone a template `action` element, found in the layout root by controlName, and
 * overwrite its attributes. The estimate methods read height and width from the same templates.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Constants;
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
using System.Xml;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action",
	typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties= "InternalName")]
    
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, INodeGetDefaultValue, ISDLayoutGenerator
	{
		#region constructors
		/// <summary>
		/// Passes the parent node and the owning designer part straight to the base; no state of
		/// its own is set up here.
		/// </summary>
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
		}
		#endregion

		#region overrides

		/// <summary>
		/// Uses InternalName when it is non-empty; a null or empty InternalName falls back to the
		/// base caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName;
			}
		}

        /// <summary>
        /// Hides the base Type. It has no DefaultValue attribute, so its default comes from
        /// GetDefaultValue, which may read the parent's layout slot.
        /// </summary>
        [NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]		
		public new ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

        /// <summary>
        /// IsVisibleProperty shows this only when the parent is not an ActionsNode.
        /// </summary>
        [NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

        /// <summary>
        /// Hides the base Region. IsVisibleProperty always reports it visible, whatever the parent
        /// or type.
        /// </summary>
        [NodePropertyDefinition]
		[DefaultValue(Region_Enum.Left)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		new public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}


		/// <summary>
		/// The default comes from GetDefaultValue. ButtonType and Variant together form the
		/// controlName used to find a template, so changing either one changes which template is
		/// cloned.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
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

		/// <summary>
		/// Shown only for image actions outside a toolbar, yet custom buttons, level buttons and
		/// toolbar items also write it into their output.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(ImagePositionEnum.AboveText)]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public ImagePositionEnum ImagePosition
		{
			get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
			set { SetPropertyValue("ImagePosition", value); }
		}

		/// <summary>
		/// Shown for custom buttons or toolbar actions, the two paths that pass it to
		/// SDLayoutHelper.Action. The level and image template paths ignore it.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[BaseClassType(BaseClassTypesEnum.Button)]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// For custom buttons this value is written directly into the width estimate, so the
		/// default 0 yields "0dip".
		/// </summary>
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

		/// <summary>
		/// Visible only inside a toolbar, where it is passed to BeginActionBarItem.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Toolbar properties")]
		[DefaultValue(ToolbarActionPriority.Normal)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ToolbarActionPriority Priority
		{
			get { return (ToolbarActionPriority)GetPropertyValue<ToolbarActionPriority>("Priority"); }
			set { SetPropertyValue("Priority", value); }
		}

		#endregion


		#region INodeIsVisibleProperty members

		/// <summary>
		/// Every action node counts as included; there is no condition.
		/// </summary>
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Handles only Type, ButtonType and Variant itself. Any other name sets value to null, so
		/// the || falls through to the base, whose out value replaces it. A non-null result returns
		/// true without consulting the base.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Type":
					value = this.GetTypeDefaultValue();
					break;
				case "ButtonType":
					value = this.GetButtonTypeDefaultValue();
					break;
				case "Variant":
					value = this.GetVariantDefaultValue();
					break;
				default:
					value = null;
					break;
			}

			return (value != null || base.GetDefaultValue(propertyName, properties, out value));

		}

		/// <summary>
		/// When the parent is an ActionsNode with a slot name, searches the enclosing
		/// LayoutContentNode's layout definition for an actions slot whose InternalName equals that
		/// name and uses its DefaultType. Any other case yields Button.
		/// </summary>
		private object GetTypeDefaultValue()
		{
            LayoutDefinitionActionsNode layoutDef;

            if (this.Parent is ActionsNode)
            {
                ActionsNode actNode = this.Parent as ActionsNode;
                
                if (!string.IsNullOrEmpty(actNode.LayoutSlotName))
                {
                    // FirstOrDefault means that when slot names are duplicated, the first match
                    // supplies the default, and no match falls through to the fallback.
                    layoutDef = this.Parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().Where(acts => acts.InternalName == actNode.LayoutSlotName).FirstOrDefault();
                    if (layoutDef != null)
                        return layoutDef.DefaultType;
                }
            } 
	        
			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Same slot lookup as GetTypeDefaultValue, returning the slot's DefaultButtonType and
		/// otherwise Level2.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{			
			LayoutDefinitionActionsNode layoutDef;

			if (this.Parent is ActionsNode)
			{
				ActionsNode actNode = this.Parent as ActionsNode;

				if (!string.IsNullOrEmpty(actNode.LayoutSlotName))
				{
					layoutDef = this.Parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().Where(acts => acts.InternalName == actNode.LayoutSlotName).FirstOrDefault();
					if (layoutDef != null)
						return layoutDef.DefaultButtonType;
				}
			}

			return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Same slot lookup again, returning the slot's DefaultVariant and otherwise HighPriority.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			LayoutDefinitionActionsNode layoutDef;

			if (this.Parent is ActionsNode)
			{
				ActionsNode actNode = this.Parent as ActionsNode;

				if (!string.IsNullOrEmpty(actNode.LayoutSlotName))
				{
					layoutDef = this.Parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().Where(acts => acts.InternalName == actNode.LayoutSlotName).FirstOrDefault();
					if (layoutDef != null)
						return layoutDef.DefaultVariant;
				}
			}

			return ButtonVariantEnum.HighPriority;

		}
		/// <summary>
		/// Toolbar membership dominates: inside a toolbar, Type, ButtonType, Variant, Width,
		/// Height, InvisibleMode and the image properties are hidden, while Priority and Class are
		/// shown. Names not listed here are always visible.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Type":
					return !this.IsIncludedInToolbar();
				case "NoSkip":
					return !(this.Parent is ActionsNode);
				case "Region":				
					return true;
				case "Class":
					// For example, a Button with ButtonType Level2 outside a toolbar hides Class,
					// because only custom buttons and toolbar items use it.
					return (this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom) || this.IsIncludedInToolbar();
				case "ButtonType":
				case "Variant":
					return !this.IsIncludedInToolbar() && this.Type == ActionTypeEnum.Button;
				case "Width":
				case "Height":
				case "InvisibleMode":
					return this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom && !this.IsIncludedInToolbar();
				case "ImagePosition":
                case "Image":
                case "DisabledImage":
					return !this.IsIncludedInToolbar() && this.Type == ActionTypeEnum.Image;
                case "Priority":
                    return this.IsIncludedInToolbar();
                default:
					return true;
			}

		}

		#endregion

		#region private members

		/// <summary>
		/// Builds the controlName of the template to clone. For example, ButtonType Level2 with
		/// Variant HighPriority gives "Action_Level2_HighPriority", which must match an `action`
		/// element's controlName in the layout root.
		/// </summary>
		private string GetButtonActionLayoutObjectControlId()
		{
			return "Action_" + this.ButtonType.ToString() + "_" + Convert.ToString(this.Variant);
		}

		/// <summary>
		/// Image actions share one template regardless of ButtonType or Variant.
		/// </summary>
		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}
		#endregion



		#region ISDLayoutGenerator Members

		/// <summary>
		/// Returns an XML fragment for this action, or null when a Level1 button is not to be
		/// generated. A thrown SDPanelDesignerException reports an unsupported type or a missing
		/// template.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{			
			ActionsNode actNode = (this.Parent is ActionsNode) ? this.Parent as ActionsNode : null;

            // Any Render value other than None takes the toolbar path, whereas IsIncludedInToolbar
            // tests only for Toolbar. Property visibility and the generated path can therefore
            // differ for other render values.
            if (actNode != null && actNode.Render != ActionsNode.ActionsRender_Enum.None)
            {
                return this.GetLayoutForToolbarAction(layoutRoot);
            }

            ActionTypeEnum actionTypeIfNoActionNodeFound = this.Type;
            switch (actionTypeIfNoActionNodeFound)
            {
                case ActionTypeEnum.Button:
                    // Level1 buttons produce no markup unless the GenerateLevel1ActionsInLayout
                    // setting is on; GetEstimatedHeight mirrors this test.
                    if (!((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout &&
                        this.ButtonType == ButtonTypeEnum.Level1)
                        return null;
                    return GetLayoutForButtonAction(layoutRoot);
                case ActionTypeEnum.Image:
                    return GetLayoutForImageAction(layoutRoot);
                default:
                    // Any Type other than Button or Image fails here.
                    throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, this.Name));
            }
		}


        /// <summary>
        /// NoInlining keeps this method as its own call frame rather than letting the JIT merge it
        /// into GetLayout.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetLayoutForToolbarAction(XmlNode layoutRoot)
        {
            // Wraps a single Action element between the begin and end markers of an action bar
            // item, whose priority is taken from Priority.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
            // The caption goes through GetCaption, so the Android capitalization setting applies
            // to toolbar items.
            sb.Append(SDLayoutHelper.Action(this.GetControlNameFromId("Action"),
                                        this.GetEventNameFromId("Event"),
                                        this.Width, this.Height,
                                        this.GetCaption(layoutRoot),
                                        true,
                                        this.InvisibleMode,
                                        true, 
                                        this.Image,
                                        this.DisabledImage,
                                        this.ImagePosition,
                                        this.Class));
            sb.Append(SDLayoutHelper.EndActionBarItem());
            return sb.ToString();
        }

		/// <summary>
		/// Needs the shared "Action_Image" template in the layout root and throws when it is
		/// absent.
		/// </summary>
		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			XmlNode actionResult = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			if (actionResult != null)
			{
				// XmlNode.Clone makes a deep copy, so the template in layoutRoot stays unchanged
				// for the next action that reads it.
				actionResult = (XmlNode)actionResult.Clone();
				actionResult.SetProperty("controlName", this.GetControlNameFromId("Action"));
				// Image actions always get an empty caption, whatever Caption holds.
				actionResult.SetProperty("caption", string.Empty);
				actionResult.SetProperty("onClickEvent", this.GetEventNameFromId("Event"));
				actionResult.SetProperty("image", this.Image);
				actionResult.SetProperty("enabled", true);
				actionResult.SetProperty("disabledImage", this.DisabledImage);

				return actionResult.OuterXml;
			}
			else
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
			}
		}

		/// <summary>
		/// Custom buttons are built from the node's own properties with the raw Caption. Level1 to
		/// Level3 clone the template that matches ButtonType and Variant.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{

			switch (this.ButtonType)
			{
                case ButtonTypeEnum.Custom:

                    return SDLayoutHelper.Action(this.GetControlNameFromId("Action"),
                        this.GetEventNameFromId("Event"),
                        this.Width, this.Height,
                        this.Caption,
                        true,
                        this.InvisibleMode,
                        true,
                        this.Image,
                        this.DisabledImage,
                        this.ImagePosition,
                        this.Class);

				case ButtonTypeEnum.Level1:				
				case ButtonTypeEnum.Level2:
				case ButtonTypeEnum.Level3:
					// The lookup returns the first element whose controlName matches, for example
					// "Action_Level3_HighPriority".
					XmlNode actionLayout = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));					
					if (actionLayout == null)
						throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton,
                                        this.ButtonType.ToString(), this.Variant.ToString()));
					// Cloning before SetProperty keeps the template intact, as in the image path.
					actionLayout = (XmlNode)actionLayout.Clone();
					actionLayout.SetProperty("controlName", this.GetControlNameFromId("Action"));
					// Only this path and the toolbar path apply Android capitalization; the custom
					// path above passes Caption unchanged.
					actionLayout.SetProperty("caption",this.GetCaption(layoutRoot));
					actionLayout.SetProperty("onClickEvent", this.GetEventNameFromId("Event"));
					actionLayout.SetProperty("image", this.Image);
					actionLayout.SetProperty("enabled", true);
					actionLayout.SetProperty("disabledImage", this.DisabledImage);
					actionLayout.SetProperty("imagePosition", this.ImagePosition);
					
					return actionLayout.OuterXml;
				// Any ButtonType besides Custom and Level1 to Level3 is rejected.
				default:
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.UnsupportedButtonTypeAction, this.Name));
			}
		}

		/// <summary>
		/// Upper-cases the caption only when the layout targets Android and
		/// CapitalizeAndroidActionDescriptions is set; for example "Save" becomes "SAVE". ToUpper
		/// uses the current culture.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
			SDOSEnum os = SDLayoutHelper.GetSDOperatingSystem(layoutRoot, ((KBObjectPart)this.FormDesignerPart).Model);
			if (os == SDOSEnum.Android && settings.CapitalizeAndroidActionDescriptions)
				return this.Caption.ToUpper();
			return this.Caption;
		}			

		/// <summary>
		/// Returns 0 in several cases: toolbar-rendered parents, Level1 buttons that GetLayout
		/// would skip, no matching template, or a template without a height attribute. A
		/// non-integer height makes int.Parse throw.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode actNode = (this.Parent is ActionsNode) ? this.Parent as ActionsNode : null;

			if (actNode != null && actNode.Render != ActionsNode.ActionsRender_Enum.None)
				return 0;

			XmlNode actionLayout = null;
			ActionTypeEnum actionTypeIfNoActionNodeFound = this.Type;
			switch (actionTypeIfNoActionNodeFound)
			{
				case ActionTypeEnum.Button:
					// This is the negation of GetLayout's skip test, so only buttons that would be
					// generated are measured. Custom buttons use the same lookup by
					// "Action_Custom_" plus Variant.
					if (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout ||
						this.ButtonType != ButtonTypeEnum.Level1)
					{
						actionLayout = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
					}
					break;
				case ActionTypeEnum.Image:
					actionLayout = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
					break;
			}
			if (actionLayout == null)
				return 0;
			XmlAttribute heightAttribute = actionLayout.Attributes["height"];
			return (heightAttribute != null) ? int.Parse(heightAttribute.Value) : 0;
		}	

		/// <summary>
		/// True only when the parent is an ActionsNode whose Render is exactly Toolbar.
		/// </summary>
		internal bool IsIncludedInToolbar()
        {
            return (this.Parent is ActionsNode && ((ActionsNode)this.Parent).Render == ActionsNode.ActionsRender_Enum.Toolbar);
        }

		/// <summary>
		/// Returns a width string or null. A custom button gives its own Width with a "dip" suffix,
		/// for example 120 gives "120dip". A template width comes back as bare digits, for example
		/// "48". A zero, missing or unparsable template width, and any other Type, gives null.
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			switch (this.Type)
			{
				case ActionTypeEnum.Button:
					if (this.ButtonType == ButtonTypeEnum.Custom)
					{
						return string.Format("{0}dip", this.Width);
					}
					else
					{
						XmlNode buttonLayout = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
						XmlAttribute attribute = (buttonLayout != null) ? buttonLayout.Attributes["width"] : null;
						int width;
						if (attribute != null && int.TryParse(attribute.Value, out width))
						{
							if (width != 0)
								return width.ToString();
						}
					}
					break;
				case ActionTypeEnum.Image:
					// Reads the width attribute from the shared image template; the zero and parse
					// rules match the button branch.
					XmlAttribute attribute2 = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId())).Attributes["width"];
					int width2;
					if (attribute2 != null && int.TryParse(attribute2.Value, out width2))
					{
						if (width2 != 0)
							return width2.ToString();
					}
					break;
			}
			return null;
		}
        #endregion
    }
}
