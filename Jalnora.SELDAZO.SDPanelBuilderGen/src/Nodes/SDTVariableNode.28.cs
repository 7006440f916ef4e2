/*
 * Binds a panel variable to one field of a structured data type and turns it into layout markup.
 * Each property is kept in the node's property bag through GetPropertyValue and SetPropertyValue.
 * GetDefaultValue computes defaults for several of them from the SDT reference, the field path and
 * the nearest AttributesNode ancestor. GetLayout reads the settings, maps the description layout
 * to a label position and resolves the variable name through the ancestor node that defines the
 * SDT. It throws an SDPanelDesignerException when that node or a supported layout is missing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using GxSD = Artech.Genexus.Common.Objects.SDT;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("Variable", ControlType_Enum.Combo, ControlVisibilityType_Enum.WhenMainDefinition, "SDTVar_{InternalName}", true)]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
	{
		/// <summary>
		/// Falls back to the base caption until the SDT has a name and FieldSpecifier is non-empty.
		/// For example, an SDT named Customer with FieldSpecifier "Address.City" shows
		/// "Customer.Address.City".
		/// </summary>
		public override string InternalCaption => SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier)
				? base.InternalCaption
				: string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);

		[NodePropertyDefinition(NotNull = true), ReadOnly(true)]
		[KBObjectReferenceSettings(typeof(GxSD))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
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
		/// GetDefaultValue builds this path from Field, prefixed by the field name that
		/// SDTHandlingHelper.GetSDTReference returns for this node.
		/// </summary>
		[NodePropertyDefinition(NotNull = true), ReadOnly(true)]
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
		[BaseDesignerNodeDefaultValueResolver]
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

		/// <summary>
		/// IsVisibleProperty hides this property when DescriptionLayout is InviteMessage, because
		/// GetInviteMessage then uses Description instead.
		/// </summary>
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
		[BaseClassType(BaseClassTypesEnum.Web)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Description("Class")]
		public ClassType Theme
		{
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
			// Only InviteMessage can be hidden, and only under the InviteMessage layout; every
			// other property name reports visible.
			return propertyName != "InviteMessage" || DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Enabled is not declared on this class, but a default of true is still supplied for
			// it.
			if (propertyName == "Enabled")
			{
				value = true;
				return true;
			}

			// Reads SDT and FieldSpecifier from the supplied bag rather than from this node's own
			// properties. The default is the matching SDT item's description.
			if (propertyName == "Description")
			{
				value = string.Empty;

				GxSD sdt = SDTHandlingHelper.GetSDTFromReference(FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));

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
					catch (System.Exception)
					{
						// A failed item lookup means there is no default, so the exception does
						// not propagate.
						value = null;
						return false;
					}
				}

				// An empty description, including the case where no SDT or item is found, counts
				// as no default.
				return !string.IsNullOrEmpty((string)value);
			}

			if (propertyName == "SDT")
			{
				// The field name output is not needed here; a null reference makes the method
				// return false.
				SDTHandlingHelper.GetSDTReference(this, out KBObjectReference sdtReference, out string fieldName);
				value = sdtReference;
			}
			else if (propertyName == "FieldSpecifier")
			{
				SDTHandlingHelper.GetSDTReference(this, out KBObjectReference sdtReference, out string fieldName);
				// With an enclosing field name "Items" and Field "Price", the result is
				// "Items.Price". With no enclosing name, the result is just "Price".
				value = string.IsNullOrEmpty(fieldName) ? properties.GetPropertyValue<string>("Field") :
					string.Concat(fieldName, ".", properties.GetPropertyValue<string>("Field"));
			}
			else if (propertyName == "DescriptionLayout")
			{
				// The layout is inherited from the nearest AttributesNode ancestor. Without one,
				// no default is reported.
				AttributesNode attributesNode = this.GetParent<AttributesNode>();
				if (attributesNode != null)
				{
					value = attributesNode.DescriptionsLayout;
					return value != null;
				}

				value = null;
			}
			else
			{
				value = null;
				return false;
			}

			return value != null;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The layout size and root node are not used. The call can throw from
			// GetSDTVariableName or GetLabelPosition.
			return SDLayoutHelper.Variable(GetSDTVariableName(), GetLabelPosition(), Description, Readonly, Theme,
				Visible, InvisibleMode, true, GetInviteMessage(), SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier), null);
		}

		private string GetInviteMessage()
		{
			// Under the InviteMessage layout, the description becomes the placeholder text.
			// GetLabelPosition hides the label in that case, so the text is not shown twice.
			return DescriptionLayout != DescriptionLayoutEnum.InviteMessage ? InviteMessage : Description;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// InviteMessage and None both hide the label. Every other supported value maps to the
			// label position of the same name.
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
					// Any enum value not listed above stops layout generation with a message that
					// names the layout and this node.
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
			}
		}

		public string GetSDTVariableName()
		{
			// The variable name comes from the ancestor node that defines the SDT, not from this
			// node.
			BaseDesignerNode sdtDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);

			if (sdtDefinerNode == null)
			{
				// Without such an ancestor no name can be built, so layout generation fails with
				// an error that names Field.
				throw new SDPanelDesignerException(string.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, Field));
			}

			// The helper builds the name starting from the definer node.
			return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefinerNode);
		}

		public override int GetHelpPageId()
		{
			// A fixed help page id for this node type.
			return 20310;
		}
	}
}
