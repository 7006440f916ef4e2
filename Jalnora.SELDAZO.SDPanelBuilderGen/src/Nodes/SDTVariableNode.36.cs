/*
 * Describes a designer node that binds one control to a field of an SDT variable and turns it into
 * panel layout text. Each property is kept in a property bag through GetPropertyValue and
 * SetPropertyValue. Missing values are filled by GetDefaultValue, which derives the SDT reference
 * and field path through SDTHandlingHelper and takes the description layout from a parent
 * AttributesNode. FieldSpecifier's default is built from Field, and Description's default depends
 * on both SDT and FieldSpecifier. GetLayout then passes the resolved values to
 * SDLayoutHelper.Variable.
 */
using System;
using System.ComponentModel;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Windows.Forms;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.Common.UDM.Composition;
using Jalnora.SELDAZO.SDPanelBuilderGen.UDM.Composition;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Entities;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Core.UI;
using Jalnora.Packages.Patterns.WorkWithDevices;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.Common;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Reasoning;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("Variable", ControlType_Enum.gxVariable, ControlVisibilityType_Enum.gxEditable, "SDTVar_{InternalName}", true)]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
	{
		#region Properties

		public override string InternalCaption 
		{
			get
			{
				// Uses "SdtName.FieldSpecifier" only when the SDT reference, its name and
				// FieldSpecifier are all present, so an SDT named Order with specifier
				// Lines.Amount gives "Order.Lines.Amount". In every other case the base caption is
				// used.
				return (SDT != null && !string.IsNullOrEmpty(SDT.GetName(this.FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier)) ? string.Format("{0}.{1}", SDT.GetName(this.FormDesignerPart.Model), FieldSpecifier) : (string)base.InternalCaption; 
			}
		}

		/// <summary>
		/// Read-only in the grid, so its value normally comes from the "SDT" branch of
		/// GetDefaultValue, which asks SDTHandlingHelper.GetSDTReference using this node.
		/// </summary>
		[NodePropertyDefinition(NotNull = true), ReadOnly(true), KBObjectReferenceSettings(typeof(SDT))]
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
        /// Read-only and derived from Field in GetDefaultValue, which prefixes Field with the path
        /// the helper reports for this node.
        /// </summary>
        [NodePropertyDefinition(NotNull = true), ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[Category("Form"), NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition, Category("Form"), DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[Category("Form"), NodePropertyDefinition, DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition, Category("Form"), DefaultValue(true)]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		/// <summary>
		/// Hidden by IsVisibleProperty when DescriptionLayout is InviteMessage, because
		/// GetInviteMessage then uses Description as the invite text instead.
		/// </summary>
		[NodePropertyDefinition, Category("Form"), DefaultValue(""), BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}
		
		[NodePropertyDefinition, Category("Appearance"), Description("Class"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseClassType(BaseClassTypesEnum.Container)]
		public ClassType Theme
		{
			// Read through GetClassType rather than GetPropertyValue, unlike the other properties
			// here.
			get { return (ClassType)GetClassType(this, "Theme"); }
			set	{ SetPropertyValue("Theme", value); }
		}

        [NodePropertyDefinition, Category("Appearance"), DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode { get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); } set { SetPropertyValue("InvisibleMode", value); } }


		#endregion

		#region Methods
		/// <summary>
		/// Returns false only for InviteMessage while DescriptionLayout is InviteMessage, and true
		/// for every other property and layout combination.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return (propertyName != "InviteMessage" || DescriptionLayout != DescriptionLayoutEnum.InviteMessage);
		}

		/// <summary>
		/// Reads SDT, FieldSpecifier and Field from the bag that is passed in rather than from this
		/// node. It returns true only when it produced a non-null value, and for Description only
		/// when that value is also non-empty.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			KBObjectReference sdtRef = null;
			string fieldSpecifier = string.Empty;
			
			if (propertyName == "Enabled")
			{
				value = (object)true;
			}
			else if (propertyName == "Description")
			{
				value = "";
				// If the SDT cannot be resolved or FieldSpecifier is null, value stays "" and the
				// method returns false.
				SDT sdt = (SDT)SDTHandlingHelper.GetSDTFromReference(FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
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
					catch(System.Exception){
						// Any failure while looking up the item is turned into "no default" rather
						// than passed up to the caller.
						value = null;
						return false;
					}
				}
				return !string.IsNullOrEmpty((string)value);
			}
			else if (propertyName == "SDT")
			{
				sdtRef = null;
				// The helper fills both outputs, but this branch uses only the reference.
				SDTHandlingHelper.GetSDTReference(this, out sdtRef, out fieldSpecifier);
				value = sdtRef;
			}
			else if (propertyName == "FieldSpecifier")
			{
				sdtRef = null;
				SDTHandlingHelper.GetSDTReference(this, out sdtRef, out fieldSpecifier);

				// For example, a helper path of "Items" and Field "Price" give "Items.Price",
				// while an empty path gives just "Price".
				if (!string.IsNullOrEmpty(fieldSpecifier))
				{
					value = fieldSpecifier + "." + properties.GetPropertyValue<string>("Field");
				}
				else
				{
					value = properties.GetPropertyValue<string>("Field");
				}
			}
			else if (propertyName == "DescriptionLayout")
			{			
				value = null;
					
				// With no AttributesNode parent, value stays null and the method reports no
				// default.
				AttributesNode parentAttrGrid = GetParent<AttributesNode>();
				if (parentAttrGrid != null)
				{
					value = parentAttrGrid.DescriptionsLayout;
				}
			}
			else
			{
				// Property names not handled above have no default from this node.
				value = null;
				return false;
			}

			return (value != null);
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The size and layout root arguments are not used here. This call can throw through
			// GetSDTVariableName when the node has no defining node, or through GetLabelPosition
			// when the layout value is unmapped.
			return SDLayoutHelper.Variable(GetSDTVariableName(), GetLabelPosition(), Description, Readonly, Theme, Visible, InvisibleMode, true, GetInviteMessage(), SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier), null);
		}

		private string GetInviteMessage()
		{
			// With the InviteMessage layout, Description becomes the invite text; with any other
			// layout, the InviteMessage property is used.
			return (DescriptionLayout != DescriptionLayoutEnum.InviteMessage ? InviteMessage : Description);
		}

		private LabelPositionEnum GetLabelPosition()
		{
			switch (DescriptionLayout)
			{
				// InviteMessage maps to no label because the description is already shown as the
				// invite text.
				case DescriptionLayoutEnum.InviteMessage:
				case DescriptionLayoutEnum.None: return LabelPositionEnum.None;

				case DescriptionLayoutEnum.Bottom: return LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.Left: return LabelPositionEnum.Left;
				case DescriptionLayoutEnum.Right: return LabelPositionEnum.Right;
				case DescriptionLayoutEnum.Top: return LabelPositionEnum.Top;
				case DescriptionLayoutEnum.PlatformDefault: return LabelPositionEnum.PlatformDefault;

				// Any layout value not listed above stops layout generation with a message naming
				// the value and this node.
				default: throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
			}
		}

		public string GetSDTVariableName()
		{
			// The variable name is taken from the node that defines the SDT. Without such a node
			// the name cannot be built, so an exception naming Field is thrown.
			BaseDesignerNode attributesGridDefinerNode = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);

			if (attributesGridDefinerNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, this.Field));
			else
				return SDTHandlingHelper.GetSDTVariableName_recursive(attributesGridDefinerNode);
		}

		public override int GetHelpPageId()
		{
			return 20310;
		}

		#endregion
	}
}
