/*
 * Defines a designer node for one field of an SDT variable placed on a Smart Device panel form.
 * Every property is kept in the base node's property bag through GetPropertyValue and
 * SetPropertyValue. GetDefaultValue supplies defaults for SDT, FieldSpecifier, Description and
 * DescriptionLayout from the node's place in the tree and from the SDT definition. GetLayout turns
 * the final values into layout text through SDLayoutHelper.Variable, mapping DescriptionLayout to
 * a label position and an invite message.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using Artech.Architecture.Common.Collections;
	using Artech.Architecture.Common.Constants;
	using Artech.Architecture.Common.Descriptors;
	using Artech.Architecture.Common.Diagnostics;
	using Artech.Architecture.Common.Definitions;
	using Artech.Architecture.Common.Events;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Services;
	using Artech.Architecture.UI.Framework;
	using Artech.Architecture.UI.Framework.Forms;
	using Artech.Architecture.UI.Framework.Selection;
	using Artech.Common;
	using Artech.Common.Controls.Navigator;
	using Artech.Common.Controls;
	using Artech.Common.Events;
	using Artech.Common.Framework.Commands;
	using Artech.Common.Framework.Navigator;
	using Artech.Common.Helpers.Actions;
	using Artech.Common.Helpers.Navigator;
	using Artech.Common.Helpers.Reflection;
	using Artech.Common.Helpers.Structure;
	using Artech.Common.Helpers.Types;
	using Artech.Common.Helpers;
	using Artech.Common.Properties;
	using Artech.Core.UI;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Objects.PatternSDK;
	using Artech.Genexus.Common.Objects.WorkWithDevices;
	using Artech.Genexus.Common.Parts.SDT;
	using Artech.Genexus.Common;
	using Jalnora.SELDAZO.Common.Menus;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Install.Export;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Services.KBTree;
	using Jalnora.SELDAZO.ObjectDesigner.Services.Tools.Search;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
	using Jalnora.SELDAZO.ObjectDesigner.UDM.Install;
	using Jalnora.SELDAZO.ObjectDesigner.UDM.Rules;
	using Jalnora.SELDAZO.ObjectDesigner.UDM.Steps;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.PELRETEC.Forms.Designers;
	using Jalnora.SELDAZO.ObjectDesigner.PELRETEC.Steps;
	using Jalnora.SELDAZO.ObjectDesigner.PELRETEC.Wizards;
	using Jalnora.SELDAZO.ObjectDesigner.PELRETEC.WizardsGX.GeneratedEditors;
	using Jalnora.SELDAZO.ObjectDesigner.PELRETEC.WizardsGX;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.SDPanelBuilderGen.DesignerSteps;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Dialogs.FormDialogs;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Dialogs;
	using Jalnora.SELDAZO.SDPanelBuilderGen.DSPanelPatterns;
	using Jalnora.SELDAZO.SDPanelBuilderGen.DSPanelPatterns.Engine;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Generators.TemplateGenerator;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Generators.XMLGenerator;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Properties;
	using global::LanviRa.Resources;
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Xml;

	[ControlDef("Variable", ControlType_Enum.FormControl, ControlVisibilityType_Enum.EnabledWhenParentInherits, "SDTVar_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class SDTVariableNode: BaseDesignerNode, INoSkip,ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
	{
		/// <summary>
		/// Caption is "SdtName.FieldSpecifier"; for example, an SDT named Customer with
		/// FieldSpecifier "Address.City" gives "Customer.Address.City". The base caption is used
		/// when there is no SDT reference, when its name resolves empty, or when FieldSpecifier is
		/// empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if ((SDT == null) || String.IsNullOrEmpty(SDT.GetName(this.FormDesignerPart.Model)) || String.IsNullOrEmpty(FieldSpecifier))
				{
					return base.InternalCaption;
				}

				return String.Format("{0}.{1}", SDT.GetName(this.FormDesignerPart.Model), FieldSpecifier);
			}
		}

		#region Properties

		#region Object

		/// <summary>
		/// Read-only in the grid; its default comes from GetDefaultValue, which takes the reference
		/// found by SDTHandlingHelper.GetSDTReference for this node's position.
		/// </summary>
		[NodePropertyDefinition(NotNull=true)]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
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
		/// Derived from Field: GetDefaultValue prefixes the path that GetSDTReference returns, so
		/// path "Items" with Field "Price" gives "Items.Price", and an empty path gives just
		/// "Price".
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		public string FieldSpecifier
		{
			get { return this.GetPropertyValue<string>("FieldSpecifier"); }
			set {  this.SetPropertyValue("FieldSpecifier", value); }
		}

		/// <summary>
		/// The default is the description of the SDT item that FieldSpecifier points to; see
		/// GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public String Description
		{
			get { return GetPropertyValue<String>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver(default(string))]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { this.SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[DefaultValue(true)]
		public Boolean Visible
		{
			get { return this.GetPropertyValue<Boolean>("Visible"); }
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
		public Boolean Readonly
		{
			get { return this.GetPropertyValue<Boolean>("Readonly"); }
			set { this.SetPropertyValue("Readonly", value); }
		}

		/// <summary>
		/// Only shown when DescriptionLayout is not InviteMessage, because in that layout
		/// Description itself becomes the invite text (see IsVisibleProperty and GetInviteMessage).
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		public string InviteMessage
		{
			get { return this.GetPropertyValue<string>("InviteMessage"); }
			set { this.SetPropertyValue("InviteMessage", value); }
		}

		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.Vector)]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ClassType Theme
		{
			// Read through BaseDesignerNode.GetClassType instead of the plain property bag getter
			// used by the other properties.
			get { return (ClassType)BaseDesignerNode.GetClassType(this, "Theme"); }
			set { this.SetPropertyValue("Theme", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { this.SetPropertyValue("InvisibleMode", value); }
		}

		#endregion

		#endregion

		#region Implementation of INodeIsVisibleProperty

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// True for every property except InviteMessage, which is hidden only while
			// DescriptionLayout is InviteMessage.
			return propertyName != "InviteMessage" || this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
		}

		#endregion

		#region Implementation of INodeGetDefaultValue

		/// <summary>
		/// Returns true only when a non-null value was produced, and for Description only when it
		/// is also non-empty. Values are read from the passed bag, while the SDT path and the
		/// parent layout come from this node's place in the tree.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Description")
			{
				value = "";
				// Both the SDT reference and FieldSpecifier come from the passed bag, not from
				// this node's getters, so defaults follow the values being edited.
				SDT sdt = (SDT)SDTHandlingHelper.GetSDTFromReference(this.FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
				if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
				{
					try
					{
						SDTItem sdtItem = (SDTItem)SDTHandlingHelper.GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));
						if (sdtItem != null)
						{
							value = sdtItem.Description;
						}
					}
					catch (System.Exception)
					{
						// Any failure while resolving the item yields no default instead of
						// propagating the exception.
						value = null;
						return false;
					}
				}
				// An item found with an empty description still reports no default.
				return !String.IsNullOrEmpty((string)value);
			}
			else if (propertyName == "FieldSpecifier")
			{
				string sdrCase = string.Empty;
				KBObjectReference sdtReference = null;
				// Only the path output is used here; the reference output is ignored.
				SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdrCase);
				if (!String.IsNullOrEmpty(sdrCase))
				{
					value = sdrCase + "." + properties.GetPropertyValue<string>("Field");
				}
				else
				{
					value = properties.GetPropertyValue<string>("Field");
				}
			}
			else if (propertyName == "DescriptionLayout")
			{
				// The nearest AttributesNode ancestor supplies the layout; outside one there is no
				// default.
				AttributesNode attributesNode = this.GetParent<AttributesNode>();
				if (attributesNode != null)
				{
					value = attributesNode.DescriptionsLayout;
				}
				else
				{
					value = null;
				}
			}
			else if (propertyName == "Enabled")
			{
				// Enabled is not declared in this class but still defaults to true.
				value = true;
			}
			else if (propertyName == "SDT")
			{
				string sdrCase = string.Empty;
				KBObjectReference sdtReference = null;
				SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdrCase);
				value = sdtReference;
			}
			else
				value = null;

			// For FieldSpecifier, a null Field with no path prefix gives null and so returns
			// false.
			return value != null;
		}

		#endregion

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The size and layout root parameters are not used; every argument comes from this
			// node. The field specifier is resolved against the model through SDTHandlingHelper
			// before being passed on.
			return SDLayoutHelper.Variable(this.GetSDTVariableName(),
					this.GetLabelPosition(),
					this.Description,
					this.Readonly,
					this.Theme,
					this.Visible,
					this.InvisibleMode,
					true,
					this.GetInviteMessage(),
					SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, SDT, FieldSpecifier));
		}

		private string GetInviteMessage()
		{
			// With the InviteMessage layout, the Description text doubles as the invite message;
			// otherwise the explicit InviteMessage property is used.
			return this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage?
				this.Description :
				this.InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			switch ( this.DescriptionLayout)
			{
				// None and InviteMessage both produce no label, since the description is either
				// hidden or shown inside the field.
				case DescriptionLayoutEnum.None:
				case DescriptionLayoutEnum.InviteMessage:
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
                // Any other layout value throws, naming the layout and the node's InternalName.
                default:
					throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
			}
		}

		public string GetSDTVariableName()
		{
			// The node must sit under an ancestor that defines the SDT, such as an SDT grid or an
			// attributes node, or no variable name can be built.
			BaseDesignerNode sdtDefiner = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);

			if (sdtDefiner == null)
			{
				// Placing the node elsewhere fails layout generation with a message naming the
				// Field.
				throw new SDPanelDesignerException(String.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, this.Field));
			}

			// The variable name is built from the definer node recursively, not from this node.
			return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefiner);
		}

		public override int GetHelpPageId()
		{
			// A fixed help page id for this node type.
			return 20310;
		}
	}
}
