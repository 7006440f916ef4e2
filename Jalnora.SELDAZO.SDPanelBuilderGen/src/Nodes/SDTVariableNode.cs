/*
 * Represents one item of an SDT-typed variable as a node in the panel designer, with every
 * property kept in the node's property bag through GetPropertyValue and SetPropertyValue.
 * GetDefaultValue fills in unset values. It finds the SDT reference and qualifier from the node's
 * position, builds FieldSpecifier from them, takes DescriptionLayout from an AttributesNode, and
 * takes Description from the SDT item. InternalValidateData checks that the SDT really contains
 * FieldSpecifier. GetLayout combines the properties, the invite message and label position derived
 * from DescriptionLayout, and any ControlInfoNode child's settings into one call to
 * SDLayoutHelper.Variable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Messages = LanviRa.Resources.Messages;
using OutputError = Artech.Common.Diagnostics.OutputError;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // metodo ValidateData sobreescrito
    [ChildDefinition(typeof(ControlInfoNode), false, true)]
    [NodeDefinition("SDTVariable", false, "SDT", InternalNameVisible = false,
        InternalNameDescription = "Name", CaptionProperties = "InternalName:Field")]
    [ControlDef("Variable", ControlType_Enum.Layout, ControlVisibilityType_Enum.VisibleNotInInsidePrompt,
        "SDTVar_{InternalName}", true)]
    public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
    {
        public SDTVariableNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// Shows the SDT name joined to FieldSpecifier with a dot, for example SDT "Customer" with
        /// FieldSpecifier "Address.City" gives "Customer.Address.City". If the SDT is missing or
        /// either part is empty, it falls back to the base caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (SDT != null && 
                    !String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) &&
                    !String.IsNullOrEmpty(FieldSpecifier))
                    return SDT.GetName(FormDesignerPart.Model) + "." + FieldSpecifier;
                else
                    return base.InternalCaption;
            }
        }

        /// <summary>
        /// Read-only in the grid; when unset, its value comes from the "SDT" case of
        /// GetDefaultValue, which reads it off the node's place in the tree.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(SDT))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [ReadOnly(true)]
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
        /// Read-only; when unset, the "FieldSpecifier" case of GetDefaultValue builds it from Field
        /// and the variable's SDT qualifier, so it is the item path inside the SDT.
        /// </summary>
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [NodePropertyDefinition(NotNull = true)]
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

        /// <summary>
        /// When unset, the "DescriptionLayout" case of GetDefaultValue copies DescriptionsLayout
        /// from the node's AttributesNode.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        [Category("Form")]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
            set { SetPropertyValue("DescriptionLayout", value); }
        }

        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [Category("Form")]
        public bool Visible
        {
            get { return GetPropertyValue<bool>("Visible"); }
            set { SetPropertyValue("Visible", value); }
        }

        [NodePropertyDefinition()]
        [DefaultValue(false)]
        [Category("Form")]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [Category("Form")]
        public bool Readonly
        {
            get { return GetPropertyValue<bool>("Readonly"); }
            set { SetPropertyValue("Readonly", value); }
        }



        /// <summary>
        /// Hidden by IsVisibleProperty while DescriptionLayout is InviteMessage, because
        /// GetInviteMessage then uses Description instead.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("")]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        public string InviteMessage
        {
            get { return GetPropertyValue<string>("InviteMessage"); }
            set { SetPropertyValue("InviteMessage", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Description("Class")]
        [BaseClassType(BaseClassTypesEnum.ThemeClass)]
        [Category("Appearance")]
        public ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        [NodePropertyDefinition()]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [Category("Appearance")]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }

        /// <summary>
        /// Only InviteMessage can be hidden, and only under the InviteMessage layout; every other
        /// property name is reported visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "InviteMessage")
            {
                if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
                    return false;
            }

            return true;
        }
        /// <summary>
        /// Each case sets value and says whether a default exists. SDT, FieldSpecifier and
        /// DescriptionLayout return directly, while Description breaks to the final check.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Description":
                    // Starts empty so that, with no SDT or no FieldSpecifier, the final check at
                    // the end returns false and no default is offered.
                    value = "";

                    //Get description from the SDT Item if available
                    SDT sdt = SDTHandlingHelper.GetSDTFromReference(FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
                    if (sdt != null && properties.GetPropertyValue<String>("FieldSpecifier") != null)
                    {
                        try
                        {
                            SDTItem sdtItem = SDTHandlingHelper.GetSDTItem(sdt, properties.GetPropertyValue<String>("FieldSpecifier"));
                            if (sdtItem != null)
                                value = sdtItem.Description;
                        }
                        catch (System.Exception)
                        {
                            // A failed item lookup means no default rather than an exception
                            // reaching the designer.
                            value = null;
                            return false;
                        }
                    }
                    break;
                case "SDT":
                    KBObjectReference sdtRefTmp;
                    string variableSDTQualifierTmp;
                    // The helper yields both the SDT reference and the variable's qualifier; only
                    // the reference is needed here, and a null reference means no default.
                    SDTHandlingHelper.GetSDTReference(this, out sdtRefTmp, out variableSDTQualifierTmp);
                    value = sdtRefTmp;
                    return value != null;
                case "FieldSpecifier":
                    KBObjectReference sdtRef;
                    string variableSDTQualifier;
                    SDTHandlingHelper.GetSDTReference(this, out sdtRef, out variableSDTQualifier);

                    // With qualifier "Items" and Field "Name" the result is "Items.Name"; with an
                    // empty qualifier it is just "Name", and it is null only if Field is null.
                    if (String.IsNullOrEmpty(variableSDTQualifier))
                        value = Field;
                    else
                        value = variableSDTQualifier + "." + Field;
                    return value != null;
                case "DescriptionLayout":
                    value = null;
                    // With no AttributesNode returned by GetParent, no default layout is offered.
                    AttributesNode attibutesNode = GetParent<AttributesNode>();
                    if (attibutesNode != null)
                        value = attibutesNode.DescriptionsLayout;
                    return value != null;
                default:
                    value = null;
                    return false;
            }
            // Reached only from the Description case. An empty or null description, including one
            // left empty by a missing SDT, reports no default.
            return !String.IsNullOrEmpty((string)value);
        }

        /// <summary>
        /// Runs base validation first, then adds one error if the SDT reference does not resolve to
        /// an SDT or the SDT has no item at FieldSpecifier. The message names the SDT, or an empty
        /// string when no reference is set.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool isOk = base.InternalValidateData(output);

            SDT sdt = SDT != null ? SDT.GetKBObject(Model) as SDT : null;
            if (sdt == null || SDTHandlingHelper.GetSDTItem(sdt, FieldSpecifier) == null)
            {
                output.Add(new OutputError(string.Format(Messages.SDTUsedInVariableDoestNotContainItem, SDT != null ? SDT.GetName(Model) : string.Empty, FieldSpecifier), MessageLevel.Error, new FormDesignerPosition(this)));
                isOk = false;
            }
            return isOk;
        }

        #region ISDLayoutGenerator Members



        /// <summary>
        /// Gathers control-info settings into a dictionary, then passes the node's appearance
        /// properties, label position, invite message and the field specifier computed against the
        /// resolved SDT to SDLayoutHelper.Variable. Any exception from GetSDTVariableName or
        /// GetLabelPosition propagates to the caller.
        /// </summary>
        public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            AddControlInfoToProperties(properties);


            return SDLayoutHelper.Variable(
                GetSDTVariableName(),
                GetLabelPosition(),
                Description,
                Readonly,
                Theme,
                Visible,
                InvisibleMode,
                true,
                GetInviteMessage(),
                KBObjectUtils.StructureObject.GetFieldSpecifier(SDTHandlingHelper.GetSDTFromReference(FormDesignerPart.Model,SDT), FieldSpecifier),
                properties
                );
        }

        /// <summary>
        /// Leaves props untouched when the node has no ControlInfoNode child.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode ctrlInfNode = GetChildByType<ControlInfoNode>();
            if(ctrlInfNode != null)
            {
                ctrlInfNode.SetControlInfoProperties(props);
            }
        }

        /// <summary>
        /// Under the InviteMessage layout the description is shown as the invite text; otherwise
        /// the InviteMessage property is used, which may be empty.
        /// </summary>
        private string GetInviteMessage()
        {

            if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
                return Description;

            return InviteMessage;
        }

        /// <summary>
        /// InviteMessage and None both give no label, since the description is either shown inside
        /// the field or not at all. The other layouts map one to one, and an unmapped value throws
        /// with the layout and node name.
        /// </summary>
        private LabelPositionEnum GetLabelPosition()
        {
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
                default:
                    throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
            }
        }

        /// <summary>
        /// Requires an SDT-defining ancestor found by SDTHandlingHelper, otherwise it throws with
        /// Field in the message. The name is then built recursively starting from that definer.
        /// </summary>
        public string GetSDTVariableName()
        {
            BaseDesignerNode sdtDefiner = SDTHandlingHelper.GetSDTDefinerNode(this);

            if (sdtDefiner == null)
                throw new SDPanelDesignerException(String.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, Field));

            return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefiner);
        }

        #endregion

        #region IHelp Members
        public override int GetHelpPageId()
        {
            return 20310;
        }
        #endregion

        #region ControlsId

        internal static class ControlsId
        {
            public const string Variable = "Variable";
        };
        #endregion
    }
}
