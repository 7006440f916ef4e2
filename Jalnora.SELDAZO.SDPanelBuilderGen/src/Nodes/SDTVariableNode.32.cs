/*
 * Models a designer node for a variable bound to one field of a structured data type, keeping each
 * setting in a property bag and turning them into a layout string. The property accessors read and
 * write that bag through GetPropertyValue and SetPropertyValue. GetDefaultValue fills in derived
 * defaults for SDT, FieldSpecifier, Description and DescriptionLayout, using SDTHandlingHelper and
 * the parent AttributesNode. GetLayout then reads the settled values and maps DescriptionLayout to
 * a label position and an invite message. It resolves the variable name through the node that
 * defines the SDT and hands everything to SDLayoutHelper.Variable.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using Artech.Architecture.Common.Objects;
	using Artech.Genexus.Common.Objects;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using System;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Xml;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
	using global::LanviRa.Resources;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

	[ControlDefAttribute("Variable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.None, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.HiddenBefore, "SDTVar_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
	{
		/// <summary>
		/// Shows "SdtName.FieldSpecifier" only when an SDT is set and both its name and
		/// FieldSpecifier are non-empty, otherwise the base caption; e.g. SDT name "Customer" with
		/// FieldSpecifier "Name" gives "Customer.Name".
		/// </summary>
		public override string InternalCaption => (SDT != null && !string.IsNullOrEmpty(SDT.GetName(this.FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier)) ? string.Format("{0}.{1}", SDT.GetName(this.FormDesignerPart.Model), FieldSpecifier) : base.InternalCaption;

		/// <summary>
		/// Read-only in the designer, so its value normally comes from the SDT case of
		/// GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(NotNull = true), BaseDesignerNodeDefaultValueResolver("OnParentChange"), ReadOnly(true), KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference SDT
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<KBObjectReference>(nameof(SDT)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue(nameof(SDT), value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		public string Field
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<string>(nameof(Field)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue(nameof(Field), value); }
		}

		/// <summary>
		/// Read-only and resolved from Field; the FieldSpecifier case of GetDefaultValue prefixes
		/// Field with the SDT name when one is found.
		/// </summary>
		[NodePropertyDefinition(NotNull = true), BaseDesignerNodeDefaultValueResolver(nameof(Field)), ReadOnly(true)]
		public string FieldSpecifier
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<string>(nameof(FieldSpecifier)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue(nameof(FieldSpecifier), value); }
		}

		/// <summary>
		/// Defaults to the description of the SDT item named by FieldSpecifier, as computed in
		/// GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<string>(nameof(Description)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue(nameof(Description), value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver, Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<DescriptionLayoutEnum>(nameof(DescriptionLayout)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue(nameof(DescriptionLayout), value); }
		}

		[NodePropertyDefinition, Category("Form"), DefaultValue(true)]
		public bool Visible
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<bool>(nameof(Visible)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue(nameof(Visible), value); }
		}

		[NodePropertyDefinition, Category("Form"), DefaultValue(false)]
		public bool NoSkip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<bool>(nameof(NoSkip)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue(nameof(NoSkip), value); }
		}

		[NodePropertyDefinition, Category("Form"), DefaultValue(true)]
		public bool Readonly
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<bool>(nameof(Readonly)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue(nameof(Readonly), value); }
		}

		/// <summary>
		/// Hidden by IsVisibleProperty when DescriptionLayout is InviteMessage, because Description
		/// is then used as the invite message instead.
		/// </summary>
		[NodePropertyDefinition, Category("Form"), DefaultValue(""), BaseDesignerNodeVisibleResolver(nameof(DescriptionLayout))]
		public string InviteMessage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<string>(nameof(InviteMessage)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue(nameof(InviteMessage), value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseClassType(BaseClassTypesEnum.Controls)]
		[Description("Class")]
		[Category("Appearance")]
		public ClassType Theme
		{
			// Read through GetClassType rather than GetPropertyValue, unlike the other properties.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetClassType(this, nameof(Theme)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue(nameof(Theme), value); }
		}

		[NodePropertyDefinition, Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<InvisibleModeEnum>(nameof(InvisibleMode)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue(nameof(InvisibleMode), value); }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is visible except InviteMessage, and InviteMessage is hidden only
			// while DescriptionLayout is InviteMessage.
			return (propertyName != nameof(InviteMessage) || (DescriptionLayout != DescriptionLayoutEnum.InviteMessage));
		}

		/// <summary>
		/// Returns true when value holds a usable default for propertyName; false means no default
		/// applies, and value is then null except in the Description case.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// Enabled is not declared on this node, yet it still gets a default of true here.
				case "Enabled":
					{
						value = true;
						return true;
					}
				case nameof(Description):
					{
						value = "";
						// Reads SDT and FieldSpecifier from the supplied bag, not from this node's
						// own accessors.
						SDT sdt = SDTHandlingHelper.GetSDTFromReference(this.FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>(nameof(SDT)));

						if (sdt != null && properties.GetPropertyValue<string>(nameof(FieldSpecifier)) != null)
						{
							try
							{
								var item = SDTHandlingHelper.GetSDTItem(sdt, properties.GetPropertyValue<string>(nameof(FieldSpecifier)));
								if (item != null)
									value = item.Description;
							}
							catch (Exception)
							{
								// Any exception while looking up the item yields no default rather
								// than propagating.
								value = null;
								return false;
							}
						}

						// An empty item description also counts as no default: value stays "" and
						// the method returns false.
						return !string.IsNullOrEmpty((string)value);
					}
				case nameof(SDT):
					{
						// The reference found by the helper becomes the default; a null reference
						// means no default.
						SDTHandlingHelper.GetSDTReference(this, out KBObjectReference sdtRef, out string sdtName);

						value = sdtRef;
						return value != null;
					}
				case nameof(FieldSpecifier):
					{
						SDTHandlingHelper.GetSDTReference(this, out KBObjectReference sdtRef, out string sdtName);

						// With sdtName "Customer" and Field "Name" the result is "Customer.Name";
						// with no sdtName it is just "Name". If Field is null but sdtName is set,
						// the concatenation still yields "Customer.", so a default is returned.
						if (string.IsNullOrEmpty(sdtName))
							value = properties.GetPropertyValue<string>(nameof(Field));
						else
							value = sdtName + "." + properties.GetPropertyValue<string>(nameof(Field));
						return value != null;
					}
				case nameof(DescriptionLayout):
					{
						value = null;
						// DescriptionLayout is inherited from the AttributesNode that GetParent
						// returns; without such a parent there is no default.
						AttributesNode parent = GetParent<AttributesNode>();

						if (parent == null)
							return false;

						value = parent.DescriptionsLayout;
						return value != null;
					}
				default:
					{
						value = null;
						return false;
					}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			// Builds the layout only from this node's current properties; s and layoutRoot are not
			// consulted. The call throws SDPanelDesignerException when no SDT-defining node is
			// found or DescriptionLayout has an unmapped value.
			return SDLayoutHelper.Variable(GetSDTVariableName(), GetLabelPosition(), Description, Readonly, Theme, Visible, this.InvisibleMode, true, GetInviteMessage(), SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, SDT, FieldSpecifier), null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetInviteMessage()
		{
			// In InviteMessage layout the description text moves into the field as its invite
			// message, and GetLabelPosition suppresses the label.
			return DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? Description : InviteMessage;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private LabelPositionEnum GetLabelPosition()
		{
			switch (DescriptionLayout)
			{
				// No label is drawn here, since the description is shown as the invite message
				// instead.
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
				// Any value not listed above stops layout generation with an error naming the
				// layout and this node's InternalName.
				default:
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetSDTVariableName()
		{
			// The variable must sit under a node that defines its SDT. Without one, generation
			// fails with a message naming Field; otherwise the name is built recursively from that
			// node.
			BaseDesignerNode sdtDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (sdtDefinerNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, this.Field));
			}
			return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefinerNode);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			// Fixed help page identifier for this node type.
			return 20310;
		}
	}
}
