/*
 * Defines a panel designer node that shows one field of an SDT variable. Its settings are kept in
 * a property bag. Defaults are derived from the enclosing AttributesNode, from the SDT reference
 * that SDTHandlingHelper finds for the node, and from that SDT's item description. At generation
 * time, GetLayout maps DescriptionLayout to a label position and an invite message. It then passes
 * these, with the variable name taken from the defining node and the resolved field specifier, to
 * SDLayoutHelper.Variable to build the layout string.
 */
using System;
using System.Xml;
using System.ComponentModel;

using Jalnora.Common.Properties;

using Jalnora.Udm.Framework;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Core.UI;

using Jalnora.Architecture.UI.Framework.Collections;
using Jalnora.Architecture.UI.Framework.Documentation;

using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Wizards;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef(
		prefix: "Variable",
		control: ControlType_Enum.Auto,
		area: ControlVisibilityType_Enum.SDPanel,
		defaultName: "SDTVar_{InternalName}",
		captionLabelDefinedInDefinition: true)]
	[NodeDefinition(
		name: "SDTVariable",
		isContainer: false,
		imageResource: "LanviRa.Resources.Icons, SDT",
		imageType: typeof(Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName")]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
	{
		#region Properties

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when there is no SDT, the SDT has no name in the
				// model, or there is no field specifier. Otherwise it joins them: an SDT named
				// "Customer" with specifier "Address.City" gives "Customer.Address.City".
				if (SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)))
					return base.InternalCaption;
				else if (string.IsNullOrEmpty(FieldSpecifier))
					return base.InternalCaption;
				else
					return string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[ReadOnly(true)]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference SDT
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("SDT");
			}
			set
			{
				SetPropertyValue("SDT", value);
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
				SetPropertyValue("Field", value);
			}
		}

		/// <summary>
		/// Read-only, and its default is resolved from Field, so changing Field re-derives it
		/// through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		public string FieldSpecifier
		{
			get
			{
				return GetPropertyValue<string>("FieldSpecifier");
			}
			set
			{
				SetPropertyValue("FieldSpecifier", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get
			{
				return GetPropertyValue<string>("Description");
			}
			set
			{
				SetPropertyValue("Description", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get
			{
				return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout");
			}
			set
			{
				SetPropertyValue("DescriptionLayout", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return GetPropertyValue<bool>("Visible");
			}
			set
			{
				SetPropertyValue("Visible", value);
			}
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get
			{
				return GetPropertyValue<bool>("NoSkip");
			}
			set
			{
				SetPropertyValue("NoSkip", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Readonly
		{
			get
			{
				return GetPropertyValue<bool>("Readonly");
			}
			set
			{
				SetPropertyValue("Readonly", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		public string InviteMessage
		{
			get
			{
				return GetPropertyValue<string>("InviteMessage");
			}
			set
			{
				SetPropertyValue("InviteMessage", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseClassType(BaseClassTypesEnum.Theme)]
		[Description("Class")]
		public ClassType Theme
		{
			get
			{
				return GetClassType(this, "Theme");
			}
			set
			{
				SetPropertyValue("Theme", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get
			{
				return GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			set
			{
				SetPropertyValue("InvisibleMode", value);
			}
		}

		#endregion


		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// When the description is used as the invite message, GetInviteMessage ignores this
			// property, so it is hidden from the grid. Every other property stays visible.
			if (propertyName == "InviteMessage" && DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return false;

			return true;
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Returns true only when a usable default was produced. Cases that break fall through
			// to the final null check, while the other cases return directly.
			switch (propertyName)
			{
				case "DescriptionLayout":
					// Stays null when the node has no AttributesNode ancestor, so the method
					// reports no default.
					value = null;
					AttributesNode attNode = GetParent<AttributesNode>();
					if (attNode != null)
						value = attNode.DescriptionsLayout;
					break;
				case "SDT":
					string fieldName = string.Empty;
					KBObjectReference sdtReference = null;
					// Only the reference is used here; the field name output is discarded.
					SDTHandlingHelper.GetSDTReference(this, out sdtReference, out fieldName);
					value = sdtReference;
					break;
				case "Enabled":
					value = true;
					// Enabled always defaults to true, even though this class declares no Enabled
					// property.
					return true;
				case "FieldSpecifier":
					fieldName = string.Empty;
					sdtReference = null;
					SDTHandlingHelper.GetSDTReference(this, out sdtReference, out fieldName);
					// The helper's field name is used as a prefix. For example, a helper field
					// name of "Lines" with Field "Amount" gives "Lines.Amount", while an empty
					// helper name gives just "Amount".
					if (!string.IsNullOrEmpty(fieldName))
						value = fieldName + "." + properties.GetPropertyValue<string>("Field");
					else
						value = properties.GetPropertyValue<string>("Field");
					break;
				case "Description":
					value = "";
					// Reads SDT and FieldSpecifier from the passed bag rather than from this node,
					// so the default follows values that are still being edited.
					SDT sdtNode = (SDT)SDTHandlingHelper.GetSDTFromReference(this.FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
					if (sdtNode != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						try
						{
							SDTItem field = (SDTItem)SDTHandlingHelper.GetSDTItem(sdtNode, properties.GetPropertyValue<string>("FieldSpecifier"));

							if (field != null)
								value = field.Description;
						}
						catch (System.Exception)
						{
							// Any failure while looking up the item yields no default instead of
							// propagating.
							value = null;
							return false;
						}
					}
					// An empty description counts as having no default, just like a missing field.
					return !string.IsNullOrEmpty((string)value);
				default:
					value = null;
					return false;
			}
			return value != null;
		}

		#region Generator

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The label is always marked visible and no extra parameters are passed. The field
			// specifier is re-resolved by the helper against the model and the SDT rather than
			// passed raw.
			return SDLayoutHelper.Variable(
				GetSDTVariableName(),
				GetLabelPosition(),
				Description,
				Readonly,
				Theme,
				Visible,
				InvisibleMode,
				labelVisible: true,
				inviteMessage: GetInviteMessage(),
				fieldSpecifier: SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier),
				parameters: null);
		}

		private string GetInviteMessage()
		{
			// In this layout, the description is shown as the invite text. GetLabelPosition
			// returns None at the same time, so the text is not also shown as a label.
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return Description;

			return InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// InviteMessage and None both map to no label, and each remaining known layout maps to
			// the label position of the same name.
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
					// Any layout value not listed above stops generation with an error that names
					// the layout value and the node.
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
			}
		}

		public string GetSDTVariableName()
		{
			// Generation cannot proceed without a node that defines the SDT variable, and the
			// error message reports the Field value. When such a node is found, the name is built
			// recursively from it.
			BaseDesignerNode node = SDTHandlingHelper.GetSDTDefinerNode(this);

			if (node == null)
				throw new SDPanelDesignerException(string.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, Field));

			return SDTHandlingHelper.GetSDTVariableName_recursive(node);
		}

		#endregion

		public override int GetHelpPageId()
		{
			// The help page id is a constant and does not depend on the node's state.
			int helpId = 20310;

			return helpId;
		}
	}
}
