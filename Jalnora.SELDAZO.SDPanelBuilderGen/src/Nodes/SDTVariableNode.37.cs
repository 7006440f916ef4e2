/*
 * Describes one field of a structured data type (SDT) variable as a panel control and builds its
 * layout text. Properties are read and written by name through the base class's GetPropertyValue
 * and SetPropertyValue. GetDefaultValue supplies defaults for SDT, FieldSpecifier, Description,
 * DescriptionLayout and Enabled from the node's ancestors and the referenced SDT.
 * IsVisibleProperty hides InviteMessage when the description itself is used as the invite text.
 * GetLayout joins the resolved variable name, label position, invite message and field specifier
 * through SDLayoutHelper.Variable, and throws unless the node sits under a parent that defines the
 * SDT.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.ComponentModel;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Artech.Common.Properties;

// ReSharper disable once CheckNamespace
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Variable", controlType: ControlType_Enum.FormIndependentControl, controlVisibility: ControlVisibilityType_Enum.Variable, namePattern: "SDTVar_{InternalName}", addMeToForm: true)]
	[NodeDefinition(
		"SDTVariable",
		false,
		"LanviRa.Resources.Icons, SDT",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName"
	)]
	public class SDTVariableNode : ObjectDesigner.UDM.BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
	{
		public override string InternalCaption
		{
			get
			{
				// Uses "SdtName.FieldSpecifier" only when the SDT reference is set, its name in
				// the model is non-empty and FieldSpecifier is non-empty; otherwise the base
				// caption is used.
				if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
					return $"{SDT.GetName(FormDesignerPart.Model)}.{FieldSpecifier}";
				return base.InternalCaption;
			}
		}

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

		[NodePropertyDefinition(NotNull = true)]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver(nameof(Field))]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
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

		[Category("Form")]
		[NodePropertyDefinition]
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

		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		[Category("Form")]
		[NodePropertyDefinition]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseClassType(BaseClassTypesEnum.Control)]
		[Description("Class")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public ObjectDesigner.Types.ClassType Theme
		{
			// Read through GetClassType rather than GetPropertyValue, and cast to ClassType.
			get { return (ObjectDesigner.Types.ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only InviteMessage is ever hidden, and only under the InviteMessage layout, because
			// GetInviteMessage then uses Description instead.
			return !(propertyName == nameof(InviteMessage) && DescriptionLayout == DescriptionLayoutEnum.InviteMessage);
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Shared by the FieldSpecifier and SDT cases, which both ask the helper for the
			// enclosing SDT reference and name.
			KBObjectReference sdtReference;
			string sdtName;

			switch (propertyName)
			{
				// Takes the layout from the nearest AttributesNode ancestor; with no such ancestor
				// the value stays null and the method returns false.
				case nameof(DescriptionLayout):
					value = null;
					var attributesNode = GetParent<AttributesNode>();
					if (attributesNode != null)
						value = attributesNode.DescriptionsLayout;

					break;

				case nameof(Description):
					value = "";
					// Reads SDT and FieldSpecifier from the supplied property bag, not from this
					// node's own values.
					var sdt = SDTHandlingHelper.GetSDTFromReference(FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>(nameof(SDT)));
					if (sdt != null && properties.GetPropertyValue<string>(nameof(FieldSpecifier)) != null)
					{
						try
						{
							var item = SDTHandlingHelper.GetSDTItem(sdt, properties.GetPropertyValue<string>(nameof(FieldSpecifier)));
							if (item != null)
								value = item.Description;
						}
						catch (System.Exception)
						{
							// A failed item lookup gives no default instead of passing the
							// exception on.
							value = null;
							return false;
						}
					}
					// A missing item, or an empty description, leaves "" and returns false.
					return !string.IsNullOrEmpty((string)value);

				// InviteMessage and Field have no computed default.
				case nameof(InviteMessage):
					value = null;
					break;

				case nameof(Field):
					value = null;
					break;

				case nameof(FieldSpecifier):
					SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtName);
					// With SDT name "Order" and Field "Total" this gives "Order.Total"; with no
					// name it gives "Total". If Field is null but a name exists, the result is
					// "Order.", which is non-null and so counts as a default.
					if (!string.IsNullOrEmpty(sdtName))
						value = sdtName + "." + properties.GetPropertyValue<string>(nameof(Field));
					else
						value = properties.GetPropertyValue<string>(nameof(Field));

					break;

				case nameof(SDT):
					SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtName);
					value = sdtReference;

					break;
				case nameof(Enabled):
					value = true;
					break;
				default:
					value = null;
					return false;
			}

			// True whenever the chosen case produced a non-null value.
			return value != null;
		}

		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			// Ignores both parameters. Exceptions from GetLabelPosition and GetSDTVariableName
			// pass to the caller.
			return
				SDLayoutHelper.Variable(GetSDTVariableName(), GetLabelPosition(), Description,
					Readonly, Theme, Visible, InvisibleMode, true, GetInviteMessage(), SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier));
		}

		private string GetInviteMessage()
		{
			// Under the InviteMessage layout the description is shown as the invite text, and
			// GetLabelPosition suppresses the label.
			return DescriptionLayout != DescriptionLayoutEnum.InviteMessage ? InviteMessage : Description;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// Maps one to one, except that InviteMessage and None both become None. Any other
			// value throws, naming the layout and InternalName.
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
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
			}
		}


		public string GetSDTVariableName()
		{
			// Requires an ancestor that defines the SDT; without one, the exception message
			// includes Field.
			var parentNode = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (parentNode == null)
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, Field));
			return SDTHandlingHelper.GetSDTVariableName_recursive(parentNode);
		}

		public override int GetHelpPageId()
		{
			// Fixed help page identifier for this node type.
			return 20310;
		}

	}
}
