/*
 * A designer node that binds a panel control to one field of an SDT, keeping its settings in a
 * property bag read and written by name. When a property is unset, GetDefaultValue fills it from
 * the SDT item, from SDTHandlingHelper, or from a parent AttributesNode. IsVisibleProperty hides
 * InviteMessage when the description is itself shown as the invite message. InternalValidateData
 * checks that FieldSpecifier names an item of the referenced SDT. GetLayout turns the settings
 * into a call to SDLayoutHelper.Variable, and it throws when no node that defines the SDT variable
 * is found for this node.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;

using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using LanviRa.Resources;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.INI;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Parts.SDT;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "InternalName:Field")]
    [ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.Control, "SDTVar_{InternalName}", true)]
    public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
    {
        override public string InternalCaption
        {
            get
            {
                // The null check on SDT comes first so that the short-circuit avoids calling
                // GetName on a null reference. The base caption is used unless both the SDT name
                // and FieldSpecifier are non-empty; for example, SDT name "Customer" with
                // FieldSpecifier "City" gives "Customer.City".
                if ((((SDT) == (null))) || ((String.IsNullOrEmpty((this.SDT.GetName(this.FormDesignerPart.Model))))) || (String.IsNullOrEmpty(FieldSpecifier)))
                {
                    return ((string)(base.InternalCaption));
                }
                else
                {
                    return ((string)((string.Format("{0}.{1}", this.SDT.GetName(this.FormDesignerPart.Model), FieldSpecifier))));
                }
            }
        }
        /// <summary>
        /// Not editable in the property grid; when unset, its value comes from GetDefaultValue's
        /// "SDT" branch, which asks SDTHandlingHelper.GetSDTReference for a reference based on this
        /// node.
        /// </summary>
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [NodePropertyDefinition(NotNull = true)]
        public KBObjectReference SDT
        {
            get
            {
                return this.GetPropertyValue<KBObjectReference>("SDT");
            }
            set
            {
                this.SetPropertyValue("SDT", value);
            }
        }

        [NodePropertyDefinition(NotNull = true)]
        public string Field
        {
            get
            {
                return this.GetPropertyValue<string>("Field");
            }
            set
            {
                this.SetPropertyValue("Field", value);
            }
        }
        /// <summary>
        /// Read-only. When unset, GetDefaultValue builds it from the SDT name reported by
        /// SDTHandlingHelper plus Field, and it is the key used to look up the SDT item for
        /// Description, validation and layout.
        /// </summary>
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [NodePropertyDefinition(NotNull = true)]
        public string FieldSpecifier
        {
            get
            {
                return this.GetPropertyValue<string>("FieldSpecifier");
            }
            set
            {
                this.SetPropertyValue("FieldSpecifier", value);
            }
        }
        /// <summary>
        /// When unset, this takes the Description of the SDT item that FieldSpecifier points to,
        /// through GetDefaultValue.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        [NodePropertyDefinition()]
        public string Description
        {
            get
            {
                return this.GetPropertyValue<string>("Description");
            }
            set
            {
                this.SetPropertyValue("Description", value);
            }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver(null)]
        [Category("Form")]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get
            {
                return this.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout");
            }
            set
            {
                this.SetPropertyValue("DescriptionLayout", value);
            }
        }

        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [Category("Form")]
        public bool Visible
        {
            get
            {
                return this.GetPropertyValue<bool>("Visible");
            }
            set
            {
                this.SetPropertyValue("Visible", value);
            }
        }

        [NodePropertyDefinition()]
        [DefaultValue(false)]
        [Category("Form")]
        public bool NoSkip
        {
            get
            {
                return this.GetPropertyValue<bool>("NoSkip");
            }
            set
            {
                this.SetPropertyValue("NoSkip", value);
            }
        }

        [DefaultValue(true)]
        [NodePropertyDefinition()]
        [Category("Form")]
        public bool Readonly
        {
            get
            {
                return this.GetPropertyValue<bool>("Readonly");
            }
            set
            {
                this.SetPropertyValue("Readonly", value);
            }
        }
        /// <summary>
        /// IsVisibleProperty hides this property when DescriptionLayout is InviteMessage, because
        /// GetInviteMessage then returns Description instead.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [Category("Form")]
        public string InviteMessage
        {
            get
            {
                return this.GetPropertyValue<string>("InviteMessage");
            }
            set
            {
                this.SetPropertyValue("InviteMessage", value);
            }
        }

        [Description("Class")]
        [BaseClassTypeAttribute(BaseClassTypesEnum.Form | BaseClassTypesEnum.App)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition()]
        [Category("Appearance")]
        public ClassType Theme
        {
            // Read through GetClassType rather than GetPropertyValue, while the setter stores the
            // value directly under the same "Theme" key.
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { this.SetPropertyValue("Theme", value); }
        }

        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [Category("Appearance")]
        [NodePropertyDefinition()]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only InviteMessage can be hidden, and only under the InviteMessage layout; every
            // other property name returns true.
            return (propertyName != "InviteMessage" || DescriptionLayout != DescriptionLayoutEnum.InviteMessage);
        }

        /// <summary>
        /// Returns true only when it has produced a usable default in value. Each branch assigns
        /// value, since it is an out parameter, including the fallback branch that returns false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            Jalnora.Genexus.Common.Objects.SDT sdt = null;
            string sdtName;
            KBObjectReference sdtReference;

            if (propertyName == "Description")
            {
                value = "";
                // The SDT reference and FieldSpecifier are read from the supplied property bag,
                // not from this node's properties, so the default reflects the values being
                // resolved.
                sdt = (Jalnora.Genexus.Common.Objects.SDT)SDTHandlingHelper.GetSDTFromReference(this.FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
                if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                {
                    try
                    {
                        SDTItem item = (SDTItem)SDTHandlingHelper.GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));
                        if (item != null)
                            value = item.Description;
                    }
                    catch (System.Exception)
                    {
                        // Any failure in the item lookup means no default is supplied, instead of
                        // letting the exception reach the designer.
                        value = null;
                        return false;
                    }
                }
                // A missing SDT, a missing item, or an item with an empty description all give
                // false here, because value is still "" or null.
                return !String.IsNullOrEmpty((string)value);
            }
            else if (propertyName == "SDT")
            {
                SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtName);
                value = sdtReference;
            }
            else if (propertyName == "FieldSpecifier")
            {
                // If the helper reports an SDT name of "Items" and Field is "Price", the default
                // becomes "Items.Price"; with no name it is just "Price".
                SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtName);
                if (!String.IsNullOrEmpty(sdtName))
                    value = sdtName + "." + this.Field;
                else
                    value = this.Field;
            }
            else if (propertyName == "DescriptionLayout")
            {
                // The layout is inherited from the nearest AttributesNode parent; without one,
                // value stays null and the method returns false at the end.
                value = null;
                AttributesNode container = this.GetParent<AttributesNode>();
                if (container != null)
                    value = container.DescriptionsLayout;
            }
            else
            {
                // No default is supplied here for any other property name.
                value = null;
                return false;
            }
            // For the SDT branch this is false when the helper gave back a null reference.
            return value != null;
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            bool valid = base.InternalValidateData(output);
            // The base validation result is kept and can only be turned to false here, never back
            // to true.
            Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.SDT;
            // A missing SDT and a field that is not found in it both lead to the same error,
            // reported at this node's position.
            object sdtItem = (sdt != null) ? SDTHandlingHelper.GetSDTItem(sdt, this.FieldSpecifier) : null;
            if (sdtItem == null)
            {
                output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.SDTUsedInVariableDoestNotContainItem, this.SDT.GetName(this.Model), this.FieldSpecifier), MessageLevel.Error, new FormDesignerPosition(this)));
                valid = false;
            }
            return valid;
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Extra control settings come from an optional ControlInfoNode child; without one the
            // dictionary is passed on empty.
            Dictionary<string, object> properties = new Dictionary<string, object>();
            this.AddControlInfoToProperties(properties);

            // Label position and invite message are derived from DescriptionLayout. The field
            // specifier passed on is the one resolved by SDTHandlingHelper from the model and SDT,
            // not the raw property.
            return Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.Variable(
                    this.GetSDTVariableName(),
                    this.GetLabelPosition(),
                    this.Description,
                    this.Readonly,
                    this.Theme,
                    this.Visible,
                    this.InvisibleMode,
                    true,
                    this.GetInviteMessage(),
                    SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, this.FieldSpecifier),
                    properties
                   );
        }

        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode control = this.GetChildByType<ControlInfoNode>();
            if (control != null)
            {
                control.SetControlInfoProperties(props);
            }
        }

        private string GetInviteMessage()
        {
            // Under the InviteMessage layout the description becomes the invite text, and the
            // InviteMessage property, which is hidden in that case, is ignored.
            if (this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
                return this.Description;
            return this.InviteMessage;
        }

        private LabelPositionEnum GetLabelPosition()
        {
            // None and InviteMessage both give no label: with InviteMessage the description is
            // shown through the invite text instead. Any other value not listed here throws,
            // naming the layout and this node.
            switch (DescriptionLayout)
            {
                case DescriptionLayoutEnum.None:
                case DescriptionLayoutEnum.InviteMessage:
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
                    throw new Exception.SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
            }
        }

        public string GetSDTVariableName()
        {
            // The variable name can only be resolved from a node that defines the SDT variable;
            // without one, this throws with Field in the message.
            BaseDesignerNode parent = SDTHandlingHelper.GetSDTDefinerNode(this) as BaseDesignerNode;
            if (parent == null)
                throw new Exception.SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, this.Field));
            return (string)SDTHandlingHelper.GetSDTVariableName_recursive(parent);
        }

        public override int GetHelpPageId()
        {
            return 20310;
        }
    }
}
