/*
 * Represents, in the panel designer, a variable bound to one field of an SDT, and turns its
 * settings into layout text. Each property is read from and written to the node's property bag by
 * name. GetDefaultValue fills unset values: the SDT reference and field path come from
 * SDTHandlingHelper, the description comes from the matching SDT item, and the description layout
 * comes from the nearest enclosing AttributesNode. GetLayout passes the resolved values to
 * SDLayoutHelper.Variable, converting DescriptionLayout into a label position and an invite
 * message. The variable name comes from the nearest ancestor that defines the SDT, and an
 * exception is thrown when there is none.
 */
using System;
using System.ComponentModel;
using System.Xml;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Section;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Artech.Architecture.UI.Framework.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Controls;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.UI.Controls;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.TypeConverter;
using LanviRa.Resources;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ControlDef pattern names the generated control from the node's InternalName with the
    /// prefix "SDTVar_", as a non-visual variable control.
    /// </summary>
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("Variable", ControlType_Enum.Variable, ControlVisibilityType_Enum.NonVisual, "SDTVar_{InternalName}", true)]
    public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
    {
        public override string InternalCaption
        {
            get
            {
                // Shows "SdtName.FieldSpecifier" (for example "Customer.Name") only when the SDT
                // reference resolves to a non-empty name and FieldSpecifier is set; in every other
                // case it falls back to the base caption.
                if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)))
                    if (string.IsNullOrEmpty(FieldSpecifier))
                        return base.InternalCaption;
                    else
                        return String.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
                return base.InternalCaption;
            }
        }

        /// <summary>
        /// Read-only in the grid; its default is recomputed through GetDefaultValue("SDT") when the
        /// node's parent changes.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition(NotNull = true)]
        [System.ComponentModel.ReadOnly(true)]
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
        /// Read-only; its default is recomputed from the current Field value whenever Field
        /// changes.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [System.ComponentModel.ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver(nameof(Field))]
        public string FieldSpecifier
        {
            get { return GetPropertyValue<string>("FieldSpecifier"); }
            set { SetPropertyValue("FieldSpecifier", value); }
        }

        /// <summary>
        /// The default, taken from the SDT item's description, is recomputed when InternalName, the
        /// parent or BasedOn changes.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        [NodePropertyDefinition()]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        [Category("Form")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver()]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
            set { SetPropertyValue("DescriptionLayout", value); }
        }

        [NodePropertyDefinition()]
        [Category("Form")]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return GetPropertyValue<bool>("Visible"); }
            set { SetPropertyValue("Visible", value); }
        }

        [Category("Form")]
        [NodePropertyDefinition()]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        [NodePropertyDefinition()]
        [Category("Form")]
        [DefaultValue(true)]
        public bool Readonly
        {
            get { return GetPropertyValue<bool>("Readonly"); }
            set { SetPropertyValue("Readonly", value); }
        }

        /// <summary>
        /// Whether this property is shown depends on DescriptionLayout; see IsVisibleProperty.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [DefaultValue("")]
        [Category("Form")]
        [NodePropertyDefinition()]
        public string InviteMessage
        {
            get { return GetPropertyValue<string>("InviteMessage"); }
            set { SetPropertyValue("InviteMessage", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.SDTVariable)]
        [Description("Class")]
        [NodePropertyDefinition()]
        [Category("Appearance")]
        public ClassType Theme
        {
            // Read through GetClassType rather than a plain bag lookup, while the setter stores
            // the value directly.
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { this.SetPropertyValue("Theme", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition()]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Hides InviteMessage only when DescriptionLayout is InviteMessage, because
            // GetInviteMessage then uses Description instead; every other property stays visible.
            return propertyName != "InviteMessage" || DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
        }

        /// <summary>
        /// Returns true when a default was produced for propertyName, and places it in value; names
        /// not listed here yield false with a null value.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "Enabled":
                    value = true;
                    return true;
                case "SDT":
                    KBObjectReference reference;
                    string sdtName = string.Empty;
                    // The SDT case keeps only the reference; a null reference means no default.
                    SDTHandlingHelper.GetSDTReference(this, out reference, out sdtName);
                    value = reference;
                    return value != null;
                case "FieldSpecifier":
                    sdtName = string.Empty;
                    SDTHandlingHelper.GetSDTReference(this, out reference, out sdtName);
                    // With sdtName "Customer" and Field "Name" the result is "Customer.Name"; with
                    // no SDT name it is just the Field value.
                    if (!string.IsNullOrEmpty(sdtName))
                    {
                        value = sdtName + "." + properties.GetPropertyValue<String>("Field");
                    }
                    else
                    {
                        value = properties.GetPropertyValue<String>("Field");
                    }
                    return value != null;
                case "Description":
                    value = "";
                    // Reads the SDT and FieldSpecifier from the supplied property bag, not from
                    // this node, so values that are still being resolved are used.
                    SDT sdt = (SDT)SDTHandlingHelper.GetSDTFromReference(FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
                    if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                    {
                        try
                        {
                            Jalnora.Genexus.Common.Parts.SDT.SDTItem part = SDTHandlingHelper.GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));

                            if (part != null)
                            {
                                value = part.Description;
                            }
                        }
                        catch (System.Exception)
                        {
                            value = null;
                            return false;
                        }
                    }
                    // A missing item or an empty description counts as no default.
                    return !string.IsNullOrEmpty((string)value);
                case "DescriptionLayout":
                    value = null;
                    // Inherits the layout of the nearest AttributesNode ancestor; without one, no
                    // default is supplied.
                    var layoutRoot = GetParent<AttributesNode>();
                    if (layoutRoot == null) return false;
                    value = layoutRoot.DescriptionsLayout;
                    return value != null;
            }
            return false;
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The argument order follows SDLayoutHelper.Variable; the field path is resolved again
            // against the model from SDT and FieldSpecifier.
            return SDLayoutHelper.Variable(GetSDTVariableName(), GetLabelPosition(), this.Description, this.Readonly, this.Theme, this.Visible, this.InvisibleMode, true, GetInviteMessage(), SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier));
        }

        private string GetInviteMessage()
        {
            // In InviteMessage layout the description becomes the invite text, and
            // GetLabelPosition suppresses the label.
            if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
                return this.Description;
            return this.InviteMessage;
        }

        private LabelPositionEnum GetLabelPosition()
        {
            // None and InviteMessage both give no label; any other unlisted value throws, so
            // adding a DescriptionLayoutEnum member requires a case here.
            switch (DescriptionLayout)
            {
                case DescriptionLayoutEnum.Bottom: return LabelPositionEnum.Bottom;
                case DescriptionLayoutEnum.Left: return LabelPositionEnum.Left;
                case DescriptionLayoutEnum.None:
                case DescriptionLayoutEnum.InviteMessage:
                    return LabelPositionEnum.None;
                case DescriptionLayoutEnum.Right: return LabelPositionEnum.Right;
                case DescriptionLayoutEnum.Top: return LabelPositionEnum.Top;
                case DescriptionLayoutEnum.PlatformDefault: return LabelPositionEnum.PlatformDefault;
                default: throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
            }
        }

        public string GetSDTVariableName()
        {
            // Finds the ancestor node that defines the SDT; without one this node has no valid
            // place, so layout generation fails with a message naming Field.
            var parent = SDTHandlingHelper.GetSDTDefinerNode(this) as BaseDesignerNode;
            if (parent == null)
                throw new SDPanelDesignerException(string.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, Field));
            // The name is built by walking up from that defining node, not from this node.
            return SDTHandlingHelper.GetSDTVariableName_recursive(parent);
        }

        public override int GetHelpPageId()
        {
            // Fixed help page identifier for this node type.
            return 20310;
        }
    }
}
