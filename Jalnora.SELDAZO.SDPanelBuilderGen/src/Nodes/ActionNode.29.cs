/*
 * ActionNode is a designer node whose properties are kept through
 * GetPropertyValue/SetPropertyValue and shown or hidden according to Type, ButtonType and whether
 * the parent ActionsNode renders as a toolbar. Defaults for Type, ButtonType and Variant come from
 * the layout-definition actions slot that the parent ActionsNode names. During generation,
 * GetLayout takes one of three paths. A toolbar item is assembled through SDLayoutHelper. A custom
 * button is built directly. Otherwise a template action element is found in the layout XML by a
 * control name built from ButtonType and Variant, or by a fixed image name, then cloned and its
 * attributes are overwritten. GetEstimatedHeight and GetEstimatedWidth read size attributes from
 * those same template elements.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Form;
using Artech.Common.Helpers.Call;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls.Options;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls.PropertyGrid;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.SDLayoutDefinition;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Analysis.Handlers;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
    {
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty, so a node gets a
        /// caption before it has been named.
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
        /// Has no DefaultValue attribute; its default is computed in GetDefaultValue from the
        /// parent's layout slot, and IsVisibleProperty hides it for toolbar actions.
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
        [DefaultValue(false)]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(Region_Enum.Left)]
        [Category("Layout")]
        public Region_Enum Region
        {
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// Default comes from GetDefaultValue (Level2 when no layout slot matches); shown only for
        /// Button actions outside a toolbar.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Appearance")]
        public ButtonTypeEnum ButtonType
        {
            get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
            set { SetPropertyValue("ButtonType", value); }
        }

        /// <summary>
        /// Together with ButtonType, this selects which template action element the button layout
        /// is cloned from.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Appearance")]
        public ButtonVariantEnum Variant
        {
            get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
            set { SetPropertyValue("Variant", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [DefaultValue(ImagePositionEnum.AboveText)]
        public ImagePositionEnum ImagePosition
        {
            get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
            set { SetPropertyValue("ImagePosition", value); }
        }

        /// <summary>
        /// Visible for custom buttons, and for every toolbar action whatever its Type.
        /// </summary>
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.Control)]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [Category("Appearance")]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        /// <summary>
        /// For custom buttons, GetEstimatedWidth reports this value with a "dip" suffix, so the
        /// default 0 yields "0dip" rather than null.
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
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }

        #region Layout properties
        /// <summary>
        /// Shown only for toolbar actions; GetLayoutForToolbarAction passes it to
        /// BeginActionBarItem.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(ToolbarActionPriority.Normal)]
        [Category("Toolbar properties")]
        public ToolbarActionPriority Priority
        {
            get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
            set { SetPropertyValue("Priority", value); }
        }
        #endregion

        /// <summary>
        /// Reports every instance as included, with no condition.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsIncluded()
        {
            return true;
        }

        /// <summary>
        /// Handles only Type, ButtonType and Variant. The base lookup runs for any other name, or
        /// if the matching helper yields null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "Type")
                value = GetTypeDefaultValue();
            else if (propertyName == "ButtonType")
                value = GetButtonTypeDefaultValue();
            else if (propertyName == "Variant")
                value = GetVariantDefaultValue();
            if (value != null)
                return true;
            return base.GetDefaultValue(propertyName, properties, out value);
        }

        /// <summary>
        /// Finds the parent ActionsNode's LayoutSlotName, then the first
        /// LayoutDefinitionActionsNode among the enclosing LayoutContentNode's layout-definition
        /// elements whose InternalName equals that name, and returns its DefaultType. With no
        /// ActionsNode parent, an empty slot name or no match, it returns Button.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetTypeDefaultValue()
        {
            if (Parent is ActionsNode)
            {
                ActionsNode parent = Parent as ActionsNode;
                if (!string.IsNullOrEmpty(parent.LayoutSlotName))
                {
                    LayoutDefinitionActionsNode layoutActions = (parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>()).FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
                    if (layoutActions != null)
                        return layoutActions.DefaultType;
                }
            }
            return ActionTypeEnum.Button;
        }

        /// <summary>
        /// Same slot lookup as GetTypeDefaultValue, returning the slot's DefaultButtonType, or
        /// Level2 when any step finds nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetButtonTypeDefaultValue()
        {
            if (Parent is ActionsNode)
            {
                ActionsNode parent = Parent as ActionsNode;
                if (!string.IsNullOrEmpty(parent.LayoutSlotName))
                {
                    LayoutDefinitionActionsNode layoutActions = (parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>()).FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
                    if (layoutActions != null)
                        return layoutActions.DefaultButtonType;
                }
            }
            return ButtonTypeEnum.Level2;
        }

        /// <summary>
        /// Same slot lookup again, returning the slot's DefaultVariant, or HighPriority when any
        /// step finds nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetVariantDefaultValue()
        {
            if (Parent is ActionsNode)
            {
                ActionsNode parent = Parent as ActionsNode;
                if (!string.IsNullOrEmpty(parent.LayoutSlotName))
                {
                    LayoutDefinitionActionsNode layoutActions = (parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>()).FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
                    if (layoutActions != null)
                        return layoutActions.DefaultVariant;
                }
            }
            return ButtonVariantEnum.HighPriority;
        }

        /// <summary>
        /// Toolbar membership overrides most choices: it hides Type, ButtonType, Variant and the
        /// image properties, and shows Priority and Class. For example, a Button with ButtonType
        /// Custom outside a toolbar shows Width, Height, InvisibleMode, Class, ButtonType, Variant
        /// and Type, but not Priority or ImagePosition.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "InvisibleMode":
                case "Height":
                case "Width":
                    return Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom && !IsIncludedInToolbar();
                case "ButtonType":
                case "Variant":
                    return !IsIncludedInToolbar() && Type == ActionTypeEnum.Button;
                case "Class":
                    return (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom) || IsIncludedInToolbar();
                case "Image":
                case "DisabledImage":
                case "ImagePosition":
                    return !IsIncludedInToolbar() && Type == ActionTypeEnum.Image;
                case "Type":
                    return !IsIncludedInToolbar();
                case "Priority":
                    return IsIncludedInToolbar();
                // NoSkip is hidden under any ActionsNode parent, whatever its render mode.
                case "NoSkip":
                    return !(Parent is ActionsNode);
            }
            // Property names not listed above are always visible.
            return true;
        }

        /// <summary>
        /// For ButtonType Level2 and Variant HighPriority this gives "Action_Level2_HighPriority".
        /// It must equal a controlName attribute of an action element in the layout template for
        /// the lookups below to succeed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetButtonActionLayoutObjectControlId()
        {
            return "Action_" + ButtonType.ToString() + "_" + Variant.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetImageActionLayoutObjectControlId()
        {
            return "Action_Image";
        }
        
        /// <summary>
        /// The toolbar check comes first, so Type and ButtonType are ignored for toolbar actions. A
        /// Level1 button returns null when GenerateLevel1ActionsInLayout is off, which means no
        /// markup for that action. Any Type other than Button or Image throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            ActionsNode parent = Parent as ActionsNode;
            if (parent != null && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
                return GetLayoutForToolbarAction(layoutRoot);
            ActionTypeEnum type = Type;
            if (type == ActionTypeEnum.Button)
            {
                if (!((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout &&
                    ButtonType == ButtonTypeEnum.Level1)
                    return null;
                return GetLayoutForButtonAction(layoutRoot);
            }
            if (type == ActionTypeEnum.Image)
                return GetLayoutForImageAction(layoutRoot);
            throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.UnsupportedTypeAction, Name));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetLayoutForToolbarAction(XmlNode layoutRoot)
        {
            StringBuilder ret = new StringBuilder();
            // The action markup is wrapped between BeginActionBarItem and EndActionBarItem. The
            // caption goes through GetCaption, so Android capitalization applies. Width, Height,
            // InvisibleMode and Class are passed even though some are hidden in the grid for
            // toolbar actions.
            ret.Append(SDLayoutHelper.BeginActionBarItem(Priority));
            ret.Append(SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, GetCaption(layoutRoot), true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class));
            ret.Append(SDLayoutHelper.EndActionBarItem());
            return ret.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetLayoutForImageAction(XmlNode layoutRoot)
        {
            // The "//" XPath searches the whole layout document and takes the first action element
            // whose controlName is "Action_Image".
            XmlNode actLayout = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
            if (actLayout != null)
            {
                // Cloning leaves the template node in layoutRoot untouched, so every image action
                // starts from the same template.
                actLayout = actLayout.Clone();
                SDLayoutHelper.SetProperty(actLayout, "controlName", GetControlNameFromId("Action"));
                // Image actions get an empty caption. Unlike buttons, imagePosition is left as the
                // template has it.
                SDLayoutHelper.SetProperty(actLayout, "caption", string.Empty);
                SDLayoutHelper.SetProperty(actLayout, "onClickEvent", GetEventNameFromId("Event"));
                SDLayoutHelper.SetProperty(actLayout, "image", Image);
                SDLayoutHelper.SetProperty(actLayout, "enabled", true);
                SDLayoutHelper.SetProperty(actLayout, "disabledImage", DisabledImage);
                return actLayout.OuterXml;
            }
            throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetLayoutForButtonAction(XmlNode layoutRoot)
        {
            // Level1 to Level3 fall through to the template lookup below. Custom is built directly
            // from the node's own sizes and class with the raw Caption, without the Android
            // capitalization in GetCaption. Any other value throws.
            switch (ButtonType)
            {
                case ButtonTypeEnum.Level1:
                case ButtonTypeEnum.Level2:
                case ButtonTypeEnum.Level3:
                    break;
                case ButtonTypeEnum.Custom:
                    return SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, Caption, true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class);
                default:
                    throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.UnsupportedButtonTypeAction, Name));
            }
            // Looks up the template named by ButtonType and Variant; an unmatched combination
            // leads to the exception at the end.
            XmlNode actLayout = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
            if (actLayout != null)
            {
                // Clone before editing so the shared template stays intact for other buttons with
                // the same ButtonType and Variant.
                actLayout = actLayout.Clone();
                SDLayoutHelper.SetProperty(actLayout, "controlName", GetControlNameFromId("Action"));
                SDLayoutHelper.SetProperty(actLayout, "caption", GetCaption(layoutRoot));
                SDLayoutHelper.SetProperty(actLayout, "onClickEvent", GetEventNameFromId("Event"));
                SDLayoutHelper.SetProperty(actLayout, "image", Image);
                SDLayoutHelper.SetProperty(actLayout, "enabled", true);
                SDLayoutHelper.SetProperty(actLayout, "disabledImage", DisabledImage);
                SDLayoutHelper.SetProperty(actLayout, "imagePosition", ImagePosition);
                return actLayout.OuterXml;
            }
            throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCaption(XmlNode layoutRoot)
        {
            // Uppercases only when the CapitalizeAndroidActionDescriptions setting is on and the
            // layout targets Android; ToUpper uses the current culture.
            if (((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().CapitalizeAndroidActionDescriptions &&
                SDLayoutHelper.GetSDOperatingSystem(layoutRoot, FormDesignerPart.Model) == SDOSEnum.Android)
                return Caption.ToUpper();
            return Caption;
        }

        /// <summary>
        /// Mirrors GetLayout's choices. Toolbar actions, Level1 buttons skipped by the settings, a
        /// missing template and a missing height attribute all give 0. A template height of "48"
        /// gives 48.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetEstimatedHeight(XmlNode layoutRoot)
        {
            ActionsNode parent = Parent as ActionsNode;
            if (parent != null && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
                return 0;

            XmlNode actLayout =  null;
            ActionTypeEnum type = Type;
            if (type == ActionTypeEnum.Button)
            {
                if (((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || 
                    ButtonType != ButtonTypeEnum.Level1)
                    actLayout = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
            }
            else if (type == ActionTypeEnum.Image)
                actLayout = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));

            if (actLayout == null)
                return 0;

            XmlAttribute height = actLayout.Attributes["height"];

            if (height == null)
                return 0;

            // int.Parse throws if the height attribute holds anything but an integer.
            return int.Parse((string)height.Value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsIncludedInToolbar()
        {
            // True only when the direct parent is an ActionsNode rendered as a toolbar; nesting
            // deeper does not count.
            return Parent is ActionsNode && (Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar;
        }

        /// <summary>
        /// Returns a string rather than a number. A custom button with Width 120 gives "120dip". A
        /// template width of "80" gives "80" with no unit. A missing, unparsable or zero width
        /// gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetEstimatedWidth(XmlNode layoutRoot)
        {
            int width;

            if (Type == ActionTypeEnum.Button &&
                ButtonType == ActionNode.ButtonTypeEnum.Custom)
                return string.Format("{0}dip", Width);

            // Unlike GetEstimatedHeight, this lookup runs regardless of the parent's render mode
            // and the Level1 setting.
            if (Type == ActionTypeEnum.Button)
            {
                XmlNode actLayout = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
                width = 0;
                if (actLayout == null)
                    return null;
                XmlAttribute widthAttr = actLayout.Attributes["width"];
                if (widthAttr == null)
                    return null;
                if (widthAttr.Value == null)
                    return null;
                if (!int.TryParse((string)widthAttr.Value, out width))
                    return null;
            }
            else if (Type == ActionTypeEnum.Image)
            {
                XmlNode actLayout = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
                width = 0;
                if (actLayout == null)
                    return null;
                XmlAttribute widthAttr = actLayout.Attributes["width"];
                if (widthAttr == null)
                    return null;
                if (widthAttr.Value == null)
                    return null;
                if (!int.TryParse((string)widthAttr.Value, out width))
                    return null;
            }
            else
                return null;
            // A parsed width of 0 is treated the same as no width at all.
            if (width == 0)
                return null;
            return width.ToString();
        }
    }
}
