/*
 * Represents one field of an SDT-typed variable as a designer node and turns it into panel layout
 * markup. Every property is kept through GetPropertyValue and SetPropertyValue. GetDefaultValue
 * fills in unset properties by name, using the supplied property bag, the SDT reference found from
 * this node's position, and the parent AttributesNode. GetLayout builds the output from several
 * parts: the variable name comes from the owning SDT definer node, the label position is mapped
 * from DescriptionLayout, and the invite message is chosen between Description and InviteMessage.
 */
using System;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System.ComponentModel;
using System.Xml;
using Icons = LanviRa.Resources.Icons;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("Variable", ControlType_Enum.DataField, ControlVisibilityType_Enum.Label, "SDTVar_{InternalName}", true)]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
	{
		public override string InternalCaption
		{
			get
			{
				// The caption is qualified only when the SDT name and FieldSpecifier are both
				// non-empty: SDT name "Order" with FieldSpecifier "Total" gives "Order.Total".
				// Otherwise the base caption is used.
				if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
					return $@"{SDT.GetName(FormDesignerPart.Model)}.{FieldSpecifier}";
				else
					return base.InternalCaption;
			}
		}

		/// <summary>
		/// The value is read-only in the grid and comes from the "SDT" branch of GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = true)]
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
		/// The default is derived from Field in the "FieldSpecifier" branch of GetDefaultValue, so
		/// this property follows Field unless it is set explicitly.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[NodePropertyDefinition(NotNull = true)]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		/// <summary>
		/// The default is the SDT item's own description, looked up in the "Description" branch of
		/// GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// The default is taken from the parent AttributesNode in GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(null as string)]
		[Category("Form")]
		[NodePropertyDefinition]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Form")]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Form")]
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
		/// Visibility is decided by IsVisibleProperty, which depends on DescriptionLayout.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Form")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}
		
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Description("Class")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.CustomLayout)]
		public ClassType Theme
		{
			// Read through GetClassType rather than GetPropertyValue, unlike the other properties.
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only InviteMessage is ever hidden, and only when DescriptionLayout is InviteMessage,
			// because then GetInviteMessage uses Description instead. Every other property stays
			// visible.
			return (!string.Equals(propertyName, "InviteMessage") || !(DescriptionLayout == DescriptionLayoutEnum.InviteMessage));
		}

		/// <summary>
		/// Returns true only when a usable default was produced. The Description and FieldSpecifier
		/// branches read values from the supplied bag, not from this node's properties.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// "Enabled" always defaults to true.
			if (string.Equals(propertyName, "Enabled"))
			{
				value = true;
				return true;
			}
			else if (string.Equals(propertyName, "Description"))
			{
				// Starting from an empty string means a missing SDT or item leads to the false
				// return below.
				value = "";
				SDT fieldSDT = (SDT)SDTHandlingHelper.GetSDTFromReference(FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
				if (fieldSDT != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
				{
					try
					{
						SDTItem field = SDTHandlingHelper.GetSDTItem(fieldSDT, properties.GetPropertyValue<string>("FieldSpecifier"));
						if (field != null)
						{
							value = field.Description;
						}
					}
					catch (System.Exception)
					{
						value = null;
						return false;
					}
				}
				// A found item whose description is empty still counts as having no default.
				return !string.IsNullOrEmpty((string)value);
			}
			else if (string.Equals(propertyName, "SDT"))
			{
				SDTHandlingHelper.GetSDTReference(this, out KBObjectReference sdtReference, out string _);
				value = sdtReference;
				return value != null;
			}
			else if (string.Equals(propertyName, "FieldSpecifier"))
			{
				SDTHandlingHelper.GetSDTReference(this, out KBObjectReference _, out string sdtName);
				// With SDT name "Order" and Field "Total" this gives "Order.Total". Without an SDT
				// name, Field is used as it is, and a null Field gives no default.
				if (!string.IsNullOrEmpty(sdtName))
					value = sdtName + "." + properties.GetPropertyValue<string>("Field");
				else
					value = properties.GetPropertyValue<string>("Field");
				return value != null;
			}
			else if (string.Equals(propertyName, "DescriptionLayout"))
			{
				value = null;
				// Without an AttributesNode ancestor, DescriptionLayout has no default.
				AttributesNode attributesNode = GetParent<AttributesNode>();
				if (attributesNode != null)
				{
					value = attributesNode.DescriptionsLayout;
				}
				return value != null;
			}

			// Any other property name gets no default.
			value = null;
			return false;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Layout output depends on GetSDTVariableName, which throws when there is no SDT
			// definer ancestor, and on GetLabelPosition, which throws for an unmapped
			// DescriptionLayout.
			var result = SDLayoutHelper.Variable(GetSDTVariableName(), GetLabelPosition(), Description,
				Readonly, Theme, Visible, InvisibleMode, true, GetInviteMessage(), SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier), null);
			return result;
		}

		private string GetInviteMessage()
		{
			// In InviteMessage layout the Description text becomes the invite message; otherwise
			// the InviteMessage property is used.
			return DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? Description : InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			switch (DescriptionLayout)
			{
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
				// No label is shown here because the description is already passed as the invite
				// message.
				case DescriptionLayoutEnum.InviteMessage:
					return LabelPositionEnum.None;
				default:
					// Reports the unsupported layout value together with this node's InternalName.
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
			}
		}

		public string GetSDTVariableName()
		{
			// The node must have an owning SDT definer node; the name is built recursively from
			// it.
			var ownerSDTDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (ownerSDTDefinerNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, Field));
			}
			return SDTHandlingHelper.GetSDTVariableName_recursive(ownerSDTDefinerNode);
		}
		
		public override int GetHelpPageId()
		{
			return 20310;
		}
	}
}
