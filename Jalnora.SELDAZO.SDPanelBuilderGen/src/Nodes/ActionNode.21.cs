/*
 * Represents one action in a panel designer: a button or image, placed either in an actions group
 * or in a toolbar. Its settings live in a property bag through GetPropertyValue and
 * SetPropertyValue. Defaults for Type, ButtonType and Variant come from the layout definition slot
 * that the parent actions group names. Which properties are visible depends on Type, ButtonType
 * and whether the parent renders as a toolbar. GetLayout and the estimate methods read template
 * action elements from a layout definition XML, so their checks for toolbar, type and Level1 need
 * to stay in step with each other.
 */
using System;
using System.Linq;
using System.Text;

using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using System.ComponentModel;

using System.Xml;

using LanviRa.Resources;

using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons),
            InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
    {

        //*********************
        // Constructor
        //*********************
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        //*********************
        // InternalCaption
        //*********************
        public override string InternalCaption
        {
            get
            {
                // A null or empty InternalName falls back to the base caption, so the designer
                // still shows a label for unnamed actions.
                if (String.IsNullOrEmpty(InternalName))
                {
                    return base.InternalCaption;
                }
                return InternalName;
            }
        }

        //*********************
        // Type
        //*********************
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ActionTypeEnum Type
        {
            // No DefaultValue attribute is given for this key; its default comes from the
            // GetDefaultValue override, which calls GetTypeDefaultValue.
            get { return GetPropertyValue<ActionTypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

        //*********************
        // NoSkip
        //*********************
        [DefaultValue(false)]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool NoSkip
        {
            // IsVisibleProperty shows this only when the parent is not an ActionsNode.
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        //*********************
        // Region
        //*********************
        [NodePropertyDefinition()]
        [System.ComponentModel.Category("Layout")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(Region_Enum.Left)]
        public Region_Enum Region
        {
            // When nothing is stored, the declared default is Left.
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set
            {
                SetPropertyValue("Region", value);
            }
        }

        //*********************
        // ButtonType
        //*********************
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [System.ComponentModel.Category("Appearance")]
        public ButtonTypeEnum ButtonType
        {
            // The template lookup in GetLayoutForButtonAction compares this value with <= Level3,
            // so the numeric order of the enum members decides which values use a template; Custom
            // takes the separately built path.
            get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
            set { SetPropertyValue("ButtonType", value); }
        }

        //***********************
        // ButtonVariant
        //***********************
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [System.ComponentModel.Category("Appearance")]
        public ButtonVariantEnum Variant
        {
            // Together with ButtonType, this forms the template control id used to find the action
            // element in the layout definition.
            get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
            set { SetPropertyValue("Variant", value); }
        }

        //*********************
        // ImagePosition
        //*********************
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [DefaultValue(ImagePositionEnum.AboveText)]
        public ImagePositionEnum ImagePosition
        {
            // Both the button template path and the image template path copy this onto the
            // generated node, but it is shown only for Image actions outside a toolbar.
            get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
            set { SetPropertyValue("ImagePosition", value); }
        }

        //*********************
        // Class
        //*********************
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [BaseClassType(BaseClassTypesEnum.Control_SD)]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [System.ComponentModel.Category("Appearance")]
        [DefaultValue("")]
        public ClassType Class
        {

            // Visible for custom buttons and for toolbar actions; only the toolbar path and the
            // custom button path pass it to SDLayoutHelper.Action.
            get { return GetPropertyValue<ClassType>("Class"); }

            set { SetPropertyValue("Class", value); }
        }

        //*********************
        // Width
        //*********************
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [System.ComponentModel.DefaultValue(0)]
        [System.ComponentModel.Category("Appearance")]
        public int Width
        {
            // For custom buttons, GetEstimatedWidth reports this value with a dip suffix; the
            // template-based paths ignore it.
            get { return GetPropertyValue<int>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        /// <summary>
        /// Height is visible under the same rule as Width and InvisibleMode: a custom button
        /// outside a toolbar.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [DefaultValue(0)]
        [System.ComponentModel.Category("Appearance")]
        public int Height
        {
            get { return GetPropertyValue<int>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        //*************************
        // InvisibleMode
        //*************************
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [System.ComponentModel.Category("Appearance")]
        public InvisibleModeEnum InvisibleMode
        {
            // Only the toolbar path and the custom button path pass this to SDLayoutHelper.Action;
            // template clones keep whatever the template holds.
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }

        //**************************
        // Priority
        //**************************
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(ToolbarActionPriority.Normal)]
        [System.ComponentModel.Category("Toolbar properties")]
        public ToolbarActionPriority Priority
        {
            // Visible only for toolbar actions, where GetLayoutForToolbarAction passes it to
            // BeginActionBarItem.
            get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
            set { SetPropertyValue("Priority", value); }
        }


        public override bool IsIncluded()
        {
            // Every action node reports itself as included, whatever its type or parent.
            return true;
        }

        //**************************
        // GetDefaultValue
        //**************************
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Computes defaults for Type, ButtonType and Variant and returns true to show a value
            // was supplied; any other property name is handed to the base implementation, which
            // sets value and the return itself.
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
                    return base.GetDefaultValue(propertyName, properties, out value);
            }
            return true;
        }

        //*****************
        // GetTypeDefaultValue
        //*****************
        private object GetTypeDefaultValue()
        {
            // The default comes from the layout slot only when the parent is an ActionsNode with a
            // non-empty LayoutSlotName; otherwise Button is used.
            ActionsNode parent = Parent as ActionsNode;

            if (parent != null && !String.IsNullOrEmpty(parent.LayoutSlotName))
            {
                // Finds the first actions definition whose InternalName equals the parent's slot
                // name. For example, a slot named Bottom picks the LayoutDefinitionActionsNode
                // named Bottom and returns its DefaultType; if names repeat, the first one wins,
                // and if none matches, the fallback below applies.
                var actions = (Parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => (acts.InternalName == parent.LayoutSlotName));
                if (actions != null)
                {
                    return actions.DefaultType;
                }
            }
            return ActionTypeEnum.Button;
        }


        //*****************
        // GetButtonTypeDefaultValue
        //*****************
        private object GetButtonTypeDefaultValue()
        {
            // Uses the same slot lookup as GetTypeDefaultValue but reads DefaultButtonType,
            // falling back to Level2.
            ActionsNode parent = Parent as ActionsNode;

            if (parent != null && !String.IsNullOrEmpty(parent.LayoutSlotName))
            {
                var actions = (Parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => (acts.InternalName == parent.LayoutSlotName));
                if (actions != null)
                {
                    return actions.DefaultButtonType;
                }
            }
            return ButtonTypeEnum.Level2;
        }

        //*****************
        // GetVariantDefaultValue
        //*****************
        private object GetVariantDefaultValue()
        {
            // Uses the same slot lookup again and reads DefaultVariant, falling back to
            // HighPriority.
            ActionsNode parent = Parent as ActionsNode;

            if (parent != null && !String.IsNullOrEmpty(parent.LayoutSlotName))
            {
                var actions = (Parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => (acts.InternalName == parent.LayoutSlotName));
                if (actions != null)
                {
                    return actions.DefaultVariant;
                }
            }
            return ButtonVariantEnum.HighPriority;
        }

        //*************************
        // IsVisibleProperty
        //*************************
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Each case combines Type, ButtonType and toolbar membership; names not listed here
            // stay visible.
            switch (propertyName)
            {
                case "ButtonType":
                case "Variant":
                    {
                        // Inside a toolbar, button styling is hidden whatever the Type.
                        if (IsIncludedInToolbar())
                        {
                            return false;
                        }
                        return (Type == ActionTypeEnum.Button);
                    }
                case "Class":
                    {
                        // Class shows for custom buttons in any parent and for every toolbar
                        // action.
                        if (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom)
                        {
                            return true;
                        }
                        return IsIncludedInToolbar();
                    }
                case "Priority":
                    return IsIncludedInToolbar();
                case "NoSkip":
                    // Any ActionsNode parent hides NoSkip, whether it renders as a toolbar or not.
                    return !(Parent is ActionsNode);
                case "Type":
                    // Toolbar actions are always laid out by GetLayoutForToolbarAction regardless
                    // of Type, so Type is hidden there.
                    return !IsIncludedInToolbar();
                case "Width":
                case "Height":
                case "InvisibleMode":
                    {
                        // Sizing applies only to a custom button outside a toolbar; template
                        // buttons take their size from the layout definition.
                        if (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom)
                        {
                            return !IsIncludedInToolbar();
                        }

                        return false;
                    }
                case "Image":
                case "DisabledImage":
                case "ImagePosition":
                    {
                        // Image settings show only for Image actions that are not in a toolbar.
                        if (IsIncludedInToolbar())
                        {
                            return false;
                        }
                        return (Type == ActionTypeEnum.Image);
                    }
                default:
                    return true;
            }


        }

        /// <summary>
        /// Layout string generation
        /// </summary>


        private string GetButtonActionLayoutObjectControlId()
        {
            // Builds the controlName of the template action from the enum names. For example,
            // ButtonType Level2 with Variant HighPriority gives "Action_Level2_HighPriority".
            return String.Concat("Action_", this.ButtonType.ToString(), "_", this.Variant.ToString());
        }

        private string GetImageActionLayoutObjectControlId()
        {
            // Every image action shares this single template, whatever its other settings.
            return "Action_Image";
        }


        //*******************
        // GetLayout
        //*******************
        public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
        {
            // The toolbar check comes first, so a toolbar action never reaches the Type branches
            // or the Level1 filter.
            ActionsNode parent = Parent as ActionsNode;
            ActionTypeEnum type = this.Type;

            if (parent != null && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
            {
                return GetLayoutForToolbarAction(layoutRoot);
            }

            if (type == ActionTypeEnum.Button)
            {
                // When GenerateLevel1ActionsInLayout is off, Level1 buttons produce null instead
                // of markup, so callers must accept a null layout. GetEstimatedHeight applies the
                // same filter and returns 0 for these buttons.
                if (!((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout)
                {
                    if (ButtonType == ButtonTypeEnum.Level1)
                    {
                        return null;
                    }
                }
                return GetLayoutForButtonAction(layoutRoot);
            }
            else if (type == ActionTypeEnum.Image)
            {
                return GetLayoutForImageAction(layoutRoot);
            }

            // Any Type other than Button or Image fails with the node's Name in the message.
            throw new SDPanelDesignerException(String.Format(Messages.UnsupportedTypeAction, this.Name));
        }


        private string GetLayoutForToolbarAction(XmlNode layoutRoot)
        {
            StringBuilder res = new StringBuilder();

            // The action markup is wrapped between BeginActionBarItem and EndActionBarItem, and
            // the wrapper carries Priority.
            res.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));

            // The caption goes through GetCaption, so Android uppercasing applies to toolbar
            // actions too.
            res.Append(SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"),
                this.Width, this.Height, this.GetCaption(layoutRoot), true, this.InvisibleMode, true, this.Image,
                this.DisabledImage, this.ImagePosition, this.Class));

            res.Append(SDLayoutHelper.EndActionBarItem());

            return res.ToString();
        }

        //*******************
        // GetLayoutForImageAction    
        //*******************
        private string GetLayoutForImageAction(XmlNode layoutRoot)
        {
            // The XPath matches the first action element anywhere in the document with controlName
            // Action_Image.
            XmlNode node = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));

            if (node != null)
            {
                // The node is cloned so the shared template is not changed when its properties are
                // overwritten for this action.
                node = node.Clone();
                SDLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("Action"));
                // Image actions always get an empty caption, whatever Caption holds.
                SDLayoutHelper.SetProperty(node, "caption", String.Empty);
                SDLayoutHelper.SetProperty(node, "onClickEvent", this.GetEventNameFromId("Event"));
                SDLayoutHelper.SetProperty(node, "image", this.Image);
                SDLayoutHelper.SetProperty(node, "enabled", true);
                SDLayoutHelper.SetProperty(node, "disabledImage", this.DisabledImage);
                // Returns the serialized clone with the template's other attributes unchanged.
                return (string)node.OuterXml;
            }
            else
            {
                throw new SDPanelDesignerException(String.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
            }

        }

        //*****************
        // GetLayoutForButtonAction
        //*****************
        internal string GetLayoutForButtonAction(XmlNode layoutRoot)
        {
            ButtonTypeEnum buttonType = this.ButtonType;

            // Level1, Level2 and Level3 resolve through a template named after ButtonType and
            // Variant.
            if (buttonType <= ButtonTypeEnum.Level3)
            {
                XmlNode node = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));

                if (node != null)
                {
                    // The clone keeps the template unchanged, so other actions that share the same
                    // type and variant still see the original attributes.
                    node = node.Clone();

                    SDLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("Action"));
                    // This caption may be uppercased by GetCaption, unlike the custom path below.
                    SDLayoutHelper.SetProperty(node, "caption", this.GetCaption(layoutRoot));
                    SDLayoutHelper.SetProperty(node, "onClickEvent", this.GetEventNameFromId("Event"));
                    SDLayoutHelper.SetProperty(node, "image", this.Image);
                    SDLayoutHelper.SetProperty(node, "enabled", true);
                    SDLayoutHelper.SetProperty(node, "disabledImage", this.DisabledImage);
                    SDLayoutHelper.SetProperty(node, "imagePosition", this.ImagePosition);
                    return (string)node.OuterXml;
                }

                // A missing template for this type and variant combination is reported with both
                // enum names.
                throw new SDPanelDesignerException(String.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));


            }
            else if (buttonType == ButtonTypeEnum.Custom)
            {
                // Custom buttons skip templates and are built from the node's own sizing and
                // class. Caption is passed as stored, without the Android uppercasing GetCaption
                // applies.
                return SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"),
                    this.Width, this.Height, this.Caption, true, this.InvisibleMode, true, this.Image,
                    this.DisabledImage, this.ImagePosition, this.Class);
            }

            // Button types that are neither up to Level3 nor Custom fail with the node's Name.
            throw new SDPanelDesignerException(String.Format(Messages.UnsupportedButtonTypeAction, this.Name));
        }

        private string GetCaption(XmlNode layoutRoot)
        {

            // The caption is uppercased only when the CapitalizeAndroidActionDescriptions setting
            // is on and the layout's operating system resolves to Android. For example, "Save"
            // becomes "SAVE" there and stays "Save" otherwise.
            if (!((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().CapitalizeAndroidActionDescriptions ||
                       SDLayoutHelper.GetSDOperatingSystem(layoutRoot, ((Jalnora.Architecture.Common.Objects.KBObjectPart)this.FormDesignerPart).Model) != SDOSEnum.Android)
            {
                return this.Caption;
            }
            else
            {
                return this.Caption.ToUpper();
            }
        }


        //*********************
        // GetEstimatedHeight
        //*********************
        internal int GetEstimatedHeight(XmlNode layoutRoot)
        {
            ActionsNode action;

            // Toolbar actions take no height in the layout body, so their estimate is 0.
            action = (this.Parent as ActionsNode);
            if (action != null)
            {
                if (action.Render == ActionsNode.ActionsRender_Enum.Toolbar)
                {
                    return 0;
                }
            }


            XmlAttribute attr = null;
            XmlNode node = null;

            ActionTypeEnum type = this.Type;

            if (type == ActionTypeEnum.Button)
            {
                // This mirrors the Level1 filter in GetLayout, so a button left out of the layout
                // also estimates 0 height; custom buttons look up a template id too.
                if (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout ||
                    this.ButtonType != ButtonTypeEnum.Level1)
                {
                    node = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
                }

            }
            else if (type == ActionTypeEnum.Image)
            {
                node = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
            }

            if (node != null)
            {
                attr = node.Attributes["height"];
                // int.Parse is used here, so a non-integer height attribute raises
                // FormatException, whereas GetEstimatedWidth uses TryParse.
                if (attr != null) return int.Parse((string)attr.Value);
            }

            // A missing template, a missing height attribute or a filtered Level1 button all give
            // 0.
            return 0;
        }

        //*********************
        // IsIncludedInToolbar
        //*********************
        internal bool IsIncludedInToolbar()
        {
            // True only when the direct parent is an ActionsNode whose Render is Toolbar; the
            // visibility rules, GetLayout and GetEstimatedHeight all depend on it.
            return ((this.Parent is ActionsNode) && (((ActionsNode)this.Parent).Render == ActionsNode.ActionsRender_Enum.Toolbar));
        }


        //***********************
        // GetEstimatedWidth
        //***********************
        internal string GetEstimatedWidth(XmlNode layoutRoot)
        {
            // Returns text rather than a number: "120dip" for a custom button of Width 120, the
            // template's width digits for template actions, and null when no width is known.
            int width;
            XmlAttribute attr = null;

            if (Type == ActionTypeEnum.Button)
            {
                if (this.ButtonType == ButtonTypeEnum.Custom)
                {
                    // A custom button's width comes from the Width property, so no template lookup
                    // is needed; a Width of 0 yields "0dip".
                    return String.Format("{0}dip", this.Width);
                }

                // Unlike GetEstimatedHeight, this does not check for a toolbar parent or the
                // Level1 setting, so those actions still report the template width.
                var node = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
                width = 0;
                if (node != null)
                {
                    attr = (XmlAttribute)node.Attributes["width"];
                    if (attr != null)
                    {
                        if (Int32.TryParse((string)attr.Value, out width))
                        {
                            // A width of 0 or an unparsable value falls through to the null result
                            // instead of being returned.
                            if (width != 0) return width.ToString();
                        }
                    }
                }
            }
            else if (Type == ActionTypeEnum.Image)
            {
                // Image actions read the width from the shared Action_Image template.
                var node = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
                width = 0;
                if (node != null)
                {
                    attr = (XmlAttribute)node.Attributes["width"];
                    if (attr != null)
                    {
                        if (Int32.TryParse((string)attr.Value, out width))
                        {
                            if (width != 0)
                            {
                                return width.ToString();
                            }
                        }
                    }
                }
            }


            // Null means no width estimate: another Type, a missing template or attribute, or a
            // zero or non-numeric value.
            return null;

        }
    }

}
