/*
 * Represents one field of an SDT variable as a panel designer node and turns it into layout
 * output. Each property is stored in the node's property bag. GetDefaultValue fills in
 * Description, FieldSpecifier, DescriptionLayout and SDT from the SDT definition and the parent
 * nodes. InternalValidateData warns when the SDT lacks the chosen item. GetLayout passes the
 * resolved name, label position, invite text and control info to SDLayoutHelper.Variable.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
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

using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT",
		typeof(Icons),
		InternalNameVisible=false,
		InternalNameDescription="Name",
		CaptionProperties="InternalName:Field")]
	[ControlDef("Variable", ControlType_Enum.Attribute, ControlVisibilityType_Enum.DoNotShow, "SDTVar_{InternalName}", true)]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty,  INodeGetDefaultValue, IGridSDTVariableNode
	{              
		public override string InternalCaption
		{
			get
			{
				// Joins the SDT name and FieldSpecifier with a dot, so SDT "Order" and specifier
				// "Lines.Amount" give "Order.Lines.Amount". If the SDT is null, or either part is
				// empty, the base caption is used instead.
				return (SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier)) ? base.InternalCaption :
                           string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
            }
		}
        
		#region Properties

		/// <summary>
		/// Read-only in the property grid. Its value comes from the "SDT" case of GetDefaultValue,
		/// not from user input.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]
		[ReadOnly(true)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { this.SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Read-only and derived from Field through the "FieldSpecifier" case of GetDefaultValue.
		/// The Description lookup and validation both use it as the item path.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { this.SetPropertyValue("FieldSpecifier", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// When unset, this takes the DescriptionsLayout of the enclosing AttributesNode. It also
		/// decides whether InviteMessage is visible and how the label is placed.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { this.SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Form")]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { this.SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Form")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Form")]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { this.SetPropertyValue("Readonly", value); }
		}

		/// <summary>
		/// Hidden while DescriptionLayout is InviteMessage, because GetInviteMessage then shows
		/// Description instead of this value.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[Category("Form")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { this.SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.CSS)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Description("Class")]
		public ClassType Theme
		{
			// Read through BaseDesignerNode.GetClassType rather than the plain typed property
			// getter used by the other properties.
			get { return BaseDesignerNode.GetClassType(this, "Theme"); }
			set { this.SetPropertyValue("Theme", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { this.SetPropertyValue("InvisibleMode", value); }
		}

		#endregion

		#region Interop

		/// <summary>
		/// Hides only InviteMessage, and only while the layout turns the description into the
		/// invite text. Every other property stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "InviteMessage" && this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return false;

			return true;
		}

		/// <summary>
		/// Returns true only when a usable default was placed in value. False means no default,
		/// with value set to null or an empty string.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			string sdtName;
			KBObjectReference sdtRef;

			switch (propertyName)
			{
				case "Description":
					value = "";
					// Reads SDT and FieldSpecifier from the passed property bag instead of this
					// node, so defaults can be computed before the node's own values are set.
					SDT sdt = (SDT)SDTHandlingHelper.GetSDTFromReference(this.FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
					if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						try
						{
							SDTItem sdtItem = SDTHandlingHelper.GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));
							if (sdtItem != null)
								value = sdtItem.Description;
						}
						catch (System.Exception)
						{
							// A failed item lookup returns no default, rather than letting the
							// exception reach the property system.
							value = null;
							return false;
						}
					}

					// An empty string from a missing SDT or item counts as no default.
					return (!string.IsNullOrEmpty((string)value));
				case "FieldSpecifier":
					// Puts the SDT name found by the helper in front of Field, so "Lines" and
					// "Amount" give "Lines.Amount". With no name, Field is used alone.
					SDTHandlingHelper.GetSDTReference(this, out sdtRef, out sdtName);
					if (string.IsNullOrEmpty(sdtName))
					{
						value = Field;
					}
					else
					{
						value = sdtName + "." + Field;
					}
					return value != null;
				case "DescriptionLayout":
					{
						// Looks for the nearest AttributesNode ancestor. Outside one, no layout
						// default exists.
						AttributesNode attributesNode = GetParent<AttributesNode>();
						if (attributesNode != null)
						{
							value = attributesNode.DescriptionsLayout;
							return true;
						}
						else
						{
							value = null;
							return false;
						}
					}
				case "SDT":
					// The SDT reference comes from the same helper lookup that supplies the name
					// prefix for FieldSpecifier.
					SDTHandlingHelper.GetSDTReference(this, out sdtRef, out sdtName);
					value = sdtRef;
					return value != null;
				default:
					value = null;
					return false;
			}
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			bool result = base.InternalValidateData(output);

			// A reference that does not resolve to an SDT is reported the same way as a missing
			// item.
			Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(this.Model) as SDT;
			object sdtItem = (sdt != null) ? SDTHandlingHelper.GetSDTItem(sdt, this.FieldSpecifier) : null;
			if (sdtItem == null)
			{
				// Recorded as a warning, but the method still returns false, so validation counts
				// as failed.
				output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.SDTUsedInVariableDoestNotContainItem, this.SDT.GetName(this.Model), this.FieldSpecifier), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
				result = false;
			}

			return result;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			var props = new Dictionary<string, object>();
			// Control settings from a ControlInfoNode child are added to the extra properties
			// passed to the layout helper.
			AddControlInfoToProperties(props);
			return SDLayoutHelper.Variable(
				GetSDTVariableName(),
				GetLabelPosition(),
				Description,
				Readonly,
				Theme,
				Visible,
				InvisibleMode,
				true,
				GetInviteMessage(),
				SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier),
				props
						);
		}
		
		private void AddControlInfoToProperties(Dictionary<string, object> props) {
			// Without a ControlInfoNode child the dictionary stays empty.
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
				controlInfoNode.SetControlInfoProperties(props);
		}

		private string GetInviteMessage()
		{
			// In InviteMessage layout the description becomes the placeholder text. Otherwise the
			// explicit InviteMessage property is used.
			return DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? Description : InviteMessage;
		}

		/// <summary>
		/// Maps each description layout to a label position. InviteMessage and None both give no
		/// label, because in the first case the text is shown inside the control.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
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
			}

			// Any layout value not handled above stops generation with a designer exception that
			// names the value and the node.
			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
		}		

		public string GetSDTVariableName()
		{
			// The variable name depends on an ancestor node that defines the SDT. Without one,
			// layout generation cannot continue and an exception names the Field.
			var sdtDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);

			if (sdtDefinerNode == null) {
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, this.Field));
			}

			// The name is built recursively from the defining node, not from this node's own
			// properties.
			return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefinerNode);
		}

		#endregion
		
		/// <summary>
		/// Fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20310;
		}
	}
}
