/*
 * Produces the form markup and variable declarations for a node bound to one field of an SDT, in
 * two forms: classic web form text from GetWebForm and abstract layout text from
 * GetAbstractWebForm. Both forms branch on whether the parent is a GridColumnsNode, choosing a
 * grid-column or an attributes-section path. On each path, one of the GetPropertiesFor... methods
 * first fills a fresh property dictionary, an Append... method or inline code adds entries
 * specific to that form, and a WebForm or WebLayoutHelper call turns the dictionary into output.
 * GetVariables declares the SDT variable, plus a boolean visibility variable when the enclosing
 * grid allows runtime column selection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Properties;
using Jalnora.Core.Types;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers.WebForms;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using LanviRa.Resources;

using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Table;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using SELDAZO.Packages.Editors.UI.Windows.Dialogs;
using WebLayoutHelper = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridBase;
using Jalnora.SELDAZO.ObjectDesigner.DSL;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Enums;
using Jalnora.SELDAZO.WebPanelBuilderGen.TypeConverters;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Versioning;
using Jalnora.SELDAZO.ObjectDesigner.Utils.Upgraders;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The name templates declared here match the literal formats used later: for InternalName
	// "Order", the "Label" control is "TextBlock_var_Order", "RequiredTextBlock" is
	// "TextBlock_var_Required_Order", and "Variable" is "SDTVar_Order".
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Internal, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText", true)]
    [ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "Table_Container_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "SDTVar_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "RunTimeSelector_TextBlock_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator,
                                    INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        #region Private Methods

		// The return type is object because the special cases return a ClassType while the
		// fallback returns the plain defaultTheme string, so callers must accept either. The tests
		// run in order, so a DATE field whose control info is CheckBox still gets dateTheme.
		[MethodImpl(MethodImplOptions.NoInlining)]
        internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
        {
            SDTItem sdtItem = null;
            // Finds the item named by FieldSpecifier in the SDT that the SDT property resolves to,
            // and reads its effective database type.
            sdtItem = GetSDTFromReference(SDT).Items.Get(FieldSpecifier);
            if (sdtItem.EffectiveType == eDBType.DATE) {
                return new ClassType(model, dateTheme);
			} else if (sdtItem.EffectiveType == eDBType.DATETIME) {
                return new ClassType(model, dateTimeTheme);
            } else if (this.IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.CheckBox)) {
                return new ClassType(model, checkBoxTheme);
			} else if (this.IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.RadioButton)) {
				return new ClassType(model, checkBoxTheme);
			} else {
				return defaultTheme;
			}
		}

		#endregion

        #region Implementation of Interface 'IAbstractWebFormGenerator'

        // Picks the description label class from the node's context, and the order of the checks
        // decides which one wins. A FairMobile form always gets "Label". Otherwise the nearest
        // match among filters, an attributes node rooted in a grid or multiple selection, and the
        // default decides the base name. Only DescriptionLayout "Top" adds "_Block", so a "Top"
        // filter description becomes "TextBlock_FilterDesc_Block".
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ClassType GetDefaultDescriptionThemeValue() {
            if ((this.GetRoot().GenerationObject as WebFormNode).GetWebFormType() == WebFormGenerators_Enum.FairMobile)
            {
                return new ClassType(this.Model, "Label");
            }
            if (base.IsInsideParentType<FiltersNode>())
            {
                return new ClassType(this.Model, string.Format("TextBlock_FilterDesc{0}", DescriptionLayout.Equals("Top") ? "_Block" : ""));
            }
            AttributesNode attrNode = GetParent<AttributesNode>();
            if (attrNode != null)
            {
                // Grid roots and multiple-selection roots produce the same "TextBlock_BoxTitle"
                // class; they are tested separately, but the outcome is identical.
                if (attrNode.GetRoot() is BaseGridNode)
                {
                    return new ClassType(this.Model, string.Format("TextBlock_BoxTitle{0}", DescriptionLayout.Equals("Top") ? "_Block" : ""));

                }
                if (attrNode.GetRoot() is MultipleSelectionNode)
                {
                    return new ClassType(this.Model, string.Format("TextBlock_BoxTitle{0}", DescriptionLayout.Equals("Top") ? "_Block" : ""));
                }
            }
            return new ClassType(this.Model, string.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout.Equals("Top") ? "_Block" : ""));
        }

        // Builds the description label with id "TextBlock_var_{InternalName}" and an empty theme
        // when DescriptionTheme is null. A second label showing RequiredSymbol is appended only
        // when the field is both editable and required; Readonly true with Required true yields
        // the description label alone.
        public string GenerateWebDescription
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Helpers.WebForm.Label(string.Format("TextBlock_var_{0}", this.InternalName),
                                            DescriptionTheme != null ? DescriptionTheme.ToString() : String.Empty,
                                            Description)
                     + ((!this.Readonly && this.Required) ? Helpers.WebForm.Label(string.Format("TextBlock_var_Required_{0}", this.InternalName),
                                            RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : String.Empty,
                                            this.RequiredSymbol) : string.Empty);

            }
        }
        #endregion

        /// <summary>
        /// Gets the code to be inserted in the WebForm code
        /// </summary>
        /// <param name="webFormPart">WebFormPart model part</param>
        /// <returns>An string with the code to paste</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties;
			string themeStr;

            // Grid columns and attributes-section fields take separate paths because they use
            // different property keys and different output helpers.
            if (this.Parent is GridColumnsNode)
			{
				GetPropertiesForGridVariable(out properties, out themeStr);
                // Appended after the base properties, so the invite message and line count entries
                // set here by indexer replace any same-named entries already in the dictionary.
                AppendWebFormSpecificProperties(properties);

                // The column caption gets a " *" suffix only for editable required fields, so
                // Description "Amount" becomes "Amount *". Visible is passed as an argument here,
                // not as a property.
                return Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableSDT(), themeStr, string.Format("{0}{1}", Description, (!this.Readonly && Required) ? " *" : ""), this.Visible, null, properties);
			}
			else
			{
                StringBuilder strBuilder = new StringBuilder();

                // The output is the left text label, then the variable, then the right text label,
                // concatenated in that order. Each side label is emitted only when its text is
                // non-empty.
                GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
                AppendWebFormSpecificProperties(properties);

                if (LeftText != null && LeftText.Length > 0)
                    strBuilder.Append(Helpers.WebForm.Label(string.Format("{0}_var_LeftText", this.InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : String.Empty, LeftText));
                strBuilder.Append(Helpers.WebForm.Variable(GetVariableSDT(), themeStr, null, properties));
                if (RightText != null && RightText.Length > 0)
                    strBuilder.Append(Helpers.WebForm.Label(string.Format("{0}_var_RightText", this.InternalName), RightTextTheme != null ? RightTextTheme.ToString() : String.Empty, RightText));

                return strBuilder.ToString();
            }
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
        {
            if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
            {
                // The classic form uses the key "invitemsg" with quote-parsed text, while the
                // abstract attributes path uses "inviteMessage" with the raw text.
                properties["invitemsg"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.InviteMessage);
            }
            if (this.Readonly == false && this.MaxNumbersOfLines > 0)
            {
                properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;
            }
            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr) {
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
			// Format is written as the string produced by the Format_Enum type converter, not as
			// the raw enum value.
			properties.Add("GxFormat", System.ComponentModel.TypeDescriptor.GetConverter(typeof(SDTVariableNode.Format_Enum)).ConvertToString(Format));

			// When the node returned by Last("ControlInfo") is a ControlInfoNode, it writes its
			// own entries into the same dictionary after the base keys.
			ControlInfoNode sdtcontrol = this.Last("ControlInfo") as ControlInfoNode;
			if (sdtcontrol != null)
			{
				sdtcontrol.GetControlInfoProperties(properties);
			}
			themeStr = Theme != null ? this.Theme.ToString() : String.Empty;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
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
            themeStr = Theme != null ? this.Theme.ToString() : String.Empty;
            properties.Add("ReturnOnClick", ReturnOnClick);

            ControlInfoNode sdtcontrol = this.Last("ControlInfo") as ControlInfoNode;
            if (sdtcontrol != null)
            {
                sdtcontrol.GetControlInfoProperties(properties);
            }
        }
		#region Implementation of Interface 'IAbstractWebFormGenerator'

		/// <summary>
		/// Gets the code to be inserted in the WebForm code
		/// </summary>
		/// <param name="webFormPart">WebFormPart model part</param>
		/// <returns>An string with the code to paste</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
            // Uses the same GridColumnsNode test as GetWebForm, so a node produces grid output in
            // both forms or in neither.
            if (this.Parent is GridColumnsNode)
                return GetAbstractWebFormForGrid();
            else
                return GetAbstractWebFormForAttributesSection();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAbstractWebFormForAttributesSection()
        {
            string themeStr;
            Dictionary<string, object> properties;
            GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
            AppendAbstractSpecificProperties(properties);
            
            // The required class is added whenever Required is set, even for read-only fields,
            // unlike the " *" rule in the grid caption. Theme "Attribute" with Required true gives
            // "Attribute Attribute_Required".
            string id = Required ? themeStr + " Attribute_Required" : themeStr;
            string descriptionId = this.Description;
            
            return WebLayoutHelper.Variable(GetVariableSDT(), id, descriptionId, null, properties);           
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
        {
            if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
            {
                properties["inviteMessage"] = this.InviteMessage;
            }
            if (this.Readonly == false && this.MaxNumbersOfLines > 0)
            {
                properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;
            }
            if (string.IsNullOrEmpty(this.Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
            {
                properties["labelPosition"] = "None";
            }
            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }
            if (!string.IsNullOrEmpty(this.AlternateText))
            {
                properties["alt"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.AlternateText);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> properties;
            string themeStr;

            GetPropertiesForGridVariable(out properties, out themeStr);
            // The class list is prefixed with a space. If GetResponsiveColumnClasses returns null,
            // the null-conditional yields null and the value becomes just " ".
            properties["ColumnClass"] = " " + WebLayoutHelper.GetResponsiveColumnClasses(false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge)?.Join(" ");
            // The abstract grid passes visibility through the property "ColVisible" rather than as
            // an argument.
            properties["ColVisible"] = this.Visible;

            // Unlike AppendWebFormSpecificProperties, this grid path applies no MaxNumbersOfLines
            // entry.
            if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
            {
                properties["invitemsg"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.InviteMessage);
            }
            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));
            }
            if (!string.IsNullOrEmpty(this.AlternateText))
            {
                properties["alt"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.AlternateText);
            }
            // Uses the same caption rule as the classic grid: " *" only when editable and
            // required.
            return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), themeStr, string.Format("{0}{1}", Description, (!this.Readonly && Required) ? " *" : ""), null, properties);
        }
		#endregion

		#region Implementation of interface 'IVariablesGenerator'

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DefineVariableBasedOnSDTITem(Variable var)
		{
			SDTItem sdtitem = GetSDTFromReference(SDT).Items.Get(FieldSpecifier);

			VariableManager_CS.DefineVariableBasedOnSDTITem(var, sdtitem);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
            if (!this.NeedsIsVisibleVariable())
            {
                yield return new FormVariable(this.FieldSpecifier, GetSDTFromReference(this.SDT).Items.Get(this.FieldSpecifier), VariableManager.TypeMode.DATA, true, this.InternalName, "SDT") { AddToForm = false };
                yield break;
            }
            yield return new FormVariable(this.FieldSpecifier, GetSDTFromReference(this.SDT).Items.Get(this.FieldSpecifier), VariableManager.TypeMode.DATA, true, this.InternalName, "SDT");
            yield return new FormVariable(VariableDefAttribute.IsVisibleSDTVariableDef.VariableName, VariableManager.TypeMode.BOOLEAN, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool NeedsIsVisibleVariable()
        {
            GridNode gridNode = this.GetParent<GridNode>();
            if (gridNode != null && gridNode.FactoryMode)
                return gridNode.RuntimeColumnSelection;
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
            if (baseGridNode != null && baseGridNode.GridSDTVariables.Contains(this))
                return baseGridNode;
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            if (objref == null)
                return null;

            KBObject kbObject = objref.GetObject(this.Model);
            if (kbObject == null)
                return null;

            return kbObject as SDT;
       }

		#endregion
	}
}
