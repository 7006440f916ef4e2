/*
 * Supplies default values for the properties of a designer node bound to one field of an SDT
 * variable, for any property that has no explicit value. GetDefaultValue picks each default by
 * property name, drawing on the web panel designer settings, the parent SDT and its level, the
 * object named by BasedOn, the node's position in the tree and the generator settings.
 * PropertyToSDTITem and IsImageVariable support the AlternateText branch by resolving the bound
 * SDT item and testing whether its BasedOn object holds a bitmap. The class attributes declare the
 * node's controls and variables, each with a name template built around the {InternalName}
 * placeholder.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.UI.Framework.Forms;

using Jalnora.SELDAZO.ObjectDesigner.UI.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UI.Forms.UserControls.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Languages.Core;
using Jalnora.SELDAZO.ObjectDesigner.CodeGenerator;
using Jalnora.SELDAZO.ObjectDesigner.CodeGenerator.BlockReferences;
using Jalnora.SELDAZO.ObjectDesigner.CodeGenerator.Parsing;
using Jalnora.SELDAZO.ObjectDesigner.Utils;

using CodeGeneratorControlType = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Interfaces.Progress;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Validations;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utilities;
using Jalnora.Common.Framework.Commands;
using Jalnora.Architecture.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Types;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.CustomTypes;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Dependencies;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Conditions;
using Jalnora.SELDAZO.ObjectDesigner.IO;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Help;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinitionAttribute
	(
		"SDTVariable", 
		false,
		"LanviRa.Resources.Icons, SDT",
		typeof( Icons ),
		InternalNameVisible=false,
		InternalNameDescription="Name",
		CaptionProperties = "SDT:Field"
	)]

	[ControlDef( "RequiredTextBlock", CodeGeneratorControlType.CSharp, ControlVisibilityType_Enum.ShowHideControl, 
							"TextBlock_var_Required_{InternalName}", true)]
	[ControlDef( "RunTimeSelectorTextBlock", CodeGeneratorControlType.CSharp, ControlVisibilityType_Enum.ShowHideControl, 
							"RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef( "TableContainer", CodeGeneratorControlType.CSharp, ControlVisibilityType_Enum.ShowHideControl, 
							"Table_Container_{InternalName}", true)] 
	[ControlDef( "Label", CodeGeneratorControlType.CSharp, ControlVisibilityType_Enum.ShowHideControl, 
							"TextBlock_var_{InternalName}", true)]
	[ControlDef( "Variable", CodeGeneratorControlType.CSharp, ControlVisibilityType_Enum.ShowHideControl, 
							"SDTVar_{InternalName}" , true)]
	[ControlDef( "LeftText", CodeGeneratorControlType.CSharp, ControlVisibilityType_Enum.ShowHideControl, 
							"{InternalName}_var_LeftText" , true)]
	[ControlDef( "ContextHelpImage", CodeGeneratorControlType.CSharp, ControlVisibilityType_Enum.ShowHideControl, 
							"{InternalName}_var_ContextHelpImage" , true)]
	[ControlDef( "RightText", CodeGeneratorControlType.CSharp, ControlVisibilityType_Enum.ShowHideControl, 
							"{InternalName}_var_RightText" , true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ShowHideVariable, "S_{InternalName}",true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.ShowHideVariable, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", CodeGeneratorControlType.CSharp, ControlVisibilityType_Enum.ShowHideControl,
							 "{InternalName}_GridSettingsContainer", true)] 
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ShowHideVariable, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", CodeGeneratorControlType.CSharp, ControlVisibilityType_Enum.ShowHideControl,
							 "{InternalName}_ColumnsFilterSection", true)] 
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.ShowHideVariable, "GridKey_{InternalName}", true)]

	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn
	{
		#region INodeGetDefaultValue

		// A true result means value holds the default. Most branches return value != null, while
		// Height, Width, AutoResize, Theme and the Show* flags always return true. Any property
		// name without a case throws instead of returning false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
					// Part must be a FormDesignerPart, or the cast throws; RequiredSymbolTheme
					// below reads the same settings object.
					case "RequiredSymbol":
					{
						WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.RequiredSymbol;
						return value != null;
					}
					case "RequiredSymbolTheme":
					{
						WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.RequiredSymbolTheme;
						return value != null;
					}
					// Only the SDT reference is used here; the level returned through parentLevel
					// is discarded.
					case "SDT":
					{
						string parentLevel;
						value = GetParentSDTAndLevel(this, out parentLevel);
						return value != null;
					}
					// The parent level becomes a dotted prefix: level "Items" with Field "Price"
					// gives "Items.Price", and an empty level gives "Price". With a level and a
					// null Field the result is "Items." and still returns true.
					case "FieldSpecifier":
					{
						string parentLevel = string.Empty;
						GetParentSDTAndLevel(this, out parentLevel);
						if (!string.IsNullOrEmpty(parentLevel))
						{
							value = parentLevel + "." + properties.GetPropertyValue<string>("Field");
						}
						else
						{
							value = properties.GetPropertyValue<string>("Field");
						}
						return value != null;
					}
					// The is check also matches subclasses of GridColumnsNode, unlike the exact
					// type test in the Theme branch.
					case "Height":
					case "Width":
					{
						Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference basedOnRef = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
						if (basedOnRef == null || Parent is GridColumnsNode)
						{
							value = "";
							return true;
						}
						// The width or height comes from the based-on object's GxWidth or GxHeight
						// property, chosen by the requested name.
						KBObject basedOn = Part.Model.Objects.Get(basedOnRef.Key);
						value = basedOn.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
						return true;
					}
					// With no BasedOn reference, auto-resize defaults to on.
					case "AutoResize":
					{
						Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference basedOnRef = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
						if (basedOnRef == null)
						{
							value = (object)true;
							return true;
						}
						KBObject basedOn = Part.Model.Objects.Get(basedOnRef.Key);
						value = (object)basedOn.GetPropertyValue<bool>("AutoResize");
						return true;
					}
					case "DescriptionTheme":
						value = GetDefaultDescriptionThemeValue();
						return true;
					// Any setting value other than exactly "No", including null, enables the date
					// picker.
					case "DatePicker":
						value = (object)(Part.GeneratorSettings.GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No");
						return true;
					case "Theme":
					{
						// Exact type comparison, so a subclass of GridColumnsNode falls through to
						// the checks below.
						if (Parent.GetType() == typeof(GridColumnsNode))
						{
							// This reads the node's own SDT and FieldSpecifier rather than the
							// property bag passed in.
							SDTItem item = GetSDTFromReference(SDT).GetItem(FieldSpecifier);
							if (item != null && item.Type == eDBType.BITMAP)
							{
								value = new ClassType(Part.Model, "Attribute_Image_Grid");
							}
							else
							{
								value = new ClassType(Part.Model, "Attribute_Grid");
							}
							return true;
						}

						// The nearest AttributesNode ancestor decides between the box class used
						// in grids and multiple selections and the class chosen per item type from
						// the four names given.
						AttributesNode attributesNode = GetParent<AttributesNode>();
						if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
						{
							value = new ClassType(Part.Model, "Attribute_Box");
						}
						else
						{
							value = GetDefaultThemeForItem(Part.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
						}
						return true;
					}
					// Starting from an empty string means a missing SDT, FieldSpecifier or item
					// returns false rather than a null description.
					case "Description":
					{
						value = "";
						Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("SDT"));
						if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
						{
							try
							{
								SDTItem item = sdt.GetItem(properties.GetPropertyValue<string>("FieldSpecifier"));
								if (item != null)
								{
									value = item.Description;
								}
							}
							catch (System.Exception)
							{
								value = null;
								return false;
							}
						}
						return !string.IsNullOrEmpty((string)value);
					}
					// Only the first child of the parent is shown on extra small screens by
					// default.
					case "ShowInExtraSmall":
						value = (object)(Parent.Children.First() == (object)this);
						return true;
					// The defaults chain downward: ShowInSmall copies ShowInMedium, which copies
					// ShowInLarge, so one value set on Large carries to both.
					case "ShowInMedium":
						value = (object)properties.GetPropertyValue<bool>("ShowInLarge");
						return true;
					case "ShowInSmall":
						value = (object)properties.GetPropertyValue<bool>("ShowInMedium");
						return true;
					case "Readonly":
						value = (object)true;
						return true;
					// Both theme branches always build a ClassType, so this case and the next
					// always return true; the abstract generator uses SideLabel for both side
					// texts.
					case "LeftTextTheme":
						if ((Part.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
						{
							value = new ClassType(Part.Model, "TextBlock_LeftText");
						}
						else
						{
							value = new ClassType(Part.Model, "SideLabel");
						}
						return value != null;
					case "RightTextTheme":
						if ((Part.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
						{
							value = new ClassType(Part.Model, "TextBlock_RightText");
						}
						else
						{
							value = new ClassType(Part.Model, "SideLabel");
						}
						return value != null;
					// Alternate text defaults to the description only when the bound field is an
					// image; for any other field value stays null and the method returns false.
					case "AlternateText":
					{
						value = null;
						var e = PropertyToSDTITem(properties);
						if (e != null && IsImageVariable(e.BasedOn, Part.Model))
						{
							value = properties.GetPropertyValue<string>("Description");
						}
						return value != null;
					}

					// The message carries the unknown property name and the node's Name.
					default:
						throw new WebPanelDesignerException(string.Format(Messages.GetDefaultValue_Error, propertyName, Name));
			}
		}

		// Resolves the SDT item from the bag's SDT and FieldSpecifier values, returning null when
		// either is missing or GetItem finds nothing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("SDT"));
			if (sdt == null)
			{
				return null;
			}
			if (properties.GetPropertyValue<string>("FieldSpecifier") == null)
			{
				return null;
			}
			return sdt.GetItem(properties.GetPropertyValue<string>("FieldSpecifier"));
		}

		// Unlike the Height and Width branch, this takes the BasedOnReference type from
		// Jalnora.Genexus.Common.CustomTypes. A null reference or a key that resolves to no object
		// gives false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef == null)
			{
				return false;
			}
			KBObject kbObject = model.Objects.Get(basedOnRef.Key);
			if (kbObject == null)
			{
				return false;
			}
			// A bitmap Domain counts as an image; any other object must be an Attribute of type
			// BITMAP for the result to be true.
			if (kbObject is Domain && (kbObject as Domain).Type == eDBType.BITMAP)
			{
				return true;
			}
			if (!(kbObject is Jalnora.Genexus.Common.Objects.Attribute))
			{
				return false;
			}
			return (kbObject as Jalnora.Genexus.Common.Objects.Attribute).Type == eDBType.BITMAP;
		}

		#endregion
	}
}
