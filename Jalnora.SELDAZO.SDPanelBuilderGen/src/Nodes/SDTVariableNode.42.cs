/*
 * Describes a designer node that places one field of a structured data type variable on a panel
 * layout. Each property is read from and written to the node's property bag by name. Values not
 * set explicitly are supplied through GetDefaultValue: SDT and FieldSpecifier come from
 * SDTHandlingHelper.GetSDTReference, Description comes from the matching SDT item, and
 * DescriptionLayout comes from an enclosing AttributesNode. GetLayout reads the resolved
 * properties and turns DescriptionLayout into a label position and invite text. It then resolves
 * the variable name from the node that defines the SDT and passes everything to
 * SDLayoutHelper.Variable to build the layout string.
 */
using System;
using System.ComponentModel;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using ControlType = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum;
using ControlVisibilityType = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Variable", ControlType.SDVariable, ControlVisibilityType.SDAuto, "SDTVar_{InternalName}", true), NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription="Name", CaptionProperties="InternalName")]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
	{
		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when the SDT reference, its name in the model, or
				// FieldSpecifier is missing. For example, an SDT named "Customer" with
				// FieldSpecifier "Address.City" shows "Customer.Address.City".
				return SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier) ? base.InternalCaption : string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
			}
		}

		/// <summary>
		/// The value is a reference to an SDT object and is read-only in the grid. Its default is
		/// supplied by the "SDT" branch of GetDefaultValue.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[ReadOnly(true)]
		public KBObjectReference SDT
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("SDT");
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
				return GetPropertyValue<string>("Field");
			}
			set
			{
				this.SetPropertyValue("Field", value);
			}
		}

		/// <summary>
		/// The default is built in GetDefaultValue by prefixing Field with the path text from
		/// GetSDTReference. Text "Items" and Field "Price" give "Items.Price"; with empty text the
		/// default is just Field.
		/// </summary>
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[NodePropertyDefinition(NotNull = true)]
		public string FieldSpecifier
		{
			get
			{
				return GetPropertyValue<string>("FieldSpecifier");
			}
			set
			{
				this.SetPropertyValue("FieldSpecifier", value);
			}
		}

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
				this.SetPropertyValue("Description", value);
			}
		}

		[BaseDesignerNodeDefaultValueResolver((string)null)]
		[Category("Form")]
		[NodePropertyDefinition]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get
			{
				return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout");
			}
			set
			{
				this.SetPropertyValue("DescriptionLayout", value);
			}
		}

		[Category("Form"), DefaultValue(true), NodePropertyDefinition]
		public bool Visible
		{
			get
			{
				return GetPropertyValue<bool>("Visible");
			}
			set
			{
				this.SetPropertyValue("Visible", value);
			}
		}

		[NodePropertyDefinition, DefaultValue(false), Category("Form")]
		public bool NoSkip
		{
			get
			{
				return GetPropertyValue<bool>("NoSkip");
			}
			set
			{
				this.SetPropertyValue("NoSkip", value);
			}
		}

		[Category("Form"), DefaultValue(true), NodePropertyDefinition]
		public bool Readonly
		{
			get
			{
				return GetPropertyValue<bool>("Readonly");
			}
			set
			{
				this.SetPropertyValue("Readonly", value);
			}
		}

		/// <summary>
		/// Hidden by IsVisibleProperty whenever DescriptionLayout is InviteMessage, because
		/// Description then serves as the invite text.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[Category("Form")]
		[DefaultValue("")]
		[NodePropertyDefinition]
		public string InviteMessage
		{
			get
			{
				return GetPropertyValue<string>("InviteMessage");
			}
			set
			{
				this.SetPropertyValue("InviteMessage", value);
			}
		}

		[NodePropertyDefinition, BaseClassType(BaseClassTypesEnum.GridTheme), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		[Description("Class")]
		public ClassType Theme
		{
			get
			{
				return BaseDesignerNode.GetClassType(this, "Theme");
			}
			set
			{
				this.SetPropertyValue("Theme", value);
			}
		}

		[DefaultValue(InvisibleModeEnum.KeepSpace), NodePropertyDefinition, Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get
			{
				return GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			set
			{
				this.SetPropertyValue("InvisibleMode", value);
			}
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only InviteMessage is ever hidden; every other property name reports visible.
			return !(propertyName == "InviteMessage") || DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			KBObjectReference kBObjectReference;
			string text;
			// "Enabled" is not declared on this node but still gets a default of true.
			if (propertyName == "Enabled")
			{
				value = true;
				return true;
			}
			if (propertyName == "Description")
			{
				value = "";
				// Reads SDT and FieldSpecifier from the supplied bag rather than this node's
				// getters, so the lookup uses the values being resolved.
				Jalnora.Genexus.Common.Objects.SDT sDT = (Jalnora.Genexus.Common.Objects.SDT)SDTHandlingHelper.GetSDTFromReference(FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
				if (sDT != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
				{
					// A failing item lookup is reported as "no default" with a null value instead
					// of propagating the exception.
					try
					{
						SDTItem sDTItem = (SDTItem)SDTHandlingHelper.GetSDTItem(sDT, properties.GetPropertyValue<string>("FieldSpecifier"));
						if (sDTItem != null)
						{
							value = sDTItem.Description;
						}
					}
					catch (System.Exception)
					{
						value = null;
						return false;
					}
				}
				// An item with an empty description, or no matching item, counts as no default.
				return !string.IsNullOrEmpty((string)value);
			}
			if (propertyName == "SDT")
			{
				// Only the reference out value is used here; the path text is discarded.
				SDTHandlingHelper.GetSDTReference(this, out kBObjectReference, out text);
				value = kBObjectReference;
				return value != null;
			}
			if (propertyName == "FieldSpecifier")
			{
				SDTHandlingHelper.GetSDTReference(this, out kBObjectReference, out text);
				if (!string.IsNullOrEmpty(text))
				{
					value = text + "." + properties.GetPropertyValue<string>("Field");
				}
				else
				{
					value = properties.GetPropertyValue<string>("Field");
				}
				return value != null;
			}
			if (propertyName == "DescriptionLayout")
			{
				value = null;
				// DescriptionLayout gets a default only when an AttributesNode parent exists;
				// otherwise the method returns false.
				AttributesNode parent = base.GetParent<AttributesNode>();
				if (parent != null)
				{
					value = parent.DescriptionsLayout;
				}
				return value != null;
			}
			// Any other property name has no default from this node.
			value = null;
			return false;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			return SDLayoutHelper.Variable(GetSDTVariableName(), GetLabelPosition(), Description, Readonly, Theme, Visible, InvisibleMode, true, GetInviteMessage(), SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier), null);
		}

		private string GetInviteMessage()
		{
			// Under the InviteMessage layout the Description becomes the invite text; any other
			// layout uses the separately entered InviteMessage.
			if (DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
			{
				return InviteMessage;
			}
			return Description;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// Both None and InviteMessage show no label, since in the InviteMessage case the
			// description already appears as invite text.
			switch (DescriptionLayout)
			{
			case DescriptionLayoutEnum.None:
			case DescriptionLayoutEnum.InviteMessage:
				return LabelPositionEnum.None;
			case DescriptionLayoutEnum.Top:
				return LabelPositionEnum.Top;
			case DescriptionLayoutEnum.Bottom:
				return LabelPositionEnum.Bottom;
			case DescriptionLayoutEnum.Left:
				return LabelPositionEnum.Left;
			case DescriptionLayoutEnum.Right:
				return LabelPositionEnum.Right;
			case DescriptionLayoutEnum.PlatformDefault:
				return LabelPositionEnum.PlatformDefault;
			// Any layout value not listed throws SDPanelDesignerException naming the value and
			// this node's InternalName.
			default:
				throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, base.InternalName));
			}
		}

		public string GetSDTVariableName()
		{
			BaseDesignerNode sDTDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);
			// The node must sit under an SDT-defining node; otherwise layout generation fails with
			// an error that names Field.
			if (sDTDefinerNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, Field));
			}
			return SDTHandlingHelper.GetSDTVariableName_recursive(sDTDefinerNode);
		}

		public override int GetHelpPageId()
		{
			return 20310;
		}
	}
}
