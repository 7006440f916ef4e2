/*
 * Represents a designer node that binds one field of an SDT to a panel variable and turns its
 * settings into layout output. Every property is stored in the node's property bag through
 * GetPropertyValue and SetPropertyValue. GetDefaultValue fills unset properties from the SDT
 * reference that SDTHandlingHelper resolves, and from the parent AttributesNode.
 * InternalValidateData reports an error when the SDT does not contain the item named by
 * FieldSpecifier. GetLayout gathers the properties, child control info, label position and invite
 * text and passes them to SDLayoutHelper.Variable. DescriptionLayout drives the label position,
 * the invite text and whether InviteMessage is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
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

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("Variable", ControlType_Enum.ThemeClass, ControlVisibilityType_Enum.AlwaysVisible, "SDTVar_{InternalName}", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "InternalName:Field")]
    public class SDTVariableNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
    {
        #region Overrides

        /// <summary>
        /// Falls back to the base caption when there is no SDT reference, the SDT name is empty, or
        /// FieldSpecifier is empty. Otherwise the SDT name and FieldSpecifier are joined with a
        /// dot.
        /// </summary>
        public override string InternalCaption
        {
            [SuppressMessage("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers")]
            get
            {
                if (SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier))
                    return base.InternalCaption;
                return String.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Read-only and required; its default comes from the "SDT" branch of GetDefaultValue,
        /// which asks SDTHandlingHelper for the reference.
        /// </summary>
        [KBObjectReferenceSettings(typeof(SDT))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition(NotNull = true)]
        [ReadOnly(true)]
        public KBObjectReference SDT
        {
            [SuppressMessage("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers")]
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            [SuppressMessage("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers")]
            set { SetPropertyValue("SDT", value); }
        }

        /// <summary>
        /// Field = AttTitle, Item.Description, ...
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        public string Field
        {
            [SuppressMessage("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers")]
            get { return GetPropertyValue<string>("Field"); }
            [SuppressMessage("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers")]
            set { SetPropertyValue("Field", value); }
        }

        /// <summary>
        /// Read-only; its default comes from GetDefaultValue, which prefixes Field with the
        /// resolved SDT name when that name is not empty.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [ReadOnly(true)]
        public string FieldSpecifier
        {
            [SuppressMessage("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers")]
            get { return GetPropertyValue<string>("FieldSpecifier"); }
            [SuppressMessage("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers")]
            set { SetPropertyValue("FieldSpecifier", value); }
        }

        /// <summary>
        ///     The attribute description.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        public string Description
        {
            [SuppressMessage("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers")]
            get { return GetPropertyValue<string>("Description"); }
            [SuppressMessage("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers")]
            set { SetPropertyValue("Description", value); }
        }

        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver((string)null)]
        public DescriptionLayoutEnum DescriptionLayout
        {
            [SuppressMessage("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers")]
            get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
            [SuppressMessage("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers")]
            set { SetPropertyValue("DescriptionLayout", value); }
        }

        [Category("Form")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool Visible
        {
            [SuppressMessage("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers")]
            get { return GetPropertyValue<bool>("Visible"); }
            [SuppressMessage("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers")]
            set { SetPropertyValue("Visible", value); }
        }

        [Category("Form")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool NoSkip
        {
            [SuppressMessage("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers")]
            get { return GetPropertyValue<bool>("NoSkip"); }
            [SuppressMessage("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers")]
            set { SetPropertyValue("NoSkip", value); }
        }



        [Category("Form")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public bool Readonly
        {
            [SuppressMessage("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers")]
            get { return GetPropertyValue<bool>("Readonly"); }
            [SuppressMessage("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers")]
            set { SetPropertyValue("Readonly", value); }
        }

        /// <summary>
        /// IsVisibleProperty hides this property while DescriptionLayout is InviteMessage, because
        /// GetInviteMessage then uses Description instead.
        /// </summary>
        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [DefaultValue("")]
        public string InviteMessage
        {
            [SuppressMessage("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers")]
            get { return GetPropertyValue<string>("InviteMessage"); }
            [SuppressMessage("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers")]
            set { SetPropertyValue("InviteMessage", value); }
        }
        
        /// <summary>
        /// Unlike the other properties, the getter reads through GetClassType rather than directly
        /// from the property bag.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.Themes)]
        [Description("Class")]
        [Category("Appearance")]
        public ClassType Theme
        {
            [SuppressMessage("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers")]
            get { return (ClassType)GetClassType(this, "Theme"); }
            [SuppressMessage("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers")]
            set { this.SetPropertyValue("Theme", value); }
        }

        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [NodePropertyDefinition]
        public InvisibleModeEnum InvisibleMode
        {
            [SuppressMessage("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers")]
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            [SuppressMessage("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers")]
            set { SetPropertyValue("InvisibleMode", value); }
        }

        #endregion

        #region INodeIsVisibleProperty Members
        /// <summary>
        /// Returns false only for "InviteMessage" while the layout is InviteMessage, so every other
        /// property stays visible. The name match is ordinal and case-sensitive.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return ((String.Compare(propertyName, "InviteMessage", StringComparison.Ordinal) != 0) ||
                    (DescriptionLayout != DescriptionLayoutEnum.InviteMessage));
        }
        #endregion

        #region GetDefaultValue
        /// <summary>
        /// Returns true only when a usable default was found and stored in value. Unknown property
        /// names give null and false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (String.Compare(propertyName, "SDT", StringComparison.Ordinal) == 0)
            {
                string sdtName;
                KBObjectReference reference;
                // Only the reference is used here, so the result is true exactly when the helper
                // finds a non-null reference.
                SDTHandlingHelper.GetSDTReference(this, out reference, out sdtName);
                value = reference;
            }
            else if (String.Compare(propertyName, "FieldSpecifier", StringComparison.Ordinal) == 0)
            {
                string sdtName;
                KBObjectReference reference;
                SDTHandlingHelper.GetSDTReference(this, out reference, out sdtName);

                // For example, an SDT name "Items" and Field "Description" give
                // "Items.Description"; an empty name gives just "Description". This branch always
                // yields a string, so it returns true.
                value = (string.IsNullOrEmpty(sdtName)) ? Field : sdtName + "." + Field;
            }
            else if (String.Compare(propertyName, "Description", StringComparison.Ordinal) == 0)
            {
                value = "";
                // The SDT and FieldSpecifier are read from the passed property bag, not from this
                // node's own properties, so the default follows the values being edited.
                SDT sdt = (SDT)SDTHandlingHelper.GetSDTFromReference(FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));

                if (sdt == null)
                    return false;

                // Without a FieldSpecifier there is no item to look up; value stays "" and false
                // is returned.
                if (properties.GetPropertyValue<string>("FieldSpecifier") == null)
                    return false;

                // Any exception from the lookup, including a cast failure when the item is not an
                // SDTItem, makes the method return null and false instead of propagating.
                try
                {
                    SDTItem sdtItem = (SDTItem)SDTHandlingHelper.GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));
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

                // An item with an empty or null description counts as having no default.
                return (!String.IsNullOrEmpty((string)value));
            }
            else if (String.Compare(propertyName, "DescriptionLayout", StringComparison.Ordinal) == 0)
            {
                // The layout is inherited from the nearest AttributesNode ancestor's
                // DescriptionsLayout; with no such ancestor, no default is given.
                AttributesNode parent = GetParent<AttributesNode>();
                value = (parent != null) ? (object)parent.DescriptionsLayout : null;
                return value != null;
            }
            else
            {
                value = null;
            }
            return (value != null);
        }
        #endregion

        #region Validation
        /// <summary>
        /// Keeps the base result and adds one error when the SDT is unset, does not resolve to an
        /// SDT, or has no item matching FieldSpecifier.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool result = base.InternalValidateData(output);

            // The "as" cast leaves sdt null when the referenced object is not an SDT, so that case
            // is reported like a missing item.
            SDT sdt = (this.SDT != null) ? this.SDT.GetKBObject(this.Model) as SDT : null;
            object o = null;
            if (sdt != null)
            {
                o = SDTHandlingHelper.GetSDTItem(sdt, FieldSpecifier);
            }
            if (o == null)
            {
                // When the SDT reference itself is null, the message uses an empty string for the
                // SDT name.
                output.Add(new OutputError(String.Format(Messages.SDTUsedInVariableDoestNotContainItem, (this.SDT != null) ? this.SDT.GetName(this.Model) : String.Empty, FieldSpecifier), MessageLevel.Error, new FormDesignerPosition(this)));
                result = false;
            }


            return result;
        }
        #endregion

        #region ISDLayoutGenerator Members
        /// <summary>
        /// Any ControlInfoNode settings are collected first, then everything goes to
        /// SDLayoutHelper.Variable. GetSDTVariableName and GetLabelPosition can both throw
        /// SDPanelDesignerException, so layout fails when the node cannot be placed or the layout
        /// value is unsupported.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            Dictionary<string, object> props = new Dictionary<string, object>();
            AddControlInfoToProperties(props);

            return SDLayoutHelper.Variable(GetSDTVariableName(), GetLabelPosition(), Description, Readonly, Theme, Visible, InvisibleMode, true, GetInviteMessage(),
                SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, this.SDT, this.FieldSpecifier), props);
        }

        /// <summary>
        /// When a ControlInfoNode child exists it writes its settings into props. Otherwise the
        /// dictionary stays empty.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
            if (controlInfoNode != null)
            {
                controlInfoNode.SetControlInfoProperties(props);
            }
        }

        /// <summary>
        /// With the InviteMessage layout, the description itself becomes the invite text. With any
        /// other layout, the explicit InviteMessage property is used, even though it may be empty.
        /// </summary>
        private string GetInviteMessage()
        {
            if (DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
            {
                return InviteMessage;
            }
            return Description;
        }

        private LabelPositionEnum GetLabelPosition()
        {
            switch (DescriptionLayout)
            {
                // InviteMessage and None both give no label. With InviteMessage the description is
                // shown through GetInviteMessage instead.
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
            // Reached only for a DescriptionLayout value outside the cases above; the message
            // includes that value and the node's InternalName.
            throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
        }

        #endregion

        #region HelpHandling
        [SuppressMessage("Microsoft.Performance", "CA1818")]
        public string GetSDTVariableName()
        {
            // Looks up the node that defines the SDT for this variable. If there is none, the
            // exception message names Field. The name is then built recursively from the defining
            // node.
            BaseDesignerNode n = (BaseDesignerNode)(SDTHandlingHelper.GetSDTDefinerNode(this));
            if (n == null)
                throw new SDPanelDesignerException(String.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, this.Field));
            return SDTHandlingHelper.GetSDTVariableName_recursive(n);
        }

        #endregion

        #region INodeHasHelpPageID Members

        /// <summary>
        /// A fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20310;
        }

        #endregion
    }
}
