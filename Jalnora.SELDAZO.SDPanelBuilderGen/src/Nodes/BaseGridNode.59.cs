/*
 * Turns a grid node of a panel designer into generated layout XML, event code text and form
 * variable definitions. GridType picks a kind from which of GridSDT, DataProvider, GridAttributes
 * and GridVariables are set, and the load code, variables, paging needs and conditions text all
 * branch on that kind. GetLayout puts fixed-position filters in a table above the grid, and
 * GetGridLayout inserts the summary layout inside the grid element. Load code for data provider
 * and inferred For Each grids counts rows in LoadCount, lets user code skip a row by clearing
 * LoadRow, and pages with the form's start and count variables; GetVariables declares LoadCount
 * and LoadRow for exactly those two kinds.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;

using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Types;
using Artech.Common.Framework;
using Artech.Common.Extensions.Collections;
using Artech.Common.Diagnostics;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Common.Globalization;
using Artech.Common.Helpers;
using Artech.Common.Controls;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Events;
using Artech.Architecture.UI.Framework.Tree;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Services;

using Artech.Core.UI;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.SDPanelBuilderGen.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;

using Artech.Packages.Patterns;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Layers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.Events;
using Artech.Genexus.Common.Objects.Types;
using Artech.Genexus.Common.Types;

using Artech.Packages.Patterns.WorkWithDevices;
using Bitmap = System.Drawing.Bitmap;
using LanviRa.Resources;
using System.Xml;
using LanviRa.Utils;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [VariableDef("LoadCount", VariableVisibilityType_Enum.Private, "LoadCount_{InternalName}", IsUserVariable = true)]
    [ControlDef("GridSummary", ControlType_Enum.Form, ControlVisibilityType_Enum.Static, "GridSummary_{InternalName}", false)]
    [ControlDef("GridFilter", ControlType_Enum.Form, ControlVisibilityType_Enum.Static, "GridFilter_{InternalName}", false)]
    [ControlDef("Grid", ControlType_Enum.Form, ControlVisibilityType_Enum.Static, "{InternalName}", false)]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}", IsUserVariable = true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", IsUserVariable = true)]
    [VariableDef("ItemSelected", VariableVisibilityType_Enum.Private, "ItemSelected_{InternalName}", IsUserVariable = true)]
    [MethodDef("DefaultAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_GridDefaultAction{InternalName}'")]
    [MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.Load")]
    [VariableDef("LoadRow", VariableVisibilityType_Enum.Private, "LoadRow_{InternalName}", IsUserVariable = true)]
    [MethodDef("SubLoadRowVars", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadRowVars{InternalName}'")]
    [MethodDef("UserDefaultAction", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_GridDefaultAction{InternalName}'")]
    public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
    {
        // The caption falls back to the base caption only while InternalName is null or empty, so
        // a named grid shows its name.
        public override string InternalCaption
        {
            get 
            {
                return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
            }
        }

        // Exactly one command is offered; because the method is an iterator, each enumeration
        // creates a new command instance.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandChangeGridLayout();
        }

        // Stored as text in the property bag under its own name; the accepted values come from the
        // NodePropertyDefinition list, and "<default>" is the default.
        [NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
        [System.ComponentModel.DefaultValue("<default>")]
        public string Page
        {
            get { return GetPropertyValue<string>("Page"); }
            set { SetPropertyValue("Page", value); }
        }

        // Holds conditions separated by ';'. GetGridConditions splits the text on ';', while
        // GenerateGridConditionsPropertyValue copies it unchanged.
        [System.ComponentModel.DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }
        
        // Also split on ';', but only by GetGridConditions. Advanced conditions therefore reach
        // the inferred For Each load code and never the grid's conditions property value.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [System.ComponentModel.DefaultValue("")]
        public Code AdvancedConditions
        {
            get { return GetPropertyValue<Code>("AdvancedConditions"); }
            set { SetPropertyValue("AdvancedConditions", value); }
        }

        // The text is emitted unchanged as a "defined by" clause after the where clauses of the
        // inferred For Each.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public ParseAttributesList DefinedBy
        {
            get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
            set { SetPropertyValue("DefinedBy", value); }
        }

        // A set DataProvider outranks every source except GridSDT in GridType. A grid with both a
        // data provider and attributes is therefore a data provider grid.
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Data Source")]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        // In this file BaseTrn is used only as the table named after "For each" in the inferred
        // load code. IsVisibleProperty decides when it is shown.
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [System.ComponentModel.Category("Data Source")]
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(Transaction))]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }

        // A non-null GridSDT makes GridType SDTGrid, whatever else is set.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        [System.ComponentModel.Category("SDT")]
        public KBObjectReference GridSDT
        {
            get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
            set { SetPropertyValue("GridSDT", value); }
        }

        // Names a member path that GetSDTCollection appends to the main SDT variable. When it is
        // non-empty, GridDefinesSDT is false, so the grid declares no SDT variable of its own and
        // GetMainSDT looks for a definer node instead.
        [NodePropertyDefinition]
        [System.ComponentModel.Category("SDT")]
        public string LevelGridSDT
        {
            get { return GetPropertyValue<string>("LevelGridSDT"); }
            set { SetPropertyValue("LevelGridSDT", value); }
        }

        // Has an effect only when an AttributesNode child exists. Top emits the summary row before
        // the data rows on the first page, and Bottom emits it after the loop when the page did
        // not fill.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.Category("Grid Summary")]
        public SummaryLocation_Enum SummaryLocation
        {
            get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
            set { SetPropertyValue("SummaryLocation", value); }
        }

        // Visibility callback for the property grid; any name other than the two handled ones is
        // always visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "BaseTrn":
                    // For example, with no data provider and one grid attribute, BaseTrn is shown;
                    // setting a data provider hides it.
                    return DataProvider == null && !GridAttributes.IsEmpty();
                case "SummaryLocation":
                    // Matches the load code, which reads SummaryLocation only when an
                    // AttributesNode child exists.
                    return GetChildByType<AttributesNode>() != null;
                default: break;
            }
            return true;
        }

        public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {

            FiltersNode filters = GetChildByType<FiltersNode>();

            // The wrapping table is built only for FixedPosition filters with at least one child.
            // In any other case the grid layout is returned alone, so filters add nothing to this
            // layout.
            if (filters != null && filters.VisualizationMode == VisualizationModeEnum.FixedPosition && !filters.Children.IsEmpty())
            {
                // Builds a two-row table named after the GridFilter control: the first row holds
                // the filters' layout and the second holds the grid layout with its summary.
                StringBuilder formattedLayout = new StringBuilder();
                formattedLayout.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter")));
                formattedLayout.Append(SDLayoutHelper.BeginTableRow());
                formattedLayout.Append(SDLayoutHelper.BeginTableCell());
                formattedLayout.Append(filters.GetLayout(s, layoutRoot));
                formattedLayout.Append(SDLayoutHelper.EndTableCell());
                formattedLayout.Append(SDLayoutHelper.EndTableRow());
                formattedLayout.Append(SDLayoutHelper.BeginTableRow());
                formattedLayout.Append(SDLayoutHelper.BeginTableCell());
                formattedLayout.Append(GetGridLayout(s, layoutRoot));
                formattedLayout.Append(SDLayoutHelper.EndTableCell());
                formattedLayout.Append(SDLayoutHelper.EndTableRow());
                formattedLayout.Append(SDLayoutHelper.EndTable());

                return formattedLayout.ToString();
            }
            else
            {
                return GetGridLayout(s, layoutRoot);
            }
        }

        // Builds a high-priority action bar item for the ShowFilters action. It expects a
        // FiltersNode child, whose ShowFilters control and event names are used, and takes the
        // action image from the form's designer settings.
        internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
        {
            SDPanelDesignerSettings settings = (SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

            FiltersNode filters = GetChildByType<FiltersNode>();

            return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
                    SDLayoutHelper.Action(filters.GetControlNameFromId("ShowFilters"),
                       filters.GetEventNameFromId("ShowFilters"),
                       0,0,
                       string.Empty,
                       true,
                       InvisibleModeEnum.CollapseSpace,
                       true, 
                       settings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null) +
                    SDLayoutHelper.EndActionBarItem();
        }
        
        private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The content layout must be well-formed XML with a single root, because it is loaded
            // into an XmlDocument when an attributes node exists.
            string formattedLayout = GetGridContentLayout(s, layoutRoot);

            AttributesNode attr = GetChildByType<AttributesNode>();
            
            if (attr != null)
            {
                // The summary is spliced in as XML. For example, content
                // "<table><grid>X</grid></table>" with summary S becomes
                // "<table><grid>XS</grid></table>", so the summary items are the last children of
                // the first grid element found at any depth.
                XmlDocument doc = new XmlDocument();
                doc.InnerXml = formattedLayout;
                // SelectSingleNode returns the first match in document order, so only that grid
                // element receives the summary.
                XmlNode node = doc.SelectSingleNode("//grid");
                string summaryLayout = attr.GetLayout(s, layoutRoot);
                node.InnerXml = node.InnerXml + summaryLayout;
                formattedLayout = doc.InnerXml;
            }
            return formattedLayout;
        }

        // Returns an empty subroutine body. Every Load body below still calls this subroutine with
        // Do after its user section.
        [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            return string.Empty;
        }

        // Chooses the Load body by GridType. Both base table kinds share one generator, and any
        // other enum value yields null.
        [BaseDesignerNodeMethodImplementer("Load")]
        public string GenerateLoadMethod()
        {
            switch (GridType)
            {
                case GridType_Enum.SDTGrid:
                    return GenerateLoadMethodSDTGrid();
                case GridType_Enum.DataProviderGrid:
                    return GenerateLoadMethodDataProviderGrid();
                case GridType_Enum.WithBaseTableWithVariables:
                case GridType_Enum.WithBaseTableOnlyAttributes:
                    return GenerateLoadMethodWithBaseTable();
                case GridType_Enum.WithoutBaseTableForEachInfered:
                    return GenerateLoadMethodInferredForeach();
                case GridType_Enum.WithoutBaseTable:
                    return GenerateLoadMethodNoBaseTable();
                default:
                    return null;
            }
        }


        // Builds the Load event for a grid fed by a data provider. It iterates the provider's
        // output, counts rows, and applies the start/count window itself unless the provider takes
        // paging parameters.
        private string GenerateLoadMethodDataProviderGrid()
        {
            AttributesNode attr = GetChildByType<AttributesNode>();
            SDForm form = FormDesignerPart.RootElement as SDForm;
            // Throws when the reference does not resolve to a DataProvider object, before any code
            // is generated.
            DataProvider dataprovider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
            if (dataprovider == null)
            {
                throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
            }

            StringBuilder sb = new StringBuilder();
            // LoadCount is reset first so the top summary row and the data rows share one counter.
            sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

            // The top summary is loaded only on the first page (start = 0) and counts as a row.
            // For example, with start 0 and count 10 the summary makes LoadCount 1, and data rows
            // reach LoadCount 2 to 10, so nine data rows are loaded with it.
            if (attr != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                sb.AppendLine(String.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
                sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }


            // Loops over the provider's result with the item variable. GenerateParameterOrdering
            // supplies the argument list.
            sb.AppendLine(String.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"), dataprovider.Name, GenerateParameterOrdering(dataprovider)));
            sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
            // Each item starts out marked to load; the user section or the LoadRowVars subroutine
            // can set LoadRow to False to skip it.
            sb.AppendLine(String.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
            // Grid variable initializers are emitted before the specific load code and the user
            // section, so user code sees the initialized row values.
            AppendInitializeInGridItemsCode(sb);
            AppendSpecificLoadCode(sb);
            UserMethodGeneratorHelper userSectionSubLoadRowVars = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(userSectionSubLoadRowVars.GetUserSectionStart());
            sb.AppendLine(userSectionSubLoadRowVars.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
            // Without paging parameters every item is fetched, and only items whose LoadCount
            // falls in (start, start + count] are loaded; count 0 loads all of them. For example,
            // start 20 and count 10 load items 21 to 30.
            if (!ParametersHelper.ContainsPagingParameters(dataprovider))
            {
                sb.AppendLine(String.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
                sb.AppendLine(String.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
                sb.AppendLine("Else");
                // A skipped item gives its position back, so rows rejected through LoadRow do not
                // use up page slots.
                sb.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }
            else
            {
                // With paging parameters the provider already received count and skip, so every
                // kept item is loaded with no window test.
                sb.AppendLine(String.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
            }
            sb.AppendLine("EndFor");

            // The bottom summary row is added only when fewer rows than count were loaded, which
            // suggests the source ran out before the page filled. With client-side paging, start
            // is added to count, as in the inferred For Each variant.
            if (attr != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // For example, with server paging and count 10, a page that returns 7 items leaves
                // LoadCount at 7, which is below 10, so the summary is loaded. With client paging,
                // start 20, count 10 and 27 items, LoadCount ends at 27, which is below 30, so the
                // summary follows item 27.
                sb.AppendLine(String.Format(ParametersHelper.ContainsPagingParameters(dataprovider) ? "If &{0} < &{1}" : "If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));
                sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
            }
            return sb.ToString();
        }

        // GridType is computed once and passed, together with this grid, to each grid variable
        // node. Their initializers are appended in GridVariables order.
        private void AppendInitializeInGridItemsCode(StringBuilder sb)
        {
            GridType_Enum gridType = GridType;

            foreach (IGridVariableNode node in GridVariables)
            {
                sb.Append(node.InitializeGridVariable(gridType, this));
            }
        }

        // Builds the comma-separated argument list for the provider call from its first signature,
        // leaving out ReturnValue.
        private string GenerateParameterOrdering(DataProvider dataprovider)
        {
            SDForm form = (SDForm)FormDesignerPart.RootElement;
            Signature signature = dataprovider.GetSignatures().FirstOrDefault();

            // Without a signature the call gets no arguments, as in "Udp()".
            if (signature == null)
            {
                return string.Empty;
            }

            // The array is sized to the parameter count minus one slot for ReturnValue.
            string[] parameterOrdering = new string[signature.ParametersCount - 1];
            int i = 0;

            // Parameter order is kept, and only parameters with a non-null Object take a slot.
            foreach (var parameter in signature.Parameters.Where(p => p.Name != "ReturnValue"))
            {
                if (parameter.Object != null)
                {
                    string parameterName = parameter.Name;

                    // Se considera el caso especial de los DP de SDs 
                    if (parameterName == "orderby")
                    {
                        parameterOrdering[i] = "&" + (FormDesignerPart.RootElement as SDForm).GetVariableNameFromId("OrderBy");
                    }
                    else if (parameterName == "count")
                    {
                        // count receives the form's count variable, so the provider is asked for
                        // exactly one page of items.
                        parameterOrdering[i] = "&" + form.GetVariableNameFromId("count");
                    }
                    else if (parameterName == "skip")
                    {
                        // skip receives start. For example, start 20 makes the provider skip the
                        // first 20 items.
                        parameterOrdering[i] = "&" + form.GetVariableNameFromId("start");
                    }
                    else
                    {
                        // Any other parameter is matched to a filter whose InternalName equals the
                        // candidate name derived from the parameter, and receives that filter's
                        // load-event variable.
                        FiltersNode filters = GetChildByType<FiltersNode>();

                        // El caso que quede estaría asociado a search.
                        if (filters != null)
                        {
                            bool found = false;
                            string candidateParameterName = ParametersHelper.CandidateParameterName(parameter);

                            foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
                            {
                                if (filter.InternalName == candidateParameterName)
                                {
                                    parameterOrdering[i] = "&" + filter.GetVariableNameForLoadEvent();
                                    found = true;
                                    break;
                                }
                            }

                            // A parameter that matches no filter stops generation with an error
                            // that names the parameter.
                            if (!found)
                                throw new SDPanelDesignerException(String.Format(Messages.ParameterValueNotFoundForParameter, parameter.Name));
                        }
                    }
                    i++;
                }
            }

            // For example, parameters orderby, skip and one matched to filter F give the form's
            // OrderBy variable, the form's start variable and F's load-event variable, each
            // prefixed with '&' and joined by commas.
            return String.Join(",", parameterOrdering);
        }

        // SDT grids get no loop or counters: only the specific load code, an empty user section
        // and the call to the LoadRowVars subroutine.
        private string GenerateLoadMethodSDTGrid()
        {
            StringBuilder body = new StringBuilder();
            AppendSpecificLoadCode(body);

            UserMethodGeneratorHelper userSection = new UserMethodGeneratorHelper("LoadRowVars");
            body.AppendLine(userSection.GetUserSectionStart());
            body.AppendLine(userSection.GetUserSectionEnd());
            body.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
            return body.ToString();
        }

        // Emits a comment block naming the variables a hand-written load would use, then the user
        // section and subroutine call. No loop or Load command is generated, so the rows must come
        // from user code.
        private string GenerateLoadMethodNoBaseTable()
        {
            StringBuilder body = new StringBuilder();
            body.AppendLine("/* Usage tips:");
            body.AppendLine("&SearchText: Contains the text placed in the search field");
            body.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
            body.AppendLine("&start: Contains the index of the first record that should be loaded");
            body.AppendLine("&count: Contains the amount of records that should be loaded");
            body.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
            body.AppendLine("*/");

            UserMethodGeneratorHelper userSection = new UserMethodGeneratorHelper("LoadRowVars");
            body.AppendLine(userSection.GetUserSectionStart());
            body.AppendLine(userSection.GetUserSectionEnd());
            body.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
            return body.ToString();
        }

        // Yields filter conditions first, then the Conditions pieces, then the AdvancedConditions
        // pieces, in that order.
        private IEnumerable<string> GetGridConditions()
        {
            FiltersNode filters = GetChildByType<FiltersNode>();

            if (filters != null && !filters.Children.IsEmpty())
            {
                // Every filter's condition is yielded, including empty ones. The caller skips
                // empty ones when it emits where clauses, as GenerateGridConditionsPropertyValue
                // does.
                foreach (var filter in filters.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
                {
                    yield return filter;
                }
            }

            if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data))
            {
                // Splitting keeps empty pieces; "A>1;B<2;" yields "A>1", "B<2" and "", so callers
                // have to drop blank items.
                foreach (string condition in Conditions.Data.Split(';'))
                {
                    yield return condition;
                }
            }

            if (AdvancedConditions != null && !String.IsNullOrEmpty(AdvancedConditions.StrCode))
            {
                foreach (string condition in AdvancedConditions.StrCode.Split(';'))
                {
                    yield return condition;
                }
            }
        }

        // Builds the Load event as a For Each over the inferred or named table, with client-side
        // paging that exits once the page is full.
        private string GenerateLoadMethodInferredForeach()
        {
            SDForm form = FormDesignerPart.RootElement as SDForm;
            AttributesNode attr = GetChildByType<AttributesNode>();
            StringBuilder body = new StringBuilder();

            body.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

            // The top summary on the first page works as in the data provider load and also counts
            // as one row.
            if (attr != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                body.AppendLine(String.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
                body.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                body.AppendLine("Load");
                body.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
                body.AppendLine("EndIf");
            }
            // With BaseTrn set, its fully qualified name follows "For each"; otherwise a bare "For
            // each" is emitted. The leading line break puts a blank line before the loop.
            if (BaseTrn != null)
            {
                body.AppendLine(String.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName((KBModel)FormDesignerPart.Model)));
            }
            else
            {
                body.AppendLine("\r\nFor each");
            }

            // Each non-blank condition becomes its own where line. Empty and whitespace-only
            // pieces from the split are dropped here.
            foreach (string cond in GetGridConditions().Where(c => !String.IsNullOrEmpty(c) && c.Trim().Length > 0))
            {
                body.AppendLine(String.Format("where {0}", cond));
            }

            if (DefinedBy != null && !String.IsNullOrEmpty(DefinedBy.Data))
            {
                body.AppendLine(String.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));
            }

            // The counter is increased before the window test, so LoadCount equals the position of
            // the current row among the rows read.
            body.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
            body.AppendLine(String.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
            AppendInitializeInGridItemsCode(body);
            AppendSpecificLoadCode(body);

            UserMethodGeneratorHelper userSection = new UserMethodGeneratorHelper("LoadRowVars");
            body.AppendLine(userSection.GetUserSectionStart());
            body.AppendLine(userSection.GetUserSectionEnd());
            body.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

            // Rows in (start, start + count] are loaded. Once LoadCount passes start + count, Exit
            // ends the For Each, so rows after the page are not read. With start 0 and count 10,
            // rows 1 to 10 load and row 11 exits. With count 0 the first test is always true and
            // Exit is never reached.
            body.AppendLine(String.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
            body.AppendLine(String.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
            body.AppendLine("Load");
            body.AppendLine("Else");
            body.AppendLine(String.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
            body.AppendLine("Exit");
            body.AppendLine("EndIf");
            body.AppendLine("EndIf");
            body.AppendLine("Else");
            // Rows rejected through LoadRow give their position back, as in the data provider
            // load.
            body.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
            body.AppendLine("EndIf");

            body.AppendLine("EndFor");

            // For example, with start 10 and count 10, a table that runs out after 15 rows leaves
            // LoadCount at 15, which is below 20, so the summary is loaded. A full page exits at
            // LoadCount 21 and adds no summary.
            if (attr != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                body.AppendLine(String.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));
                body.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                body.AppendLine("Load");
                body.AppendLine("EndIf");
            }

            return body.ToString();
        }

        // Base table grids get no loop here; only the specific code, the user section and the
        // subroutine call are emitted.
        private string GenerateLoadMethodWithBaseTable()
        {
            StringBuilder body = new StringBuilder();
            AppendSpecificLoadCode(body);
            UserMethodGeneratorHelper userSection = new UserMethodGeneratorHelper("LoadRowVars");
            body.AppendLine(userSection.GetUserSectionStart());
            body.AppendLine(userSection.GetUserSectionEnd());
            body.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
            return body.ToString();
        }

        // Returns true unconditionally, so GenerateDefaultActionMethod always produces a body
        // here.
        public bool ShouldGenerateDefaultAction()
        {
            return true;
        }

        // The user default-action subroutine starts empty; the generated DefaultAction event calls
        // it with Do.
        [BaseDesignerNodeMethodImplementer("UserDefaultAction")]
        public string GenerateDefaultActionUserMethod()
        {
            return String.Empty;
        }

        // The event body is an empty user section named DefaultAction followed by a call to the
        // UserDefaultAction subroutine.
        [BaseDesignerNodeMethodImplementer("DefaultAction")]
        public string GenerateDefaultActionMethod()
        {
            if (ShouldGenerateDefaultAction())
            {
                StringBuilder body = new StringBuilder();
                UserMethodGeneratorHelper userSection = new UserMethodGeneratorHelper("DefaultAction");
                body.AppendLine(userSection.GetUserSectionStart());
                body.AppendLine(userSection.GetUserSectionEnd());
                body.AppendLine("Do " + GetEventNameFromId("UserDefaultAction"));
                return body.ToString();
            }
            return null;
        }

        // No method gets generated parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // User-edited parameters are never kept for any method.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // Recomputed on every read, with this precedence: GridSDT, DataProvider, attributes (with
        // or without variables), no variables, SDT-item variables loaded from an attribute, and
        // anything else. For example, with no SDT, no provider, no attributes and one SDT-item
        // variable with LoadFromAttribute set, the kind is WithoutBaseTableForEachInfered.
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
                    if (!GridVariables.IsEmpty())
                    {
                        return GridType_Enum.WithBaseTableWithVariables;
                    }
                    return GridType_Enum.WithBaseTableOnlyAttributes;
                }
                else if (GridVariables.IsEmpty())
                {
                    return GridType_Enum.WithoutBaseTable;
                }
                else if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.SDTItem && varNode.LoadFromAttribute))
                {
                    return GridType_Enum.WithoutBaseTableForEachInfered;
                }
                else
                {
                    return GridType_Enum.WithoutBaseTable;
                }
            }
        }

        // Produces text only for the two base table kinds and null for every other kind. For
        // example, filters "A>1" and "" with Conditions "B<2" give the line "A>1;" followed by the
        // line "B<2", because empty filter conditions are skipped and Conditions gets no ';'
        // added.
        public string GenerateGridConditionsPropertyValue()
        {
            StringBuilder sb;

            if (GridType == GridType_Enum.WithBaseTableOnlyAttributes || GridType == GridType_Enum.WithBaseTableWithVariables)
            {
                sb = new StringBuilder();

                FiltersNode filters = GetChildByType<FiltersNode>();

                // The filter children are enumerated once to test for any and again to append
                // their conditions.
                if (filters != null && filters.GetChildrenByType<FilterNode>().Count() > 0)
                {
                    using (IEnumerator<FilterNode> filterEQ = filters.GetChildrenByType<FilterNode>().GetEnumerator())
                    {
                        while (filterEQ.MoveNext())
                        {
                            if (!String.IsNullOrEmpty(filterEQ.Current.Condition.Data))
                                sb.AppendLine(filterEQ.Current.Condition.Data + ";");
                        }
                    }
                }

                if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data))
                {
                    sb.AppendLine(Conditions.Data);
                }

                return sb.ToString();
            }

            return null;
        }

        // Yields variables lazily, and one kind can yield several. The id string of each
        // FormVariable matches an id declared in the class's VariableDef attributes.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            GridType_Enum gridType = GridType;
            Variable var;

            if (gridType == GridType_Enum.DataProviderGrid)
            {
                KBModel model = FormDesignerPart.Model;
                // The provider is resolved twice through GetKBObject, once for its output SDT and
                // once for OutputCollection.
                SDT sdt = ((DataProvider)DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
                bool collection = ((DataProvider)DataProvider.GetKBObject(model)).GetPropertyValue<bool>("OutputCollection");

                var = new Variable(varsPart);
                // When OutputCollection is true, the item variable is typed on the whole output
                // SDT; otherwise it is typed on the level named by the root's CollectionItemName.
                if (collection)
                {
                    VariableDefinitionHelper.DefineVariableOnSDT(var, sdt);
                }
                else
                {
                    string levelName = (string)sdt.SDTStructure.Root.CollectionItemName;
                    VariableDefinitionHelper.DefineVariableOnSDTLevel(var, sdt, levelName);
                }
                yield return new FormVariable(var, "DataProviderSdtItem");
            }

            // A numeric LoadCount and a boolean LoadRow are declared for exactly the two kinds
            // whose generated Load code uses them.
            if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
            {
                var = new Variable(varsPart);
                var.Type = eDBType.NUMERIC;
                yield return new FormVariable(var, "LoadCount");

                var = new Variable(varsPart);
                var.Type = eDBType.BOOLEAN;
                yield return new FormVariable(var, "LoadRow");
            }

            // The SDT variable exists only when the grid defines its own SDT, which is also the
            // case in which GetMainSDT returns its name.
            if (GridDefinesSDT())
            {
                var = new Variable(varsPart);
                VariableDefinitionHelper.DefineVariableOnSDT(var, GridSDT.GetKBObject(FormDesignerPart.Model) as SDT);
                yield return new FormVariable(var, "SDTVariable");
            }

            // The boolean selection variable depends only on ContainsSelectionVariableInLayout,
            // not on the grid kind.
            if (ContainsSelectionVariableInLayout())
            {
                var = new Variable(varsPart);
                var.Type = eDBType.BOOLEAN;
                yield return new FormVariable(var, "ItemSelected");
            }
        }

        // True for both kinds without a base table and for data provider grids, which page with
        // start and count. SDT grids and base table grids need no paging variables.
        public bool RequiresPagingVariables()
        {
            var gridType = GridType;

            if (gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.WithoutBaseTableForEachInfered)
            {
                return true;
            }

            return gridType == GridType_Enum.DataProviderGrid;
        }

        public bool RequiresSearchVariables()
        {
            // Search variables are needed only when filters show on the parent and at least one
            // FilterNode child exists.
            FiltersNode filters = GetChildByType<FiltersNode>();
            if (filters != null && filters.VisualizationMode == VisualizationModeEnum.OnParent
                && !filters.GetChildrenByType<FilterNode>().IsEmpty())
                return true;

            return false;
        }

        public bool RequiresSearchAction()
        {
            // A search action is needed for OnDemand filters even when they have no children.
            FiltersNode filters = GetChildByType<FiltersNode>();
            return filters != null && filters.VisualizationMode == VisualizationModeEnum.OnDemand;
        }

        // Writes the grid data element with the conditions property value, which is null for kinds
        // without a base table.
        internal void AppendGridData(StringBuilder sb)
        {
            FiltersNode filters = GetChildByType<FiltersNode>();

            sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue()));
            // The search section is always opened and closed, so it is written even when it stays
            // empty.
            sb.Append(SDLayoutHelper.BeginGridDataSearch());

            // Search attributes are written only for OnParent filters. Each one pairs the filter's
            // FilterVariable, prefixed with '&', with the filter's Name.
            if (filters != null && !filters.Children.IsEmpty()
                && filters.VisualizationMode == VisualizationModeEnum.OnParent)
            {
                foreach (FilterNode filterNode in filters.GetChildrenByType<FilterNode>())
                {
                    sb.Append(SDLayoutHelper.GridDataAttribute(String.Format("&{0}", filterNode.GetVariableNameFromId("FilterVariable")), filterNode.Name));
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataSearch());
            sb.Append(SDLayoutHelper.EndGridData());
        }

        internal string GetSDTCollection()
        {
            // For example, main SDT variable X with LevelGridSDT "Items" gives "&X.Items"; with an
            // empty level it gives "&X".
            string sdtCollection = "&" + GetMainSDT();

            if (!String.IsNullOrEmpty(LevelGridSDT))
            {
                return sdtCollection + "." + LevelGridSDT;
            }
            else
            {
                return sdtCollection;
            }
        }

        internal string GetMainSDT()
        {
            // A grid that defines its own SDT returns its own variable. Otherwise the definer node
            // is asked, recursing through grids, or taking the level SDT of an attributes node.
            if (GridDefinesSDT())
            {
                return GridSDTVariableName();
            }

            BaseDesignerNode node = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);

            if (node != null)
            {
                if (node is BaseGridNode)
                {
                    return ((BaseGridNode)node).GetMainSDT();
                }
                else if (node is AttributesNode)
                {
                    return ((AttributesNode)node).GetLevelSDT();
                }
            }

            // Reached when there is no definer node or it is neither a grid nor an attributes
            // node. The message includes the grid's Name.
            throw new SDPanelDesignerException(String.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, Name));
        }

        /// <summary>
        /// Indica si la grilla se genera en base a su propio SDT.
        /// </summary>
        internal bool GridDefinesSDT()
        {
            // True only for an SDT grid with no level path, which is also the one case where
            // GetVariables declares the SDT variable.
            if (GridType == GridType_Enum.SDTGrid && String.IsNullOrEmpty(LevelGridSDT))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Devuelve el nombre de la variable que contiene el SDT de la grilla.
        /// </summary>
        internal string GridSDTVariableName()
        {
            // The name comes from the SDTVariable id declared on the class.
            return GetVariableNameFromId("SDTVariable");
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            // Only data provider grids are checked; every other kind passes validation.
            if (this.GridType == GridType_Enum.DataProviderGrid)
            {
                return this.ValidateDataProviderGrid(output);
            }
            return true;
        }

        // Checks every variable marked LoadFromDataProvider and does not stop at the first
        // mismatch, so output gets one error per unmatched variable.
        private bool ValidateDataProviderGrid(OutputMessages output)
        {
            bool areValid = true;
            List<string> validNames = this.GetValidNamesFromDataProvider();

            using (IEnumerator<IGridVariableNode> managedVariables = GridVariables.GetEnumerator())
            {
                while (managedVariables.MoveNext())
                {
                    IGridVariableNode current = managedVariables.Current;
                    if (current.LoadFromDataProvider)
                    {
                        // A variable is accepted only if its InternalName exactly matches,
                        // including case, a leaf item name of the provider's output SDT.
                        if (!validNames.Contains(current.InternalName))
                        {
                            // The error message names the variable and the provider's fully
                            // qualified name.
                            output.Add(new OutputError(String.Format(Messages.VariableDoesNotMatchSDTMember, current.InternalName, DataProvider.GetFullQualifiedName((KBModel)FormDesignerPart.Model))));
                            areValid = false;
                        }
                    }
                }
            }

            return areValid;
        }

        /// <summary>
        /// Obtiene los nombres de los ítems hoja del SDT de salida del DP.
        /// </summary>
        private List<string> GetValidNamesFromDataProvider()
        {
            List<string> validDefinitions = new List<string>();
            KBModel model = this.FormDesignerPart.Model;
            DataProvider dp = (DataProvider)this.DataProvider.GetKBObject(model);
            // Names come from the provider's output SDT, resolved in the same model as the form.
            SDT outputSdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;

            // Only items returned by the root's GetItems that are leaf items count, so group items
            // never match a variable.
            var items = from i in outputSdt.SDTStructure.Root.GetItems<SDTItem>()
                        where i.IsLeafItem
                        select i;

            foreach (SDTItem leafItem in items)
            {
                validDefinitions.Add(leafItem.Name);
            }

            return validDefinitions;
        }

        public override int GetHelpPageId()
        {
            // A fixed help page id for this node type.
            return 20912;
        }
    }
}
