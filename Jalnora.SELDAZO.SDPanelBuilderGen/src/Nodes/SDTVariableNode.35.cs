/*
 * Represents one field of an SDT-typed variable placed on a panel form. Its settings are named
 * properties stored through GetPropertyValue and SetPropertyValue. GetDefaultValue fills in the
 * ones left unset: the SDT reference and a prefix come from SDTHandlingHelper, FieldSpecifier
 * joins that prefix to Field, Description comes from the matching SDT item, and DescriptionLayout
 * is taken from an enclosing AttributesNode. GetLayout then passes the stored values to
 * SDLayoutHelper.Variable. Before that call it resolves the variable name from the node's
 * SDT-defining ancestor and maps the description layout to a label position.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using System.Xml;
using Artech.Udm.Framework;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Iterators;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.UserVariable, "SDTVar_{InternalName}", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
    {
        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption unless both the SDT name and FieldSpecifier are
                // non-empty. For example, SDT "Customer" with specifier "Address.City" gives the
                // caption "Customer.Address.City".
                if (SDT == null || String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || String.IsNullOrEmpty(FieldSpecifier))
                    return base.InternalCaption;
                return string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
            }
        }

        /// <summary>
        /// Read-only in the grid. Its default comes from the "SDT" case of GetDefaultValue, which
        /// asks SDTHandlingHelper for the reference based on this node.
        /// </summary>
        [NodePropertyDefinition(NotNull = true), BaseDesignerNodeDefaultValueResolver("OnParentChange"), ReadOnly(true), KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference SDT
        {
            get 
            { 
                return GetPropertyValue<KBObjectReference>("SDT"); 
            }
            set { SetPropertyValue("SDT", value); }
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
        /// Read-only and derived from Field in GetDefaultValue. With prefix "Lines" and Field
        /// "Price" it becomes "Lines.Price"; with no prefix it equals Field.
        /// </summary>
        [NodePropertyDefinition(NotNull = true), ReadOnly(true), BaseDesignerNodeDefaultValueResolver("Field")]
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
        /// When unset, the default is the description of the SDT item addressed by FieldSpecifier,
        /// as looked up in GetDefaultValue.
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

        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
            set { SetPropertyValue("DescriptionLayout", value); }
        }

        [NodePropertyDefinition]
        [Category("Form"), DefaultValue(true)]
        public bool Visible
        {
            get { return GetPropertyValue<bool>("Visible"); }
            set { SetPropertyValue("Visible", value); }
        }
        
        [Category("Form"), NodePropertyDefinition, DefaultValue(false)]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        [NodePropertyDefinition]
        [Category("Form"), DefaultValue(true)]
        public bool Readonly
        {
            get { return GetPropertyValue<bool>("Readonly"); }
            set { SetPropertyValue("Readonly", value); }
        }

        /// <summary>
        /// IsVisibleProperty hides this property while DescriptionLayout is InviteMessage, because
        /// in that mode GetInviteMessage uses Description instead.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[NodePropertyDefinition]
	    [DefaultValue("")]
		[Category("Form")]
        public string InviteMessage
        {
            get { return GetPropertyValue<string>("InviteMessage"); }
            set { SetPropertyValue("InviteMessage", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Class)]
		[Description("Class")]
        [Category("Appearance")]
        public ClassType Theme
		{
			// Read through GetClassType rather than GetPropertyValue, unlike the other properties.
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

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property except InviteMessage is always visible. InviteMessage is hidden only
            // while DescriptionLayout is InviteMessage.
            return propertyName != "InviteMessage" || DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
        }

        /// <summary>
        /// Returns true when value holds a usable default for propertyName. Returns false when no
        /// default applies, including for any property name not handled below.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            SDT sdt = null;
            string prefix = null;
            KBObjectReference sdtReference = null;
            switch (propertyName)
            {
                case "Enabled":
                    value =  true;
                    return true;
                case "Description":
                    // Starting from an empty string means a missing SDT or item ends in false,
                    // because empty text counts as no default.
                    value = "";
                    sdt = SDTHandlingHelper.GetSDTFromReference(FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
                    if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                    {
                        // If looking up the item for the specifier throws, the exception is
                        // swallowed and the result is reported as no default with a null value.
                        try
                        {
                            SDTItem item = SDTHandlingHelper.GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));
                            if (item != null)
                                value = item.Description;
                        }
                        catch (System.Exception)
                        {
                            value = null;
                            return false;
                        }
                    }
                    return !String.IsNullOrEmpty((string)value);
                case "SDT":
                    SDTHandlingHelper.GetSDTReference(this, out sdtReference, out prefix);
                    value = sdtReference;
                    return value != null;
                case "FieldSpecifier":
                    // The prefix is the path of enclosing SDT levels returned alongside the
                    // reference. FieldSpecifier is null, and so returns false, only when Field is
                    // null.
                    SDTHandlingHelper.GetSDTReference(this, out sdtReference, out prefix);
                    if (String.IsNullOrEmpty(prefix))
                    {
                        value = properties.GetPropertyValue<string>("Field");
                    }
                    else
                    {
                        value = prefix + "." + properties.GetPropertyValue<string>("Field");
                    }
                    return value != null;
                case "DescriptionLayout":
                    value = null;
                    // Copies DescriptionsLayout from the AttributesNode returned by GetParent.
                    // When there is no such parent, no default is given.
                    AttributesNode attributesNode = GetParent<AttributesNode>();
                    if (attributesNode != null)
                        value = attributesNode.DescriptionsLayout;
                    return value != null;
                default:
                    value = null;
                    return false;
            }
        }

        /// <summary>
        /// Builds the layout text from current property values. It throws SDPanelDesignerException
        /// if the node has no SDT-defining ancestor or if DescriptionLayout has an unsupported
        /// value.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            return SDLayoutHelper.Variable(GetSDTVariableName(), GetLabelPosition(),
                Description, Readonly, Theme, Visible, InvisibleMode, true, GetInviteMessage(),
                SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier), null);            
        }

        private string GetInviteMessage()
        {
            // In InviteMessage layout the description text serves as the invite message, so the
            // separately stored InviteMessage is ignored.
            if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
                return Description;
            return InviteMessage;
        }
        

        private LabelPositionEnum GetLabelPosition()
        {
            switch (DescriptionLayout)
            {
                // InviteMessage and None both produce no label, because in InviteMessage layout
                // the description goes into the invite message instead of a label.
                case DescriptionLayoutEnum.InviteMessage:                    
                case DescriptionLayoutEnum.None: return LabelPositionEnum.None;
                case DescriptionLayoutEnum.Bottom: return LabelPositionEnum.Bottom;
                case DescriptionLayoutEnum.Left: return LabelPositionEnum.Left;
                case DescriptionLayoutEnum.Right: return LabelPositionEnum.Right;
                case DescriptionLayoutEnum.Top: return LabelPositionEnum.Top;
                case DescriptionLayoutEnum.PlatformDefault: return LabelPositionEnum.PlatformDefault;

                // Any DescriptionLayout value not listed above raises an exception naming both the
                // value and this node.
                default: throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
            }
        }

        public string GetSDTVariableName()
        {
            // The variable is named after the node that defines the SDT, not after this field
            // node. Having no definer is an error that reports the field name.
            BaseDesignerNode sdtDefiner = SDTHandlingHelper.GetSDTDefinerNode(this);
            if (sdtDefiner == null)
                throw new SDPanelDesignerException(string.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, this.Field));
            // The helper resolves the name recursively starting from the definer node.
            return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefiner);
        }

        public override int GetHelpPageId()
        {
            return 20310;
        }
    }
}
