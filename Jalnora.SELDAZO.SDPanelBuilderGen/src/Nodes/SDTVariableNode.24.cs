/*
 * Defines a designer node for a variable bound to one field of a structured data type (SDT).
 * GetDefaultValue fills in missing property values: it finds the SDT reference and field prefix
 * through the definer node that SDTHandlingHelper locates for this node, reads the description
 * from the SDT item, and takes the description layout from an enclosing AttributesNode.
 * DescriptionLayout controls three connected things: the label position, which text becomes the
 * invite message, and whether InviteMessage is visible in the designer. GetLayout joins these with
 * the resolved variable name and field specifier and passes them to SDLayoutHelper.Variable. When
 * no definer node exists, or the description layout is a value it does not handle, it throws
 * SDPanelDesignerException.
 */
using System;
using System.Xml;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Definitions;
using Jalnora.SELDAZO.ObjectDesigner.Definitions.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Activation;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop.DesignerServices;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("Variable", ControlType_Enum.Value, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
    {
        /// <summary>
        /// Falls back to the base caption if SDT is null, the SDT name is empty, or FieldSpecifier
        /// is empty. Otherwise an SDT named "S1" with specifier "Items.Name" gives the caption
        /// "S1.Items.Name".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier))
                    return base.InternalCaption;
                return string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
            }
        }

        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition(NotNull = true)]
        [ReadOnly(true)]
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

        [NodePropertyDefinition(NotNull = true)]
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        public string FieldSpecifier
        {
            get { return GetPropertyValue<string>("FieldSpecifier"); }
            set { SetPropertyValue("FieldSpecifier", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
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

        [Category("Form")]
        [NodePropertyDefinition]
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
        /// The visibility of InviteMessage depends on DescriptionLayout; IsVisibleProperty below
        /// holds the rule.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [DefaultValue("")]
        public string InviteMessage
        {
            get { return GetPropertyValue<string>("InviteMessage"); }
            set { SetPropertyValue("InviteMessage", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        [Description("Class")]
        [BaseClassType(BaseClassTypesEnum.Styling)]
        public ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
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

        /// <summary>
        /// Returns false only for InviteMessage when DescriptionLayout is InviteMessage, because in
        /// that case the description text is used as the invite. Every other property is reported
        /// visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return !(propertyName == "InviteMessage" && DescriptionLayout == DescriptionLayoutEnum.InviteMessage);
        }

        /// <summary>
        /// Returns true together with a value when a default can be found. On every path that
        /// returns false, value is null except the Description path, where it may be "" or a null
        /// item description. Enabled always defaults to true.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            SDT sdt;
            string fieldPrefix;
            KBObjectReference sdtRef;

            if (propertyName == "Enabled")
            {
                value = true;
                return true;
            }
            if (propertyName == "Description")
            {
                // Starts from "" so that, when the SDT or specifier cannot be resolved, the check
                // at the end reports that no default exists.
                value = "";
                sdt = SDTHandlingHelper.GetSDTFromReference(FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
                if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                {
                    try
                    { 
                        Jalnora.Genexus.Common.Parts.SDT.SDTItem prop = SDTHandlingHelper.GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));
                        if (prop != null)
                        {
                            value = prop.Description;
                        }
                    }
                    catch (System.Exception)
                    {
                        value = null;
                        return false;
                    }
                }
                // An item whose Description is null or empty also counts as having no default.
                return !string.IsNullOrEmpty((string)value);
            }
            if (propertyName == "SDT")
            {
                // The field prefix found here is discarded; only the SDT reference becomes the
                // default.
                SDTHandlingHelper.GetSDTReference(this, out sdtRef, out fieldPrefix);
                value = sdtRef;
                return value != null;
            }
            if (propertyName == "FieldSpecifier")
            {
                // The prefix and Field are joined with a dot: prefix "Items" and Field "Name" give
                // "Items.Name", and an empty prefix gives "Name" alone. If the prefix is set but
                // Field is null, string concatenation still gives "Items.", which is non-null, so
                // true is returned.
                SDTHandlingHelper.GetSDTReference(this, out sdtRef, out fieldPrefix);
                if (!string.IsNullOrEmpty(fieldPrefix))
                    value = fieldPrefix + "." + properties.GetPropertyValue<string>("Field");
                else
                    value = properties.GetPropertyValue<string>("Field");
                return value != null;
            }
            if (propertyName == "DescriptionLayout")
            {
                value = null;
                // Uses the DescriptionsLayout of the AttributesNode found by GetParent. With no
                // such parent there is no default.
                AttributesNode parent = GetParent<AttributesNode>();
                if (parent != null)
                    value = parent.DescriptionsLayout;
                return value != null;
            }
            value = null;
            return false;
        }
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Both GetSDTVariableName and GetLabelPosition can throw SDPanelDesignerException, so
            // layout generation fails when there is no definer node or the DescriptionLayout is
            // unknown.
            return SDLayoutHelper.Variable(GetSDTVariableName(),
                GetLabelPosition(), this.Description,
                this.Readonly,
                this.Theme,
                this.Visible,
                this.InvisibleMode,
                true,
                GetInviteMessage(),
                SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier),
                null);
        }

        private string GetInviteMessage()
        {
            // Mirrors IsVisibleProperty: when the layout is InviteMessage the Description text is
            // returned, and the hidden InviteMessage property is ignored.
            if (DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
            {
                return this.InviteMessage;
            }
            return this.Description;
        }

        private LabelPositionEnum GetLabelPosition()
        {
            switch (this.DescriptionLayout)
            {
                // InviteMessage maps to no label, like None, because the description is already
                // shown as the invite message.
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
                // Values not listed above throw, and the error message includes the layout value
                // and the node's InternalName.
                default: throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
            }
        }

        public string GetSDTVariableName()
        {
            // The variable name comes entirely from the definer node, so a variable without one
            // cannot be laid out. The exception message names the Field.
            var definer = SDTHandlingHelper.GetSDTDefinerNode(this);
            if (definer == null)
                throw new SDPanelDesignerException(string.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, this.Field));

            return SDTHandlingHelper.GetSDTVariableName_recursive(definer);
        }

        /// <summary>
        /// Returns a fixed help page id; this class's NodeDefinitionAttribute sets no HelpPageId.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20310;
        }
    }
}
