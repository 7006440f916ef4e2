/*
 * Represents one field of a structured-data-type variable placed on a panel, and turns that field
 * into layout output. Each property is read from and written to the node's property bag by name.
 * GetDefaultValue fills in the SDT reference, the field path, the description and the description
 * layout from the enclosing definer node, the SDT item and the parent AttributesNode. GetLayout
 * then combines these values, turning DescriptionLayout into a label position and choosing which
 * property supplies the invite message.
 */
using System;
using System.ComponentModel;
using System.Xml;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The control name template embeds the node's InternalName, and the caption is built from the
    /// InternalName property.
    /// </summary>
    [ControlDef("Variable", ControlType_Enum.PanelItem, 
	ControlVisibilityType_Enum.ControlParent, "SDTVar_{InternalName}", true)]
    [NodeDefinition("SDTVariable",
        /* MenuText */ false, 
        /* Image */ "LanviRa.Resources.Icons, SDT", typeof(Icons), 
        InternalNameVisible = false, 
        InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,IGridSDTVariableNode
    {
        #region Public properties

        public override string InternalCaption
        {
            get
            {
                // A null reference or an SDT whose name is empty falls back to the base caption,
                // so the SDT name is never shown without a field.
                if (SDT == null || string.IsNullOrEmpty(SDT.GetName(this.FormDesignerPart.Model)))
                {
                    return base.InternalCaption;
                }

                if (!string.IsNullOrEmpty(FieldSpecifier))
                {
                    // For example, SDT name "Customer" with FieldSpecifier "Address.City" gives
                    // the caption "Customer.Address.City".
                    return string.Format("{0}.{1}", SDT.GetName(this.FormDesignerPart.Model), FieldSpecifier);
                }
                return base.InternalCaption;
            }
        }

        /// <summary>
        /// Its default comes from the "SDT" case of GetDefaultValue, which asks SDTHandlingHelper
        /// for the reference held by the enclosing definer node.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [ReadOnly(true)]
        [KBObjectReferenceSettings(typeof(SDT))]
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
        /// Its default is built from Field in the "FieldSpecifier" case of GetDefaultValue,
        /// prefixed with any path the helper returns.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        public string FieldSpecifier
        {
            get { return this.GetPropertyValue<string>("FieldSpecifier"); }
            set { this.SetPropertyValue("FieldSpecifier", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        public string Description
        {
            get { return this.GetPropertyValue<string>("Description"); }
            set { this.SetPropertyValue("Description", value); }
        }

        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get { return this.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
            set { this.SetPropertyValue("DescriptionLayout", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return this.GetPropertyValue<bool>("Visible"); }
            set { this.SetPropertyValue("Visible", value); }
        }

        [Category("Form")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get { return this.GetPropertyValue<bool>("NoSkip"); }
            set { this.SetPropertyValue("NoSkip", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(true)]
        public bool Readonly
        {
            get { return this.GetPropertyValue<bool>("Readonly"); }
            set { this.SetPropertyValue("Readonly", value); }
        }

        /// <summary>
        /// IsVisibleProperty hides this property whenever DescriptionLayout is InviteMessage,
        /// because Description then supplies the invite text.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [DefaultValue("")]
        public string InviteMessage
        {
            get { return this.GetPropertyValue<string>("InviteMessage"); }
            set { this.SetPropertyValue("InviteMessage", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.Class)]
        [Description("Class")]
        public ClassType Theme
        {
            // Unlike the other properties, the getter reads through GetClassType and casts the
            // result, while the setter stores the value directly.
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { this.SetPropertyValue("Theme", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { this.SetPropertyValue("InvisibleMode", value); }
        }
        #endregion

        #region INodeIsVisibleProperty members

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only one combination is hidden: InviteMessage while DescriptionLayout is
            // InviteMessage. Every other property name is reported visible.
            return (propertyName != "InviteMessage" || DescriptionLayout != DescriptionLayoutEnum.InviteMessage);
        }
        #endregion

        #region INodeGetDefaultValue members

        /// <summary>
        /// The return value tells the caller whether value holds a default to use. A false return
        /// leaves value null, except in the Description case, which can return false with an empty
        /// string.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            SDT sdt = null;
            string field = null;
            KBObjectReference sdtReference = null;
            value = null;

            switch (propertyName)
            {
                case "Enabled":
                    value = true;
                    return true; /*Override default value resolution for all*/

                case "Description":
                    value = "";
                    // The SDT is resolved from the reference stored in the supplied property bag,
                    // not from this node's SDT property.
                    sdt = (SDT)SDTHandlingHelper.GetSDTFromReference(this.FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
                    if ((sdt != null) && (properties.GetPropertyValue<string>("FieldSpecifier") != null))
                    {
                        try
                        {
                            string fieldSpecifier = properties.GetPropertyValue<string>("FieldSpecifier");
                            SDTItem item = (SDTItem)SDTHandlingHelper.GetSDTItem(sdt, fieldSpecifier);

                            if (item != null)
                            {
                                value = item.Description;
                            }
                        }
                        catch (System.Exception)
                        {
                            value = null;
                            // When the item lookup throws, value is reset to null and false is
                            // returned, so no description default is applied.
                            return false; /*If SDT item not found on SDT, then override default value resolution*/
                        }
                    }
                    // A missing SDT, a null FieldSpecifier, a missing item or an empty item
                    // description all leave value empty, so this returns false.
                    return !((string.IsNullOrEmpty((string)value)));

                case "SDT":
                    field = string.Empty;
                    // Only the reference is used here; the field path returned alongside it is
                    // discarded.
                    SDTHandlingHelper.GetSDTReference(this, out sdtReference, out field);
                    value = sdtReference;
                    break;

                case "FieldSpecifier":
                    field = string.Empty;
                    SDTHandlingHelper.GetSDTReference(this, out sdtReference, out field);
                    // For example, if the helper returns "Address" and Field is "City", the
                    // default is "Address.City"; if it returns an empty path, the default is
                    // "City".
                    if (string.IsNullOrEmpty(field))
                    {
                        value = properties.GetPropertyValue<string>("Field");
                    }
                    else
                    {
                        value = field + "." + properties.GetPropertyValue<string>("Field");
                    }
                    break;

                case "DescriptionLayout":
                    value = null;
                    // The layout is inherited from the nearest AttributesNode ancestor. Without
                    // one, value stays null and the method returns false.
                    AttributesNode parentAttributes = GetParent<AttributesNode>();
                    if (parentAttributes != null)
                    {
                        value = parentAttributes.DescriptionsLayout;
                    }
                    break;

                default:
                    value = null;
                    return false; /*Override default value resolution for all*/
            }
            // Only the SDT, FieldSpecifier and DescriptionLayout cases reach this line, because
            // the other cases return directly.
            return value != null; /*Only override default value resolution if value isn't null*/
        }
        #endregion

        #region ISDLayoutGenerator members

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Layout generation fails with SDPanelDesignerException when no definer node is found
            // or when DescriptionLayout has a value that GetLabelPosition does not map.
            return SDLayoutHelper.Variable(
                GetSDTVariableName(),
                GetLabelPosition(),
                Description,
                Readonly,
                Theme,
                Visible,
                InvisibleMode,
                true,
                this.GetInviteMessage(),
                SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, SDT, FieldSpecifier)            
            );
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Since SDTVariableNode can have two properties that act as invite message (Description and InviteMessage)
        /// This method checks which one is the currently used and returns the content of that property.
        /// </summary>
        /// <returns>Description if DescriptionLayout is InviteMessage, otherwise InviteMessage.</returns>
        private string GetInviteMessage()
        {
            if (this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
                return this.InviteMessage;
            else
                return this.Description;
        }

        private LabelPositionEnum GetLabelPosition()
        {
            // None and InviteMessage both produce no label. With InviteMessage, the description
            // text appears as the invite message through GetInviteMessage instead.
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
            }
            // Any enum value not listed above ends here, and the message names both the layout
            // value and the node's InternalName.
            throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
        }

        public string GetSDTVariableName()
        {
            // The variable name is built recursively from the node that defines the SDT. Without
            // such a node the name cannot be formed, so the method throws with a message naming
            // Field.
            BaseDesignerNode node = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
            if (node == null)
            {
                throw new SDPanelDesignerException(String.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, Field));
            }
            else
                return SDTHandlingHelper.GetSDTVariableName_recursive(node);
        }

        #endregion

        #region GetHelpPageId
		/// <summary>
		/// Returns a constant help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20310;
		}
		#endregion
    }
}
