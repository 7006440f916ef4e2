/*
 * Generates the output for one field of a structured data type (SDT) variable. There are two
 * forms: a web-form markup string and an abstract layout string. Each form chooses between
 * grid-column and attribute-section output depending on whether the parent is a GridColumnsNode.
 * Shared helpers build a base property dictionary, and form-specific or abstract-specific entries
 * are added before it goes to WebForm or WebLayoutHelper. The node also yields the variable
 * definitions the generated object needs, resolving the SDT item through the SDT reference and
 * FieldSpecifier, and picks default themes for the item and its description. Variable names come
 * from GetVariableSDT, which requires an SDT-typed top-level parent and throws without one.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Design.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CodeGenerator;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Patterns;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef and VariableDef name templates use the {InternalName} placeholder, and the
    // same prefixes are built literally in the generation code below. For example,
    // TextBlock_var_{InternalName} matches the description control in GenerateWebDescription, and
    // S_{InternalName} matches the lookup selection variable created in GetVariables.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("LeftText", ControlType_Enum.Literal, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Literal, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RightText", ControlType_Enum.Literal, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
    [ControlDef("Variable", ControlType_Enum.Literal, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Literal, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Visible, "IsVisibleSDTVar_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        // Resolves the SDT item named by FieldSpecifier and picks a theme in a fixed order: DATE,
        // then DATETIME, then a Switch or CheckBox control. Because the type checks come first, a
        // DATE field shown as a checkbox still gets dateTheme. The result is a ClassType in the
        // first three cases but the plain defaultTheme string otherwise, which is why the return
        // type is object.
        internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
        {
            SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetProperty(FieldSpecifier);
            if (sdtItem.DBType == eDBType.DATE)
            {
                return new ClassType(model, dateTheme);
            }
            else if (sdtItem.DBType == eDBType.DATETIME)
            {
                return new ClassType(model, dateTimeTheme);
            }
            else if (this.IsControlInfo(LanviRaControlType_Enum.Switch) || this.IsControlInfo(LanviRaControlType_Enum.CheckBox))
            {
                return new ClassType(model, checkBoxTheme);
            }
            return defaultTheme;
        }

        // Chooses the description class by precedence: a DvelopCombos web form always gets
        // "Label", then filters, then attribute groups directly under a grid or multiple-selection
        // node, then the transaction-style default. Outside the DvelopCombos case, a
        // DescriptionLayout of "Top" appends "_Block". For example, a node outside filters and
        // grids with layout "Top" gets "TextBlock_TrnAttDesc_Block".
        private ClassType GetDefaultDescriptionThemeValue()
        {
            if (this.GetTopLevelParentAsWebForm() is WebFormNode webFormNode && webFormNode.WebFormGenerator == WebFormGenerators_Enum.DvelopCombos)
            {
                return new ClassType((KBModel)this.Model, "Label");
            }
            if (this.IsInsideParentType<FiltersNode>())
            {
                return new ClassType((KBModel)this.Model, string.Format("TextBlock_FilterDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
            }
            AttributesNode attributesNode = this.GetParent<AttributesNode>();
            if (attributesNode != null)
            {
                // Only the AttributesNode's direct parent is checked, so attributes nested deeper
                // under a grid fall through to the default class.
                if (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode)
                {
                    return new ClassType((KBModel)this.Model, string.Format("TextBlock_BoxTitle{0}", DescriptionLayout == "Top" ? "_Block" : ""));
                }
            }
            return new ClassType((KBModel)this.Model, string.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
        }

        // Emits the description control and appends the required-symbol control only when the
        // field is editable and required. A null theme becomes an empty string rather than
        // failing.
        public string GenerateWebDescription
        {
            get
            {
                return WebForm.Control("TextBlock_var_" + InternalName
                                            , DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty
                                            , Description)
                        + (
                            !Readonly && Required
                                ? WebForm.Control(string.Format("TextBlock_var_Required_{0}", InternalName)
                                                    , RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty, RequiredSymbol)
                                : string.Empty
                          );
            }
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> properties;
            string themeStr;
            // Inside a grid the whole field is one grid variable. Its title gets " *" when
            // editable and required, e.g. Description "Amount" becomes "Amount *".
            if (Parent is GridColumnsNode)
            {
                GetPropertiesForGridVariable(out properties, out themeStr);
                AppendWebFormSpecificProperties(properties);
                return WebForm.GridVariable(GetVariableSDT(), themeStr, string.Format("{0}{1}", this.Description, !this.Readonly && this.Required ? " *" : ""), Visible, null, properties);
            }
            // In an attributes section the output is left text, variable, right text in that
            // order. Either text control is emitted only when its text is non-empty.
            StringBuilder htmlControls = new StringBuilder();
            GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
            AppendWebFormSpecificProperties(properties);
            if (!string.IsNullOrEmpty(LeftText))
            {
                htmlControls.Append(WebForm.Control(string.Format("{0}_var_LeftText", InternalName)
                                                    , LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));
            }
            htmlControls.Append(WebForm.Variable(GetVariableSDT(), themeStr, null, properties));
            if (!string.IsNullOrEmpty(RightText))
            {
                htmlControls.Append(WebForm.Control(string.Format("{0}_var_RightText", InternalName)
                                                    , RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
            }
            return htmlControls.ToString();
        }

        // Invite message and maximum line count apply only to editable fields and use the indexer,
        // so they overwrite any value ControlInfo already placed under those keys. "title" is
        // inserted with Add, so that key must not already be in the dictionary.
        private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
        {
            if (!this.Readonly && !string.IsNullOrEmpty(InviteMessage))
            {
                properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
            }
            if (!this.Readonly && MaxNumbersOfLines > 0)
            {
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;
            }
            if (!string.IsNullOrEmpty(Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            }
        }

        // Builds the base properties for a standalone variable. GxWidth and GxHeight are added
        // only when AutoResize is off and the value is non-empty. ControlInfo properties are
        // merged last, after the base entries exist.
        private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties = new Dictionary<string, object>();
            properties.Add("ReadOnly", Readonly);
            properties.Add("AutoResize", this.AutoResize);
            properties.Add("FieldSpecifier", FieldSpecifier);
            properties.Add("ControlName", this.GetTargetControlName("Variable"));
            if (this.AutoResize == false)
            {
                if (!string.IsNullOrEmpty(Width))
                {
                    properties.Add("GxWidth", Width);
                }
                if (!string.IsNullOrEmpty(Height))
                {
                    properties.Add("GxHeight", Height);
                }
            }
            properties.Add("GxFormat", WebFormHelper.GetPresentationString(typeof(Format_Enum), Format));
            ControlInfoNode controlInfoNode = RetrieveFromMemberExtensibility("ControlInfo") as ControlInfoNode;
            if (controlInfoNode != null)
            {
                controlInfoNode.GetControlInfoProperties(properties);
            }
            themeStr = Theme != null ? Theme.ToString() : string.Empty;
        }

        // The grid counterpart uses Col-prefixed keys, reads the field through GetFieldSpecifier()
        // instead of FieldSpecifier, and adds ReturnOnClick. Unlike the attributes version, the
        // theme string is computed before the ControlInfo merge.
        private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties = new Dictionary<string, object>();
            properties.Add("ColReadOnly", Readonly);
            properties.Add("ColAutoResize", this.AutoResize);
            properties.Add("FieldSpecifier", GetFieldSpecifier());
            properties.Add("ControlName", this.GetTargetControlName("Variable"));
            if (this.AutoResize == false)
            {
                if (!string.IsNullOrEmpty(Width))
                {
                    properties.Add("ColWidth", Width);
                }
                if (!string.IsNullOrEmpty(Height))
                {
                    properties.Add("Height", Height);
                }
            }
            themeStr = Theme != null ? Theme.ToString() : string.Empty;
            properties.Add("ReturnOnClick", ReturnOnClick);
            ControlInfoNode controlInfoNode = RetrieveFromMemberExtensibility("ControlInfo") as ControlInfoNode;
            if (controlInfoNode != null)
            {
                controlInfoNode.GetControlInfoProperties(properties);
            }
        }

        // The abstract layout output makes the same grid versus attributes-section split as
        // GetWebForm.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (Parent is GridColumnsNode)
            {
                return GetAbstractWebFormForGrid();
            }
            return GetAbstractWebFormForAttributesSection();
        }

        private string GetAbstractWebFormForAttributesSection()
        {
            Dictionary<string, object> properties;
            string themeStr;
            GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
            // The required class is added whenever Required is set, even for read-only fields. For
            // example, theme "Attribute" becomes "Attribute Attribute_Required", and an empty
            // theme becomes " Attribute_Required".
            themeStr = this.Required ? themeStr + " Attribute_Required" : themeStr;
            string labelDescription = this.Description;
            AppendAbstractSpecificProperties(properties);
            return WebLayoutHelper.Variable(GetVariableSDT(), themeStr, labelDescription, null, properties);
        }

        // The abstract form stores the invite message raw under "inviteMessage", while the web
        // form quote-parses it under "invitemsg". Alternate text is added here but not in the
        // web-form variant.
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
        {
            if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
            {
                properties["inviteMessage"] = InviteMessage;
            }
            if (!this.Readonly && MaxNumbersOfLines > 0)
            {
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;
            }
            // labelPosition "None" suppresses the layout's own label when there is no description
            // or when a separate description control is generated.
            if (String.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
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

        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> properties;
            string themeStr;

            GetPropertiesForGridVariable(out properties, out themeStr);

            // Responsive visibility flags become one space-separated class string, e.g. two
            // returned classes "a" and "b" give "a b".
            properties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());

            // ColVisible is written here, not in GetPropertiesForGridVariable, so only the
            // abstract grid column carries it.
            properties["ColVisible"] = Visible;
            if (!Readonly)
            {
                if (!String.IsNullOrEmpty(InviteMessage))
                {
                    properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
                }
            }
            if (!String.IsNullOrEmpty(Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            }
            if (!String.IsNullOrEmpty(AlternateText))
            {
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
            }

            return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), themeStr, string.Format("{0}{1}", this.Description, !this.Readonly && this.Required ? " *" : ""), null, properties);
        }

        // Copies the definition of the SDT item selected by FieldSpecifier onto the given
        // variable.
        public void DefineVariableBasedOnSDTITem(Variable var)
        {
            SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetProperty(FieldSpecifier);
            VariableHelper.CopySDTItem(var, sdtItem);
        }

        // An iterator, so no variable is built until the result is enumerated. Names are the
        // GetVariableSDT() prefix concatenated with a suffix and no separator; if the prefix is
        // "SDTVar" and FieldSpecifier is "Amount", the field variable is "SDTVarAmount".
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            if (ShouldGenerateVariables)
            {
                // An explicit VariableName produces one variable typed from the SDT item. In that
                // case the field and layout variables are not generated.
                if (VariableName != string.Empty)
                {
                    Variable var = new Variable(GetVariableSDT() + VariableName, GetDefaultVariableDescription(), varParts.KBObject);
                    DefineVariableBasedOnSDTITem(var);
                    yield return new FormVariable(var);
                }
                else
                {
                    if (NeedsVariables)
                    {
                        Variable varField = WebLayoutHelper.CreateVariable(GetVariableSDT() + FieldSpecifier, FormatWithoutVariables, GetDefaultVariableDescription(), varParts.KBObject);
                        yield return new FormVariable(varField);
                    }
                    // A layout variable is added whenever Layout is set, independent of
                    // NeedsVariables.
                    if (Layout != null)
                    {
                        Variable var = new Variable(GetVariableSDT() + LayoutInternalReferenceName, Layout.GetVariableType(), GetDefaultVariableDescription(), varParts.KBObject);
                        yield return new FormVariable(var);
                    }
                }


                // The visibility flag variable is produced only for a tabular grid using a table
                // template, and only when NeedsVariables holds.
                if (NeedsIsVisibleVariable() && NeedsVariables)
                {
                    Variable isVisiblevar = WebLayoutHelper.CreateVariable(GetIsVisibleSDTVariableName(this), "bool", GetDefaultVariableDescription(), varParts.KBObject);
                    yield return new FormVariable(isVisiblevar);
                }

                // Scans every node in the designer model, not just ancestors. The selection
                // variable is yielded as soon as any tabular grid is found, and the break keeps it
                // to one.
                if (this.LookupWEnabled)
                {
                    List<BaseGridNode> gridsNodes = this.GetDesignerNodeModel().AllNodes.OfType<BaseGridNode>().ToList();
                    foreach (BaseGridNode gridsNode in gridsNodes)
                    {
                        if (gridsNode.Tabular)
                        {
                            Variable isLookupVarSel = WebLayoutHelper.CreateVariable("S_" + this.InternalName, "char(1)", GetDefaultVariableDescription(), varParts.KBObject);
                            yield return new FormVariable(isLookupVarSel);
                            break;
                        }
                    }
                }
            }
        }

        // Looks at the nearest GridNode ancestor. A non-tabular grid or no grid at all yields
        // false.
        private bool NeedsIsVisibleVariable()
        {
            GridNode grid = GetParent<GridNode>();
            if (grid != null && grid.Tabular)
            {
                return grid.TableTemplate;
            }
            return false;
        }

        // Returns the nearest BaseGridNode ancestor only if that grid lists this node in
        // GridSDTVariables. A node that merely sits under a grid yields null.
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            BaseGridNode grid = GetParent<BaseGridNode>();
            if (grid != null)
            {
                if (grid.GridSDTVariables.Contains(this))
                {
                    return grid;
                }
            }
            return null;
        }

        // Returns null for a null reference, an object that cannot be resolved, or an object that
        // is not an SDT.
        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            KBObject obj = null;
            if (objref != null)
            {
                obj = objref.Get(GetDesignerNodeModel());
            }
            if ((obj != null) && (obj is SDT))
            {
                return (SDT)obj;
            }
            return null;
        }

        // Requires an SDT-typed top-level parent and throws a WebPanelDesignerException naming
        // Field when there is none. Otherwise it delegates to the overload that takes that parent
        // node.
        public string GetVariableSDT()
        {
            var sdtParentNode = (BaseDesignerNode)GetTopLevelParentAsSDT();
            if (sdtParentNode == null)
            {
                throw new WebPanelDesignerException($"Variables cannot be generated for node '{Field}', because it is not part of an SDT. This node seems to be containing an orphan variables in one of its properties.");
            }
            return GetVariableSDT(sdtParentNode);
        }
    }
}
