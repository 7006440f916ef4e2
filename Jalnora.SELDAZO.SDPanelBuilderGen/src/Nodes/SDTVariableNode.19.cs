/*
 * Represents one item of a structured data type (SDT) shown as a variable field on a panel form.
 * Each property is kept in the node's property bag through GetPropertyValue and SetPropertyValue.
 * GetDefaultValue fills SDT, FieldSpecifier, Description and DescriptionLayout from the enclosing
 * nodes and the SDT definition, so SDT and FieldSpecifier must resolve before an item description
 * can be found. InternalValidateData reports an error when the referenced SDT lacks the item.
 * GetLayout turns the properties, plus the settings of any ControlInfoNode child, into layout text
 * through SDLayoutHelper.Variable.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.ComponentModel;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;

using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes {
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "InternalName:Field")]
	[ControlDef("Variable", ControlType_Enum.Grid, (ControlVisibilityType_Enum.ExpandOnSelection | ControlVisibilityType_Enum.ExpandOnEditMode), "SDTVar_{InternalName}", true)]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode {

		/// <summary>
		/// Builds "SdtName.FieldSpecifier", so an SDT named Order with FieldSpecifier
		/// "Lines.Amount" gives "Order.Lines.Amount". It falls back to the base caption when SDT is
		/// unset, its name is empty, or FieldSpecifier is empty.
		/// </summary>
		public override string InternalCaption {
			get {
				if (SDT == null) {
					return base.InternalCaption;
				}
				if (!string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model))) {
					if (string.IsNullOrEmpty(FieldSpecifier)) {
						return base.InternalCaption;
					} else {
						return string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
					}
				}
				return base.InternalCaption;
			}
		}

		/// <summary>
		/// Read-only in the property grid; its default is recomputed when the parent changes,
		/// through the "SDT" branch of GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT))]
		[ReadOnly(true)]
		public KBObjectReference SDT {
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		public string Field {
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Its default depends on Field: it is the full dotted path of the item inside the SDT,
		/// built in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(NotNull=true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[ReadOnly(true)]
		public string FieldSpecifier {
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description {
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver((string)null)]
		public DescriptionLayoutEnum DescriptionLayout {
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible {
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip {
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Readonly { 
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		/// <summary>
		/// Visibility is resolved against DescriptionLayout; IsVisibleProperty hides this property
		/// when the layout is InviteMessage, because Description then serves as the invite text.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		public string InviteMessage {
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[Category("Appearance")]
		[Description("Class")]
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.VariableClass)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ClassType Theme {
			get { return BaseDesignerNode.GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode {
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag) {
			if (propertyName == "InviteMessage") {
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}
			return true;
		}

		/// <summary>
		/// Returns true only when a usable default was produced. An unknown property name, or a
		/// null or empty result, returns false with value set by the branch.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value) {
			if (propertyName == "Description") {
				value = "";
				// SDT and FieldSpecifier are read from the supplied bag rather than from this
				// node, so values not yet committed are honoured.
				SDT sdt = (SDT)SDTHandlingHelper.GetSDTFromReference(FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
				if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null) {
					try {
						SDTItem item = (SDTItem)SDTHandlingHelper.GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));
						if (item != null) {
							value = item.Description;
						}
					} catch (System.Exception) {
						value = null;
						return false;
					}
				}
				// An item whose description is empty counts as having no default.
				return (!string.IsNullOrEmpty((string)value));
			} else if (propertyName == "FieldSpecifier") {
				string fieldSpecifier;
				KBObjectReference sdtRef;
				// Gets the SDT and the path prefix of the enclosing level. For example, prefix
				// "Lines" with Field "Amount" gives "Lines.Amount"; with no prefix the specifier
				// is just Field.
				SDTHandlingHelper.GetSDTReference(this, out sdtRef, out fieldSpecifier);
				if (!string.IsNullOrEmpty(fieldSpecifier)) {
					value = fieldSpecifier + "." + Field;
				} else {
					value = Field;
				}
				return (value != null);
			} else if (propertyName == "SDT") {
				string field;
				KBObjectReference sdtRef;
				SDTHandlingHelper.GetSDTReference(this, out sdtRef, out field);
				value = sdtRef;
				return (value != null);
			} else if (propertyName == "DescriptionLayout") {
				// Inherits DescriptionsLayout from the nearest AttributesNode ancestor; without
				// one, there is no default.
				value = null;
				AttributesNode attributesNode = GetParent<AttributesNode>();
				if (attributesNode != null) {
					value = attributesNode.DescriptionsLayout;
				}
				return value != null;
			}
			value = null;
			return false;
		}

		protected override bool InternalValidateData(OutputMessages output) {
			bool validationOK = base.InternalValidateData(output);
			// The item is looked up only when the reference resolves to an SDT in Model. Otherwise
			// field stays null and the error below is raised.
			SDT sdt = (SDT != null) ? SDT.GetKBObject(Model) as SDT : null;
			object field;
			if (sdt != null) {
				field = SDTHandlingHelper.GetSDTItem(sdt, FieldSpecifier);
			} else {
				field = null;
			}

			if (field == null) {
				// An empty SDT name is used in the message when no reference is set; the position
				// points back at this node.
				output.Add(new OutputError(string.Format(Messages.SDTUsedInVariableDoestNotContainItem, (SDT != null) ? SDT.GetName(Model) : string.Empty, FieldSpecifier), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				validationOK = false;
			}
			return validationOK;
		}

		#region get layout

		/// <summary>
		/// The variable name comes from the SDT-defining ancestor. The field specifier is
		/// normalised through GetFieldSpecifier before being passed on.
		/// </summary>
		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot) {
			Dictionary<string, object> properties = new Dictionary<string, object>();
			AddControlInfoToProperties(properties);
			return SDLayoutHelper.Variable(GetSDTVariableName(),
				GetLabelPosition(), Description,
				Readonly, Theme, Visible, InvisibleMode, true, 
				GetInviteMessage(), SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier), 
				properties);
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props) {
			// A ControlInfoNode child, when present, adds its control settings to the extra
			// properties sent to the layout helper.
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			if (controlInfo != null) {
				controlInfo.SetControlInfoProperties(props);
			}
		}

		private string GetInviteMessage() {
			// With the InviteMessage layout, Description is shown as the invite text; otherwise
			// the explicit InviteMessage value is used.
			if (DescriptionLayout != DescriptionLayoutEnum.InviteMessage) {
				return InviteMessage;
			} else {
				return Description;
			}
		}

		private LabelPositionEnum GetLabelPosition() {
			switch (DescriptionLayout) {
				case DescriptionLayoutEnum.Bottom:
					return LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.Left:
					return LabelPositionEnum.Left;
				case DescriptionLayoutEnum.Right:
					return LabelPositionEnum.Right;
				case DescriptionLayoutEnum.Top:
					return LabelPositionEnum.Top;
				case DescriptionLayoutEnum.None:
				// The InviteMessage layout shows no separate label because the description appears
				// inside the field.
				case DescriptionLayoutEnum.InviteMessage:
					return LabelPositionEnum.None;
				case DescriptionLayoutEnum.PlatformDefault:
					return LabelPositionEnum.PlatformDefault;

				// Any other DescriptionLayout value throws, and the message names the value and
				// this node.
				default:
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
			}
		}

		/// <summary>
		/// Throws when no SDT-defining ancestor exists; the message refers to an SDT grid or
		/// attributes. Otherwise the name is built recursively from that ancestor.
		/// </summary>
		public string GetSDTVariableName() {			
			BaseDesignerNode sdtDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (sdtDefinerNode == null) {
				throw new SDPanelDesignerException(string.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, Field));
			}
			return (string)SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefinerNode);
		}
		#endregion

		public override int GetHelpPageId() {
			return 20310;
		}

	}

}
