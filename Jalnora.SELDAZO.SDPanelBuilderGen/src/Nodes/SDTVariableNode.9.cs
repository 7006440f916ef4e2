/*
 * Models a designer node for a variable bound to one field of an SDT, storing its settings in a
 * property bag and turning them into layout output. Settings left unset are filled through
 * GetDefaultValue: the SDT reference comes from the surrounding nodes, FieldSpecifier is built
 * from that SDT's name and Field, Description comes from the matching SDT item, and
 * DescriptionLayout comes from the nearest AttributesNode ancestor. InternalValidateData checks
 * that the reference resolves and that the item exists. GetLayout then combines the control info
 * from a child node, the label position, the invite message and the variable name into one
 * SDLayoutHelper.Variable call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "InternalName:Field")]
	[ControlDef("Variable", ControlType_Enum.StaticControl, ControlVisibilityType_Enum.Table, "SDTVar_{InternalName}", true)]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
	{
		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption unless the SDT, its name and FieldSpecifier are
				// all present; for example, name "Customer" and specifier "Name" give
				// "Customer.Name".
				if (SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier))
				{
					return base.InternalCaption;
				}
				return string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT))]
		[ReadOnly(true)]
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
		/// Its default is derived from Field by the "FieldSpecifier" branch of GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver((string)null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[Category("Form")]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(false)]
		[Category("Form")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[Category("Form")]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		/// <summary>
		/// Shown only while DescriptionLayout is not InviteMessage, as IsVisibleProperty decides.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[Category("Form")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}
		#region Appearance

		[Description("Class")]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseClassType(BaseClassTypesEnum.SDV)]
		[NodePropertyDefinition()]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}
		#endregion

		#region INodeIsVisibleProperty Members

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// In the InviteMessage layout, GetInviteMessage uses Description as the invite text,
			// so this separate property is hidden.
			if (propertyName == "InviteMessage")
			{
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}
			return true; 
		}


		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Returns true only when a usable default was produced; false tells the caller that this
		/// property has no default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			AttributesNode attributes;
			KBObjectReference sdtReference;
			string sdtName;

			if (propertyName == "Description")
			{
				value = "";

				// Reads SDT and FieldSpecifier from the supplied bag rather than from this node,
				// so the default follows the values held in that bag.
				SDT sdt = SDTHandlingHelper.GetSDTFromReference(FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));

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
						// An exception during the item lookup means there is no default, and the
						// exception is not passed on.
						value = null;
						return false;
					}
				}

				// An empty description counts as no default; an item with a blank Description
				// therefore returns false.
				return !string.IsNullOrEmpty((string)value);
			}
			else if (propertyName == "DescriptionLayout")
			{
				value = null;

				// Without an AttributesNode ancestor the value stays null and the method reports
				// no default.
				attributes = base.GetParent<AttributesNode>();

				if (attributes != null)
				{
					value = attributes.DescriptionsLayout;
				}

				return value != null;
			}
			else if (propertyName == "SDT")
			{
				SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtName);

				value = sdtReference;

				return sdtReference != null;
			}
			else if (propertyName == "FieldSpecifier")
			{
				// For SDT name "Customer" and Field "Name" this yields "Customer.Name"; with no
				// SDT name, Field alone is used, and a null Field gives no default.
				SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtName);

				if (!string.IsNullOrEmpty(sdtName))
				{
					value = string.Format("{0}.{1}", sdtName, Field);
					return true;
				}
				else
				{
					value = Field;
					return value != null;
				}
			}

			value = null;
			return false;
		}
		#endregion
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool valid;

			valid = base.InternalValidateData(output);

			// The reference may still be unset, and when set its resolution to an object may
			// fail.
			SDT sdt = SDT != null ? SDT.GetKBObject(Model) as SDT : null;

			// A missing SDT and a missing item produce the same error, and the base validation
			// result is kept otherwise.
			if (sdt == null || SDTHandlingHelper.GetSDTItem(sdt, FieldSpecifier) == null)
			{
				// The SDT name is passed as null when no reference is set.
				output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.SDTUsedInVariableDoestNotContainItem, SDT != null ? SDT.GetName(Model) : null, FieldSpecifier), MessageLevel.Error, new FormDesignerPosition(this)));
				valid = false;
			}
			
			return valid;
		}

		#region ISDLayoutGenerator Members

		/// <inheritdoc/>
		public string GetLayout(LayoutSize forsize, XmlNode layoutRoot)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();

			// Add control info
			AddControlInfoToProperties(props);

			// The field specifier is resolved against the model and SDT here, rather than passing
			// the stored property unchanged.
			return SDLayoutHelper.Variable(GetSDTVariableName(), GetLabelPosition(), Description,
							Readonly, Theme, Visible, InvisibleMode, true, GetInviteMessage(), SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier),
							props);

		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// If there is no ControlInfoNode child, props stays empty.
			ControlInfoNode ctrlInfoNode = base.GetChildByType<ControlInfoNode>();

			if (ctrlInfoNode != null)
			{
				ctrlInfoNode.SetControlInfoProperties(props);
			}
		}

		private string GetInviteMessage()
		{
			// In the InviteMessage layout the description is shown inside the field instead of as
			// a label.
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
			// InviteMessage and None both give no label, because the description is either
			// suppressed or used as the invite text. Any other value throws.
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

		/// <inheritdoc/>
		public string GetSDTVariableName()
		{
			// The variable name can only be resolved when some enclosing node defines the SDT,
			// such as an SDT grid or an attributes block, as the error message states.
			BaseDesignerNode sdtDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);

			if (sdtDefinerNode == null)
			{
				// The error names Field rather than FieldSpecifier.
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, Field));
			}

			return (string)SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefinerNode);
		}

		#endregion

		public override int GetHelpPageId()
		{
			// A fixed help page identifier for this node type.
			return 20310;
		}



	}
}
