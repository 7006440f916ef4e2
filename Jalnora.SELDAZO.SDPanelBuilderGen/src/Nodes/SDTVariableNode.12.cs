/*
 * Represents a designer node bound to one field of an SDT variable, and turns it into a layout
 * control. All properties live in the base node's property bag through GetPropertyValue and
 * SetPropertyValue. GetDefaultValue fills in SDT, FieldSpecifier, Description and
 * DescriptionLayout from the enclosing definer node and the SDT model. InternalValidateData checks
 * that FieldSpecifier resolves to an SDT item. GetLayout combines the resolved variable name, the
 * label position, the invite text, the full field specifier and any ControlInfo child settings
 * into one SDLayoutHelper.Variable call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using ControlType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum;
using ControlVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using ClassType = Jalnora.SELDAZO.ObjectDesigner.Types.ClassType;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("Variable", ControlType_Enum.Variable, ControlVisibilityType_Enum.Container, "SDTVar_{InternalName}", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "InternalName:Field")]
    public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
    {
        /// <summary>
        /// Shows "SdtName.FieldSpecifier" only when an SDT reference is set and both parts are
        /// non-empty. For example, name Customer with specifier Address.City gives
        /// Customer.Address.City; otherwise the base caption is used.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (SDT != null)
                {
                    if (string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier))
                    {
                        return base.InternalCaption;
                    }
                    return string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
                }
                return base.InternalCaption;
            }
        }

        /// <summary>
        /// Not editable in the grid. GetDefaultValue supplies this reference through
        /// SDTHandlingHelper.GetSDTReference on the enclosing definer node.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(SDT))]
        [ReadOnly(true)]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { this.SetPropertyValue("SDT", value); }
        }

        /// <summary>
        /// Item name relative to the definer node's path within the SDT. FieldSpecifier's default
        /// is built from it.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        public string Field
        {
            get { return GetPropertyValue<string>("Field"); }
            set { this.SetPropertyValue("Field", value); }
        }

        /// <summary>
        /// Defaults to the definer path joined to Field, so path Items and Field Price give
        /// Items.Price; with no path it equals Field. Validation and layout use this value to
        /// locate the item.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [ReadOnly(true)]
        public string FieldSpecifier
        {
            get { return GetPropertyValue<string>("FieldSpecifier"); }
            set { this.SetPropertyValue("FieldSpecifier", value); }
        }

        /// <summary>
        /// When no value is set, the default is the Description of the SDT item named by
        /// FieldSpecifier.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { this.SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// The default comes from the DescriptionsLayout of an AttributesNode ancestor. This value
        /// drives both the label position and the choice of invite text.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
            set { this.SetPropertyValue("DescriptionLayout", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Form")]
        public bool Visible
        {
            get { return GetPropertyValue<bool>("Visible"); }
            set { this.SetPropertyValue("Visible", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(false)]
        [Category("Form")]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { this.SetPropertyValue("NoSkip", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Form")]
        public bool Readonly
        {
            get { return GetPropertyValue<bool>("Readonly"); }
            set { this.SetPropertyValue("Readonly", value); }
        }

        /// <summary>
        /// Hidden in the grid while DescriptionLayout is InviteMessage, because Description then
        /// serves as the invite text.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [DefaultValue("")]
        [Category("Form")]
        public string InviteMessage
        {
            get { return GetPropertyValue<string>("InviteMessage"); }
            set { this.SetPropertyValue("InviteMessage", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Description("Class")]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.Single)]
        public ClassType Theme
        {
            // Read through GetClassType rather than the plain bag getter, then cast to ClassType.
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { this.SetPropertyValue("Theme", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [Category("Appearance")]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { this.SetPropertyValue("InvisibleMode", value); }
        }

        /// <summary>
        /// Only InviteMessage can be hidden; every other property name reports visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return ((propertyName != "InviteMessage") || (DescriptionLayout != DescriptionLayoutEnum.InviteMessage));
        }

        /// <summary>
        /// Returns true only when a usable default was produced. Unknown property names give null
        /// and false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            SDT sdtModel;
            string sdtPropertyPath;
            KBObjectReference sdtReference;
            if (propertyName == "Description")
            {
                value = "";
                // Reads SDT and FieldSpecifier from the passed bag rather than this node's
                // accessors, so defaults follow the values being resolved.
                sdtModel = SDTHandlingHelper.GetSDTFromReference(this.FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
                if (sdtModel != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                {
                    try
                    {
                        // Any exception during the item lookup counts as having no default, and
                        // the method returns null and false.
                        SDTItem sdtItem = (SDTItem)SDTHandlingHelper.GetSDTItem(sdtModel, properties.GetPropertyValue<string>("FieldSpecifier"));
                        if (sdtItem != null)
                        {
                            value = sdtItem.Description;
                        }
                    }
                    catch (System.Exception)
                    {
                        value = null;
                        return false;
                    }
                }
                // A missing item or an empty item description yields false, leaving value as "" or
                // null.
                return !string.IsNullOrEmpty((string)value);
            }
            if (propertyName == "SDT")
            {
                // GetSDTReference produces both the reference and the definer path; only the
                // reference matters here.
                SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtPropertyPath);
                value = sdtReference;
                return (value != null);
            }
            if (propertyName == "FieldSpecifier")
            {
                SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtPropertyPath);
                // Prefixing the definer path makes the specifier relative to the whole SDT rather
                // than to the definer node.
                if (!string.IsNullOrEmpty(sdtPropertyPath))
                {
                    value = sdtPropertyPath + "." + Field;
                }
                else
                {
                    value = Field;
                }
                // Null only when both the path and Field are empty or null; a non-empty path
                // always produces a string.
                return (value != null);
            }
            if (propertyName == "DescriptionLayout")
            {
                value = null;
                // Without an AttributesNode ancestor there is no inherited layout, so the method
                // reports no default.
                AttributesNode parent = base.GetParent<AttributesNode>();
                if (parent != null)
                {
                    value = parent.DescriptionsLayout;
                }
                return (value != null);
            }
            value = null;
            return false;
        }

        /// <summary>
        /// A single warning covers both an unresolved SDT and a missing item at FieldSpecifier, and
        /// either case fails validation. Otherwise the base result is kept.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool retVal = base.InternalValidateData(output);
            SDT sdt = this.SDT.GetKBObject(Model) as SDT;
            object sdtItem = null;
            if (sdt != null)
            {
                sdtItem = SDTHandlingHelper.GetSDTItem(sdt, this.FieldSpecifier);
            }
            if (sdtItem == null)
            {
                // Uses SDT.GetName(Model) even when the lookup failed, so the message still names
                // the referenced SDT.
                output.Add(new OutputError(string.Format(Messages.SDTUsedInVariableDoestNotContainItem, SDT.GetName(Model), this.FieldSpecifier), MessageLevel.Warning, new FormDesignerPosition(this)));
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Builds the control's layout string. GetSDTVariableName and GetLabelPosition throw
        /// SDPanelDesignerException when the node is placed wrongly or its layout is unsupported.
        /// The field specifier is resolved again through SDTHandlingHelper against the current
        /// model.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            Dictionary<string, object> props = new Dictionary<string, object>();
            // Fills props from a ControlInfoNode child, if present; otherwise the dictionary stays
            // empty.
            AddControlInfoToProperties(props);
            return SDLayoutHelper.Variable(GetSDTVariableName(), GetLabelPosition(), Description, Readonly,
                this.Theme, Visible, InvisibleMode, true, GetInviteMessage(),
                SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, this.FieldSpecifier), props);
        }

        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();
            if (controlInfoNode != null)
            {
                controlInfoNode.SetControlInfoProperties(props);
            }
        }

        /// <summary>
        /// In InviteMessage layout, Description becomes the invite text. In other layouts the
        /// explicit InviteMessage is used, so layout Top with InviteMessage "Enter city" yields
        /// "Enter city".
        /// </summary>
        private string GetInviteMessage()
        {
            if (DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
            {
                return this.InviteMessage;
            }
            return this.Description;
        }

        /// <summary>
        /// Maps DescriptionLayout onto LabelPositionEnum one-to-one, except that InviteMessage and
        /// None both hide the label. In InviteMessage layout the description appears as invite text
        /// instead.
        /// </summary>
        private LabelPositionEnum GetLabelPosition()
        {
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
            }
            // Reached only for enum values not listed in the switch, and reports the value and the
            // node's InternalName.
            throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, base.InternalName));
        }

        public string GetSDTVariableName()
        {
            // The node must sit under an SDT-defining ancestor, such as an SDT grid or attributes
            // node, per the message. If none exists, an exception naming Field is thrown.
            BaseDesignerNode sdt = SDTHandlingHelper.GetSDTDefinerNode(this);
            if (sdt == null)
            {
                throw new SDPanelDesignerException(string.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, Field)); //produce exception because the node is incorrect
            }
            // The variable name is built recursively from that definer node, not from this node.
            return SDTHandlingHelper.GetSDTVariableName_recursive(sdt);
        }

        public override int GetHelpPageId()
        {
            // Fixed help page identifier for this node type.
            return 20310;
        }
    }
}
