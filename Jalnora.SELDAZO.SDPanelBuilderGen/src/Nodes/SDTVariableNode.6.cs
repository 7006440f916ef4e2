/*
 * Describes a panel designer node bound to one item of a structured data type, and turns it into
 * layout output. Property values live in the base class's property bag through GetPropertyValue
 * and SetPropertyValue. GetDefaultValue fills in SDT, FieldSpecifier, Description and
 * DescriptionLayout from the node's ancestors and the referenced SDT. InternalValidateData checks
 * that FieldSpecifier names an item of that SDT. GetLayout merges label placement, invite text,
 * visibility and any child ControlInfoNode settings into one SDLayoutHelper.Variable call.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Variable", ControlType_Enum.ControlTyped, ControlVisibilityType_Enum.Always, "SDTVar_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), CaptionProperties = "InternalName:Field", InternalNameVisible = false, InternalNameDescription = "Name")]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
	{
		public override string InternalCaption
		{
			get
			{
				// The caption is "SdtName.FieldSpecifier" only when both parts are non-empty; for
				// example, SDT Customer with specifier Address.City gives "Customer.Address.City".
				// Otherwise the base caption is used.
				if (SDT == null || string.IsNullOrEmpty(SDT.GetName(this.FormDesignerPart.Model)))
					return base.InternalCaption;
				else if (string.IsNullOrEmpty(FieldSpecifier))
					return base.InternalCaption;
				return String.Format("{0}.{1}", SDT.GetName(this.FormDesignerPart.Model),FieldSpecifier);
			}
		}

		#region Properties

        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettingsAttribute(typeof(SDT))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [ReadOnly(true)]
		public KBObjectReference SDT { get { return GetPropertyValue<KBObjectReference>("SDT"); } set { SetPropertyValue("SDT", value); } }

        [NodePropertyDefinition(NotNull = true)]
		public string Field { get { return GetPropertyValue<string>("Field"); } set { SetPropertyValue("Field", value); } }

        [NodePropertyDefinition(NotNull=true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [ReadOnly(true)]
		public string FieldSpecifier { get { return GetPropertyValue<string>("FieldSpecifier"); } set { SetPropertyValue("FieldSpecifier", value); } }

		[NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description { get { return GetPropertyValue<string>("Description"); } set { SetPropertyValue("Description", value); } }

		[Category("Form")]
		[NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout { get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); } set { SetPropertyValue("DescriptionLayout", value); } }

		[Category("Form")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool Visible { get { return GetPropertyValue<bool>("Visible"); } set { SetPropertyValue("Visible", value); } }

		[Category("Form")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool NoSkip { get { return GetPropertyValue<bool>("NoSkip"); } set { SetPropertyValue("NoSkip", value); } }

        [Category("Form")]
        [DefaultValue(true)]
		[NodePropertyDefinition]
		public bool Readonly { get { return GetPropertyValue<bool>("Readonly"); } set { SetPropertyValue("Readonly", value); } }

		[Category("Form")]
		[NodePropertyDefinition]
		[DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		public string InviteMessage { get { return GetPropertyValue<string>("InviteMessage"); } set { SetPropertyValue("InviteMessage", value); } }

		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Theme)]
		[Description("Class")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ClassType Theme { get { return (ClassType)GetClassType(this, "Theme"); } set { SetPropertyValue("Theme", value); } }

		/// <summary>
		/// Behaviour in invisible mode
		/// </summary>
		[Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
		[NodePropertyDefinition]
		public InvisibleModeEnum InvisibleMode { get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); } set { SetPropertyValue("InvisibleMode", value); } }

		#endregion

		/// <summary>
		/// Only InviteMessage can be hidden, and only in InviteMessage layout, because
		/// GetInviteMessage then returns Description and ignores InviteMessage; every other
		/// property stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			//hide invite message when the description is already used as invite message
			return !(propertyName == "InviteMessage" && DescriptionLayout == DescriptionLayoutEnum.InviteMessage);
		}

		/// <summary>
		/// Returns true only when a usable default was produced. Description reads SDT and
		/// FieldSpecifier from the supplied bag rather than from this node, so it reflects the
		/// values being edited.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			KBObjectReference sdtRef;
			string varName;

			switch (propertyName)
			{
				case "Description":
					{
						// Starting from an empty string means a missing SDT or field specifier
						// ends with false at the final check.
						value = "";

						//get sdt with sdt reference property
						SDT varSdt = (SDT)SDTHandlingHelper.GetSDTFromReference(this.FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
						if (varSdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
						{
							try
							{
								//find the sdt item referenced by the field specifier
								SDTItem fieldSt = (SDTItem)SDTHandlingHelper.GetSDTItem(varSdt, properties.GetPropertyValue<string>("FieldSpecifier"));
								if (fieldSt != null)
									value = fieldSt.Description;
							}
							catch (System.Exception)
							{
								// Any exception while looking up the item means no default is
								// offered, and the exception is not propagated.
								value = null;
								return false;
							}
						}
						// An item whose description is empty also counts as having no default.
						return !string.IsNullOrEmpty((string)value);
					}

				case "SDT":
					// Only the SDT reference is used here; the variable name output is ignored.
					SDTHandlingHelper.GetSDTReference(this, out sdtRef, out varName);
					value = sdtRef;
					break;

				case "FieldSpecifier":
					SDTHandlingHelper.GetSDTReference(this, out sdtRef, out varName);
					// The specifier is the variable path plus Field; for example, varName "Items"
					// and Field "Price" give "Items.Price". Without a variable name it is just
					// Field.
					if (string.IsNullOrEmpty(varName))
						value = Field;
					else
						value = varName + "." + Field;
					break;

				case "DescriptionLayout":
					{
						AttributesNode atts;
						value = null;
						// The layout is inherited from the nearest AttributesNode ancestor.
						// Without one, value stays null and the method returns false.
						atts = this.GetParent<AttributesNode>();
						if (atts != null)
							value = atts.DescriptionsLayout;
						break;
					}

				default:
					value = null;
					return false;
			}

			return (value != null);
		}

		/// <summary>
		/// The base validation runs first and its result is kept. An unresolvable SDT and a missing
		/// item both add the same error and make the result false.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool val;

			val = base.InternalValidateData(output);

			// If the reference does not resolve to an SDT, item stays null and falls into the
			// error branch.
			SDT theSDT = SDT.GetKBObject(this.Model) as SDT;

			object item = null;
			if (theSDT != null)
				item = SDTHandlingHelper.GetSDTItem(theSDT, FieldSpecifier);

			if (item == null)
			{
				output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.SDTUsedInVariableDoestNotContainItem, SDT.GetName(this.Model), FieldSpecifier), MessageLevel.Error, new FormDesignerPosition(this)));
				val = false;
			}

			return val;
		}



		/// <summary>
		/// Throws SDPanelDesignerException when the node has no SDT-defining ancestor
		/// (GetSDTVariableName) or when DescriptionLayout is not mapped (GetLabelPosition).
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
            Dictionary<string, object> props = new Dictionary<string, object>();
            // Control settings from a child ControlInfoNode travel to the layout helper in this
            // dictionary. Without such a child, the dictionary is empty.
            this.AddControlInfoToProperties(props);

			return SDLayoutHelper.Variable(
				this.GetSDTVariableName(),
				GetLabelPosition(),
				Description,
				Readonly,
				Theme,
				Visible,
				InvisibleMode,
                true,
				GetInviteMessage(),
				SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, SDT, FieldSpecifier),
                props);
		}

        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode cNode = this.GetChildByType<ControlInfoNode>();
            if (cNode != null)
            {
                cNode.SetControlInfoProperties(props);
            }
        }

		/// <summary>
		/// In InviteMessage layout the description is shown as the invite text, which matches the
		/// label being suppressed in GetLabelPosition.
		/// </summary>
		private string GetInviteMessage()
		{
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return Description;
			else
				return InviteMessage;
		}

		/// <summary>
		/// InviteMessage and None both map to no label, and the other values map to their
		/// same-named positions. Any other value throws, naming the layout and the node.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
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
					throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
			}
		}

		/// <summary>
		/// The variable name is built recursively from the SDT-defining node that SDTHandlingHelper
		/// finds for this node. If none is found, it throws with the Field value in the message.
		/// </summary>
		public string GetSDTVariableName()
		{
			BaseDesignerNode varnde = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (varnde == null)
			{
				throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, Field));
			}
			return SDTHandlingHelper.GetSDTVariableName_recursive(varnde);
		}

        public override int GetHelpPageId()
        {
            return 20310;
        }

	}
}
