/*
 * Binds a panel control to one field of a structured data type (SDT) variable, exposes its form
 * and appearance settings as designer properties, supplies their defaults, and produces the layout
 * markup for the control. Property values live in the base node's property bag through
 * GetPropertyValue and SetPropertyValue. GetDefaultValue provides the computed defaults for SDT,
 * FieldSpecifier, Description, DescriptionLayout and Enabled. GetLayout builds its output from
 * several pieces: the variable name resolved from the enclosing SDT definer node, the label
 * position mapped from DescriptionLayout, the invite message and the field specifier. Misplaced
 * nodes and unmapped layouts surface as SDPanelDesignerException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Artech.Architecture.Common.Locations;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Win;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Refactoring;
using Artech.Architecture.UI.Framework.Designer;
using Jalnora.SELDAZO.ObjectDesigner.UI.OD;
using System.Xml;
using LanviRa.Resources;
using Artech.Architecture.UI.Framework;
using Artech.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.KB;
using Jalnora.SELDAZO.ObjectDesigner.UI.OD.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), 
		InternalNameVisible = false,
		InternalNameDescription = "Name", 
		CaptionProperties = "InternalName")]
    [ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.Data, "SDTVar_{InternalName}", true)]
    public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
    {
        /// <summary>
        /// Read-only reference to the SDT type; its default comes from
        /// SDTHandlingHelper.GetSDTReference in GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [ReadOnly(true)]
        [KBObjectReferenceSettings(typeof (SDT))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        /// <summary>
        /// Member name inside the SDT; it feeds the FieldSpecifier default and appears in the error
        /// raised by GetSDTVariableName.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        public string Field
        {
            get { return GetPropertyValue<string>("Field"); }
            set { SetPropertyValue("Field", value); }
        }

        /// <summary>
        /// Read-only path to the member. Its default is the type-qualified name joined to Field
        /// with a dot, for example "Customer" and "Name" give "Customer.Name". When no qualified
        /// name is found, the default is Field alone.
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
        /// Defaults to the description of the SDT item that FieldSpecifier points to.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }
     
        /// <summary>
        /// Defaults to the DescriptionsLayout of the nearest AttributesNode parent. It decides the
        /// label position and whether InviteMessage is shown.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver((string)null)]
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
        /// Hidden by IsVisibleProperty under the InviteMessage layout, because Description is used
        /// as the invite message in that case.
        /// </summary>
        [DefaultValue(typeof(string), "")]
        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        public string InviteMessage
        {
            get { return GetPropertyValue<string>("InviteMessage"); }
            set { SetPropertyValue("InviteMessage", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [Description("Class")]
        [BaseClassType(BaseClassTypesEnum.Visual)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ClassType Theme
        {
            // Read through GetClassType rather than the generic property getter, while the setter
            // stores the value directly.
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

        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption when there is no SDT, the SDT name is empty, or
                // FieldSpecifier is empty. Otherwise the caption is "SdtName.FieldSpecifier", for
                // example "Customer.Customer.Name" when the specifier is already qualified.
                if ((SDT == null) || (string.IsNullOrEmpty(SDT.GetName(((BaseDesignerPart)this.FormDesignerPart).Model))))
                    return base.InternalCaption;
                if (string.IsNullOrEmpty((string)FieldSpecifier))
                    return base.InternalCaption;
                return string.Format("{0}.{1}", (object)SDT.GetName(((BaseDesignerPart)this.FormDesignerPart).Model), (object)FieldSpecifier);
            }
        }

        /// <summary>
        /// Returns false only for InviteMessage while DescriptionLayout is InviteMessage; every
        /// other property stays visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return propertyName != "InviteMessage" || DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
        }

        /// <summary>
        /// A true return means value holds a usable default; false means no default is offered, and
        /// value is then null or empty.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                // Enabled has no property on this node, yet it is always reported as defaulting to
                // true.
                case "Enabled":
                    value = true;
                    return true;
                case "SDT":
                    string typeQualifiedName = string.Empty;
                    KBObjectReference objectReference = (KBObjectReference)null;
                    SDTHandlingHelper.GetSDTReference((object)this, out objectReference, out typeQualifiedName);
                    value = (object)objectReference;
                    return value != null;
                case "FieldSpecifier":
                    typeQualifiedName = string.Empty;
                    objectReference = (KBObjectReference)null;
                    SDTHandlingHelper.GetSDTReference((object)this, out objectReference, out typeQualifiedName);
                    // With no type-qualified name, the specifier is just the Field value, and a
                    // null Field yields no default.
                    if (string.IsNullOrEmpty((string)typeQualifiedName))
                    {
                        value = (object)properties.GetPropertyValue<string>("Field");
                        return value != null;
                    }
                    // string.Concat never returns null, so this branch always reports a default,
                    // even when Field is null, which gives "Qualified.".
                    value = (object)string.Concat(typeQualifiedName, ".", properties.GetPropertyValue<string>("Field"));
                    return value != null;
                case "Description":
                    // Starting from an empty string means a missing SDT or item ends up as "no
                    // default" at the return below.
                    value = (object)"";
                    SDT sdt = (SDT)SDTHandlingHelper.GetSDTFromReference((object)this.FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
                    // The lookup needs both the resolved SDT and a FieldSpecifier; without either,
                    // the empty string stands.
                    if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                    {
                        try
                        {
                            SDTItem sdtItem = SDTHandlingHelper.GetSDTItem((object)sdt, properties.GetPropertyValue<string>("FieldSpecifier"));
                            if (sdtItem != null)
                                value = (object)sdtItem.Description;
                        }
                        catch (System.Exception)
                        {
                            // Any failure while resolving the item is treated as having no default
                            // rather than propagating to the designer.
                            value = (object)null;
                            return false;
                        }
                    }
                    // An item whose description is empty also counts as no default.
                    return !string.IsNullOrEmpty((string)value);
                case "DescriptionLayout":
                    // Without an AttributesNode ancestor there is no layout to inherit, so no
                    // default is returned.
                    AttributesNode parent = this.GetParent<AttributesNode>();
                    value = parent == null ? (object)null : (object)parent.DescriptionsLayout;
                    return value != null;
                default:
                    // Every other property name has no computed default.
                    value = (object)null;
                    return false;
            }
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Passes a fixed true flag and a null dictionary. The field specifier is re-resolved
            // against the model instead of passing FieldSpecifier as stored.
            return SDLayoutHelper.Variable((object)this.GetSDTVariableName(), this.GetLabelPosition(), (object)Description, this.Readonly, (object)this.Theme, this.Visible, this.InvisibleMode, true, (object)this.GetInviteMessage(), SDTHandlingHelper.GetFieldSpecifier((object)this.FormDesignerPart.Model, this.SDT, this.FieldSpecifier), (Dictionary<string, object>)null);
        }

        /// <summary>
        /// Under the InviteMessage layout the Description doubles as the hint text. Otherwise the
        /// explicit InviteMessage property is used, which defaults to an empty string.
        /// </summary>
        private string GetInviteMessage()
        {
            if (this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
                return this.InviteMessage;
            return this.Description;
        }

        private LabelPositionEnum GetLabelPosition()
        {
            // Maps each layout to the matching label position. InviteMessage and None both yield
            // no label, since under InviteMessage the description is shown through
            // GetInviteMessage instead. Any other value throws SDPanelDesignerException.
            switch (this.DescriptionLayout)
            {
                case DescriptionLayoutEnum.Right:
                    return LabelPositionEnum.Right;
                case DescriptionLayoutEnum.Left:
                    return LabelPositionEnum.Left;
                case DescriptionLayoutEnum.Bottom:
                    return LabelPositionEnum.Bottom;
                case DescriptionLayoutEnum.Top:
                    return LabelPositionEnum.Top;
                case DescriptionLayoutEnum.PlatformDefault:
                    return LabelPositionEnum.PlatformDefault;
                case DescriptionLayoutEnum.InviteMessage:
                case DescriptionLayoutEnum.None:
                    return LabelPositionEnum.None;
                default:
                    throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDUnsupportedDescriptionLayout, (object)this.DescriptionLayout, (object)this.InternalName));
            }
        }

        public string GetSDTVariableName()
        {
            // The node must sit under an SDT-defining node. Without one, layout generation fails
            // with an error naming this node's Field.
            BaseDesignerNode sdtDefinerNode = SDTHandlingHelper.GetSDTDefinerNode((object)this);
            if (sdtDefinerNode == null)
                throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, (object)this.Field));
            // The variable name is built recursively starting from the definer node, not from this
            // node.
            return SDTHandlingHelper.GetSDTVariableName_recursive((object)sdtDefinerNode);
        }

        public override int GetHelpPageId()
        {
            // Fixed help page identifier for this node type.
            return 20310;
        }
    }
}
