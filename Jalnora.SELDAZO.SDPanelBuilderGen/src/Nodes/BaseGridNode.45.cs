/*
 * Turns one grid placed in a panel designer into generated layout XML, declared variables and
 * event code. The attributes on the class register the controls, variables and methods the grid
 * contributes, with names built from InternalName. The stored properties (GridSDT, DataProvider,
 * attributes and variables) decide GridType. GridType in turn picks which Load body is generated,
 * which variables GetVariables yields and how InternalValidateData checks the node. The generated
 * loops share two per-grid variables, LoadCount and LoadRow. Together with the form's start and
 * count variables they select the rows of the requested page and place an optional summary row at
 * the top or bottom.
 */
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using System.Text;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Objects.Services;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using GarmeLin.WorkWithDevices.Patterns;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // Each template embeds {InternalName}, so two grids on one panel get distinct names. The first
    // argument is the id that GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId
    // are called with below, for example "LoadCount" or "Grid".
    [ControlDef("Grid", ControlType_Enum.Control, ControlVisibilityType_Enum.AlwaysPublic, "{InternalName}", false)]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.AlwaysPublic, "DP_SDT_ITEM_{InternalName}", true)]
    [ControlDef("GridFilter", ControlType_Enum.Control, ControlVisibilityType_Enum.AlwaysPublic, "GridFilter_{InternalName}", false)]
    [ControlDef("GridSummary", ControlType_Enum.Control, ControlVisibilityType_Enum.AlwaysPublic, "GridSummary_{InternalName}", false)]
    [VariableDef("ItemSelected", VariableVisibilityType_Enum.AlwaysPublic, "ItemSelected_{InternalName}", true)]
    [VariableDef("LoadRow", VariableVisibilityType_Enum.AlwaysPublic, "LoadRow_{InternalName}", true)]
    [MethodDef("SubLoadRowVars", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_LoadRowVars{InternalName}'", false)]
    [MethodDef("DefaultAction", MethodType_Enum.Completes, MethodVisibilityType_Enum.AlwaysHidden, "'E_GridDefaultAction{InternalName}'", false)]
    [MethodDef("UserDefaultAction", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_GridDefaultAction{InternalName}'", false)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.AlwaysPublic, "{InternalName}_SDT", true)]
    [MethodDef("Load", MethodType_Enum.Completes, MethodVisibilityType_Enum.AlwaysHidden, "{InternalName}.Load", false)]
    [VariableDef("LoadCount", VariableVisibilityType_Enum.AlwaysPublic, "LoadCount_{InternalName}", true)]

    public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
    {
        // Falls back to the base caption only while InternalName is null or empty; once the grid
        // is named, the name itself is the caption.
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(InternalName))
                {
                    return (base.InternalCaption);
                }
                else
                {
                    return (InternalName);
                }
            }
        }

        // Yields exactly one command, so the layout-change command is the only one this node
        // offers.
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
        {
            yield return (new CommandChangeGridLayout());
        }

        // The allowed values are the two fixed choices plus "*", which the property definition
        // lists as accepting other input.
        [NodePropertyDefinition(Values = "{<default>;<unlimited>;*}"), DefaultValue("<default>")]
        public string Page
        {
            get { return GetPropertyValue<string>("Page"); }
            set { SetPropertyValue("Page", value); }
        }

        // Stored as text holding several conditions separated by ';'. GetGridConditions splits on
        // that character, and GenerateGridConditionsPropertyValue writes the text as it stands.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("")]
        public ConditionType Conditions
        {
            get { return (GetPropertyValue<ConditionType>("Conditions")); }
            set { SetPropertyValue("Conditions", value); }
        }

        // Also split on ';' by GetGridConditions and emitted after the plain Conditions.
        // GenerateGridConditionsPropertyValue does not include it.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("")]
        public SELDAZO.Common.Code AdvancedConditions
        {
            get
            {
                return (GetPropertyValue<Jalnora.SELDAZO.Common.Code>("AdvancedConditions"));
            }
            set
            {
                SetPropertyValue("AdvancedConditions", value);
            }
        }

        // When its Data is non-empty, it becomes a "defined by" clause of the inferred For each
        // loop.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public ParseAttributesList DefinedBy
        {
            get
            {
                return GetPropertyValue<ParseAttributesList>("DefinedBy");
            }
            set
            {
                SetPropertyValue("DefinedBy", value);
            }
        }

        // When set and GridSDT is not, GridType becomes DataProviderGrid. IsVisibleProperty then
        // hides BaseTrn.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
        [Category("Data Source")]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        // Names the table of the generated For each in the inferred loop; without it a bare "For
        // each" is written.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Transaction))]
        [Category("Data Source")]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }

        // Checked first in GridType, so a grid with this set is an SDTGrid even if DataProvider is
        // also set.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [Category("SDT")]
        public KBObjectReference GridSDT
        {
            get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
            set { SetPropertyValue("GridSDT", value); }
        }

        // Null when GridSDT is null or when the reference does not resolve to an SDT object in the
        // model.
        public Jalnora.Genexus.Common.Objects.SDT BasedOnSdtObject
        {
            get
            {
                return GridSDT?.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
            }
        }

        // A non-empty level means the grid reads a level of an SDT owned elsewhere. GridDefinesSDT
        // then returns false and GetSDTCollection appends ".Level" to the main SDT variable.
        [NodePropertyDefinition]
        [Category("SDT")]
        public string LevelGridSDT
        {
            get { return GetPropertyValue<string>("LevelGridSDT"); }
            set { SetPropertyValue("LevelGridSDT", value); }
        }

        // Read only when an AttributesNode child exists; IsVisibleProperty shows it only in that
        // case.
        [NodePropertyDefinition]
        [Category("Grid Summary")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public SummaryLocation_Enum SummaryLocation
        {
            get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
            set { SetPropertyValue("SummaryLocation", value); }
        }

        // Hides BaseTrn whenever a DataProvider is set, and otherwise shows it only if the grid
        // has attributes. SummaryLocation follows whether an AttributesNode child exists. Every
        // other property stays visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "BaseTrn":
                    if (DataProvider != null)
                    {
                        return (false);
                    }
                    return (!GridAttributes.IsEmpty());
                case "SummaryLocation":
                    return (GetChildByType<AttributesNode>() != null);
                default:
                    return (true);
            }
        }

        // With no filters, an empty filter node or any mode other than FixedPosition, the plain
        // grid layout is returned. Otherwise a table named after the GridFilter control is built
        // with two single-cell rows: the filters' layout first, then the grid below it.
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            FiltersNode filters = GetChildByType<FiltersNode>();

            if (filters == null || filters.Children.IsEmpty() || filters.VisualizationMode != VisualizationModeEnum.FixedPosition)
            {
                return (GetGridLayout(s, layoutRoot));
            }
            else
            {
                StringBuilder sbLayout = new StringBuilder();

                sbLayout.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter"), null, null));

                sbLayout.Append(SDLayoutHelper.BeginTableRow());
                sbLayout.Append(SDLayoutHelper.BeginTableCell());

                sbLayout.Append(filters.GetLayout(s, layoutRoot));

                sbLayout.Append(SDLayoutHelper.EndTableCell());
                sbLayout.Append(SDLayoutHelper.EndTableRow());

                sbLayout.Append(SDLayoutHelper.BeginTableRow());
                sbLayout.Append(SDLayoutHelper.BeginTableCell());

                sbLayout.Append(GetGridLayout(s, layoutRoot));

                sbLayout.Append(SDLayoutHelper.EndTableCell());
                sbLayout.Append(SDLayoutHelper.EndTableRow());

                sbLayout.Append(SDLayoutHelper.EndTable());

                return (sbLayout.ToString());
            }
        }

        // Expects a FiltersNode child: with none, filters is null and the call on it throws. It
        // produces one high-priority action bar item wired to the filters' ShowFilters control and
        // event, using the image from the panel designer settings.
        internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
        {
            SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            FiltersNode filters = GetChildByType<FiltersNode>();

            return (SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
                    SDLayoutHelper.Action(filters.GetControlNameFromId("ShowFilters"), filters.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null) +
                    SDLayoutHelper.EndActionBarItem());
        }

        // The content layout must be well-formed XML containing a grid element whenever an
        // AttributesNode child exists. The attributes' layout is parsed together with it as inner
        // XML and appended after the grid element's existing children, so it must also form valid
        // XML.
        private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            string gridLayout = (string)GetGridContentLayout(s, layoutRoot);
            AttributesNode attr = GetChildByType<AttributesNode>();

            if (attr != null)
            {
                XmlDocument doc = new XmlDocument();
                doc.InnerXml = gridLayout;
                XmlNode gridNode = doc.SelectSingleNode("//grid");
                string attributesLayout = (string)attr.GetLayout(s, layoutRoot);

                // Appending to InnerXml keeps the children already inside the grid element and
                // puts the attribute items last.
                gridNode.InnerXml = (string)gridNode.InnerXml + attributesLayout;

                return (string)doc.InnerXml;
            }

            return gridLayout;
        }

        // Produces an empty body; the user fills the LoadRowVars subroutine that the Load variants
        // call with "Do".
        [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            return (string.Empty);
        }

        // Dispatches on GridType. An enum value not listed here yields null, which means no Load
        // body is produced.
        [BaseDesignerNodeMethodImplementer("Load")]
        public string GenerateLoadMethod()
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
                default:
                    return null;
            }
        }

        // Generates a For loop over the data provider's output. It counts rows in LoadCount and
        // pages them against the form's start and count variables, unless the provider takes
        // paging parameters itself.
        private string GenerateLoadMethodDataProviderGrid()
        {
            SDForm sdForm;
            AttributesNode attributesChild = GetChildByType<AttributesNode>();
            sdForm = FormDesignerPart.RootElement as SDForm;

            // DataProvider is non-null here because GridType only returns DataProviderGrid when it
            // is set. dp is null only when the reference does not resolve to a data provider,
            // which raises the designer exception.
            Jalnora.Genexus.Common.Objects.DataProvider dp = DataProvider.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;

            if (dp == null)
            {
                throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
            }

            StringBuilder sbCode = new StringBuilder();
            // LoadCount restarts at zero on every Load, so the page window below is measured from
            // the first row the provider returns.
            sbCode.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

            // The top summary is loaded only when start is 0 and is counted as a row. For example,
            // with start 0 and count 10 the summary makes LoadCount 1. Data rows then load while
            // LoadCount is 2 to 10, giving nine data rows plus the summary.
            if (attributesChild != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                sbCode.AppendLine(string.Format("If &{0} = 0", sdForm.GetVariableNameFromId("start")));
                sbCode.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                sbCode.AppendLine("Load");
                sbCode.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
                sbCode.AppendLine("EndIf");
            }

            // The argument list comes from GenerateParameterOrdering, so the call's parameter
            // order matches the provider's first signature.
            sbCode.AppendLine(string.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"), dp.Name, GenerateParameterOrdering(dp)));
            sbCode.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));

            // LoadRow is set True before the user section and the LoadRowVars subroutine run, so
            // user code can set it False to drop the current row.
            sbCode.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

            // Grid variable initialization comes before the specific load code and user section,
            // so those can read or overwrite the initialized values.
            AppendInitializeInGridItemsCode(sbCode);

            AppendSpecificLoadCode(sbCode);

            UserMethodGeneratorHelper sbLoadRowVarsCode = new UserMethodGeneratorHelper("LoadRowVars");

            sbCode.AppendLine(sbLoadRowVarsCode.GetUserSectionStart());
            sbCode.AppendLine(sbLoadRowVarsCode.GetUserSectionEnd());

            sbCode.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));


            // Without paging parameters, every row is produced and the window is applied here.
            // With start 20 and count 10, rows 21 to 30 load, and count 0 loads all rows. A row
            // with LoadRow False is uncounted so it takes no page slot. With paging parameters the
            // provider returns only the page, so every row loads.
            if (!ParametersHelper.ContainsPagingParameters(dp))
            {
                sbCode.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
                sbCode.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("start"), sdForm.GetVariableNameFromId("count")));
                sbCode.AppendLine("Load");
                sbCode.AppendLine("EndIf");
                sbCode.AppendLine("Else");
                sbCode.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
                sbCode.AppendLine("EndIf");
            }
            else
            {
                sbCode.AppendLine("Load");
            }

            sbCode.AppendLine("EndFor");

            // The bottom summary row is added only when fewer rows were counted than the end of the
            // requested page, which marks the last, partial page.
            if (attributesChild != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // With paging parameters LoadCount only counts this page's rows, so it is compared
                // with count alone. Otherwise it counts from the first row, so it is compared with
                // count plus start. For example, 25 rows with start 20 and count 10 end at 25 <
                // 30, and the summary is added.
                if (ParametersHelper.ContainsPagingParameters(dp))
                {
                    sbCode.AppendLine(string.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("count")));
                }
                else
                {
                    sbCode.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("count"), sdForm.GetVariableNameFromId("start")));
                }
                sbCode.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                sbCode.AppendLine("Load");
                sbCode.AppendLine("EndIf");
            }

            return sbCode.ToString();
        }

        // Each grid variable supplies its own initialization text for the current grid type,
        // appended in GridVariables order.
        private void AppendInitializeInGridItemsCode(StringBuilder sb)
        {
            GridType_Enum gridType = this.GridType;

            foreach (IGridVariableNode varNode in this.GridVariables)
            {
                sb.Append(varNode.InitializeGridVariable(gridType, this));
            }
        }

        // Only the first signature is used, and an empty string is returned when there is none.
        // The array holds one slot per parameter minus one for ReturnValue, which the filter below
        // leaves out. A parameter whose Object is null is skipped and does not advance i.
        private string GenerateParameterOrdering(Jalnora.Genexus.Common.Objects.DataProvider dataprovider)
        {
            string[] parameterOrder;

            Jalnora.Genexus.Common.Objects.Signature signature;

            signature = dataprovider.GetSignatures().FirstOrDefault();
            if (signature == null)
            {
                return (string.Empty);
            }

            parameterOrder = new string[signature.ParametersCount - 1];
            SDForm sdForm = (SDForm)FormDesignerPart.RootElement;

            int i = 0;

            foreach (Jalnora.Genexus.Common.Objects.Parameter param in signature.Parameters.Where((Jalnora.Genexus.Common.Objects.Parameter p) => p.Name != "ReturnValue"))
            {
                if (param.Object != null)
                {
                    // Matching is case-insensitive. OrderBy, Count and Skip map to the form's
                    // OrderBy, count and start variables; for example (Skip, Count) gives "&" plus
                    // the start name, then "&" plus the count name.
                    string candidateParamName = param.Name.ToLowerInvariant();

                    if (candidateParamName == "orderby")
                    {
                        parameterOrder[i] = "&" + sdForm.GetVariableNameFromId("OrderBy");
                    }
                    else if (candidateParamName == "count")
                    {
                        parameterOrder[i] = "&" + sdForm.GetVariableNameFromId("count");
                    }
                    else if (candidateParamName == "skip")
                    {
                        parameterOrder[i] = "&" + sdForm.GetVariableNameFromId("start");
                    }
                    else
                    {
                        // Any other parameter must match a FilterNode whose InternalName equals
                        // the candidate name, or a designer exception names the parameter. With no
                        // FiltersNode child the slot stays null, which string.Join writes as an
                        // empty entry.
                        FiltersNode filters = GetChildByType<FiltersNode>();
                        if (filters != null)
                        {
                            bool found = false;
                            string paramName = ParametersHelper.CandidateParameterName(param);

                            foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
                            {
                                if (filter.InternalName == paramName)
                                {
                                    // The filter supplies the variable name used in the Load event
                                    // rather than its raw filter variable.
                                    parameterOrder[i] = "&" + filter.GetVariableNameForLoadEvent();
                                    found = true;
                                    break;
                                }
                            }

                            if (!found)
                            {
                                throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, param.Name));
                            }
                        }
                    }

                    i++;
                }
            }

            return string.Join(",", parameterOrder);
        }

        // An SDT grid gets no counting or paging: only the specific load code, the empty user
        // section and the call to the LoadRowVars subroutine.
        private string GenerateLoadMethodSDTGrid()
        {
            StringBuilder sb = new StringBuilder();
            AppendSpecificLoadCode(sb);
            UserMethodGeneratorHelper sbLoadRowVarsCode = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(sbLoadRowVarsCode.GetUserSectionStart());
            sb.AppendLine(sbLoadRowVarsCode.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
            return sb.ToString();
        }

        // The grid has no data source to loop over, so the generated body is a comment describing
        // the paging and search variables the user's own loading code can read, followed by the
        // user section and subroutine call.
        private string GenerateLoadMethodNoBaseTable()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("/* Usage tips:");
            sb.AppendLine("&SearchText: Contains the text placed in the search field");
            sb.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
            sb.AppendLine("&start: Contains the index of the first record that should be loaded");
            sb.AppendLine("&count: Contains the amount of records that should be loaded");
            sb.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
            sb.AppendLine("*/");
            UserMethodGeneratorHelper sbLoadRowVarsCode = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(sbLoadRowVarsCode.GetUserSectionStart());
            sb.AppendLine(sbLoadRowVarsCode.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
            return sb.ToString();
        }

        // Yields lazily in a fixed order: filter conditions, then the pieces of Conditions, then
        // the pieces of AdvancedConditions. Filter conditions are not split. Splitting keeps empty
        // pieces, so "A>1;" yields "A>1" and "", which the caller skips.
        private IEnumerable<string> GetGridConditions()
        {
            FiltersNode filters;

            filters = GetChildByType<FiltersNode>();
            if (filters != null && !filters.Children.IsEmpty())
            {
                foreach (string condition in filters.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
                {
                    yield return (condition);
                }
            }

            if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
            {
                string[] returnValue = Conditions.Data.Split(';');
                foreach (string condition in returnValue)
                {
                    yield return (condition);
                }
            }

            if (AdvancedConditions != null && !string.IsNullOrEmpty(AdvancedConditions.StrCode))
            {
                string[] advancedValue = AdvancedConditions.StrCode.Split(';');
                foreach (string condition in advancedValue)
                {
                    yield return (condition);
                }
            }
        }

        // Like the data-provider variant, but the loop is a For each with where clauses built from
        // the grid's conditions. It can stop early with Exit once the page is complete, because
        // the database loop has no paging parameters of its own.
        private string GenerateLoadMethodInferredForeach()
        {
            SDForm sdForm;
            AttributesNode attributesChild = GetChildByType<AttributesNode>();
            StringBuilder sbCode = new StringBuilder();

            sdForm = FormDesignerPart.RootElement as SDForm;

            sbCode.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

            // Same top-summary rule as the data-provider variant: loaded only when start is 0, and
            // counted so the data rows fill the rest of the first page.
            if (attributesChild != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                sbCode.AppendLine(string.Format("If &{0} = 0", sdForm.GetVariableNameFromId("start")));
                sbCode.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                sbCode.AppendLine("Load");
                sbCode.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
                sbCode.AppendLine("EndIf");
            }

            if (BaseTrn != null)
            {
                sbCode.AppendLine(string.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model)));
            }
            else
            {
                sbCode.AppendLine("\r\nFor each");
            }

            // Each non-blank condition becomes its own where line; null filter conditions and
            // empty split pieces are dropped by IsNullOrWhiteSpace.
            foreach (string cond in GetGridConditions())
            {
                if (string.IsNullOrWhiteSpace(cond))
                {
                    continue;
                }
                sbCode.AppendLine(string.Format("where {0}", cond));
            }

            if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
            {
                sbCode.AppendLine(string.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));
            }

            // The counter is incremented inside the loop after the where clauses, so only records
            // passing every condition are counted.
            sbCode.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
            sbCode.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

            AppendInitializeInGridItemsCode(sbCode);

            AppendSpecificLoadCode(sbCode);

            UserMethodGeneratorHelper sbLoadRowVarsCode = new UserMethodGeneratorHelper("LoadRowVars");

            sbCode.AppendLine(sbLoadRowVarsCode.GetUserSectionStart());
            sbCode.AppendLine(sbLoadRowVarsCode.GetUserSectionEnd());

            sbCode.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

            sbCode.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
            // Rows inside the window load. Past the window, Exit ends the For each. With start 0
            // and count 10, the record that makes LoadCount 11 exits the loop. When count is 0 the
            // first test is always true, so all records load and Exit is never reached.
            sbCode.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("start"), sdForm.GetVariableNameFromId("count")));
            sbCode.AppendLine("Load");
            sbCode.AppendLine("Else");
            sbCode.AppendLine(string.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("start"), sdForm.GetVariableNameFromId("count")));
            sbCode.AppendLine("Exit");
            sbCode.AppendLine("EndIf");
            sbCode.AppendLine("EndIf");
            sbCode.AppendLine("Else");
            // A row the user rejected through LoadRow is uncounted, so it neither shifts the
            // window nor triggers Exit.
            sbCode.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
            sbCode.AppendLine("EndIf");

            sbCode.AppendLine("EndFor");

            // LoadCount here always counts from the first record, so it is compared with count
            // plus start. A last page that ends short of the window gets the summary row.
            if (attributesChild != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                sbCode.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("count"), sdForm.GetVariableNameFromId("start")));
                sbCode.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                sbCode.AppendLine("Load");
                sbCode.AppendLine("EndIf");
            }

            return sbCode.ToString();
        }

        // A grid with base-table attributes gets the same minimal body as the SDT grid: specific
        // load code, user section and subroutine call, with no generated loop.
        private string GenerateLoadMethodWithBaseTable()
        {
            StringBuilder sb = new StringBuilder();
            AppendSpecificLoadCode(sb);
            UserMethodGeneratorHelper sbLoadRowVarsCode = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(sbLoadRowVarsCode.GetUserSectionStart());
            sb.AppendLine(sbLoadRowVarsCode.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
            return sb.ToString();
        }

        // Returns true unconditionally, so GenerateDefaultActionMethod always takes its generating
        // branch.
        public bool ShouldGenerateDefaultAction()
        {
            return (true);
        }

        [BaseDesignerNodeMethodImplementer("UserDefaultAction")]
        public string GenerateDefaultActionUserMethod()
        {
            return string.Empty;
        }

        // Wraps an empty DefaultAction user section and then calls the private UserDefaultAction
        // method, whose generated body is empty.
        [BaseDesignerNodeMethodImplementer("DefaultAction")]
        public string GenerateDefaultActionMethod()
        {
            if (ShouldGenerateDefaultAction())
            {
                UserMethodGeneratorHelper sbDefaultActionCode = new UserMethodGeneratorHelper("DefaultAction");
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(sbDefaultActionCode.GetUserSectionStart());
                sb.AppendLine(sbDefaultActionCode.GetUserSectionEnd());
                sb.AppendLine("Do " + GetEventNameFromId("UserDefaultAction"));
                return sb.ToString();
            }

            return (null);
        }

        // Null for every method, and KeepUserParameters returns false for every method.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return (null);
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return (false);
        }

        /// <summary>
        /// Returns the grid type for this grid, based on its contents.
        /// </summary>
        public GridType_Enum GridType
        {
            // Checked in priority order: GridSDT, then DataProvider, then attributes. A grid with
            // no attributes and no variables is WithoutBaseTable. With variables, it is
            // WithoutBaseTableForEachInfered only when at least one variable is based on an
            // attribute and has LoadFromAttribute set. Otherwise it falls back to
            // WithoutBaseTable.
            get
            {
                if (GridSDT != null)
                {
                    return GridType_Enum.SDTGrid;
                }

                if (DataProvider != null)
                {
                    return GridType_Enum.DataProviderGrid;
                }

                if (!GridAttributes.IsEmpty())
                {
                    return GridType_Enum.WithBaseTable;
                }

                if (GridVariables.IsEmpty())
                {
                    return GridType_Enum.WithoutBaseTable;
                }

                if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
                {
                    return GridType_Enum.WithoutBaseTableForEachInfered;
                }

                return GridType_Enum.WithoutBaseTable;

            }
        }

        // Null for any grid type other than WithBaseTable. Each non-empty filter condition is
        // written on its own line ending in ';', then Conditions verbatim. Filters "A>1" and ""
        // with Conditions "B=2" give "A>1;" and "B=2" on two lines. AdvancedConditions is not
        // included.
        public string GenerateGridConditionsPropertyValue()
        {
            StringBuilder sbConds;
            FiltersNode filters;

            if (this.GridType != GridType_Enum.WithBaseTable)
            {
                return (null);
            }

            sbConds = new StringBuilder();
            filters = GetChildByType<FiltersNode>();

            if (filters != null && filters.GetChildrenByType<FilterNode>().Count() > 0)
            {
                foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
                {
                    if (string.IsNullOrEmpty(filter.Condition.Data))
                    {
                        continue;
                    }

                    sbConds.AppendLine(filter.Condition.Data + ";");
                }
            }

            if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
            {
                sbConds.AppendLine(Conditions.Data);
            }

            return sbConds.ToString();
        }

        // The name of the grid's own SDT variable, declared by GetVariables only when
        // GridDefinesSDT is true.
        internal string GridSDTVariableName()
        {
            return (GetVariableNameFromId("SDTVariable"));
        }

        // Yields lazily, recomputing GridType once per enumeration. The data-provider item
        // variable is typed on the whole output SDT when OutputCollection is true, and on the
        // root's collection item level otherwise. LoadCount and LoadRow are declared for the two
        // grid types whose generated loops use them.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            GridType_Enum gridType = this.GridType;
            Jalnora.Genexus.Common.Variable var;

            if (gridType == GridType_Enum.DataProviderGrid)
            {
                KBModel model = this.FormDesignerPart.Model;
                // Assumes the provider has an OutputSDT reference that resolves to an SDT;
                // outputSdt is used without a null check below.
                Jalnora.Genexus.Common.Objects.SDT outputSdt = ((Jalnora.Genexus.Common.Objects.DataProvider)DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
                bool outputCollection = DataProvider.GetKBObject(model).GetPropertyValue<bool>("OutputCollection");
                var = new Jalnora.Genexus.Common.Variable(varsPart);

                if (outputCollection)
                {
                    VariableDefinitionHelper.DefineVariableOnSDT(var, outputSdt);
                }
                else
                {
                    VariableDefinitionHelper.DefineVariableOnSDTLevel(var, outputSdt, outputSdt.SDTStructure.Root.CollectionItemName);
                }

                yield return (new FormVariable(var, "DataProviderSdtItem"));
            }

            if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
            {
                var = new Jalnora.Genexus.Common.Variable(varsPart);
                var.Type = eDBType.NUMERIC;
                yield return (new FormVariable(var, "LoadCount"));

                var = new Jalnora.Genexus.Common.Variable(varsPart);
                var.Type = eDBType.Boolean;
                yield return (new FormVariable(var, "LoadRow"));
            }

            // Declared only for an SDT grid with no level set, matching GridDefinesSDT.
            if (this.GridDefinesSDT())
            {
                var = new Jalnora.Genexus.Common.Variable(varsPart);
                VariableDefinitionHelper.DefineVariableOnSDT(var, this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT);
                yield return (new FormVariable(var, "SDTVariable"));
            }

            // ItemSelected is added only when the grid layout contains a selection variable.
            if (this.ContainsSelectionVariableInLayout())
            {
                var = new Jalnora.Genexus.Common.Variable(varsPart);
                var.Type = eDBType.Boolean;
                yield return (new FormVariable(var, "ItemSelected"));
            }
        }

        // True for WithoutBaseTable, WithoutBaseTableForEachInfered and DataProviderGrid. False
        // for WithBaseTable and SDTGrid.
        public bool RequiresPagingVariables()
        {
            GridType_Enum gridtype = this.GridType;

            if (gridtype != GridType_Enum.WithoutBaseTable && gridtype != GridType_Enum.WithoutBaseTableForEachInfered)
            {
                return gridtype == GridType_Enum.DataProviderGrid;
            }

            return true;
        }

        // True only in Basic mode with at least one FilterNode. A FiltersNode in another mode, or
        // one without filters, needs no search variables.
        public bool RequiresSearchVariables()
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            if (filtersNode == null)
            {
                return (false);
            }

            if (filtersNode.VisualizationMode == VisualizationModeEnum.Basic)
            {
                if (!filtersNode.GetChildrenByType<FilterNode>().IsEmpty())
                {
                    return (true);
                }
            }

            return (false);
        }

        // True whenever a FiltersNode is in OnDemand mode, even if it has no FilterNode children.
        public bool RequiresSearchAction()
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            return (filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand);
        }

        // Writes the grid data block in a fixed shape. The conditions come from
        // GenerateGridConditionsPropertyValue, which is null unless the grid has a base table. The
        // orders and search sections are always opened and closed, even when empty.
        internal void AppendGridData(StringBuilder sb)
        {
            FiltersNode filtersNode;

            filtersNode = GetChildByType<FiltersNode>();
            OrdersNode orders = GetChildByType<OrdersNode>();

            sb.Append(SDLayoutHelper.BeginGridData(this.GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue()));

            sb.Append(SDLayoutHelper.BeginGridDataOrders());
            if (orders != null)
            {
                // Each order option becomes one order element listing its attributes with their
                // ascending or descending flag, in the option's own order.
                foreach (OrderOption order in orders.GecyviLorptions())
                {
                    sb.Append(SDLayoutHelper.BeginGridDataOrder(order.Description));
                    foreach (var (attribute, ascending) in order.Attributes)
                    {
                        sb.Append(SDLayoutHelper.GridDataOrderAttribute(attribute, ascending));
                    }
                    sb.Append(SDLayoutHelper.EndGridDataOrder());
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataOrders());

            sb.Append(SDLayoutHelper.BeginGridDataSearch());
            // Search attributes are listed only in Basic mode; each one pairs the filter variable,
            // prefixed with "&", with the filter node's name.
            if (filtersNode != null && !filtersNode.Children.IsEmpty() && filtersNode.VisualizationMode == VisualizationModeEnum.Basic)
            {
                foreach (FilterNode filterNode in filtersNode.GetChildrenByType<FilterNode>())
                {
                    sb.Append(SDLayoutHelper.GridDataAttribute("&" + filterNode.GetVariableNameFromId("FilterVariable"), filterNode.Name));
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataSearch());

            sb.Append(SDLayoutHelper.EndGridData());
        }

        // For example, main SDT variable "Items" and level "Lines" give "&Items.Lines"; with no
        // level the result is "&Items".
        internal string GetSDTCollection()
        {
            string sdtName = "&" + GetMainSDT();
            if (!string.IsNullOrEmpty(LevelGridSDT))
            {
                return (sdtName + "." + LevelGridSDT);
            }

            return sdtName;
        }

        // A grid that defines its own SDT returns its own variable. Otherwise it asks the helper
        // for the node that defines the SDT and recurses through nested grids, or takes an
        // attributes node's level SDT. Any other definer raises a designer exception naming this
        // grid and its SDT element.
        internal string GetMainSDT()
        {
            if (GridDefinesSDT())
            {
                return GridSDTVariableName();
            }

            BaseDesignerNode node = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);

            if (node is BaseGridNode)
            {
                return (node as BaseGridNode).GetMainSDT();
            }

            if (node is AttributesNode)
            {
                return (node as AttributesNode).GetLevelSDT();
            }

            throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, InternalName, BaseDesignerNode.GetBasedOnSdtElementName(this.BasedOnSdtObject, LevelGridSDT)));
        }

        // True only for an SDT grid whose LevelGridSDT is empty. A level means the SDT variable
        // belongs to an enclosing node.
        internal bool GridDefinesSDT()
        {
            if (GridType != GridType_Enum.SDTGrid)
            {
                return false;
            }
            if (string.IsNullOrEmpty(LevelGridSDT))
            {
                return (true);
            }
            return (false);
        }

        // Data-provider grids are checked only for their variable names and return early, so the
        // orders rule below never applies to them. Any other grid that is not WithBaseTable fails
        // fatally if it has an OrdersNode child.
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            if (this.GridType == GridType_Enum.DataProviderGrid)
            {
                return ValidateDataProviderGrid(output);
            }

            if ((this.GridType != GridType_Enum.WithBaseTable) && (this.HasChildNodeType(typeof(OrdersNode))))
            {
                output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Fatal, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this)));
                return (false);
            }

            return (true);
        }

        // Checks only variables marked LoadFromDataProvider, and reports every mismatch instead of
        // stopping at the first one. A variable matches only by exact, case-sensitive equality
        // with a leaf member name.
        private bool ValidateDataProviderGrid(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            bool isFine = true;
            List<string> validNames = GetValidNamesFromDataProvider();
            
            foreach (IGridVariableNode varNode in GridVariables)
            {
                if (!varNode.LoadFromDataProvider)
                {
                    continue;
                }

                if (!validNames.Contains(varNode.InternalName))
                {
                    isFine = false;
                    output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, DataProvider.GetFullQualifiedName(FormDesignerPart.Model))));
                }
            }

            return isFine;
        }

        // Collects the names of the leaf items under the output SDT's root. Names of group items
        // are not included, and duplicates are kept as they appear.
        private List<string> GetValidNamesFromDataProvider()
        {
            List<string> fullNames = new List<string>();

            Jalnora.Architecture.Common.Objects.KBModel model = this.FormDesignerPart.Model;
            foreach (SDTItem item in (((Jalnora.Genexus.Common.Objects.DataProvider)DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.GetItems<SDTItem>().Where((SDTItem i) => i.IsLeafItem))
            {
                fullNames.Add(item.Name);
            }

            return fullNames;
        }

        public override int GetHelpPageId()
        {
            return 20912;
        }
    }
}
