/*
 * Represents one field of a structured data type (SDT) variable as a node on a panel designer
 * form. Its settings live in a property bag, and GetDefaultValue supplies defaults for the SDT,
 * FieldSpecifier, Description, DescriptionLayout and Enabled properties. The SDT reference and the
 * variable name come from the node that defines the SDT, which SDTHandlingHelper locates.
 * FieldSpecifier is then built from that variable name plus Field, and Description is looked up
 * from the SDT item that FieldSpecifier names. GetLayout turns the resolved values into layout
 * output, and DescriptionLayout decides both the label position and which text becomes the invite
 * message.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using Artech.Architecture.Common.Definitions;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Interop;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Services;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Collections;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayout;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Variable", ControlType_Enum.SDTVariable, ControlVisibilityType_Enum.NoVisible, "SDTVar_{InternalName}", true)]
	[NodeDefinition ("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false,
			 InternalNameDescription = "Name",
			 CaptionProperties = "InternalName")]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
	{
		
        /// <summary>
        /// Shows "SDTName.FieldSpecifier" only when the SDT reference resolves to a non-empty name
        /// and FieldSpecifier is set. For example, SDT "Customer" with FieldSpecifier "Var.Name"
        /// gives "Customer.Var.Name". Otherwise the base caption is used.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (SDT == null || String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)))
                {
                    return base.InternalCaption;
                }
                else
                {
                    if (String.IsNullOrEmpty(FieldSpecifier))
                        return base.InternalCaption;
                    return string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
                }
            }
        }
		/// <summary>
		/// Read-only in the property grid, and its default comes from the "SDT" branch of
		/// GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull=true)]
		[ReadOnly(true)]
		[KBObjectReferenceSettings(typeof(SDT))]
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
		/// Its default is computed from Field and the definer's variable name in GetDefaultValue,
		/// so a change to Field affects it.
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
		/// Its default is the description of the SDT item that FieldSpecifier points to.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description { 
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
		[DefaultValue(true)]
		[Category("Form")]
		[NodePropertyDefinition]
		public bool Visible { 
			get { return GetPropertyValue<bool>("Visible"); } 
			set { SetPropertyValue("Visible", value); }
		}
		
		[DefaultValue(false)]
		[Category("Form")]
		[NodePropertyDefinition]
		public bool NoSkip {
			get { return GetPropertyValue<bool>("NoSkip"); } 
			set { SetPropertyValue("NoSkip", value); }
		}
		
		[DefaultValue(true)]
		[Category("Form")]
		[NodePropertyDefinition]
		public bool Readonly { 
			get { return GetPropertyValue<bool>("Readonly"); } 
			set { SetPropertyValue("Readonly", value); }
		}

		/// <summary>
		/// IsVisibleProperty hides this property when DescriptionLayout is InviteMessage, because
		/// GetInviteMessage then uses Description instead.
		/// </summary>
		[DefaultValue("")]
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		public string InviteMessage {
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}
		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.SDPanel)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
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
			// Only InviteMessage can be hidden, and only under the InviteMessage layout. Every
			// other property stays visible.
			if (propertyName == "InviteMessage" && DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return false;

			return true;
		}
		
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
			SDT sdt;
			string sdtVariableName;
			KBObjectReference structRef;
			// Returning true tells the caller that value holds a usable default, and false means
			// none was produced.
			if (propertyName == "Enabled")
			{
				value = true;
				return true;
			}
			else if (propertyName == "Description")
			{
				value = "";
				// Resolves the SDT from the reference stored in the supplied property bag, not
				// from this node's SDT property.
				sdt = (SDT)SDTHandlingHelper.GetSDTFromReference(((BaseDesignerNode)this).FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
				if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
				{
                    try
                    {
					    SDTItem sdtItem = SDTHandlingHelper.GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier")); 
					    if (sdtItem != null)
					    {
						    value = sdtItem.Description;
					    }
                    }
                    catch(System.Exception)
                    // Default value could fail when the node is not added yet to the form and therefore FieldSpecifier does not hold the property name
                    {
                        value = null;
                        return false;
                    }
				}
				// An empty or missing item description counts as no default.
				return !string.IsNullOrEmpty((string)value);
			}
			else if (propertyName == "SDT")
			{
				sdtVariableName = string.Empty;
				structRef = null;
				// Only the reference is used here, and the variable name output is discarded.
				SDTHandlingHelper.GetSDTReference(this, out structRef, out sdtVariableName);
				value = structRef;
			}
			else if (propertyName == "FieldSpecifier")
			{
				sdtVariableName = string.Empty;
				structRef = null;
				SDTHandlingHelper.GetSDTReference(this, out structRef, out sdtVariableName);
				// With variable "Var" and Field "Name" this gives "Var.Name". Without a variable
				// name it is just "Name".
				if (!string.IsNullOrEmpty(sdtVariableName))
				{
					value = sdtVariableName + "." + properties.GetPropertyValue<string>("Field");
				}
				else
				{
					value = properties.GetPropertyValue<string>("Field");
				}
			}
			else if (propertyName == "DescriptionLayout")
			{
				value = null;
				// Inherits DescriptionsLayout from an AttributesNode parent. With no such parent,
				// value stays null and the method returns false.
				AttributesNode parent = base.GetParent<AttributesNode>();
                if (parent != null)
                {
                    value = parent.DescriptionsLayout;
                }
			}
			else
			{
				value = null;
				return false;
			}
			// The SDT, FieldSpecifier and DescriptionLayout branches succeed only when they
			// produced a non-null value.
			return value != null;
        }
	
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Can throw SDPanelDesignerException from GetSDTVariableName when no definer node is
			// found, or from GetLabelPosition when the layout is not supported. The field
			// specifier is resolved against the model, SDT and FieldSpecifier.
			return SDLayoutHelper.Variable(this.GetSDTVariableName(), GetLabelPosition(), Description, Readonly, Theme, Visible, InvisibleMode, true, GetInviteMessage(), SDTHandlingHelper.GetFieldSpecifier(((BaseDesignerNode)this).FormDesignerPart.Model, SDT, FieldSpecifier));
		}
		
		private string GetInviteMessage()
		{
			// Under the InviteMessage layout the Description text is shown as the invite message,
			// and GetLabelPosition suppresses the label.
			return (DescriptionLayout != DescriptionLayoutEnum.InviteMessage) ? InviteMessage : Description;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			switch (DescriptionLayout)
			{
			// InviteMessage and None both yield no label, because in the first case the
			// description already appears as the invite message.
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
				// Any DescriptionLayout value not listed above stops layout generation with an
				// error that names the node.
				throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
			}
		}

		public string GetSDTVariableName()
		{
			// The node must sit under a node that defines the SDT, otherwise an exception naming
			// Field is thrown.
			BaseDesignerNode SDTNode = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
			if( SDTNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, Field));
			}
			// The variable name is resolved recursively starting from the definer node.
			return (string)SDTHandlingHelper.GetSDTVariableName_recursive(SDTNode);
		}
		
		public override int GetHelpPageId() 
		{
			// Fixed help page identifier for this node type.
			return 20310;
		}
	}
}
