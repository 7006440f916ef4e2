/*
 * Models one action (a button or an image) in a panel designer and turns it into layout XML for
 * generation. Its settings live in the node's property bag, read and written by name through
 * GetPropertyValue and SetPropertyValue. When the parent is an ActionsNode, the defaults for Type,
 * ButtonType and Variant come from the matching layout slot definition, and IsVisibleProperty
 * hides or shows settings based on Type, ButtonType and whether that parent renders as a toolbar.
 * GetLayout builds a toolbar item, builds a custom button directly, or clones a template action
 * element from the layout root and overwrites its attributes. The estimated size methods read
 * those same templates.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System;
using System.Linq;
using Artech.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using System.ComponentModel;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    #region ActionNode

    [NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
    {
        /// <summary>
        /// Passes the parent node and the designer part straight to the base class and adds no
        /// state of its own.
        /// </summary>
        public ActionNode(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode parent, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// Prefers the user-given InternalName and falls back to the base caption when it is null
        /// or empty, so an action named "Save" shows "Save".
        /// </summary>
        public override string InternalCaption {
            get {
                if (String.IsNullOrEmpty(InternalName)) {
                    return base.InternalCaption;
                } else {
                    return InternalName;
                }
            }
        }

        /// <summary>
        /// Has no fixed DefaultValue attribute; GetDefaultValue supplies the default from the
        /// parent slot through GetTypeDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ActionTypeEnum Type {
            get { return GetPropertyValue<ActionTypeEnum>("Type"); }
            set {
                SetPropertyValue("Type", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool NoSkip {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set {
                SetPropertyValue("NoSkip", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue(Region_Enum.Left)]
        [Category("Layout")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Region_Enum Region {
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set {
                SetPropertyValue("Region", value);
            }
        }

        /// <summary>
        /// Selects, together with Variant, which template is cloned from the layout root, and
        /// Custom switches to a layout built from the node's own Width, Height and Class.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ButtonTypeEnum ButtonType {
            get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
            set {
                SetPropertyValue("ButtonType", value);
            }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        public ButtonVariantEnum Variant {
            get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
            set {
                SetPropertyValue("Variant", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue(ImagePositionEnum.AboveText)]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        public ImagePositionEnum ImagePosition {
            get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
            set {
                SetPropertyValue("ImagePosition", value);
            }
        }

        /// <summary>
        /// Is shown for custom buttons or for any action inside a toolbar, and is passed to
        /// SDLayoutHelper.Action in both of those layout paths.
        /// </summary>
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.Image)]
        [Category("Appearance")]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [DefaultValue("")]
        public ClassType Class {
            get { return GetPropertyValue<ClassType>("Class"); }
            set {
                SetPropertyValue("Class", value);
            }
        }

        /// <summary>
        /// Is used only for custom buttons: GetEstimatedWidth formats it with a dip suffix, so 120
        /// becomes "120dip", and it is passed to SDLayoutHelper.Action.
        /// </summary>
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [DefaultValue(0)]
        [NodePropertyDefinition]
        public int Width {
            get { return GetPropertyValue<int>("Width"); }
            set {
                SetPropertyValue("Width", value);
            }
        }

        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [DefaultValue(0)]
        [NodePropertyDefinition]
        public int Height {
            get { return GetPropertyValue<int>("Height"); }
            set {
                SetPropertyValue("Height", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        public InvisibleModeEnum InvisibleMode {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set {
                SetPropertyValue("InvisibleMode", value);
            }
        }

        /// <summary>
        /// Is visible only inside a toolbar, where GetLayoutForToolbarAction passes it to
        /// BeginActionBarItem.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Toolbar properties")]
        [DefaultValue(ToolbarActionPriority.Normal)]
        public ToolbarActionPriority Priority {
            get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
            set {
                SetPropertyValue("Priority", value);
            }
        }

        /// <summary>
        /// Returns true unconditionally, whatever the node's state.
        /// </summary>
        public override bool IsIncluded()
        {
            return true;
        }

        /// <summary>
        /// Handles exactly three property names itself and always reports a value for them, so the
        /// base class is asked only for other names.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Type")
            {
                value = GetTypeDefaultValue();
                return true;
            }
            else if (propertyName == "ButtonType")
            {
                value = GetButtonTypeDefaultValue();
                return true;
            }
            else if (propertyName == "Variant")
            {
                value = GetVariantDefaultValue();
                return true;
            }

            return base.GetDefaultValue(propertyName, properties, out value);
        }

        /// <summary>
        /// Resolves the slot default. A parent that is not an ActionsNode, an empty LayoutSlotName
        /// or no matching slot definition all give Button; otherwise the slot's DefaultType is
        /// used.
        /// </summary>
        private object GetTypeDefaultValue()
        {
            if (Parent is ActionsNode)
            {
                ActionsNode parent = Parent as ActionsNode;
                if (String.IsNullOrEmpty(parent.LayoutSlotName))
                    return ActionTypeEnum.Button;
                // Searches the layout definition of the enclosing LayoutContentNode for the slot
                // named by the parent. FirstOrDefault means the first of any duplicate names wins,
                // and no match yields null and falls through.
                LayoutDefinitionActionsNode lact = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
                if (lact != null)
                    return lact.DefaultType;
            }

            return ActionTypeEnum.Button;
        }

        /// <summary>
        /// Mirrors GetTypeDefaultValue for ButtonType, with Level2 as the fallback when there is no
        /// parent slot or no match.
        /// </summary>
        private object GetButtonTypeDefaultValue()
        {
            if (Parent is ActionsNode)
            {
                ActionsNode parent = Parent as ActionsNode;
                if (String.IsNullOrEmpty(parent.LayoutSlotName))
                    return ButtonTypeEnum.Level2;
                LayoutDefinitionActionsNode lact = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
                if (lact != null)
                    return lact.DefaultButtonType;
            }

            return ButtonTypeEnum.Level2;
        }

        /// <summary>
        /// Mirrors GetTypeDefaultValue for Variant, with HighPriority as the fallback when there is
        /// no parent slot or no match.
        /// </summary>
        private object GetVariantDefaultValue()
        {
            if (Parent is ActionsNode)
            {
                ActionsNode parent = Parent as ActionsNode;
                if (String.IsNullOrEmpty(parent.LayoutSlotName))
                    return ButtonVariantEnum.HighPriority;
                LayoutDefinitionActionsNode lact = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
                if (lact != null)
                    return lact.DefaultVariant;
            }

            return ButtonVariantEnum.HighPriority;
        }


        #region INodeIsVisibleProperty Members

		/// <summary>
		/// Visibility rules. For example, a Custom button outside a toolbar shows Width, Height,
		/// InvisibleMode and Class, while inside a toolbar only Class and Priority of these stay
		/// visible. NoSkip is hidden under any ActionsNode parent, whatever its render mode, and
		/// names not listed here stay visible.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "InvisibleMode":
				case "Height":
				case "Width":
					return Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom && IsIncludedInToolbar() == false;
				case "ImagePosition":
				case "Image":
				case "DisabledImage":
					return IsIncludedInToolbar() == false && Type == ActionTypeEnum.Image;
				case "Class":
					return (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom) || IsIncludedInToolbar() == true;
				case "Type":
					return IsIncludedInToolbar() == false;
				case "ButtonType":
					return Type == ActionTypeEnum.Button && IsIncludedInToolbar() == false;
				case "Variant":
					return Type == ActionTypeEnum.Button && IsIncludedInToolbar() == false;
				case "NoSkip":
					return !(Parent is ActionsNode);
				case "Priority":
					return IsIncludedInToolbar();
			}

			return true;
		}
        #endregion

        #region ISDLayoutGenerator Members
        /// <summary>
        /// Builds the controlName of the template action in the layout root, so ButtonType Level2
        /// with Variant HighPriority looks up "Action_Level2_HighPriority".
        /// </summary>
        private string GetButtonActionLayoutObjectControlId()
        {
            return "Action_" + ButtonType.ToString() + "_" + Variant.ToString();
        }
        private string GetImageActionLayoutObjectControlId()
        {
            return "Action_Image";
        }
        /// <summary>
        /// Returns an XML fragment string, or null when no markup should be produced.
        /// </summary>
        public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
                ActionsNode parent = Parent as ActionsNode;
                ActionTypeEnum type = this.Type;

                // The toolbar check comes first, so inside a toolbar Type and ButtonType are
                // ignored and no template lookup happens.
                if (parent != null)
                {
                    if (parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
                        return GetLayoutForToolbarAction(layoutRoot);
                }

                if (type == ActionTypeEnum.Button)//Button
                {
                    // With GenerateLevel1ActionsInLayout on, every button is generated. With it
                    // off, Level1 buttons produce null, and GetEstimatedHeight reports 0 for them
                    // to match.
                    if (FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout)
                        return GetLayoutForButtonAction(layoutRoot);
                    if (this.ButtonType == ButtonTypeEnum.Level1)
                        return null;
                    return GetLayoutForButtonAction(layoutRoot);
                }
                else if(type == ActionTypeEnum.Image)
                    return GetLayoutForImageAction(layoutRoot);

                // Reached when Type is neither Button nor Image.
                throw new Exception.SDPanelDesignerException(String.Format(Messages.UnsupportedTypeAction, this.Name));
        }

        /// <summary>
        /// Wraps the action markup between BeginActionBarItem and EndActionBarItem, with the item's
        /// Priority. The caption goes through GetCaption, so Android capitalization applies here
        /// too.
        /// </summary>
        private string GetLayoutForToolbarAction(System.Xml.XmlNode layoutRoot)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
            sb.Append(SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, GetCaption(layoutRoot), true, this.InvisibleMode,true,Image,DisabledImage,ImagePosition,Class));
            sb.Append(SDLayoutHelper.EndActionBarItem());

            return sb.ToString();
        }
        /// <summary>
        /// Finds the "Action_Image" template and fills in this node's control name, event, images
        /// and enabled state. The caption is forced to empty, and an exception is thrown when the
        /// template is absent.
        /// </summary>
        private string GetLayoutForImageAction(System.Xml.XmlNode layoutRoot)
        {
            System.Xml.XmlNode imageAction = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
            if (imageAction != null)
            {
                // Cloning leaves the shared template in layoutRoot untouched, so later actions
                // still find the original attribute values.
                imageAction = imageAction.Clone();
                System.Xml.XmlNode result = imageAction;
                SDLayoutHelper.SetProperty(result, "controlName", GetControlNameFromId("Action"));
                SDLayoutHelper.SetProperty(result, "caption", String.Empty);
                SDLayoutHelper.SetProperty(result, "onClickEvent", GetEventNameFromId("Event"));
                SDLayoutHelper.SetProperty(result, "image", this.Image);
                SDLayoutHelper.SetProperty(result, "enabled", true);
                SDLayoutHelper.SetProperty(result, "disabledImage", this.DisabledImage);

                return result.OuterXml;
            }
            else
                throw new Exception.SDPanelDesignerException(String.Format(Messages.SDLayoutDefinitionDoesNotContainButton,ButtonType.ToString(), Variant.ToString()));
        }
        /// <summary>
        /// Custom buttons are built entirely from the node's own properties without any template.
        /// Types ordered at or below Level2 in the enum are cloned from their template, and any
        /// other type throws.
        /// </summary>
        internal string GetLayoutForButtonAction(System.Xml.XmlNode layoutRoot)
        {
            ButtonTypeEnum type = this.ButtonType;
            if (type == ButtonTypeEnum.Custom)
                return SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, Caption, true, this.InvisibleMode,true,Image,DisabledImage,ImagePosition,Class);
            else if (type <= ButtonTypeEnum.Level2)
            {
                // Needs an action element whose controlName matches the ButtonType and Variant
                // pair; when none exists, generation fails with the exception below.
                System.Xml.XmlNode buttonAction = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
                if (buttonAction != null)
                {
                    buttonAction = buttonAction.Clone();
                    System.Xml.XmlNode result = buttonAction;
                    SDLayoutHelper.SetProperty(result, "controlName", GetControlNameFromId("Action"));
                    SDLayoutHelper.SetProperty(result, "caption", GetCaption(layoutRoot));
                    SDLayoutHelper.SetProperty(result, "onClickEvent", GetEventNameFromId("Event"));
                    SDLayoutHelper.SetProperty(result, "image", this.Image);
                    SDLayoutHelper.SetProperty(result, "enabled", true);
                    SDLayoutHelper.SetProperty(result, "disabledImage", this.DisabledImage);
                    SDLayoutHelper.SetProperty(result, "imagePosition", this.ImagePosition);
                    return result.OuterXml;
                }
                else
                    throw new Exception.SDPanelDesignerException(String.Format(Messages.SDLayoutDefinitionDoesNotContainButton,ButtonType.ToString(), Variant.ToString()));
            }

            throw new Exception.SDPanelDesignerException(String.Format(Messages.UnsupportedButtonTypeAction, this.Name));
        }
        /// <summary>
        /// Uppercases the caption, so "Save" becomes "SAVE", only when the layout's target
        /// operating system is Android and CapitalizeAndroidActionDescriptions is on; otherwise the
        /// caption is returned as stored.
        /// </summary>
        private string GetCaption(System.Xml.XmlNode layoutRoot)
        {
            if ((Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android) && (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().CapitalizeAndroidActionDescriptions))
            {
                return this.Caption.ToUpper();
            }
            return this.Caption;
        }
        /// <summary>
        /// Returns the template's height attribute in pixels as an integer. The result is 0 for
        /// toolbar actions, skipped Level1 buttons, other types, a missing template or a missing
        /// attribute.
        /// </summary>
        internal int GetEstimatedHeight(System.Xml.XmlNode layoutRoot)
        {
            ActionsNode actionsParent = Parent as ActionsNode;

            if (actionsParent == null || actionsParent.Render != Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ActionsNode.ActionsRender_Enum.Toolbar)
            {
                ActionTypeEnum type = this.Type;
                System.Xml.XmlNode action = null;
                // Custom buttons also take the template path by id here, not their Height
                // property.
                if (type == ActionTypeEnum.Button)
                {
                    if (!FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout && this.ButtonType == ButtonTypeEnum.Level1)
                        return 0;
                    else
                        action = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
                }
                else if (type == ActionTypeEnum.Image)
                    action = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
                else
                    return 0;

                if (action != null)
                {
                    // int.Parse throws when the attribute is present but not an integer, unlike
                    // the TryParse used for width.
                    System.Xml.XmlAttribute height = action.Attributes["height"];
                    if (height != null)
                        return int.Parse(height.Value);
                }
            }
            return 0;
       }

        /// <summary>
        /// True only when the parent is an ActionsNode whose Render is Toolbar. Several visibility
        /// rules and the layout path depend on this.
        /// </summary>
        internal bool IsIncludedInToolbar()
        {
            return this.Parent is ActionsNode && (this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar;
        }

        /// <summary>
        /// Returns a size string or null. Custom buttons give Width with a dip suffix,
        /// template-based actions give the bare template width such as "96", and null results for a
        /// zero, missing or unparsable width, a missing template or another type. The toolbar
        /// render mode is not checked here.
        /// </summary>
        internal string GetEstimatedWidth(System.Xml.XmlNode layoutRoot)
        {
            if (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom)
            {
                return System.String.Format("{0}dip", Width);
            }

            if (Type == ActionTypeEnum.Button)
            {
                System.Xml.XmlNode buttonAction = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
                if (buttonAction != null)
                {
                    int estimatedWidth = 0;
                    System.Xml.XmlAttribute widthAttribute = buttonAction.Attributes["width"];

                	// TryParse keeps malformed width values from throwing. They and a width of 0
                	// both fall through to the null result.
                	if (widthAttribute != null && int.TryParse(widthAttribute.Value, out estimatedWidth) && estimatedWidth != 0)
                		return estimatedWidth.ToString();
                }

            }
            else if (Type == ActionTypeEnum.Image)
            {
                int estimatedWidth = 0;
                System.Xml.XmlNode imageAction = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
                if (imageAction != null)
                {
                    System.Xml.XmlAttribute widthAttribute = imageAction.Attributes["width"];
                    if (widthAttribute != null && int.TryParse(widthAttribute.Value, out estimatedWidth) && estimatedWidth != 0)
                        return estimatedWidth.ToString();
                }
            }

            return null;
        }

        #endregion
    }

    #endregion
}
