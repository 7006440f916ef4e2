/*
 * Produces web form markup for a variable bound to one field of a structured data type (SDT), in
 * two forms: a concrete web form string (GetWebForm) and an abstract layout string
 * (GetAbstractWebForm). Both choose a grid-column path when the direct parent is a
 * GridColumnsNode, and otherwise an attributes-section path. Each path fills a property dictionary
 * through a shared helper, adds entries specific to the output form, and then passes the
 * dictionary to a WebForm or WebLayoutHelper render call. Theme helpers choose a default class
 * from the field's data type, the control kind, or the node's position in the designer tree.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Declarations;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.ExternalHelping;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Events;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interfaces;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Types;

using Jalnora.Common.Helpers;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Organization;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects.Reorg;

using Jalnora.Genexus.Common.Entities.Reorg;

using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework;
using Jalnora.SELDAZO.Common.References;
using Jalnora.Common.Collections.ObjectModel;
using Jalnora.SELDAZO.Common.Generators;
using Jalnora.SELDAZO.Common.Components.Integration;
using Jalnora.UI.Common.Themes;
using SELDAZO.Packages.Editors.UI.Common.Controls;
using Jalnora.SELDAZO.Common.Components;
using Jalnora.Common.Helpers.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef and ControlDef pairs a key with a name pattern built from {InternalName}.
	// The "Variable" key is the one passed to GetInternalName when the ControlName property is
	// filled below.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, 
        InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Internal, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.LocationRelative, ControlVisibilityType_Enum.OutputAndWC, 
        "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.LocationRelative, ControlVisibilityType_Enum.OutputAndWC, 
        "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.LocationRelative, ControlVisibilityType_Enum.OutputAndWC, 
        "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.LocationRelative, ControlVisibilityType_Enum.OutputAndWC, 
        "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.LocationRelative, ControlVisibilityType_Enum.OutputAndWC, 
        "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.LocationRelative, ControlVisibilityType_Enum.OutputAndWC, 
        "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.LocationRelative, ControlVisibilityType_Enum.OutputAndWC, 
        "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.LocationRelative, ControlVisibilityType_Enum.OutputAndWC, 
        "{InternalName}_var_RightText", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.LocationRelative, ControlVisibilityType_Enum.OutputAndWC, 
        "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.LocationRelative, ControlVisibilityType_Enum.OutputAndWC, 
        "{InternalName}_ColumnsFilterSection", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
    IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn
	{
		// Resolves the reference in the model and reports whether it points to an Attribute or a
		// Domain whose type is DATE or DATETIME. It returns false for a null reference, for a key
		// that no longer resolves, and for any other kind of object.
		private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef == null)
				return false;

			// The lookup can return null, for example when the referenced object has been deleted,
			// so the next line guards against that.
			KBObject basedOnObject = model.Objects.Get(basedOnRef.ReferenceKey);
			if (basedOnObject == null)
				return false;

			// The Attribute check runs before the Domain check. An object that is neither type
			// falls through both checks to false.
			Jalnora.Genexus.Common.Objects.Attribute attribute = basedOnObject as Jalnora.Genexus.Common.Objects.Attribute;
			if (attribute != null && (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME))
				return true;

			Domain domain = basedOnObject as Domain;
			if (domain != null && (domain.BaseType == eDBType.DATE || domain.BaseType == eDBType.DATETIME))
						return true;

			return false;
		}

		// Picks a default theme from the bound SDT field. DATE or DATETIME types win first, then a
		// CheckBox or Combo control kind. For example, a DATE field shown as a combo still gets
		// dateTheme, because the type is tested before the control kind.
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			SDT sdt;

			sdt = GetSDTFromReference(this.SDT);
			SDTItem sdtItem = sdt.Get<SDTItem>(this.FieldSpecifier);
			if (sdtItem.Type == eDBType.DATE)
				return new ClassType(model, dateTheme);
			else if (sdtItem.Type == eDBType.DATETIME)
				return new ClassType(model, dateTimeTheme);
			else if(IsControlInfo(LanviRaControlType_Enum.CheckBox) || IsControlInfo(LanviRaControlType_Enum.Combo))
				return new ClassType(model, checkBoxTheme);
			// The fallback returns the defaultTheme string itself rather than a ClassType, which
			// is why the method's return type is object.
			return defaultTheme;
		}

		// Chooses the description label class by tree position, in priority order: a grid web
		// form, then a filters section, then an attributes section under a grid or multiple
		// selection, then the general case. When DescriptionLayout is "Top", a "_Block" suffix is
		// added; for example, inside a FiltersNode the result is "TextBlock_FilterDesc_Block".
		private ClassType GetDefaultDescriptionThemeValue()
		{
			// The grid check comes first, so a grid form uses "Label" even if the node also sits
			// inside filters.
			if (this.GetParentWebFormNode().DesignerType == WebFormGenerators_Enum.Grid)
				return new ClassType((KBModel)Owner.Model, "Label");

			if (this.IsInsideParentType<FiltersNode>())
				return new ClassType((KBModel)Owner.Model, string.Format("TextBlock_FilterDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));

			// Only an AttributesNode whose own parent is a BaseGridNode or a MultipleSelectionNode
			// selects the box-title class. Other attributes sections fall to the final return.
			AttributesNode parentAttributesSection = this.GetParent<AttributesNode>();
			if (parentAttributesSection != null &&
				(parentAttributesSection.GetParent() is BaseGridNode || parentAttributesSection.GetParent() is MultipleSelectionNode))
			{
				return new ClassType((KBModel)Owner.Model, string.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
			}
			return new ClassType((KBModel)Owner.Model, string.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
		}

		// Concatenates the label control name, the description theme text, and the description.
		// The required-marker part is added only when the variable is editable and required. For
		// example, with Name "Amount", Description "Total", no themes, and required but not
		// read-only, the result is "TextBlock_var_AmountTotalTextBlock_var_Required_Amount"
		// followed by RequiredSymbol.
		public string GenerateWebDescription
        {
			get
			{
				return String.Format("TextBlock_var_{0}", Name) + 
                    ((DescriptionTheme != null) ? DescriptionTheme.ToString() : String.Empty) + 
                    this.Description + ((!Readonly && Required) ? String.Format("TextBlock_var_Required_{0}", Name) + 
                    ((RequiredSymbolTheme != null) ? RequiredSymbolTheme.ToString() : String.Empty) + this.RequiredSymbol : String.Empty);                
            }
        }

		public string GetWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties;
			string themeStr;

			// This tests only the direct parent, unlike the IsInsideParentType checks used
			// elsewhere, which look further up the tree.
			if (this.GetParent() is GridColumnsNode)
			{
				GetPropertiesForGridVariable(out properties, out themeStr);
				AppendWebFormSpecificProperties(properties);
				// The column title gets " *" only when the column is editable and required.
				return WebForm.GridVariable(GetVariableSDT(), themeStr, this.Description + ((!Readonly && Required)?" *" : ""), Visible, null, properties);
			}
			else      
			{
				StringBuilder result = new StringBuilder();


        		// The left text, if any, is placed before the variable markup, and the right text
        		// after it, so the order of the appends determines the rendered order.
        		if (!String.IsNullOrEmpty(this.LeftText))
        		{
				    result.Append(
                            String.Format("{0}_var_LeftText", Name) +										    						    								
                            ((this.LeftTextTheme != null) ? this.LeftTextTheme.ToString() : String.Empty) +
                            this.LeftText
                        );
                }

				// Base properties are built first and form-specific ones appended afterwards, so
				// the indexer assignments in the append step overwrite same-named base entries.
				GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
				AppendWebFormSpecificProperties(properties);	

				result.Append(WebForm.Variable(GetVariableSDT(), themeStr, null, properties));	

				if (!String.IsNullOrEmpty(this.RightText))
				{
					result.Append(
						 String.Format("{0}_var_RightText", Name) +										    						    								
						 ((this.RightTextTheme != null) ? this.RightTextTheme.ToString() : String.Empty) +
						 this.RightText
					 );
				}
				return result.ToString();
			}
		}

		// The invite message and line limit apply only to editable variables. "title" is inserted
		// with Add, so the dictionary must not already hold that key, or Dictionary throws
		// ArgumentException.
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			if (!this.Readonly && !String.IsNullOrEmpty(this.InviteMessage))
			{
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(this.InviteMessage);
			}
			if (!this.Readonly && this.MaxNumbersOfLines > 0)
			{
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			}
			if (!String.IsNullOrEmpty(this.Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			}
		}

		// Fills the properties for a variable outside a grid. Width and height are emitted only
		// when AutoResize is off and the value is non-empty. A ControlInfo child, if present,
		// contributes its own properties after the base set.
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ReadOnly", this.Readonly);
			properties.Add("AutoResize", this.AutoResize);			
			properties.Add("FieldSpecifier", this.FieldSpecifier);
			properties.Add("ControlName", GetInternalName("Variable"));					

			if (!this.AutoResize)
			{
				if (!String.IsNullOrEmpty(this.Width))
				{
					properties.Add("GxWidth", this.Width);
				}
				if (!String.IsNullOrEmpty(this.Height))
				{
					properties.Add("GxHeight", this.Height);			
				}
			}
			// Enum.GetName returns null when Format holds a value not defined in Format_Enum.
			properties.Add("GxFormat", Enum.GetName(typeof(Format_Enum), this.Format));

			ControlInfoNode controlInfo;
			if ((controlInfo = this.GetChild("ControlInfo") as ControlInfoNode) != null)
				controlInfo.GetControlInfoProperties(properties);

			themeStr = (Theme != null) ? Theme.ToString() : String.Empty;
		}

		// The grid counterpart of the attributes-section builder. It uses column-prefixed keys
		// (ColReadOnly, ColAutoResize, ColWidth), takes the field specifier from
		// GetFieldSpecifier() instead of the FieldSpecifier property, and also records
		// ReturnOnClick.
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ColReadOnly", this.Readonly);
			properties.Add("ColAutoResize", this.AutoResize);			
			properties.Add("FieldSpecifier", this.GetFieldSpecifier());
			properties.Add("ControlName", GetInternalName("Variable"));					

			if (!this.AutoResize)
			{
				if (!String.IsNullOrEmpty(this.Width))
				{
					properties.Add("ColWidth", this.Width);
				}
				if (!String.IsNullOrEmpty(this.Height))
				{
					properties.Add("Height", this.Height);
				}
			}

			themeStr = (Theme != null) ? Theme.ToString() : String.Empty;
			properties.Add("ReturnOnClick", this.ReturnOnClick);

			ControlInfoNode controlInfo;
			if ((controlInfo = this.GetChild("ControlInfo") as ControlInfoNode) != null)
				controlInfo.GetControlInfoProperties(properties);
		}

		// Uses the same direct-parent test as GetWebForm, so both outputs agree on which path a
		// node takes.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (GetParent() is GridColumnsNode)
			{ 
				return GetAbstractWebFormForGrid();
			}
			return GetAbstractWebFormForAttributesSection();
		}

        // Marks required variables by appending " Attribute_Required" to the theme class whether
        // or not the variable is read-only. For example, theme "Attribute" becomes "Attribute
        // Attribute_Required".
        private string GetAbstractWebFormForAttributesSection()
		{
			Dictionary<string, object> properties;
			string themeStr;

			string required = "";
			if (this.Required)
			{
				required = " Attribute_Required";
			}

			string description = this.Description;

			GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
			AppendAbstractSpecificProperties(properties);

			return WebLayoutHelper.Variable(GetVariableSDT(), themeStr + required, description, properties: properties);		
		}

		// Unlike the concrete-form helper, this one stores the invite message without quote
		// parsing. It also suppresses the built-in label when the description is empty or is
		// rendered separately, and it finishes with the date picker settings.
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if (!this.Readonly && !String.IsNullOrEmpty(this.InviteMessage))
			{
				properties["inviteMessage"] = InviteMessage;
			}
			if (!this.Readonly && this.MaxNumbersOfLines > 0)
			{
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			}
			if (String.IsNullOrEmpty(this.Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
			{
				properties["labelPosition"] = "None";
			}
			if (!String.IsNullOrEmpty(this.Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			}
			if (!String.IsNullOrEmpty(this.AlternateText))
			{
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(this.AlternateText);
			}
			AppendDatePickerProperties(properties);
		}

        // Builds a grid column in the abstract layout. The title carries " *" for editable
        // required columns, and the column also gets responsive visibility classes and an explicit
        // visibility flag.
        private string GetAbstractWebFormForGrid()
		{
			Dictionary<string, object> properties;
			string themeStr;
			string description = this.Description + ((!this.Readonly && Required) ? " *" : "");

			GetPropertiesForGridVariable(out properties, out themeStr);

			// The responsive classes come from the enclosing GridNode's i18n info and the four
			// size flags, and are joined with single spaces into one class attribute.
			properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().Gxi18nInfo(this), false,
					this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge));

            properties["ColVisible"] = Visible;

			if (!this.Readonly && !String.IsNullOrEmpty(this.InviteMessage))
			{
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(this.InviteMessage);
			}

			if (!String.IsNullOrEmpty(this.Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			}
			if (!String.IsNullOrEmpty(this.AlternateText))
			{
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(this.AlternateText);
			}

			AppendDatePickerProperties(properties);
			return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), themeStr, description, properties: properties);
		}

		// Emits USE_DATEPICKER false when the field is based on a date or datetime attribute or
		// domain and DatePicker is off; in every other case it emits FLAT_DATEPICKER set to
		// DisplayFlat. In both branches, the key and value do not depend on whether the node sits
		// in a grid column.
		private void AppendDatePickerProperties(Dictionary<string, object> properties)
		{
			// The SDT field is resolved here through CommonHelpers.GetSDTItem, whereas
			// GetDefaultThemeForItem uses sdt.Get.
			SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);			
			if (sdtItem.BasedOn != null && IsDateVariable(sdtItem.BasedOn, FormDesignerPart.Model) && !DatePicker)
			{
				if (!this.IsInsideParentType<GridColumnsNode>())
					properties.Add("USE_DATEPICKER", false);
				else
					properties.Add("USE_DATEPICKER", false);
			}
			else
			{
				if (!this.IsInsideParentType<GridColumnsNode>())
				{
					properties.Add("FLAT_DATEPICKER", DisplayFlat);
				}
				else
				{
					properties.Add("FLAT_DATEPICKER", DisplayFlat);
				}
			}
		}
	}
}
