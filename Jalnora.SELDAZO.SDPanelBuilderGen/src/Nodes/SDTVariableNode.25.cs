/*
 * Defines a designer node that binds a form control to one field of a structured data type (SDT)
 * variable and produces its layout markup. Property values are kept in the base node's property
 * bag under their own names. GetDefaultValue computes defaults on request for SDT, Description,
 * Enabled, DescriptionLayout and FieldSpecifier. GetLayout reads the current values, converts
 * DescriptionLayout to a label position, chooses the invite text, finds the variable name through
 * the node that defines the SDT, and passes everything to SDLayoutHelper.Variable.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Runtime.CompilerServices;

using Artech.Common.Helpers;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Common.Objects;
using Artech.Common.Collections;
using Artech.Common;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Patterns;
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

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT"
    , typeof(LanviRa.Resources.Icons)
    , CaptionProperties = "InternalName"
    , InternalNameVisible = false
    , InternalNameDescription = "Name"
    )]
    [ControlDef("Variable", ControlType_Enum.Text, ControlVisibilityType_Enum.WeakVariable, "SDTVar_{InternalName}", true)]
    public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
    {
        /// <summary>
        /// Falls back to the base caption unless the SDT reference, its name in the model and
        /// FieldSpecifier are all non-empty. Otherwise it shows "SdtName.FieldSpecifier": an SDT
        /// named Customer with specifier Address.City gives "Customer.Address.City".
        /// </summary>
        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return SDT == null || String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || String.IsNullOrEmpty(FieldSpecifier) ? base.InternalCaption : string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier); }
        }

        #region Properties

        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition(NotNull = true)]
        [ReadOnly(true)]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference SDT { get { return GetPropertyValue<KBObjectReference>("SDT"); } set { SetPropertyValue("SDT", value); } }

        [NodePropertyDefinition(NotNull = true)]
        public string Field { get { return GetPropertyValue<string>("Field"); } set { SetPropertyValue("Field", value); } }

        /// <summary>
        /// Dotted path of the field inside the SDT. Its default is built from Field plus any prefix
        /// found from the parent nodes; see the FieldSpecifier branch of GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        public string FieldSpecifier { get { return GetPropertyValue<string>("FieldSpecifier"); } set { SetPropertyValue("FieldSpecifier", value); } }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        public string Description { get { return GetPropertyValue<string>("Description"); } set { SetPropertyValue("Description", value); } }


        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public DescriptionLayoutEnum DescriptionLayout { get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); } set { SetPropertyValue("DescriptionLayout", value); } }

        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(true)]
        public bool Visible { get { return GetPropertyValue<bool>("Visible"); } set { SetPropertyValue("Visible", value); } }

        [Category("Form")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool NoSkip { get { return GetPropertyValue<bool>("NoSkip"); } set { SetPropertyValue("NoSkip", value); } }

        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(true)]
        public bool Readonly { get { return GetPropertyValue<bool>("Readonly"); } set { SetPropertyValue("Readonly", value); } }

        /// <summary>
        /// Whether this property is shown is decided by IsVisibleProperty, which depends on
        /// DescriptionLayout.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [DefaultValue("")]
        [Category("Form")]
        [NodePropertyDefinition]
        public string InviteMessage { get { return GetPropertyValue<string>("InviteMessage"); } set { SetPropertyValue("InviteMessage", value); } }

        /// <summary>
        /// Read through GetClassType rather than straight from the property bag, while writes go to
        /// the bag like the other properties.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.WorkWith)]
        [Description("Class")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        public ClassType Theme { get { return GetClassType(this, "Theme"); } set { SetPropertyValue("Theme", value); } }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode { get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); } set { SetPropertyValue("InvisibleMode", value); } }
        #endregion

        #region IsVisibleProperty
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only InviteMessage can be hidden, and only when DescriptionLayout is InviteMessage,
            // because then Description supplies the invite text (see GetInviteMessage). Every
            // other property stays visible.
            return propertyName != "InviteMessage" || DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
        }
        #endregion

        #region IISDLayoutGenerator

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The SDT default comes from the helper lookup that starts at this node. The field
            // specifier it also returns is ignored here, and no default is reported when no
            // reference is found.
            if (propertyName == "SDT")
            {
                string fieldSpecifier;
                KBObjectReference sdtRef;
                SDTHandlingHelper.GetSDTReference(this, out sdtRef, out fieldSpecifier);

                value = sdtRef;
                return value != null;
            }
            else if (propertyName == "Description")
            {
                value = "";
                // SDT and FieldSpecifier are read from the supplied property bag rather than from
                // this node's accessors, so the default follows the values held in that bag.
                SDT sdt = SDTHandlingHelper.GetSDTFromReference(FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
                if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                {
                    // Any failure while locating the item is reported as "no default" instead of
                    // being passed on to the caller.
                    try
                    {
                        SDTItem sdtItem = SDTHandlingHelper.GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));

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
                // An empty item description, or no matching item, also counts as no default.
                return !string.IsNullOrEmpty((string)value);
            }
            else if (propertyName == "Enabled")
            {
                // Enabled is not declared on this class but always defaults to true.
                value = true;
                return true;
            }
            else if (propertyName == "DescriptionLayout")
            {
                // The layout comes from the nearest AttributesNode ancestor. A node with no such
                // ancestor gets no default.
                AttributesNode attr = GetParent<AttributesNode>();
                if (attr != null)
                {
                    value = attr.DescriptionsLayout;
                }
                else
                {
                    value = null;
                }
                return value != null;
            }
            else if (propertyName == "FieldSpecifier")
            {
                string fieldSpecifier;
                KBObjectReference sdtRef;
                SDTHandlingHelper.GetSDTReference(this, out sdtRef, out fieldSpecifier);

                // The helper may return a prefix path for the SDT level this node sits at. With
                // prefix "Items" and Field "Price" the result is "Items.Price". With no prefix it
                // is just "Price". When a prefix exists the concatenation is never null, so true
                // is returned in that case.
                if (!string.IsNullOrEmpty(fieldSpecifier))
                {
                    value = fieldSpecifier + "." + properties.GetPropertyValue<string>("Field");
                }
                else
                {
                    value = properties.GetPropertyValue<string>("Field");
                }
                return value != null;
            }
            // Any other property name has no computed default, and the out value is cleared.
            value = null;
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The layout size and root arguments are not read. The field specifier is resolved
            // again through the helper against the model and SDT before it goes into the variable
            // layout.
            return SDLayoutHelper.Variable(GetSDTVariableName(), GetLabelPosition(), Description,
                Readonly, Theme, Visible, InvisibleMode, true, GetInviteMessage(),
                SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetInviteMessage()
        {
            // When the description is displayed as the invite message, Description takes the place
            // of the InviteMessage property.
            if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
                return Description;
            return InviteMessage;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private LabelPositionEnum GetLabelPosition()
        {
            //Check new properties, and "convert" them to the valid ones
            switch (DescriptionLayout)
            {
                // InviteMessage and None both give no label: the description appears inside the
                // control or not at all.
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
                // Any other value throws with the node's internal name, so layout generation stops
                // instead of emitting an unknown label position.
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSDTVariableName()
        {
            // The variable name can only be resolved through an ancestor that defines the SDT.
            // Without one the exception names Field. Otherwise the name is built recursively from
            // that definer node.
            BaseDesignerNode sdtDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);
            if (sdtDefinerNode == null)
                throw new SDPanelDesignerException(String.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, this.Field));
            return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefinerNode);
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            // Returns a constant page id that does not depend on the node's properties.
            return 20310;
        }
    }

}
