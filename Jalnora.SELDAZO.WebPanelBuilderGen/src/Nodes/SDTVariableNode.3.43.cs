/*
 * Generates the web form markup for a variable bound to one field of a structured data type. It
 * supports both classic web forms and abstract layouts, and each branches on whether the node sits
 * under grid columns or in an attributes section. A shared builder fills a properties dictionary,
 * a form-specific step adds optional keys, and the result goes to the WebForm or WebLayoutHelper
 * writers. The node also lists the form variables it requires and picks default themes from the
 * field's data type and the node's position in the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.WebPanel;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.Common.Helpers;

using Jalnora.Common.Helpers.Structure;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Parts.WebPanel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef pairs a logical name with a name template. The methods below
	// read several of these logical names back through GetPropertyValueByName: Variable,
	// RowSelectionVariable, GridKeySDT, SelectionSummaryVariable and ColumnsFilterSection.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, InternalNameDescription="Name", CaptionProperties="SDT:Field")]
	[ControlDef("Variable",ControlType_Enum.Textblock,ControlVisibilityType_Enum.Yes,"SDTVar_{InternalName}",true)]
	[ControlDef("LeftText",ControlType_Enum.Textblock,ControlVisibilityType_Enum.Yes,"{InternalName}_var_LeftText",true)]
	[ControlDef("Label",ControlType_Enum.Textblock,ControlVisibilityType_Enum.Yes,"TextBlock_var_{InternalName}",true)]
	[ControlDef("RightText",ControlType_Enum.Textblock,ControlVisibilityType_Enum.Yes,"{InternalName}_var_RightText",true)]
	[VariableDef("IsVisibleSDTVariable",VariableVisibilityType_Enum.Yes,"IsVisibleSDTVar_{InternalName}",true)]
	[ControlDef("ContextHelpImage",ControlType_Enum.Textblock,ControlVisibilityType_Enum.Yes,"{InternalName}_var_ContextHelpImage",true)]
	[ControlDef("TableContainer",ControlType_Enum.Textblock,ControlVisibilityType_Enum.Yes,"Table_Container_{InternalName}",true)]
	[ControlDef("RequiredTextBlock",ControlType_Enum.Textblock,ControlVisibilityType_Enum.Yes,"TextBlock_var_Required_{InternalName}",true)]
	[ControlDef("ColumnsFilterSection",ControlType_Enum.Textblock,ControlVisibilityType_Enum.Yes,"{InternalName}_ColumnsFilterSection",true)]
	[VariableDef("RowSelectionVariable",VariableVisibilityType_Enum.Yes,"S_{InternalName}",true)]
	[ControlDef("RunTimeSelectorTextBlock",ControlType_Enum.Textblock,ControlVisibilityType_Enum.Yes,"RunTimeSelector_TextBlock_{InternalName}",true)]
	[VariableDef("GridKeySDT",VariableVisibilityType_Enum.Yes,"GridKey_{InternalName}",true)]
	[VariableDef("SelectionSummaryVariable",VariableVisibilityType_Enum.Yes,"SelectionSummary_{InternalName}",true)]
	public partial class SDTVariableNode : BaseDesignerNode, IWebFormGenerator, IGridSDTVariableNode, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGetAvailableConditionalColumnClasses, INoSkip, IGridItem{

        // Resolves the SDT item named by FieldSpecifier and checks its type before any control
        // info, so a DATE or DATETIME field gets its date theme even when it is a context help or
        // clickable image. The ContextHelp and ClickableImage cases both use checkBoxTheme. The
        // fallback returns the defaultTheme string itself rather than a ClassType, which is why
        // the return type is object.
        internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
        {
			SDTItem item = GetSDTFromReference((SDTNode)SDT).Definition.Structure.GetByName(FieldSpecifier);
			switch (item.Type)
			{
				case eDBType.DATETIME:
					return new ClassType(model, dateTimeTheme);
				case eDBType.DATE:
					return new ClassType(model, dateTheme);
			}
			if (base.IsControlInfo(LanviRaControlType_Enum.ContextHelp))
			{
				return new ClassType(model, checkBoxTheme);
			}
			if(base.IsControlInfo(LanviRaControlType_Enum.ClickableImage))
			{
				return new ClassType(model, checkBoxTheme);
			}
			return defaultTheme;
        }

		// The checks run in priority order: abstract layout first, then filters, then attributes
		// under a grid or multiple selection, and transaction-style description last. A "Top"
		// DescriptionLayout appends "_Block", so a filter with Top layout gets
		// "TextBlock_FilterDesc_Block" and one with any other layout gets "TextBlock_FilterDesc".
		private ClassType GetDefaultDescriptionThemeValue()
		{
			WebFormNode webFormNode = this.Instance.Root as WebFormNode;
			if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.AbstractLayout)
			{
				return new ClassType(this.Model, "Label");
			}
			if (base.IsInsideParentType<FiltersNode>())
			{
				return new ClassType(this.Model, String.Format("TextBlock_FilterDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
			}
			AttributesNode attributesNode = base.GetParent<AttributesNode>();
			if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
			{
				return new ClassType(this.Model, String.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
			}
			return new ClassType(this.Model, String.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
		}

		// Emits the description text block, then appends the required-symbol block only when the
		// field is both editable and required. A read-only required field gets no marker.
		public string GenerateWebDescription
		{
			get
			{
				return Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(String.Format("TextBlock_var_{0}", this.GetVariableName()), DescriptionTheme == null ? string.Empty : DescriptionTheme.ToString(), Description) +
					(!this.Readonly && this.Required ?
					Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(String.Format("TextBlock_var_Required_{0}", this.GetVariableName()), RequiredSymbolTheme == null ? string.Empty : RequiredSymbolTheme.ToString(), RequiredSymbol) : string.Empty);
			}
		}

		// Under grid columns the variable becomes a column whose title carries " *" when it is
		// editable and required, so Description "Name" becomes "Name *". Otherwise the output
		// concatenates left text, variable and right text in that order, skipping either text when
		// it is empty.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if(this.Parent is GridColumnsNode)
			{
				Dictionary<string, object> properties;
				string themeStr;
				GetPropertiesForGridVariable(out properties, out themeStr);
				AppendWebFormSpecificProperties(properties);
				return Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableSDT(), themeStr, String.Format("{0}{1}", Description, !this.Readonly && this.Required ? " *" : ""), Visible, null, properties);
			}
			else
			{
				StringBuilder sb = new StringBuilder();
				Dictionary<string, object> properties;
				string themeStr;
				GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
				AppendWebFormSpecificProperties(properties);
				if (!String.IsNullOrEmpty(LeftText))
				{
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(String.Format("{0}_var_LeftText", this.GetVariableName()), LeftTextTheme == null ? string.Empty : LeftTextTheme.ToString(), LeftText));
				}
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableSDT(), themeStr, null, properties));
				if (!String.IsNullOrEmpty(RightText))
				{
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(String.Format("{0}_var_RightText", this.GetVariableName()), RightTextTheme == null ? string.Empty : RightTextTheme.ToString(), RightText));
				}
				return sb.ToString();
			}
		}

		// The invite message and line limit apply only to editable fields. The title is inserted
		// with Add rather than the indexer, so Dictionary throws ArgumentException if an earlier
		// step already stored a "title" key.
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
			{
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
			}

			if (!Readonly && MaxNumbersOfLines > 0)
			{
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			}

			if (!String.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}
		}

		// Builds the base property set for a variable outside a grid. Width and Height are written
		// only when AutoResize is off and only when they are non-empty. Control info properties
		// are added after the core keys. A null Theme yields an empty theme string.
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ReadOnly", Readonly);
			properties.Add("AutoResize", AutoResize);
			properties.Add("FieldSpecifier", FieldSpecifier);
			properties.Add("ControlName", base.GetPropertyValueByName("Variable"));
			if (!AutoResize)
			{
				if (!String.IsNullOrEmpty(Width))
					properties.Add("GxWidth", Width);
				if (!String.IsNullOrEmpty(Height))
					properties.Add("GxHeight", Height);
			}
			properties.Add("GxFormat", EnumStringTable.GetEnumStringValue(typeof(Format_Enum), Format));
			
			ControlInfoNode controlInfoNode = base.GetProperty("ControlInfo"
				) as ControlInfoNode;
			if (controlInfoNode != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}
			themeStr = Theme == null ? string.Empty : Theme.ToString();
		}

		// Grid counterpart of the attributes-section builder. It uses the column keys ColReadOnly,
		// ColAutoResize and ColWidth, takes the field from GetFieldSpecifier() instead of the
		// FieldSpecifier property, and adds ReturnOnClick.
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ColReadOnly", Readonly);

			properties.Add("ColAutoResize", AutoResize);
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", GetPropertyValueByName("Variable"));
			if (!AutoResize)
			{
				if(!String.IsNullOrEmpty(Width))
					properties.Add("ColWidth", Width);
				if(!String.IsNullOrEmpty(Height))
					properties.Add("Height", Height);
			}

			themeStr = Theme == null ? string.Empty : Theme.ToString();

			properties.Add("ReturnOnClick", ReturnOnClick);
			
			ControlInfoNode controlInfoNode = base.GetProperty("ControlInfo"
				) as ControlInfoNode;
			if (controlInfoNode != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}
		}

		// The same parent test as GetWebForm decides between grid column output and
		// attributes-section output.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if(this.Parent is GridColumnsNode)
				return GetAbstractWebFormForGrid();
			else
				return GetAbstractWebFormForAttributesSection();
		}

		// The Attribute_Required class is appended whenever Required is set, regardless of
		// Readonly. A theme "Attribute" becomes "Attribute Attribute_Required", and a null theme
		// gives " Attribute_Required".
		private string GetAbstractWebFormForAttributesSection()
		{
			Dictionary<string, object> properties;
			string themeStr;
			GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
			AppendAbstractSpecificProperties(properties);
			if (Required)
				themeStr = themeStr + " Attribute_Required";
			return WebLayoutHelper.Variable(GetVariableSDT(), themeStr, Description, null, properties);
		}

		// Unlike the classic form, the invite message is stored unparsed under "inviteMessage".
		// labelPosition is forced to "None" when there is no description or when a separate
		// description control is generated, so the label is not rendered twice.
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if (!this.Readonly && !String.IsNullOrEmpty(InviteMessage))
				properties["inviteMessage"] = InviteMessage;

			if(!this.Readonly && MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			
			if (String.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
				properties["labelPosition"] = "None";

			if (!String.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

			if(!String.IsNullOrEmpty(AlternateText))
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
		}

		// ColumnClass starts with a space, followed by the responsive classes computed from the
		// grid's available columns and the four ShowIn flags. This path does not call
		// AppendAbstractSpecificProperties, so grid columns never receive labelPosition or
		// MaxTextNumberLines.
		private string GetAbstractWebFormForGrid()
		{
			Dictionary<string, object> properties;
			string themeStr;
			GetPropertiesForGridVariable(out properties, out themeStr);
			properties["ColumnClass"] = " " + WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetAvailableColumns(this), false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			properties["ColVisible"] = this.Visible;
			if(!Readonly && !String.IsNullOrEmpty(InviteMessage))
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
			if(!String.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			if (!String.IsNullOrEmpty(AlternateText))
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
			return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), themeStr, String.Format("{0}{1}", Description, !this.Readonly && this.Required ? " *" : ""), null, properties);
		}

		// Copies the type and default value of the SDT item named by FieldSpecifier onto the given
		// variable.
		public void DefineVariableBasedOnSDTITem(Variable var)
		{
			SDTItem item = GetSDTFromReference((SDTNode)SDT).Definition.Structure.GetByName(FieldSpecifier);
			GUIPanelStructureHelper.SetTypeAndDefaultValue(var, item);
		}

		// Runs as an iterator, so no variable is built until the caller enumerates. The main
		// variable is always yielded first. The others are optional: a boolean visibility flag, a
		// boolean row-selection flag, and two string variables for the grid key and selection
		// summary, each gated by its own condition.
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varParts)
		{
			FormVariable variable = new FormVariable(this.GetVariableName(), Jalnora.SELDAZO.Common.DesignPatternUtils.ConvertXmlLPIAttribDataType(GetType(), this.Model));
			variable.IsForInbuilt = true;
			yield return variable;

			// The visibility variable is also marked for design-time initialization, which the
			// other variables are not.
			if (NeedsIsVisibleVariable())
			{
				variable = new FormVariable(GetIsVisibleVariableName(), Jalnora.SELDAZO.Common.DesignPatternUtils.ConvertXmlLPIAttribDataType(typeof(bool), this.Model));
				variable.UseInDesignTimeInitialization = true;
				variable.IsForInbuilt = true;
				yield return variable;
			}

			if(GridSDTVariable)
			{
				variable = new FormVariable(base.GetPropertyValueByName("RowSelectionVariable"), Jalnora.SELDAZO.Common.DesignPatternUtils.ConvertXmlLPIAttribDataType(typeof(bool), this.Model));
				variable.IsForInbuilt = true;
				yield return variable;
			}

			if(IsInsideGrid)
			{
				variable = new FormVariable(base.GetPropertyValueByName("GridKeySDT"), Jalnora.SELDAZO.Common.DesignPatternUtils.ConvertXmlLPIAttribDataType(typeof(string), this.Model));
				variable.IsForInbuilt = true;
				yield return variable;

				variable = new FormVariable(base.GetPropertyValueByName("SelectionSummaryVariable"), Jalnora.SELDAZO.Common.DesignPatternUtils.ConvertXmlLPIAttribDataType(typeof(string), this.Model));
				variable.IsForInbuilt = true;
				yield return variable;
			}

			yield break;
		}

		// Requires an enclosing GridNode with runtime column selection enabled and
		// NeedsIsVisibleVariables set. If any of the three is missing, no visibility variable is
		// generated.
		private bool NeedsIsVisibleVariable()
		{
			GridNode grid = this.GetParent<GridNode>();
			return grid != null && grid.RuntimeColumnSelection && grid.NeedsIsVisibleVariables;
		}

		public string GetColumnFiltersSectionControlName()
		{
			return base.GetPropertyValueByName("ColumnsFilterSection");
		}

        // Returns the nearest BaseGridNode ancestor only when that grid lists this node in
        // GridSDTVariables. A node nested under a grid but not registered there yields null, the
        // same result as having no grid ancestor.
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            BaseGridNode gridNode = this.GetParent<BaseGridNode>();
            if (gridNode != null)
            {
                if (gridNode.GridSDTVariables.Contains(this))
                {
                    return gridNode;
                }
            }
            return null;
        }
    }
}
