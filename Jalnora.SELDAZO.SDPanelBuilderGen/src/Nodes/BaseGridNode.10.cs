/*
 * Generates the layout markup, Load and default-action method code, form variables and validation
 * for a grid node on a panel form. The GridType property decides which of five Load generators
 * runs, which variables GetVariables declares and whether paging variables are needed. The order
 * of checks is SDT reference, then data provider, then grid attributes, then grid variables. The
 * ids in the class attributes (LoadCount, LoadRow, SDTVariable, GridSummary and the others) are
 * turned into concrete names through GetVariableNameFromId, GetControlNameFromId and
 * GetEventNameFromId. That keeps the generated code, the declared variables and the layout
 * controls in step with each other. Child FiltersNode, OrdersNode and AttributesNode nodes add
 * filter conditions, order options and a summary row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using System.ComponentModel;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using System.Xml;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Parts.SDT;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [VariableDef("ItemSelected", VariableVisibilityType_Enum.Event, "ItemSelected_{InternalName}", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Event, "{InternalName}_SDT", true)]
    [ControlDef("GridSummary", ControlType_Enum.Panel, ControlVisibilityType_Enum.Complete, "GridSummary_{InternalName}", false)]
    [MethodDefAttribute("SubLoadRowVars", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadRowVars{InternalName}'", false)]
    [MethodDefAttribute("UserDefaultAction", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_GridDefaultAction{InternalName}'", false)]
    [MethodDefAttribute("Load", MethodType_Enum.Procedure, MethodVisibilityType_Enum.None, "{InternalName}.Load", false)]
    [ControlDef("GridFilter", ControlType_Enum.Panel, ControlVisibilityType_Enum.Complete, "GridFilter_{InternalName}", false)]
    [ControlDef("Grid", ControlType_Enum.Panel, ControlVisibilityType_Enum.Complete, "{InternalName}", false)]
    [MethodDefAttribute("DefaultAction", MethodType_Enum.Procedure, MethodVisibilityType_Enum.None, "'E_GridDefaultAction{InternalName}'", false)]
    [VariableDef("LoadRow", VariableVisibilityType_Enum.Event, "LoadRow_{InternalName}", true)]
    [VariableDef("LoadCount", VariableVisibilityType_Enum.Event, "LoadCount_{InternalName}", true)]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Event, "DP_SDT_ITEM_{InternalName}", true)]
    public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
    {
        // Falls back to the base caption while InternalName is null or empty, so an unnamed grid
        // still shows a caption.
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.InternalName))
                {
                    return base.InternalCaption;
                }
                return this.InternalName;
            }
        }

        // Lazily yields one layout-change command each time the sequence is enumerated.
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
                return this.GetPropertyValue<string>("Page");
            }
            set
            {
                this.SetPropertyValue("Page", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("")]
        public ConditionType Conditions
        {
            get
            {
                return GetPropertyValue<ConditionType>("Conditions");
            }
            set
            {
                this.SetPropertyValue("Conditions", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("")]
        public Code AdvancedConditions
        {
            get
            {
                return GetPropertyValue<Code>("AdvancedConditions");
            }
            set
            {
                this.SetPropertyValue("AdvancedConditions", value);
            }
        }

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
                this.SetPropertyValue("DefinedBy", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue("100%")]
        public string ScrollHeight
        {
            get
            {
                return this.GetPropertyValue<string>("ScrollHeight");
            }
            set
            {
                this.SetPropertyValue("ScrollHeight", value);
            }
        }

        #region Data Source

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [Category("Data Source")]
        public KBObjectReference DataProvider
        {
            get
            {
                return this.GetPropertyValue<KBObjectReference>("DataProvider");
            }
            set
            {
                this.SetPropertyValue("DataProvider", value);
            }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Transaction))]
        [Category("Data Source")]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        public KBObjectReference BaseTrn
        {
            get
            {
                return this.GetPropertyValue<KBObjectReference>("BaseTrn");
            }
            set
            {
                this.SetPropertyValue("BaseTrn", value);
            }
        }
        #endregion

        #region SDT

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        [Category("SDT")]
        public KBObjectReference GridSDT
        {
            get
            {
                return this.GetPropertyValue<KBObjectReference>("GridSDT");
            }
            set
            {
                this.SetPropertyValue("GridSDT", value);
            }
        }

        // Resolves GridSDT against the form's model; it yields null when no SDT is referenced or
        // when the resolved object is not an SDT.
        public SDT BasedOnSdtObject
        {
            get { return this.GridSDT?.GetKBObject(this.FormDesignerPart.Model) as SDT; }
        }
		
        [NodePropertyDefinition]
        [Category("SDT")]
        public string LevelGridSDT
        {
            get
            {
                return this.GetPropertyValue<string>("LevelGridSDT");
            }
            set
            {
                this.SetPropertyValue("LevelGridSDT", value);
            }
        }
        #endregion

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Grid Summary")]
        public SummaryLocation_Enum SummaryLocation
        {
            get
            {
                return this.GetPropertyValue<SummaryLocation_Enum>("SummaryLocation");
            }
            set
            {
                this.SetPropertyValue("SummaryLocation", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Refresh timeout")]
        public int Lapse
        {
            get
            {
                return this.GetPropertyValue<int>("Lapse");
            }
            set
            {
                this.SetPropertyValue("Lapse", value);
            }
        }

        // Hides SummaryLocation unless the grid has an AttributesNode child, because without that
        // child there is no summary row to place.
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            if (propertyName == "SummaryLocation")
            {
                return this.GetChildByType<AttributesNode>() != null;
            }
            // BaseTrn stays hidden when a data provider supplies the rows, and it is shown only
            // when the grid has attributes.
            if (propertyName == "BaseTrn")
            {
                if (this.DataProvider != null)
                    return false;

                return !this.GridAttributes.IsEmpty();
            }

            return true;
        }

        // When filters are shown in a fixed position and at least one filter child exists, the
        // grid is wrapped in a one-column, two-row table with the filters above the grid. In every
        // other case the bare grid layout is returned.
        public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            FiltersNode filters = this.GetChildByType<FiltersNode>();
            if (filters != null && !filters.Children.IsEmpty() && filters.VisualizationMode == VisualizationModeEnum.FixedPosition)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridFilter"), null, null));
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(filters.GetLayout(s, layoutRoot));
                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(this.GetGridLayout(s, layoutRoot));
                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());
                sb.Append(SDLayoutHelper.EndTable());
                return sb.ToString();
            }

            return this.GetGridLayout(s, layoutRoot);
        }

        // Builds a single high-priority action-bar item bound to the filters node's ShowFilters
        // control and event, using the image set in the panel designer settings.
        internal string GetSearchButtonLayout(System.Xml.XmlNode layoutRoot, LayoutSize s)
        {
            SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            var filters = base.GetChildByType<Nodes.FiltersNode>();

            return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
                SDLayoutHelper.Action(filters.GetControlNameFromId("ShowFilters"), filters.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null) +
                SDLayoutHelper.EndActionBarItem();
        }

        // Appends the AttributesNode's summary layout inside the grid element of the content
        // layout, so the summary becomes part of the grid markup.
        private string GetGridLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            string gridLayout = this.GetGridContentLayout(s, layoutRoot);

            AttributesNode attNode = this.GetChildByType<AttributesNode>();
            if (attNode != null)
            {
                XmlDocument document = new XmlDocument();
                // Parsing the content layout relies on it being one well-formed XML document that
                // contains a grid element, which SelectSingleNode then finds.
                document.InnerXml = gridLayout;

                XmlNode gridNode = document.SelectSingleNode("//grid");
                string sumLayout = attNode.GetLayout(s, layoutRoot);

                // Appending the summary after the existing inner XML keeps the grid's own content
                // first. The summary follows as the last child of the grid element.
                gridNode.InnerXml = gridNode.InnerXml + sumLayout;

                return document.InnerXml;
            }
            return gridLayout;
        }

        [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            return string.Empty;
        }

        [BaseDesignerNodeMethodImplementer("Load")]
        public string GenerateLoadMethod()
        {
            // Chooses the Load body from GridType; a value outside the five handled cases produces
            // null.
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

        // Emits a For loop over the data provider's Udp output that counts rows in LoadCount. It
        // lets user code clear LoadRow to skip a row and loads only rows inside the requested
        // page. An optional summary row is loaded before or after the loop, depending on
        // SummaryLocation.
        private string GenerateLoadMethodDataProviderGrid()
        {
            StringBuilder sb = new StringBuilder();

            AttributesNode attNode = this.GetChildByType<AttributesNode>();

            SDForm sdForm = FormDesignerPart.RootElement as SDForm;

            DataProvider dataprovider = DataProvider?.GetKBObject(FormDesignerPart.Model) as DataProvider;
            // A missing or unresolvable DataProvider reference stops generation with a designer
            // exception, because no loop can be emitted without it.
            if (dataprovider == null)
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDDataProviderMustBeSpecified);

            sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

            // The top summary is loaded only when the start variable is 0, that is on the first
            // page, and it takes up one LoadCount slot. With start 0 and count 5, the summary is
            // slot 1 and data rows fill slots 2 to 5.
            if (attNode != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                sb.AppendLine(string.Format("If &{0} = 0", sdForm.GetVariableNameFromId("start")));
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }

            // The Udp argument list comes from GenerateParameterOrdering, so it follows the order
            // of the data provider's first signature.
            sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"), dataprovider.Name, GenerateParameterOrdering(dataprovider)));
            sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
            // LoadRow is reset to True for every item, so user code in the LoadRowVars subroutine
            // can set it False to drop only the current row.
            sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

            // Variable initialization and the subclass-specific load code run before the user
            // section and the SubLoadRowVars call, so user code sees the row values already
            // assigned.
            AppendInitializeInGridItemsCode(sb);

            this.AppendSpecificLoadCode(sb);

            // Emits an empty user section named LoadRowVars between the helper's start and end
            // markers, then calls the SubLoadRowVars subroutine.
            var helper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            // Paging is done in the generated code only when the data provider has no paging
            // parameters of its own. When it has them, the provider pages its result and every
            // returned item is loaded.
            if (!ParametersHelper.ContainsPagingParameters(dataprovider))
            {
                sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
                // With start 10 and count 5, rows with LoadCount 11 to 15 are loaded. A count of 0
                // loads every row.
                sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", 
                    GetVariableNameFromId("LoadCount"), 
                    sdForm.GetVariableNameFromId("start"),
                    sdForm.GetVariableNameFromId("count")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
                // A row skipped through LoadRow gives its slot back, so skipped rows do not take
                // up space in the requested page.
                sb.AppendLine("Else");
                sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }
            else
            {
                sb.AppendLine("Load");
            }

            sb.AppendLine("EndFor");

            // The bottom summary is loaded only when LoadCount ends below count, that is when
            // fewer rows were counted than the page size.
            if (attNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                sb.AppendLine(string.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("count")));
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
            }

            return sb.ToString();
        }

        // GridType is read once and passed to each grid variable, so every variable writes its own
        // initialization for the same grid kind.
        private void AppendInitializeInGridItemsCode(StringBuilder sb)
        {
            GridType_Enum gridType = this.GridType;
            foreach (IGridVariableNode varNode in this.GridVariables)
            {
                sb.Append(varNode.InitializeGridVariable(gridType, this));
            }
        }

        // Builds a comma-separated argument list in the order of the data provider's first
        // signature, leaving out the parameter named ReturnValue. OrderBy, Count and Skip, matched
        // without regard to case, map to the form's OrderBy, count and start variables. Every
        // other parameter maps to the load-event variable of the filter whose InternalName matches
        // it.
        private string GenerateParameterOrdering(DataProvider dataprovider)
        {
            SDForm sdForm = (SDForm)this.FormDesignerPart.RootElement;

            // A data provider with no signatures gets an empty argument list.
            Signature defaultSignature = dataprovider.GetSignatures().FirstOrDefault();
            if (defaultSignature == null)
                return string.Empty;

            // The array has one slot fewer than the signature's parameter count, which leaves room
            // for every parameter except ReturnValue.
            string[] parameterNames = new string[defaultSignature.ParametersCount - 1];
            int parameterIndex = 0;
            foreach (Parameter parameter in defaultSignature.Parameters.Where(p => p.Name != "ReturnValue"))
            {
                // A parameter whose Object is null gets no value. Its slot stays null, which
                // string.Join writes as an empty entry, and the index still advances.
                if (parameter.Object != null)
                {
                    string paramName = parameter.Name.ToLowerInvariant();
                    // Lowercasing the name lets OrderBy, ORDERBY and orderby all match the same
                    // case.
                    switch (paramName)
                    {
                        case "orderby":
                            parameterNames[parameterIndex] = "&" + (this.FormDesignerPart.RootElement as SDForm).GetVariableNameFromId("OrderBy");
                            break;
                        case "count":
                            parameterNames[parameterIndex] = "&" + sdForm.GetVariableNameFromId("count");
                            break;
                        case "skip":
                            parameterNames[parameterIndex] = "&" + sdForm.GetVariableNameFromId("start");
                            break;
                        default:
                            // Look up if this parameter name is in the filter values
                            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
                            // A filter matches when its InternalName equals, ignoring case, either
                            // the parameter name or the candidate name from ParametersHelper. The
                            // first match wins.
                            if (filtersNode != null)
                            {
                                bool filterFound = false;
                                string constantParameterName = ParametersHelper.CandidateParameterName(parameter);
                                foreach (FilterNode filterNode in filtersNode.GetChildrenByType<FilterNode>())
                                {
                                    if (filterNode.InternalName.Equals(parameter.Name, StringComparison.InvariantCultureIgnoreCase) || filterNode.InternalName.Equals(constantParameterName, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        parameterNames[parameterIndex] = "&" + filterNode.GetVariableNameForLoadEvent();
                                        filterFound = true;
                                        break;
                                    }
                                }

                                // When a filters node exists and no filter matches the parameter,
                                // generation stops with an error that names the parameter.
                                if (!filterFound)
                                    throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ParameterValueNotFoundForParameter, parameter.Name));
                            }

                            break;
                    }

                }
                // The index moves forward for every parameter, including ones left without a
                // value, so each value stays in the same position as its signature parameter.
                parameterIndex++;
            }
            // For example, parameters OrderBy, Skip and Count give "&<OrderBy var>,&<start
            // var>,&<count var>", using the form's variable names.
            return string.Join(",", parameterNames);
        }

        // An SDT grid needs only the specific load code, an empty user section and the
        // SubLoadRowVars call.
        private string GenerateLoadMethodSDTGrid()
        {
            StringBuilder sb = new StringBuilder();

            this.AppendSpecificLoadCode(sb);

            var helper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            return sb.ToString();
        }

        // A grid without a base table gets no loading logic. It gets only a comment block in the
        // generated code that lists the paging and search variables, followed by the user section
        // and the SubLoadRowVars call.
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

            var helper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            return sb.ToString();
        }

        /// <summary>
        /// Used in the foreach inferred case.
        /// Returns a list of conditions, contained at:
        /// - the Filters,
        /// - the Conditions property,
        /// - the Advanced Conditions property.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<string> GetGridConditions()
        {
            FiltersNode filters = this.GetChildByType<FiltersNode>();
            if (filters != null && !filters.Children.IsEmpty())
            {
                foreach (string condition in filters.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
                {
                    yield return condition;
                }
            }

            // The Conditions data is split on semicolons, so "A > 1;B < 2" produces two separate
            // where clauses.
            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
            {
                foreach (string condition in this.Conditions.Data.Split(';'))
                {
                    yield return condition;
                }
            }

            // AdvancedConditions is split in the same way, but it is used only by the inferred For
            // each loop, not by GenerateGridConditionsPropertyValue.
            if (this.AdvancedConditions != null && !string.IsNullOrEmpty(this.AdvancedConditions.StrCode))
            {
                foreach (string condition in this.AdvancedConditions.StrCode.Split(';'))
                {
                    yield return condition;
                }
            }
        }

        // Builds an explicit For each over the attributes that grid variables load from. It adds
        // where clauses from the filters and both condition properties, and an optional defined-by
        // clause. Paging is done by LoadCount, with the same start, count and LoadRow rules as the
        // data-provider loop.
        private string GenerateLoadMethodInferredForeach()
        {
            SDForm sdForm = this.FormDesignerPart.RootElement as SDForm;

            AttributesNode attNode = this.GetChildByType<AttributesNode>();

            StringBuilder sb = new StringBuilder();

            sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
            // As in the data-provider loop, the top summary appears only on the first page and
            // takes up the first LoadCount slot.
            if (attNode != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                sb.AppendLine(string.Format("If &{0} = 0", sdForm.GetVariableNameFromId("start")));
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }

            // With BaseTrn set, the For each names the transaction's full name. Without it, the
            // base table is left for the For each to infer from the attributes used.
            if (this.BaseTrn != null)
            {
                sb.AppendLine(string.Format("\r\nFor each {0}", this.BaseTrn.GetFullQualifiedName(FormDesignerPart.Model)));
            }
            else
            {
                sb.AppendLine("\r\nFor each");
            }

            // Each condition gets its own where line. The conditions come from the filters first,
            // then Conditions, then AdvancedConditions.
            foreach (string condition in this.GetGridConditions())
            {
                sb.AppendLine("where " + condition);
            }

            if (this.DefinedBy != null && !string.IsNullOrEmpty(this.DefinedBy.Data))
            {
                // The defined-by clause ends its own line, so the LoadCount line that follows
                // starts on a new generated line.
                sb.AppendLine(string.Format("\r\n\t\tdefined by {0}", this.DefinedBy.Data));
            }

            // Counting starts only after the where clauses, so only rows that pass the conditions
            // take up paging slots.
            sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
            sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

            AppendInitializeInGridItemsCode(sb);

            this.AppendSpecificLoadCode(sb);

            var helper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            // With start 10 and count 5, rows counted 11 to 15 are loaded. The first row counted
            // 16 runs Exit and ends the For each early, so no later rows are read.
            sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
            sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0",
                GetVariableNameFromId("LoadCount"),
                sdForm.GetVariableNameFromId("start"),
                sdForm.GetVariableNameFromId("count")));
            sb.AppendLine("Load");
            sb.AppendLine("Else");
            sb.AppendLine(string.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("start"), sdForm.GetVariableNameFromId("count")));
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            // A row dropped through LoadRow does not count, so it does not push later rows out of
            // the page.
            sb.AppendLine("Else");
            sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
            sb.AppendLine("EndIf");

            sb.AppendLine("EndFor");

            // Unlike the data-provider loop, this check compares LoadCount with start plus count.
            // With start 0 and count 10, the summary is added only when fewer than 10 slots were
            // used.
            if (attNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("count"), sdForm.GetVariableNameFromId("start")));
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
            }

            return sb.ToString();
        }

        // A grid with a base table needs only the specific load code, an empty user section and
        // the SubLoadRowVars call, because its rows come from the grid's base table and
        // conditions.
        private string GenerateLoadMethodWithBaseTable()
        {
            StringBuilder sb = new StringBuilder();

            this.AppendSpecificLoadCode(sb);

            var helper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());

            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            return sb.ToString();
        }

        public bool ShouldGenerateDefaultAction()
        {
            return true;
        }

        [BaseDesignerNodeMethodImplementer("UserDefaultAction")]
        public string GenerateDefaultActionUserMethod()
        {
            return string.Empty;
        }

        [BaseDesignerNodeMethodImplementer("DefaultAction")]
        public string GenerateDefaultActionMethod()
        {
            // ShouldGenerateDefaultAction returns true, so this emits an empty DefaultAction user
            // section followed by a call to the UserDefaultAction subroutine.
            if (this.ShouldGenerateDefaultAction())
            {
                StringBuilder sb = new StringBuilder();

                var helper = new UserMethodGeneratorHelper("DefaultAction");
                sb.AppendLine(helper.GetUserSectionStart());
                sb.AppendLine(helper.GetUserSectionEnd());
                sb.AppendLine("Do " + this.GetEventNameFromId("UserDefaultAction"));

                return sb.ToString();
            }
            else
            {
                return null;
            }

        }

        // No generated method gets extra parameters, and user-written parameters are not kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }


        // The checks run in order of precedence. For example, a grid with both GridSDT and
        // DataProvider set is an SDTGrid, and a grid with no attributes and no variables is
        // WithoutBaseTable.
        public GridType_Enum GridType
        {
            get
            {
                if (GridSDT != null)
                {
                    return GridType_Enum.SDTGrid;
                }
                else if (DataProvider != null)
                {
                    return GridType_Enum.DataProviderGrid;
                }
                else if (!GridAttributes.IsEmpty())
                {
                    return GridType_Enum.WithBaseTable;
                }
                else if (GridVariables.IsEmpty())
                {
                    return GridType_Enum.WithoutBaseTable;
                }
                else
                {
                    // A grid with variables and no attributes gets an inferred For each only when
                    // at least one variable is based on an attribute and is set to load from it.
                    if (this.GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
                        return GridType_Enum.WithoutBaseTableForEachInfered;
                    else
                        return GridType_Enum.WithoutBaseTable;
                }
            }
        }

        /// <summary>
        /// What value should the Grid's "Conditions" property receive?
        /// Only grids with a base table get a value, built from:
        /// - The Filters.
        /// - Grid's Conditions property.
        /// </summary>
        /// <returns></returns>
        public string GenerateGridConditionsPropertyValue()
        {
            // Only grids with a base table get a Conditions value; every other grid type gets
            // null.
            if (this.GridType != GridType_Enum.WithBaseTable)
                return null;

            StringBuilder sb = new StringBuilder();

            FiltersNode filters = this.GetChildByType<FiltersNode>();
            // Each non-empty filter condition gets its own line ending in a semicolon. The
            // Conditions data is then appended as written. For example, filters "A>1" and "B<2"
            // with Conditions "C=3" give three lines: "A>1;", "B<2;" and "C=3".
            if (filters != null && filters.GetChildrenByType<FilterNode>().Any())
            {
                foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
                {
                    if (!string.IsNullOrEmpty(filter.Condition.Data))
                        sb.AppendLine(filter.Condition.Data + ";");
                }
            }

            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
            {
                sb.AppendLine(this.Conditions.Data);
            }

            return sb.ToString();
        }

        // Lazily yields the form variables this grid needs. The ids passed to FormVariable match
        // the VariableDef attributes on the class, which give each variable its name.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            GridType_Enum gridType = this.GridType;

            // The item variable follows the data provider's output. If OutputCollection is set, it
            // is defined on the whole output SDT. Otherwise it is defined on the SDT level named
            // by the root's CollectionItemName.
            if (gridType == GridType_Enum.DataProviderGrid)
            {
                KBModel model = this.FormDesignerPart.Model;
                DataProvider dataProvider = (DataProvider)this.DataProvider.GetKBObject(model);
                SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
                bool outputCollection = dataProvider.GetPropertyValue<bool>("OutputCollection");

                var variable = new Variable(varPart);
                if (outputCollection)
                {
                    VariableDefinitionHelper.DefineVariableOnSDT(variable, outputSDT);
                }
                else
                {
                    string itemName = outputSDT.SDTStructure.Root.CollectionItemName;
                    VariableDefinitionHelper.DefineVariableOnSDTLevel(variable, outputSDT, itemName);
                }
                yield return new FormVariable(variable, "DataProviderSdtItem");
            }

            // The LoadCount and LoadRow variables are declared for the only two grid types whose
            // generated Load code uses them: the inferred For each grid and the data-provider
            // grid.
            if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
            {
                var variable = new Variable(varPart);
                variable.Type = eDBType.INT;

                yield return new FormVariable(variable, "LoadCount");

                variable = new Variable(varPart);
                variable.Type = eDBType.Boolean;

                yield return new FormVariable(variable, "LoadRow");
            }

            // Only an SDT grid with no LevelGridSDT owns its SDT variable. Grids on a level get
            // their collection through GetMainSDT instead.
            if (this.GridDefinesSDT())
            {
                var variable = new Variable(varPart);
                var gridSDT = this.GridSDT.GetKBObject(FormDesignerPart.Model) as SDT;

                VariableDefinitionHelper.DefineVariableOnSDT(variable, gridSDT);
                yield return new FormVariable(variable, "SDTVariable");
            }

            // The selection flag is declared only when the grid layout contains the selection
            // variable.
            if (this.ContainsSelectionVariableInLayout())
            {
                var variable = new Variable(varPart);
                variable.Type = eDBType.Boolean;

                yield return new FormVariable(variable, "ItemSelected");
            }
        }

        // Paging variables are needed for the three grid types whose generated Load code reads
        // start and count. SDT grids and grids with a base table do not need them.
        public bool RequiresPagingVariables()
        {
            GridType_Enum gridType = this.GridType;

            if (gridType == GridType_Enum.WithoutBaseTable)
                return true;

            if (gridType == GridType_Enum.WithoutBaseTableForEachInfered)
                return true;

            return gridType == GridType_Enum.DataProviderGrid;
        }


        // Search variables need on-demand filters and at least one FilterNode child. An on-demand
        // filters node with no filters needs none.
        public bool RequiresSearchVariables()
        {
            var filters = this.GetChildByType<FiltersNode>();
            if (filters == null)
                return false;

            if (filters.VisualizationMode != VisualizationModeEnum.OnDemand)
                return false;

            return !filters.GetChildrenByType<FilterNode>().IsEmpty();
        }

        // The search action depends only on the on-demand mode, so it is required even when the
        // filters node has no FilterNode children.
        public bool RequiresSearchAction()
        {
            var filters = this.GetChildByType<FiltersNode>();
            return filters != null && filters.VisualizationMode == VisualizationModeEnum.OnDemand;
        }


        // Writes the grid-data block: the grid's Conditions value and Lapse, one order entry per
        // option from the OrdersNode with its attribute pairs, and one search attribute per
        // on-demand filter variable.
        internal void AppendGridData(StringBuilder sb)
        {
            FiltersNode filters = this.GetChildByType<FiltersNode>();
            OrdersNode orders = this.GetChildByType<OrdersNode>();

            // GenerateGridConditionsPropertyValue returns null for grids without a base table, so
            // only base-table grids pass conditions here.
            sb.Append(SDLayoutHelper.BeginGridData(this.GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue(), this.Lapse));

            // The orders and search sections are always opened and closed, even when they contain
            // no entries.
            sb.Append(SDLayoutHelper.BeginGridDataOrders());
            if (orders != null)
            {
                foreach (var option in orders.GecyviLorptions())
                {
                    sb.Append(SDLayoutHelper.BeginGridDataOrder(option.Description));
                    foreach (var att in option.Attributes)
                    {
                        sb.Append(SDLayoutHelper.GridDataOrderAttribute(att.Item1, att.Item2));
                    }
                    sb.Append(SDLayoutHelper.EndGridDataOrder());
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataOrders());

            sb.Append(SDLayoutHelper.BeginGridDataSearch());
            if (filters != null && !filters.Children.IsEmpty() && filters.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
                {
                    sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", filter.GetVariableNameFromId("FilterVariable")), filter.Name));
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataSearch());

            sb.Append(SDLayoutHelper.EndGridData());
        }

        // Prefixes the main SDT variable with an ampersand and adds the level when one is set. For
        // example, main "G_SDT" and level "Items" give "&G_SDT.Items".
        internal string GetSDTCollection()
        {
            string sdt = "&" + this.GetMainSDT();

            if (!string.IsNullOrEmpty(LevelGridSDT))
                return sdt + "." + LevelGridSDT;
            else
                return sdt;
        }

        // Finds the SDT variable that owns this grid's collection. A grid that defines its own SDT
        // uses its SDTVariable name. Otherwise the lookup goes to the node found by
        // SDTHandlingHelper, recursing through parent grids or asking an AttributesNode for its
        // level SDT.
        internal string GetMainSDT()
        {
            if (GridDefinesSDT())
            {
                return GridSDTVariableName();
            }

            BaseDesignerNode node = SDTHandlingHelper.GetSDTDefinerNode(this);

            if (node is BaseGridNode)
                return ((BaseGridNode)node).GetMainSDT();

            if (node is AttributesNode)
                return ((AttributesNode)node).GetLevelSDT();

            // When no owning grid or attributes node is found, generation stops with an error that
            // names the grid and its SDT element.
            throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName,
                BaseDesignerNode.GetBasedOnSdtElementName(this.BasedOnSdtObject, this.LevelGridSDT)));
        }

        // True only for an SDT grid with an empty LevelGridSDT, meaning the grid sits on the SDT
        // itself and not on one of its levels.
        internal bool GridDefinesSDT()
        {
            if (this.GridType != GridType_Enum.SDTGrid)
                return false;

            if (string.IsNullOrEmpty(LevelGridSDT))
                return true;

            return false;
        }

        internal string GridSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        // Data-provider grids are checked only for matching member names, and they return before
        // the orders check below runs.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (GridType == GridType_Enum.DataProviderGrid)
            {
                return ValidateDataProviderGrid(output);
            }

            // A grid without a base table that has an OrdersNode child gets a warning at the
            // grid's position, and validation fails.
            if (GridType != GridType_Enum.WithBaseTable && this.HasChildNodeType(typeof(OrdersNode)))
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Warning,
                    new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        // Checks every grid variable marked to load from the data provider and reports each one
        // that has no match, not only the first.
        private bool ValidateDataProviderGrid(OutputMessages output)
        {
            bool result = true;

            // The valid names are the leaf item names of the data provider's output SDT.
            List<string> _validNames = this.GetValidNamesFromDataProvider();

            foreach (IGridVariableNode varNode in this.GridVariables)
            {
                if (!varNode.LoadFromDataProvider)
                    continue;

                // List.Contains compares the strings ordinally, so the variable's InternalName
                // must match the SDT item name exactly, including case.
                if (!_validNames.Contains(varNode.InternalName))
                {
                    output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, 
                        DataProvider.GetFullQualifiedName(FormDesignerPart.Model))));
                    result = false;
                }
            }

            return result;
        }

        private List<string> GetValidNamesFromDataProvider()
        {
            List<string> validNames = new List<string>();

            Jalnora.Architecture.Common.Objects.KBModel model = base.FormDesignerPart.Model;

            DataProvider dp = DataProvider.GetKBObject(model) as DataProvider;
            SDT dataproviderSDT = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;

            // Only leaf items are collected, because only they hold values that a grid variable
            // can load.
            foreach (SDTItem sdtItem in dataproviderSDT.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
            {
                validNames.Add(sdtItem.Name);
            }

            return validNames;
        }

        public override int GetHelpPageId()
        {
            return 20912;
        }
	}
}
