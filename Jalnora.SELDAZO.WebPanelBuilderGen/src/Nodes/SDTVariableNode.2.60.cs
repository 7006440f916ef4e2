/*
 * Supplies default values for this node's designer properties, chosen by property name in one
 * switch. Several defaults are derived from other values already in the property bag:
 * FieldSpecifier from Field, Description from the SDT item that SDT and FieldSpecifier point to,
 * and each smaller ShowIn flag from the next larger one. Other defaults come from the parent SDT,
 * the parent's designer settings, the based-on object, or the generated form language.
 * PropertyToSDTITem and IsImageVariable support the AlternateText case.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using LanviRa.Utils;
using Artech.Common.Helpers.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Enums;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Exceptions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Objects.Patterns;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Interfaces;
using LanviRa.ModuleCore;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Hidden, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Hidden, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_RightText", true)]
	[ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "SDTVar_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "Table_Container_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_ContextHelpImage", true)]
	public partial class SDTVariableNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator,
																			IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		#region INodeGetDefaultValue Members

		/// <summary>
		/// Cases that end in break return whether value is non-null. Description returns whether it
		/// is non-empty. DescriptionTheme, Width/Height and Theme return true whatever value holds.
		/// A name with no case throws instead of returning false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch(propertyName)
			{
				case "SDT":
					// The value is the parent SDT reference returned by the call; the name it
					// outputs is not used here.
					value = GetParentSDTAndLevel(this, out string sdtName);
					break;

				case "FieldSpecifier":
					// With parent name "Customer" and Field "Name" the default is "Customer.Name";
					// with no parent name it is just the Field value.
					string parentSdtName = string.Empty;
					GetParentSDTAndLevel(this, out parentSdtName);
					if (!string.IsNullOrEmpty(parentSdtName))
						value = parentSdtName + "." + properties.GetPropertyValue<string>("Field");
					else
						value = properties.GetPropertyValue<string>("Field");
					break;

				case "Description":
					value = "";
					// This default can only resolve after SDT and FieldSpecifier have values in
					// the bag; until then it stays empty and the method returns false.
					SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
					if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						try
						{
							SDTItem descriptionItem = sdt.Get(properties.GetPropertyValue<string>("FieldSpecifier"));
							if (descriptionItem != null)
								value = descriptionItem.Description;
						}
						catch (System.Exception)
						{
							// A failing lookup yields no default instead of letting the exception
							// escape.
							value = null;
							return false;
						}
					}
					// An item with an empty description counts as having no default.
					return !string.IsNullOrEmpty((string)value);

				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;

				case "LeftTextTheme":
					// Forms generated as anything other than HTML4 use TextBlock_LeftText; HTML4
					// forms use SideLabel.
					if (WebFormHelper.GetGeneratedFormLanguage(this.GetRoot() as WebFormNode) != WebFormGenerators_Enum.HTML4)
						value = new ClassType(Model, "TextBlock_LeftText");
					else
						value = new ClassType(Model, "SideLabel");
					break;

				case "RightTextTheme":
					if (WebFormHelper.GetGeneratedFormLanguage(this.GetRoot() as WebFormNode) != WebFormGenerators_Enum.HTML4)
						value = new ClassType(Model, "TextBlock_RightText");
					else
						value = new ClassType(Model, "SideLabel");
					break;

				case "AlternateText":
					// Alternate text is only defaulted for image-typed items, where it copies
					// Description; every other item gets null, so false is returned.
					value = null;

					SDTItem item = PropertyToSDTITem(properties);

					if (item != null && IsImageVariable(item.BasedOn, Model))
						value = properties.GetPropertyValue<string>("Description");

					break;							

				case "RequiredSymbol":
					// The required sign and its colour come from the designer settings held by the
					// parent, not from this node.
					WebPanelDesignerSettings settings = Parent.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RequiredSign;
					break;

				case "RequiredSymbolTheme":
					settings = Parent.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RequiredSignColor;
					break;

				// The ShowIn flags cascade: Medium defaults to Large and Small defaults to Medium.
				// If none is set explicitly, all three follow ShowInLarge.
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>( "ShowInLarge" ) ;
					break;

				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>( "ShowInMedium" ) ;
					break;

				case "ShowInExtraSmall":
					// True only when this node is the first subordinate of a parent SDTNode. Under
					// any other parent the null-conditional gives null, which does not equal this,
					// so the result is false.
					value = ( ( this.GetParent( ) as SDTNode )?.SubordinateSDTNodes.First( ) == this ) ;
					break;

				case "Width":
				case "Height":
					// Without a BasedOn, or inside GridColumnsNode, size defaults to an empty
					// string. Otherwise it reads GxWidth or GxHeight from the based-on object.
					if (properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn") == null || GetParent() is GridColumnsNode)
					{
						value = "";
					}
					else
					{
						KBObject baseOn = Model.Objects.Get(properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn").GetAttributeBaseOn());
						value = baseOn.GetPropertyValue<string>((propertyName == "Width") ? "GxWidth" : "GxHeight");
					}
					return true;

				case "AutoResize":
					// AutoResize is copied from the based-on object and defaults to true when
					// there is none.
					if (properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn") != null)
					{						
						KBObject baseOn = Model.Objects.Get(properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn").GetAttributeBaseOn());
						value = baseOn.GetPropertyValue<bool>("AutoResize");
					}
					else
						value = true;
					break;

				case "Readonly":
					value = true;
					break;

				case "Theme":
					// This is an exact type match, so subclasses of GridColumnsNode take the else
					// branch, unlike the is test in the Width/Height case. This branch reads this
					// node's own SDT and FieldSpecifier, not the bag.
					if (GetParent().GetType() == typeof(GridColumnsNode))
					{
						if (GetSDTFromReference(SDT).Get(FieldSpecifier).Type != eDBType.IMAGE)
							value = new ClassType(Model, "Attribute_Grid");
						else
							value = new ClassType(Model, "Attribute_Image_Grid");
					}
					else
					{
						AttributesNode attributesNode = GetParent<AttributesNode>();
						// Attributes placed directly under a grid or a multiple selection node get
						// Attribute_Box. Anywhere else, the theme is picked by
						// GetDefaultThemeForItem from the four candidate classes passed to it.
						if (attributesNode != null && (attributesNode.GetParent() is BaseGridNode || attributesNode.GetParent() is MultipleSelectionNode))
							value = new ClassType(Model, "Attribute_Box");
						else
							value = GetDefaultThemeForItem(Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
					}
					return true;

				default:
					// The message names both the unhandled property and this node's fully
					// qualified name.
					throw new WebPanelDesignerException(string.Format(MsgPELRETEC_UnhandledProperty, propertyName, this.FullyQualifiedName));
					
			}

			return (value != null);

		}

		/// <summary>
		/// Resolves the bag's SDT and FieldSpecifier to an SDTItem, or null when either is missing.
		/// Unlike the Description case, exceptions from the lookup are not caught here.
		/// </summary>
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));

			if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)						
				return sdt.Get(properties.GetPropertyValue<string>("FieldSpecifier"));

			return null;
		}

		/// <summary>
		/// Loads the object by the reference's full name and treats it as an image only if it is a
		/// Domain or Attribute of IMAGE type. A null reference, or any other kind of object, gives
		/// false.
		/// </summary>
		bool IsImageVariable( Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef , KBModel model )
		{
			KBObject attribute = basedOnRef != null ? model.Objects.Get( basedOnRef.ToKBObjectFullName() ) : null;

			if( attribute is Domain domain )
				return domain.Type == eDBType.IMAGE;

			if( attribute is Jalnora.Genexus.Common.Objects.Attribute att )
				return att.Type == eDBType.IMAGE ;

			return false ;
		}

		#endregion
	}
}
