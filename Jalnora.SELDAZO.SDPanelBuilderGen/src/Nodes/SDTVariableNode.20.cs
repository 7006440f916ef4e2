/*
 * Binds a designer control to one field of an SDT and turns it into panel layout text. Its
 * property values are stored in the node's property bag. When a value is not set, GetDefaultValue
 * fills it in: SDT and FieldSpecifier come from the enclosing definer node through
 * SDTHandlingHelper, Description comes from the matching SDT item, and DescriptionLayout comes
 * from the nearest AttributesNode ancestor. InternalValidateData reports an error when the field
 * path does not resolve to an item. GetLayout gathers the label position, invite message, variable
 * name, resolved field specifier and child control-info properties, and passes them all to
 * SDLayoutHelper.Variable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.PartDesigners;
using Artech.Packages.Patterns.Exceptions;
using LanviRa.Resources;
using LabelPositionEnum = Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameDescription = "Name", CaptionProperties = "InternalName:Field", InternalNameVisible = false)]
    [ControlDef("Variable", ControlType_Enum.Variable, ControlVisibilityType_Enum.Dynamic, "SDTVar_{InternalName}", true)]
    public class SDTVariableNode : BaseDesignerNode, INoSkip, INodeIsVisibleProperty, IGridSDTVariableNode, ISDLayoutGenerator, INodeGetDefaultValue
    {
        /// <summary>
        /// Shows "SdtName.FieldSpecifier" when both parts are known. For example, an SDT named
        /// Customer with FieldSpecifier "Address.City" gives "Customer.Address.City". If either
        /// part is missing, the base caption is used.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (SDT != null)
                {
                    string sdtName = SDT.GetName(FormDesignerPart.Model);
                    if (!string.IsNullOrEmpty(sdtName) && !string.IsNullOrEmpty(FieldSpecifier))
                        return string.Format("{0}.{1}", sdtName, FieldSpecifier);
                }
                return base.InternalCaption;
            }
        }

        /// <summary>
        /// Read-only in the property grid; when it is not set, GetDefaultValue's "SDT" branch
        /// supplies the reference found from the enclosing definer node.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(SDT))]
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
        /// Holds the full dotted path of the field inside the SDT. When it is not set,
        /// GetDefaultValue builds it from Field, prefixed with the definer node's own specifier.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [ReadOnly(true)]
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

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
            set { SetPropertyValue("DescriptionLayout", value); }
        }


        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Form")]
        public bool Visible
        {
            get { return GetPropertyValue<bool>("Visible"); }
            set { SetPropertyValue("Visible", value); }
        }

        [Category("Form")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        [DefaultValue(true)]
        [NodePropertyDefinition]
        [Category("Form")]
        public bool Readonly
        {
            get { return GetPropertyValue<bool>("Readonly"); }
            set { SetPropertyValue("Readonly", value); }
        }

        /// <summary>
        /// Hidden in the property grid while DescriptionLayout is InviteMessage, because
        /// GetInviteMessage then uses Description instead of this value.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue("")]
        public string InviteMessage
        {
            get { return GetPropertyValue<string>("InviteMessage"); }
            set { SetPropertyValue("InviteMessage", value); }
        }

        [Category("Appearance")]
        [Description("Class")]
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.SDPanelTable)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ClassType Theme
        {
            // Read through GetClassType rather than GetPropertyValue.
            get { return (ClassType)GetClassType(this, "Theme"); }
            set 
            {
                this.SetPropertyValue("Theme", value); 
            }
        }


        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }


        /// <summary>
        /// Only InviteMessage has conditional visibility; every other property is always shown.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "InviteMessage")
                return (this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage);
            else
                return true;
        }

        /// <summary>
        /// Returns true only when a usable default was produced. A null value, or an empty
        /// Description, counts as no default, so the caller gets false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            KBObjectReference objectReference;
            string fieldSpecifier;
            if(propertyName == "Description")
            {
                value = "";
                // Reads SDT and FieldSpecifier from the supplied property bag rather than from
                // this node's properties, so the default follows the values held in that bag.
                SDT sdt = (SDT)SDTHandlingHelper.GetSDTFromReference(FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
                if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                {
                    try
                    {
                        // If the item lookup throws, the Description default is abandoned: value
                        // is null and the method returns false.
                        SDTItem item = SDTHandlingHelper.GetSDTItem(
                            sdt,
                            properties.GetPropertyValue<string>("FieldSpecifier"));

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
                
                // An SDT item with an empty description, or no matching item, yields false, which
                // leaves Description without a default.
                return !string.IsNullOrEmpty((string)value);
            }
            else if(propertyName == "SDT")
            {
                SDTHandlingHelper.GetSDTReference(this, out objectReference, out fieldSpecifier);
                value = objectReference;
            }
            else if(propertyName == "FieldSpecifier") 
            {
                // If the definer's specifier is "Items" and Field is "Name", the result is
                // "Items.Name"; with an empty definer specifier it is just "Name".
                SDTHandlingHelper.GetSDTReference(this, out objectReference, out fieldSpecifier);
                if(string.IsNullOrEmpty(fieldSpecifier))
                {
                    value = Field;
                }
                else
                {
                    value = fieldSpecifier + "." + Field;
                }
            }
            else if(propertyName == "DescriptionLayout")
            {
                // Inherited from the closest AttributesNode ancestor's DescriptionsLayout; with no
                // such ancestor the value stays null and the method returns false.
                value = null;
                AttributesNode attributesNode = this.GetParent<AttributesNode>();
                if (attributesNode != null)
                    value = attributesNode.DescriptionsLayout;
            }
            else
            {
                // Any other property has no computed default.
                value = null;
                return false;
            }
            return value != null;
        }
        /// <summary>
        /// Keeps any failure reported by the base validation and adds its own error on top of it.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
		{
			bool result = base.InternalValidateData(output);

			// If the SDT reference cannot be resolved, matchProperty stays null, so an unresolved
			// SDT is reported with the same error as a missing field.
			SDT sdt = SDT.GetKBObject(Model) as SDT;
			object matchProperty = null;
			if (sdt != null)
				matchProperty = SDTHandlingHelper.GetSDTItem(sdt, this.FieldSpecifier);
			if (matchProperty == null)
			{
				output.Add(new OutputError(
					string.Format(Messages.SDTUsedInVariableDoestNotContainItem, SDT.GetName(this.Model), this.FieldSpecifier),
					MessageLevel.Error,
					new FormDesignerPosition(this)));
				result = false;
			}
			return result;
		}

        #region ISDLayoutGenerator Members

        /// <summary>
        /// Builds the layout for a single variable control. The field specifier passed on is the
        /// one resolved by SDTHandlingHelper against the current model, not the raw FieldSpecifier
        /// string.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            Dictionary<string, object> props = new Dictionary<string, object>();

            // Copies properties from an optional ControlInfoNode child into props; without such a
            // child the dictionary stays empty.
            this.AddControlInfoToProperties(props);

            return SDLayoutHelper.Variable(this.GetSDTVariableName(),
                    GetLabelPosition(),
                    this.Description,
                    this.Readonly,
                    this.Theme,
                    this.Visible,
                    this.InvisibleMode,
                    true,
                    this.GetInviteMessage(),
                    SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, this.FieldSpecifier),
                    props);
        }

        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            // Only the first child of type ControlInfoNode found by GetChildByType is consulted.
            ControlInfoNode cinode = base.GetChildByType<ControlInfoNode>();
            if (cinode != null)
                cinode.SetControlInfoProperties(props);
        }

        /// <summary>
        /// In InviteMessage layout the description is shown inside the field instead of as a label,
        /// so Description replaces the InviteMessage property.
        /// </summary>
        private string GetInviteMessage()
        {
            if (this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
                return this.Description;
            else
                return this.InviteMessage;
        }


        /// <summary>
        /// Converts the designer's DescriptionLayout into the helper's label position.
        /// InviteMessage maps to None because the description is already used as the invite message
        /// rather than as a label.
        /// </summary>
        private LabelPositionEnum GetLabelPosition()
        {
            switch (this.DescriptionLayout)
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
                // Any DescriptionLayout value not listed above stops layout generation with an
                // SDPanelDesignerException naming the value and this node.
                default:
                    throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
            }
        }

        /// <summary>
        /// Requires an enclosing node that defines the SDT; the variable name is then derived
        /// recursively from that node. Without such a node an exception naming Field is thrown,
        /// which aborts GetLayout.
        /// </summary>
        public string GetSDTVariableName()
        {
            BaseDesignerNode sdtDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);
            if (sdtDefinerNode == null)
                throw new SDPanelDesignerException(String.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, this.Field));
            return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefinerNode);
        }
        #endregion

        public override int GetHelpPageId()
        {
            // Variable de SDT
            return 20310;
        }
    }
}
