/*
 * Generates the pieces a panel grid needs: layout markup, Load and default-action event code as
 * text, the variables those events use, and validation messages. GridType picks one of five
 * loading strategies from the node's properties. GridSDT wins, then DataProvider, then grid
 * attributes, then grid variables. Most generators read the same stored properties and child nodes
 * (FiltersNode, AttributesNode, OrdersNode), and the paging variables start, count and OrderBy of
 * the root SDForm. Controls, variables and methods are declared by id in the class attributes, and
 * the generators refer to them through GetControlNameFromId, GetVariableNameFromId and
 * GetEventNameFromId.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("Grid", ControlType_Enum.SFLGrid, ControlVisibilityType_Enum.Persistent, "{InternalName}", false)]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Persistent, "DP_SDT_ITEM_{InternalName}", true)]
    [ControlDef("GridFilter", ControlType_Enum.SFLGrid, ControlVisibilityType_Enum.Persistent, "GridFilter_{InternalName}", false)]
    [ControlDef("GridSummary", ControlType_Enum.SFLGrid, ControlVisibilityType_Enum.Persistent, "GridSummary_{InternalName}", false)]
    [VariableDef("ItemSelected", VariableVisibilityType_Enum.Persistent, "ItemSelected_{InternalName}", true)]
    [VariableDef("LoadRow", VariableVisibilityType_Enum.Persistent, "LoadRow_{InternalName}", true)]
    [MethodDef("SubLoadRowVars", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_LoadRowVars{InternalName}'", false)]
    [MethodDef("DefaultAction", MethodType_Enum.Action, MethodVisibilityType_Enum.PersistentPrivate, "'E_GridDefaultAction{InternalName}'", false)]
    [MethodDef("UserDefaultAction", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_GridDefaultAction{InternalName}'", false)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Persistent, "{InternalName}_SDT", true)]
    [MethodDef("Load", MethodType_Enum.Action, MethodVisibilityType_Enum.PersistentPrivate, "{InternalName}.Load", false)]
    [VariableDef("LoadCount", VariableVisibilityType_Enum.Persistent, "LoadCount_{InternalName}", true)]
    abstract public partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
    {
        // Falls back to the base caption while InternalName is null or empty, so an unnamed node
        // still shows a caption.
        override public string InternalCaption => string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;

        // Offers a single command, the grid layout change, to the designer.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandChangeGridLayout(); 
        }

        // The value list allows "<default>", "<unlimited>" or any entered value, and "<default>"
        // is the starting value.
        [DefaultValue("<default>")]
        [NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
        public string Page
        {
            get { return GetPropertyValue<string>(nameof(Page)); }
            set { SetPropertyValue(nameof(Page), value);  }
        }

        // Holds semicolon-separated conditions. GetGridConditions turns them into separate where
        // clauses, and GenerateGridConditionsPropertyValue copies them unchanged into the grid
        // data.
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        [DefaultValue("")]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>(nameof(Conditions)); }
            set { SetPropertyValue(nameof(Conditions), value); }
        }

        // StrCode is split on ';' into extra where clauses, but only for the inferred For each.
        // GenerateGridConditionsPropertyValue leaves these conditions out.
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        [DefaultValue("")]
        public Common.Code AdvancedConditions
        {
            get { return GetPropertyValue<Common.Code>(nameof(AdvancedConditions)); }
            set { SetPropertyValue(nameof(AdvancedConditions), value); }
        }

        // When Data is non-empty, it is written as a "defined by" clause after the where clauses
        // of the inferred For each.
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public ParseAttributesList DefinedBy
        {
            get { return GetPropertyValue<ParseAttributesList>(nameof(DefinedBy)); }
            set { SetPropertyValue(nameof(DefinedBy), value); }
        }

        // When set and GridSDT is not, GridType becomes DataProviderGrid and the BaseTrn property
        // is hidden.
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [Category("Data Source")]
        [NodePropertyDefinition]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>(nameof(DataProvider)); }
            set { SetPropertyValue(nameof(DataProvider), value); }
        }

        // Visible only without a DataProvider and with grid attributes (see IsVisibleProperty). In
        // the inferred For each, its fully qualified name follows "For each".
        [Category("Data Source")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [KBObjectReferenceSettings(typeof(Transaction))]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>(nameof(BaseTrn)); }
            set { SetPropertyValue(nameof(BaseTrn), value); }
        }

        // Takes precedence over every other data source: any non-null value makes GridType
        // SDTGrid.
        [NodePropertyDefinition]
        [Category("SDT")]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference GridSDT
        {
            get { return GetPropertyValue<KBObjectReference>(nameof(GridSDT)); }
            set { SetPropertyValue(nameof(GridSDT), value); }
        }

        // Resolves GridSDT against the current model. It yields null when no reference is set or
        // when the referenced object is not an SDT.
        public SDT BasedOnSdtObject
        {
            get { 
                return GridSDT?.GetKBObject(FormDesignerPart.Model) as SDT; 
            } 
        }

        // When empty, an SDT grid declares its own SDTVariable (GridDefinesSDT). When set,
        // GetSDTCollection appends it as a member path to the main SDT variable.
        [Category("SDT")]
        [NodePropertyDefinition]
        public string LevelGridSDT
        {
            get { return GetPropertyValue<string>(nameof(LevelGridSDT)); }
            set { SetPropertyValue(nameof(LevelGridSDT), value); }
        }

        // Top or Bottom decides whether the looping Load events emit the summary row before or
        // after the data rows. It only matters, and is only visible, when an AttributesNode child
        // exists.
        [Category("Grid Summary")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public SummaryLocation_Enum SummaryLocation
        {
            get { return GetPropertyValue<SummaryLocation_Enum>(nameof(SummaryLocation)); }
            set { SetPropertyValue(nameof(SummaryLocation), value); }
        }

        // Unnamed properties are always visible. Only BaseTrn and SummaryLocation depend on the
        // current state of the node.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "BaseTrn":
                    return DataProvider == null && !GridAttributes.IsEmpty();
                case "SummaryLocation":

                    return GetChildByType<AttributesNode>() != null;
                default:
                    return true;
            }
        }

        // Wraps the filters and the grid in a two-row table named after the GridFilter control.
        // This happens only when a FiltersNode has children and uses FixedPosition; in every other
        // case the plain grid layout is returned.
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            FiltersNode filters = GetChildByType<FiltersNode>();
            if (filters != null && !filters.Children.IsEmpty() && filters.VisualizationMode == VisualizationModeEnum.FixedPosition)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(Helpers.SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridFilter"), null, null));
                sb.Append(Helpers.SDLayoutHelper.BeginTableRow());
                sb.Append(Helpers.SDLayoutHelper.BeginTableCell());
                sb.Append(filters.GetLayout(s, layoutRoot));
                sb.Append(Helpers.SDLayoutHelper.EndTableCell());
                sb.Append(Helpers.SDLayoutHelper.EndTableRow());
                sb.Append(Helpers.SDLayoutHelper.BeginTableRow());
                sb.Append(Helpers.SDLayoutHelper.BeginTableCell());
                sb.Append(GetGridLayout(s, layoutRoot));
                sb.Append(Helpers.SDLayoutHelper.EndTableCell());
                sb.Append(Helpers.SDLayoutHelper.EndTableRow());

                sb.Append(Helpers.SDLayoutHelper.EndTable());
                return sb.ToString();
            }
            return GetGridLayout(s, layoutRoot);
        }

        // Builds a high-priority action bar item bound to the ShowFilters control and event of the
        // FiltersNode child. It uses the filter image configured in the panel designer settings.
        internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
        {
            SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            FiltersNode filters = GetChildByType<FiltersNode>();
            return SDLayoutHelper.BeginActionBarItem(Helpers.ToolbarActionPriority.High) +
                SDLayoutHelper.Action(filters.GetControlNameFromId("ShowFilters"), filters.GetEventNameFromId("ShowFilters"),
                    0, 0, string.Empty, true, Helpers.InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage, null, Helpers.ImagePositionEnum.AboveText, null)
                + SDLayoutHelper.EndActionBarItem();
        }

        // Parses the grid content layout as XML and appends the AttributesNode layout to the inner
        // XML of the first grid element. The result is the reserialized document, so the
        // attributes layout ends up inside the grid element rather than after it.
        private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            string gridLayout = this.GetGridContentLayout(s, layoutRoot);
            AttributesNode attNode = GetChildByType<AttributesNode>();
            if (attNode != null)
            {
                XmlDocument doc = new XmlDocument();
                doc.InnerXml = gridLayout;
                XmlNode controlRoot = doc.SelectSingleNode("//grid");
                string gridAttrLayout = attNode.GetLayout(s, layoutRoot);
                controlRoot.InnerXml = controlRoot.InnerXml + gridAttrLayout;
                return doc.InnerXml;
            }
            return gridLayout;
        }

        // Returns an empty body, so the generated LoadRowVars subroutine starts out empty for the
        // user to fill.
        [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            return string.Empty;
        }

        // Dispatches on GridType to one of the five strategy generators. An unrecognized value
        // yields null.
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

        // Builds a loop over the Data Provider output. LoadCount numbers the rows as they are
        // read. LoadRow lets the user section and the LoadRowVars subroutine drop a row. If the
        // Data Provider has no paging parameters, the loop loads only the rows of the requested
        // page. The optional summary row is loaded before or after the data rows.
        private string GenerateLoadMethodDataProviderGrid()
        {
            SDForm sdNode = FormDesignerPart.RootElement as SDForm;
            // Reached through GridType only when DataProvider is set. The reference must still
            // resolve to a DataProvider object, otherwise generation stops with an exception.
            DataProvider dpNode = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
            if (dpNode == null)
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDDataProviderMustBeSpecified);

            StringBuilder dataBuilder = new StringBuilder();
            // Resets the row counter on every Load, because the paging tests below compare against
            // it.
            dataBuilder.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
            // A top summary is loaded only on the first page (start = 0), and it is counted. That
            // shifts the data rows by one, so the page window still covers the same number of
            // loaded items.
            if (GetChildByType<AttributesNode>() != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                dataBuilder.AppendLine(String.Format("If &{0} = 0", sdNode.GetVariableNameFromId("start")));
                dataBuilder.AppendLine($"{this.GetControlNameFromId("Grid")}.ItemLayout = \"{this.GetControlNameFromId("GridSummary")}\"");
                dataBuilder.AppendLine("Load");
                dataBuilder.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
                dataBuilder.AppendLine("EndIf");
            }

            // The Udp call gets its arguments from GenerateParameterOrdering, in signature order.
            // It may get none when the Data Provider has no signature.
            dataBuilder.AppendLine(String.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"), dpNode.Name, GenerateParameterOrdering(dpNode)));
            // Counted before any filtering, so LoadCount is the ordinal of the current item among
            // the items read so far.
            dataBuilder.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
            // Every item starts as loadable. The user section and LoadRowVars can set LoadRow to
            // False to skip it.
            dataBuilder.AppendLine(String.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
            AppendInitializeInGridItemsCode(dataBuilder);
            this.AppendSpecificLoadCode(dataBuilder);
            // Emits an empty user section between its markers, followed by the call to the
            // LoadRowVars subroutine, for each item.
            UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("LoadRowVars");
            dataBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
            dataBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
            dataBuilder.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");

            // Without paging parameters the Data Provider returns every item, so the generated
            // code windows the page itself. With them, the provider already returns one page, and
            // each kept item is loaded directly.
            if (!ParametersHelper.ContainsPagingParameters(dpNode))
            {
                dataBuilder.AppendLine(String.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
                // Loads only items numbered start+1 to start+count, for example 21 to 30 when
                // start = 20 and count = 10. A count of 0 loads everything.
                dataBuilder.AppendLine(String.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sdNode.GetVariableNameFromId("start"), sdNode.GetVariableNameFromId("count")));
                dataBuilder.AppendLine("Load");
                dataBuilder.AppendLine("EndIf");
                dataBuilder.AppendLine("Else");
                // A skipped item gives back its number, so that the page window counts only rows
                // that were actually kept.
                dataBuilder.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
                dataBuilder.AppendLine("EndIf");
            }
            else
                dataBuilder.AppendLine("Load");
            // Ends the loop over the Data Provider items.
            dataBuilder.AppendLine("EndFor");

            // The bottom summary is considered only when an AttributesNode child exists.
            if (GetChildByType<AttributesNode>() != null)
            {
                if (SummaryLocation == SummaryLocation_Enum.Bottom)
                {
                    // The bottom summary is added only when the page was not filled, that is, on
                    // the last page. When rows are windowed here, the comparison includes start,
                    // as in the inferred For each variant.
                    if (!ParametersHelper.ContainsPagingParameters(dpNode))
                        dataBuilder.AppendLine(String.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdNode.GetVariableNameFromId("count"), sdNode.GetVariableNameFromId("start")));
                    else
                        dataBuilder.AppendLine(String.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), sdNode.GetVariableNameFromId("count")));
                    // Switches the grid item layout to the summary layout for the one extra row
                    // loaded next.
                    dataBuilder.AppendLine($"{this.GetControlNameFromId("Grid")}.ItemLayout = \"{this.GetControlNameFromId("GridSummary")}\"");
                    dataBuilder.AppendLine("Load");
                    dataBuilder.AppendLine("EndIf");
                }
            }

            // Returns the generated Load event code as text.
            return dataBuilder.ToString();
        }

        // Each grid variable adds its own initialization code, chosen for this grid type. GridType
        // is evaluated once, before the loop.
        private void AppendInitializeInGridItemsCode(StringBuilder sb)
        {
            GridType_Enum type = GridType;
            foreach (IGridVariableNode varNode in GridVariables)
            {
                sb.Append(varNode.InitializeGridVariable(type, this));
            }
        }

        // Builds the Udp argument list from the first signature, leaving out ReturnValue.
        // Parameters named orderby, count or skip (any case) map to the root OrderBy, count and
        // start variables. Every other parameter must match, by candidate name, a filter whose
        // load variable it receives, or generation throws. With no FiltersNode, or when a
        // parameter has no Object, the slot stays null and String.Join writes it as empty.
        // Example: (skip, count, CustomerName, ReturnValue) with a CustomerName filter gives
        // "&start,&count,&<filter variable>". Without a signature the result is empty.
        private string GenerateParameterOrdering(DataProvider dataprovider)
        {
            SDForm sdNode = (SDForm)FormDesignerPart.RootElement;
            Jalnora.Genexus.Common.Objects.Signature signature = dataprovider.GetSignatures().FirstOrDefault();
            if (signature != null)
            {
                int i = 0;
                // Sized on the premise that the signature counts exactly one ReturnValue parameter
                // among its parameters.
                string[] directionVars = new string[signature.ParametersCount - 1]; //Excluding returnvalue 
                foreach (Parameter parm in signature.Parameters.Where(p => p.Name != "ReturnValue"))
                {
                    if (parm.Object != null)
                    {
                        string lowerTypeName = parm.Name.ToLowerInvariant();
                        if (lowerTypeName == "orderby")
                        {
                            directionVars[i] = "&" + sdNode.GetVariableNameFromId("OrderBy");
                        }
                        else if (lowerTypeName == "count")
                        {
                            directionVars[i] = "&" + sdNode.GetVariableNameFromId("count");
                        }
                        else if (lowerTypeName == "skip")
                        {
                            directionVars[i] = "&" + sdNode.GetVariableNameFromId("start");
                        }
                        else
                        {
                            FiltersNode filterNode = this.GetChildByType<FiltersNode>();
                            if (filterNode != null)
                            {
                                bool found = false;
                                string parmName = ParametersHelper.CandidateParameterName(parm);
                                foreach (FilterNode filter in filterNode.GetChildrenByType<FilterNode>())
                                {
                                    if (filter.InternalName == parmName)
                                    {
                                        directionVars[i] = "&" + filter.GetVariableNameForLoadEvent();
                                        found = true;
                                        break;
                                    }
                                }
                                if (!found)
                                    throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.ParameterValueNotFoundForParameter, parm.Name));
                            }
                        }
                    }
                    // Advances for every parameter, so each argument stays in its parameter's slot.
                    i++;
                }
                // Joins the slots with commas, so positions match the signature order even when
                // some slots are null.
                return String.Join(",", directionVars);
            }
            return string.Empty;
        }

        // SDT grids get no generated loop. Only the specific load code, an empty user section and
        // the call to the LoadRowVars subroutine are emitted.
        private string GenerateLoadMethodSDTGrid()
        {
            StringBuilder sb = new StringBuilder();
            this.AppendSpecificLoadCode(sb);
            UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
            sb.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
            sb.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");

            return sb.ToString();
        }

        // Emits no loading code, only a generated comment. It lists the search and paging
        // variables the user's own code must honor, then an empty user section and the LoadRowVars
        // call.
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
            UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
            sb.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
            sb.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");
            return sb.ToString();
        }

        // Yields conditions lazily in a fixed order: filter conditions, then Conditions split on
        // ';', then AdvancedConditions split on ';'. For example, Conditions "Price > 10;Stock >
        // 0" yields two separate conditions.
        private IEnumerable<string> GetGridConditions()
        {
            // Filter conditions are taken only when the FiltersNode has children.
            FiltersNode filterNode = GetChildByType<FiltersNode>();
            if (filterNode != null && !filterNode.Children.IsEmpty())
            {
                foreach (string condition in filterNode.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
                {
                    yield return condition;
                }
            }

            // Skipped when Conditions is null or holds no data.
            if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
            {
                string[] conditionsArray = Conditions.Data.Split(';');
                foreach (string condition in conditionsArray)
                {
                    yield return condition;
                }
            }

            // Skipped when AdvancedConditions is null or its code is empty.
            if (AdvancedConditions != null && !string.IsNullOrEmpty(AdvancedConditions.StrCode))
            {
                string[] conditionsArrayCustom = AdvancedConditions.StrCode.Split(';');
                foreach (string condition in conditionsArrayCustom)
                {
                    yield return condition;
                }
            }
        }

        // Generates a For each whose rows are counted and paged by hand, like the Data Provider
        // variant. Here the window test is always emitted, and the loop exits as soon as the
        // counter passes the page.
        private string GenerateLoadMethodInferredForeach()
        {
            // The root form supplies the start and count variables used in the paging tests.
            SDForm sdNode = FormDesignerPart.RootElement as SDForm;
            AttributesNode attNode = GetChildByType<AttributesNode>();
            StringBuilder sb = new StringBuilder();

            // Resets the row counter before any summary or data row is counted.
            sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

            // Same first-page top summary as the Data Provider variant, counted so the data window
            // shifts by one.
            if (attNode != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                sb.AppendLine(String.Format("If &{0} = 0", sdNode.GetVariableNameFromId("start")));
                sb.AppendLine($"{this.GetControlNameFromId("Grid")}.ItemLayout = \"{this.GetControlNameFromId("GridSummary")}\"");
                sb.AppendLine("Load");
                sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }

            // Names the base transaction when BaseTrn is set. Otherwise the bare "For each" leaves
            // the base table to be inferred from the loop body. The leading line break separates
            // the loop from the code before it.
            if (BaseTrn != null)
                sb.AppendLine(string.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model)));
            else
                sb.AppendLine("\r\nFor each");

            // One where line per condition, in the order GetGridConditions yields them.
            foreach (string condition in GetGridConditions())
            {
                sb.AppendLine(string.Format("where {0}", condition));
            }

            // The "defined by" clause is added only when DefinedBy has data.
            if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
            {
                sb.AppendLine(string.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));
            }

            // Counts every row read, before the user code can reject it.
            sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));

            // Each row starts as loadable, so only the user code can drop it.
            sb.AppendLine(String.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

            // Initializes the grid variables first, so the user section below sees them.
            AppendInitializeInGridItemsCode(sb);

            this.AppendSpecificLoadCode(sb);

            // The user section and the LoadRowVars call run for each row, before the page test
            // reads LoadRow.
            UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("LoadRowVars");

            sb.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
            sb.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
            sb.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");

            // The outer test keeps rows whose LoadRow is still True; a rejected row gives back its
            // number in the Else branch.
            sb.AppendLine(String.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
            // Loads rows start+1 to start+count, or every row when count = 0. For example, start =
            // 0 and count = 10 loads rows 1 to 10.
            sb.AppendLine(String.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sdNode.GetVariableNameFromId("start"), sdNode.GetVariableNameFromId("count")));
            sb.AppendLine("Load");
            sb.AppendLine("Else");
            // Rows before the window are passed over. The first row past start+count ends the
            // loop, so row 11 in the example stops the For each.
            sb.AppendLine(String.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdNode.GetVariableNameFromId("start"), sdNode.GetVariableNameFromId("count")));
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("Else");
            sb.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
            sb.AppendLine("EndIf");

            // Ends the For each over the base table.
            sb.AppendLine("EndFor");

            // The bottom summary is considered only when an AttributesNode child exists.
            if (attNode != null)
            {
                if (SummaryLocation == SummaryLocation_Enum.Bottom)
                {
                    // Loads the bottom summary only when the page came out short. With start = 20
                    // and count = 10, 25 rows gives 25 < 30 and adds the summary, while a full 30
                    // does not.
                    sb.AppendLine(String.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdNode.GetVariableNameFromId("count"), sdNode.GetVariableNameFromId("start")));
                    sb.AppendLine($"{this.GetControlNameFromId("Grid")}.ItemLayout = \"{this.GetControlNameFromId("GridSummary")}\"");
                    sb.AppendLine("Load");
                    sb.AppendLine("EndIf");
                }
            }

            // Returns the generated Load event code as text.
            return sb.ToString();
        }

        // Base-table grids get no loop here. Their conditions reach the grid data through
        // GenerateGridConditionsPropertyValue instead.
        private string GenerateLoadMethodWithBaseTable()
        {
            StringBuilder sb = new StringBuilder();
            this.AppendSpecificLoadCode(sb);
            UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("LoadRowVars");

            sb.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
            sb.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());

            sb.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");
            return sb.ToString();
        }

        // Returns an empty body, so the user default action subroutine starts out empty.
        [BaseDesignerNodeMethodImplementer("UserDefaultAction")]
        public string GenerateDefaultActionUserMethod()
        {
            return string.Empty;
        }

        // Returns true, so GenerateDefaultActionMethod produces a body.
        public bool ShouldGenerateDefaultAction()
        {
            return true;
        }

        // Emits an empty user section, then the call to the UserDefaultAction subroutine. Returns
        // null when ShouldGenerateDefaultAction is false.
        [BaseDesignerNodeMethodImplementer("DefaultAction")]
        public string GenerateDefaultActionMethod()
        {
            if (ShouldGenerateDefaultAction())
            {
                StringBuilder sb = new StringBuilder();
                UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("DefaultAction");
                sb.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
                sb.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
                sb.AppendLine($"Do {GetEventNameFromId("UserDefaultAction")}");
                return sb.ToString();
            }
            return null;
        }

        // Returns null for every method.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Returns false for every method definition.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // Checks in a fixed order. With no SDT, no Data Provider, no grid attributes and at least
        // one variable that is based on an attribute and loaded from it, the result is
        // WithoutBaseTableForEachInfered. Grid variables with no such variable, and no grid
        // variables at all, both give WithoutBaseTable.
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
                else if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute && varNode.LoadFromAttribute))
                {
                    return GridType_Enum.WithoutBaseTableForEachInfered;
                }
                else
                {
                    return GridType_Enum.WithoutBaseTable;
                }
            }
        }

        // Returns a value only for base-table grids. Each non-empty filter condition is written on
        // its own line ending in ';', and then Conditions.Data is written unchanged. For example,
        // filter "A > 1" and Conditions "B = 2" give "A > 1;" and "B = 2" on separate lines. Other
        // grid types get null.
        public string GenerateGridConditionsPropertyValue()
        {
            if (GridType == GridType_Enum.WithBaseTable)
            {
                StringBuilder sb = new StringBuilder();

                FiltersNode filterNode = GetChildByType<FiltersNode>();

                if (filterNode != null && filterNode.GetChildrenByType<FilterNode>().Count() > 0)
                {
                    foreach (FilterNode filter in filterNode.GetChildrenByType<FilterNode>())
                    {
                        if (!string.IsNullOrEmpty(filter.Condition.Data))
                            sb.AppendLine(filter.Condition.Data + ";");
                    }
                }

                if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
                {
                    sb.AppendLine(Conditions.Data);
                }

                return sb.ToString();
            }
            return null;
        }

        // Yields, lazily and each as a new Variable, the variables the generated events refer to.
        // These are the Data Provider item, LoadCount and LoadRow for the two looping types, the
        // grid SDT variable, and the selection flag.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            GridType_Enum gridType = GridType;
            Variable variable;

            if (gridType == GridType_Enum.DataProviderGrid)
            {
                KBModel model = FormDesignerPart.Model;
                // Both the item's type and the collection flag come from the Data Provider's
                // OutputSDT and OutputCollection properties.
                SDT sdt = DataProvider.GetKBObject(model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
                bool dataProviderOutputsCollection = DataProvider.GetKBObject(model).GetPropertyValue<bool>("OutputCollection");
                variable = new Variable(varsPart);
                // A collection output types the item on the whole SDT. Otherwise the item is typed
                // on the level named by the root's collection item name.
                if (dataProviderOutputsCollection)
                    VariableDefinitionHelper.DefineVariableOnSDT(variable, sdt);
                else
                    VariableDefinitionHelper.DefineVariableOnSDTLevel(variable, sdt, sdt.SDTStructure.Root.CollectionItemName);
                yield return new FormVariable(variable, "DataProviderSdtItem");
            }

            // Only the two looping strategies emit code that uses LoadCount and LoadRow.
            if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
            {
                variable = new Variable(varsPart);
                variable.Type = eDBType.NUMERIC;
                yield return new FormVariable(variable, "LoadCount");

                variable = new Variable(varsPart);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "LoadRow");
            }

            // Declared only when the grid is an SDT grid without a level path, that is, when it
            // owns the SDT.
            if (GridDefinesSDT())
            {
                variable = new Variable(varsPart);
                VariableDefinitionHelper.DefineVariableOnSDT(variable, BasedOnSdtObject);
                yield return new FormVariable(variable, "SDTVariable");
            }

            // Declared only when ContainsSelectionVariableInLayout reports a selection variable.
            if (ContainsSelectionVariableInLayout())
            {
                variable = new Variable(varsPart);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "ItemSelected");
            }
        }

        // True for the types whose generated or hand-written Load code pages by start and count:
        // both without-base-table types and the Data Provider grid.
        public bool RequiresPagingVariables()
        {
            GridType_Enum type = GridType;
            if (type == GridType_Enum.WithoutBaseTable || type == GridType_Enum.WithoutBaseTableForEachInfered)
            {
                return true;
            }
            return type == GridType_Enum.DataProviderGrid;
        }

        // Search variables are needed only in Search mode and only when there is at least one
        // filter.
        public bool RequiresSearchVariables()
        {
            FiltersNode filters = GetChildByType<FiltersNode>();
            if (filters != null &&
                filters.VisualizationMode == VisualizationModeEnum.Search)
            {
                return !filters.GetChildrenByType<FilterNode>().IsEmpty();
            }
            return false;
        }

        // True only when filters are shown on demand.
        public bool RequiresSearchAction()
        {
            FiltersNode filters = GetChildByType<FiltersNode>();
            return filters != null && filters.VisualizationMode == VisualizationModeEnum.OnDemand;
        }

        // Writes the grid data block. It contains the base-table conditions (null for other
        // types), one order entry per OrdersNode option with its attribute and direction pairs,
        // and the filter variables as search fields. The orders and search sections are written
        // even when empty.
        internal void AppendGridData(StringBuilder sb)
        {
            FiltersNode filters = GetChildByType<FiltersNode>();
            OrdersNode orders = GetChildByType<OrdersNode>();
            sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue()));
            sb.Append(SDLayoutHelper.BeginGridDataOrders());
            if (orders != null)
            {
                foreach (OrderOption option in orders.GecyviLorptions())
                {
                    sb.Append(SDLayoutHelper.BeginGridDataOrder(option.Description));
                    foreach ((Jalnora.Genexus.Common.Objects.Attribute att, bool ascending) in option.Attributes)
                    {
                        sb.Append(SDLayoutHelper.GridDataOrderAttribute(att, ascending));
                    }
                    sb.Append(SDLayoutHelper.EndGridDataOrder());
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataOrders());
            sb.Append(SDLayoutHelper.BeginGridDataSearch());
            // Search fields are listed only in Search mode and only when the FiltersNode has
            // children.
            if (filters != null && !filters.Children.IsEmpty() && filters.VisualizationMode == VisualizationModeEnum.Search)
            {
                foreach (FilterNode f in filters.GetChildrenByType<FilterNode>())
                {
                    sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", f.GetVariableNameFromId("FilterVariable")), f.Name));
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataSearch());
            sb.Append(SDLayoutHelper.EndGridData());
        }

        // Returns "&" plus the main SDT variable name, followed by ".LevelGridSDT" when a level is
        // set. For example, a main variable X with level Items gives "&X.Items".
        internal string GetSDTCollection()
        {
            string sdt = $"&{GetMainSDT()}";

            if (!string.IsNullOrEmpty(LevelGridSDT))
                return $"{sdt}.{LevelGridSDT}";
            else
                return sdt;
        }

        // Uses this grid's own SDT variable when it defines one. Otherwise it asks the definer
        // node: an enclosing grid resolves recursively, an AttributesNode supplies its level SDT,
        // and anything else throws.
        internal string GetMainSDT()
        {
            if (GridDefinesSDT())
            {
                return GridSDTVariableName();
            }

            BaseDesignerNode nodeInTree = (BaseDesignerNode)Helpers.SDTHandlingHelper.GetSDTDefinerNode(this);

            if (nodeInTree is BaseGridNode)
            {
                return ((BaseGridNode)nodeInTree).GetMainSDT();
            }

            if (nodeInTree is AttributesNode)
            {
                return ((AttributesNode)nodeInTree).GetLevelSDT();
            }

            throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, LevelGridSDT)));
        }

        // True only for an SDT grid with an empty LevelGridSDT.
        internal bool GridDefinesSDT()
        {
            if (GridType != GridType_Enum.SDTGrid)
            {
                return false;
            }
            return string.IsNullOrEmpty(LevelGridSDT);
        }

        // Variable name for the SDTVariable id declared in the class attributes.
        internal string GridSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        // Data Provider grids validate only their variables against the provider output. Every
        // other grid type checks only for an OrdersNode.
        protected override bool InternalValidateData(OutputMessages output)
        {

            if (GridType == GridType_Enum.DataProviderGrid)
            {
                return ValidateDataProviderGrid(output);
            }
            else
            {
                if (GridType != GridType_Enum.WithBaseTable && this.HasChildNodeType(typeof(OrdersNode)))
                {
                    // Orders node both for SD and the transaction grid it's only valid for a transaction(Base Table)
                    output.Add(new OutputError(LanviRa.Resources.Messages.OnlyGridsWithBaseTableCanContainOrdersInSD,
                                               MessageLevel.Error,
                                               new FormDesignerPosition(this)));
                    // The check stops at the first error, so only one message is added.
                    return false;
                }
                return true;
            }
        }

        // Each grid variable loaded from the Data Provider must match a leaf item name of the
        // output SDT root exactly. Every mismatch adds an error and checking continues, so all
        // mismatches are reported together.
        private bool ValidateDataProviderGrid(OutputMessages output)
        {
            bool areValid = true;
            List<string> validDPParameters = GetValidNamesFromDataProvider();
            foreach (IGridVariableNode varNode in GridVariables)
            {
                if (varNode.LoadFromDataProvider && !validDPParameters.Contains(varNode.InternalName))
                {
                    output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, DataProvider.GetFullQualifiedName(FormDesignerPart.Model))));
                    areValid = false;
                }
            }

            return areValid;
        }

        // Collects the names of the leaf items returned by the output SDT root, in the order they
        // are returned.
        private List<string> GetValidNamesFromDataProvider()
        {
            List<string> validIdentifiers = new List<string>();

            KBModel model = this.FormDesignerPart.Model;

            SDT dpSDTOutput = (DataProvider.GetKBObject(model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model)) as SDT;

            foreach (SDTItem item in dpSDTOutput.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
                validIdentifiers.Add(item.Name);

            return validIdentifiers;
        }

        // Returns a fixed help page id.
        public override int GetHelpPageId()
        {
            return 20912;
        }
    }
}
