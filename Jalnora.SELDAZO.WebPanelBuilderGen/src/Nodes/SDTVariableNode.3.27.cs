/*
 * Supplies the default value of each property of an SDT variable node in the web panel designer,
 * with one switch branch per property name and an exception for any name it does not handle.
 * Defaults are drawn from the parent SDT and field path, from the object that BasedOn points at in
 * the model, from the part's designer settings, from the generator of the root form node, or from
 * other values in the same property bag. The two private helpers resolve the SDT item named by the
 * bag and test whether a BasedOn reference points at an image attribute or domain; together they
 * serve the AlternateText default.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.GenexusCommon;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Utility;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.EditionModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Utility;
using LanviRa.Resources;
using System;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Control and variable names are built from templates with {InternalName} filled in, so a node
	// whose internal name is Order gets a Variable control named SDTVar_Order and a
	// RowSelectionVariable named S_Order.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameDescription = "Name", InternalNameVisible = false, CaptionProperties = "SDT:Field")]
	#region ControlDefs
	/// RequiredTextBlock control
	[ControlDef("RequiredTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
	/// RunTimeSelectorTextBlock control
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	/// TableContainer control
	[ControlDef("TableContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
	/// Label control
	[ControlDef("Label", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
	/// Variable control
	[ControlDef("Variable", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]
	/// LeftText control
	[ControlDef("LeftText", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
	/// ContextHelpImage control
	[ControlDef("ContextHelpImage", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage", true)]
	/// RightText control
	[ControlDef("RightText", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
	#endregion
	#region VariableDefs
	/// RowSelectionVariable variable
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
	/// IsVisibleSDTVariable variable
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Visible, "IsVisibleSDTVar_{InternalName}", true)]
	#endregion

	#region ControlDefs
	/// GridSettingsContainer control
	[ControlDef("GridSettingsContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
	#endregion
	#region VariableDefs
	/// SelectionSummaryVariable variable
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
	#endregion

	#region ControlDefs
	/// ColumnsFilterSection control
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
	#endregion
	#region VariableDefs
	/// GridKeySDT variable
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
	#endregion
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, ICustomizableColumn
	{
		// Returns true when the value in the out parameter should be used as the default. Several
		// branches return false when the lookup yields null or an empty description.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "SDT":
					{
						// Only the SDT reference matters here, so the parent variable name is
						// discarded. A null result makes the branch return false.
						value = GetParentSDTAndLevel(this, out string parentVariableName);
						return value != null;
					}

				case "FieldSpecifier":
					{
						string parentVariableName = string.Empty;
						GetParentSDTAndLevel(this, out parentVariableName);
						// A field path is prefixed with the parent variable name when one exists.
						// For example, parent Customer and Field Name give Customer.Name, and with
						// no parent the result is just Name.
						value = !string.IsNullOrEmpty(parentVariableName) ? parentVariableName + "." + properties.GetPropertyValue<string>("Field") : properties.GetPropertyValue<string>("Field");
						return value != null;
					}

				case "Height":
				case "Width":
					{
						// With no BasedOn, or inside a grid column, the size is left empty instead
						// of copied from the attribute or domain.
						if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null || Parent is GridColumnsNode)
						{
							value = "";
							return true;
						}
						BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
						var basedOnObject = (KBObject)Part.Model.Get(basedOn.Value);
						// Width maps to the source object's GxWidth and Height maps to its
						// GxHeight.
						value = basedOnObject.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
						return true;
					}

				case "Theme":
					{
						// This is an exact type comparison, unlike the is test used for Height and
						// Width, so a subclass of GridColumnsNode falls through to the non-grid
						// rules below.
						if (Parent.GetType() == typeof(GridColumnsNode))
						{
							// This uses the node's own SDT and FieldSpecifier properties rather
							// than the values in the property bag. An image-typed item gets the
							// grid image class.
							SDTItem sdtItem = GetSDTFromReference(SDT).GetItemByFullName(FieldSpecifier);
							if (sdtItem != null && sdtItem.Type == eDBType.IMAGE)
							{
								value = new ClassType(Part.Model, "Attribute_Image_Grid");
							}
							else
							{
								value = new ClassType(Part.Model, "Attribute_Grid");
							}
							return true;
						}
						var attributesNode = GetParent<AttributesNode>();
						// An attribute set nested directly in a grid or a multiple selection node
						// gets the box class.
						if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
						{
							value = new ClassType(Part.Model, "Attribute_Box");
						}
						else
						{
							// The helper chooses among the four class names passed to it, which
							// are used outside grids.
							value = GetDefaultThemeForItem(Part.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
						}
						return true;
					}

				case "LeftTextTheme":
					// Only a non-HTML generator gets the dedicated left-text class. The HTML
					// generator uses SideLabel for both side texts.
					if ((Part.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.HTML)
					{
						value = new ClassType(Part.Model, "TextBlock_LeftText");
					}
					else
					{
						value = new ClassType(Part.Model, "SideLabel");
					}
					return value != null;

				case "RightTextTheme":
					if ((Part.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.HTML)
					{
						value = new ClassType(Part.Model, "TextBlock_RightText");
					}
					else
					{
						value = new ClassType(Part.Model, "SideLabel");
					}
					return value != null;

				case "AutoResize":
					{
						// AutoResize is copied from the BasedOn attribute when there is one and
						// defaults to true otherwise.
						BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
						if (basedOn != null)
						{
							var attribute = (KBObject)Part.Model.Get(basedOn.Value);
							value = attribute.GetPropertyValue<bool>("AutoResize");
							return true;
						}
						else
						{
							value = true;
							return true;
						}
					}

				case "RequiredSymbolTheme":
					{
						// The required symbol and its theme come from the web panel designer
						// settings of the part, and the branch fails when that setting is null.
						WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.RequiredSymbolTheme;
						return value != null;
					}

				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;

				case "ShowInExtraSmall":
					// Only the first child of the parent node is shown at the extra-small size by
					// default.
					value = Parent.Children.First() == this;
					return true;

				case "ShowInSmall":
					// Each smaller size inherits the next larger one: Small follows Medium, and
					// Medium follows Large, so setting only ShowInLarge also decides Medium and
					// Small unless they are overridden.
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;

				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;

				case "Readonly":
					value = true;
					return true;

				case "RequiredSymbol":
					{
						WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.RequiredSymbol;
						return value != null;
					}

				case "DatePicker":
					// Any value other than the exact string No enables the date picker, including
					// a missing value.
					value = Part.Model.Environment.TargetModel.GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No";
					return true;

				case "AlternateText":
					{
						value = null;
						// Alternate text defaults to the description only for image fields. Any
						// other field returns false.
						SDTItem theSDTItem = PropertyToSDTITem(properties);
						if (theSDTItem != null && IsImageVariable(theSDTItem.BasedOn, Part.Model))
						{
							value = properties.GetPropertyValue<string>("Description");
						}
						return value != null;
					}

				case "Description":
					{
						value = "";
						var sdt = this.GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
						if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
						{
							// Any exception from the item lookup makes the default unavailable
							// instead of propagating.
							try
							{
								SDTItem sdtItem = sdt.GetItemByFullName(properties.GetPropertyValue<string>("FieldSpecifier"));
								if (sdtItem != null)
								{
									value = sdtItem.Description;
								}
							}
							catch
							{
								value = null;
								return false;
							}
						}
						// An empty description is treated as having no default.
						return !string.IsNullOrEmpty((string)value);
					}

				default:
					// Property names without a branch are reported as unknown for this node type
					// instead of returning false.
					throw new WebPanelDesignerException(MessageBoxHelper.GetMessageBoxText(SELDAZOMessage.UnknownPropertyPanel, new object[] { propertyName, this.GetType().Name }));
			}
		}

		// Resolves the SDT item named by the bag's FieldSpecifier. It returns null when the SDT
		// reference does not resolve or no FieldSpecifier is set, and unlike the Description
		// branch it does not catch lookup exceptions.
		private Jalnora.Genexus.Common.Parts.SDT.SDTItem PropertyToSDTITem(Jalnora.Common.Properties.IPropertyBag properties)
		{
			var sdt = this.GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
			if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
			{
				return sdt.GetItemByFullName(properties.GetPropertyValue<string>("FieldSpecifier"));
			}
			return null;
		}

		// True only when the reference resolves to an attribute or a domain whose type is IMAGE. A
		// null reference, an unresolved object or any other object kind gives false.
		private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef == null)
			{
				return false;
			}
			var objtoProcess = (KBObject)model.Get(basedOnRef.Value);
			if (objtoProcess != null)
			{
				if (objtoProcess is Jalnora.Genexus.Common.Objects.Attribute attribute && attribute.Type == eDBType.IMAGE)
				{
					return true;
				}
				if (objtoProcess is Domain domain && domain.Type == eDBType.IMAGE)
				{
					return true;
				}
			}
			return false;
		}
	}
}
