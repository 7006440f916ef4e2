/*
 * A panel-designer node for one field of an SDT-typed variable. It stores the SDT reference, the
 * field name and the full field path as node properties, and GetDefaultValue fills in Description,
 * SDT, FieldSpecifier and DescriptionLayout from the SDT definition and the node's ancestors.
 * Validation checks that the SDT actually has an item at the field path. GetLayout combines the
 * variable name, the label position, the invite message and any ControlInfoNode settings into a
 * single call to SDLayoutHelper.Variable.
 */
using System;
using System.ComponentModel;
using System.Xml;
using Artech.Architecture.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Verticals;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "InternalName:Field")]
	[ControlDef("Variable", ControlType_Enum.VisibleControl, ControlVisibilityType_Enum.GridAndAttributes, "SDTVar_{InternalName}", true)]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
	{
		#region [ATTRIBUTES & OVERRIDES]
		/// <summary>
		/// When a field path is set and the SDT name resolves, the caption is the SDT name joined
		/// to the path. For example, SDT "Customer" with FieldSpecifier "Address.City" gives
		/// "Customer.Address.City". In every other case the base caption is used.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.FieldSpecifier))
					return base.InternalCaption;
				else if (!string.IsNullOrEmpty(this.SDT?.GetName(FormDesignerPart.Model)))
					return string.Format("{0}.{1}", this.SDT?.GetName(FormDesignerPart.Model), this.FieldSpecifier);
				else
					return base.InternalCaption;
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]
		[ReadOnly(true)]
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
		/// Dotted path of the field inside the SDT, defaulted in GetDefaultValue from the helper's
		/// field prefix plus Field.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return this.GetPropertyValue<string>("FieldSpecifier"); }
			set { this.SetPropertyValue("FieldSpecifier", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return this.GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return this.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { this.SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return this.GetPropertyValue<bool>("Visible"); }
			set { this.SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return this.GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Readonly
		{
			get { return this.GetPropertyValue<bool>("Readonly"); }
			set { this.SetPropertyValue("Readonly", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		public string InviteMessage
		{
			get { return this.GetPropertyValue<string>("InviteMessage"); }
			set { this.SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition()]
		[Description("Class")]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.Theme)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { this.SetPropertyValue("Theme", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { this.SetPropertyValue("InvisibleMode", value); }
		}
		#endregion

		/// <summary>
		/// InviteMessage is hidden when DescriptionLayout is InviteMessage, because
		/// GetInviteMessage then uses Description in its place. Every other property is always
		/// visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "InviteMessage")
			{
				return this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}
			return true;
		}

		/// <summary>
		/// Returns true only when it produced a usable default in value. Any property name not
		/// handled below gets null and false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Description")
			{
				value = "";
				// Description reads SDT and FieldSpecifier from the supplied property bag, not
				// from this node's own getters.
				SDT sdtRef = (SDT)SDTHandlingHelper.GetSDTFromReference(FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
				if (sdtRef != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
				{
					try
					{
						SDTItem item = (SDTItem)SDTHandlingHelper.GetSDTItem(sdtRef, properties.GetPropertyValue<string>("FieldSpecifier"));
						if (item != null)
						{
							value = item.Description;
						}
					}
					catch (System.Exception)
					{
						// Any failure while looking up the item gives a null value and false, so
						// no default is applied.
						value = null;
						return false;
					}
				}
				// A missing item, or an item with an empty description, leaves "" and returns
				// false.
				return !string.IsNullOrEmpty((string)value);
			}
			else if (propertyName == "SDT")
			{
				string sdtfield = string.Empty;
				KBObjectReference sdt = null;
				// The helper returns both the SDT reference and the field prefix for this node.
				// Only the reference is used here.
				SDTHandlingHelper.GetSDTReference(this, out sdt, out sdtfield);
				value = sdt;
				return (value != null);
			}
			else if (propertyName == "FieldSpecifier")
			{
				string sdtfield = string.Empty;
				KBObjectReference sdt = null;
				SDTHandlingHelper.GetSDTReference(this, out sdt, out sdtfield);
				// For example, prefix "Items" and Field "Price" give "Items.Price". An empty
				// prefix gives just "Price".
				if (string.IsNullOrEmpty(sdtfield))
				{
					value = Field;
				}
				else
				{
					value = sdtfield + "." + Field;
				}
				return (value != null);
			}
			else if (propertyName == "DescriptionLayout")
			{
				value = null;
				// The layout is inherited from the nearest AttributesNode ancestor. With no such
				// ancestor the value stays null and false is returned.
				AttributesNode attributes = this.GetParent<AttributesNode>();
				if (attributes != null)
				{
					value = attributes.DescriptionsLayout;
				}
				return (value != null);
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Adds an error and fails validation when the SDT cannot be loaded, or when it has no item
		/// at FieldSpecifier. Otherwise the base result stands.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			var result = base.InternalValidateData(output);
			var sdtref = this.SDT.GetKBObject(this.Model) as SDT;
			// An SDT that does not load is treated the same as a missing item.
			var item = sdtref == null ? null : SDTHandlingHelper.GetSDTItem(sdtref, this.FieldSpecifier);
			if (item == null)
			{
				output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.SDTUsedInVariableDoestNotContainItem, this.SDT.GetName(this.Model), this.FieldSpecifier), MessageLevel.Error, new FormDesignerPosition(this)));
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Builds the control markup. The label position and invite message both come from
		/// DescriptionLayout, and the type comes from the SDT and field path. GetSDTVariableName
		/// and GetLabelPosition can throw SDPanelDesignerException.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			var prop = new System.Collections.Generic.Dictionary<string, object>();
			AddControlInfoToProperties(prop);

			return SDLayoutHelper.Variable(GetSDTVariableName(), GetLabelPosition(), Description, Readonly, Theme, Visible, InvisibleMode, ReflectInGrid: true,
				InviteMessage: GetInviteMessage(),
				type: SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, this.SDT, this.FieldSpecifier),
				properties: prop
				);
		}
		/// <summary>
		/// Copies settings from a ControlInfoNode child into props when one exists. Without one,
		/// props stays empty.
		/// </summary>
		private void AddControlInfoToProperties(System.Collections.Generic.Dictionary<string, object> props)
		{
			var controlInfo = this.GetChildByType<Nodes.ControlInfoNode>();
			if (controlInfo != null)
			{
				controlInfo.SetControlInfoProperties(props);
			}
		}
		private string GetInviteMessage()
		{
			// With the InviteMessage layout, the description text is shown as the field's invite
			// message instead of as a label.
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
			{
				return Description;
			}
			else
			{
				return InviteMessage;
			}
		}
		private LabelPositionEnum GetLabelPosition()
		{
			// InviteMessage and None both map to no label, since neither shows an external
			// caption. Any other enum value throws, naming the layout and the node.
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
				default:
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
			}
		}

		/// <summary>
		/// The variable name comes from the nearest node the helper identifies as defining the SDT,
		/// and is built recursively from there. If no such node exists, it throws with Field in the
		/// message.
		/// </summary>
		public string GetSDTVariableName()
		{
			BaseDesignerNode parent = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
			if (parent == null)
				throw new SDPanelDesignerException(
					string.Format(LanviRa.Resources.Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, Field));
			return SDTHandlingHelper.GetSDTVariableName_recursive(parent);
		}

		/// <summary>
		/// Fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20310;
		}
	}
}
