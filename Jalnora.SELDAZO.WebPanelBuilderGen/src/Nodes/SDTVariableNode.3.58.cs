/*
 * Produces form markup and variable definitions for a designer node bound to one field of a
 * referenced SDT. Two rendering paths exist, chosen by whether the direct parent is a
 * GridColumnsNode: a grid-column path and an attributes-section path. Each path has a concrete web
 * form flavor and an abstract flavor. Both flavors start from a shared property-dictionary builder
 * and then layer flavor-specific entries on top, so the builder must run before the appending
 * helpers. Variable generation emits an optional visibility flag and then, depending on the
 * parent, a grid selection variable, a filter variable, or a variable defined straight into the
 * variables part.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.VAR;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.SelectionUDP;
using Jalnora.SELDAZO.LinkToObject;
using Jalnora.SELDAZO.LinkToObject.Contracts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SelectionUDPInterop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef and VariableDef templates use {InternalName}, matching the names the code
	// builds, so an internal name of Customer pairs with the description block
	// TextBlock_var_Customer and the variable control SDTVar_Customer.
	[ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "{InternalName}_var_LeftText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Always, "GridKey_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "Table_Container_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Always, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Always, "S_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "TextBlock_var_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Always, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "SDTVar_{InternalName}", true)]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator,
									INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Order matters: abstract forms return Label before any parent is checked, and filters are
		// tested before grids. For example, a Top layout inside filters gives
		// TextBlock_FilterDesc_Block, and any other layout gives TextBlock_FilterDesc.
		private ClassType GetDefaultDescriptionThemeValue()
		{
			if (this.GenerateWebFormType() == WebFormGenerators_Enum.AbstractWebForm)
				return new ClassType(this.KBModel(), "Label");

			// Filters
			if (this.IsInsideParentType<FiltersNode>())
				return new ClassType(this.KBModel(), string.Format("TextBlock_FilterDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));

			// The test looks at the parent of the nearest AttributesNode ancestor. Only attribute
			// sections sitting directly under a grid or multiple selection node get the box title
			// class.
			AttributesNode attrParent = this.GetParent<AttributesNode>();
			// Grids and multiple selection
			if (attrParent != null && (attrParent.GetParent() is BaseGridNode || attrParent.GetParent() is MultipleSelectionNode))
				return new ClassType(this.KBModel(), string.Format("TextBlock_BoxTitle{0}", DescriptionLayout == "Top" ? "_Block" : ""));

			// Others
			return new ClassType(this.KBModel(), string.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
		}

		#region IWebFormGenerator Members
		// Joins the description block with a required-symbol block, which is added only when the
		// node is editable and required. A null theme becomes an empty class string.
		public string GenerateWebDescription
		{
			get
			{
				return string.Concat(
					WebForm.TextBlock(string.Format("TextBlock_var_{0}", this.InternalName), this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : string.Empty, Description),
					!this.Readonly && this.Required ? WebForm.TextBlock(string.Format("TextBlock_var_Required_{0}", this.InternalName), this.RequiredSymbolTheme != null ? this.RequiredSymbolTheme.ToString() : string.Empty, this.RequiredSymbol) : string.Empty);
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			// Grid columns render one grid variable whose title gets " *" when editable and
			// required, so a description of Name becomes "Name *".
			if (this.GetParent() is GridColumnsNode)
			{
				Dictionary<string, object> gridProperties;
				string gridThemeStr;
				this.GetPropertiesForGridVariable(out gridProperties, out gridThemeStr);
				// Runs after the base set is built, so invitemsg and MaxTextNumberLines replace
				// any earlier value.
				this.AppendWebFormSpecificProperties(gridProperties);
				return WebForm.GridVariable(GetVariableSDT(), gridThemeStr, string.Format("{0}{1}", Description, !this.Readonly && this.Required ? " *" : ""), this.Visible, null, gridProperties);
			}

			System.Text.StringBuilder resultStr = new System.Text.StringBuilder();

			Dictionary<string, object> properties;
			string themeStr;
			this.GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
			this.AppendWebFormSpecificProperties(properties);

			// Output order is left text, variable, right text, and each text block appears only
			// when its text is non-empty.
			if (!string.IsNullOrEmpty(this.LeftText))
				resultStr.Append(WebForm.TextBlock(string.Format("{0}_var_LeftText", this.InternalName), this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : string.Empty, this.LeftText));

			resultStr.Append(WebForm.Variable(GetVariableSDT(), themeStr, null, properties));

			if (!string.IsNullOrEmpty(this.RightText))
				resultStr.Append(WebForm.TextBlock(string.Format("{0}_var_RightText", this.InternalName), this.RightTextTheme != null ? this.RightTextTheme.ToString() : string.Empty, this.RightText));

			return resultStr.ToString();
		}

		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			// invitemsg and MaxTextNumberLines are assigned through the indexer, but title uses
			// Add, which throws if a title key is already present in the dictionary.
			if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(this.InviteMessage);
			// Only a positive line count is passed; zero or a negative value leaves the key out.
			if (!this.Readonly && this.MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;
			if (!string.IsNullOrEmpty(this.Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
		}

		// Base property set for a variable outside a grid. Width and Height are included only when
		// AutoResize is off and the value is non-empty. A ControlInfo child, when present,
		// contributes its properties after the keys set here.
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ReadOnly", this.Readonly);
			properties.Add("AutoResize", this.AutoResize);
			properties.Add("FieldSpecifier", FieldSpecifier);
			properties.Add("ControlName", this.GetControlName("Variable"));
			if (!this.AutoResize)
			{
				if (!string.IsNullOrEmpty(this.Width))
					properties.Add("GxWidth", this.Width);
				if (!string.IsNullOrEmpty(this.Height))
					properties.Add("GxHeight", this.Height);
			}
			// Format is written as its enum member name; Enum.GetName yields null for a value that
			// is not a defined member.
			properties.Add("GxFormat", Enum.GetName(typeof(Format_Enum), this.Format));
			ControlInfoNode controlInfoNode;
			if ((controlInfoNode = this.GetChild("ControlInfo") as ControlInfoNode) != null)
				controlInfoNode.GetControlInfoProperties(properties);
			themeStr = this.Theme != null ? this.Theme.ToString() : string.Empty;
		}

		// Grid counterpart of the builder above. It uses column keys ColReadOnly, ColAutoResize
		// and ColWidth but a plain Height key, and takes the field specifier from
		// GetFieldSpecifier rather than the FieldSpecifier property. Here the ControlInfo
		// properties are added after ReturnOnClick.
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ColReadOnly", this.Readonly);
			properties.Add("ColAutoResize", this.AutoResize);
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", this.GetControlName("Variable"));
			if (!this.AutoResize)
			{
				if (!string.IsNullOrEmpty(this.Width))
					properties.Add("ColWidth", this.Width);
				if (!string.IsNullOrEmpty(this.Height))
					properties.Add("Height", this.Height);
			}
			themeStr = this.Theme != null ? this.Theme.ToString() : string.Empty;
			properties.Add("ReturnOnClick", ReturnOnClick);
			ControlInfoNode controlInfoNode;
			if ((controlInfoNode = this.GetChild("ControlInfo") as ControlInfoNode) != null)
				controlInfoNode.GetControlInfoProperties(properties);
		}

		// Uses the same parent test as GetWebForm to choose between the grid and
		// attributes-section flavors.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.GetParent() is GridColumnsNode)
				return GetAbstractWebFormForGrid();

			return GetAbstractWebFormForAttributesSection();
		}

		private string GetAbstractWebFormForAttributesSection()
		{
			Dictionary<string, object> properties;
			string themeStr;
			this.GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
			this.AppendAbstractSpecificProperties(properties);

			// The class is appended whenever Required is set, whatever Readonly is. A theme X
			// becomes "X Attribute_Required", and an empty theme gives " Attribute_Required" with
			// a leading space.
			if (this.Required)
				themeStr = themeStr + " Attribute_Required";

			return WebLayoutHelper.Variable(GetVariableSDT(), themeStr, Description, null, properties);
		}

		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
				properties["inviteMessage"] = this.InviteMessage;
			if (!this.Readonly && this.MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;
			// labelPosition is set to None when there is no description, or when the helper
			// reports that the description is generated separately.
			if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
				properties["labelPosition"] = "None";
			if (!string.IsNullOrEmpty(this.Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			if (!string.IsNullOrEmpty(this.AlternateText))
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(this.AlternateText);
		}

		private string GetAbstractWebFormForGrid()
		{
			Dictionary<string, object> properties;
			string themeStr;
			this.GetPropertiesForGridVariable(out properties, out themeStr);

			// Joins the responsive classes for the four size flags into one space-separated
			// string.
			properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
			// Set after the builder runs, so ColVisible reflects this node's Visible value.
			properties["ColVisible"] = this.Visible;

			if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(this.InviteMessage);

			if (!string.IsNullOrEmpty(this.Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			if (!string.IsNullOrEmpty(this.AlternateText))
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);

			return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), themeStr, string.Format("{0}{1}", Description, !this.Readonly && this.Required ? " *" : ""), null, properties);
		}

		// Precondition: SDT must resolve to an SDT object and FieldSpecifier must name an item in
		// it, since both results are dereferenced without a null check.
		public void DefineVariableBasedOnSDTITem(Variable var)
		{
			SDTItem selectedItem = (SDTItem)this.GetSDTFromReference(this.SDT).GetItemFromPath(FieldSpecifier);
			var.DefineFromSDT(selectedItem);
		}

		#endregion
		#region IVariablesGenerator Members

		// An iterator, so nothing runs until it is enumerated. The final branch yields nothing and
		// instead adds the variable to varParts as a side effect, which happens only during
		// enumeration.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			// The visibility flag is a Boolean with an initial value of "False".
			if (this.NeedsIsVisibleVariable())
				yield return new FormVariable(this.GetIsVisibleVariableId(), "Boolean", "False", false);

			if (this.GetParent() is GridColumnsNode)
			{
				BaseGridNode baseGridNode = this.GetBaseGridNodeIfInsideGrid();
				if (baseGridNode != null)
				{
					// A grid column yields a variable only when it matches a selection variable on
					// the grid. The type name is "SDT" plus the matched variable's type, and
					// FieldSpecifier is copied from the matched variable.
					SDTVariableNode gridVarFromSelectionVar = baseGridNode.FindSelectionGridVariableFromSelectionVariable(this);
					if (gridVarFromSelectionVar != null)
					{
						Dictionary<string, string> attributes = new Dictionary<string, string>();
						Dictionary<string, string> properties = new Dictionary<string, string>();
						properties.Add("FieldSpecifier", gridVarFromSelectionVar.FieldSpecifier);
						yield return new FormVariable(this.Field, "Object", "SDT" + Jalnora.Genexus.Common.Helpers.VariableHelper.GetTypeName(gridVarFromSelectionVar.GetVariableSDT()), attributes, properties);
					}
				}
			}
			else if(this.GetParent() is FiltersNode)
			{
				AttributesNode attrParent = this.GetParent<AttributesNode>();
				// Filter fields yield a variable only when the nearest AttributesNode ancestor is
				// a SelectionSDTVariableNode.
				if (attrParent is SelectionSDTVariableNode)
				{
					Dictionary<string, string> attributes = new Dictionary<string, string>();
					// The reference is resolved twice; when the SDT is GAM user extended, the
					// variable gets an int native type.
					if (this.GetSDTFromReference(this.SDT) != null && this.GetSDTFromReference(this.SDT).IsGAMUserExtended)
					{
						attributes.Add("nativetype", "int");
					}
					Dictionary<string, string> properties = new Dictionary<string, string>();
					properties.Add("FieldSpecifier", this.FieldSpecifier);
					yield return new FormVariable(this.Field, "Object", "SDT" + Jalnora.Genexus.Common.Helpers.VariableHelper.GetTypeName(this.GetVariableSDT()), attributes, properties);
				}
			}
			else
			{
				Jalnora.Genexus.Common.Objects.SDT sdt = this.GetSDTFromReference(this.SDT);
                if (sdt != null)
                {
                    SDTItem item = (SDTItem)sdt.GetItemFromPath(this.FieldSpecifier);
                    if (item != null)
                    {
                        // The variable is added with the item's type and subtype, then cleared and
                        // redefined from the item. Clear must come before DefineFromSDT so the
                        // definition is taken from the SDT item.
                        IVariable v = varParts.Add(this.Field, item.SDTType.ToString(), item.SDTSubtype, new MetadataLinkHandler(this));
                        v.Clear();
                        v.DefineFromSDT(item);
                    }
                }
            }
        }

		#endregion

		// Returns true only when the nearest GridNode has runtime column selection enabled and
		// that grid itself reports needing the flag; without a grid ancestor the result is false.
		private bool NeedsIsVisibleVariable()
		{
			GridNode parent = this.GetParent<GridNode>();
            if (parent != null)
            {
                if (parent.RuntimeColumnSelection)
                    return parent.NeedsIsVisibleVariable();
            }
            return false;
		}

		// Returns the grid only when this node is registered in its GridSDTVariables list; nodes
		// inside a grid but not in that list get null.
		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
			if (parentGrid != null)
			{
				if (parentGrid.GridSDTVariables.Contains(this))
					return parentGrid;
			}
			return null;
		}

		#region SDTVariableNode specific methods
		// Returns null for a null reference, an unresolved object, or an object that is not an
		// SDT.
		public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
		{
			KBObject kbObject = null;

			if (objref != null)
			{
				kbObject = objref.GetObject(this.KBModel());

				if (kbObject != null && kbObject is Jalnora.Genexus.Common.Objects.SDT)
				{
					return (Jalnora.Genexus.Common.Objects.SDT)kbObject;
				}
			}

			return null;
		}

		// Throws WebPanelDesignerException when there is no BaseDesignerNode ancestor; otherwise
		// it passes that ancestor to the overload.
		public string GetVariableSDT()
		{
			BaseDesignerNode variableParent = this.GetParent<BaseDesignerNode>();
			if (variableParent == null)
				throw new WebPanelDesignerException(string.Format(Constants_NETGX.Variable_SDT_NoParent_ExceptionMessage, this.Field));

			return GetVariableSDT(variableParent);
		}

		#endregion
	}
}
