/*
 * Represents one field of a structured data type variable as a panel designer node, and turns it
 * into a layout entry. Each property is stored through the base node's
 * GetPropertyValue/SetPropertyValue bag. Defaults for properties whose resolver attributes point
 * here are computed in GetDefaultValue. The SDT reference and the field path come from
 * SDTHandlingHelper, the description comes from the matching SDT item, and the description layout
 * comes from an AttributesNode parent. InternalValidateData reports an error when the referenced
 * SDT has no item for FieldSpecifier. GetLayout asks the helpers for the variable name, label
 * position, invite message and child control info, and passes them all to SDLayoutHelper.Variable.
 */
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The node type is registered as "SDTVariable" and shown by its Field. Its control is named
    /// from the "SDTVar_{InternalName}" pattern, so renaming the node changes the control name.
    /// </summary>
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "InternalName:Field")]
    [ControlDef("Variable", ControlType_Enum.Attribute, ControlVisibilityType_Enum.EverywhereVisible, "SDTVar_{InternalName}", true)]
    public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
    {
        /// <summary>
        /// Shows "SDTName.FieldSpecifier" only when an SDT is set and both its name and
        /// FieldSpecifier are non-empty. For example, an SDT named Customer with FieldSpecifier
        /// "Item.City" gives "Customer.Item.City". Otherwise the base caption is used. The SDT name
        /// is looked up twice, once for the check and once for the format.
        /// </summary>
        public override string InternalCaption
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return SDT != null && !string.IsNullOrEmpty(SDT.GetName(this.FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier) ? string.Format("{0}.{1}", SDT.GetName(this.FormDesignerPart.Model), FieldSpecifier) : base.InternalCaption; }
        }

        /// <summary>
        /// The user cannot edit this in the property grid. Its default value comes from the "SDT"
        /// case of GetDefaultValue, which asks SDTHandlingHelper.GetSDTReference for this node's
        /// reference.
        /// </summary>
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [NodePropertyDefinition(NotNull = true)]
        public KBObjectReference SDT
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("SDT", value); }
        }

        /// <summary>
        /// This is the item name as entered. FieldSpecifier's resolver lists "Field", and its
        /// default is built from this value.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        public string Field
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Field"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Field", value); }
        }

        /// <summary>
        /// This is the full item path used for lookups in validation, the description default and
        /// GetLayout. By default it is the SDT variable name from GetSDTReference, a dot, then
        /// Field. It is Field alone when no variable name comes back.
        /// </summary>
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [NodePropertyDefinition(NotNull = true)]
        public string FieldSpecifier
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("FieldSpecifier"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("FieldSpecifier", value); }
        }

        /// <summary>
        /// When no value is set, the default is the Description of the SDT item that FieldSpecifier
        /// points to. No default is given when that item has no description.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        [NodePropertyDefinition]
        public string Description
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Description"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// The default is taken from the DescriptionsLayout of an AttributesNode parent, through
        /// GetDefaultValue. GetLabelPosition and GetInviteMessage both depend on this value.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        [Category("Form")]
        public DescriptionLayoutEnum DescriptionLayout
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("DescriptionLayout", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Form")]
        public bool Visible
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("Visible"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Visible", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(false)]
        [Category("Form")]
        public bool NoSkip
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("NoSkip"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("NoSkip", value); }
        }

        [DefaultValue(true)]
        [NodePropertyDefinition]
        [Category("Form")]
        public bool Readonly
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("Readonly"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Readonly", value); }
        }

        /// <summary>
        /// Visibility is decided by IsVisibleProperty. The property is hidden while
        /// DescriptionLayout is InviteMessage, because Description then takes its place.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [Category("Form")]
        public string InviteMessage
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("InviteMessage"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("InviteMessage", value); }
        }

        /// <summary>
        /// The getter reads through GetClassType instead of GetPropertyValue, but the setter stores
        /// the value directly under "Theme".
        /// </summary>
        [Description("Class")]
        [BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.Text)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        public ClassType Theme
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return (ClassType)GetClassType(this, "Theme"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Theme", value); }
        }

        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [Category("Appearance")]
        [NodePropertyDefinition]
        public InvisibleModeEnum InvisibleMode
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("InvisibleMode", value); }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The result is false only for "InviteMessage" when the layout is InviteMessage. Every
            // other property name, and InviteMessage under any other layout, stays visible.
            return (propertyName != "InviteMessage" || this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The method returns true only when it produces a usable default. Description needs a
            // non-empty string. The cases that break out of the switch need a non-null value,
            // checked at the end. Unknown names return false.
            switch (propertyName)
            {
                case "Description":
                    {
                        value = "";
                        // SDT and FieldSpecifier are read from the passed bag, not from this
                        // node's properties, so the default follows the values being resolved.
                        SDT sdt = (SDT)SDTHandlingHelper.GetSDTFromReference(this.FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
                        if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                        {
                            // If the item lookup throws, the result is "no default" (null, false)
                            // and the exception is not passed on.
                            try
                            {
                                SDTItem item = SDTHandlingHelper.GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));
                                if (item != null)
                                {
                                    value = item.Description;
                                }
                            }
                            catch (System.Exception)
                            {
                                value = null;
                                return false;
                            }
                        }
                        // Starting from "" means that a missing SDT, missing specifier or missing
                        // item all end here as false. An item with an empty description does too.
                        return !string.IsNullOrEmpty((string)value);
                    }
                case "SDT":
                    {
                        string sdtVarName;
                        KBObjectReference sdtRef;
                        SDTHandlingHelper.GetSDTReference(this, out sdtRef, out sdtVarName);
                        // A null reference from the helper makes the final check return false, so
                        // the SDT keeps no default.
                        value = sdtRef;
                        break;
                    }
                case "FieldSpecifier":
                    {
                        string sdtVarName;
                        KBObjectReference sdtRef;
                        SDTHandlingHelper.GetSDTReference(this, out sdtRef, out sdtVarName);
                        // Example: variable name "Line" and Field "Price" give "Line.Price". An
                        // empty or null variable name gives just "Price".
                        if (!string.IsNullOrEmpty(sdtVarName))
                            value = sdtVarName + "." + this.Field;
                        else
                            value = this.Field;
                        break;
                    }
                case "DescriptionLayout":
                    {
                        // Without an AttributesNode parent, value stays null and the method
                        // returns false.
                        AttributesNode parent = this.GetParent<AttributesNode>();
                        if (parent != null)
                        {
                            value = parent.DescriptionsLayout;
                        }
                        else
                        {
                            value = null;
                        }
                        break;
                    }
                default:
                    value = null;
                    return false;
            }

            return (value != null);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
            // The base result is kept, and this check can only turn it to false.
            bool result = base.InternalValidateData(output);
            // A missing reference, or one that does not resolve to an SDT, leaves sdtItem null, so
            // the error below is reported in both cases. An empty SDT name is then shown in the
            // message.
            SDT sdt = this.SDT != null ? this.SDT.GetKBObject(this.Model) as SDT : null;
            object sdtItem = null;
            if (sdt != null)
            {
                sdtItem = SDTHandlingHelper.GetSDTItem(sdt, this.FieldSpecifier);
            }
            if (sdtItem == null)
            {
                output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.SDTUsedInVariableDoestNotContainItem, this.SDT != null ? this.SDT.GetName(this.Model) : string.Empty, this.FieldSpecifier), MessageLevel.Error, new FormDesignerPosition(this)));
                result = false;
            }

            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // This dictionary starts empty and is filled only from a ControlInfoNode child, then
            // passed unchanged to the layout helper.
            Dictionary<String, Object> props = new Dictionary<String, Object>();
            AddControlInfoToProperties(props);
            // The exceptions from GetSDTVariableName (no SDT definer node) and GetLabelPosition
            // (unsupported layout) are not caught here, so layout generation fails for this node.
            // The field path is resolved again through the helper using the model and SDT, not
            // passed raw.
            return SDLayoutHelper.Variable(GetSDTVariableName(), GetLabelPosition(), Description, Readonly, Theme, Visible, InvisibleMode, true, GetInviteMessage(), SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, SDT, this.FieldSpecifier), props);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddControlInfoToProperties(Dictionary<String, Object> props)
        {
            // If there is no ControlInfoNode child, props stays empty.
            ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
            if (controlInfo != null)
                controlInfo.SetControlInfoProperties(props);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetInviteMessage()
        {
            // With the InviteMessage layout, the Description text becomes the invite message and
            // GetLabelPosition returns None, so no separate label is shown. With other layouts the
            // InviteMessage property is used.
            return this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? this.Description : this.InviteMessage;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private LabelPositionEnum GetLabelPosition()
        {
            // Each layout maps to the label position of the same name, except InviteMessage, which
            // shares None because its text goes to the invite message instead.
            switch (DescriptionLayout)
            {
                case DescriptionLayoutEnum.InviteMessage:
                case DescriptionLayoutEnum.None:
                    return LabelPositionEnum.None;
                case DescriptionLayoutEnum.Bottom:
                    return LabelPositionEnum.Bottom;
                case DescriptionLayoutEnum.Left:
                    return LabelPositionEnum.Left;
                case DescriptionLayoutEnum.Right:
                    return LabelPositionEnum.Right;
                case DescriptionLayoutEnum.Top:
                    return LabelPositionEnum.Top;
                case DescriptionLayoutEnum.PlatformDefault:
                    return LabelPositionEnum.PlatformDefault;
                // Any layout value not listed above throws, naming the value and this node's
                // InternalName.
                default:
                    throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetSDTVariableName()
        {
            // The variable name comes from the SDT definer node that the helper finds for this
            // node, resolved by the recursive helper. If there is no definer node, the method
            // throws a designer exception with Field in its message.
            var parent = SDTHandlingHelper.GetSDTDefinerNode(this);
            if (parent == null)
                throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, this.Field));
            return (string)SDTHandlingHelper.GetSDTVariableName_recursive(parent);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 20310;
        }
    }
}
