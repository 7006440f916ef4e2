/*
 * Defines a form designer node for a variable bound to one item of an SDT, placed under a node
 * that defines the SDT, such as an SDT grid or attributes container. Each property is kept by name
 * in the node's property bag. GetDefaultValue derives SDT, FieldSpecifier, Description and
 * DescriptionLayout from the parent chain and the referenced SDT. InternalValidateData checks that
 * the SDT resolves and holds the item named by FieldSpecifier. GetLayout resolves the variable
 * name through the defining ancestor, gathers settings and any ControlInfoNode child, and hands
 * everything to SDLayoutHelper.Variable to build the layout string.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Xml.Schema;
using System.Windows.Forms;
using System;
using System.ComponentModel;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common.Descriptors;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Descriptors;
using System.Drawing.Design;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Objects.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Common.Diagnostics;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ControlDef name pattern embeds {InternalName}, so the generated control name follows
    /// this node's InternalName.
    /// </summary>
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "InternalName:Field")]
    [ControlDef("Variable", ControlType_Enum.SDGrid, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]
    public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
    {
        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption when there is no SDT reference, its name is
                // empty, or FieldSpecifier is empty. Otherwise it joins them, so SDT "Customer"
                // with FieldSpecifier "Address.City" gives "Customer.Address.City".
                if (SDT == null || string.IsNullOrEmpty(this.SDT.GetName(this.FormDesignerPart.Model)))
                {
                    return base.InternalCaption;
                }
                if (string.IsNullOrEmpty(this.FieldSpecifier))
                {
                    return base.InternalCaption;
                }
                return string.Format("{0}.{1}", this.SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier);
            }
        }
        public string GetSDTVariableName()
        {
            // Locates the nearest node that defines the SDT for this variable; the name is then
            // built by the recursive helper starting from that node, not from this one.
            BaseDesignerNode parent = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
            // A node that is not under an SDT-defining parent cannot name its variable; the error
            // message reports the Field value.
            if (parent == null) throw new SDPanelDesignerException(string.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, this.Field));
            return SDTHandlingHelper.GetSDTVariableName_recursive(parent);
        }

        /// <summary>
        /// Read-only in the property grid, so its value normally comes from the "SDT" case of
        /// GetDefaultValue rather than from user edits.
        /// </summary>
        [NodePropertyDefinition(NotNull = true), BaseDesignerNodeDefaultValueResolver("OnParentChange"), KBObjectReferenceSettings(typeof(SDT))]
        [ReadOnly(true)]
        public KBObjectReference SDT
        {
            get { return this.GetPropertyValue<KBObjectReference>("SDT"); }
            set { this.SetPropertyValue("SDT", value); }
        }

        [NodePropertyDefinition(NotNull = true)]
        public string Field
        {
            get { return this.GetPropertyValue<string>("Field"); }
            set { this.SetPropertyValue("Field", value); }
        }

        /// <summary>
        /// Read-only; its default is built from Field in GetDefaultValue, prefixed by the SDT
        /// variable name when there is one.
        /// </summary>
        [NodePropertyDefinition(NotNull = true), BaseDesignerNodeDefaultValueResolver("Field")]
        [ReadOnly(true)]
        public string FieldSpecifier
        {
            get { return this.GetPropertyValue<string>("FieldSpecifier"); }
            set { this.SetPropertyValue("FieldSpecifier", value); }

        }

        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn"), NodePropertyDefinition]
        public string Description
        {
            get { return this.GetPropertyValue<string>("Description"); }
            set { this.SetPropertyValue("Description", value); }
        }

        [Category("Form"), NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(null)]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get { return this.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
            set { this.SetPropertyValue("DescriptionLayout", value); }
        }

        [Category("Form"), NodePropertyDefinition, DefaultValue(true)]
        public bool Visible
        {
            get { return this.GetPropertyValue<bool>("Visible"); }
            set { this.SetPropertyValue("Visible", value); }
        }

        [Category("Form"), NodePropertyDefinition, DefaultValue(false)]
        public bool NoSkip
        {
            get { return this.GetPropertyValue<bool>("NoSkip"); }
            set { this.SetPropertyValue("NoSkip", value); }
        }

        [Category("Form"), NodePropertyDefinition, DefaultValue(true)]
        public bool Readonly
        {
            get { return this.GetPropertyValue<bool>("Readonly"); }
            set { this.SetPropertyValue("Readonly", value); }
        }

        /// <summary>
        /// Hidden by IsVisibleProperty when DescriptionLayout is InviteMessage, since
        /// GetInviteMessage then uses Description instead.
        /// </summary>
        [Category("Form"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("DescriptionLayout"), DefaultValue("")]
        public string InviteMessage
        {
            get { return this.GetPropertyValue<string>("InviteMessage"); }
            set { this.SetPropertyValue("InviteMessage", value); }
        }

        [NodePropertyDefinition, BaseClassType(BaseClassTypesEnum.SD), Category("Appearance"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), Description("Class")]
        public ClassType Theme
        {
            // Reads go through GetClassType with the property name, while writes go straight to
            // the property bag.
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { this.SetPropertyValue("Theme", value); }
        }

        [Category("Appearance"), NodePropertyDefinition, DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { this.SetPropertyValue("InvisibleMode", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // InviteMessage is the only property this node ever hides, and only under the
            // InviteMessage layout; every other name stays visible.
            if (propertyName == "InviteMessage" && DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
                return false;

            return true;
        }

        /// <summary>
        /// Returns true only when a default was produced, with value left null otherwise; unknown
        /// property names yield no default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            KBObjectReference reference;
            string sdtVarName;
            switch (propertyName)
            {
                case "SDT":
                    // Only the reference is used here; the variable name output is ignored.
                    SDTHandlingHelper.GetSDTReference(this, out reference, out sdtVarName);
                    value = reference;
                    break;
                case "Description":
                    {
                        value = "";
                        // SDT and FieldSpecifier are read from the passed bag, not from this node,
                        // so the lookup sees the values being resolved.
                        SDT sdt = (SDT)SDTHandlingHelper.GetSDTFromReference(this.FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
                        if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                        {
                            // Any failure while finding the item gives no default instead of
                            // propagating out of the default resolution.
                            try
                            {
                                var item = SDTHandlingHelper.GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));
                                if (item != null)
                                    value = item.Description;
                            }
                            catch (System.Exception)
                            {
                                value = null;
                                return false;
                            }
                        }
                        // An empty description counts as no default, so "" is never reported as a
                        // resolved value.
                        return !string.IsNullOrEmpty((string)value);
                    }
                case "FieldSpecifier":
                    SDTHandlingHelper.GetSDTReference(this, out reference, out sdtVarName);
                    // For example, variable name "Items" and Field "Price" give "Items.Price";
                    // with no variable name the result is just "Price".
                    if (!string.IsNullOrEmpty(sdtVarName))
                        value = string.Concat(sdtVarName, ".", this.Field);
                    else
                        value = this.Field;
                    break;
                case "DescriptionLayout":
                    {
                        SDTVariableNode node = this;
                        // The layout is inherited from the nearest AttributesNode ancestor's
                        // DescriptionsLayout; with no such ancestor there is no default.
                        var parentAttr = node.GetParent<AttributesNode>();
                        if (parentAttr != null)
                        {
                            value = parentAttr.DescriptionsLayout;
                        }
                        else
                        {
                            value = null;
                        }
                        break;
                    }
                default:
                    value = null;
                    return false;

            }

            // Shared exit for the cases that break out: a null value means no default was found.
            return value != null;
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            // The base result is kept, so a base failure still makes the node invalid even when
            // the SDT item check passes.
            bool valid = base.InternalValidateData(output);
            var sdt = this.SDT == null ? null : this.SDT.GetKBObject(this.Model) as SDT;
            // Fails when the reference is missing, does not resolve to an SDT, or the SDT has no
            // item for FieldSpecifier.
            if ((sdt == null) || (SDTHandlingHelper.GetSDTItem(sdt, this.FieldSpecifier) == null))
            {
                // With no SDT reference the message shows an empty SDT name.
                output.Add(new OutputError(string.Format(Messages.SDTUsedInVariableDoestNotContainItem, this.SDT == null ? string.Empty : this.SDT.GetName(this.Model), this.FieldSpecifier), MessageLevel.Error, new FormDesignerPosition(this)));
                valid = false;
            }
            return valid;

        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Starts empty and is filled only by a ControlInfoNode child, if one exists.
            Dictionary<string, object> properties = new Dictionary<string, object>();
            AddControlInfoToProperties(properties);
            // The size and layout root arguments are not used; GetSDTVariableName throws here when
            // the node has no SDT-defining ancestor, so layout generation fails for a misplaced
            // node.
            return SDLayoutHelper.Variable(GetSDTVariableName(), this.GetLabelPosition(), Description, Readonly, Theme, Visible, InvisibleMode, true, GetInviteMessage(), SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, SDT, FieldSpecifier), properties);
        }

        void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            var controlInfoNode = GetChildByType<ControlInfoNode>();
            // Without a ControlInfoNode child the dictionary stays empty and no extra control
            // settings reach the layout.
            if (controlInfoNode != null)
                controlInfoNode.SetControlInfoProperties(props);
        }

        private string GetInviteMessage()
        {
            // Under the InviteMessage layout the description text doubles as the invite message;
            // otherwise the explicit InviteMessage property is used.
            if (DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
                return InviteMessage;
            return Description;
        }

        private LabelPositionEnum GetLabelPosition()
        {
            switch (DescriptionLayout)
            {
                // InviteMessage and None both give no label: the description is either shown as
                // the invite text or not at all.
                case DescriptionLayoutEnum.InviteMessage:
                case DescriptionLayoutEnum.None:
                    return LabelPositionEnum.None;
                case DescriptionLayoutEnum.Left:
                    return LabelPositionEnum.Left;
                case DescriptionLayoutEnum.Right:
                    return LabelPositionEnum.Right;
                case DescriptionLayoutEnum.Top:
                    return LabelPositionEnum.Top;
                case DescriptionLayoutEnum.Bottom:
                    return LabelPositionEnum.Bottom;
                case DescriptionLayoutEnum.PlatformDefault:
                    return Helpers.LabelPositionEnum.PlatformDefault;
                default:
                    // Any layout value not listed fails generation, with an error naming the value
                    // and this node's InternalName.
                    throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
            }

        }

        public override int GetHelpPageId()
        {
            return 20310;
        }
    }
}
