/*
 * Implements a panel-designer node that shows one field of an SDT variable. Every property is
 * stored by name through GetPropertyValue and SetPropertyValue. Several properties have no default
 * of their own and are filled through GetDefaultValue, which takes them from the node's SDT
 * definer or its parent AttributesNode. InternalValidateData checks that FieldSpecifier resolves
 * to an item of the referenced SDT. GetLayout turns the properties into variable layout text
 * through SDLayoutHelper, using private helpers that pick the label position and the invite
 * message from DescriptionLayout.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Diagnostics;
    using Artech.Common.Properties;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts.SDT;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
    using LanviRa.Resources;
    using System;
    using System.Runtime.CompilerServices;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Xml;

    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, InternalNameDescription="Name", CaptionProperties="InternalName:Field")]
    [ControlDef("Variable", ControlType_Enum.Combo, ControlVisibilityType_Enum.Basic, "SDTVar_{InternalName}", true)]
    public class SDTVariableNode :BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
    {
        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The base caption is used when there is no SDT, when the SDT has no name, or when
                // FieldSpecifier is empty. Otherwise the caption joins both parts, so an SDT named
                // Order with FieldSpecifier "Lines.Amount" gives "Order.Lines.Amount".
                if (SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier))
                {
                    return base.InternalCaption;
                }
                return string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
            }
        }

        /// <summary>
        /// Read-only in the property grid; its value is supplied by the "SDT" case of
        /// GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition(NotNull=true), BaseDesignerNodeDefaultValueResolver("OnParentChange"), KBObjectReferenceSettings(typeof(SDT))]
        [ReadOnly(true)]
        public KBObjectReference SDT
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("SDT", value); }
        }

        [NodePropertyDefinition(NotNull=true)]
        public string Field
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Field"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Field", value); }
        }

        /// <summary>
        /// Read-only and derived from Field by the "FieldSpecifier" case of GetDefaultValue, so
        /// changing Field is the way to change it.
        /// </summary>
        [NodePropertyDefinition(NotNull=true), BaseDesignerNodeDefaultValueResolver("Field")]
        [ReadOnly(true)]
        public string FieldSpecifier
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("FieldSpecifier"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("FieldSpecifier", value); }
        }


        /// <summary>
        /// The default is the description of the matching SDT item, looked up in the "Description"
        /// case of GetDefaultValue.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        [NodePropertyDefinition]
        public string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Description"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// The default is copied from the DescriptionsLayout of the parent AttributesNode, if there
        /// is one.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver(null)]
        [Category("Form"), NodePropertyDefinition]
        public DescriptionLayoutEnum DescriptionLayout
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("DescriptionLayout", value); }
        }

        [DefaultValue(true), NodePropertyDefinition, Category("Form")]
        public bool Visible
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("Visible"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Visible", value); }
        }

        [DefaultValue(false), NodePropertyDefinition, Category("Form")]
        public bool NoSkip
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("NoSkip"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("NoSkip", value); }
        }

        [DefaultValue(true), NodePropertyDefinition, Category("Form")]
        public bool Readonly
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("Readonly"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Readonly", value); }
        }

        /// <summary>
        /// Visibility is decided by IsVisibleProperty and depends on DescriptionLayout.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [DefaultValue(""), NodePropertyDefinition, Category("Form")]
        public string InviteMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("InviteMessage"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("InviteMessage", value); }
        }

        [Description("Class"), Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange"), NodePropertyDefinition, BaseClassType(BaseClassTypesEnum.VariableStyles)]
        public ClassType Theme
        {
            // Read through GetClassType rather than GetPropertyValue, while the setter stores the
            // value like the other properties.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (ClassType)GetClassType(this, "Theme"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Theme", value); }
        }

        [Category("Appearance"), DefaultValue(InvisibleModeEnum.KeepSpace), NodePropertyDefinition]
        public InvisibleModeEnum InvisibleMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("InvisibleMode", value); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property except InviteMessage is always visible. InviteMessage is hidden only
            // when DescriptionLayout is InviteMessage, because GetInviteMessage then uses
            // Description instead.
            return propertyName != "InviteMessage" || DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            SDT sdt;
            string sdtName;
            KBObjectReference sdtRef;

            // Each case sets value. A case that breaks out of the switch reports success only when
            // the value is non-null.
            switch (propertyName)
            {
                case "Description":
                    value = "";
                    // The SDT reference is read from the supplied property bag, not from this
                    // node's SDT property, so the default follows the values being edited.
                    sdt = (SDT)SDTHandlingHelper.GetSDTFromReference(FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
                    if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                    {
                        try
                        {
                            // Any exception from the item lookup is swallowed, and no Description
                            // default is produced.
                            SDTItem item = (SDTItem)SDTHandlingHelper.GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));
                            if (item != null)
                            {
                                value = item.Description;
                            }
                        }
                        catch (System.Exception)
                        {
                            value = null;
                            return false;
                        }
                    }
                    // An item with an empty description, a missing item or a missing SDT all count
                    // as no default.
                    return !string.IsNullOrEmpty((string)value);

                case "SDT":
                    sdtName = string.Empty;
                    // Only the reference is used here; the name output is ignored.
                    SDTHandlingHelper.GetSDTReference(this, out sdtRef, out sdtName);
                    value = sdtRef;
                    break;

                case "FieldSpecifier":
                    sdtName = string.Empty;
                    SDTHandlingHelper.GetSDTReference(this, out sdtRef, out sdtName);
                    // The field is prefixed with the name from GetSDTReference. For example, name
                    // "Lines" and Field "Amount" give "Lines.Amount", and an empty name gives just
                    // "Amount".
                    value = string.IsNullOrEmpty(sdtName) ? Field : sdtName + "." + Field;
                    break;

                case "DescriptionLayout":
                    // Without a parent AttributesNode, value stays null, so the method returns
                    // false.
                    value = null;
                    AttributesNode node = GetParent<AttributesNode>();
                    if (node != null) {
                        value = node.DescriptionsLayout;
                    }
                    break;
                default:
                    value = null;
                    return false;
            }
            
            return value != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
            // Base validation runs first and its result is kept, so a base failure is not
            // overwritten by a successful item check.
            bool isvalid = base.InternalValidateData(output);
            SDT sdt = SDT.GetKBObject(this.Model) as SDT;
            // A reference that does not resolve to an SDT and a FieldSpecifier that names no item
            // lead to the same error.
            object element = (sdt != null) ? SDTHandlingHelper.GetSDTItem(sdt, FieldSpecifier) : null;
            if (element == null)
            {
                // The error names the SDT and the FieldSpecifier and is positioned at this node so
                // the designer can point to it.
                output.Add(new OutputError(string.Format(Messages.SDTUsedInVariableDoestNotContainItem, SDT.GetName(this.Model), FieldSpecifier), MessageLevel.Error, new ObjectDesigner.FormDesignerPosition(this)));
                isvalid = false;
            }
            return isvalid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Extra control properties come only from a ControlInfoNode child. With no such child,
            // an empty dictionary is passed on.
            Dictionary<string, object> props = new Dictionary<string,object>();
            AddControlInfoToProperties(props);

            // GetSDTVariableName and GetLabelPosition can throw SDPanelDesignerException before
            // any layout is produced. The field specifier is resolved against the model by
            // SDTHandlingHelper rather than passed through as stored.
            return SDLayoutHelper.Variable(GetSDTVariableName(), GetLabelPosition(), Description, Readonly, Theme, Visible, InvisibleMode, true, GetInviteMessage(), SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier), props);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode child = base.GetChildByType<ControlInfoNode>();
            if (child != null)
            {
                // The child writes its own entries into the shared dictionary, which GetLayout
                // then hands to SDLayoutHelper.Variable.
                child.SetControlInfoProperties(props);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetInviteMessage()
        {
            // With the InviteMessage layout, the description itself becomes the invite text. Any
            // other layout uses the InviteMessage property, which defaults to "".
            return (DescriptionLayout != DescriptionLayoutEnum.InviteMessage) ? InviteMessage : Description;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private LabelPositionEnum GetLabelPosition()
        {
            // InviteMessage and None both give no label, since in the first case the description
            // is shown as the invite message. Every other supported layout maps to the label
            // position of the same name.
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

            // Any DescriptionLayout value not listed above stops layout generation with an
            // exception naming the value and the node.
            throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSDTVariableName()
        {
            // The node must have an SDT definer found by SDTHandlingHelper. Without one, an
            // exception naming Field is thrown instead of returning a partial name.
            BaseDesignerNode sdtDefiner = SDTHandlingHelper.GetSDTDefinerNode(this);
            if (sdtDefiner == null)
            {
                throw new SDPanelDesignerException(string.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, Field));
            }
            // The variable name is built recursively, starting from the definer node rather than
            // from this node.
            return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefiner);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            // Fixed help page id for this node type.
            return 20310;
        }
    }
}
