/*
 * A designer node for a form variable bound to one item of an SDT, with its settings kept in the
 * base node's property bag through GetPropertyValue and SetPropertyValue. GetDefaultValue fills
 * unset properties from context: the SDT reference and data item name come from SDTHandlingHelper,
 * Description from the SDT item, and DescriptionLayout from an enclosing AttributesNode.
 * InternalValidateData warns when the referenced SDT lacks the item named by FieldSpecifier.
 * GetLayout turns the settings into variable layout output through SDLayoutHelper.Variable, and it
 * throws unless the node sits under a node that SDTHandlingHelper accepts as the SDT definer.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Xml;
	using LanviRa.Resources;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.UI.Framework.Core;
	using Artech.Common.Diagnostics;
	using Artech.Common.Properties;
	using Artech.Genexus.Common.Objects;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
	using Artech.Genexus.Common.Types;
	using Artech.Genexus.Common.Parts.SDT;
	using Jalnora.SELDAZO.ObjectDesigner;

	[NodeDefinitionAttribute("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof (Icons), InternalNameVisible=false, 
		InternalNameDescription="Name", CaptionProperties="InternalName:Field")]
	[ControlDef("Variable", ControlType_Enum.Form, ControlVisibilityType_Enum.Focusable, "SDTVar_{InternalName}", true)]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
	{
		/// <summary>
		/// Falls back to the base caption when the SDT is unset, its name is empty or
		/// FieldSpecifier is empty; otherwise joins them, so SDT "Customer" with FieldSpecifier
		/// "Address.City" shows "Customer.Address.City".
		/// </summary>
		public override string InternalCaption{ get { return SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier) ? base.InternalCaption : string.Format("{0}.{1}",SDT.GetName(FormDesignerPart.Model), FieldSpecifier);}} 

		#region Properties
		/// <summary>
		/// Read-only here; its default comes from the "SDT" branch of GetDefaultValue, which takes
		/// the reference that SDTHandlingHelper finds for this node.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = true)]
		[ReadOnly(true)]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference SDT 
		{
			get { return GetPropertyValue<KBObjectReference>("SDT");}
			set { SetPropertyValue("SDT", value);} 
		}

		[NodePropertyDefinition(NotNull = true)]
		public string Field 
		{
			get { return GetPropertyValue<string>("Field");}
			set { SetPropertyValue("Field", value);} 
		}

		/// <summary>
		/// Defaults from Field through GetDefaultValue, prefixed with the data item name when there
		/// is one.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[NodePropertyDefinition(NotNull = true)]
		[ReadOnly(true)]
		public string FieldSpecifier 
		{
			get { return GetPropertyValue<string>("FieldSpecifier");}
			set { SetPropertyValue("FieldSpecifier", value);} 
		}

		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		[NodePropertyDefinition()]
		public string Description
		{ 
			get { return GetPropertyValue<string>("Description");}
			set { SetPropertyValue("Description",value);} 
		}

		[Category("Form")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{ 
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout");}
			set { SetPropertyValue("DescriptionLayout",value);} 
		}
		[Category("Form")]
		[NodePropertyDefinition()]
		[DefaultValue(true)]
		public bool Visible
		{ 
			get { return GetPropertyValue<bool>("Visible");}
			set { SetPropertyValue("Visible",value);} 
		}

		[Category("Form")]
		[NodePropertyDefinition()]
		[DefaultValue(false)]
		public bool NoSkip
		{ 
			get { return GetPropertyValue<bool>("NoSkip");}
			set { SetPropertyValue("NoSkip",value);} 
		}

		[Category("Form")]
		[NodePropertyDefinition()]
		[DefaultValue(true)]
		public bool Readonly
		{
			get{ return GetPropertyValue<bool>("Readonly"); }
			set{ SetPropertyValue("Readonly",value);}
		}

		/// <summary>
		/// IsVisibleProperty hides this when DescriptionLayout is InviteMessage, because
		/// GetInviteMessage then uses Description instead.
		/// </summary>
		[Category("Form")]
		[NodePropertyDefinition()]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); } 
			set { SetPropertyValue("InviteMessage", value);}
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseClassType(BaseClassTypesEnum.Edit)]
		[Description("Class")]
		[Category("Appearance")]
		public ClassType Theme
		{
			// Read through GetClassType rather than a plain bag lookup, so the stored value is
			// resolved as a class of the Edit base type.
			get { return (ClassType)GetClassType(this, "Theme");}
			set{ SetPropertyValue("Theme",value);}
		}

		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[NodePropertyDefinition()]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			} 
			set { SetPropertyValue("InvisibleMode", value);}
		}
		#endregion

		#region Methods
		// properties visibility handling
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every other property stays visible.
			if(propertyName == "InviteMessage")
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;

			return true;
		}

		/// <summary>
		/// Returns true only when a usable default was found; for Description that also means a
		/// non-empty string, and unhandled names return false with a null value.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Description")
			{
				// Starts empty so that a missing SDT, a null FieldSpecifier or a missing item all
				// end in a false result below.
				value = "";
				SDT obj = (SDT)SDTHandlingHelper.GetSDTFromReference(FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
				if (obj != null)
				{
					if (properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						try
						{
							// A lookup that throws counts as having no default rather than letting
							// the error escape.
							SDTItem item = (SDTItem)SDTHandlingHelper.GetSDTItem(obj, properties.GetPropertyValue<string>("FieldSpecifier"));
							if (item != null)
								value = item.Description;
						}
						catch (System.Exception)
						{
							value = null;
							return false;
						}
					}
				}
				return !string.IsNullOrEmpty((string) value);
			}
			else if (propertyName == "SDT")
			{
				KBObjectReference sdtRef;
				string dataItemName;
				SDTHandlingHelper.GetSDTReference(this, out sdtRef, out dataItemName);
				value = sdtRef;
			}
			else if (propertyName == "FieldSpecifier")
			{
				KBObjectReference sdtRef;
				string dataItemName;
				SDTHandlingHelper.GetSDTReference(this, out sdtRef, out dataItemName);
				// With data item "Items" and Field "Price" this gives "Items.Price"; with no data
				// item it is just "Price".
				value = string.IsNullOrEmpty(dataItemName) ? Field : dataItemName + "." + Field;
			}
			else if (propertyName == "DescriptionLayout")
			{
				value = null;
				// Inherits the layout set on the nearest AttributesNode ancestor; with no such
				// ancestor the value stays null and the method returns false.
				AttributesNode attributesParent = GetParent<AttributesNode>();
				if (attributesParent != null)
					value = attributesParent.DescriptionsLayout;
			}
			else
			{
				value = null;
				return false;
			}
			return value != null;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
            bool result = base.InternalValidateData(output);
			// A missing SDT object and a missing item both lead to the same warning below.
			SDT sdt = SDT.GetKBObject(Model) as SDT;
			object item;
			if (sdt != null) { item = SDTHandlingHelper.GetSDTItem(sdt, FieldSpecifier); }
			else
			{
				item = null;
			}
			
			// Reported only as a warning, yet it still makes validation return false.
			if (item == null)
			{				output.Add(new OutputError(string.Format(Messages.SDTUsedInVariableDoestNotContainItem, SDT.GetName(Model), FieldSpecifier), MessageLevel.Warning, new FormDesignerPosition(this)));
				result = false;
			}
			return result;
		}

		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			// Control settings from a ControlInfoNode child, if one exists, are added to the extra
			// properties passed to the layout.
			AddControlInfoToProperties(props);
			// Format: <variable name="[SDT Grid Variable Name]" description="[Label Position]" readonly="[True | False]"
			// 	       theme="[Class name]" visible="[True | False]" inviteMessage="[Message for empty editbox]"
			// 	       invisibleMode="Collapse | KeepSpace" noSkip="[True | False]"; fieldSpecifier="[Sdt].[Item.SubItem]" />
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
				props);
		}

		void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
				controlInfo.SetControlInfoProperties(props);
		}

		private string GetInviteMessage()
		{
			// When the layout is InviteMessage the description is shown inside the empty edit box
			// instead of as a label.
			return DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? Description : InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// InviteMessage and None both give no label, since in the first case the description
			// is already used as the invite message; any other value not listed here throws.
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
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName)); 
			}
		}

		public string GetSDTVariableName()
		{
			// The variable name comes from the node that defines the SDT, for example an SDT grid
			// or attributes node as the error message says, so a node placed elsewhere cannot
			// produce layout.
			BaseDesignerNode sdtDefinerNode = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this); 
			if (sdtDefinerNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, Field));
			return (string)SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefinerNode);
		}
		#endregion

		public override int GetHelpPageId()
		{
			// Fixed help page id for this node type.
			return 20310;
		}
	}
}
