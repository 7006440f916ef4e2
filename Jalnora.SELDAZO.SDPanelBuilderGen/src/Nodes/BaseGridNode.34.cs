/*
 * Generates the layout XML, the event source code of the Load and default action events, and the
 * temporary variable declarations for a grid node in a panel designer. GridType works out which of
 * five kinds of grid the node is from its properties and children, and the Load generator,
 * GetVariables, validation and the paging and condition helpers all branch on it. GetLayout wraps
 * the grid in a filter table when fixed-position filters exist, and GetGridLayout adds the
 * attributes node's summary footer inside the grid element. Several Load generators emit loop code
 * that counts rows in LoadCount and skips rows through LoadRow, so GetVariables must declare those
 * two variables for the same grid kinds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.ComponentModel;
using System.Xml;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // Each id declared in these attributes (LoadRow, Grid, SDTVariable, LoadCount and the rest) is
    // the key that the members below pass to GetVariableNameFromId, GetControlNameFromId or
    // GetEventNameFromId. Renaming an id here means changing every such call. The name patterns
    // all contain {InternalName}.
    [VariableDef("LoadRow", VariableVisibilityType_Enum.TempVariable, "LoadRow_{InternalName}", true)]
    [VariableDef("ItemSelected", VariableVisibilityType_Enum.TempVariable, "ItemSelected_{InternalName}", true)]
    [ControlDef("Grid", ControlType_Enum.PageControl, ControlVisibilityType_Enum.Internal, "{InternalName}", false)]
    [ControlDef("GridFilter", ControlType_Enum.PageControl, ControlVisibilityType_Enum.Internal, "GridFilter_{InternalName}", false)]
    [ControlDef("GridSummary", ControlType_Enum.PageControl, ControlVisibilityType_Enum.Internal, "GridSummary_{InternalName}", false)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.TempVariable, "{InternalName}_SDT", true)]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.TempVariable, "DP_SDT_ITEM_{InternalName}", true)]
    [VariableDef("LoadCount", VariableVisibilityType_Enum.TempVariable, "LoadCount_{InternalName}", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicEvent, "{InternalName}.Load", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("DefaultAction", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicEvent, "'E_GridDefaultAction{InternalName}'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserDefaultAction", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_GridDefaultAction{InternalName}'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SubLoadRowVars", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_LoadRowVars{InternalName}'", false)]
    public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
    {
        public override string InternalCaption
        {
            // Falls back to the base caption while the node has no internal name yet, so an
            // unnamed grid still shows a caption.
            get { return string.IsNullOrEmpty(base.InternalName) ? base.InternalCaption : base.InternalName; }
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // An iterator that yields exactly one command, the grid layout change, each time it is
            // enumerated.
            yield return new CommandChangeGridLayout();
        }

        #region Properties

        // The Values list offers <default> and <unlimited> plus a wildcard entry. The default is
        // the <default> string, not null.
        [DefaultValue("<default>")]
        [NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
        public string? Page
        {
            get { return GetPropertyValue<string?>("Page"); }
            set { SetPropertyValue("Page", value); }
        }

        // GetGridConditions reads this as semicolon-separated conditions for the inferred For
        // each. GenerateGridConditionsPropertyValue copies it whole, without splitting, into the
        // grid data conditions.
        [DefaultValue("")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public ConditionType? Conditions
        {
            get { return GetPropertyValue<ConditionType?>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }

        // Only GetGridConditions uses this, after the filter and Conditions entries.
        // GenerateGridConditionsPropertyValue leaves it out, so it has no effect on a grid with a
        // base table.
        [DefaultValue("")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public Jalnora.SELDAZO.Common.Code? AdvancedConditions
        {
            get { return GetPropertyValue<Jalnora.SELDAZO.Common.Code?>("AdvancedConditions"); }
            set { SetPropertyValue("AdvancedConditions", value); }
        }

        // Used only by the inferred For each Load code, which emits it as a defined by clause when
        // its Data is non-empty.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public ParseAttributesList? DefinedBy
        {
            get { return GetPropertyValue<ParseAttributesList?>("DefinedBy"); }
            set { SetPropertyValue("DefinedBy", value); }
        }

        // When set, and GridSDT is not, the grid becomes a DataProviderGrid. Setting it also hides
        // BaseTrn in IsVisibleProperty.
        [Category("Data Source")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference? DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        // Names the table after For each in the inferred Load code. A plain For each is emitted
        // when this is null.
        [Category("Data Source")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Transaction))]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        public KBObjectReference? BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }

        // Checked first in GridType, so a grid with both GridSDT and DataProvider set is treated
        // as an SDT grid.
        [Category("SDT")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference? GridSDT
        {
            get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
            set { SetPropertyValue("GridSDT", value); }
        }

        public SDT? BasedOnSdtObject
        {
            get
            {
                // Null when GridSDT is unset or does not resolve to an SDT in the model.
                return GridSDT?.GetKBObject(FormDesignerPart.Model) as SDT;
            }
        }

        // An empty value means this grid defines the SDT variable itself (see GridDefinesSDT).
        // Otherwise it is a member path that GetSDTCollection appends to the main SDT variable.
        [Category("SDT")]
        [NodePropertyDefinition]
        public string? LevelGridSDT
        {
            get { return GetPropertyValue<string?>("LevelGridSDT"); }
            set { SetPropertyValue("LevelGridSDT", value); }
        }

        // Only used when an AttributesNode child exists. Top emits a summary item before the data
        // rows on the first page, and Bottom emits one after the loop.
        [Category("Grid Summary")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public SummaryLocation_Enum SummaryLocation
        {
            get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
            set { SetPropertyValue("SummaryLocation", value); }
        }

        #endregion

        // Decides which properties the designer shows for the two properties that carry a
        // visibility resolver. Every other property name is visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "BaseTrn")
            {
                if (DataProvider != null)
                    return false;

                // BaseTrn is offered only when the grid has at least one grid attribute, since
                // only then is there something to infer a table from.
                return !Jalnora.Common.Collections.Enumerable.IsEmpty<IGridAttributeNode>(GridAttributes);
            }
            else if (propertyName == "SummaryLocation")
            {
                // The summary location matters only when an attributes node can supply the summary
                // layout.
                return GetChildByType<AttributesNode>() != null;
            }

            return true;
        }

        // Returns the grid layout alone unless filters are fixed on the screen. In that case it
        // returns a table named by the GridFilter control, with the filters in the first row and
        // the grid in the second.
        public string GetLayout(LayoutSize s, XmlNode? layoutRoot)
        {
            var filters = GetChildByType<FiltersNode>();

            // All three tests must hold: a FiltersNode exists, it has children, and it is in
            // FixedPosition mode. On-demand filters are shown instead through the search data in
            // AppendGridData and the ShowFilters action.
            if (filters != null && !Jalnora.Common.Collections.Enumerable.IsEmpty<BaseDesignerNode>(filters.Children) && filters.VisualizationMode == VisualizationModeEnum.FixedPosition)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter"), null, null));
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(filters.GetLayout(s, layoutRoot));
                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());

                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(GetGridLayout(s, layoutRoot));
                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());

                sb.Append(SDLayoutHelper.EndTable());

                return sb.ToString();
            }
            else return GetGridLayout(s, layoutRoot);
        }


        // Builds a high-priority action bar item bound to the filters node's ShowFilters control
        // and event. It uses the image from the panel designer settings and collapses space when
        // the item is invisible.
        internal string GetSearchButtonLayout(XmlNode? layoutRoot, LayoutSize s)
        {
            SDPanelDesignerSettings settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
            var filters = this.GetChildByType<FiltersNode>();
            return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High)
               + SDLayoutHelper.Action(filters.GetControlNameFromId("ShowFilters"), filters.GetEventNameFromId("ShowFilters"), 0, 0, String.Empty, true, InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null)
               + SDLayoutHelper.EndActionBarItem();
        }

        // Starts from the content layout and, when an AttributesNode child exists, re-parses the
        // layout as XML so the summary footer can be placed inside the first grid element.
        private string GetGridLayout(LayoutSize s, XmlNode? layoutRoot)
        {
            string layout = GetGridContentLayout(s, layoutRoot);

            AttributesNode? attributesNode = GetChildByType<AttributesNode>();

            if (attributesNode == null) return layout;

            //Modify layout to include attributes-summary
            var doc = new XmlDocument();
            doc.InnerXml = layout;
            var gridItemnode = doc.SelectSingleNode("//grid");
            var footer = attributesNode.GetLayout(s, layoutRoot);

            // The InnerXml setter parses the concatenated text, so the footer must be well-formed
            // XML. It ends up as the last children of the grid element, after the existing
            // content.
            gridItemnode.InnerXml = gridItemnode.InnerXml + footer;

            return doc.InnerXml;
        }

        // The body is empty. Each of the five Load generators emits a Do of this subroutine after
        // its user section, so the subroutine exists for user code to fill.
        [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            return string.Empty;
        }

        [BaseDesignerNodeMethodImplementer("Load")]
        public string? GenerateLoadMethod()
        {
            // One generator per GridType value. An enum value that none of these cases matches
            // yields null instead of an event body.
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
            }

            return null;
        }

        // Emits a For loop over the data provider call. LoadCount counts the items, and LoadRow
        // lets code inside the loop drop a row. When the data provider takes no paging parameters,
        // the loop loads only the rows that fall in the page given by the panel's start and count
        // variables. An optional summary item is added before or after the loop.
        private string GenerateLoadMethodDataProviderGrid()
        {
            AttributesNode? attributes = GetChildByType<AttributesNode>();
            SDForm? sdp = FormDesignerPart.RootElement as SDForm;
            StringBuilder sb;

            // Throws a designer exception when the DataProvider reference does not resolve to a
            // data provider in the model.
            DataProvider? dp = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;

            if (dp == null)
                throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(LanviRa.Resources.Messages.SDDataProviderMustBeSpecified);

            sb = new StringBuilder();

            // LoadCount is reset at the start of each Load, so the page arithmetic below counts
            // from the first item of this call.
            sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

            // The top summary is loaded only when start is 0, i.e. on the first page, and it
            // counts as one item. With start 0 and count 10, the summary makes LoadCount 1, and
            // rows 2 to 10 fill the rest of the page.
            if (attributes != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                sb.AppendLine(String.Format("If &{0} = 0", sdp?.GetVariableNameFromId("start")));
                sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }

            // The loop variable is the DataProviderSdtItem variable that GetVariables declares for
            // this grid kind. The argument list comes from GenerateParameterOrdering.
            sb.AppendLine(String.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"), dp.Name, GenerateParameterOrdering(dp)));
            sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
            // Each row starts as loadable. Code emitted between here and the LoadRow check can set
            // it to False to skip the row.
            sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

            // The order is grid variable initialization, the subclass's row code, the user
            // section, then the subroutine call. User code therefore sees initialized values, and
            // the LoadRow check runs after all of it.
            AppendInitializeInGridItemsCode(sb);
            AppendSpecificLoadCode(sb);

            // Emits the start and end markers of the LoadRowVars user section back to back,
            // leaving an empty section.
            var helper = new UserMethodGeneratorHelper("LoadRowVars");

            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

            // Without paging parameters the data provider returns every row, so paging is done
            // here. With them, the data provider receives start and count and returns one page,
            // and each row is loaded with no LoadRow check.
            if (!ParametersHelper.ContainsPagingParameters(dp))
            {
                sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
                // With start 10 and count 5, rows whose LoadCount is 11 to 15 are loaded and the
                // rest are counted but not loaded. A count of 0 loads every row.
                sb.AppendLine(String.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sdp?.GetVariableNameFromId("start"), sdp?.GetVariableNameFromId("count")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
                sb.AppendLine("Else");
                // A skipped row is taken back off LoadCount, so rows that are not loaded do not
                // use up places in the page.
                sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }
            else
            {
                sb.AppendLine("Load");
            }

            sb.AppendLine("EndFor");

            if (attributes != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // The bottom summary row is added only while the loaded items end before the end
                // of the page, so a page that is already full leaves it out.
                if (!ParametersHelper.ContainsPagingParameters(dp))
                    sb.AppendLine(String.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdp?.GetVariableNameFromId("count"), sdp?.GetVariableNameFromId("start")));
                else
                    sb.AppendLine(String.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), sdp?.GetVariableNameFromId("count")));
                // With paging done here and start 10, count 5, a loop ending at LoadCount 13 gives
                // 13 < 15, so the summary is added. With paging parameters, LoadCount counts only
                // the returned page and is compared to count alone.
                sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
            }

            return sb.ToString();
        }

        // GridType is read once before the loop. Each grid variable contributes its own
        // initialization text for this grid kind, appended with no separator added here.
        private void AppendInitializeInGridItemsCode(StringBuilder sb)
        {
            GridType_Enum gridType = GridType;

            foreach (IGridVariableNode varNode in GridVariables)
                sb.Append(varNode.InitializeGridVariable(gridType, this));
        }

        // Builds the comma-separated argument list for the data provider's first signature, in
        // parameter order, leaving out ReturnValue. OrderBy, Count and Skip map to the panel's
        // OrderBy, count and start variables. Every other parameter maps to the load variable of
        // the filter whose InternalName matches. Returns an empty string when the data provider
        // has no signature.
        private string GenerateParameterOrdering(DataProvider dataprovider)
        {
            SDForm? sdp = (SDForm?)FormDesignerPart.RootElement;
            Signature signature = dataprovider.GetSignatures().FirstOrDefault();

            if (signature != null)
            {
                // With ReturnValue, Skip and Count, ParametersCount is 3 and the array has 2
                // slots. The result is "&S,&C", where S and C are the panel's start and count
                // variable names.
                string[] final = new string[signature.ParametersCount - 1]; //The -1 is to not count returnvalue

                int index = 0;

                // This match on ReturnValue is exact and case-sensitive, unlike the lowercased
                // name checks below.
                foreach (Parameter p in signature.Parameters.Where(p => !String.Equals(p.Name, "ReturnValue")))
                {
                    // Parameters whose Object is null are passed over without advancing index.
                    if (p.Object != null)
                    {
                        // Lowercasing makes the special names match in any casing, so OrderBy,
                        // ORDERBY and orderby all map to the OrderBy variable.
                        string candidatename = p.Name.ToLowerInvariant();

                        if (candidatename == "orderby")
                            final[index] = "&" + (FormDesignerPart.RootElement as SDForm)?.GetVariableNameFromId("OrderBy");
                        else if (candidatename == "count")
                            final[index] = "&" + sdp?.GetVariableNameFromId("count");
                        else if (candidatename == "skip")
                            final[index] = "&" + sdp?.GetVariableNameFromId("start");
                        else
                        {
                            FiltersNode? filters = GetChildByType<FiltersNode>();

                            if (filters != null)
                            {
                                bool foundParameter = false;
                                // The candidate name must equal a filter's InternalName exactly;
                                // the == comparison is case-sensitive. The first matching filter
                                // wins.
                                string filtername = ParametersHelper.CandidateParameterName(p);

                                foreach (FilterNode filternode in filters.GetChildrenByType<FilterNode>())
                                {
                                    if (filternode.InternalName == filtername)
                                    {
                                        final[index] = "&" + filternode.GetVariableNameForLoadEvent();

                                        foundParameter = true;

                                        break;
                                    }
                                }

                                // A parameter with no matching filter stops generation, and the
                                // message carries the parameter's name.
                                if (!foundParameter)
                                    throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ParameterValueNotFoundForParameter, p.Name));
                            }
                        }

                        index++;
                    }
                }

                return String.Join(",", final);
            }

            return String.Empty;
        }

        // A lazy iterator that yields filter conditions first, then Conditions split on
        // semicolons, then AdvancedConditions split the same way. Each value becomes one where
        // line in the inferred For each.
        private IEnumerable<string> GetGridConditions()
        {
            FiltersNode? filters = GetChildByType<FiltersNode>();

            if (filters != null && !Jalnora.Common.Collections.Enumerable.IsEmpty<BaseDesignerNode>(filters.Children))
            {
                foreach (string conditionsStr in filters.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
                    yield return conditionsStr;
            }

            if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data))
            {
                string[] conditions = Conditions.Data.Split(new char[] { ';' });

                foreach (string conditionsStr in conditions)
                    yield return conditionsStr;
            }

            if (AdvancedConditions != null && !String.IsNullOrEmpty(AdvancedConditions.StrCode))
            {
                string[] conditions = AdvancedConditions.StrCode.Split(new char[] { ';' });

                foreach (string conditionsStr in conditions)
                    yield return conditionsStr;
            }
        }

        // An SDT grid needs no loop or counting here. The body is only the subclass's row code,
        // the user section and the subroutine call.
        private string GenerateLoadMethodSDTGrid()
        {
            StringBuilder sb;
            sb = new StringBuilder();
            AppendSpecificLoadCode(sb);
            var helper = new UserMethodGeneratorHelper("LoadRowVars");

            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

            return sb.ToString();
        }

        // Without a base table there is no data source to loop over. The body is a comment block
        // describing the search, paging and order variables, followed by the empty user section
        // and the subroutine call, for the user to write the loading.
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

            sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

            return sb.ToString();
        }

        // Emits a For each whose table is BaseTrn (or is inferred when BaseTrn is null), filtered
        // by GetGridConditions and the defined by clause. Paging works as in the data provider
        // version, except that the loop exits as soon as LoadCount passes the end of the page.
        private string GenerateLoadMethodInferredForeach()
        {
            SDForm? sdp = FormDesignerPart.RootElement as SDForm;

            AttributesNode? attributes = GetChildByType<AttributesNode>();

            StringBuilder sb = new StringBuilder();

            sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

            // Same first-page summary as the data provider version: it is emitted only when start
            // is 0 and counts as one item.
            if (attributes != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                sb.AppendLine(String.Format("If &{0} = 0", sdp?.GetVariableNameFromId("start")));
                sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }

            // The leading line break puts a blank line before the For each in the generated code.
            if (BaseTrn != null)
                sb.AppendLine(string.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model)));
            else
                sb.AppendLine("\r\nFor each");

            // Each condition gets its own where line, so three conditions give three where
            // clauses.
            foreach (var filterCondition in GetGridConditions())
                sb.AppendLine(string.Format("where {0}", filterCondition));

            // The defined by clause ends with a line break, so the LoadCount line generated next
            // goes on a new line on its own.
            if (DefinedBy != null && !String.IsNullOrEmpty(DefinedBy.Data))
                sb.AppendLine(string.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));

            sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
            sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

            AppendInitializeInGridItemsCode(sb);
            AppendSpecificLoadCode(sb);

            var helper = new UserMethodGeneratorHelper("LoadRowVars");

            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
            sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
            sb.AppendLine(String.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sdp?.GetVariableNameFromId("start"), sdp?.GetVariableNameFromId("count")));
            sb.AppendLine("Load");
            sb.AppendLine("Else");
            // With start 0 and count 10, rows 1 to 10 are loaded and row 11 reaches Exit. No more
            // rows are read once the page is full.
            sb.AppendLine(String.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdp?.GetVariableNameFromId("start"), sdp?.GetVariableNameFromId("count")));
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("Else");
            // A skipped row is taken back off LoadCount, as in the data provider version, so it
            // does not use up a place in the page.
            sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");

            if (attributes != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // The count and start variables are added in the opposite order from the loop
                // check, but the sum is the same. The summary is added only while LoadCount is
                // below start + count.
                sb.AppendLine(String.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdp?.GetVariableNameFromId("count"), sdp?.GetVariableNameFromId("start")));
                sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
            }

            return sb.ToString();
        }

        // No For each is emitted for a grid with a base table. Its conditions and orders go into
        // the layout through AppendGridData, and this body holds only the row code, the user
        // section and the subroutine call.
        private string GenerateLoadMethodWithBaseTable()
        {
            StringBuilder sb;

            sb = new StringBuilder();
            AppendSpecificLoadCode(sb);
            var helper = new UserMethodGeneratorHelper("LoadRowVars");

            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("DefaultAction")]
        public string? GenerateDefaultActionMethod()
        {
            // ShouldGenerateDefaultAction returns true as written, so this branch produces the
            // body and the null return is not reached.
            if (ShouldGenerateDefaultAction())
            {
                StringBuilder sb = new StringBuilder();

                // The body is an empty DefaultAction user section followed by a Do of the
                // UserDefaultAction subroutine, whose own body is empty.
                var helper = new UserMethodGeneratorHelper("DefaultAction");
                sb.AppendLine(helper.GetUserSectionStart());
                sb.AppendLine(helper.GetUserSectionEnd());
                sb.AppendLine("Do " + GetEventNameFromId("UserDefaultAction"));

                return sb.ToString();
            }

            return null;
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

        // No method declared by this node receives generated parameters.
        public string? GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            return null;
        }

        // User-written parameters are not kept for any of this node's methods.
        public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute methodDef)
        {
            return false;
        }

        // Checks in a fixed order and returns the first match. A grid with neither an SDT nor a
        // data provider but with attributes has a base table. A grid with only variables, at least
        // one of them based on an attribute and loaded from it, gets the inferred For each. Any
        // other grid has no base table.
        public GridType_Enum GridType
        {
            get
            {
                if (GridSDT != null)
                    return GridType_Enum.SDTGrid;
                else if (DataProvider != null)
                    return GridType_Enum.DataProviderGrid;
                else if (!Jalnora.Common.Collections.Enumerable.IsEmpty<IGridAttributeNode>(GridAttributes))
                    return GridType_Enum.WithBaseTable;
                else if (Jalnora.Common.Collections.Enumerable.IsEmpty<IGridVariableNode>(GridVariables))
                    return GridType_Enum.WithoutBaseTable;
                else if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
                    return GridType_Enum.WithoutBaseTableForEachInfered;

                return GridType_Enum.WithoutBaseTable;
            }
        }

        // Returns null for every kind except WithBaseTable. Otherwise each non-empty filter
        // condition is followed by a semicolon and a line break, then Conditions is added
        // unchanged. Filters A > 1 and B = 2 with Conditions C = 3 give three lines: A > 1;, B =
        // 2;, and C = 3. With nothing set, the result is an empty string, not null.
        public string? GenerateGridConditionsPropertyValue()
        {
            if (GridType != GridType_Enum.WithBaseTable)
                return null;

            StringBuilder sb = new StringBuilder();
            var filters = GetChildByType<FiltersNode>();

            if (filters != null && filters.GetChildrenByType<FilterNode>().Count() > 0)
            {
                foreach (FilterNode filterNode in filters.GetChildrenByType<FilterNode>())
                {
                    if (!string.IsNullOrEmpty(filterNode.Condition.Data))
                    {
                        sb.AppendLine(filterNode.Condition.Data + ";");
                    }
                }
            }

            if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data))
            {
                sb.AppendLine(Conditions.Data);
            }

            return sb.ToString();
        }

        // A lazy iterator that yields each declared variable paired with the id from the class
        // attributes, so the name pattern attached to that id applies.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            GridType_Enum gridType = GridType;

            if (gridType == GridType_Enum.DataProviderGrid)
            {
                KBModel model = (KBModel)FormDesignerPart.Model;

                // The item variable takes its type from the data provider's output SDT. It is
                // defined on the whole SDT when OutputCollection is true, and on the root level's
                // collection item otherwise.
                SDT? sdt = ((DataProvider)DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;

                bool collection = ((DataProvider)DataProvider.GetKBObject(model)).GetPropertyValue<bool>("OutputCollection");

                Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varsPart);

                if (collection)
                {
                    Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDT(var, sdt);
                }
                else
                {
                    Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDTLevel(var, sdt, sdt.SDTStructure.Root.CollectionItemName);
                }

                yield return new FormVariable(var, "DataProviderSdtItem");
            }

            // LoadCount and LoadRow are declared for the inferred For each and data provider
            // grids, whose load code uses them.
            if (gridType == GridType_Enum.DataProviderGrid || gridType == GridType_Enum.WithoutBaseTableForEachInfered)
            {
                // Each yield gets a new Variable object, so LoadCount (numeric) and LoadRow
                // (boolean) are separate declarations.
                Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varsPart);
                var.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
                yield return new FormVariable(var, "LoadCount");
                var = new Jalnora.Genexus.Common.Variable(varsPart);
                var.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
                yield return new FormVariable(var, "LoadRow");
            }

            // The SDT variable is declared only when this grid is an SDT grid with no level. Grids
            // at a level reach their SDT through GetMainSDT instead.
            if (GridDefinesSDT())
            {
                Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varsPart);

                SDT? sdt = GridSDT.GetKBObject(FormDesignerPart.Model) as SDT;

                Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDT(var, sdt);

                yield return new FormVariable(var, "SDTVariable");
            }

            // ItemSelected is declared only when ContainsSelectionVariableInLayout returns true.
            if (ContainsSelectionVariableInLayout())
            {
                Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varsPart);
                var.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;

                yield return new FormVariable(var, "ItemSelected");
            }
        }

        // Among the five kinds GridType can return, only SDTGrid gives false.
        public bool RequiresPagingVariables()
        {
            GridType_Enum gridType = GridType;

            // The SDT grid type needs no paging variables.
            return gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid || gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.WithoutBaseTableForEachInfered;
        }

        // True only when filters are shown on demand and at least one FilterNode child exists.
        public bool RequiresSearchVariables()
        {
            var filters = GetChildByType<FiltersNode>();

            if (filters != null && !Jalnora.Common.Collections.Enumerable.IsEmpty<FilterNode>(filters.GetChildrenByType<FilterNode>()) && filters.VisualizationMode == VisualizationModeEnum.OnDemand)
                return true;

            return false;
        }

        // Unlike RequiresSearchVariables, this is true for on-demand filters even when there are
        // no filter children.
        public bool RequiresSearchAction()
        {
            var filters = GetChildByType<FiltersNode>();

            return (filters != null) && (filters.VisualizationMode == VisualizationModeEnum.OnDemand);
        }

        // Writes the grid data block: the conditions from GenerateGridConditionsPropertyValue
        // (null unless the grid has a base table), then the orders, then the search attributes.
        // The orders and search wrappers are always written, even when empty.
        internal void AppendGridData(StringBuilder sb)
        {
            var filters = GetChildByType<FiltersNode>();
            var orders = GetChildByType<OrdersNode>();

            sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue()));
            sb.Append(SDLayoutHelper.BeginGridDataOrders());

            if (orders != null)
            {
                // Each entry from the orders node becomes one order element, listing its
                // attributes with their ascending flags in the given order.
                foreach (var order in orders.GecyviLorptions())
                {
                    sb.Append(SDLayoutHelper.BeginGridDataOrder(order.Description));

                    foreach ((var attr, var ascending) in order.Attributes)
                        sb.Append(SDLayoutHelper.GridDataOrderAttribute(attr, ascending));

                    sb.Append(SDLayoutHelper.EndGridDataOrder());
                }
            }

            sb.Append(SDLayoutHelper.EndGridDataOrders());
            sb.Append(SDLayoutHelper.BeginGridDataSearch());

            // Search attributes are listed only for on-demand filters. Each is the filter's
            // FilterVariable with an ampersand, labelled by the filter's Name.
            if (filters != null && !Jalnora.Common.Collections.Enumerable.IsEmpty<BaseDesignerNode>(filters.Children) && filters.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
                {
                    sb.Append(SDLayoutHelper.GridDataAttribute("&" + filter.GetVariableNameFromId("FilterVariable"), filter.Name));
                }
            }

            sb.Append(SDLayoutHelper.EndGridDataSearch());
            sb.Append(SDLayoutHelper.EndGridData());
        }

        internal string GetSDTCollection()
        {
            // If GetMainSDT returns Main and LevelGridSDT is Lines, the result is &Main.Lines.
            // With an empty level it is just &Main.
            string mainsdt = "&" + GetMainSDT();

            return String.IsNullOrEmpty(LevelGridSDT) ? mainsdt : mainsdt + "." + LevelGridSDT;
        }

        // Resolves the SDT variable this grid reads. A grid that defines the SDT returns its own
        // variable. Otherwise it asks SDTHandlingHelper for the defining node: a grid recurses,
        // and an attributes node gives its level SDT. Any other result throws, with this grid's
        // name and its SDT element in the message.
        internal string? GetMainSDT()
        {
            if (GridDefinesSDT()) return GridSDTVariableName();

            var maincontrol = SDTHandlingHelper.GetSDTDefinerNode(this);

            if (maincontrol is BaseGridNode gridNode) return gridNode.GetMainSDT();
            if (maincontrol is AttributesNode attributesNode) return attributesNode.GetLevelSDT();
            throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, LevelGridSDT)));
        }

        // True only for an SDT grid with an empty LevelGridSDT, i.e. a grid bound to the SDT
        // itself rather than to one of its levels.
        internal bool GridDefinesSDT()
        {
            if (GridType != GridType_Enum.SDTGrid)
                return false;

            if (String.IsNullOrEmpty(LevelGridSDT))
                return true;

            return false;
        }

        internal string GridSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        // Data provider grids are checked against the data provider's output SDT. Any other kind
        // fails if it has an OrdersNode child but no base table, and the error points at this
        // node.
        protected override bool InternalValidateData(OutputMessages output)
        {
            switch (GridType)
            {
                case GridType_Enum.DataProviderGrid:
                    {
                        return ValidateDataProviderGrid(output);
                    }
                default:
                    {
                        if (GridType != GridType_Enum.WithBaseTable && HasChildNodeType(typeof(OrdersNode)))
                        {
                            output.Add(new OutputError(LanviRa.Resources.Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error, new FormDesignerPosition(this)));

                            return false;
                        }

                        break;
                    }
            }

            return true;
        }

        // Checks each variable marked as loaded from the data provider against the output SDT's
        // leaf names. Every mismatch is reported, not just the first, before the method returns
        // false.
        private bool ValidateDataProviderGrid(OutputMessages output)
        {
            bool result = true;

            List<string> validattrs = GetValidNamesFromDataProvider();

            foreach (IGridVariableNode varNode in GridVariables)
            {
                if (varNode.LoadFromDataProvider && !validattrs.Contains(varNode.InternalName))
                {
                    result = false;
                    output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, DataProvider.GetFullQualifiedName(FormDesignerPart.Model))));
                }
            }

            return result;
        }

        // Collects the names of the leaf items that the output SDT's root reports through
        // GetItems. The later Contains call compares names exactly and case-sensitively.
        private List<string> GetValidNamesFromDataProvider()
        {
            List<string> validattrs = new List<string>();

            KBModel model = (KBModel)this.FormDesignerPart.Model;
            foreach (var item in (((KBObject)this.DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT).SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
                validattrs.Add(item.Name);

            return validattrs;
        }

        public override int GetHelpPageId()
        {
            return 20912;
        }
    }
}
