/*
 * Holds a grid node's designer properties and generates its Load event code, default action code,
 * layout and validation. GridType drives most of the work. It picks the grid kind from which data
 * source is set, and the Load generator, paging checks, validation and grid conditions all branch
 * on it. Generated code is built as text and refers to controls, variables and events by ids that
 * match those declared in the class attributes. The inferred for-each and data provider Load
 * variants share one paging scheme. It counts rows in LoadCount, lets user code reject a row
 * through LoadRow, and compares against the section's start and count variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Text;
using Artech.Architecture.BL.Framework.Services;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // Each grid gets its own generated and user methods, controls and hidden variables, with names
    // templated on InternalName. For a grid named Orders, the LoadCount variable is
    // LoadCount_Orders, the load method is Orders.Load and the SDT variable is Orders_SDT.
    [MethodDef("DefaultAction", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "'E_GridDefaultAction{InternalName}'")]
    [ControlDef("Grid", ControlType_Enum.Manual, ControlVisibilityType_Enum.Public, "{InternalName}")]
    [ControlDef("GridFilter", ControlType_Enum.Manual, ControlVisibilityType_Enum.Public, "GridFilter_{InternalName}")]
    [MethodDef("Load", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "{InternalName}.Load")]
    [MethodDef("UserDefaultAction", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_GridDefaultAction{InternalName}'")]
    [MethodDef("SubLoadRowVars", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_LoadRowVars{InternalName}'")]
    [VariableDef("LoadRow", VariableVisibilityType_Enum.Hidden, txtName: "LoadRow_{InternalName}", internalVariable: true)]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Hidden, txtName: "DP_SDT_ITEM_{InternalName}", internalVariable: true)]
    [VariableDef("LoadCount", VariableVisibilityType_Enum.Hidden, txtName: "LoadCount_{InternalName}", internalVariable: true)]
    [ControlDef("GridSummary", ControlType_Enum.Manual, ControlVisibilityType_Enum.Public, "GridSummary_{InternalName}")]
    [VariableDef("ItemSelected", VariableVisibilityType_Enum.Hidden, txtName: "ItemSelected_{InternalName}", internalVariable: true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Hidden, txtName: "{InternalName}_SDT", internalVariable: true)]
    public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
    {
        // An unnamed grid falls back to the base caption, so a null or empty InternalName never
        // shows as a blank caption.
        public override string InternalCaption
        {
            get
            {
                if (this.InternalName == null || this.InternalName.Equals(string.Empty))
                    return base.InternalCaption;
                return this.InternalName;
            }
        }
        /// <summary>
        /// Dynamically determines the commands that may be launched on this SDPanel.
        /// </summary>
        /// <returns>A collection with the allowable commands.</returns>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Exactly one command is offered for every grid: changing its layout.
            yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandChangeGridLayout();
        }

        #region Properties
        [NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
        [System.ComponentModel.DefaultValue("<default>")]
        public string Page
        {
            get { return base.GetPropertyValue<string>("Page"); }
            set { base.SetPropertyValue("Page", value); }
        }

        // Base-table grids copy this text whole into the grid data conditions. Inferred for-each
        // grids split it on ';' into separate where clauses.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [System.ComponentModel.DefaultValue("")]
        public Genexus.Common.CustomTypes.ConditionType Conditions
        {
            get { return base.GetPropertyValue<Genexus.Common.CustomTypes.ConditionType>("Conditions"); }
            set { base.SetPropertyValue("Conditions", value); }
        }

        // Only the inferred for-each Load reads this code. Its text is split on ';' and each
        // non-blank part becomes a where clause.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [System.ComponentModel.DefaultValue("")]
        public Code AdvancedConditions
        {
            get { return base.GetPropertyValue<Code>("AdvancedConditions"); }
            set { base.SetPropertyValue("AdvancedConditions", value); }
        }

        // When its data is non-empty, it is written as a defined by clause after all where clauses
        // of the inferred for-each.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public ParseAttributesList DefinedBy
        {
            get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
            set { SetPropertyValue("DefinedBy", value); }
        }

        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("100%")]
        public string ScrollHeight
        {
            get { return base.GetPropertyValue<string>("ScrollHeight"); }
            set { base.SetPropertyValue("ScrollHeight", value); }
        }

        // A set data provider makes the grid a DataProviderGrid unless GridSDT is also set, which
        // wins. It also hides BaseTrn in the property grid.
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Data Source")]
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return base.GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { base.SetPropertyValue("DataProvider", value); }
        }

        // When set, it names the transaction after For each in the inferred for-each Load. When
        // null, a bare For each is emitted.
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Data Source")]
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Transaction))]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        public KBObjectReference BaseTrn
        {
            get { return base.GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { base.SetPropertyValue("BaseTrn", value); }
        }

        // Any non-null GridSDT makes GridType SDTGrid, ahead of every other data source.
        [NodePropertyDefinition]
        [System.ComponentModel.Category("SDT")]
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.SDT))]
        public KBObjectReference GridSDT
        {
            get { return base.GetPropertyValue<KBObjectReference>("GridSDT"); }
            set { base.SetPropertyValue("GridSDT", value); }
        }

        // Null when GridSDT is unset or the referenced object is not an SDT.
        public SDT BasedOnSdtObject
        {
            get { return GridSDT?.GetKBObject(FormDesignerPart.Model) as SDT; }
        }

        // When empty, the grid owns its SDT variable (see GridDefinesSDT). Otherwise the value is
        // appended after a dot to the main SDT variable by GetSDTCollection.
        [NodePropertyDefinition]
        [System.ComponentModel.Category("SDT")]
        public string LevelGridSDT
        {
            get { return base.GetPropertyValue<string>("LevelGridSDT"); }
            set { base.SetPropertyValue("LevelGridSDT", value); }
        }

        // Only matters when an AttributesNode child exists. The Load generators act on Header
        // (summary item before the rows on the first page) and Bottom (summary item after the rows
        // when the page comes up short).
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Grid Summary")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public SummaryLocation_Enum SummaryLocation
        {
            get { return base.GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
            set { base.SetPropertyValue("SummaryLocation", value); }
        }

        // Passed to SDLayoutHelper.BeginGridData when the grid data block is written.
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Refresh timeout")]
        public int Lapse
        {
            get { return base.GetPropertyValue<int>("Lapse"); }
            set { base.SetPropertyValue("Lapse", value); }
        }
        #endregion

        /// <summary>
        /// Determines if a property is visible or not.
        /// </summary>
        /// <param name="propertyName">Property Name</param>
        /// <param name="propertyBag">Property being validated</param>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // The summary location is shown only when an AttributesNode child exists, which is the
            // same condition under which the Load code emits a summary item.
            if (propertyName == "SummaryLocation")
                return (GetChildByType<AttributesNode>() != null);
            else if (propertyName == "BaseTrn")
            {
                // A chosen data provider hides BaseTrn. Without one, BaseTrn is shown only when
                // the grid has attributes.
                if (DataProvider != null)
                    return false;
                return !GridAttributes.IsEmpty();
            }
            // Every other property stays visible.
            return true;
        }

        #region Code Generation
        // With a FiltersNode that has children and is in FixedPosition mode, the filters go in the
        // first row of a wrapping table named by the GridFilter control, and the grid goes in the
        // second row. In every other case only the grid layout is returned, and non-fixed filters
        // are handled through the grid data search section instead.
        public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            FiltersNode filters;

            if ((filters = GetChildByType<FiltersNode>()) != null &&
                !filters.Children.IsEmpty() &&
                filters.VisualizationMode == VisualizationModeEnum.FixedPosition)
            {
                //Grid Filter - grid
                StringBuilder sb = new StringBuilder();
                sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter")));
                //row 1
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(filters.GetLayout(s, layoutRoot));
                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());
                //row 2
                sb.Append(SDLayoutHelper.BeginTableRow());
                //cell 1
                sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(GetGridLayout(s, layoutRoot));
                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());

                sb.Append(SDLayoutHelper.EndTable());
                return sb.ToString();
            }
            else
            {
                //Grid Only
                return GetGridLayout(s, layoutRoot);
            }
        }

        // The SubLoadRowVars user method starts with an empty body. All five Load variants call it
        // with Do after their LoadRowVars user section.
        [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            return string.Empty;
        }

        // Dispatches on GridType. A value outside the five handled kinds yields null.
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

        // Emits a For loop over the data provider's Udp call. The loop counts each row in
        // LoadCount, sets LoadRow to True so user code can clear it to reject the row, and loads
        // rows within the requested page. Throws SDPanelDesignerException when the DataProvider
        // reference does not resolve to a data provider object.
        private string GenerateLoadMethodDataProviderGrid()
        {
            StringBuilder sb = new StringBuilder();
            AttributesNode attributeNode = GetChildByType<AttributesNode>();
            SDForm section = FormDesignerPart.RootElement as SDForm;
            DataProvider dataprovider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
            if (dataprovider == null)
                throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
            // LoadCount is reset before the optional header summary, so the summary item counts
            // toward the page like a data row.
            sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));
            // The header summary is loaded only on the first page, when start is 0. It switches
            // the grid's ItemLayout to the summary layout and raises LoadCount by one.
            if (attributeNode != null && this.SummaryLocation == SummaryLocation_Enum.Header)
            {
                sb.AppendLine(string.Format("If &{0} = 0", section.GetVariableNameFromId("start")));
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }
            // The call's arguments come from GenerateParameterOrdering, which maps each data
            // provider parameter to a panel variable by name.
            sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})", this.GetVariableNameFromId("DataProviderSdtItem"), dataprovider.Name, GenerateParameterOrdering(dataprovider)));
            sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
            sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));
            // Grid variables are initialized first, then the subclass-specific load code runs,
            // then the LoadRowVars user section and subroutine. Each later step sees the values
            // set by the earlier ones.
            AppendInitializeInGridItemsCode(sb);
            this.AppendSpecificLoadCode(sb);
            UserMethodGeneratorHelper generator = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(generator.GetUserSectionStart());
            sb.AppendLine(generator.GetUserSectionEnd());

            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
            // Without paging parameters the data provider returns every row, so a client-side
            // window is applied. A row loads when LoadCount lies in (start, start + count], or
            // always when count is 0. For example, start 20 and count 10 load rows 21 to 30. A row
            // whose LoadRow was cleared is uncounted.
            if (!Jalnora.SELDAZO.ObjectDesigner.ParametersHelper.ContainsPagingParameters(dataprovider))
            {
                sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
                sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), section.GetVariableNameFromId("start"), section.GetVariableNameFromId("count")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
                sb.AppendLine("Else");
                sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }
            else
            {
                // With paging parameters the data provider already returns just the requested
                // page, so every row it yields is loaded.
                sb.AppendLine("Load");
            }
            sb.AppendLine("EndFor");

            if (attributeNode != null)
            {
                if (this.SummaryLocation == SummaryLocation_Enum.Bottom)
                {
                    // A bottom summary is added only when the page came up short, which for this
                    // grid type means the end of the data. With paging parameters the check compares
                    // against count alone; otherwise every row is counted, so start + count is used.
                    if (Jalnora.SELDAZO.ObjectDesigner.ParametersHelper.ContainsPagingParameters(dataprovider))
                        sb.AppendLine(string.Format("If &{0} < &{1}", this.GetVariableNameFromId("LoadCount"), section.GetVariableNameFromId("count")));
                    else
                        sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), section.GetVariableNameFromId("count"), section.GetVariableNameFromId("start")));
                    sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                    sb.AppendLine("Load");
                    sb.AppendLine("EndIf");
                }
            }
            return sb.ToString();
        }

        // Each grid variable node contributes its own initialization text for the current grid
        // type. GridType is computed once before the loop rather than once per node.
        private void AppendInitializeInGridItemsCode(StringBuilder sb)
        {
            GridType_Enum gridType = this.GridType;
            foreach (IGridVariableNode varNode in GridVariables)
            {
                sb.Append(varNode.InitializeGridVariable(gridType, this));
            }
        }

        // Builds the comma-separated argument list for the data provider's first signature,
        // leaving out ReturnValue. Names are compared in lower case: orderby maps to the section's
        // OrderBy variable, count to count and skip to start. Any other parameter needs a matching
        // filter. Returns an empty string when the data provider has no signature.
        private string GenerateParameterOrdering(DataProvider dataprovider)
        {
            string[] paramOrder;
            SDForm section = (SDForm)FormDesignerPart.RootElement;
            Signature signature = dataprovider.GetSignatures().FirstOrDefault();
            if (signature != null)
            {
                var parameters = signature.Parameters.Where(p => p.Name != "ReturnValue");
                // The array has one slot fewer than the signature's parameter count, which leaves
                // out the ReturnValue entry.
                paramOrder = new string[signature.ParametersCount - 1];
                int paramOrde = 0;
                foreach (var param in parameters)
                {
                    if (param.Object != null)
                    {
                        string paramName = param.Name.ToLowerInvariant();
                        if (paramName == "orderby")
                            paramOrder[paramOrde] = "&" + section.GetVariableNameFromId("OrderBy");
                        else if (paramName == "count")
                            paramOrder[paramOrde] = "&" + section.GetVariableNameFromId("count");
                        else if (paramName == "skip")
                            paramOrder[paramOrde] = "&" + section.GetVariableNameFromId("start");
                        else
                        {
                            FiltersNode filters = GetChildByType<FiltersNode>();
                            if (filters != null)
                            {
                                bool found = false;
                                // A filter matches when its InternalName equals, ignoring case,
                                // either the candidate name from ParametersHelper or the raw
                                // parameter name. A parameter named CustomerId matches a filter
                                // named customerid. If no filter matches, an
                                // SDPanelDesignerException names the parameter.
                                string paramCandidateName = ParametersHelper.CandidateParameterName(param);
                                foreach (FilterNode filterNode in filters.GetChildrenByType<FilterNode>())
                                {
                                    if (filterNode.InternalName.Equals(paramCandidateName, StringComparison.InvariantCultureIgnoreCase) ||
                                        filterNode.InternalName.Equals(param.Name, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        paramOrder[paramOrde] = "&" + filterNode.GetVariableNameForLoadEvent();
                                        found = true;
                                        break;
                                    }
                                }
                                if (!found)
                                    throw new SDPanelDesignerException(String.Format(Messages.ParameterValueNotFoundForParameter, param.Name));
                            }
                        }
                        // The slot index advances only for parameters with an object, so the
                        // filled slots keep signature order.
                        paramOrde++;
                    }
                }
                return string.Join(",", paramOrder);
            }
            return string.Empty;
        }

        // No loop, counting or paging code is emitted for SDT grids, only the subclass-specific
        // load code and the LoadRowVars hook.
        private string GenerateLoadMethodSDTGrid()
        {
            StringBuilder sb = new StringBuilder();
            this.AppendSpecificLoadCode(sb);
            UserMethodGeneratorHelper generator = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(generator.GetUserSectionStart());
            sb.AppendLine(generator.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
            return sb.ToString();
        }

        // The Load body for a grid without a base table begins with a usage-tips comment in the
        // generated code. The tip lists the search, paging and ordering variables available to the
        // user's own loading code. After it come the empty user section and the hook.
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
            UserMethodGeneratorHelper generator = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(generator.GetUserSectionStart());
            sb.AppendLine(generator.GetUserSectionEnd());

            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
            return sb.ToString();
        }

        // Yields filter conditions first, then Conditions split on ';', then AdvancedConditions
        // split on ';'. Parts may be null, empty or blank: "A>1;" splits into "A>1" and "". The
        // filter conditions are yielded unchecked, so callers must drop blank entries themselves.
        private IEnumerable<string> GetGridConditions()
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            if (filtersNode != null && !filtersNode.Children.IsEmpty())
            {
                foreach (var filter in filtersNode.GetChildrenByType<FilterNode>())
                {
                    yield return filter.Condition.Data;
                }
            }

            if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
            {
                foreach (var condition in Conditions.Data.Split(';'))
                    yield return condition;
            }

            if (AdvancedConditions != null && !string.IsNullOrEmpty(AdvancedConditions.StrCode))
            {
                var conditions = AdvancedConditions.StrCode.Split(';');
                foreach (var condition in conditions)
                {
                    yield return condition;
                }
            }
        }

        // Generates a For each, on BaseTrn when set, with one where per non-blank condition and an
        // optional defined by clause. It uses the same counting and window check as the data
        // provider variant. Once LoadCount passes start + count, the loop is left with Exit, so no
        // further rows are read. With start 0 and count 10, rows 1 to 10 load and row 11 exits.
        private string GenerateLoadMethodInferredForeach()
        {
            StringBuilder sb = new StringBuilder();
            AttributesNode attributeNode = GetChildByType<AttributesNode>();
            SDForm section = FormDesignerPart.RootElement as SDForm;
            sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));
            // On the first page the summary raises LoadCount to 1. With start 0 and count 10, only
            // nine data rows then fit, for ten items in total.
            if (attributeNode != null && this.SummaryLocation == SummaryLocation_Enum.Header)
            {
                //Generate code for filling grid summary.
                sb.AppendLine(string.Format("If &{0} = 0", section.GetVariableNameFromId("start")));
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }
            if (this.BaseTrn != null)
            {
                sb.AppendLine(string.Format("\r\nFor each {0}", this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)));
            }
            else
            {
                sb.AppendLine("\r\nFor each");
            }
            // Blank conditions are dropped here, so a trailing ';' in Conditions never produces an
            // empty where clause.
            foreach (var condition in GetGridConditions().Where(c => !string.IsNullOrWhiteSpace(c)))
            {
                sb.AppendLine(string.Format("where {0}", condition));
            }
            if (this.DefinedBy != null && !string.IsNullOrEmpty(this.DefinedBy.Data))
            {
                sb.AppendFormat("\r\n\t\tdefined by {0}\r\n", this.DefinedBy.Data);
            }
            sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
            sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));

            AppendInitializeInGridItemsCode(sb);

            this.AppendSpecificLoadCode(sb);
            UserMethodGeneratorHelper generator = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(generator.GetUserSectionStart());
            sb.AppendLine(generator.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
            sb.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
            sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", this.GetVariableNameFromId("LoadCount"), section.GetVariableNameFromId("start"), section.GetVariableNameFromId("count")));
            sb.AppendLine("Load");
            sb.AppendLine("Else");
            sb.AppendLine(string.Format("If  &{0} > &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), section.GetVariableNameFromId("start"), section.GetVariableNameFromId("count")));
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("Else");
            // A row rejected by user code is uncounted, so it does not take a slot in the page
            // window.
            sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));

            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");

            if (attributeNode != null)
            {
                if (this.SummaryLocation == SummaryLocation_Enum.Bottom)
                {
                    // LoadCount below start + count means the rows ran out before the page filled,
                    // so the summary goes last. With start 0, count 10 and seven rows, LoadCount
                    // ends at 7 and the summary loads. After an Exit, LoadCount is 11, so no
                    // summary is added.
                    sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), section.GetVariableNameFromId("count"), section.GetVariableNameFromId("start")));
                    sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                    sb.AppendLine("Load");
                    sb.AppendLine("EndIf");
                }
            }
            return sb.ToString();
        }

        // Base-table grids get no loop. Their conditions and orders are written into the grid data
        // block instead, so the Load only carries the subclass code and the hook.
        private string GenerateLoadMethodWithBaseTable()
        {
            StringBuilder sb = new StringBuilder();
            this.AppendSpecificLoadCode(sb);
            UserMethodGeneratorHelper generator = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(generator.GetUserSectionStart());
            sb.AppendLine(generator.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
            return sb.ToString();
        }
        #endregion

        #region Default action
        // The answer is fixed at true here, so the null branch of GenerateDefaultActionMethod is
        // not reached through this implementation.
        public bool ShouldGenerateDefaultAction()
        {
            return true;
        }

        [BaseDesignerNodeMethodImplementer("UserDefaultAction")]
        public string GenerateDefaultActionUserMethod()
        {
            return string.Empty;
        }

        // The generated default action holds an empty DefaultAction user section and then calls
        // the UserDefaultAction method. That method's body is generated empty by
        // GenerateDefaultActionUserMethod.
        [BaseDesignerNodeMethodImplementer("DefaultAction")]
        public string GenerateDefaultActionMethod()
        {
            if (this.ShouldGenerateDefaultAction())
            {
                StringBuilder sb = new StringBuilder();
                UserMethodGeneratorHelper generator = new UserMethodGeneratorHelper("DefaultAction");
                sb.AppendLine(generator.GetUserSectionStart());
                sb.AppendLine(generator.GetUserSectionEnd());
                sb.AppendLine("Do " + this.GetEventNameFromId("UserDefaultAction"));
                return sb.ToString();
            }
            else
                return null;
        }
        #endregion

        #region Metodos de MethodsGenerator

        // No parameters are generated for any of the declared methods.
        public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            return null;
        }

        // Parameters the user edits on generated methods are not kept.
        public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion

        #region Helpers
        // The checks run in priority order: GridSDT, then DataProvider, then grid attributes, then
        // grid variables. The variables yield an inferred for-each only when at least one is based
        // on an SDT and loads from an attribute. Everything else is WithoutBaseTable. A grid with
        // both a data provider and attributes is therefore a DataProviderGrid.
        public GridType_Enum GridType
        {
            get
            {
                if (GridSDT != null)
                    return GridType_Enum.SDTGrid;
                if (DataProvider != null)
                    return GridType_Enum.DataProviderGrid;
                if (!GridAttributes.IsEmpty())
                    return GridType_Enum.WithBaseTable;
                if (!GridVariables.IsEmpty())
                {
                    if (GridVariables.Any(delegate(IGridVariableNode varNode) { return (varNode.BasedOn.BasedOn == BasedOnType.SDT) && varNode.LoadFromAttribute; }))
                        return GridType_Enum.WithoutBaseTableForEachInfered;
                }
                return GridType_Enum.WithoutBaseTable;
            }
        }

        // Only base-table grids get a conditions value; every other type gets null. Each non-empty
        // filter condition is written on its own line ending in ';', then Conditions is appended
        // unchanged. Filters "A>1" and "B<2" with Conditions "C=3" give three lines: "A>1;",
        // "B<2;" and "C=3".
        public string GenerateGridConditionsPropertyValue()
        {
            if (this.GridType != GridType_Enum.WithBaseTable)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            if (filtersNode != null && filtersNode.GetChildrenByType<FilterNode>().Count() > 0)
            {
                foreach (var filter in filtersNode.GetChildrenByType<FilterNode>())
                {
                    if (!string.IsNullOrEmpty(filter.Condition.Data))
                        sb.AppendLine(filter.Condition.Data + ";");
                }
            }
            if (this.Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
            {
                sb.AppendLine(Conditions.Data);
            }

            return sb.ToString();
        }
        #endregion


        // The types whose Load code works with start and count need the paging variables: no base
        // table, inferred for-each and data provider. SDT and base-table grids do not.
        public bool RequiresPagingVariables()
        {
            GridType_Enum type = GridType;
            return type == GridType_Enum.WithoutBaseTable || type == GridType_Enum.WithoutBaseTableForEachInfered || type == GridType_Enum.DataProviderGrid;
        }

        // Search variables are needed only when there is a FiltersNode with at least one
        // FilterNode that is not in FixedPosition mode. That is the same case in which
        // AppendGridData lists filter variables in the grid's search section.
        public bool RequiresSearchVariables()
        {
            FiltersNode filters = GetChildByType<FiltersNode>();
            return filters != null &&
                filters.VisualizationMode != VisualizationModeEnum.FixedPosition &&
                !filters.GetChildrenByType<FilterNode>().IsEmpty();
        }

        // A search action is needed only when filters are shown on demand.
        public bool RequiresSearchAction()
        {
            FiltersNode filters = GetChildByType<FiltersNode>();
            return filters != null && filters.VisualizationMode == VisualizationModeEnum.OnDemand;
        }

        public override int GetHelpPageId()
        {
            return 20912;
        }

        // Data provider grids are checked member by member against the provider's output. Any
        // other type except a base-table grid fails with an error when it has an OrdersNode child.
        // Base-table grids pass unchecked.
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            if (GridType == GridType_Enum.DataProviderGrid)
            {
                return ValidateDataProviderGrid(output);
            }
            else if (GridType != GridType_Enum.WithBaseTable)
            {
                if (this.HasChildNodeType(typeof(OrdersNode)))
                {
                    output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
            }
            return true;
        }

        // Every grid variable that loads from the data provider must match a valid leaf name,
        // compared with ordinal, case-sensitive string equality. Each mismatch adds its own error
        // naming the variable and the data provider, so all mismatches are reported before false
        // is returned.
        private bool ValidateDataProviderGrid(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            var defValid = true;
            var validNames = GetValidNamesFromDataProvider();
            foreach (var varNode in GridVariables)
            {
                if (varNode.LoadFromDataProvider)
                {
                    if (!validNames.Contains(varNode.InternalName))
                    {
                        defValid = false;
                        output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
                    }
                }
            }
            return defValid;
        }

        // The names come from the SDT referenced by the data provider's OutputSDT property,
        // resolved against the current model.
        private List<string> GetValidNamesFromDataProvider()
        {
            var names = new List<string>();
            KBModel model = FormDesignerPart.Model;
            var leaves = ((DataProvider)DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
            // Only leaf items of the root are collected, so members of nested levels never count
            // as valid names. When the output is not an SDT, no names are valid.
            if (leaves == null)
                return names;
            foreach (var leaf in leaves.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
            {
                names.Add(leaf.Name);
            }
            return names;
        }
    }
}
