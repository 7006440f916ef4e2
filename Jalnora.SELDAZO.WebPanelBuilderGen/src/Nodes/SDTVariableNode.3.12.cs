/*
 * Turns a designer node bound to one field of a structured data type (SDT) into generator output:
 * web form markup, the element property dictionaries behind it, and default theme class types. The
 * node's parent decides the form. Under a GridColumnsNode it becomes a grid column. Anywhere else
 * it becomes a variable with optional left and right texts. Both paths build a fresh property
 * dictionary, add the shared WebForm-specific entries and then hand it to the WebForm helper. Type
 * checks resolve the SDT reference or a based-on reference through the KB model before reading the
 * data type.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml.Serialization;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Windows.Forms;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Packages.Helpers;
using Artech.Udm.Framework;
using Artech.WinUdm.Framework;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.CustomErrorsManager;
using Jalnora.SELDAZO.Common.DiffHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Debug;
using Jalnora.SELDAZO.Common.Names;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator; 
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Names;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;

using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.WeakDependency;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.CustomSettings;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef, VariableDef and MethodDef attributes declare each generated control,
	// variable and method by a logical key and a name pattern containing the {InternalName}
	// placeholder. Methods here look controls up by key, as GetVariableInfo("Variable") does.
	// Changing a pattern therefore renames what the generator emits for every node of this type.
	[ControlDef("ContextHelpImage", ControlType_Enum.Literal, ControlVisibilityType_Enum.Base, "{InternalName}_var_ContextHelpImage", true)] 
	[ControlDef("RequiredTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.Base, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Literal, ControlVisibilityType_Enum.Base, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Literal, ControlVisibilityType_Enum.Base, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.Base, "Table_Container_{InternalName}", true)] 
	[ControlDef("GridSettingsContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.Base, "{InternalName}_GridSettingsContainer", true)] 
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.Base, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Literal, ControlVisibilityType_Enum.Base, "{InternalName}_ColumnsFilterSection", true)] 
	[ControlDef("Label", ControlType_Enum.Literal, ControlVisibilityType_Enum.Base, "TextBlock_var_{InternalName}", true)] 
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Base, "IsVisibleSDTVar_{InternalName}", true)] 
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Base, "GridKey_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Base, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Function, MethodVisibilityType_Enum.Base, "&{InternalName}.CreateItem", true)]
    [IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Base, "{InternalName}_DynamicComboCategoryValue", true)]
	[ControlDef("Variable", ControlType_Enum.Literal, ControlVisibilityType_Enum.Base, "SDTVar_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Base, "{InternalName}_SourceDPItem", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Base, "{InternalName}_MatchCount", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Base, "{InternalName}_Iterator", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Base, "S_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Base, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Base, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Base, "SelectionSummary_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty,
        INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator,
        IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {        
        // Resolves the item from a property bag rather than from this node, using its "SDT"
        // reference and "FieldSpecifier" string. It returns null when the reference does not
        // resolve to an SDT or the specifier is absent. If GetAt returns something other than an
        // SDTItem, the cast throws.
        private SDTItem PropertyToSDTITem(IPropertyBag properties)
        {          
            SDT sdtCollection = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
            if (sdtCollection != null)
            {
                string fieldSpec = properties.GetPropertyValue<string>("FieldSpecifier");
                if (fieldSpec != null)
                    return (SDTItem)sdtCollection.GetAt(fieldSpec);
            }
            return null;
        }

        // Resolves the based-on reference in the model and returns true for a Domain whose base
        // type is IMAGE or an Attribute whose DBType is IMAGE. A null reference, an unresolved
        // object or any other object kind gives false, because the is checks fail on null.
        private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
        {
            if (basedOnRef != null)
            {
                KBObject basedOn = (KBObject)model.GetObject(basedOnRef.ToKBObjectNameReference());
                if (basedOn is Domain && (basedOn as Domain).BaseType == eDBType.IMAGE)
                {
                    return true;
                }

                if (basedOn is Jalnora.Genexus.Common.Objects.Attribute && (basedOn as Jalnora.Genexus.Common.Objects.Attribute).DBType == eDBType.IMAGE)
                {
                    return true;
                }
            }

            return false;
        }

        // Resolves the reference the same way as IsImageVariable but accepts both DATE and
        // DATETIME. The else-if means a Domain is judged only by its BaseType and an Attribute
        // only by its DBType. Any other kind of object returns false.
        private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
        {
            if (basedOnRef != null)
            {
                KBObject basedOn = (KBObject)model.GetObject(basedOnRef.ToKBObjectNameReference());
                if (basedOn != null)
                {
                    if (basedOn is Domain)
                    {
                        if ((basedOn as Domain).BaseType == eDBType.DATE || (basedOn as Domain).BaseType == eDBType.DATETIME)
                        {
                            return true;
                        }
                    }
                    else if (basedOn is Jalnora.Genexus.Common.Objects.Attribute)
                    {
                        if ((basedOn as Jalnora.Genexus.Common.Objects.Attribute).DBType == eDBType.DATE || (basedOn as Jalnora.Genexus.Common.Objects.Attribute).DBType == eDBType.DATETIME)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        // Picks the default theme by the item's data type first, then by control type: date and
        // datetime win over checkbox or radio button, so a date shown as a checkbox still gets the
        // date theme. An unresolved SDT falls back to the default theme; unlike PropertyToSDTITem,
        // this does not guard against an unresolved field.
        internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
        {
            SDT sdtCollection = GetSDTFromReference(this.SDT);
            if (sdtCollection == null)
                return defaultTheme;
            SDTItem sdtItem = (SDTItem)sdtCollection.GetAt(this.FieldSpecifier);
            // GetDBType is evaluated once per branch. For a DATETIME item, the DATE test fails and
            // the second test returns the date-time theme.
            if (((eDBType)GetDBType(sdtItem)) == eDBType.DATE)
            {
                return new ClassType(model, dateTheme);
            }
            else if (((eDBType)GetDBType(sdtItem)) == eDBType.DATETIME)
            {
                return new ClassType(model, dateTimeTheme);
            }
            else if (this.IsControlInfo(LanviRaControlType_Enum.CheckBox) || this.IsControlInfo(LanviRaControlType_Enum.RadioButton))
            {
                return new ClassType(model, checkBoxTheme);
            }

            // Returns the raw defaultTheme string rather than a ClassType, so callers receive
            // either a string or a ClassType and must handle both.
            return defaultTheme;    
        }

        //This method gets the ClassType for the Theme property of the Description.
        //Different ClassType is returned depending on the actual usage of the SDT field so that we can open
        //the proper skin file for that usage.
        private ClassType GetDefaultDescriptionThemeValue()
        {
            // The Abstract generator always gets the plain "Label" class, whatever the layout or
            // parent. The other branches append "_Block" only when DescriptionLayout is "Top".
            if ((this.Instance.WebForm as WebFormNode).Generator == WebFormGenerators_Enum.Abstract)
            {
                return new ClassType(this.KBModel, "Label");
            }
            else if (this.IsInsideParentType<FiltersNode>())
            {
                // Inside a filters section: DescriptionLayout "Top" gives
                // "TextBlock_FilterDesc_Block", and any other layout gives "TextBlock_FilterDesc".
                return new ClassType(this.KBModel, string.Format("TextBlock_FilterDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
            }
            else
            {
                AttributesNode attributesNode = this.GetParent<AttributesNode>();
                // Attributes listed directly under a grid or a multiple-selection node use the
                // box-title classes. Attributes placed elsewhere fall through to the transaction
                // attribute description classes below.
                if (attributesNode != null && (attributesNode.GetParent() is BaseGridNode || attributesNode.GetParent() is MultipleSelectionNode))
                {
                    return new ClassType(this.KBModel, string.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));                    
                }

                return new ClassType(this.KBModel, string.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
            }
        }

        #region IWebFormGenerator Members

        /// <summary>
        /// Generate the WebDescription property, that depends on the Required property
        /// </summary>
        public string GenerateWebDescription
        {
            get
            {
                // Concatenates the label control name, its theme, the description and, only when
                // the field is editable and required, the required-symbol control with its theme
                // and symbol. Example: InternalName "Customer", no themes, Description "Name", not
                // read-only, not required gives "TextBlock_var_CustomerName".
                return "TextBlock_var_{0}".Fill(this.InternalName) +
                    (this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : string.Empty) +
                    this.Description +
                    (!this.Readonly && this.Required ? "TextBlock_var_Required_{0}".Fill(this.InternalName) +
                    (this.RequiredSymbolTheme != null ? this.RequiredSymbolTheme.ToString() : string.Empty) +
                    this.RequiredSymbol : string.Empty);
            }
        }

        ///<summary>
        /// Gets the web form for the node.
        /// This will be GridVariable for Grid
        /// or Variable for AttributeList
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            // A grid column and an attributes-section variable use different property keys, so
            // each has its own builder. Both pass their dictionary through
            // AppendWebFormSpecificProperties before rendering.
            if (this.GetParent() is GridColumnsNode)
            {
                Dictionary<string, object> properties;
                string controlId;
                GetPropertiesForGridVariable(out properties, out controlId);

                // Append WebForm specific element properties
                AppendWebFormSpecificProperties(properties);

                // The column title gets " *" only for an editable required field. For example,
                // Description "Amount" becomes "Amount *", while a read-only required field stays
                // "Amount".
                string grid = Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableSDT(), controlId,
                    "{0}{1}".Fill(this.Description, (!this.Readonly && this.Required) ? " *" : ""),
                    this.Visible, null, properties);

                return grid;
            }
            else
            {
                StringBuilder builder = new StringBuilder();

                Dictionary<string, object> properties;
                string controlId;
                GetPropertiesForAttributesSectionVariable(out properties, out controlId);

                // Append WebForm specific element properties
                AppendWebFormSpecificProperties(properties);

                // The left text is emitted as its control name with an optional theme, followed by
                // the text itself. It precedes the variable so it renders to its left. A null or
                // empty text emits nothing.
                if (this.LeftText != null && this.LeftText.Length > 0)
                {
                    builder.Append("{0}_var_LeftText{1}".Fill(this.InternalName, this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : string.Empty) + this.LeftText);
                }

                // The second out value of GetPropertiesForAttributesSectionVariable is the theme
                // text, and it is passed here in the controlId position.
                builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableSDT(), controlId, null, properties));

                if (this.RightText != null && this.RightText.Length > 0)
                {
                    builder.Append("{0}_var_RightText{1}".Fill(this.InternalName, this.RightTextTheme != null ? this.RightTextTheme.ToString() : string.Empty) + this.RightText);
                }

                return builder.ToString();
            }
        }

        /// <summary>
        /// Appends WebForm specific element properties
        /// </summary>
        /// <param name="properties">The element properties</param>
        private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
        {
            // Invite messages and line limits apply only to editable fields. They are set through
            // the indexer, so they replace any entry of the same key that the ControlInfo helper
            // may already have added.
            if (!this.Readonly && !String.IsNullOrEmpty(this.InviteMessage))
            {
                properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(this.InviteMessage);
            }

            // A MaxNumbersOfLines of zero or less adds no line limit.
            if (!this.Readonly && (this.MaxNumbersOfLines > 0))
            {
                properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;
            }

            // The tooltip applies even to read-only fields. It uses Add, so the dictionary must
            // not already hold a "title" key or Add throws.
            if (!String.IsNullOrEmpty(this.Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }
        }

        // Builds the attributes-section property set from fresh. It uses unprefixed keys
        // (ReadOnly, GxWidth, GxHeight, GxFormat), unlike the Col-prefixed grid keys in
        // GetPropertiesForGridVariable.
        private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties = new Dictionary<string, object>();
            properties.Add("ReadOnly", this.Readonly);
            properties.Add("AutoResize", this.AutoResize);
            properties.Add("FieldSpecifier", this.FieldSpecifier);
            properties.Add("ControlName", this.GetVariableInfo("Variable"));

            // Width and height are sent only when AutoResize is off. An empty or null value is
            // left out, so the generator keeps its own size.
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

            // The Format enum value is turned into text through its TypeConverter, so the emitted
            // value follows whatever names that converter defines.
            properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(SDTVariableNode.Format_Enum)).ConvertToString(this.Format));

            // A ControlInfo slave node, when present, lets the helper add control-type-specific
            // properties. It runs after the basic keys, so it can see or override them.
            ControlInfoNode controlInfo = this.SlaveNodesByName("ControlInfo") as ControlInfoNode;
            if (controlInfo != null)
            {
                // Like the themeStr assignment below, a missing theme is passed as an empty string.
                ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, this.Theme != null ? this.Theme.ToString() : string.Empty);
            }

            themeStr = this.Theme != null ? this.Theme.ToString() : string.Empty;
        }

        // Grid variant: uses Col-prefixed keys, takes the specifier from GetFieldSpecifier()
        // instead of the FieldSpecifier property, and adds ReturnOnClick. Unlike the
        // attributes-section builder, it sends no format. It stores the theme text in themeStr
        // before calling the ControlInfo helper, which receives that same string.
        private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties = new Dictionary<string, object>();
            properties.Add("ColReadOnly", this.Readonly);
            properties.Add("ColAutoResize", this.AutoResize);
            properties.Add("FieldSpecifier", this.GetFieldSpecifier());
            properties.Add("ControlName", this.GetVariableInfo("Variable"));

            if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(this.Width))
                {
                    properties.Add("ColWidth", this.Width);
                }

                // In a grid the height key is plain "Height", not "ColHeight", even though the
                // width uses "ColWidth".
                if (!string.IsNullOrEmpty(this.Height))
                {
                    properties.Add("Height", this.Height);
                }
            }

            themeStr = this.Theme != null ? this.Theme.ToString() : string.Empty;

            properties.Add("ReturnOnClick", this.ReturnOnClick);

            ControlInfoNode controlInfo = this.SlaveNodesByName("ControlInfo") as ControlInfoNode;
            if (controlInfo != null)
            {
                ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, themeStr);
            }
        }

        #endregion
        #region IAbstractWebFormGenerator Members

        // Dispatches on the parent the same way as GetWebForm. The label position and width reach
        // only the attributes-section form; the grid form ignores them.
        public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
        {
            if (this.GetParent() is GridColumnsNode)
                return this.GetAbstractWebFormForGrid();
            
            return this.GetAbstractWebFormForAttributesSection(labelPosition, labelWidth);
        }

        #endregion
    }
}
