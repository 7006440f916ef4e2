/*
 * Represents one field of an SDT-typed variable as a node in a panel designer, and turns its
 * settings into that variable's layout. Each property reads and writes a named entry through
 * GetPropertyValue and SetPropertyValue. GetDefaultValue fills defaults from the SDT reference,
 * the SDT item and the parent AttributesNode. GetLayout gathers the stored values, maps the
 * description layout to a label position, and passes everything to SDLayoutHelper.Variable.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.LanguageElements;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System;
using System.ComponentModel;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Variable", ControlType_Enum.SDT_Ctrl, ControlVisibilityType_Enum.Default, "SDTVar_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), CaptionProperties = "InternalName", InternalNameVisible = false, InternalNameDescription = "Name")]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
	{
		/// <summary>
		/// Falls back to the base caption if the SDT, its name or FieldSpecifier is missing.
		/// Otherwise it joins the SDT name and field specifier: SDT "Customer" with specifier
		/// "Address" gives "Customer.Address".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier))
					return base.InternalCaption;

				return string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
			}
		}

		[NodePropertyDefinition(NotNull=true)]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference SDT
		{
			// The string keys match the property names, and GetDefaultValue switches on those same
			// names, so a rename must update both places.
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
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
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.PanelTheme)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ClassType Theme
		{
			// The getter resolves the theme through GetClassType, but the setter stores it like
			// any other property.
			get { return ((ClassType)BaseDesignerNode.GetClassType(this, "Theme")); }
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

		/// <summary>
		/// Hides InviteMessage only while DescriptionLayout is InviteMessage, because Description
		/// then serves as the invite message. Every other property stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			return !(propertyName == "InviteMessage" && DescriptionLayout == DescriptionLayoutEnum.InviteMessage);
		}
	
		/// <summary>
		/// Returns true only when a usable default was found and put in value. "SDT" and
		/// "FieldSpecifier" are derived from the SDT reference located by SDTHandlingHelper.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			SDT sdt;
			string sdtName;
			KBObjectReference sdtRef;

			switch (propertyName)
			{
				case "SDT":
					SDTHandlingHelper.GetSDTReference(this, out sdtRef, out sdtName);
					value = sdtRef;
					// A null reference means no default, so the SDT property keeps no value.
					return value != null;
				case "FieldSpecifier":
					SDTHandlingHelper.GetSDTReference(this, out sdtRef, out sdtName);
					// Breaks out to the shared tail below, which builds the specifier from sdtName
					// and Field.
					break;
				case "Description":
					{
						value = "";
						// Reads SDT and FieldSpecifier from the property bag passed in, not from
						// this node's getters.
						sdt = SDTHandlingHelper.GetSDTFromReference(FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));

						if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
						{
							try
							{
								SDTItem sdtItem = SDTHandlingHelper.GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));

								if (sdtItem != null)
									value = sdtItem.Description;
							}
							catch (System.Exception)
							{
								value = null;
								return false;
							}
						}

						// An empty description, including a missing SDT or item, is not treated as
						// a default.
						return !string.IsNullOrEmpty((string)value);
					}
				case "DescriptionLayout":
					{
						// Inherits DescriptionsLayout from the nearest AttributesNode ancestor.
						// Without one there is no default.
						AttributesNode parent = GetParent<AttributesNode>();

						if (parent != null)
							value = parent.DescriptionsLayout;
						else
							value = null;

						return value != null;
					}
				// Always defaults "Enabled" to true.
				case "Enabled":
					value = true;
					return true;
				default:
					value = null;
					return false;
			}

			// Only the FieldSpecifier case reaches this code. With sdtName "Order" and Field
			// "Lines" the result is "Order.Lines". With no name it is just "Lines".
			if (!string.IsNullOrEmpty(sdtName))
			{
				value = sdtName + "." + properties.GetPropertyValue<string>("Field");
			}
			else
			{
				value = properties.GetPropertyValue<string>("Field");
			}

			return value != null;
		}

		/// <summary>
		/// GetSDTVariableName and GetLabelPosition can throw SDPanelDesignerException, which then
		/// ends layout generation.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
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
				SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, this.SDT, this.FieldSpecifier), 
				null);
		}

		private string GetInviteMessage()
		{
			// In InviteMessage layout the Description text is shown inside the field, and the
			// InviteMessage property is ignored.
			return DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? Description : InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// InviteMessage and None both give no label, because in InviteMessage mode the
			// description already appears in the field. Any value not listed throws, naming the
			// layout and this node.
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
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
			}
		}		

		public string GetSDTVariableName()
		{
			// The node must sit under a node that defines the SDT. The variable name is then
			// resolved recursively from that node.
			BaseDesignerNode sdtDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (sdtDefinerNode == null)
			{
				throw new SDPanelDesignerException(String.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, Field));
			}

			return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefinerNode);
		}
		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20310;
		}
	}
}
