/*
 * Builds the layout markup, the generated Load and default-action source text and the form
 * variables for a grid node in a panel designer, and validates the node's settings. Each setting
 * is read from and written to the node's property bag by name. The derived GridType checks
 * GridSDT, then DataProvider, then grid attributes, then grid variables. It decides which Load
 * generator runs, which variables GetVariables yields, whether paging variables are required and
 * which validation applies. Generated code is built line by line in StringBuilders, with
 * identifiers from GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId, so names
 * follow the templates in the class attributes. Child FiltersNode, AttributesNode and OrdersNode
 * nodes, when present, add conditions, summary rows, search fields and order options.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [MethodDef("Load", MethodType_Enum.Load, MethodVisibilityType_Enum.Private, "{InternalName}.Load", false)]
    [MethodDef("DefaultAction",
        MethodType_Enum.Load, MethodVisibilityType_Enum.Private, "'E_GridDefaultAction{InternalName}'", false)]
    [MethodDef("UserDefaultAction",
        MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_GridDefaultAction{InternalName}'", false)]
    [MethodDef("SubLoadRowVars",
        MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_LoadRowVars{InternalName}'", false)]

    [VariableDef("LoadRow", VariableVisibilityType_Enum.Private, "LoadRow_{InternalName}", true)]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}", true)]
    [VariableDef("LoadCount", VariableVisibilityType_Enum.Private, "LoadCount_{InternalName}", true)]

    [ControlDef("Grid", ControlType_Enum.CommonControl, ControlVisibilityType_Enum.Private, "{InternalName}", false)]
    [ControlDef("GridFilter", ControlType_Enum.CommonControl, ControlVisibilityType_Enum.Private, "GridFilter_{InternalName}", false)]
    [ControlDef("GridSummary", ControlType_Enum.CommonControl, ControlVisibilityType_Enum.Private, "GridSummary_{InternalName}", false)]

    [VariableDef("ItemSelected", VariableVisibilityType_Enum.Private, "ItemSelected_{InternalName}", true)]

    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]

    public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
    {
        // Shows the internal name when one is set; a null or empty name falls back to the base
        // caption.
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(InternalName))
                {
                    return base.InternalCaption;
                }
                return InternalName;
            }
        }

        // Lazy iterator that yields a single command, created anew on each enumeration.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandChangeGridLayout();
        }

        [NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
        [DefaultValue("<default>")]
        public string Page
        {
            get
            {
                return base.GetPropertyValue<string>("Page");
            }
            set
            {
                base.SetPropertyValue("Page", value);
            }
        }

        // In inferred for-each loads this text is split on ';' into where clauses. For base-table
        // grids it is copied whole into the grid conditions text.
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolverAttribute("")]
        [NodePropertyDefinition]
        public ConditionType Conditions
        {
            get
            {
                return base.GetPropertyValue<ConditionType>("Conditions");
            }
            set
            {
                base.SetPropertyValue("Conditions", value);
            }
        }

        // Read only by GetGridConditions, which splits it on ';' into separate where clauses.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolverAttribute("")]
        [DefaultValue("")]
        public Jalnora.SELDAZO.Common.Code AdvancedConditions
        {
            get
            {
                return base.GetPropertyValue<Jalnora.SELDAZO.Common.Code>("AdvancedConditions");
            }
            set
            {
                base.SetPropertyValue("AdvancedConditions", value);
            }
        }

        // Its data, when non-empty, becomes the defined-by clause of the inferred for-each loop.
        [BaseDesignerNodeVisibleResolverAttribute("")]
        [NodePropertyDefinition]
        public ParseAttributesList DefinedBy
        {
            get
            {
                return base.GetPropertyValue<ParseAttributesList>("DefinedBy");
            }
            set
            {
                base.SetPropertyValue("DefinedBy", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue("100%")]
        public string ScrollHeight
        {
            get
            {
                return base.GetPropertyValue<string>("ScrollHeight");
            }
            set
            {
                base.SetPropertyValue("ScrollHeight", value);
            }
        }

        // Setting this makes GridType DataProviderGrid unless GridSDT is also set, and it hides
        // BaseTrn in the property grid.
        [NodePropertyDefinition]
        [Category("Data Source")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
        public KBObjectReference DataProvider
        {
            get
            {
                return base.GetPropertyValue<KBObjectReference>("DataProvider");
            }
            set
            {
                base.SetPropertyValue("DataProvider", value);
            }
        }

        // Qualifies the inferred for-each loop with the transaction's full name when set; it is
        // hidden while a DataProvider is set.
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Transaction))]
        [Category("Data Source")]
        [BaseDesignerNodeVisibleResolverAttribute("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        public KBObjectReference BaseTrn
        {
            get
            {
                return base.GetPropertyValue<KBObjectReference>("BaseTrn");
            }
            set
            {
                base.SetPropertyValue("BaseTrn", value);
            }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [Category("SDT")]
        public KBObjectReference GridSDT
        {
            get
            {
                return base.GetPropertyValue<KBObjectReference>("GridSDT");
            }
            set
            {
                base.SetPropertyValue("GridSDT", value);
            }
        }

        // Resolves the GridSDT reference against the designer's model; the result is null when no
        // reference is set or the resolved object is not an SDT.
        public SDT BasedOnSdtObject
        {
            get
            {
                return GridSDT?.GetKBObject(FormDesignerPart.Model) as SDT;
            }
        }

        // When non-empty, this path is appended after the main SDT variable by GetSDTCollection,
        // and it stops GridDefinesSDT from returning true.
        [Category("SDT")]
        [NodePropertyDefinition]
        public string LevelGridSDT
        {
            get
            {
                return base.GetPropertyValue<string>("LevelGridSDT");
            }
            set
            {
                base.SetPropertyValue("LevelGridSDT", value);
            }
        }

        // Top adds a summary row before the first page and Bottom adds one after the last page, in
        // data-provider and inferred for-each loads; both need an AttributesNode child.
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Grid Summary")]
        public SummaryLocation_Enum SummaryLocation
        {
            get
            {
                return base.GetPropertyValue<SummaryLocation_Enum>("SummaryLocation");
            }
            set
            {
                base.SetPropertyValue("SummaryLocation", value);
            }
        }

        // Passed unchanged into the grid data block that AppendGridData writes.
        [NodePropertyDefinition]
        [Category("Refresh timeout")]
        public int Lapse
        {
            get
            {
                return base.GetPropertyValue<int>("Lapse");
            }
            set
            {
                base.SetPropertyValue("Lapse", value);
            }
        }

        // BaseTrn is hidden whenever a DataProvider is set, and otherwise it is shown only if the
        // grid has at least one attribute. SummaryLocation is shown only when an AttributesNode
        // child exists, which matches the generators that add summary rows only in that case. All
        // other properties stay visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "BaseTrn")
            {
                if (DataProvider != null)
                {
                    return false;
                }
                return !Jalnora.Common.Collections.Enumerable.IsEmpty<IGridAttributeNode>(GridAttributes);
            }
            if (propertyName == "SummaryLocation")
            {
                return GetChildByType<AttributesNode>() != null;
            }
            return true;
        }

        // The grid layout is returned alone when there is no filters child, when it is empty, or
        // when its filters are not in FixedPosition mode. Otherwise both are wrapped in a
        // one-column table named after the GridFilter control, with the filters in the first row
        // and the grid in the second.
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            if (filtersNode == null
                || Jalnora.Common.Collections.Enumerable.IsEmpty<BaseDesignerNode>((IEnumerable<BaseDesignerNode>)filtersNode.Children)
                || filtersNode.VisualizationMode != VisualizationModeEnum.FixedPosition)
            {
                return GetGridLayout(s, layoutRoot);
            }
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter"), null, null));
            stringBuilder.Append(SDLayoutHelper.BeginTableRow());
            stringBuilder.Append(SDLayoutHelper.BeginTableCell());
            stringBuilder.Append(filtersNode.GetLayout(s, layoutRoot));
            stringBuilder.Append(SDLayoutHelper.EndTableCell());
            stringBuilder.Append(SDLayoutHelper.EndTableRow());
            stringBuilder.Append(SDLayoutHelper.BeginTableRow());
            stringBuilder.Append(SDLayoutHelper.BeginTableCell());
            stringBuilder.Append(GetGridLayout(s, layoutRoot));
            stringBuilder.Append(SDLayoutHelper.EndTableCell());
            stringBuilder.Append(SDLayoutHelper.EndTableRow());
            stringBuilder.Append(SDLayoutHelper.EndTable());
            return stringBuilder.ToString();
        }

        // Emits a high-priority action bar item bound to the filters node's ShowFilters control
        // and event, using the image set in the panel designer settings. A FiltersNode child is
        // expected here because its control and event names are read directly.
        internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
        {
            SDPanelDesignerSettings settingsProperties = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
            FiltersNode childByType = GetChildByType<FiltersNode>();
            return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High)
                + SDLayoutHelper.Action(childByType.GetControlNameFromId("ShowFilters"), childByType.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true, settingsProperties.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null)
                + SDLayoutHelper.EndActionBarItem();
        }

        // Parses the content layout as an XML document and appends the AttributesNode layout to
        // the first grid element found anywhere in it. When an AttributesNode exists, the content
        // must be well-formed XML containing a grid element. Without one, the text is returned
        // unparsed.
        private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            string text = GetGridContentLayout(s, layoutRoot);
            AttributesNode childByType = GetChildByType<AttributesNode>();
            if (childByType == null)
            {
                return text;
            }
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.InnerXml = text;
            XmlNode xmlNode = xmlDocument.SelectSingleNode("//grid");
            string xml = childByType.GetLayout(s, layoutRoot);
            // Appending to InnerXml re-parses the element's whole content, so the attributes
            // layout must itself be a well-formed fragment.
            xmlNode.InnerXml += xml;
            return xmlDocument.InnerXml;
        }

        // Returns an empty body for the SubLoadRowVars method declared on the class.
        [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            return string.Empty;
        }

        // Dispatches on GridType to one generator per grid kind; any other enum value yields null.
        [BaseDesignerNodeMethodImplementer("Load")]
        public string GenerateLoadMethod()
        {
            switch (GridType)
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

        // Builds a loop over the data provider's output and counts rows in LoadCount so the form's
        // start and count variables can page the result. Each row sets LoadRow to True,
        // initializes grid variables, appends type-specific load code and runs the SubLoadRowVars
        // event, where LoadRow can be set to False to skip the row. Throws
        // SDPanelDesignerException when the DataProvider reference does not resolve to a data
        // provider.
        private string GenerateLoadMethodDataProviderGrid()
        {
            AttributesNode childByType = GetChildByType<AttributesNode>();
            SDForm sDForm = FormDesignerPart.RootElement as SDForm;
            Jalnora.Genexus.Common.Objects.DataProvider dataProvider = DataProvider.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
            if (dataProvider == null)
            {
                throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
            }
            StringBuilder stringBuilder = new StringBuilder();
            // LoadCount restarts at zero on each load, so row positions are counted from the first
            // item returned.
            stringBuilder.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
            // On the first page only (start = 0) a summary row is loaded first with the
            // GridSummary item layout, and it takes LoadCount slot 1. With start = 0 and count =
            // 5, data rows then count from 2, so four of them fit on the page.
            if (childByType != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                stringBuilder.AppendLine(string.Format("If &{0} = 0", sDForm.GetVariableNameFromId("start")));
                stringBuilder.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                stringBuilder.AppendLine("Load");
                stringBuilder.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
                stringBuilder.AppendLine("EndIf");
            }
            // The loop variable is the DataProviderSdtItem variable, and the call arguments come
            // from GenerateParameterOrdering.
            stringBuilder.AppendLine(string.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"), dataProvider.Name, GenerateParameterOrdering(dataProvider)));
            stringBuilder.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
            stringBuilder.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
            AppendInitializeInGridItemsCode(stringBuilder);
            AppendSpecificLoadCode(stringBuilder);
            UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("LoadRowVars");
            stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
            stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
            stringBuilder.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
            // Without paging parameters, paging happens here: a row loads only if its LoadCount
            // lies in start + 1 through start + count, or if count is 0, meaning no limit. With
            // start = 10 and count = 5, the rows counted 11 to 15 load. A skipped row has its
            // count undone, so it takes no position.
            if (!ParametersHelper.ContainsPagingParameters(dataProvider))
            {
                stringBuilder.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
                stringBuilder.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sDForm.GetVariableNameFromId("start"), sDForm.GetVariableNameFromId("count")));
                stringBuilder.AppendLine("Load");
                stringBuilder.AppendLine("EndIf");
                stringBuilder.AppendLine(@"Else");
                stringBuilder.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
                stringBuilder.AppendLine("EndIf");
            }
            else
            {
                // With paging parameters, the provider already receives start and count, so every
                // returned row is loaded without a range check.
                stringBuilder.AppendLine("Load");
            }
            stringBuilder.AppendLine("EndFor");
            // The bottom summary is added only when fewer rows than the page end were counted, which
            // is read as the last page having been reached.
            if (childByType != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // With provider paging, LoadCount holds only this page's rows and is compared with
                // count alone: count = 5 with 3 rows gives 3 < 5. Without it, LoadCount counts
                // from the first item, so start is added: start = 10, count = 5 and 13 rows
                // counted gives 13 < 15.
                stringBuilder.AppendLine(ParametersHelper.ContainsPagingParameters(dataProvider)
                    ? string.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), sDForm.GetVariableNameFromId("count"))
                    : string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), sDForm.GetVariableNameFromId("count"), sDForm.GetVariableNameFromId("start")));
                stringBuilder.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                stringBuilder.AppendLine("Load");
                stringBuilder.AppendLine("EndIf");
            }
            return stringBuilder.ToString();
        }

        // Appends each grid variable's initialization text for the current grid type, in
        // GridVariables order.
        private void AppendInitializeInGridItemsCode(StringBuilder sb)
        {
            GridType_Enum gridType = GridType;
            foreach (IGridVariableNode gridVariable in GridVariables)
            {
                sb.Append(gridVariable.InitializeGridVariable(gridType, this));
            }
        }

        // Builds the comma-separated argument list for the provider's first signature, leaving out
        // ReturnValue. Parameters named orderby, count or skip, in any case, map to the form's
        // OrderBy, count and start variables. Any other parameter is matched, ignoring case, to a
        // FilterNode whose internal name equals the parameter name or its candidate name, and that
        // filter's load-event variable is passed.
        private string GenerateParameterOrdering(Jalnora.Genexus.Common.Objects.DataProvider dataprovider)
        {
            SDForm sDForm = (SDForm)FormDesignerPart.RootElement;
            // A provider with no signature gets an empty argument list.
            Signature signature = dataprovider.GetSignatures().FirstOrDefault();
            if (signature == null)
            {
                return string.Empty;
            }
            // One slot per parameter apart from the return value, filled in signature order.
            string[] strs = new string[signature.ParametersCount - 1];
            int num = 0;
            foreach (Parameter current in signature.Parameters.Where((Parameter p) => p.Name != "ReturnValue"))
            {
                // A parameter whose Object is null is passed over and does not advance num.
                if (current.Object == null)
                {
                    continue;
                }
                string text = current.Name.ToLowerInvariant();
                if (text == "orderby")
                {
                    strs[num] = "&" + sDForm.GetVariableNameFromId("OrderBy");
                }
                else if (text == "count")
                {
                    strs[num] = "&" + sDForm.GetVariableNameFromId("count");
                }
                else if (text == "skip")
                {
                    strs[num] = "&" + sDForm.GetVariableNameFromId("start");
                }
                else
                {
                    FiltersNode childByType = GetChildByType<FiltersNode>();
                    if (childByType != null)
                    {
                        bool flag = false;
                        string candidateParameterName = ParametersHelper.CandidateParameterName(current);
                        foreach (FilterNode filterNode in childByType.GetChildrenByType<FilterNode>())
                        {
                            if (filterNode.InternalName.Equals(candidateParameterName, StringComparison.InvariantCultureIgnoreCase)
                                || filterNode.InternalName.Equals(current.Name, StringComparison.InvariantCultureIgnoreCase))
                            {
                                strs[num] = "&" + filterNode.GetVariableNameForLoadEvent();
                                flag = true;
                                break;
                            }
                        }
                        // A parameter with no matching filter stops generation with
                        // SDPanelDesignerException naming that parameter.
                        if (!flag)
                        {
                            throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, current.Name));
                        }
                    }
                }
                num++;
            }
            return string.Join(",", strs);
        }

        // SDT grids emit only the type-specific load code, an empty LoadRowVars user section and
        // the SubLoadRowVars call, with no loop or row counting.
        private string GenerateLoadMethodSDTGrid()
        {
            StringBuilder stringBuilder = new StringBuilder();
            AppendSpecificLoadCode(stringBuilder);
            UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("LoadRowVars");
            stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
            stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
            stringBuilder.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
            return stringBuilder.ToString();
        }

        // Emits a block comment describing the search and paging variables available to
        // hand-written code, followed by the usual empty user section and SubLoadRowVars call.
        private string GenerateLoadMethodNoBaseTable()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("/* Usage tips:");
            stringBuilder.AppendLine("&SearchText: Contains the text placed in the search field");
            stringBuilder.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
            stringBuilder.AppendLine("&start: Contains the index of the first record that should be loaded");
            stringBuilder.AppendLine("&count: Contains the amount of records that should be loaded");
            stringBuilder.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
            stringBuilder.AppendLine("*/");
            UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("LoadRowVars");
            stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
            stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
            stringBuilder.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
            return stringBuilder.ToString();
        }

        // Lazy sequence of where-clause texts in a fixed order. It yields the non-empty conditions
        // of each FilterNode child first, then the Conditions text, then the AdvancedConditions
        // code; the last two are split on ';' into one entry per piece. Conditions data 'A > 1;B =
        // 2' gives two entries.
        private IEnumerable<string> GetGridConditions()
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            if (filtersNode != null && !Jalnora.Common.Collections.Enumerable.IsEmpty<BaseDesignerNode>((IEnumerable<BaseDesignerNode>)filtersNode.Children))
            {
                foreach (string condition in filtersNode.GetChildrenByType<FilterNode>().Select((FilterNode f) => f.Condition.Data).Where((string c) => !string.IsNullOrEmpty(c)))
                {
                    yield return condition;
                }
            }
            if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
            {
                foreach (string condition in Conditions.Data.Split(';'))
                {
                    yield return condition;
                }
            }
            if (AdvancedConditions != null && !string.IsNullOrEmpty(AdvancedConditions.StrCode))
            {
                foreach (string condition in AdvancedConditions.StrCode.Split(';'))
                {
                    yield return condition;
                }
            }
        }

        // Generates a for-each over the BaseTrn transaction, or an unqualified for-each when none
        // is set. It writes one where line per grid condition and an optional defined-by clause.
        // Counting, the first-page summary, the LoadRow skip and the range check work as in the
        // data-provider generator without paging parameters. The addition is that the loop exits
        // once LoadCount passes start + count.
        private string GenerateLoadMethodInferredForeach()
        {
            SDForm sDForm = FormDesignerPart.RootElement as SDForm;
            AttributesNode childByType = GetChildByType<AttributesNode>();
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
            if (childByType != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                stringBuilder.AppendLine(string.Format("If &{0} = 0", sDForm.GetVariableNameFromId("start")));
                stringBuilder.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                stringBuilder.AppendLine("Load");
                stringBuilder.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
                stringBuilder.AppendLine("EndIf");
            }
            if (BaseTrn != null)
            {
                stringBuilder.AppendLine(string.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model)));
            }
            else
            {
                stringBuilder.AppendLine("\r\nFor each");
            }
            foreach (string current in GetGridConditions())
            {
                stringBuilder.AppendLine(string.Format("where {0}", current));
            }
            if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
            {
                // The defined-by clause is written on its own line.
                stringBuilder.AppendFormat("\r\n\t\tdefined by {0}\r\n", DefinedBy.Data);
            }
            stringBuilder.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
            stringBuilder.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
            AppendInitializeInGridItemsCode(stringBuilder);
            AppendSpecificLoadCode(stringBuilder);
            UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("LoadRowVars");
            stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
            stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
            stringBuilder.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
            stringBuilder.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
            stringBuilder.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sDForm.GetVariableNameFromId("start"), sDForm.GetVariableNameFromId("count")));
            stringBuilder.AppendLine("Load");
            stringBuilder.AppendLine("Else");
            // With start = 10 and count = 5, the row counted 16 triggers Exit instead of reading
            // the remaining rows. Rows before the page, counted 1 to 10, are only counted and not
            // loaded. When count = 0 the outer condition loads every row, so this check is never
            // reached.
            stringBuilder.AppendLine(string.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), sDForm.GetVariableNameFromId("start"), sDForm.GetVariableNameFromId("count")));
            stringBuilder.AppendLine("Exit");
            stringBuilder.AppendLine("EndIf");
            stringBuilder.AppendLine("EndIf");
            stringBuilder.AppendLine("Else");
            // A row with LoadRow set to False gives back its count, so it occupies no page
            // position.
            stringBuilder.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
            stringBuilder.AppendLine("EndIf");
            stringBuilder.AppendLine("EndFor");
            // Here LoadCount always counts from the first row, so the last-page test adds start:
            // start = 0, count = 5 and 3 rows gives 3 < 5, and the summary is appended. After a
            // full page with more rows behind it, the loop exits with LoadCount at start + count +
            // 1, so no summary is added.
            if (childByType != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                stringBuilder.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), sDForm.GetVariableNameFromId("count"), sDForm.GetVariableNameFromId("start")));
                stringBuilder.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                stringBuilder.AppendLine("Load");
                stringBuilder.AppendLine("EndIf");
            }
            return stringBuilder.ToString();
        }

        // For base-table grids no loop is emitted here. Their conditions reach the grid through
        // GenerateGridConditionsPropertyValue in the grid data block instead.
        private string GenerateLoadMethodWithBaseTable()
        {
            StringBuilder stringBuilder = new StringBuilder();
            AppendSpecificLoadCode(stringBuilder);
            UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("LoadRowVars");
            stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
            stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
            stringBuilder.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
            return stringBuilder.ToString();
        }

        // ShouldGenerateDefaultAction returns true, so the body is always an empty DefaultAction
        // user section followed by a call to the UserDefaultAction event.
        [BaseDesignerNodeMethodImplementer("DefaultAction")]
        public string GenerateDefaultActionMethod()
        {
            if (ShouldGenerateDefaultAction())
            {
                StringBuilder stringBuilder = new StringBuilder();
                UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("DefaultAction");
                stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
                stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
                stringBuilder.AppendLine("Do " + GetEventNameFromId("UserDefaultAction"));
                return stringBuilder.ToString();
            }
            return null;
        }

        // Returns an empty body for the UserDefaultAction method.
        [BaseDesignerNodeMethodImplementer("UserDefaultAction")]
        public string GenerateDefaultActionUserMethod()
        {
            return string.Empty;
        }

        public bool ShouldGenerateDefaultAction()
        {
            return true;
        }

        // Returns null for every method, so this node supplies no parameter list.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // Derived on every read from the current properties and children, and the first match
        // wins. A GridSDT reference gives SDTGrid, then a DataProvider gives DataProviderGrid,
        // then any grid attribute gives WithBaseTable. With only variables, the type is
        // WithoutBaseTableForEachInfered if a variable is based on an attribute and loads from it;
        // otherwise it is WithoutBaseTable. Setting both GridSDT and DataProvider yields SDTGrid.
        public GridType_Enum GridType
        {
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
                if (!Jalnora.Common.Collections.Enumerable.IsEmpty<IGridAttributeNode>(GridAttributes))
                {
                    return GridType_Enum.WithBaseTable;
                }
                if (Jalnora.Common.Collections.Enumerable.IsEmpty<IGridVariableNode>(GridVariables))
                {
                    return GridType_Enum.WithoutBaseTable;
                }
                if (GridVariables.Any((IGridVariableNode varNode) => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
                {
                    return GridType_Enum.WithoutBaseTableForEachInfered;
                }
                return GridType_Enum.WithoutBaseTable;
            }
        }

        // Produces the conditions text for the grid data block, but only for base-table grids;
        // other grids get null. Each non-empty FilterNode condition is written on its own line
        // ending in ';', followed by the Conditions text as entered. AdvancedConditions is not
        // included. Filters 'A > 1' and 'B = 2' with Conditions 'C = 3' give the lines 'A > 1;',
        // 'B = 2;' and 'C = 3'.
        public string GenerateGridConditionsPropertyValue()
        {
            if (GridType != GridType_Enum.WithBaseTable)
            {
                return null;
            }
            StringBuilder stringBuilder = new StringBuilder();
            FiltersNode childByType = GetChildByType<FiltersNode>();
            if (childByType != null && childByType.GetChildrenByType<FilterNode>().Count() > 0)
            {
                foreach (FilterNode current in childByType.GetChildrenByType<FilterNode>())
                {
                    if (string.IsNullOrEmpty(current.Condition.Data))
                    {
                        continue;
                    }
                    stringBuilder.AppendLine(current.Condition.Data + ";");
                }
            }
            if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
            {
                stringBuilder.AppendLine(Conditions.Data);
            }
            return stringBuilder.ToString();
        }

        // Lazy iterator of the variables this node adds to the form, each paired with a
        // VariableDef id from the class attributes. Data-provider grids get an item variable typed
        // on the provider's output SDT: the whole SDT when the output is a collection, otherwise
        // the root's collection item level. Data-provider and inferred for-each grids also get the
        // LoadCount and LoadRow variables their Load code uses.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            Variable variable;
            // GridType is read once here because each read recomputes it from the node's state.
            GridType_Enum gridType = GridType;
            if (gridType == GridType_Enum.DataProviderGrid)
            {
                KBModel model = FormDesignerPart.Model;
                Jalnora.Genexus.Common.Objects.DataProvider dataProvider = (Jalnora.Genexus.Common.Objects.DataProvider)DataProvider.GetKBObject(model);
                SDT sDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
                bool outputCollection = dataProvider.GetPropertyValue<bool>("OutputCollection");
                variable = new Variable(varsPart);
                if (outputCollection)
                {
                    VariableDefinitionHelper.DefineVariableOnSDT(variable, sDT);
                }
                else
                {
                    VariableDefinitionHelper.DefineVariableOnSDTLevel(variable, sDT, sDT.SDTStructure.Root.CollectionItemName);
                }
                yield return new FormVariable(variable, "DataProviderSdtItem");
            }
            if (gridType == GridType_Enum.DataProviderGrid || gridType == GridType_Enum.WithoutBaseTableForEachInfered)
            {
                variable = new Variable(varsPart);
                variable.Type = eDBType.NUMERIC;
                yield return new FormVariable(variable, "LoadCount");
                variable = new Variable(varsPart);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "LoadRow");
            }
            // Only an SDT grid bound to the SDT root declares its own SDT variable; level grids
            // reach their data through GetMainSDT instead.
            if (GridDefinesSDT())
            {
                variable = new Variable(varsPart);
                SDT gridSdt = GridSDT.GetKBObject(FormDesignerPart.Model) as SDT;
                VariableDefinitionHelper.DefineVariableOnSDT(variable, gridSdt);
                yield return new FormVariable(variable, "SDTVariable");
            }
            // ItemSelected is added only when the layout contains a selection variable.
            if (this.ContainsSelectionVariableInLayout())
            {
                variable = new Variable(varsPart);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "ItemSelected");
            }
        }

        // SDT grids get no paging variables from this check.
        public bool RequiresPagingVariables()
        {
            GridType_Enum gridType = GridType;
            return gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.DataProviderGrid || gridType == GridType_Enum.WithoutBaseTableForEachInfered;
        }

        // True only for SearchBar filters that have at least one FilterNode child; those filters
        // fill the search section in AppendGridData.
        public bool RequiresSearchVariables()
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            if (filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.SearchBar)
            {
                return !Jalnora.Common.Collections.Enumerable.IsEmpty<FilterNode>(filtersNode.GetChildrenByType<FilterNode>());
            }
            return false;
        }

        // True when filters are shown on demand, however many filters exist.
        public bool RequiresSearchAction()
        {
            FiltersNode childByType = GetChildByType<FiltersNode>();
            return childByType != null && childByType.VisualizationMode == VisualizationModeEnum.OnDemand;
        }

        // Writes the grid data block named after the Grid control, carrying the base-table
        // conditions and Lapse. Orders come from the OrdersNode options in sequence, each listing
        // its attributes with their paired flags. The search section lists each FilterNode's
        // filter variable and name only in SearchBar mode with children, so other modes leave it
        // empty.
        internal void AppendGridData(StringBuilder sb)
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            OrdersNode childByType = GetChildByType<OrdersNode>();
            sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue(), Lapse));
            sb.Append(SDLayoutHelper.BeginGridDataOrders());
            if (childByType != null)
            {
                foreach (OrderOption orderOption in childByType.GecyviLorptions())
                {
                    sb.Append(SDLayoutHelper.BeginGridDataOrder(orderOption.Description));
                    foreach ((Jalnora.Genexus.Common.Objects.Attribute, bool) item2 in orderOption.Attributes)
                    {
                        sb.Append(SDLayoutHelper.GridDataOrderAttribute(item2.Item1, item2.Item2));
                    }
                    sb.Append(SDLayoutHelper.EndGridDataOrder());
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataOrders());
            sb.Append(SDLayoutHelper.BeginGridDataSearch());
            if (filtersNode != null
                && !Jalnora.Common.Collections.Enumerable.IsEmpty<BaseDesignerNode>((IEnumerable<BaseDesignerNode>)filtersNode.Children)
                && filtersNode.VisualizationMode == VisualizationModeEnum.SearchBar)
            {
                foreach (FilterNode item in filtersNode.GetChildrenByType<FilterNode>())
                {
                    sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", item.GetVariableNameFromId("FilterVariable")), item.Name));
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataSearch());
            sb.Append(SDLayoutHelper.EndGridData());
        }

        // Returns the expression for the rows the grid iterates: '&' plus the main SDT variable,
        // followed by '.' and LevelGridSDT when a level is set.
        internal string GetSDTCollection()
        {
            if (!string.IsNullOrEmpty(LevelGridSDT))
            {
                return $"&{GetMainSDT()}.{LevelGridSDT}";
            }
            return $"&{GetMainSDT()}";
        }

        // Finds the variable that holds the main SDT. A grid that defines its own SDT uses its
        // SDTVariable. Otherwise the definer node from SDTHandlingHelper is asked: a grid definer
        // recurses through its own GetMainSDT, and an AttributesNode definer supplies its level
        // SDT. Any other definer raises SDPanelDesignerException naming this grid and its SDT
        // element.
        internal string GetMainSDT()
        {
            if (GridDefinesSDT())
            {
                return GridSDTVariableName();
            }
            BaseDesignerNode sDTDefinerNode = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
            if (!(sDTDefinerNode is BaseGridNode))
            {
                if (sDTDefinerNode is AttributesNode)
                {
                    return (sDTDefinerNode as AttributesNode).GetLevelSDT();
                }
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, LevelGridSDT)));
            }
            return (sDTDefinerNode as BaseGridNode).GetMainSDT();
        }

        // True only for SDT grids with no LevelGridSDT, which are the grids that own the SDT
        // variable.
        internal bool GridDefinesSDT()
        {
            if (GridType != GridType_Enum.SDTGrid)
            {
                return false;
            }
            if (string.IsNullOrEmpty(LevelGridSDT))
            {
                return true;
            }
            return false;
        }

        internal string GridSDTVariableName()
        {
            return string.Format("{0}", GetVariableNameFromId("SDTVariable"));
        }

        // Data-provider grids are checked against the provider's output. Any other grid passes
        // unless it has an OrdersNode child and is not a base-table grid; in that case one error
        // is added at this node and validation fails.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (GridType == GridType_Enum.DataProviderGrid)
            {
                return ValidateDataProviderGrid(output);
            }
            if (GridType == GridType_Enum.WithBaseTable || !HasChildNodeType(typeof(OrdersNode)))
            {
                return true;
            }
            output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error, new FormDesignerPosition(this)));
            return false;
        }

        // Checks each grid variable marked LoadFromDataProvider against the output SDT's leaf item
        // names. One error is added per mismatch rather than stopping at the first. List.Contains
        // compares the names case-sensitively.
        private bool ValidateDataProviderGrid(OutputMessages output)
        {
            bool result = true;
            List<string> validNamesFromDataProvider = GetValidNamesFromDataProvider();
            foreach (IGridVariableNode current in GridVariables)
            {
                if (!current.LoadFromDataProvider || validNamesFromDataProvider.Contains(current.InternalName))
                {
                    continue;
                }
                result = false;
                output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, current.InternalName, DataProvider.GetFullQualifiedName(FormDesignerPart.Model))));
            }
            return result;
        }

        // Collects the names of the leaf items that the output SDT root returns from GetItems, for
        // use by ValidateDataProviderGrid.
        private List<string> GetValidNamesFromDataProvider()
        {
            List<string> list = new List<string>();
            KBModel model = FormDesignerPart.Model;
            SDT outputSdt = DataProvider.GetKBObject(model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
            foreach (Jalnora.Genexus.Common.Parts.SDT.SDTItem current in outputSdt.SDTStructure.Root.GetItems<Jalnora.Genexus.Common.Parts.SDT.SDTItem>().Where((Jalnora.Genexus.Common.Parts.SDT.SDTItem i) => i.IsLeafItem))
            {
                list.Add(current.Name);
            }
            return list;
        }

        public override int GetHelpPageId()
        {
            return 20912;
        }
    }
}
