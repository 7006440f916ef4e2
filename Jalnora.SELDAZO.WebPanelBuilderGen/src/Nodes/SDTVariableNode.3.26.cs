/*
 * Turns a designer node bound to one field of an SDT into web form markup. It resolves the field
 * from the SDT reference and FieldSpecifier, and it picks default themes from the field's base
 * type, the control type and where the node sits in the tree. GetWebForm and GetAbstractWebForm
 * both branch on whether the parent is a GridColumnsNode. For the concrete form, one of two
 * builders fills a property dictionary, AppendWebFormSpecificProperties adds the input-related
 * entries, and the WebForm helpers render either a grid column or a variable with optional text
 * blocks on each side.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Design;
using System.Runtime.CompilerServices;

using Artech.Core.UI;
using Artech.Core.UI.Controls;
using Artech.Common.Properties;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Udm.Framework;
using Artech.Common.Controls;

using Artech.Genexus.Common.Exceptions;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Expressions.StatementElements;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Locations;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.Architecture.Language.Definition;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.PropertyDefinition;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using ActUtil = Artech.Common.Framework.Utility.ActivatorUtilities;
using Artech.Genexus.Common;
using Artech.Core.UIHelpers.DrawerHelpers;
using Artech.Common.Drawing;
using Artech.GXplorer.Common.Drawers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.GXplorer.Common.Drawers.ChartDrawers;
using Artech.Genexus.Common.Expressions.StatementElements.Processors;
using Artech.Common.Framework.Utility;
using Jalnora.SELDAZO.Common.Helpers;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The name patterns use the {InternalName} placeholder in the same shapes that the rendering
	// code below builds by hand, such as TextBlock_var_{0}, TextBlock_var_Required_{0},
	// {0}_var_LeftText and {0}_var_RightText.
	[ControlDef("TableContainer", ControlType_Enum.TEXT, ControlVisibilityType_Enum.BaseVisible, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TEXT, ControlVisibilityType_Enum.BaseVisible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TEXT, ControlVisibilityType_Enum.BaseVisible, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TEXT, ControlVisibilityType_Enum.BaseVisible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.BasedDeclaredAccessDirectGeneration, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TEXT, ControlVisibilityType_Enum.BaseVisible, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TEXT, ControlVisibilityType_Enum.BaseVisible, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RightText", ControlType_Enum.TEXT, ControlVisibilityType_Enum.BaseVisible, "{InternalName}_var_RightText", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.BasedDeclaredAccessDirectGeneration, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.BasedDeclaredAccessDirectGeneration, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.BasedDeclaredAccessDirectGeneration, "S_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.PREVENTS_INTELLSINCE, MethodVisibilityType_Enum.BaseVisible, "&{InternalName}.CreateItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.METHOD, MethodVisibilityType_Enum.BaseVisible, "'{InternalName}_SetValues'", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.BasedDeclaredAccessDirectGeneration, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.BasedDeclaredAccessDirectGeneration, "{InternalName}_SourceDPItem", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.BasedDeclaredAccessDirectGeneration, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.BasedDeclaredAccessDirectGeneration, "{InternalName}_DynamicComboCategoryValue", true)]
	[ControlDef("Variable", ControlType_Enum.TEXT, ControlVisibilityType_Enum.BaseVisible, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.TEXT, ControlVisibilityType_Enum.BaseVisible, "{InternalName}_var_LeftText", true)]
	[ControlDef("Label", ControlType_Enum.TEXT, ControlVisibilityType_Enum.BaseVisible, "TextBlock_var_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator,
		IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
    {
		// Reads the "SDT" reference and "FieldSpecifier" from a property bag rather than from this
		// node, and indexes the resolved SDT by the specifier. It returns null when the SDT cannot
		// be resolved or the specifier is null, while an empty specifier is still passed to the
		// indexer.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{

            SDT sdt;

            sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));

            if (null != sdt)
            {
                if (null != properties.GetPropertyValue<string>("FieldSpecifier"))
                {
                    return sdt[properties.GetPropertyValue<string>("FieldSpecifier")];
                }
            }
            return null;
		}


		// Returns true only when the based-on reference resolves to a Domain or an Attribute whose
		// base type is BITMAP. A null reference leaves the object null, and because the `is` tests
		// then fail, the method returns false, as it does for any other object kind.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
		{

            KBObject sdtVariableBasedObject = null;

            if (basedOnRef != null)
            {
                sdtVariableBasedObject = (KBObject)model.Objects.Get(basedOnRef.ToDefinitionReference());
            }

            if (sdtVariableBasedObject is Domain)
            {
                eDBType dType = GeneratorUtils.GetBasedType((Domain)sdtVariableBasedObject);
                if (dType == eDBType.BITMAP)
                    return true;
            }
            else if (sdtVariableBasedObject is Attribute)
            {
                eDBType dType = GeneratorUtils.GetBasedType((Attribute)sdtVariableBasedObject);
                if (dType == eDBType.BITMAP)
                    return true;
            }
            return false;
		}


		// Follows the same lookup as IsImageVariable but accepts either DATE or DATETIME, so both
		// plain dates and timestamps count as date variables.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
		{

           KBObject sdtVariableBasedObject = null;
            if (basedOnRef != null)
            {
                sdtVariableBasedObject = (KBObject)model.Objects.Get(basedOnRef.ToDefinitionReference());
                
            }
            if (sdtVariableBasedObject is Domain)
            {
                eDBType dType = GeneratorUtils.GetBasedType((Domain)sdtVariableBasedObject);

                if(dType == eDBType.DATE || dType == eDBType.DATETIME)
                        return true;

            }
            else if (sdtVariableBasedObject is Attribute)
            {
                eDBType dType = GeneratorUtils.GetBasedType((Attribute)sdtVariableBasedObject);
                if(dType == eDBType.DATE || dType == eDBType.DATETIME)
                        return true;
            }

            return false;
		}


	   // The return type is Object because the three special cases return a ClassType built on the
	   // model, while the fallback returns the defaultTheme string unchanged. The type checks come
	   // before the control check, so a DATE field shown as a checkbox or switch still gets
	   // dateTheme.
	   [MethodImpl(MethodImplOptions.NoInlining)]
		internal Object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme,string checkBoxTheme)
		{

            SDTItem sdtItem;

            // Unlike PropertyToSDTITem, the result of GetSDTFromReference is indexed directly, so
            // this needs SDT to resolve and FieldSpecifier to name an existing item.
            sdtItem = GetSDTFromReference(SDT)[FieldSpecifier];

            if (eDBType.DATE == sdtItem.GetBasedType())
            {
                return new ClassType(model, dateTheme);
            }
            else if (eDBType.DATETIME == sdtItem.GetBasedType())
            {
                return new ClassType(model, dateTimeTheme);
            }
            else if (IsControlInfo(LanviRaControlType_Enum.SWITCH) || IsControlInfo(LanviRaControlType_Enum.CHECKBOX))
            {
                return new ClassType(model, checkBoxTheme);
            }
            return defaultTheme;
		}


        // The checks run in order of precedence: the abstract generator always gets "Label", then
        // a filter ancestor, then an AttributesNode under a grid or a multiple selection node, and
        // otherwise the transaction attribute class. Outside the abstract case, a
        // DescriptionLayout of "Top" adds "_Block", so a top-laid description inside filters gets
        // "TextBlock_FilterDesc_Block".
        [MethodImpl(MethodImplOptions.NoInlining)]
		private ClassType GetDefaultDescriptionThemeValue()
		{

           AttributesNode attributeParentsNode;

            if ((this.KBObjectPart.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
            {
                return new ClassType((KBModel)this.KBObjectPart.KBObject.Model, "Label");
            }

            if (IsInsideParentType<FiltersNode>())
            {
                return new ClassType((KBModel)this.KBObjectPart.KBObject.Model, string.Format("TextBlock_FilterDesc{0}", (DescriptionLayout == "Top") ? "_Block" : ""));
            }
            else
            {
                attributeParentsNode = GetParent<AttributesNode>();
                // Only the nearest AttributesNode ancestor is checked, and only its direct parent
                // decides the box-title class.
                if (attributeParentsNode != null && (attributeParentsNode.Parent is BaseGridNode || attributeParentsNode.Parent is MultipleSelectionNode))
                {
                    return new ClassType((KBModel)this.KBObjectPart.KBObject.Model, string.Format("TextBlock_BoxTitle{0}", (DescriptionLayout == "Top") ? "_Block" : ""));
                }
            }

            return new ClassType((KBModel)this.KBObjectPart.KBObject.Model, string.Format("TextBlock_TrnAttDesc{0}", (DescriptionLayout == "Top") ? "_Block" : ""));

		}


		// Always emits the description text block. A second text block holding RequiredSymbol is
		// appended only when the field is editable and required, so read-only fields never show
		// the marker even when Required is set. A null theme becomes an empty class name.
		public string GenerateWebDescription
		{

			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return String.Concat(WebForm.TextBlock(String.Format("TextBlock_var_{0}", this.InternalName),
											DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty,
											this.Description),
										(!this.Readonly && this.Required) ? WebForm.TextBlock(String.Format("TextBlock_var_Required_{0}", this.InternalName),
																							  RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty,
																							  this.RequiredSymbol) : string.Empty);
			}

		}


		// Grid columns are rendered as one GridVariable call with the description as the column
		// title. Any other parent gets a standalone Variable with optional text blocks on either
		// side.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{

            Dictionary<string, Object> properties;
            Dictionary<string, Object> variableProperties;
            string themeStr = String.Empty;

			switch (this.Parent)
			{
                case GridColumnsNode gridColumnsNode:
                    GetPropertiesForGridVariable(out properties, out themeStr);
					AppendWebFormSpecificProperties(properties);
					// Inside grids the required marker is a suffix on the title instead of a
					// separate text block, so an editable required column titled "Name" shows
					// "Name *".
					return WebForm.GridVariable(GetVariableSDT(), themeStr, string.Format("{0}{1}", this.Description,(!this.Readonly && this.Required) ? " *" : string.Empty), Visible, null, properties);
				default:
					StringBuilder webForm = new StringBuilder();
					GetPropertiesForAttributesSectionVariable(out variableProperties,out themeStr);
					/*Adding non dto properties to the dto properties dictionary*/
					AppendWebFormSpecificProperties(variableProperties);

					// Append order sets the rendering order: the left text comes before the
					// variable and the right text after it, and each text block is emitted only
					// when its text is non-empty.
					if (!String.IsNullOrEmpty(this.LeftText))
					{
						webForm.Append(WebForm.TextBlock(String.Format("{0}_var_LeftText", this.InternalName),
                                    this.LeftTextTheme !=  null ? this.LeftTextTheme.ToString() : string.Empty,
                                    this.LeftText));
					}

					webForm.Append(WebForm.Variable(GetVariableSDT(), themeStr, null, variableProperties));

					if (!String.IsNullOrEmpty(this.RightText))
					{
						webForm.Append(WebForm.TextBlock(String.Format("{0}_var_RightText", this.InternalName),
                                    this.RightTextTheme !=  null ? this.RightTextTheme.ToString() : string.Empty,
                                    this.RightText));
					}

					return webForm.ToString();
			}

		}


		// Adds entries that depend on whether the field is editable, and it runs after either
		// property builder so it applies to both grid and standalone output.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendWebFormSpecificProperties(Dictionary<string, Object> properties)
		{
			if (!this.Readonly)
			{
				if (!String.IsNullOrEmpty(this.InviteMessage))
				{
					// The indexer assignment replaces any existing "invitemsg" entry, and the
					// invite message and the line limit are skipped entirely for read-only fields.
					properties["invitemsg"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.InviteMessage);
				}
                // A value of zero or less leaves MaxTextNumberLines out of the dictionary.
                if (this.MaxNumbersOfLines > 0)
                {
                    properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;
                }
            }
			if (!String.IsNullOrEmpty(Tooltip))
			{
				// Uses Add rather than the indexer, so it throws ArgumentException if the
				// dictionary already holds a "title" key.
				properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));
			}
		}


		// Builds the property set for a variable outside a grid using unprefixed keys. Width and
		// height are written only when AutoResize is off and the value is non-empty, so
		// auto-resizing controls never carry explicit sizes.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForAttributesSectionVariable (out Dictionary<string, Object> properties, out string themeStr) 
		{

			properties = new Dictionary<string, Object>();
			properties.Add("ReadOnly", this.Readonly);
			properties.Add("AutoResize", this.AutoResize);
			properties.Add("FieldSpecifier", this.FieldSpecifier);
			properties.Add("ControlName", this.GetPropertyValue("Variable"));
			if (!this.AutoResize)
			{
				if (!String.IsNullOrEmpty(Width))
				{
					properties.Add("GxWidth" , Width);
				}
				if (!String.IsNullOrEmpty(Height))
				{
					properties.Add("GxHeight" ,this.Height);
				}
			}
			// Enum.GetName returns null when Format holds a value that is not a defined
			// Format_Enum member, so GxFormat can be null.
			properties.Add("GxFormat", Enum.GetName(typeof(Format_Enum), this.Format));

            // ControlInfo is applied after the base keys, so any child node of type "ControlInfo"
            // gets the filled dictionary to add its own entries to.
            if (this.GetChildByType("ControlInfo") is ControlInfoNode controlInfoNode)
            {
				controlInfoNode.GetControlInfoProperties(properties);
			}

			themeStr = (Theme != null) ? Theme.ToString() : string.Empty;
		}


		// Builds the grid column variant. Keys carry the Col prefix except FieldSpecifier,
		// ControlName and Height, the field specifier comes from GetFieldSpecifier() rather than
		// the FieldSpecifier property, ReturnOnClick is added only here, and no GxFormat entry is
		// written.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForGridVariable(out Dictionary<string, Object> properties, out string themeStr)
		{
			properties = new Dictionary<string, Object>();

			properties.Add("ColReadOnly", this.Readonly);
			properties.Add("ColAutoResize", this.AutoResize);
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", this.GetPropertyValue("Variable"));
			if (!AutoResize)
			{
				if (!String.IsNullOrEmpty(Width))
				properties.Add("ColWidth", Width);
				
				if (!String.IsNullOrEmpty(Height))
				properties.Add("Height", Height);
			}
			themeStr = (this.Theme != null) ? this.Theme.ToString() : string.Empty;
			properties.Add("ReturnOnClick", this.ReturnOnClick);
            
            if (this.GetChildByType("ControlInfo") is ControlInfoNode controlInfoNode)
            {
				controlInfoNode.GetControlInfoProperties(properties);
			}
		}


		// Splits on the parent type in the same way as GetWebForm, so a node under a
		// GridColumnsNode gets grid output in both the concrete form and the abstract form.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			switch (this.Parent)
			{
				case GridColumnsNode gridColumnsNode:
					return GetAbstractWebFormForGrid();
				default:
					return GetAbstractWebFormForAttributesSection ();
			}
		}
	}
}
