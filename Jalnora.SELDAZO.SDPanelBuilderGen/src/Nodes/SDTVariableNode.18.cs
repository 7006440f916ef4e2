/*
 * Represents one field of a structured-data-type variable as a designer node on a panel and turns
 * it into a layout entry. Each property is kept in the node's property bag through
 * GetPropertyValue and SetPropertyValue. Defaults for SDT, FieldSpecifier, Description and
 * DescriptionLayout are worked out in GetDefaultValue from SDTHandlingHelper and the parent
 * AttributesNode. InternalValidateData checks that the referenced type still contains the field.
 * GetLayout then combines the label position, invite text, definer variable name, resolved field
 * specifier and any child ControlInfoNode settings into one SDLayoutHelper.Variable call.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using Artech.Architecture.Common.Attributes;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.ComponentModel;
using Artech.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "InternalName:Field")]
    [ControlDef("Variable", ControlType_Enum.Variable, ControlVisibilityType_Enum.AlwaysVisible, "SDTVar_{InternalName}", true)]
    public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGridSDTVariableNode
    {
        /// <summary>
        /// Falls back to the base caption unless the SDT reference, its name and FieldSpecifier are
        /// all non-empty; for example, a type named "Order" with FieldSpecifier "Lines.Qty" yields
        /// "Order.Lines.Qty".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (SDT == null)
                    return base.InternalCaption;

                if (String.IsNullOrEmpty(SDT.GetName(this.FormDesignerPart.Model)))
                    return base.InternalCaption;

                if (String.IsNullOrEmpty(FieldSpecifier))
                    return base.InternalCaption;

                return String.Format("{0}.{1}", SDT.GetName(this.FormDesignerPart.Model), FieldSpecifier);
            }
        }

        /// <summary>
        /// Read-only in the editor; its default comes from the "SDT" case of GetDefaultValue, which
        /// asks SDTHandlingHelper.GetSDTReference for this node.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(SDT))]
        [ReadOnly(true)]
        public KBObjectReference SDT
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("SDT");
            }
            set
            {
                SetPropertyValue("SDT", value);
            }
        }

        [NodePropertyDefinition(NotNull = true)]
        public string Field
        {
            get
            {
                return GetPropertyValue<string>("Field");
            }
            set
            {
                SetPropertyValue("Field", value);
            }
        }

        /// <summary>
        /// Read-only. Its default is built from Field in GetDefaultValue, so it can hold a dotted
        /// path rather than the bare field name.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [ReadOnly(true)]
        [NodePropertyDefinition(NotNull = true)]
        public string FieldSpecifier
        {
            get
            {
                return GetPropertyValue<string>("FieldSpecifier");
            }
            set
            {
                SetPropertyValue("FieldSpecifier", value);
            }
        }

        /// <summary>
        /// The default is the description of the SDT item that FieldSpecifier points to, when one
        /// can be found.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        [NodePropertyDefinition]
        public string Description
        {
            get
            {
                return GetPropertyValue<string>("Description");
            }
            set
            {
                SetPropertyValue("Description", value);
            }
        }

        /// <summary>
        /// The default is copied from the DescriptionsLayout of an AttributesNode parent. This
        /// value also controls label position, invite text and whether InviteMessage is shown.
        /// </summary>
        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get
            {
                return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout");
            }
            set
            {
                SetPropertyValue("DescriptionLayout", value);
            }
        }

        [DefaultValue(true)]
        [Category("Form")]
        [NodePropertyDefinition]
        public bool Visible
        {
            get
            {
                return GetPropertyValue<bool>("Visible");
            }
            set
            {
                SetPropertyValue("Visible", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Form")]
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

        [Category("Form")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public bool Readonly
        {
            get
            {
                return GetPropertyValue<bool>("Readonly");
            }
            set
            {
                SetPropertyValue("Readonly", value);
            }
        }

        /// <summary>
        /// Hidden by IsVisibleProperty when DescriptionLayout is InviteMessage, because
        /// GetInviteMessage then uses Description instead.
        /// </summary>
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string InviteMessage
        {
            get
            {
                return GetPropertyValue<string>("InviteMessage");
            }
            set
            {
                SetPropertyValue("InviteMessage", value);
            }
        }

        /// <summary>
        /// Read through GetClassType rather than a plain property-bag read; the setter stores the
        /// value directly.
        /// </summary>
        [BaseClassType(BaseClassTypesEnum.Consumer)]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Appearance")]
        [Description("Class")]
        public ClassType Theme
        {
            get
            {
                return (ClassType)GetClassType(this, "Theme");
            }
            set
            {
                SetPropertyValue("Theme", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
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
        /// Returns false only for InviteMessage while the layout is InviteMessage; every other
        /// property name stays visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        { return !("InviteMessage" == propertyName && DescriptionLayout == DescriptionLayoutEnum.InviteMessage); }

        /// <summary>
        /// Returning true means value holds a default for propertyName; returning false means no
        /// default, and value is then null except when Description comes out empty. Names not
        /// listed here never get a default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            Jalnora.Genexus.Common.Objects.SDT objSDT;
            string fieldName;
            KBObjectReference sdt;

            switch (propertyName)
            {
                case "SDT":
                    // Only the reference is used here; the field name from the helper is ignored.
                    SDTHandlingHelper.GetSDTReference(this, out sdt, out fieldName);
                    value = sdt;
                    return value != null;
                case "FieldSpecifier":
                    fieldName = String.Empty;
                    SDTHandlingHelper.GetSDTReference(this, out sdt, out fieldName);
                    // When the helper returns a field name, it prefixes Field: helper "Lines" and
                    // Field "Qty" give "Lines.Qty". With an empty name the default is Field alone,
                    // and a null Field gives no default.
                    if (!String.IsNullOrEmpty(fieldName))
                    {
                        value = fieldName + "." + this.Field;
                        return value != null;
                    }
                    value = this.Field;
                    return value != null;
                case "Description":
                    value = "";
                    // SDT and FieldSpecifier are read from the supplied property bag, not from
                    // this node's getters.
                    objSDT = (Jalnora.Genexus.Common.Objects.SDT)SDTHandlingHelper.GetSDTFromReference(this.FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
                    if (objSDT != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                    {
                        try
                        {
                            // A lookup failure of any kind is treated as having no default rather
                            // than being passed on.
                            var propInformation = SDTHandlingHelper.GetSDTItem(objSDT, properties.GetPropertyValue<string>("FieldSpecifier"));
                            if (propInformation != null)
                                value = propInformation.Description;
                        }
                        catch (System.Exception)
                        {
                            value = null;
                            return false;
                        }
                    }
                    // An unresolved type, a missing item or an item with an empty description all
                    // give false here.
                    return !String.IsNullOrEmpty((string)value);
                case "DescriptionLayout":
                    // Without an AttributesNode parent there is no default layout.
                    AttributesNode attributes = GetParent<AttributesNode>();
                    if (attributes != null)
                    {
                        value = (object)attributes.DescriptionsLayout;
                        return true;
                    }
                    value = null;
                    return false;
                default:
                    value = null;
                    return false;
            }
        }

        /// <summary>
        /// Starts from the base validation result and adds one error when the field cannot be
        /// resolved, which makes the node invalid.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool enabled = base.InternalValidateData(output);
            // The "as" cast yields null when the reference resolves to an object that is not an
            // SDT, so that case is reported the same way as a missing item.
            var sdt = this.SDT != null ? this.SDT.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.SDT : null;
            var item = sdt != null ? SDTHandlingHelper.GetSDTItem(sdt, this.FieldSpecifier) : null;
            if (item == null)
            {
                // The message gets the type's name, or an empty string when there is no reference,
                // together with FieldSpecifier, and is placed at this node in the designer.
                output.Add(new OutputError(string.Format(Messages.SDTUsedInVariableDoestNotContainItem, this.SDT != null ? this.SDT.GetName(this.Model) : String.Empty, this.FieldSpecifier), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
                enabled = false;
            }

            return enabled;
        }

        /// <summary>
        /// Control-info settings are collected first so they go into the same call.
        /// GetSDTVariableName and GetLabelPosition can throw SDPanelDesignerException, which stops
        /// layout generation for this node.
        /// </summary>
        public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            Dictionary<string, object> props = new Dictionary<string, object>();
            this.AddControlInfoToProperties(props);

            return SDLayoutHelper.Variable(GetSDTVariableName(), GetLabelPosition(), Description, Readonly, Theme, Visible, InvisibleMode,
                true
                , GetInviteMessage()
                , SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, FieldSpecifier), props);
        }

        /// <summary>
        /// When no ControlInfoNode child exists, props stays empty.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            var ciNode = GetChildByType<ControlInfoNode>();
            if (ciNode != null) ciNode.SetControlInfoProperties(props);
        }

        /// <summary>
        /// With the InviteMessage layout, Description is shown as the invite text and
        /// GetLabelPosition removes the label. With any other layout, the explicit InviteMessage
        /// property is used, and it may be empty.
        /// </summary>
        private string GetInviteMessage()
        {
            if (this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
            {
                return this.InviteMessage;
            }
            else
            {
                return this.Description;
            }
        }

        /// <summary>
        /// Maps DescriptionLayout one-to-one onto label positions, except that InviteMessage and
        /// None both mean no label. Any other value throws, naming the layout and this node.
        /// </summary>
        private LabelPositionEnum GetLabelPosition()
        {
            switch (this.DescriptionLayout)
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

                default:
                    throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
            }
        }

        /// <summary>
        /// Finds the node that defines the SDT variable for this field and builds its name with the
        /// helper's recursive lookup. If no definer is found, the exception names Field.
        /// </summary>
        public string GetSDTVariableName()
        {
            var sdtVar = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);

            if (sdtVar == null)
                throw new SDPanelDesignerException(String.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, this.Field));

            return SDTHandlingHelper.GetSDTVariableName_recursive(sdtVar);
        }

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20310;
        }
    }
}
