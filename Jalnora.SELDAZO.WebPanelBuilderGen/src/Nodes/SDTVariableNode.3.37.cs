/*
 * Builds the generated web form markup for a designer node that is bound to one field of an SDT.
 * It has two outputs: a regular web form (GetWebForm) and an abstract layout form
 * (GetAbstractWebForm). Each output takes a grid-column path when the parent is a GridColumnsNode
 * and an attributes-section path otherwise. Each path first fills a property dictionary and a
 * theme string through a shared builder, then adds properties specific to that form before passing
 * everything to WebForm or WebLayoutHelper. Default themes depend on the SDT item's type, on the
 * control info, and on where the node sits in the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Model;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects.Data;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.ObjectDesignerExtension.GridExtension;
using Artech.Genexus.Common.Helpers;
using Artech.Module.WebPanel;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef and VariableDef pairs a key with a name template built from InternalName.
    // The keys "Variable" and "ColumnsFilterSection" are the same strings later passed to
    // GetPropertyValue to obtain the generated control names.
    [ControlDef("Label", ControlType_Enum.NODE, ControlVisibilityType_Enum.NEVER, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.NODE, ControlVisibilityType_Enum.NEVER, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.NODE, ControlVisibilityType_Enum.NEVER, "{InternalName}_var_RightText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.NODE, ControlVisibilityType_Enum.NEVER, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.NODE, ControlVisibilityType_Enum.NEVER, "SDTVar_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.NODE, ControlVisibilityType_Enum.NEVER, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("TableContainer", ControlType_Enum.NODE, ControlVisibilityType_Enum.NEVER, "Table_Container_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.NEVER, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NEVER, "S_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.NEVER, "GridKey_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NEVER, "SelectionSummary_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.NODE, ControlVisibilityType_Enum.NEVER, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.NODE, ControlVisibilityType_Enum.NEVER, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        /// <summary>
        /// Method to decide if a particular object is image or not.
        /// </summary>
        /// <param name="basedOnRef">The based on reference.</param>
        /// <param name="model">The model.</param>
        /// <returns><c>true</c> if object is image, <c>false</c> otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
        {
            // A null reference returns false at once, without querying the model.
            if (basedOnRef != null)
            {
                // The object is treated as an image only when it is an Attribute or a Domain whose
                // type is BITMAP. Any other object kind, or a lookup that yields neither, falls
                // through to false.
                var typedObject = model.Objects.Get(basedOnRef.ObjectKey);
                if (typedObject is Attribute && ((Attribute)typedObject).Type == eDBType.BITMAP)
                {
                    return true;
                }
                if ((typedObject is Domain) && ((Domain)typedObject).Type == eDBType.BITMAP)
                {
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
        {
            // This assumes FieldSpecifier resolves to an SDTItem inside the referenced SDT,
            // because the result is dereferenced directly on the next line.
            SDTItem sdtItem = GetSDTFromReference(this.SDT).FindChildByPath(this.FieldSpecifier) as SDTItem;
            // The date checks run before the control-info check. A DATE field shown as a checkbox
            // therefore still gets dateTheme. Only the fallback returns the plain defaultTheme
            // string rather than a ClassType, which is why the return type is object.
            if (sdtItem.Type == eDBType.DATE)
            {
                return new ClassType(model, dateTheme);
            }
            else if (sdtItem.Type == eDBType.DATE_TIME)
            {
                return new ClassType(model, dateTimeTheme);
            }
            else if (base.IsControlInfo(LanviRaControlType_Enum.Switch) || base.IsControlInfo(LanviRaControlType_Enum.CheckBox))
            {
                return new ClassType(model, checkBoxTheme);
            }
            return defaultTheme;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ClassType GetDefaultDescriptionThemeValue()
        {
            var model = this.Model.TheWebPanel.Model;
            // The checks are ordered, and the first match wins. An abstract generator gives
            // "Label"; inside a FiltersNode gives FilterDesc; attributes under a grid or multiple
            // selection give BoxTitle; anything else gives TrnAttDesc. Root must be a WebFormNode,
            // or the cast yields null.
            if ((this.Model.Root as WebFormNode).Generator == WebFormGenerators_Enum.Abstract)
            {
                return new ClassType(model, "Label");
            }

            if (IsInsideParentType<FiltersNode>())
            {
                // "_Block" is appended when DescriptionLayout starts with "Top". For example,
                // "Top" inside filters gives "TextBlock_FilterDesc_Block", while "Left" gives
                // "TextBlock_FilterDesc".
                return new ClassType(model, string.Format("TextBlock_FilterDesc{0}", this.DescriptionLayout.StartsWith("Top") ? "_Block" : String.Empty));
            }

            AttributesNode attNode = this.GetParent<AttributesNode>();
            // Only an AttributesNode whose direct parent is a grid or a multiple-selection node
            // gets the box-title class. Deeper nesting falls through to the transaction class.
            if ((attNode != null) && (attNode.GetParent() is BaseGridNode || attNode.GetParent() is MultipleSelectionNode))
            {
                return new ClassType(model, string.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout.StartsWith("Top") ? "_Block" : String.Empty));
            }

            return new ClassType(model, string.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout.StartsWith("Top") ? "_Block" : String.Empty));
        }
        
        public string GenerateWebDescription
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { 
                // The string is a plain concatenation of control name, theme text and description,
                // followed by the required parts only when the field is editable and required. For
                // example, InternalName "Code", Description "Code", null themes and RequiredSymbol
                // "*" give "TextBlock_var_CodeCodeTextBlock_var_Required_Code*".
                return string.Format("TextBlock_var_{0}", this.InternalName) + (this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : string.Empty) + this.Description + (!this.Readonly && this.Required ? string.Format("TextBlock_var_Required_{0}", this.InternalName) + (this.RequiredSymbolTheme != null ? this.RequiredSymbolTheme.ToString() : string.Empty) + this.RequiredSymbol : String.Empty);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> properties;
            string theme = null;
            
            // For grid columns we generate grid variable, for panel layout we generate full variable
            if (this.Parent is GridColumnsNode)
            {
                // The grid path uses the Col-prefixed property keys. Its caption gets " *" only
                // when the field is editable and required.
                GetPropertiesForGridVariable(out properties, out theme);
                AppendWebFormSpecificProperties(properties);
                return WebForm.GridVariable(GetVariableSDT(), theme, this.Description + (!this.Readonly && this.Required ? " *" : String.Empty), this.Visible, null, properties);
            }
            else
            {
                // Attributes style panel layout
                StringBuilder writer = new StringBuilder();
                // The attributes path surrounds the variable with optional left and right text
                // spans. Each span is written as its control name, then its theme text, then its
                // text.
                GetPropertiesForAttributesSectionVariable(out properties, out theme);
                AppendWebFormSpecificProperties(properties);

                // If the left or right span text is set, we have to generate the spans for them.
                if (!string.IsNullOrEmpty(this.LeftText))
                {
                    writer.Append(string.Format("{0}_var_LeftText", this.InternalName) + (this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : string.Empty) + this.LeftText);
                }

                // The variable is written with a null title; its label is produced separately
                // through the description controls.
                writer.Append(WebForm.Variable(GetVariableSDT(), theme, null, properties));

                if (!string.IsNullOrEmpty(this.RightText))
                {
                    writer.Append(string.Format("{0}_var_RightText", this.InternalName) + (this.RightTextTheme != null ? this.RightTextTheme.ToString() : string.Empty) + this.RightText);
                }

                return writer.ToString();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
        {
            // Invite message and maximum line count are added only for editable fields. They use
            // the indexer, which replaces any existing value. "title" uses Add, which throws
            // ArgumentException if the key is already present.
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
            {
                properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
            }
            if (!Readonly && MaxNumbersOfLines > 0)
            {
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;
            }

            if (!string.IsNullOrEmpty(Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            // These keys differ from the grid builder's keys, for example ReadOnly versus
            // ColReadOnly and GxWidth versus ColWidth, so the two dictionaries are not
            // interchangeable.
            properties = new Dictionary<string, object>();
            properties.Add("ReadOnly", this.Readonly);
            properties.Add("AutoResize", this.AutoResize);
            properties.Add("FieldSpecifier", this.FieldSpecifier);
            properties.Add("ControlName", this.GetPropertyValue("Variable"));

            // Explicit width and height are emitted only when AutoResize is off and the values are
            // non-empty. Otherwise the control sizes itself.
            if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(this.Width))
                {
                    properties.Add("GxWidth", this.Width);
                }
                if (!string.IsNullOrEmpty(this.Height))
                {
                    properties.Add("GxHeight", this.Height);
                }
            }
            // The Format enum value is turned into its string form through the type's registered
            // TypeConverter.
            properties.Add("GxFormat", System.ComponentModel.TypeDescriptor.GetConverter(typeof(Format_Enum)).ConvertToString(this.Format));

            ControlInfoNode controlInfoNode;
            // Control-info properties are merged after the base keys have been added. The child is
            // optional, and they are skipped when no ControlInfoNode child exists.
            if ((controlInfoNode = GetChild("ControlInfo") as ControlInfoNode) != null)
            {
                controlInfoNode.GetControlInfoProperties(properties);
            }
            // A null Theme becomes an empty string rather than null, so callers can append to it
            // safely.
            themeStr = this.Theme != null ? Theme.ToString() : string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties = new Dictionary<string, object>();
            properties.Add("ColReadOnly", this.Readonly);
            properties.Add("ColAutoResize", this.AutoResize);
            // Unlike the attributes builder, the field specifier comes from GetFieldSpecifier()
            // instead of the FieldSpecifier property.
            properties.Add("FieldSpecifier", GetFieldSpecifier());
            properties.Add("ControlName", this.GetPropertyValue("Variable"));

            if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(this.Width))
                {
                    properties.Add("ColWidth", this.Width);
                }
                if (!string.IsNullOrEmpty(this.Height))
                {
                    properties.Add("Height", this.Height);
                }
            }

            themeStr = this.Theme != null ? Theme.ToString() : string.Empty;
            // ReturnOnClick is set only for grid columns; the attributes-section builder never
            // adds it.
            properties.Add("ReturnOnClick", this.ReturnOnClick);

            ControlInfoNode controlInfoNode;
            if ((controlInfoNode = GetChild("ControlInfo") as ControlInfoNode) != null)
            {
                controlInfoNode.GetControlInfoProperties(properties);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is GridColumnsNode)
            {
                return GetAbstractWebFormForGrid();
            }
            else
            {
                return GetAbstractWebFormForAttributesSection();
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAbstractWebFormForAttributesSection()
        {
            Dictionary<string, object> properties;
            string theme = null;
            // The abstract attributes form reuses the same base builder as the regular form, then
            // applies its own additions.
            GetPropertiesForAttributesSectionVariable(out properties, out theme);
            AppendAbstractSpecificProperties(properties);

            // The required class is added whenever Required is true, even for read-only fields,
            // unlike the " *" caption, which needs an editable field. For example, theme
            // "Attribute" becomes "Attribute Attribute_Required", and an empty theme becomes "
            // Attribute_Required".
            if (this.Required)
            {
                theme += " Attribute_Required";
            }
            string title = this.Description;

            return WebLayoutHelper.Variable(GetVariableSDT(), theme, title, null, properties);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
        {
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
            {
                // Here the key is "inviteMessage" and the text is passed unparsed. The regular
                // form instead uses "invitemsg" with quotes parsed.
                properties["inviteMessage"] = InviteMessage;
            }
            if (!Readonly && MaxNumbersOfLines > 0)
            {
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;
            }
            // The built-in label is hidden when there is no description, or when a separate
            // description control is generated for this node.
            if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
            {
                properties["labelPosition"] = "None";
            }
            if (!string.IsNullOrEmpty(Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            }
            if (!string.IsNullOrEmpty(AlternateText))
            {
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> properties;
            string theme;
            GetPropertiesForGridVariable(out properties, out theme);

            // A GridNode ancestor is required. Its hideability decision and the four screen-size
            // flags produce the responsive classes, which are trimmed and prefixed with a single
            // space.
            properties["ColumnClass"] = " " + WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().IsColumnHideable(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).Trim();
            // Column visibility is set only in the abstract grid output; the regular grid form
            // passes Visible as an argument instead.
            properties["ColVisible"] = Visible;
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
            {
                properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
            }
            if (!string.IsNullOrEmpty(Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            }

            if (!string.IsNullOrEmpty(AlternateText))
            {
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
            }

            return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), theme, this.Description + ((!this.Readonly && this.Required) ? " *" : String.Empty), null, properties);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DefineVariableBasedOnSDTITem(Variable var)
        {
            // The variable's type is taken from the same SDT item that GetDefaultThemeForItem
            // resolves, so both follow FieldSpecifier.
            SDTItem sdtItem = GetSDTFromReference(this.SDT).FindChildByPath(this.FieldSpecifier) as SDTItem;
            var.DefineBasedOn(sdtItem);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private new bool NeedsIsVisibleVariable()
        {
            // The method returns true only inside a grid that has runtime column selection and
            // also uses client-side paging. With no grid ancestor it returns false.
            GridNode gridNode = this.GetParent<GridNode>();
            if (gridNode != null && gridNode.RuntimeColumnSelection)
            {
                return gridNode.UseClientSidePaging;
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetColumnFiltersSectionControlName()
        {
            // The name stored under the "ColumnsFilterSection" key is cast to string. A null value
            // passes through, and a non-string value throws InvalidCastException.
            return (string)this.GetPropertyValue("ColumnsFilterSection");
        }
    }
}
