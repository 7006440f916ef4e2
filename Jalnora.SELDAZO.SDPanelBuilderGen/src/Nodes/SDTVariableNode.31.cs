/*
 * Describes a designer node that binds a form control to one field of an SDT variable and turns it
 * into layout markup. Its property values live in the base node's property bag. GetDefaultValue
 * supplies defaults for SDT, FieldSpecifier, Description, DescriptionLayout and Enabled, finding
 * the SDT through SDTHandlingHelper. GetLayout reads the settled properties, maps
 * DescriptionLayout to a label position and an invite message, and passes everything to
 * SDLayoutHelper.Variable. Layout generation needs an ancestor that defines the SDT, otherwise
 * GetSDTVariableName throws.
 */
using System;
using System.ComponentModel;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using R = LanviRa.Resources;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), CaptionProperties = "InternalName", InternalNameVisible = false, InternalNameDescription = "Name")]
	[ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.VisibilityFormControl, "SDTVar_{InternalName}", true)]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
	{
		#region ISDPanelNode Miembros

		public override string InternalCaption
		{
			// The caption is "SdtName.FieldSpecifier" when SDT resolves to a non-empty name and
			// FieldSpecifier is non-empty. For example, "Order" and "Line" give "Order.Line". In
			// every other case the base caption is used.
			get { return SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier) ? base.InternalCaption : String.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier); }
		}
		#endregion

		#region Properties
		/// <summary>
		/// Read-only in the property grid. Its value comes from GetDefaultValue and is resolved
		/// again on parent change, as the resolver attribute names.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[ReadOnly(true)]
		public KBObjectReference SDT
		{
			get { return base.GetPropertyValue<KBObjectReference>("SDT"); }
			set { base.SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		public string Field
		{
			get { return base.GetPropertyValue<string>("Field"); }
			set { base.SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Defaulted from Field by GetDefaultValue, which puts the SDT name found for this node in
		/// front of it.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		public string FieldSpecifier
		{
			get { return base.GetPropertyValue<string>("FieldSpecifier"); }
			set { base.SetPropertyValue("FieldSpecifier", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return base.GetPropertyValue<string>("Description"); }
			set { base.SetPropertyValue("Description", value); }
		}

		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver((string)null)]
		[NodePropertyDefinition]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return base.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { base.SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Form")]
		public bool Visible
		{
			get { return base.GetPropertyValue<bool>("Visible"); }
			set { base.SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return base.GetPropertyValue<bool>("NoSkip"); }
			set { base.SetPropertyValue("NoSkip", value); }
		}
		
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Form")]
		public bool Readonly
		{
			get { return base.GetPropertyValue<bool>("Readonly"); }
			set { base.SetPropertyValue("Readonly", value); }
		}
	
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		[Category("Form")]
		public string InviteMessage
		{
			get { return base.GetPropertyValue<string>("InviteMessage"); }
			set { base.SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.StyleSheet)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { base.SetPropertyValue("Theme", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { base.SetPropertyValue("InvisibleMode", value); }
		}
		#endregion

		#region INodeIsVisibleProperty Miembros

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only InviteMessage is ever hidden, and only when DescriptionLayout is InviteMessage,
			// because GetInviteMessage then returns Description instead.
			return (propertyName != "InviteMessage" || DescriptionLayout != DescriptionLayoutEnum.InviteMessage);
		}

		#endregion
		#region INodeGetDefaultValue Members

		/// <summary>
		/// Returns true with a value when it can supply a default for the named property. It
		/// returns false when there is no default, which includes any property name not handled
		/// here.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Enabled")
			{
				value = true;
				return true;
			}
			else if (propertyName == "Description")
			{
				value = string.Empty;
				// Reads SDT and FieldSpecifier from the supplied property bag rather than from
				// this node's getters, so the default follows the values in that bag.
				SDT sdt = SDTHandlingHelper.GetSDTFromReference(FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT")) as SDT;
				if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
				{
					try
					{
						SDTItem item = SDTHandlingHelper.GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier")) as SDTItem;
						if (item != null)
						{
							value = item.Description;
						}
					}
					catch (System.Exception)
					{
						// Any exception during the item lookup discards the partial value and
						// reports that there is no default.
						value = null;
						return false;
					}
				}
				// A missing item or an empty item description yields false, so an empty string is
				// never offered as a default.
				return !string.IsNullOrEmpty((string)value);
			}
			else if (propertyName == "SDT")
			{
				KBObjectReference SDTRef;
				string SDTName;
				SDTHandlingHelper.GetSDTReference(this, out SDTRef, out SDTName);
				value = SDTRef;
				return value != null;
			}
			else if (propertyName == "FieldSpecifier")
			{
				KBObjectReference SDTRef;
				string SDTName;
				SDTHandlingHelper.GetSDTReference(this, out SDTRef, out SDTName);
				if (!string.IsNullOrEmpty(SDTName))
				{
					// With an SDT name of "Customer" and a Field of "Name", this gives
					// "Customer.Name". Without a name, the bare Field is used, and a null Field
					// then gives null and false.
					value = SDTName + "." + properties.GetPropertyValue<string>("Field");
				}
				else
				{
					value = properties.GetPropertyValue<string>("Field");
				}
				return value != null;
			}
			else if (propertyName == "DescriptionLayout")
			{
				// Inherits the DescriptionsLayout of the enclosing AttributesNode. With no such
				// ancestor, value stays null and false is returned.
				AttributesNode parent = GetParent<AttributesNode>();
				value = parent != null ? parent.DescriptionsLayout : value;
				return value != null;
			}
			return false;
		}
		#endregion

		#region ISDLayoutGenerator Members

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			string SDTVariableName = GetSDTVariableName();

			// The variable name comes from the definer ancestor, and the field specifier is
			// resolved against the model. The eighth argument is always true.
			string layoutResult = SDLayoutHelper.Variable(
				SDTVariableName,
				GetLabelPosition(),
				Description,
				Readonly,
				Theme,
				Visible,
				InvisibleMode,
				true,
				GetInviteMessage(),
				SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier));

			return layoutResult;
		}

		private string GetInviteMessage()
		{
			return (DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? Description : InviteMessage);
		}

		private LabelPositionEnum GetLabelPosition()
		{
			switch (this.DescriptionLayout)
			{
				// The invite message layout draws no label, since the description is shown as the
				// invite message.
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
					// Any DescriptionLayout value not listed here stops layout with an error
					// naming that value and this node's internal name.
					throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
			}
		}

		public string GetSDTVariableName()
		{
			// Looks up the ancestor that defines the SDT. A node with no such ancestor cannot
			// produce a layout and throws an error naming its Field.
			BaseDesignerNode definerNode = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);

			if (definerNode == null)
			{
				throw new SDPanelDesignerException(string.Format(R.Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, this.Field));
			}
			// The variable name is resolved recursively, starting from that definer node.
			return (string)SDTHandlingHelper.GetSDTVariableName_recursive(definerNode);
		}
		#endregion

		public override int GetHelpPageId()
		{
			// Returns a fixed help page identifier for this node type.
			return 20310;
		}

	}
}
