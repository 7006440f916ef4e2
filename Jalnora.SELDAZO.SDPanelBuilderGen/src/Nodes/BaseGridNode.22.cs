/*
 * Builds the smart-device panel output for a grid node in the form designer: the layout XML, the
 * generated Load and default-action event code, and the variables the grid needs. GridType sorts
 * each grid into one of five kinds based on its GridSDT, DataProvider, attributes and variables.
 * That kind decides which Load generator runs, which variables GetVariables declares, whether
 * paging variables are required and which validation InternalValidateData applies. The layout path
 * goes from GetLayout, which may stack a fixed-position filters table above the grid, to
 * GetGridLayout, which merges the attributes' layout into the grid element. The generated Load
 * code for the DataProvider and inferred For each kinds uses the LoadCount and LoadRow variables,
 * which GetVariables declares for those same kinds, and the SDForm's start and count variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Artech.Genexus.Common.Parts.WebForm;
using System.ComponentModel;
using System.Xml;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using LanviRa.Resources;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // The ids declared here ("Grid", "LoadCount", "SubLoadRowVars" and the rest) are the keys
    // passed to GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId below, and the
    // methods marked BaseDesignerNodeMethodImplementer supply the bodies for the method ids. Each
    // pattern embeds {InternalName}, so for a node whose InternalName is Products the LoadCount
    // pattern reads LoadCount_Products.
    [MethodDefAttribute("DefaultAction", MethodType_Enum.ParserUserMethod, MethodVisibilityType_Enum.Private, "'E_GridDefaultAction{InternalName}'", false)]
    [ControlDefAttribute("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.UserVisible, "{InternalName}", false)]
    [ControlDefAttribute("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.UserVisible, "GridFilter_{InternalName}", false)]
    [MethodDefAttribute("Load", MethodType_Enum.ParserUserMethod, MethodVisibilityType_Enum.Private, "{InternalName}.Load", false)]
    [MethodDefAttribute("UserDefaultAction", MethodType_Enum.GeneratedUserMethod, MethodVisibilityType_Enum.UserVisible, "'U_GridDefaultAction{InternalName}'", false)]
    [MethodDefAttribute("SubLoadRowVars", MethodType_Enum.GeneratedUserMethod, MethodVisibilityType_Enum.UserVisible, "'U_LoadRowVars{InternalName}'", false)]
    [VariableDefAttribute("LoadRow", VariableVisibilityType_Enum.UserVisible, "LoadRow_{InternalName}", true)]
    [VariableDefAttribute("DataProviderSdtItem", VariableVisibilityType_Enum.UserVisible, "DP_SDT_ITEM_{InternalName}", true)]
    [VariableDefAttribute("LoadCount", VariableVisibilityType_Enum.UserVisible, "LoadCount_{InternalName}", true)]
    [ControlDefAttribute("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.UserVisible, "GridSummary_{InternalName}", false)]
    [VariableDefAttribute("ItemSelected", VariableVisibilityType_Enum.UserVisible, "ItemSelected_{InternalName}", true)]
    [VariableDefAttribute("SDTVariable", VariableVisibilityType_Enum.UserVisible, "{InternalName}_SDT", true)]
    public abstract partial class BaseGridNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
    {
        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption when the node has no InternalName, so an unnamed
                // grid still shows some caption.
                return String.IsNullOrEmpty(base.InternalName) ?
                       base.InternalCaption : base.InternalName;
            }
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // The grid offers a single designer command, which changes its layout.
            yield return new CommandChangeGridLayout();
        }

        // The Values string lists the choices the property editor offers, with "<default>"
        // preselected.
        [NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
        [DefaultValue("<default>")]
        public String Page
        {
            get { return base.GetPropertyValue<string>("Page"); }
            set { base.SetPropertyValue("Page", value); }
        }

        // Held as one string in which conditions are separated by ';'. GetGridConditions splits
        // it, and GenerateGridConditionsPropertyValue copies it unchanged.
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition()]
        [DefaultValue("")]
        public ConditionType Conditions
        {
            get { return base.GetPropertyValue<ConditionType>("Conditions"); }
            set { base.SetPropertyValue("Conditions", value); }
        }

        // Only the inferred For each Load generator reads this, splitting StrCode on ';' into
        // separate where clauses.
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition()]
        [DefaultValue("")]
        public Jalnora.SELDAZO.Common.Code AdvancedConditions
        {
            get { return base.GetPropertyValue<Jalnora.SELDAZO.Common.Code>("AdvancedConditions"); }
            set { base.SetPropertyValue("AdvancedConditions", value); }
        }

        // Emitted as a "defined by" clause, and only by the inferred For each Load generator.
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition()]
        public ParseAttributesList DefinedBy
        {
            get { return base.GetPropertyValue<ParseAttributesList>("DefinedBy"); }
            set { base.SetPropertyValue("DefinedBy", value); }
        }

        [NodePropertyDefinition()]
        [DefaultValue("100%")]
        public string ScrollHeight
        {
            get { return base.GetPropertyValue<String>("ScrollHeight"); }
            set { base.SetPropertyValue("ScrollHeight", value); }
        }

        // When this is set and GridSDT is not, GridType is DataProviderGrid. Setting it also hides
        // BaseTrn in IsVisibleProperty.
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
        [Category("Data Source")]
        public KBObjectReference DataProvider
        {
            get { return base.GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { base.SetPropertyValue("DataProvider", value); }
        }

        // Used only as the named base of the For each in GenerateLoadMethodInferredForeach.
        // Without it, the For each is emitted with no transaction named.
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Transaction))]
        [Category("Data Source")]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition()]
        public KBObjectReference BaseTrn
        {
            get { return base.GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { base.SetPropertyValue("BaseTrn", value); }
        }

        // Takes precedence over every other data source in GridType. Any non-null reference makes
        // the grid an SDT grid.
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [Category("SDT")]
        public KBObjectReference GridSDT
        {
            get { return base.GetPropertyValue<KBObjectReference>("GridSDT"); }
            set { base.SetPropertyValue("GridSDT", value); }
        }

        public SDT BasedOnSdtObject
        {
            // Null when GridSDT is null or when the reference does not resolve to an SDT in the
            // current model.
            get { return GridSDT?.GetKBObject(FormDesignerPart.Model) as SDT; }
        }



        // When non-empty, the grid walks this member of the main SDT instead of declaring its own
        // SDT variable. GridDefinesSDT and GetSDTCollection both branch on it.
        [Category("SDT")]
        [NodePropertyDefinition()]
        public string LevelGridSDT
        {
            get { return base.GetPropertyValue<String>("LevelGridSDT"); }
            set { base.SetPropertyValue("LevelGridSDT", value); }
        }

        // Top adds a summary item before the rows, and only on the first request (start = 0).
        // Bottom adds one after the loop when the page came back short. Neither is emitted unless
        // the grid has an AttributesNode child.
        [Category("Grid Summary")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        public SummaryLocation_Enum SummaryLocation
        {
            get { return base.GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
            set { SetPropertyValue("SummaryLocation", value); }
        }

        // Passed straight into the grid data element by AppendGridData.
        [NodePropertyDefinition()]
        [Category("Refresh timeout")]
        public int Lapse
        {
            get { return base.GetPropertyValue<int>("Lapse"); }
            set { base.SetPropertyValue("Lapse", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Any property not listed here is always visible.
            switch (propertyName)
            {
                case "BaseTrn":
                    // BaseTrn is offered only when the grid is not fed by a DataProvider and has
                    // attributes of its own.
                    if (this.DataProvider == null)
                    {
                        return !GridAttributes.IsEmpty();
                    }
                    else
                    {
                        return false;
                    }
                case "SummaryLocation":
                    // This mirrors the Load generators, which emit summary items only when an
                    // AttributesNode child exists.
                    return ((this.GetChildByType<AttributesNode>() != null));
                default:
                    return true;
            }
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Nests the grid inside a two-row table named after the GridFilter control, but only
            // when there is a FiltersNode in FixedPosition mode with at least one child. The
            // filters go in the first row and the grid in the second. Any other filters setup
            // returns the bare grid layout.
            FiltersNode filtersNode = base.GetChildByType<FiltersNode>();

            if (filtersNode != null && !filtersNode.Children.IsEmpty() && filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
            {
                StringBuilder sbLayout = new StringBuilder();
                sbLayout.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter"), null, null));
                sbLayout.Append(SDLayoutHelper.BeginTableRow());
                sbLayout.Append(SDLayoutHelper.BeginTableCell());
                sbLayout.Append(filtersNode.GetLayout(s, layoutRoot));
                sbLayout.Append(SDLayoutHelper.EndTableCell());
                sbLayout.Append(SDLayoutHelper.EndTableRow());
                sbLayout.Append(SDLayoutHelper.BeginTableRow());
                sbLayout.Append(SDLayoutHelper.BeginTableCell());
                sbLayout.Append(this.GetGridLayout(s, layoutRoot));
                sbLayout.Append(SDLayoutHelper.EndTableCell());
                sbLayout.Append(SDLayoutHelper.EndTableRow());
                sbLayout.Append(SDLayoutHelper.EndTable());

                return sbLayout.ToString();
            }
            else
            {
                return this.GetGridLayout(s, layoutRoot);
            }
        }

        internal String GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
        {
            // Reads the filters node's control and event names directly, so callers must only use
            // this on a grid that has a FiltersNode child. The image comes from the panel's
            // designer settings.
            SDPanelDesignerSettings sDPanelDesignerSettings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
            FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
            return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
                   SDLayoutHelper.Action(filtersNode.GetControlNameFromId("ShowFilters"), filtersNode.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true, sDPanelDesignerSettings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null) +
                   SDLayoutHelper.EndActionBarItem();
        }

        private String GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Without an AttributesNode, the content layout is returned as it was produced.
            string gridLayoutFromXML = this.GetGridContentLayout(s, layoutRoot);
            AttributesNode attributesNode = base.GetChildByType<AttributesNode>();
            if (attributesNode == null)
            {
                return gridLayoutFromXML;
            }

            // The content layout must be well-formed XML containing a grid element. The
            // attributes' layout is appended to the inner XML of the first grid element found
            // anywhere in the document, after whatever that element already held.
            XmlDocument layoutXml = new XmlDocument();
            layoutXml.InnerXml = gridLayoutFromXML;
            XmlNode layoutNode = layoutXml.SelectSingleNode("//grid");
            string attributeMetadataLayout = attributesNode.GetLayout(s, layoutRoot);
            layoutNode.InnerXml = layoutNode.InnerXml + attributeMetadataLayout;
            return layoutXml.InnerXml;
        }

        [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            return String.Empty;
        }

        [BaseDesignerNodeMethodImplementer("Load")]
        public String GenerateLoadMethod()
        {
            switch (this.GridType)
            {
                case GridType_Enum.WithBaseTable:
                    return GenerateLoadMethodWithBaseTable();
                case GridType_Enum.WithoutBaseTableForEachInfered:
                    return GenerateLoadMethodInferredForeach();
                case GridType_Enum.WithoutBaseTable:
                    return GenerateLoadMethodNoBaseTable();
                case GridType_Enum.SDTGrid:
                    return GenerateLoadMethodSDTGrid();
                case GridType_Enum.DataProviderGrid:
                    return GenerateLoadMethodDataProviderGrid();
            }

            return null;
        }

        // Generates a Load that iterates the Data Provider's output and numbers the rows in
        // LoadCount. When the Data Provider has no paging parameters, only rows that fall inside
        // the requested window are loaded. Example with a top summary, start = 0 and count = 10:
        // the summary item takes LoadCount 1, so data rows 2 to 10 load and the page holds ten
        // items in all.
        private string GenerateLoadMethodDataProviderGrid()
        {
            AttributesNode attributesNode = base.GetChildByType<AttributesNode>();
            SDForm sdForm = FormDesignerPart.RootElement as SDForm;
            // The cast yields null when the reference does not resolve to a Data Provider. That
            // case is reported as a designer exception instead of producing code that calls
            // nothing.
            Jalnora.Genexus.Common.Objects.DataProvider dp = DataProvider.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
            if (dp == null)
            {
                throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
            }

            StringBuilder sb = new StringBuilder();
            // The counter is reset at the start of each Load run, so the window checks below
            // always count from the first row the Data Provider returns.
            sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
            if (SummaryLocation == SummaryLocation_Enum.Top && attributesNode != null)
            {
                // Code emitted here switches the grid item layout to the summary control, loads
                // one item and counts it. As a result, later data rows are numbered one higher.
                sb.AppendLine(String.Format("If &{0} = 0", sdForm.GetVariableNameFromId("start")));
                sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }

            // The arguments come from GenerateParameterOrdering, which maps the Data Provider's
            // parameters onto the panel's OrderBy, start and count variables and onto the filter
            // variables.
            sb.AppendLine(String.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"), dp.Name, GenerateParameterOrdering(dp)));
            sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
            // LoadRow is set to True for each row before the initialization code, the specific
            // load code, the user section and SubLoadRowVars run. Any of these can set it to
            // False, and the check below then skips the row.
            sb.AppendLine(String.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
            AppendInitializeInGridItemsCode(sb);
            AppendSpecificLoadCode(sb);

            {
                // Emits a pair of user-section markers with nothing between them, placed before
                // the call to the SubLoadRowVars subroutine.
                UserMethodGeneratorHelper umh = new UserMethodGeneratorHelper("LoadRowVars");
                sb.AppendLine(umh.GetUserSectionStart());
                sb.AppendLine(umh.GetUserSectionEnd());
            }

            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            // Without paging parameters the Data Provider returns every row, so the page window is
            // applied here through LoadCount. With them, the Data Provider already receives skip
            // and count, so each row it returns is loaded.
            if (!ParametersHelper.ContainsPagingParameters(dp))
            {
                sb.AppendLine(String.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
                // The generated condition keeps a row when start < LoadCount <= start + count, or
                // when count is 0 (load everything). For example, start = 10 and count = 10 keeps
                // rows 11 to 20.
                sb.AppendLine(String.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("start"), sdForm.GetVariableNameFromId("count")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
                sb.AppendLine("Else");
                // A row rejected through LoadRow gives back its number, so skipped rows never use
                // up a slot in the page window.
                sb.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }
            else
            {
                sb.AppendLine("Load");
            }

            sb.AppendLine("EndFor");
            if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // The bottom summary is added only when fewer rows than requested were loaded, which
                // is taken as the sign that this is the last page.
                if (!ParametersHelper.ContainsPagingParameters(dp))
                {
                    // Here LoadCount counts every row from the beginning, so it is compared with
                    // start + count. For example, start = 20 and count = 10 with 25 rows returned
                    // gives 25 < 30, and the summary is loaded.
                    sb.AppendLine(String.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("count"), sdForm.GetVariableNameFromId("start")));
                }
                else
                {
                    // Here the Data Provider already returned only this page, so LoadCount is
                    // compared with count alone. For example, 7 rows against count = 10 adds the
                    // summary.
                    sb.AppendLine(String.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("count")));
                }
                sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
            }

            return sb.ToString();
        }

        private void AppendInitializeInGridItemsCode(StringBuilder sb)
        {
            // Reads GridType once and hands the same value to every variable node. Each node
            // contributes its own initialization text for that grid kind.
            GridType_Enum gridType = this.GridType;

            foreach (IGridVariableNode varNode in GridVariables)
            {
                sb.Append(varNode.InitializeGridVariable(gridType, this));
            }
        }

        // Builds the comma-separated argument list for the Data Provider call from its first
        // signature. Parameters named orderby, count and skip (in any letter case) map to the
        // SDForm's OrderBy, count and start variables. Every other parameter maps to the filter
        // whose InternalName matches either its candidate name or its own name, ignoring case.
        // When a FiltersNode exists and no filter matches, generation stops with an exception.
        private string GenerateParameterOrdering(Jalnora.Genexus.Common.Objects.DataProvider dataprovider)
        {
            SDForm sdForm;
            Signature sig;
            string[] output;
            int i;

            sdForm = FormDesignerPart.RootElement as SDForm;
            sig = dataprovider.GetSignatures().FirstOrDefault() as Signature;

            if (sig == null)
            {
                // A Data Provider without a signature is called with an empty argument list.
                return string.Empty;
            }

            // The array has one slot fewer than the parameter count to leave room for excluding
            // the ReturnValue parameter, which the Where clause below drops by exact name.
            output = new string[sig.ParametersCount - 1];
            i = 0;

            foreach (Jalnora.Genexus.Common.Objects.Parameter parm in sig.Parameters.Where(p => p.Name != "ReturnValue"))
            {
                if (parm.Object != null)
                {
                    string pName = parm.Name.ToLowerInvariant();
                    if (pName.Equals("orderby"))
                    {
                        output[i] = "&" + sdForm.GetVariableNameFromId("OrderBy");
                    }
                    else if (pName.Equals("count"))
                    {
                        output[i] = "&" + sdForm.GetVariableNameFromId("count");
                    }
                    else if (pName.Equals("skip"))
                    {
                        output[i] = "&" + sdForm.GetVariableNameFromId("start");
                    }
                    else
                    {
                        // When the grid has no FiltersNode, the slot for this parameter stays
                        // null, and String.Join writes it as an empty argument.
                        FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
                        if (filtersNode != null)
                        {
                            bool found = false;
                            string paramName = ParametersHelper.CandidateParameterName(parm);
                            foreach (FilterNode fn in filtersNode.GetChildrenByType<FilterNode>())
                            {
                                if (fn.InternalName.Equals(paramName, StringComparison.InvariantCultureIgnoreCase) || fn.InternalName.Equals(parm.Name, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    output[i] = "&" + fn.GetVariableNameForLoadEvent();
                                    found = true;
                                    break;
                                }
                            }

                            if (!found)
                            {
                                throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, parm.Name));
                            }
                        }
                    }

                    // The index advances only for parameters that have an Object. Parameters
                    // without one are skipped and take no slot in the output.
                    i++;
                }
            }

            return String.Join(",", output);
        }

        // An SDT grid has no counter or paging. Its Load is only the specific load code, the empty
        // user section and the call to SubLoadRowVars.
        private string GenerateLoadMethodSDTGrid()
        {
            StringBuilder returnValue = new StringBuilder();
            AppendSpecificLoadCode(returnValue);
            UserMethodGeneratorHelper umh = new UserMethodGeneratorHelper("LoadRowVars");
            returnValue.AppendLine(umh.GetUserSectionStart());
            returnValue.AppendLine(umh.GetUserSectionEnd());
            returnValue.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            return returnValue.ToString();
        }

        // A grid with no base table gets no loading loop. The generated body is a comment listing
        // the variables available to hand-written loading code, followed by the user section and
        // the call to SubLoadRowVars.
        private String GenerateLoadMethodNoBaseTable()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("/* Usage tips:");
            sb.AppendLine("&SearchText: Contains the text placed in the search field");
            sb.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields " +
                          "are used");
            sb.AppendLine("&start: Contains the index of the first record that should be loaded");
            sb.AppendLine("&count: Contains the amount of records that should be loaded");
            sb.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
            sb.AppendLine("*/");
            UserMethodGeneratorHelper umh = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(umh.GetUserSectionStart());
            sb.AppendLine(umh.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            return sb.ToString();
        }

        // Yields lazily, in this order: each filter's condition, then the Conditions split on ';',
        // then the AdvancedConditions split on ';'. Empty pieces are passed through. For example,
        // "A > 1;B = 2;" yields "A > 1", "B = 2" and "", and the caller drops the blank entry.
        private IEnumerable<string> GetGridConditions()
        {
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
            if (filtersNode != null && !filtersNode.Children.IsEmpty())
            {
                // Each filter's Condition is read directly, so every FilterNode child is expected
                // to carry a Condition object.
                foreach (String con in filtersNode.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
                {
                    yield return con;
                }
            }

            if (this.Conditions != null && !String.IsNullOrEmpty(this.Conditions.Data))
            {
                string[] allConditions = this.Conditions.Data.Split(new char[] { ';' });
                foreach (String con in allConditions)
                {
                    yield return con;
                }
            }

            if (this.AdvancedConditions != null && !String.IsNullOrEmpty(this.AdvancedConditions.StrCode))
            {
                string[] allConditions = this.AdvancedConditions.StrCode.Split(new char[] { ';' });
                foreach (String con in allConditions)
                {
                    yield return (con);
                }
            }
        }

        // Generates a For each loop for variable-only grids whose variables load from attributes.
        // It uses the same LoadCount and LoadRow numbering as the Data Provider variant, but
        // always applies the start and count window itself.
        private string GenerateLoadMethodInferredForeach()
        {
            SDForm sdForm = FormDesignerPart.RootElement as SDForm;
            AttributesNode attributesNode = base.GetChildByType<AttributesNode>();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

            if (SummaryLocation == SummaryLocation_Enum.Top && attributesNode != null)
            {
                sb.AppendLine(String.Format("If &{0} = 0", sdForm.GetVariableNameFromId("start")));
                sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }

            if (BaseTrn != null)
            {
                // The base transaction is written by its fully qualified name in the current
                // model.
                sb.AppendLine(String.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)));
            }
            else
            {
                sb.AppendLine("\r\nFor each");
            }

            // Each non-blank condition becomes its own where clause. Whitespace-only pieces left
            // by a trailing ';' are dropped here.
            foreach (String con in GetGridConditions().Where(c => !String.IsNullOrWhiteSpace(c)))
            {
                sb.AppendLine(String.Format("where {0}", con));
            }

            if (DefinedBy != null && !String.IsNullOrEmpty(DefinedBy.Data))
            {
                sb.AppendLine(String.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));
            }

            sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
            sb.AppendLine(String.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
            AppendInitializeInGridItemsCode(sb);
            AppendSpecificLoadCode(sb);

            {
                UserMethodGeneratorHelper umh = new UserMethodGeneratorHelper("LoadRowVars");
                sb.AppendLine(umh.GetUserSectionStart());
                sb.AppendLine(umh.GetUserSectionEnd());
                sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
                sb.AppendLine(String.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
                // The generated condition is the same window check as in the Data Provider
                // variant. Unlike that variant, a row counted past start + count makes the code
                // emitted below Exit the For each, so the loop stops reading records instead of
                // walking the rest of the table.
                sb.AppendLine(String.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("start"), sdForm.GetVariableNameFromId("count")));
                sb.AppendLine("Load");
                sb.AppendLine("Else");
                // For example, with start = 0 and count = 10, the eleventh counted row reaches
                // this Exit, and no further records are fetched.
                sb.AppendLine(String.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("start"), sdForm.GetVariableNameFromId("count")));
                sb.AppendLine("Exit");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndIf");
                sb.AppendLine("Else");
                sb.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }

            sb.AppendLine("EndFor");
            if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // Because the loop exits as soon as LoadCount passes start + count, a full page
                // ends with LoadCount at start + count + 1 and no summary. A page of 6 rows with
                // start = 0 and count = 10 ends at 6 < 10, so the summary is added.
                sb.AppendLine(String.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("count"), sdForm.GetVariableNameFromId("start")));
                sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
            }

            return sb.ToString();
        }

        // A grid with a base table gets no generated loop. Its conditions and orders reach the
        // layout through AppendGridData, and its Load holds only the specific load code, the user
        // section and the call to SubLoadRowVars.
        private String GenerateLoadMethodWithBaseTable()
        {
            StringBuilder sb = new StringBuilder();
            AppendSpecificLoadCode(sb);
            UserMethodGeneratorHelper umh = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(umh.GetUserSectionStart());
            sb.AppendLine(umh.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("UserDefaultAction")]
        public string GenerateDefaultActionUserMethod()
        {
            return String.Empty;
        }

        [BaseDesignerNodeMethodImplementer("DefaultAction")]
        public String GenerateDefaultActionMethod()
        {
            // Produces a body made of an empty user section followed by a Do of the
            // UserDefaultAction subroutine.
            if (ShouldGenerateDefaultAction())
            {
                StringBuilder sb = new StringBuilder();
                UserMethodGeneratorHelper umh = new UserMethodGeneratorHelper("DefaultAction");
                sb.AppendLine(umh.GetUserSectionStart());
                sb.AppendLine(umh.GetUserSectionEnd());
                sb.AppendLine("Do " + this.GetEventNameFromId("UserDefaultAction"));
                return sb.ToString();
            }

            return null;
        }

        public bool ShouldGenerateDefaultAction()
        {
            // Always true, so GenerateDefaultActionMethod always returns a body.
            return true;
        }

        public String GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            // Null for every method this node defines.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            // False for every method definition.
            return false;
        }

        /// <summary>
        /// Gets the Grid Type by checking:
        /// 1. If an SDT or a DataProvider is defined --> SDT grid or DataProvider grid
        /// 2. If there are attributes defined --> with base table
        /// 3. If there are variables defined but no attributes --> without base table, or for each infered when variables are loaded from attributes
        /// </summary>
        public GridType_Enum GridType
        {
            get
            {
                // The checks run in precedence order. For example, a grid with both GridSDT and
                // DataProvider set is an SDTGrid, and one with attributes and variables is
                // WithBaseTable.
                if (this.GridSDT != null)
                {
                    return GridType_Enum.SDTGrid;
                }
                else if (this.DataProvider != null)
                {
                    return GridType_Enum.DataProviderGrid;
                }
                else if (!GridAttributes.IsEmpty())
                {
                    return GridType_Enum.WithBaseTable;
                }
                else if (!GridVariables.IsEmpty())
                {
                    // A single variable that is based on an attribute and flagged
                    // LoadFromAttribute is enough to switch the whole grid to an inferred For
                    // each.
                    if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
                    {
                        return GridType_Enum.WithoutBaseTableForEachInfered;
                    }

                    return GridType_Enum.WithoutBaseTable;
                }

                // A grid with no SDT, Data Provider, attributes or variables also counts as
                // WithoutBaseTable.
                return GridType_Enum.WithoutBaseTable;
            }
        }

        // Builds the grid data conditions, and only for grids with a base table; all other kinds
        // get null. Each filter with a non-empty condition adds one line ending in ';', and then
        // the Conditions text is appended as is. For example, a filter "A > 1" plus Conditions "B
        // = 2" gives "A > 1;" and "B = 2" on separate lines.
        public string GenerateGridConditionsPropertyValue()
        {
            if (GridType == GridType_Enum.WithBaseTable)
            {
                StringBuilder sb = new StringBuilder();
                FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
                if (filtersNode != null && filtersNode.GetChildrenByType<FilterNode>().Count() > 0)
                {
                    foreach (FilterNode f in filtersNode.GetChildrenByType<FilterNode>())
                    {
                        if (!String.IsNullOrEmpty(f.Condition.Data))
                        {
                            sb.AppendLine(f.Condition.Data + ";");
                        }
                    }
                }

                if (this.Conditions != null && !String.IsNullOrEmpty(this.Conditions.Data))
                {
                    sb.AppendLine(this.Conditions.Data);
                }

                return sb.ToString();
            }

            return null;
        }

        // Yields lazily, so each block below is evaluated only as the caller enumerates. GridType
        // is read once up front, which keeps every block consistent with the same grid kind.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            GridType_Enum gridType = this.GridType;

            if (gridType == GridType_Enum.DataProviderGrid)
            {
                KBModel model = this.FormDesignerPart.Model;
                // The hard cast assumes the DataProvider reference resolves to a Data Provider
                // whenever the grid kind is DataProviderGrid.
                Jalnora.Genexus.Common.Objects.DataProvider dp = (Jalnora.Genexus.Common.Objects.DataProvider)this.DataProvider.GetKBObject(model);
                Jalnora.Genexus.Common.Objects.SDT sdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
                bool dataProviderIsOutputCollection = dp.GetPropertyValue<bool>("OutputCollection");
                Variable variable = new Variable(varsPart);
                // When the Data Provider's OutputCollection property is true, the item variable is
                // typed on the output SDT itself. Otherwise it is typed on the level named by the
                // SDT root's CollectionItemName.
                if (dataProviderIsOutputCollection)
                {
                    VariableDefinitionHelper.DefineVariableOnSDT(variable, sdt);
                }
                else
                {
                    VariableDefinitionHelper.DefineVariableOnSDTLevel(variable, sdt, sdt.SDTStructure.Root.CollectionItemName);
                }

                yield return new FormVariable(variable, "DataProviderSdtItem");
            }

            // Only these grid types declare the counter and row flag here.
            if (gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.DataProviderGrid || gridType == GridType_Enum.WithoutBaseTableForEachInfered)
            {
                Variable variable = new Variable(varsPart);
                variable.Type = eDBType.INT;
                yield return new FormVariable(variable, "LoadCount");

                variable = new Variable(varsPart);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "LoadRow");
            }

            // Only an SDT grid without a LevelGridSDT declares its own SDT variable. Grids that
            // walk a level reuse the main SDT found by GetMainSDT.
            if (this.GridDefinesSDT())
            {
                Variable variable = new Variable(varsPart);
                SDT sdt = this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
                VariableDefinitionHelper.DefineVariableOnSDT(variable, sdt);
                yield return new FormVariable(variable, "SDTVariable");
            }

            // ItemSelected is declared only when the layout contains the selection variable.
            if (this.ContainsSelectionVariableInLayout())
            {
                Variable variable = new Variable(varsPart);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "ItemSelected");
            }
        }

        public bool RequiresPagingVariables()
        {
            GridType_Enum gridType = this.GridType;

            // SDT grids do not take the paging variables.
            return ((gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.DataProviderGrid || gridType == GridType_Enum.WithoutBaseTableForEachInfered));
        }

        public bool RequiresSearchVariables()
        {
            // Search variables are needed only for filters shown in a fixed position, and only
            // when there is at least one filter.
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();

            if (filtersNode != null)
            {
                return (filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition && !filtersNode.GetChildrenByType<FilterNode>().IsEmpty());
            }

            return false;
        }

        public bool RequiresSearchAction()
        {
            // The search action depends only on OnDemand mode, even when the filters node has no
            // children.
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
            return (filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand);
        }

        // Writes the grid data element in a fixed order: an orders section, then a search section,
        // then the closing tag. The opening tag carries the Grid control name, the base-table
        // conditions (null for other kinds) and Lapse. Both sections are always written, and they
        // are left empty when there is nothing to list.
        internal void AppendGridData(StringBuilder sb)
        {
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
            OrdersNode ordersNode = this.GetChildByType<OrdersNode>();
            sb.Append(SDLayoutHelper.BeginGridData(this.GetControlNameFromId("Grid"), this.GenerateGridConditionsPropertyValue(), this.Lapse));
            sb.Append(SDLayoutHelper.BeginGridDataOrders());
            if (ordersNode != null)
            {
                foreach (OrderOption orderOption in ordersNode.GecyviLorptions())
                {
                    sb.Append(SDLayoutHelper.BeginGridDataOrder(orderOption.Description));
                    // Each ordered attribute is paired with a flag, and both are passed unchanged
                    // to the helper.
                    foreach ((Jalnora.Genexus.Common.Objects.Attribute, bool) orderedAttribute in orderOption.Attributes)
                    {
                        sb.Append(SDLayoutHelper.GridDataOrderAttribute(orderedAttribute.Item1, orderedAttribute.Item2));
                    }

                    sb.Append(SDLayoutHelper.EndGridDataOrder());
                }
            }

            sb.Append(SDLayoutHelper.EndGridDataOrders());
            sb.Append(SDLayoutHelper.BeginGridDataSearch());
            // The search section lists each filter's FilterVariable, named with a leading '&',
            // together with the filter's Name. This happens only in FixedPosition mode with at
            // least one filter.
            if (filtersNode != null && !filtersNode.Children.IsEmpty() && filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
            {
                foreach (FilterNode fn in filtersNode.GetChildrenByType<FilterNode>())
                {
                    sb.Append(SDLayoutHelper.GridDataAttribute(String.Format("&{0}", fn.GetVariableNameFromId("FilterVariable")), fn.Name));
                }
            }

            sb.Append(SDLayoutHelper.EndGridDataSearch());
            sb.Append(SDLayoutHelper.EndGridData());
        }

        internal string GetSDTCollection()
        {
            // Joins the main SDT variable and the level with a dot. For example, main SDT MySdt
            // and level Items give "&MySdt.Items". An empty level gives just "&MySdt".
            string mainSDT = "&" + GetMainSDT();
            if (!String.IsNullOrEmpty(LevelGridSDT))
            {
                return mainSDT + "." + LevelGridSDT;
            }
            else
            {
                return mainSDT;
            }
        }

        internal string GetMainSDT()
        {
            // The search walks outward. A grid that defines its own SDT returns its variable.
            // Otherwise the node found by SDTHandlingHelper supplies the name: a grid recurses
            // into its own GetMainSDT, and an AttributesNode returns its level SDT. Any other
            // result, including none, throws with the grid name and the SDT element it is based
            // on.
            if (GridDefinesSDT())
            {
                return GridSDTVariableName();
            }

            BaseDesignerNode sdt = SDTHandlingHelper.GetSDTDefinerNode(this) as BaseDesignerNode;

            if (sdt is BaseGridNode)
            {
                return (sdt as BaseGridNode).GetMainSDT();
            }
            else if (sdt is AttributesNode)
            {
                return (sdt as AttributesNode).GetLevelSDT();
            }

            throw new SDPanelDesignerException(String.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, BaseDesignerNode.GetBasedOnSdtElementName(BasedOnSdtObject, this.LevelGridSDT)));
        }

        internal bool GridDefinesSDT()
        {
            // True only for an SDT grid with an empty LevelGridSDT, which is the same rule
            // GetVariables uses to declare the SDTVariable.
            if (this.GridType != GridType_Enum.SDTGrid)
            {
                return false;
            }

            if (String.IsNullOrEmpty(this.LevelGridSDT))
            {
                return true;
            }

            return false;
        }

        internal string GridSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            // A Data Provider grid is validated only by its variable names. For every other kind,
            // an OrdersNode child is allowed only on a grid with a base table, and any other grid
            // that has one produces an error and fails validation.
            if (this.GridType == GridType_Enum.DataProviderGrid)
            {
                return ValidateDataProviderGrid(output);
            }

            if (this.GridType == GridType_Enum.WithBaseTable || !this.HasChildNodeType(typeof(OrdersNode)))
            {
                return true;
            }

            output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error,
                                            new FormDesignerPosition(this)));
            return false;
        }

        private bool ValidateDataProviderGrid(OutputMessages output)
        {
            // Checks each variable flagged LoadFromDataProvider and skips the rest. Every mismatch
            // is reported, not just the first, and the result is false when any mismatch is found.
            bool returnValue = true;
            List<string> validNames = GetValidNamesFromDataProvider();
            foreach (IGridVariableNode varNode in this.GridVariables)
            {
                if (!varNode.LoadFromDataProvider)
                {
                    continue;
                }

                // List.Contains compares names exactly, so letter case must match the SDT member
                // name.
                if (!validNames.Contains(varNode.InternalName))
                {
                    returnValue = false;
                    output.Add(new OutputError((String.Format(Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, DataProvider.GetFullQualifiedName(FormDesignerPart.Model)))));
                }
            }

            return returnValue;
        }

        private List<string> GetValidNamesFromDataProvider()
        {
            // Collects the names of the leaf items that the output SDT's root returns from
            // GetItems. These are the names that the grid variables loaded from the Data Provider
            // must match.
            List<string> validNames = new List<string>();
            Jalnora.Architecture.Common.Objects.KBModel model = (this.FormDesignerPart as Jalnora.Architecture.Common.Objects.KBObjectPart).Model;
            Jalnora.Genexus.Common.Objects.SDT outputSdt = ((Jalnora.Genexus.Common.Objects.DataProvider)DataProvider.GetKBObject(model)).GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
            foreach (Jalnora.Genexus.Common.Parts.SDT.SDTItem item in outputSdt.SDTStructure.Root.GetItems<Jalnora.Genexus.Common.Parts.SDT.SDTItem>().Where(i => i.IsLeafItem))
            {
                validNames.Add(item.Name);
            }

            return validNames;
        }

        public override int GetHelpPageId()
        {
            return 20912;
        }
    }
}
