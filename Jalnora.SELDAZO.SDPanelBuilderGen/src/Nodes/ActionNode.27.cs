/*
 * Represents one action inside a panel designer tree and turns it into layout markup. Its
 * properties are stored through GetPropertyValue and SetPropertyValue, and the designer asks the
 * node for computed defaults (GetDefaultValue) and for which properties to show
 * (IsVisibleProperty). When the parent ActionsNode renders as a toolbar, layout generation emits
 * an action bar item. Otherwise, predefined buttons and image actions copy a template `action`
 * element from the layout root, found by a control id built from ButtonType and Variant, and
 * custom buttons build their element from Width, Height and Class. The height and width estimates
 * look up those same templates, so a template id change must be made in both places.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Error;
using Jalnora.Common.Helpers.TypeConvert.IConvertResolver;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Resolvers;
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
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings.Android;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings.IOS;
using System.Xml;
using Jalnora.Architecture.UI.Framework.Util;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Designer node for a single action; besides the base action behaviour it answers property
    /// visibility, computed defaults and layout generation for the designer.
    /// </summary>
    [NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]


    public class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
                    : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty, so an unnamed action
        /// still shows a caption.
        /// </summary>
        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (String.IsNullOrEmpty(InternalName))
                {
                    return base.InternalCaption;
                }
                else
                {
                    return InternalName;
                }
            }
        }

        /// <summary>
        /// Has no [DefaultValue]; its default is computed in GetDefaultValue from the parent's
        /// layout slot, and is Button when no slot applies.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ActionTypeEnum Type
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ActionTypeEnum>("Type"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Type", value); }
        }

        /// <summary>
        /// Hidden by IsVisibleProperty whenever the parent is an ActionsNode, so it can only be
        /// edited on actions placed elsewhere.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool NoSkip
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("NoSkip"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// IsVisibleProperty has no case for this name, so it falls through to the final return and
        /// is always shown.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(Region_Enum.Left)]
        [Category("Layout")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Region_Enum Region
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<Region_Enum>("Region"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Region", value); }
        }





        /// <summary>
        /// Level1 to Level3 select a template from the layout root, while Custom builds the element
        /// from Width, Height, InvisibleMode and Class; ButtonType is only shown for Button actions
        /// outside a toolbar.
        /// </summary>
        public enum ButtonTypeEnum { Level1, Level2, Level3, Custom }
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        public ButtonTypeEnum ButtonType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (ButtonTypeEnum)GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ButtonType", value); }

        }
        #region Button & Image properties

        /// <summary>
        /// Combined with ButtonType into the template id, for example Level2 with HighPriority
        /// looks up controlName "Action_Level2_HighPriority"; the default comes from the layout
        /// slot, or HighPriority when there is none.
        /// </summary>
        public enum ButtonVariantEnum { HighPriority, MediumPriority, LowPriority }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        public ButtonVariantEnum Variant
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (ButtonVariantEnum)GetPropertyValue<ButtonVariantEnum>("Variant"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Variant", value); }

        }

        #region Image properties

        /// <summary>
        /// Shown only for Image actions outside a toolbar, yet it is also written into predefined
        /// button templates and passed into custom and toolbar markup.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(Helpers.ImagePositionEnum.AboveText)]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        public Helpers.ImagePositionEnum ImagePosition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<Helpers.ImagePositionEnum>("ImagePosition");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("ImagePosition", value);
            }
        }
        #endregion

        #region Button properties
        /// <summary>
        /// Shown for custom buttons and for any toolbar action; the default is supplied by
        /// ControlClassDefaultResolver rather than by the empty DefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [Category("Appearance")]
        [DefaultValue("")]
        [BaseClassType(BaseClassTypesEnum.ControlSD)]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        public ClassType Class
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ClassType>("Class"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Class", value); }
        }

        /// <summary>
        /// Shown only for a custom Button outside a toolbar; GetEstimatedWidth returns it with a
        /// "dip" suffix, and it is passed into custom and toolbar markup.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(0)]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [Category("Appearance")]
        public int Width
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<int>("Width");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("Width", value);
            }
        }

        /// <summary>
        /// Same visibility as Width; it is passed into custom and toolbar markup but is not read by
        /// GetEstimatedHeight, which uses the template's height attribute instead.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(0)]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [Category("Appearance")]
        public int Height
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<int>("Height");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("Height", value);
            }
        }

        /// <summary>
        /// Same visibility as Width and Height; only the helper-built markup (custom and toolbar)
        /// receives it, and template copies keep whatever the template holds.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(Helpers.InvisibleModeEnum.KeepSpace)]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [Category("Appearance")]
        public InvisibleModeEnum InvisibleMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("InvisibleMode", value);
            }
        }
        #endregion

        #endregion

        #region Toolbar properties

        /// <summary>
        /// Shown only when the action sits in a toolbar, and used only there, as the argument to
        /// BeginActionBarItem.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Toolbar properties")]
        [DefaultValue(Helpers.ToolbarActionPriority.Normal)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Helpers.ToolbarActionPriority Priority
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<Helpers.ToolbarActionPriority>("Priority");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("Priority", value);
            }
        }


        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsIncluded()
        {
            return true;
        }

        #region Default values and Visible properties

        /// <summary>
        /// Computes defaults for Type, ButtonType and Variant from the parent's layout slot and
        /// hands every other property name to the base class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        override public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            {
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
                        // The base call assigns the out value again, so the null set here does not
                        // reach the caller.
                        return base.GetDefaultValue(propertyName, properties, out value);
                }
                // Each helper returns a boxed enum, so these three names return true with the
                // computed value; the base call below is only a fallback for a null result.
                if (value != null)
                    return true;
            }
            return base.GetDefaultValue(propertyName, properties, out value);
        }

        /// <summary>
        /// Returns the DefaultType of the layout slot named by the parent ActionsNode's
        /// LayoutSlotName. For slot name S it searches the enclosing LayoutContentNode's layout
        /// definition UI elements for a LayoutDefinitionActionsNode whose InternalName is S, and
        /// the first match wins. It falls back to Button when the parent is not an ActionsNode, the
        /// name is null or empty, or no slot matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetTypeDefaultValue()
        {
            if (this.Parent is ActionsNode)
            {
                ActionsNode parent = this.Parent as ActionsNode;
                if (String.IsNullOrEmpty(parent.LayoutSlotName))
                    return ActionTypeEnum.Button;
                LayoutDefinitionActionsNode actsLayout = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
                if (actsLayout == null)
                    return ActionTypeEnum.Button;
                else
                    return actsLayout.DefaultType;
            }
            return ActionTypeEnum.Button;
        }

        /// <summary>
        /// Same slot lookup as GetTypeDefaultValue, returning the slot's DefaultButtonType, or
        /// Level2 when no slot applies.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetButtonTypeDefaultValue()
        {
            if (this.Parent is ActionsNode)
            {
                ActionsNode parent = this.Parent as ActionsNode;
                if (String.IsNullOrEmpty(parent.LayoutSlotName))
                    return ButtonTypeEnum.Level2;
                LayoutDefinitionActionsNode actsLayout = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
                if (actsLayout == null)
                    return ButtonTypeEnum.Level2;
                else
                    return actsLayout.DefaultButtonType;
            }
            return ButtonTypeEnum.Level2;
        }

        /// <summary>
        /// Same slot lookup again, returning the slot's DefaultVariant, or HighPriority when no
        /// slot applies.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetVariantDefaultValue()
        {
            if (this.Parent is ActionsNode)
            {
                ActionsNode parent = this.Parent as ActionsNode;
                if (String.IsNullOrEmpty(parent.LayoutSlotName))
                    return ButtonVariantEnum.HighPriority;
                LayoutDefinitionActionsNode actsLayout = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
                if (actsLayout == null)
                    return ButtonVariantEnum.HighPriority;
                else
                    return actsLayout.DefaultVariant;
            }
            return ButtonVariantEnum.HighPriority;
        }


        /// <summary>
        /// Decides property grid visibility from Type, ButtonType and whether the action sits in a
        /// toolbar. Example: a custom Button in a toolbar hides Width, Height and InvisibleMode but
        /// shows Class and Priority, while the same button outside a toolbar shows all four sizing
        /// and style properties but not Priority.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "InvisibleMode":
                case "Width":
                case "Height":
                    // Sizing properties belong only to custom buttons, because predefined buttons
                    // take their size from the layout template.
                    if (Type != ActionTypeEnum.Button || ButtonType != ButtonTypeEnum.Custom)
                        return false;
                    return !this.IsIncludedInToolbar();
                case "ButtonType":
                case "Variant":
                    // Toolbar actions do not use templates, so the style selectors are hidden
                    // there even for Button actions.
                    if (this.IsIncludedInToolbar())
                        return false;
                    return Type == ActionTypeEnum.Button;
                case "Type":
                    return !this.IsIncludedInToolbar();
                case "Image":
                case "DisabledImage":
                case "ImagePosition":
                    if (this.IsIncludedInToolbar())
                        return false;
                    return Type == ActionTypeEnum.Image;
                case "Class":
                    // Class stays visible for a custom button even inside a toolbar, since both
                    // paths pass Class to SDLayoutHelper.Action.
                    if (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom) return true;
                    return IsIncludedInToolbar();
                case "NoSkip":
                    if (this.Parent is ActionsNode)
                        return false;
                    return true;
                case "Priority":
                    return this.IsIncludedInToolbar();
            }
            // Every name not listed above, such as Region or the caption properties, is visible.
            return true;
        }
        #endregion

        #region Code Generation from model

        /// <summary>
        /// Must equal the controlName attribute of a template `action` element in the layout root,
        /// for example Level3 with LowPriority gives "Action_Level3_LowPriority".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetButtonActionLayoutObjectControlId()
        {
            return "Action_" + ButtonType.ToString() + "_" + Variant.ToString();
        }
        /// <summary>
        /// Image actions share one template regardless of ButtonType or Variant.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetImageActionLayoutObjectControlId()
        {
            return "Action_Image";
        }
        /// <summary>
        /// Returns the markup for this action, or null when nothing should be emitted. The toolbar
        /// check comes first, so a toolbar action ignores Type entirely. A Level1 button yields
        /// null unless the GenerateLevel1ActionsInLayout setting is on. Any Type other than Button
        /// or Image throws SDPanelDesignerException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            ActionsNode actCont = null;

            if (this.Parent is ActionsNode)
            {
                actCont = this.Parent as ActionsNode;
            }
            if (actCont != null && actCont.Render == ActionsNode.ActionsRender_Enum.Toolbar)
                return GetLayoutForToolbarAction(layoutRoot);
            switch (Type)
            {
                case ActionTypeEnum.Button:
                    if (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || ButtonType != ButtonTypeEnum.Level1)
                        return GetLayoutForButtonAction(layoutRoot);
                    return null;
                case ActionTypeEnum.Image:
                    return GetLayoutForImageAction(layoutRoot);
                default:
                    throw new SDPanelDesignerException(String.Format(Messages.UnsupportedTypeAction, ((BaseDesignerNode)this).Name));
            }

        }


        /// <summary>
        /// Wraps helper-built action markup in a begin and end action bar item carrying Priority;
        /// the caption goes through GetCaption, so the Android capitalization setting applies.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetLayoutForToolbarAction(System.Xml.XmlNode layoutRoot)
        {
            StringBuilder str = new StringBuilder();
            str.Append(Helpers.SDLayoutHelper.BeginActionBarItem(this.Priority));
            str.Append(Helpers.SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, GetCaption(layoutRoot), true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class));
            str.Append(Helpers.SDLayoutHelper.EndActionBarItem());
            return str.ToString();
        }

        /// <summary>
        /// Finds the shared image template, clones it so the layout root itself is not changed, and
        /// overwrites name, event and image attributes; the caption is forced empty and
        /// imagePosition is left as in the template.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetLayoutForImageAction(System.Xml.XmlNode layoutRoot)
        {
            XmlNode action = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
            if (action != null)
            {
                action = action.Clone();
                Helpers.SDLayoutHelper.SetProperty(action, "controlName", GetControlNameFromId("Action"));
                Helpers.SDLayoutHelper.SetProperty(action, "caption", String.Empty);
                Helpers.SDLayoutHelper.SetProperty(action, "onClickEvent", GetEventNameFromId("Event"));
                Helpers.SDLayoutHelper.SetProperty(action, "image", Image);
                Helpers.SDLayoutHelper.SetProperty(action, "enabled", true);
                Helpers.SDLayoutHelper.SetProperty(action, "disabledImage", DisabledImage);

                return action.OuterXml;
            }
            else
            {
                // Raised when the layout root has no "Action_Image" template; the message is
                // formatted with ButtonType and Variant.
                throw new SDPanelDesignerException(String.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
            }
        }


        /// <summary>
        /// Predefined levels clone their template and overwrite its attributes, including the
        /// caption from GetCaption. Custom builds the element through SDLayoutHelper.Action and
        /// passes Caption directly, so the Android capitalization setting does not affect custom
        /// buttons on this path. A missing template or an unknown ButtonType throws
        /// SDPanelDesignerException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetLayoutForButtonAction(System.Xml.XmlNode layoutRoot)
        {
            switch (ButtonType)
            {
                case ButtonTypeEnum.Level1:
                case ButtonTypeEnum.Level2:
                case ButtonTypeEnum.Level3:
                    XmlNode action = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
                    if (action != null)
                    {
                        // Clone is taken before any SetProperty call so the shared template stays
                        // intact for other actions using the same id.
                        action = action.Clone();
                        Helpers.SDLayoutHelper.SetProperty(action, "controlName", GetControlNameFromId("Action"));
                        Helpers.SDLayoutHelper.SetProperty(action, "caption", GetCaption(layoutRoot));
                        Helpers.SDLayoutHelper.SetProperty(action, "onClickEvent", GetEventNameFromId("Event"));
                        Helpers.SDLayoutHelper.SetProperty(action, "image", Image);
                        Helpers.SDLayoutHelper.SetProperty(action, "enabled", true);
                        Helpers.SDLayoutHelper.SetProperty(action, "disabledImage", DisabledImage);
                        Helpers.SDLayoutHelper.SetProperty(action, "imagePosition", ImagePosition);
                        return action.OuterXml;
                    }
                    else
                    {
                        throw new SDPanelDesignerException(String.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
                    }
                case ButtonTypeEnum.Custom:
                    return Helpers.SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, Caption, true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class);
                default:
                    throw new SDPanelDesignerException(String.Format(Messages.UnsupportedButtonTypeAction, ((BaseDesignerNode)this).Name));
            }
        }

        /// <summary>
        /// Upper-cases the caption only when the layout root targets Android and
        /// CapitalizeAndroidActionDescriptions is on, so "Save" becomes "SAVE"; ToUpper uses the
        /// current culture.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCaption(System.Xml.XmlNode layoutRoot)
        {
            if ((layoutRoot.GetSDOperatingSystem(((FormDesignerPart)this.FormDesignerPart).Model) == SDOSEnum.Android)
                && ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().CapitalizeAndroidActionDescriptions)
                return Caption.ToUpper();
            return Caption;
        }

        #endregion

        #region ISDLayoutGenerator

        /// <summary>
        /// Reads the height attribute of the template this action would copy, with the same toolbar
        /// and Level1 rules as GetLayout. It returns 0 for a toolbar action, a Level1 button with
        /// the setting off, a missing template, a missing height attribute or an unsupported Type.
        /// A custom Button is looked up under "Action_Custom_&lt;Variant&gt;" by the same id
        /// scheme. Example: height="48" gives 48.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetEstimatedHeight(XmlNode layoutRoot)
        {
            XmlNode action = null;
            ActionsNode actCont = null;

            if (this.Parent is ActionsNode)
            {
                actCont = this.Parent as ActionsNode;
            }
            if (actCont != null && actCont.Render == ActionsNode.ActionsRender_Enum.Toolbar)
                return 0;
            switch (Type)
            {
                case ActionTypeEnum.Button:
                    if (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || ButtonType != ButtonTypeEnum.Level1)
                        action = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
                    break;
                case ActionTypeEnum.Image:
                    action = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
                    break;
            }
            if (action == null)
            {
                return 0;
            }

            XmlAttribute height = action.Attributes["height"];
            if (height != null)
                return int.Parse(height.Value);

            return 0;
        }


        /// <summary>
        /// The same test GetLayout and GetEstimatedHeight apply inline; IsVisibleProperty relies on
        /// it for the toolbar-only and non-toolbar properties.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsIncludedInToolbar()
        {
            return ((this.Parent is ActionsNode) && ((this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar));
        }

        /// <summary>
        /// Returns a width string, or null when there is no estimate. Unlike GetEstimatedHeight, it
        /// does not check for a toolbar parent or the Level1 setting before looking up the
        /// template.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetEstimatedWidth(XmlNode layoutRoot)
        {
            int width = 0;
            XmlNode action = null;
            if (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom)
                return String.Format("{0}dip", Width);

            // Custom buttons were already answered above, so this only sees the predefined style:
            // Level1, Level2 or Level3 combined with a variant. As with the height estimate, a
            // missing template gives no estimate here. A width attribute that is missing,
            // not an integer or zero gives null, which means no estimate. A custom button returns
            // its own Width with a "dip" suffix, for example Width 120 gives "120dip", while
            // layout widths come back as bare numbers such as "96".
            switch (Type)
            {
                case ActionTypeEnum.Button:
                    action = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
                    if (action == null)
                        return null;
                    XmlAttribute buttonWidth = action.Attributes["width"];
                    if (buttonWidth != null && int.TryParse(buttonWidth.Value, out width) && width != 0)
                        return width.ToString();
                    return null;
                case ActionTypeEnum.Image:
                    action = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
                    if (action == null)
                        return null;
                    // Same parsing rules as the button branch, applied to the single image
                    // template.
                    int imgWidth = 0;
                    XmlAttribute actionImgWidth = action.Attributes["width"];
                    if (actionImgWidth != null && int.TryParse(actionImgWidth.Value, out imgWidth) && imgWidth != 0)
                        return imgWidth.ToString();
                    return null;
            }

            // A Type other than Button or Image gives null here, whereas GetLayout throws for it.
            return null;
        }


        #endregion

    }
}
