/*
 * Supplies default values for the properties of a designer node that shows one field of an SDT
 * variable, and finds the SDT item behind that field. GetDefaultValue switches on the property
 * name and builds each value from one of several sources: the node's SDT reference and field path,
 * its BasedOn object, its position in the node tree, the designer part's settings and root form
 * type, or a property of the KB object. Some defaults read other entries of the same property bag,
 * such as FieldSpecifier, Field, Description or ShowInLarge. PropertyToSDTITem and IsImageVariable
 * serve the AlternateText case.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Complex;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Parts.CommonLayout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Node for the Variables' SDT
	/// </summary>
	[NodeDefinitionAttribute("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof (LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = @"SDT:Field")]
	[ControlDefAttribute("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ReadOnly, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDefAttribute("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ReadOnly, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDefAttribute("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ReadOnly, "Table_Container_{InternalName}", true)]
	[ControlDefAttribute("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ReadOnly, "TextBlock_var_{InternalName}", true)]
	[ControlDefAttribute("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ReadOnly, "SDTVar_{InternalName}", true)]
	[ControlDefAttribute("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_var_LeftText", true)]
	[ControlDefAttribute("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDefAttribute("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_var_RightText", true)]
	[VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
	[VariableDefAttribute("IsVisibleSDTVariable", VariableVisibilityType_Enum.Visible, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDefAttribute("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_GridSettingsContainer", true)]
	[VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
	[ControlDefAttribute("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDefAttribute("GridKeySDT", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn
	{
		#region ISDTVariableNode Members
		/// <summary>
		/// Gets the default value for the specified property
		/// </summary>
		/// <param name="properties">Node properties container</param>
		/// <param name="propertyName">Property name</param>
		/// <param name="value">Default value</param>
		/// <returns>True, if there is a default value. False otherwise.</returns>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Each case sets value and returns whether a usable default exists; an unhandled
			// property name ends in the exception at the bottom.
			switch (propertyName)
			{
				case "SDT":
					// Only the SDT returned by GetParentSDTAndLevel is kept; the level output is
					// discarded, and a null SDT means no default.
					value = GetParentSDTAndLevel(this, out _);
					return value != null;
				case "FieldSpecifier":
					// The parent level is joined to Field with a dot, so level "Items" and Field
					// "Name" give "Items.Name"; an empty or null level gives just the Field value.
					string parentLevel = string.Empty;
					GetParentSDTAndLevel(this, out parentLevel);
					if (string.IsNullOrEmpty(parentLevel))
						value = properties.GetPropertyValue<string>("Field");
					else
						value = parentLevel + "." + properties.GetPropertyValue<string>("Field");
					return value != null;
				case "Description":
					// Starting from an empty string means a missing SDT, FieldSpecifier or item
					// falls through to the check at the end and reports no default.
					value = "";
					Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
					if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						// Any exception from the lookup or the cast is swallowed and reported as
						// no default, with value set to null.
						try
						{
							SDTItem sdtItem = (SDTItem)sdt.GetItem(properties.GetPropertyValue<string>("FieldSpecifier"));
							if (sdtItem != null)
								value = sdtItem.Description;
						}
						catch
						{
							value = null;
							return false;
						}
					}
					// An empty description counts the same as none.
					return !string.IsNullOrEmpty((string)value);
				case "Width":
				case "Height":
					Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference basedOnRef = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
					// Outside grid columns, and only when BasedOn is set, the size is copied from
					// the GxWidth or GxHeight property of the BasedOn object; otherwise it is an
					// empty string, and both paths return true.
					if (basedOnRef != null && !(Parent is GridColumnsNode))
					{
						KBObject basedOnObject = basedOnRef.GetKBObject(this.Model);
						value = basedOnObject.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
					}
					else
						value = "";
					return true;
				case "Theme":
					// This is an exact type match, so a subclass of GridColumnsNode skips this
					// branch; the size case above uses "is" and so also matches subclasses.
					if (Parent.GetType() == typeof(GridColumnsNode))
					{
						SDTItem columnItem = (SDTItem)GetSDTFromReference(SDT).GetItem(FieldSpecifier);
						// Bitmap columns get the image grid class; every other column, including
						// one whose item is not found, gets the plain grid class.
						if (columnItem != null && columnItem.Type == eDBType.BITMAP)
							value = new ClassType(this.Model, "Attribute_Image_Grid");
						else
							value = new ClassType(this.Model, "Attribute_Grid");
						return true;
					}
					AttributesNode attributesNode = this.GetParent<AttributesNode>();
					// Under an attributes group whose parent is a grid or a multiple selection
					// node the box class is used; otherwise GetDefaultThemeForItem chooses among
					// plain, date, datetime and checkbox classes.
					if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
						value = new ClassType(this.Model, "Attribute_Box");
					else
						value = GetDefaultThemeForItem(this.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
					return true;

				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;
				case "RequiredSymbol":
					// The cast requires the designer part to be a FormDesignerPart; the symbol and
					// its theme come from its WebPanelDesignerSettings.
					value = ((FormDesignerPart)DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().RequiredSymbol;
					return value != null;
				case "RequiredSymbolTheme":
					value = ((FormDesignerPart)DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().RequiredSymbolTheme;
					return value != null;
				case "LeftTextTheme":
					// Main forms use SideLabel on both sides; other form types get separate left
					// and right classes.
					if ((DesignerPart.RootNode as WebFormNode).WebFormType != WebFormGenerators_Enum.Main)
						value = new ClassType(Model, "TextBlock_LeftText");
					else
						value = new ClassType(Model, "SideLabel");
					return value != null;
				case "RightTextTheme":
					if ((DesignerPart.RootNode as WebFormNode).WebFormType != WebFormGenerators_Enum.Main)
						value = new ClassType(Model, "TextBlock_RightText");
					else
						value = new ClassType(Model, "SideLabel");
					return value != null;
				case "Readonly":
					value = true;
					return true;
				case "AutoResize":
					// With BasedOn set, the BasedOn object's own AutoResize value is used; without
					// it the default is true.
					if (properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn") != null)
					{
						//BasedOn's AutoResize
						KBObject attr = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn").GetKBObject(this.Model);
						value = attr.GetPropertyValue<bool>("AutoResize");
					}
					else
						value = true;
					return true;
				case "AlternateText":
					value = null;
					// Only image fields default their alternate text to the Description property.
					SDTItem imageItem = PropertyToSDTITem(properties);
					if (imageItem != null && IsImageVariable(imageItem.BasedOn, this.Model))
						value = properties.GetPropertyValue<string>("Description");
					return value != null;
				case "ShowInMedium":
					// Each smaller screen size copies the next larger one, so ShowInLarge false
					// carries down to Medium and then Small unless those are set.
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInExtraSmall":
					// Only the first child of the parent node is shown on extra small screens by
					// default.
					value = this.Parent.Children.First() == this;
					return true;
				case "DatePicker":
					// The date picker is on unless the KB object's property is exactly "No", so a
					// null value also turns it on.
					value = DesignerPart.KBObject.GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No";
					return true;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.MissingPropertyHandling, propertyName, this.KeyProperty));
			}
		}

		// Performs the same lookup as the Description case but without a try/catch, so lookup
		// errors reach the caller; it returns null when there is no SDT or no FieldSpecifier.
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));

			if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
				return (SDTItem)sdt.GetItem(properties.GetPropertyValue<string>("FieldSpecifier"));

			return null;
		}

		#endregion

		private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
		{
			KBObject sdtKbo = null;
			// sdtKbo is assigned inside the condition and then tested as an Attribute or a Domain;
			// either one with a bitmap type makes the variable an image, and a null reference
			// gives false.
			if (basedOnRef != null && (((sdtKbo = basedOnRef.GetKBObject(model)) is Jalnora.Genexus.Common.Objects.Attribute) && (((Jalnora.Genexus.Common.Objects.Attribute)sdtKbo).TypeAsEnum == eDBType.BITMAP)
					  || (sdtKbo is Domain) && ((Domain)sdtKbo).TypeAsEnum == eDBType.BITMAP))
			{
				return true;
			}

			return false;
		}
	}
}
