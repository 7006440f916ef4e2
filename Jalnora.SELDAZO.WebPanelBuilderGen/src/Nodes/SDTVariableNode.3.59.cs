/*
 * Turns a designer node bound to one field of an SDT into web form markup, abstract layout markup
 * and variable definitions. GetWebForm and GetAbstractWebForm both check whether the node sits
 * under a GridColumnsNode. Grid nodes get their property dictionary from
 * GetPropertiesForGridVariable, and all other nodes get it from
 * GetPropertiesForAttributesSectionVariable. Each path then adds its own entries and passes the
 * dictionary to WebForm or WebLayoutHelper. GetVariables yields the variables the node needs,
 * chosen by whether it is in a global filter, in a grid, in another filter, or has a visible
 * condition. GetDefaultThemeForItem picks a theme from the SDT item's type and control kind.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Nodes;
using System.Drawing.Design;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Theme;
using Artech.Common.Helpers.Messages;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
using Artech.Common.Helpers;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Artech.Common.Framework.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Utils.TypeConverters;
using Jalnora.SELDAZO.Common.Helpers.Theme;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Common.VisualElements;
using Artech.Common.Classes;
using Jalnora.SELDAZO.ObjectDesigner.Validations;
using Jalnora.SELDAZO.ObjectDesigner.Validations.NodeValidators;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using LanviRa.Utils;
using Artech.Common.Diagnostics;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region SDTVariableNode
	// The control name templates here use the same patterns that GenerateWebDescription and
	// GetWebForm build from InternalName with string.Format, such as TextBlock_var_{0} and
	// {0}_var_LeftText. A change to one of these templates has to be matched in those format
	// strings.
	[
	VariableDef("GridKeySDT", VariableVisibilityType_Enum.AppearsInDialog, "GridKey_{InternalName}", true),
	VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.AppearsInDialog, "S_{InternalName}", true),
	VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.AppearsInDialog, "IsVisibleSDTVar_{InternalName}", true),
	VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.AppearsInDialog, "SelectionSummary_{InternalName}", true),
	ControlDef("Variable", ControlType_Enum.WebDesignTime, ControlVisibilityType_Enum.AppearsInDialog, "SDTVar_{InternalName}", true),
	ControlDef("Label", ControlType_Enum.WebDesignTime, ControlVisibilityType_Enum.AppearsInDialog, "TextBlock_var_{InternalName}", true),	
	ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.WebDesignTime, ControlVisibilityType_Enum.AppearsInDialog, "RunTimeSelector_TextBlock_{InternalName}", true),	
	ControlDef("RequiredTextBlock", ControlType_Enum.WebDesignTime, ControlVisibilityType_Enum.AppearsInDialog, "TextBlock_var_Required_{InternalName}", true),
	ControlDef("RightText", ControlType_Enum.WebDesignTime, ControlVisibilityType_Enum.AppearsInDialog, "{InternalName}_var_RightText", true),
	ControlDef("LeftText", ControlType_Enum.WebDesignTime, ControlVisibilityType_Enum.AppearsInDialog, "{InternalName}_var_LeftText", true),
	ControlDef("ContextHelpImage", ControlType_Enum.WebDesignTime, ControlVisibilityType_Enum.AppearsInDialog, "{InternalName}_var_ContextHelpImage", true),
	ControlDef("TableContainer", ControlType_Enum.WebDesignTime, ControlVisibilityType_Enum.AppearsInDialog, "Table_Container_{InternalName}", true),
	NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		/// <summary>
		/// This function handles the mismach between the IConcreteWebFormGenerator and the IAbstractWebFormGenerator interface
		/// of the SDTVariableNode because of which it is not possible to find the specific theme directly from the node.
		/// </summary>
		internal object GetDefaultThemeForItem(KBModel model, String defaultTheme, String dateTheme, String dateTimeTheme, String checkBoxTheme)
		{
			SDTItem sdtItem = null;

			// The cast and lookup run inside the condition so sdtItem is assigned before the later
			// branches read its Type; a null SDT reference falls back to defaultTheme, while an
			// unknown FieldSpecifier throws here.
			SDT sdt = GetSDTFromReference(SDT);
			if (sdt == null)
			{
				return defaultTheme;
			}
			// The DATE-or-radio test runs before the DATE_TIME and checkbox tests, so a DATE item
			// shown as a checkbox still gets dateTheme. A NUMERIC item shown as a radio button
			// also gets dateTheme.
			if (Jalnora.Genexus.Common.eDBType.DATE == (sdtItem = (SDTItem)sdt.GetItemByFQN(FieldSpecifier)).Type 
				|| (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.RadioButton) && sdtItem.Type == Jalnora.Genexus.Common.eDBType.NUMERIC))
			{
				return new ClassType(model, dateTheme);
			}
			else if (Jalnora.Genexus.Common.eDBType.DATE_TIME == sdtItem.Type)
			{
				return new ClassType(model, dateTimeTheme);
			}
			else if (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.CheckBox))
			{
				return new ClassType(model, checkBoxTheme);
			}

			// This branch returns the plain string, while the branches above wrap their theme in a
			// ClassType. Callers of the object result must therefore handle both types.
			return defaultTheme;
		}

		// The checks run in a fixed order. A WebFormNode as the nearest AttributesNode gives
		// "Label" whatever the layout. Next come filters, then grid or multiple-selection
		// containers, then the transaction-style default. For example, a node in a filter with
		// DescriptionLayout.Top gives "TextBlock_FilterDesc_Block".
		private ClassType GetDefaultDescriptionThemeValue()
		{
		    if (GetParent<AttributesNode>() is WebFormNode)
		        return new ClassType(this.Model, "Label");

		    if (IsInsideParentType<FiltersNode>())
		    {
                return new ClassType(this.Model, string.Format("TextBlock_FilterDesc{0}", DescriptionLayout.Top ? "_Block" : ""));
            }
			AttributesNode attr= GetParent<AttributesNode>();
            // When there is no AttributesNode ancestor, attr?. yields null, the is-test fails, and
            // control falls through to the TextBlock_TrnAttDesc default.
            if ((attr?.ControlInfo is BaseGridNode))
			{
			    return new ClassType(this.Model, string.Format("TextBlock_BoxTitle{0}", DescriptionLayout.Top ? "_Block" : ""));
			}
            if ((attr?.ControlInfo is MultipleSelectionNode))
            {
                return new ClassType(this.Model, string.Format("TextBlock_BoxTitle{0}", DescriptionLayout.Top ? "_Block" : ""));
            }
            return new ClassType(this.Model, string.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout.Top ? "_Block" : ""));
		}

		public string GenerateWebDescription
		{
			get
			{
				// This must match the "Label" ControlDef template TextBlock_var_{InternalName}, so
				// the generated text block carries the declared control name.
				string generateWebDescriptionString = string.Format("TextBlock_var_{0}", InternalName);
				ClassType labelTheme = null;
				labelTheme = DescriptionTheme;
				// The second text block, which shows RequiredSymbol, is only emitted for editable
				// required fields. A null theme is passed as an empty class string.
				return WebForm.TextBlock(generateWebDescriptionString, labelTheme != null ? labelTheme.ToString() : string.Empty, Description) + 
					((!Readonly && Required) ? WebForm.TextBlock(string.Format("TextBlock_var_Required_{0}", InternalName), RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty, RequiredSymbol) : string.Empty);
			}
		}

		/// <summary>
		/// Returns the WebForm attribute of the node.
		/// </summary>
		/// <param name="webFormPart">Web form part where the content is written.</param>
		public string GetWebForm(WebFormPart webFormPart)
		{
			String variableName;
			Dictionary<string, object> properties;

			// Under a GridColumnsNode the node renders as a grid column. Otherwise it renders as a
			// standalone variable with optional side texts.
			if (GetParent<GridColumnsNode>() != null)
			{
				// The second out value is the theme string built from Theme, and it is passed on
				// as the second argument of GridVariable.
				GetPropertiesForGridVariable(out properties, out variableName);
				AppendWebFormSpecificProperties(properties);
				// The column title gets " *" only when the field is editable and required. For
				// example, Description "Name" becomes "Name *".
				return WebForm.GridVariable(GetVariableSDT(), variableName, $"{Description + (!Readonly && Required ? " *" : "")}", Visible, null, properties);
			}
			else
			{
				StringBuilder content = new StringBuilder();

				GetPropertiesForAttributesSectionVariable(out properties, out variableName);
				AppendWebFormSpecificProperties(properties);

				// The order is left text, then variable, then right text, and each side text block
				// is emitted only when its text is non-empty.
				if (!String.IsNullOrEmpty(LeftText))
				{
					content.Append(WebForm.TextBlock(string.Format("{0}_var_LeftText", InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));
				}
				content.Append(WebForm.Variable(GetVariableSDT(), variableName, null, properties));

				if (!String.IsNullOrEmpty(RightText))
				{
					content.Append(WebForm.TextBlock(string.Format("{0}_var_RightText", InternalName), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
				}

				return content.ToString();
			}
		}

		// InviteMessage and MaxNumbersOfLines are only written for editable fields, and the
		// indexer overwrites any earlier value. The title is written with Add, so the dictionary
		// must not already hold a "title" key, or Add throws.
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
			{
				properties["invitemsg"] = InviteMessage.ParseQuotesInText();
			}
			if (!Readonly && MaxNumbersOfLines > 0)
			{
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			}
			if (!String.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", Tooltip.ParseQuotesInText());
			}
		}

		/// <summary>
		/// Sets as an output parameter the properties of the SDTVariableNode that are supported int the Variable node of the attributes section
		/// and the resulting "theme" string for the WebControl.
		/// </summary>
		/// <param name="properties">Output parameter sets the properties of the SDTVariableNode that are supported int the Variable node of the attributes section</param>
		/// <param name="themeStr">Output parameter sets the resulting "theme" string for the WebControl.</param>
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ReadOnly", Readonly);
			properties.Add("AutoResize", AutoResize);
			properties.Add("FieldSpecifier", FieldSpecifier);
			properties.Add("ControlName", GetProperty("Variable"));
			// Explicit sizes are only sent when AutoResize is off. An empty Width or Height is
			// left out rather than sent as blank.
			if (!AutoResize)
			{
				if (!String.IsNullOrEmpty(Width))
				{
					properties.Add("GxWidth", Width);
				}
				if (!String.IsNullOrEmpty(Height))
				{
					properties.Add("GxHeight", Height);
				}
			}
			// The Format enum value goes out as the string its TypeConverter produces, not as the
			// enum itself.
			properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(Format_Enum)).ConvertToString(Format));
		   
			// The ControlInfo ancestor, if any, gets the dictionary after the base entries are in
			// place. What it adds is decided by ControlInfoNode.GetControlInfoProperties.
			ControlInfoNode controlInfo = GetParent("ControlInfo") as ControlInfoNode;
			if (controlInfo != null)
			{
				controlInfo.GetControlInfoProperties(properties);
			}
			themeStr = Theme != null ? Theme.ToString() : string.Empty;
		}

		// This is the grid counterpart of the attributes-section builder. It uses Col-prefixed
		// keys, a plain Height key, and GetFieldSpecifier() in place of FieldSpecifier, and it
		// also adds ReturnOnClick.
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();

			properties.Add("ColReadOnly", Readonly);
			properties.Add("ColAutoResize", AutoResize);
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", GetProperty("Variable"));

			if (!AutoResize)
			{
				if (!String.IsNullOrEmpty(Width))
				{
					properties.Add("ColWidth", Width);
				}
				if (!String.IsNullOrEmpty(Height))
				{
					properties.Add("Height", Height);
				}
			}

            themeStr = Theme != null ? Theme.ToString() : string.Empty;
			properties.Add("ReturnOnClick", ReturnOnClick);

			ControlInfoNode controlInfo = GetParent("ControlInfo") as ControlInfoNode;
			if (controlInfo != null)
			{
				controlInfo.GetControlInfoProperties(properties);
			}
		}

		#region IAbstractWebFormGenerator implementation

		/// <summary>
		/// Returns the WebForm attribute of the node.
		/// </summary>
		/// <param name="webFormPart">Web form part where the content is written.</param>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// This uses the same grid-or-attributes split as GetWebForm, so a node is classified
			// the same way in both output modes.
			if (GetParent<GridColumnsNode>() != null)
			{
				return GetAbstractWebFormForGrid();
			}
			else
			{
				return GetAbstractWebFormForAttributesSection();
			}
		}

		private string GetAbstractWebFormForAttributesSection()
		{
			string variableName;
			Dictionary<string, object> properties;

			GetPropertiesForAttributesSectionVariable(out properties, out variableName);

			AppendAbstractSpecificProperties(properties);

			// Unlike the web form path, Required alone triggers the extra class, even when
			// Readonly is set. For example, theme "Attribute" becomes "Attribute
			// Attribute_Required".
			if (Required)
			{
				variableName += " Attribute_Required";
			}

			return Common.Helpers.WebLayoutHelper.Variable(GetVariableSDT(), variableName, Description, null, properties);
		}

		// The abstract form uses the key "inviteMessage" with the raw text, while the web form
		// uses "invitemsg" with quotes parsed. The label is suppressed when there is no
		// Description or when a separate description control is generated.
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
			{
				properties["inviteMessage"] = InviteMessage;
			}
			if (!Readonly && MaxNumbersOfLines > 0)
			{
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			}
			if (String.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
			{
				properties["labelPosition"] = "None";

			}
			if (!String.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", Tooltip.ParseQuotesInText());
			}
			if (!String.IsNullOrEmpty(AlternateText))
			{
				properties["alt"] = AlternateText.ParseQuotesInText();
			}
		}

		private string GetAbstractWebFormForGrid()
		{
			Dictionary<string, object> properties;
			string variableName;

			GetPropertiesForGridVariable(out properties, out variableName);

			// The responsive classes are joined with no separator and given a leading space, and
			// the first argument to the helper is false. The column's visibility is carried in
			// ColVisible instead of a Visible argument.
			properties["ColumnClass"] = " "+String.Concat(Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
			properties["ColVisible"] = Visible;
			if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
			{
				properties["invitemsg"] = InviteMessage.ParseQuotesInText();
			}
			if (!String.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", Tooltip.ParseQuotesInText());
			}
			if (!String.IsNullOrEmpty(AlternateText))
			{
				properties["alt"] = AlternateText.ParseQuotesInText();
			}

			return Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), variableName, $"{Description + (!Readonly && Required ? " *" : "")}", null, properties);
		}

		#endregion

        #region IVariablesGenerator implementation
        /// <summary>
        /// Defines the variable node type based on the definition of the sdt item.
        /// </summary>
        /// <param name="var">Variable which type is to be defined.</param>
        public void DefineVariableBasedOnSDTITem(Variable var)
        {
            // No null check is made here. When the SDT reference does not resolve, the
            // GetItemByFQN call throws NullReferenceException, while GetDefaultThemeForItem falls
            // back to a default instead.
            SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetItemByFQN(FieldSpecifier);
            this.DefineVariableBasedOnSDTITem(var, sdtItem);
        }

		/// <summary>
		/// Defines a simple variable with its description, in-out type, initialization, etc.
		/// </summary>
		/// <param name="varParts">Variables part where the variable is written.</param>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			// The method is an iterator, so none of this body runs until a caller enumerates it.
			// The isFilterGlobal field is only assigned once enumeration reaches the Filters
			// check.
			bool needsIsVisibleVariable = NeedsIsVisibleVariable();

			BaseGridNode baseGridNodeParent = GetBaseGridNodeIfInsideGrid();

			// If the node belongs to the filters section and the filter is global, the the generated variables are the same as GridSearch one 
			if (GetParent("Filters") != null)
			{
				isFilterGlobal = IsAGlobalFilter();
				if (isFilterGlobal)
				{
					// A global filter yields exactly four variables (ordered, located-on, and the
					// two range labels) and then stops, so none of the branches below apply to it.
					yield return BuildVariable(BuildVariableName($"TORDERED_{SDT}_{FieldSpecifier}"), $"{(Jalnora.Common.Helpers.Resources_Strings.Variables_Strings_Sortable)} {(Field)}", true);
					yield return BuildVariable(BuildVariableName($"TLOCATEDON_{SDT}_{FieldSpecifier}"), $"{(Jalnora.Common.Helpers.Resources_Strings.Variables_Strings_Searchable)} {(Field)}", true);

					yield return BuildVariable(BuildVariableName($"ADVANCED_LABEL_{SDT}_{FieldSpecifier}"), RangeFilterLabelString, false);
					yield return BuildVariable(BuildVariableName($"ADVANCED_LABEL_{SDT}_{FieldSpecifier}_TO"), RangeFilterLabelString + " " + Jalnora.Common.Helpers.Resources_Strings.Variables_Strings_To, false);

					yield break;
				}
			}

			// Inside a grid that lists this node, the node always gets a GridKey variable. It also
			// gets an IsVisible variable when the enclosing GridNode is multi-select.
			if (baseGridNodeParent != null)	
			{
				yield return BuildVariable(BuildVariableName($"GridKey_{SDT}_{FieldSpecifier}"), Field, false);

				if(needsIsVisibleVariable)
				{
					yield return BuildVariable(BuildVariableName($"IsVisibleSDTVar_{SDT}_{FieldSpecifier}"), Field, false);
				}
			}
			else if (!SDTFilter && GetParent("Filters") != null)
			{
				// A non-SDT filter outside a grid yields five variables. Their names embed the SDT
				// reference and FieldSpecifier after fixed prefixes.
				yield return BuildVariable(BuildVariableName($"AV32{SDT}_{FieldSpecifier}"), Field, false);
				//Used for handling the combo switch.
				yield return BuildVariable(BuildVariableName($"AV27{SDT}_{FieldSpecifier}"), (Jalnora.Genexus.Common.Helpers.Resources_Strings.Variables_Strings_Input_Field + " " + Field), false);
				yield return BuildVariable(BuildVariableName($"AV24{SDT}_{FieldSpecifier}"), (Jalnora.Genexus.Common.Helpers.Resources_Strings.RPLManager_IDRepetitorControl + " " + Field), false);
				yield return BuildVariable(BuildVariableName($"AV28{SDT}_{FieldSpecifier}_DisplayValue"), RangeFilterLabelString, false);
				yield return BuildVariable(BuildVariableName($"AV28{SDT}_{FieldSpecifier}_TODisplayValue"), RangeFilterLabelString + " " + Jalnora.Common.Helpers.Resources_Strings.Variables_Strings_To, false);
			}
			else if (baseGridNodeParent == null && needsIsVisibleVariable && GetParent("Filters") == null)
			{
				yield return BuildVariable(BuildVariableName($"IsVisibleSDTVar_{SDT}_{FieldSpecifier}"), Field, false);
			}
			else if (baseGridNodeParent == null && this.VisibleCondition != null && this.VisibleCondition.Length > 0 && GetParent("Filters") == null)
			{
				//If the visibility uses input parameters they are generated as variables
				IEnumerable<string> splittedVisibleCondition = this.VisibleCondition.Split(' ');
				// The condition is split on single spaces, so each token starting with "&" is
				// taken as a variable, for example "&Flag = 1" gives "&Flag". The token is yielded
				// with its "&" and is not passed through BuildVariableName. Repeated tokens are
				// yielded more than once. The selected-row and selection-summary names are
				// skipped.
				foreach (string varInVisibleConditionName in splittedVisibleCondition)
				{
					//Check if the splitted text is one variable. Except if it is one WW variable.
					if (varInVisibleConditionName.StartsWith("&") && selectedRowStringName != varInVisibleConditionName.Substring(1) && gridSelectionSummaryVariable != varInVisibleConditionName.Substring(1))
					{
						yield return BuildVariable(varInVisibleConditionName, Field, false);
					}
				}
			}
		}

		// This returns true only when a GridNode ancestor exists and reports itself as
		// multi-select.
		private bool NeedsIsVisibleVariable()
		{
			GridNode gridNode = GetParent<GridNode>();
			if (gridNode != null)
			{
				if (gridNode.IsMultiSelectGrid())
				{
					return true;
				}
			}
			return false;
		}
		#endregion

		#region IGridSDTVariableNode implementation

		/// <summary>
		/// Returns the parent if it is a BaseGridNode, null otherwise
		/// </summary>
		/// <returns></returns>
		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			// A BaseGridNode ancestor counts only if it lists this node in GridSDTVariables.
			// Otherwise the result is null, and the node is then treated as outside a grid.
			BaseGridNode tempParentNode = GetParent<BaseGridNode>();
			if (tempParentNode != null)
			{
				if (tempParentNode.GridSDTVariables.Contains(this))
				{
					return tempParentNode;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the referenced SDT object
		/// </summary>
		/// <returns></returns>
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			// A null reference, or one that resolves to something other than an SDT, gives null.
			// Callers such as GetDefaultThemeForItem depend on this to pick a fallback.
			KBObject obj = null;
			if (objref != null)
			{
				obj = objref.Get(Model);
			}

			if (obj is SDT)
			{
				return (SDT)obj;
			}

			return null;
		}

		/// <summary>
		/// Returns the variable which has the SDT assigned
		/// </summary>
		/// <returns></returns>
		public string GetVariableSDT()
		{
			// When no designer section is found, this throws a WebPanelDesignerException naming
			// Field instead of returning null. Otherwise it passes the section to the overload
			// that finds the variable.
			BaseDesignerNode attributesSection = GetDesignerSection();

			if (attributesSection == null)
			{
				throw new WebPanelDesignerException($"Unable to find attributes section for attribute {Field}");
			}

			return GetVariableSDT(attributesSection);
		}
		#endregion
	}
	#endregion
}
