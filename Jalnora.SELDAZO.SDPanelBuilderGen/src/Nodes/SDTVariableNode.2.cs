/*
 * Binds a form control to one field of a structured data type (SDT) variable and turns it into
 * panel layout. Every property is kept in the node's property bag through GetPropertyValue and
 * SetPropertyValue. Several properties get computed defaults from GetDefaultValue, which resolves
 * the SDT reference and the field specifier through SDTHandlingHelper and takes the description
 * layout from an enclosing AttributesNode. Validation checks that the resolved SDT really contains
 * the field specifier. GetLayout then collects label position, invite text, theme and control-info
 * settings and hands them to SDLayoutHelper.Variable; it throws unless the node sits under an
 * ancestor that SDTHandlingHelper recognises as defining the SDT.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using LanviRa.Utils.KBObjectUtils;
using XmlNode = System.Xml.XmlNode;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("SDTVariable", false, "SDT", InternalNameVisible = false, InternalNameDescription = "Name",
        CaptionProperties = "InternalName:Field")]
    [ControlDef("Variable", ControlType_Enum.Variable, ControlVisibilityType_Enum.After, "SDTVar_{InternalName}", true)]
    public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
    {
        public override string InternalCaption
        {
            // The caption is the SDT name, a dot and the field specifier, but only when the
            // reference exists and both parts are non-empty; otherwise it falls back to the base
            // caption. For example, SDT "Customer" with specifier "Address" gives
            // "Customer.Address".
            get { return (SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier)) ? base.InternalCaption : SDT.GetName(FormDesignerPart.Model) + "." + FieldSpecifier; }
        }

        /// <summary>
        /// Read-only for the user; its default value comes from the "SDT" branch of
        /// GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }
        [NodePropertyDefinition(NotNull = true)]
        public string Field
        {
            get { return GetPropertyValue<string>("Field"); }
            set { SetPropertyValue("Field", value); }
        }
        /// <summary>
        /// Read-only; its default is built by the "FieldSpecifier" branch of GetDefaultValue from
        /// Field and the SDT name.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        public string FieldSpecifier
        {
            get { return GetPropertyValue<string>("FieldSpecifier"); }
            set { SetPropertyValue("FieldSpecifier", value); }
        }

        /// <summary>
        /// When not set, the default is the Description of the SDT item that FieldSpecifier points
        /// to.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Default comes from the nearest AttributesNode ancestor through GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public Helpers.DescriptionLayoutEnum DescriptionLayout
        {
            get { return GetPropertyValue<Helpers.DescriptionLayoutEnum>("DescriptionLayout"); }
            set { SetPropertyValue("DescriptionLayout", value); }
        }
        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return GetPropertyValue<bool>("Visible"); }
            set { SetPropertyValue("Visible", value); }
        }
        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }
        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(true)]
        public bool Readonly
        {
            get { return GetPropertyValue<bool>("Readonly"); }
            set { SetPropertyValue("Readonly", value); }
        }
        /// <summary>
        /// Whether this shows in the property grid is decided by IsVisibleProperty below.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [Category("Form")]
        [DefaultValue("")]
        public string InviteMessage
        {
            get { return GetPropertyValue<string>("InviteMessage"); }
            set { SetPropertyValue("InviteMessage", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.INV)]
        [Description("Class")]
        public ClassType Theme
        {
            // Read through GetClassType instead of the bag directly, unlike the other properties.
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // InviteMessage is hidden only when DescriptionLayout is InviteMessage, because in
            // that case GetInviteMessage uses Description as the invite text.
            return !(propertyName == "InviteMessage" && DescriptionLayout == Helpers.DescriptionLayoutEnum.InviteMessage);
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            SDT sdtObj;
            string sdtName;
            KBObjectReference sdtRef;
            if (propertyName == "Description")
            {
                value = "";
                // The SDT and specifier are read from the supplied property bag, not from this
                // node's own properties.
                sdtObj = (SDT)SDTHandlingHelper.GetSDTFromReference(this.FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
                if (sdtObj != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                {
                    try
                    {
                        SDTItem fieldSpecifier = (SDTItem)SDTHandlingHelper.GetSDTItem(sdtObj, properties.GetPropertyValue<string>("FieldSpecifier"));
                        if (fieldSpecifier != null)
                            value = fieldSpecifier.Description;
                    }
                    catch (System.Exception)
                    {
                        // Any failure while looking up the item yields no default at all, rather
                        // than an empty one.
                        value = null;
                        return false;
                    }
                }
                // An empty or missing item description counts as no default, even though value is
                // left as "".
                return !string.IsNullOrEmpty((string)value);
            }
            else if (propertyName == "FieldSpecifier")
            {
                // The specifier is prefixed with the SDT name when the helper returns one. For
                // example, name "Items" and Field "Price" give "Items.Price"; with no name the
                // result is just "Price".
                SDTHandlingHelper.GetSDTReference(this, out sdtRef, out sdtName);
                if (!string.IsNullOrEmpty(sdtName))
                    value = sdtName + "." + Field;
                else
                    value = Field;
            }
            else if (propertyName == "SDT")
            {
                // A null reference from the helper is reported as no default by the final check.
                SDTHandlingHelper.GetSDTReference(this, out sdtRef, out sdtName);
                value = sdtRef;
            }
            else if (propertyName == "DescriptionLayout")
            {
                value = null;
                // Without an AttributesNode ancestor, value stays null and the method returns
                // false.
                AttributesNode attributesNode = this.GetParent<AttributesNode>();
                if (attributesNode != null)
                {
                    value = attributesNode.DescriptionsLayout;
                }
            }
            else
            {
                // Any other property has no computed default.
                value = null;
                return false;
            }
            // Every branch that reaches this point reports success only when it produced a
            // non-null value.
            return value != null;
        }


        protected override bool InternalValidateData(OutputMessages output)
        {
            bool valid;
            SDT sdt;
            // Base validation runs first, so its messages come before this node's, and its result
            // is kept in valid.
            valid = base.InternalValidateData(output);
            // A missing SDT object and a missing item produce the same error. That error names the
            // SDT and specifier and points at this node.
            sdt = SDT.GetKBObject(this.Model) as SDT;
            object sdtItem = (sdt != null) ? SDTHandlingHelper.GetSDTItem(sdt, FieldSpecifier) : null;
            if (sdtItem == null)
            {
                output.Add(new OutputError(string.Format(Messages.SDTUsedInVariableDoestNotContainItem, SDT.GetName(this.Model),
                    this.FieldSpecifier), MessageLevel.ValidationError, new FormDesignerPosition(this)));
                valid = false;
            }
            return valid;
        }

        public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
        {
            Dictionary<string, object> controlProps = new Dictionary<string, object>();
            // Settings from a child ControlInfoNode, if there is one, are passed as the last
            // argument.
            AddControlInfoToProperties(controlProps);
            // GetSDTVariableName and GetLabelPosition can both throw SDPanelDesignerException, so
            // layout fails for a node with no SDT-defining ancestor or with an unmapped
            // DescriptionLayout.
            return SDLayoutHelper.Variable(
                GetSDTVariableName(), 
                GetLabelPosition(), 
                Description, 
                Readonly, 
                Theme, 
                Visible, 
                InvisibleMode, 
                true,
                GetInviteMessage(),
                StructureObject.GetFieldSpecifier((SDT)SDTHandlingHelper.GetSDTFromReference(this.FormDesignerPart.Model, SDT), FieldSpecifier),
                controlProps);
        }

        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            // With no ControlInfoNode child the dictionary stays empty.
            ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
            if (controlInfoNode != null)
            {
                controlInfoNode.SetControlInfoProperties(props);
            }
        }

        private string GetInviteMessage()
        {
            // With the InviteMessage layout the description becomes the invite text; in every
            // other layout the explicit InviteMessage property is used.
            return DescriptionLayout != Helpers.DescriptionLayoutEnum.InviteMessage ? InviteMessage : Description;
        }

        private LabelPositionEnum GetLabelPosition()
        {
            LabelPositionEnum ret;
            // Maps each layout to the label position of the same name, except InviteMessage, which
            // shares None because its text is shown as the invite message. Any other value throws,
            // naming the layout and InternalName.
            switch (DescriptionLayout)
            {
                case Helpers.DescriptionLayoutEnum.InviteMessage:
                case Helpers.DescriptionLayoutEnum.None:
                    ret = LabelPositionEnum.None;
                    break;
                case Helpers.DescriptionLayoutEnum.Bottom:
                    ret = LabelPositionEnum.Bottom;
                    break;
                case Helpers.DescriptionLayoutEnum.Left:
                    ret = LabelPositionEnum.Left;
                    break;
                case Helpers.DescriptionLayoutEnum.Right:
                    ret = LabelPositionEnum.Right;
                    break;
                case Helpers.DescriptionLayoutEnum.Top:
                    ret = LabelPositionEnum.Top;
                    break;
                case Helpers.DescriptionLayoutEnum.PlatformDefault:
                    ret = LabelPositionEnum.PlatformDefault;
                    break;
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
            }
            return ret;
        }

        public string GetSDTVariableName()
        {
            // The helper finds the ancestor that defines the SDT. The name is then built
            // recursively from that node, and if there is no such node an exception naming Field
            // is thrown.
            BaseDesignerNode sdtDefinerNode = (BaseDesignerNode)Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDTHandlingHelper.GetSDTDefinerNode(this);
            if (sdtDefinerNode == null)
            {
                throw new SDPanelDesignerException(string.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, Field));
            }
            return Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefinerNode);
        }

        public override int GetHelpPageId()
        {
            return 20310;
        }
    }
}
