using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using ParametersHelper = Jalnora.SELDAZO.ObjectDesigner.ParametersHelper;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// This is the grid that shows up in the Layout.
    /// This class defines the Grid node capabilities.
    /// </summary>
    [VariableDef("LoadCount", VariableVisibilityType_Enum.Private, "LoadCount_{InternalName}", createNew: true)]
    [ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "GridSummary_{InternalName}")]
    [ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "GridFilter_{InternalName}")]
    [ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "{InternalName}")]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}", createNew: true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", createNew: true)]
    [VariableDef("ItemSelected", VariableVisibilityType_Enum.Private, "ItemSelected_{InternalName}", createNew: true)]
    [MethodDef("DefaultAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_GridDefaultAction{InternalName}'")]
    [MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.Load")]
    [VariableDef("LoadRow", VariableVisibilityType_Enum.Private, "LoadRow_{InternalName}", createNew: true)]
    [MethodDef("SubLoadRowVars", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_LoadRowVars{InternalName}'")]
    [MethodDef("UserDefaultAction", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_GridDefaultAction{InternalName}'")]
    public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
    {
        /// <summary>
        /// Returns the node's internal name or, when it is empty, the base caption.
        /// </summary>
        public override string InternalCaption
        {
            get => string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
        }

        #region Commands

        /// <summary>
        /// Gets the commands that can be applied to this node
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandChangeGridLayout();
        }

        #endregion

        #region Page Property

        /// <summary>
        /// Gets or sets the Page to work with
        /// </summary>
        [NodePropertyDefinition(Values = "{<default>;<unlimited>;*}"), DefaultValue("<default>")]
        public string Page
        {
            get => GetPropertyValue<string>("Page");
            set => SetPropertyValue("Page", value);
        }
        #endregion

        #region Conditions Property
        /// <summary>
        /// Gets or sets the Conditions for the grid.
        /// </summary>
        [BaseDesignerNodeVisibleResolver(""), NodePropertyDefinition, DefaultValue("")]
        public ConditionType Conditions
        {
            get => GetPropertyValue<ConditionType>("Conditions");
            set => SetPropertyValue("Conditions", value);
        }

        #endregion

        #region AdvancedConditions property
        /// <summary>
        /// Gets or sets the Advanced conditions for the grid.
        /// </summary>
        [NodePropertyDefinition, DefaultValue(""), BaseDesignerNodeVisibleResolver("")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.Code AdvancedConditions
        {
            get => GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.Code>("AdvancedConditions");
            set => SetPropertyValue("AdvancedConditions", value);
        }
        #endregion

        #region DefinedBy property
        /// <summary>
        /// The DefinedBy property.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("")]
        public ParseAttributesList DefinedBy
        {
            get => GetPropertyValue<ParseAttributesList>("DefinedBy");
            set => SetPropertyValue("DefinedBy", value);
        }
        #endregion

        #region DataProvider Property
        /// <summary>
        /// Gets or sets the name of the Data Provider.
        /// </summary>
        [Category("Data Source")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Artech.Genexus.Common.Objects.DataProvider))]
        public KBObjectReference DataProvider
        {
            get => GetPropertyValue<KBObjectReference>("DataProvider");
            set => SetPropertyValue("DataProvider", value);
        }
        #endregion

        #region BaseTrn Property
        /// <summary>
        /// Get the Base Transaction or External Object defined to get the values of the Attributes.
        /// </summary>
        [Category("Data Source")]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Transaction))]
        public KBObjectReference BaseTrn
        {
            get => GetPropertyValue<KBObjectReference>("BaseTrn");
            set => SetPropertyValue("BaseTrn", value);
        }
        #endregion

        #region GridSDT property
        /// <summary>
        /// Gets or sets the name of the SDT to list in the Grid.
        /// </summary>
        [Category("SDT")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Artech.Genexus.Common.Objects.SDT))]
        public KBObjectReference GridSDT
        {
            get => GetPropertyValue<KBObjectReference>("GridSDT");
            set => SetPropertyValue("GridSDT", value);
        }
        #endregion

        #region LevelGridSDT property

        /// <summary>
        /// Gets or sets the level in the SDT to be iterated
        /// </summary>
        [Category("SDT")]
        [NodePropertyDefinition]
        public string LevelGridSDT
        {
            get => GetPropertyValue<string>("LevelGridSDT");
            set => SetPropertyValue("LevelGridSDT", value);
        }
        #endregion

        #region SummaryLocation property
        /// <summary>
        /// Defines the location of the summary
        /// </summary>
        [Category("Grid Summary"), NodePropertyDefinition,
         BaseDesignerNodeVisibleResolver("OnParentChange")]
        public SummaryLocation_Enum SummaryLocation
        {
            get => GetPropertyValue<SummaryLocation_Enum>("SummaryLocation");
            set => SetPropertyValue("SummaryLocation", value);
        }
        #endregion

        #region INodeIsVisibleProperty Members
        /// <summary>
        /// Determines whether the specified property should be visible or not.
        /// This method defines that the BaseTrn and SummaryLocation properties should
        /// only be visible when there are attributes to show. 
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "SummaryLocation":
                    // SummaryLocation is only useful when there is an attributes node, because
                    // summaries are emitted only when that node exists.
                    return GetChildByType<AttributesNode>() != null; // Show only if there are attributes in the grid.
                case "BaseTrn":
                    // A data provider supplies the data itself, so a base transaction has no
                    // meaning for it.
                    if (DataProvider != null)
                        return false; //Should be only visible when DataProvider is null
                    return !GridAttributes.IsEmpty();
            }

            return true;
        }

        #endregion

        #region Get Layout methods

        /// <summary>
        /// Gets the XML layout to be included in the Work Panel layout.
        /// </summary>
        /// <param name="s">Shows if the layout is to be shown in a small area or not.</param>
        /// <param name="layoutRoot">The XML root element.</param>
        /// <returns>The layout.</returns>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The filter table wrapper is used only for fixed-position filters that have at least
            // one child. Search-bar and on-demand filters get the plain grid layout.
            if (this.GetChildByType<FiltersNode>() is FiltersNode filters && !filters.Children.IsEmpty() && filters.VisualizationMode == VisualizationModeEnum.FixedPosition)
            {
                StringBuilder sb = new StringBuilder();
                // This is so the search button is the first thing to appear on line. 
                sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter"), null, null))
                  .Append(SDLayoutHelper.BeginTableRow())
                  .Append(SDLayoutHelper.BeginTableCell())
                  .Append(filters.GetLayout(s, layoutRoot)) //Search button
                  .Append(SDLayoutHelper.EndTableCell())
                  .Append(SDLayoutHelper.EndTableRow())
                  .Append(SDLayoutHelper.BeginTableRow())
                  .Append(SDLayoutHelper.BeginTableCell())
                  .Append(this.GetGridLayout(s, layoutRoot))
                  .Append(SDLayoutHelper.EndTableCell())
                  .Append(SDLayoutHelper.EndTableRow())
                  .Append(SDLayoutHelper.EndTable());
                return sb.ToString();
            }
            return this.GetGridLayout(s, layoutRoot);
        }

        /// <summary>
        /// Gets search buttons layout.
        /// </summary>
        /// <param name="layoutRoot">The root layout, in this case table.</param>
        /// <param name="s">Layout size parameter</param>
        /// <returns>Layout for search buttons.</returns>
        internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
        {
            SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            FiltersNode filters = GetChildByType<FiltersNode>();

            // This builds a single high-priority action bar item that raises the ShowFilters event
            // of the FiltersNode, so a FiltersNode child must exist.
            return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
                   SDLayoutHelper.Action(filters.GetControlNameFromId("ShowFilters"), filters.GetEventNameFromId("ShowFilters"),
                    0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null) +
                    SDLayoutHelper.EndActionBarItem();
        }

        /// <summary>
        /// Gets the Grid layout contents.
        /// </summary>
        /// <param name="s">Shows if the layout is to be shown in a small area or not.</param>
        /// <param name="layoutRoot">The XML root element.</param>
        /// <returns>The XML layout.</returns>
        private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            string layout = this.GetGridContentLayout(s, layoutRoot);
            AttributesNode headLines = this.GetChildByType<AttributesNode>();
            if (headLines != null)
            {
                // Add the header into the grid

                XmlDocument layoutDoc = new XmlDocument();
                layoutDoc.InnerXml = layout;
                // The header layout is appended inside the first grid element of the content
                // layout, so that layout must be well-formed XML that contains a grid element.
                XmlNode gridNode = layoutDoc.SelectSingleNode("//grid");
                string headersLayout = headLines.GetLayout(s, layoutRoot);
                gridNode.InnerXml += headersLayout;

                return layoutDoc.InnerXml;
            }
            else
            {
                return layout;
            }


        }

        #endregion

        #region Generate Load methods

        /// <summary>
        /// Generates the subroutine to load the row variables.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            return string.Empty;
        }

        /// <summary>
        /// Generates the load method.
        /// </summary>
        /// <returns>The content of the load method, for the grid.</returns>
        [BaseDesignerNodeMethodImplementer("Load")]
        public string GenerateLoadMethod()
        {
            switch (this.GridType)
            {
                case GridType_Enum.WithBaseTableWithVariables:
                case GridType_Enum.WithBaseTableOnlyAttributes:
                    return this.GenerateLoadMethodWithBaseTable();
                case GridType_Enum.WithoutBaseTableForEachInfered:
                    return this.GenerateLoadMethodInferredForeach();
                case GridType_Enum.WithoutBaseTable:
                    return this.GenerateLoadMethodNoBaseTable();
                case GridType_Enum.SDTGrid:
                    return this.GenerateLoadMethodSDTGrid();
                case GridType_Enum.DataProviderGrid:
                    return this.GenerateLoadMethodDataProviderGrid();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Generates the Load Method for DataProviderGrid
        /// </summary>
        /// <returns></returns>
        private string GenerateLoadMethodDataProviderGrid()
        {
            SDForm rootElement = this.FormDesignerPart.RootElement as SDForm;
            Artech.Genexus.Common.Objects.DataProvider dataProvider = DataProvider.GetKBObject(FormDesignerPart.Model) as Artech.Genexus.Common.Objects.DataProvider;
            if (dataProvider == null)
                throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified );
            StringBuilder stb = new StringBuilder();
            AttributesNode headers = this.GetChildByType<AttributesNode>();

            stb.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} = 0");
            // The top summary is emitted as one extra item before the data, and only on the first
            // page (start = 0). It counts toward LoadCount, so the first page holds one item less
            // of data.
            if (headers != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                // If header and summaries location are on top, the count is loaded before the data is..
                stb.AppendLine($"If &{rootElement.GetVariableNameFromId("start")} = 0");
                stb.AppendLine($"{this.GetControlNameFromId("Grid")}.ItemLayout = \"{this.GetControlNameFromId("GridSummary")}\"");
                stb.AppendLine("Load");
                stb.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} += 1");
                stb.AppendLine("EndIf");
            }
            // The data provider is called through Udp with its parameters mapped by
            // GenerateParameterOrdering, and each returned item is placed in the item variable.
            stb.AppendLine($"For &{GetVariableNameFromId("DataProviderSdtItem")} in {dataProvider.Name}.Udp({GenerateParameterOrdering(dataProvider)})");
            stb.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} += 1");
            stb.AppendLine($"&{this.GetVariableNameFromId("LoadRow")} = True");

            // Grid variables are initialized before the user code for each row, so that code sees
            // the values for the current item.
            AppendInitializeInGridItemsCode(stb);

            this.AppendSpecificLoadCode(stb);
            Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper helper = new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("LoadRowVars");
            stb.AppendLine(helper.GetUserSectionStart());
            stb.AppendLine(helper.GetUserSectionEnd());
            stb.AppendLine($"Do {this.GetEventNameFromId("SubLoadRowVars")}");
            if (!ParametersHelper.ContainsPagingParameters(dataProvider))
            {
                stb.AppendLine($"If &{GetVariableNameFromId("LoadRow")} = True");
                // Rows are paged here only when the data provider takes no paging parameters; it
                // then returns every row and the window is applied locally. Example: start 20,
                // count 10 loads rows whose LoadCount is 21 to 30, and count 0 loads all.
                stb.AppendLine($"If (&{this.GetVariableNameFromId("LoadCount")} > &{rootElement.GetVariableNameFromId("start")} and &{this.GetVariableNameFromId("LoadCount")} <= &{rootElement.GetVariableNameFromId("start")} + &{rootElement.GetVariableNameFromId("count")}) or &{rootElement.GetVariableNameFromId("count")} = 0");
                stb.AppendLine("Load");
                stb.AppendLine("EndIf");
                stb.AppendLine("Else");
                // A row the user section rejected through LoadRow is taken back out of LoadCount,
                // so the paging window counts only rows that are really loaded.
                stb.AppendLine($"&{GetVariableNameFromId("LoadCount")} -= 1");
                stb.AppendLine("EndIf");
            }
            else
            {
                // When the data provider takes paging parameters, skip and count are already
                // passed to it by GenerateParameterOrdering, so every row it returns is loaded.
                stb.AppendLine("Load");
            }
            stb.AppendLine("EndFor");

            if (headers != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // If the summary is placed at the bottom, we cannot not know how many records are there until the loop ends...
                stb.AppendLine($"If &{GetVariableNameFromId("LoadCount")} < &{rootElement.GetVariableNameFromId("count")}" + (ParametersHelper.ContainsPagingParameters(dataProvider) ? string.Empty : $" + &{rootElement.GetVariableNameFromId("start")}"));
                stb.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
                stb.AppendLine("Load");
                stb.AppendLine("EndIf");
            }

            return stb.ToString();
        }

        private void AppendInitializeInGridItemsCode(StringBuilder sb)
        {
            GridType_Enum gridType;

            gridType = this.GridType;
            foreach (var gridVariable in this.GridVariables)
            {
                sb.Append(gridVariable.InitializeGridVariable(gridType, this));
            }
        }

        /// <summary>
        ///  Generates the parameter ordering.
        /// </summary>
        /// <param name="dataprovider">The data provider.</param>
        /// <returns>The parameter ordering string.</returns>
        private string GenerateParameterOrdering(Artech.Genexus.Common.Objects.DataProvider dataprovider)
        {
            SDForm rootElement = (SDForm)this.FormDesignerPart.RootElement;
            Signature signature = dataprovider.GetSignatures().FirstOrDefault();
            if (signature != null)
            {
                // The array is sized for every parameter except one, on the assumption that the
                // signature holds exactly one ReturnValue. Parameters with a null Object still
                // take a slot but never fill it, so Join writes an empty entry for them.
                string[] mappings = new string[signature.ParametersCount - 1];

                // Loop so we exclude ReturnValue
                int i = 0;
                foreach (Parameter parameter in signature.Parameters.Where(p => p.Name != "ReturnValue"))
                {
                    if (parameter.Object != null)
                    {
                        string candidateParameterName = parameter.Name;
                        if (candidateParameterName == "orderby")
                        {
                            // The orderby, count and skip parameters are bound to the root form's
                            // OrderBy, count and start variables, so the data provider does the
                            // sorting and paging.
                            mappings[i] = "&" + (this.FormDesignerPart.RootElement as SDForm).GetVariableNameFromId("OrderBy");
                        }
                        else if (candidateParameterName.Equals("count"))
                        {
                            mappings[i] = "&" + rootElement.GetVariableNameFromId("count");
                        }
                        else if (candidateParameterName.Equals("skip"))
                        {
                            mappings[i] = "&" + rootElement.GetVariableNameFromId("start");
                        }
                        else
                        {
                            // It is some other name...
                            FiltersNode filters = this.GetChildByType<FiltersNode>();

                            if (filters != null)
                            {
                                // We are in the move of at least having a searcher, so we need to figure out what this parameter is...
                                bool found = false;
                                // Other parameters are matched to a filter by the translated
                                // candidate name, not by the raw parameter name. If there are no
                                // filters the slot stays empty instead of raising an error.
                                string parNameTranslated = ParametersHelper.CandidateParameterName(parameter);
                                foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
                                {
                                    if (filter.InternalName == parNameTranslated)
                                    {
                                        // We found the filter containing the parameter we are looking for... 
                                        found = true;
                                        mappings[i] = "&" + filter.GetVariableNameForLoadEvent();

                                        break;
                                    }
                                }

                                if (!found)
                                {
                                    // This parameter is not associated to any variable...

                                    throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, parameter.Name));
                                }
                            }
                        }
                        i++;
                    }
                }
                // Example: parameters (orderby, skip, count) produce "&OrderBy,&start,&count",
                // using the variable names the root form resolves for those ids.
                return string.Join(",", mappings);
            }
            return String.Empty;
        }
        

        


        /// <summary>
        /// Generates the Load method for the SDT Grid type.
        /// </summary>
        /// <returns>The code of the load method as string.</returns>
        private string GenerateLoadMethodSDTGrid()
        {
            StringBuilder code = null;
            // Generating the Load Event Code
            Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper helper;
            code = new StringBuilder();


            //Add the specific code in the beginning of the loop.
            this.AppendSpecificLoadCode(code);
            helper = new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("LoadRowVars");
            code.AppendLine(helper.GetUserSectionStart());
            code.AppendLine(helper.GetUserSectionEnd());
            code.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            return code.ToString();
        }

        /// <summary>
        /// Generates the Load method for the Inferred Grid with Variables type.
        /// </summary>
        /// <returns>The code of the load method as string.</returns>
        private string GenerateLoadMethodNoBaseTable()
        {
            StringBuilder code = new StringBuilder();
            code.AppendLine("/* Usage tips:");
            code.AppendLine("&SearchText: Contains the text placed in the search field");
            code.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
            code.AppendLine("&start: Contains the index of the first record that should be loaded");
            code.AppendLine("&count: Contains the amount of records that should be loaded");
            code.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
            code.AppendLine("*/");

            // Generating the Load Event Code
            UserMethodGeneratorHelper helper;
            helper = new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("LoadRowVars");
            code.AppendLine(helper.GetUserSectionStart());
            code.AppendLine(helper.GetUserSectionEnd());
            code.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            return code.ToString();
        }

        /// <summary>
        /// Gets the grid conditions as separate lines: first the conditions of the child filters,
        /// then the Conditions and the AdvancedConditions split by ';'.
        /// </summary>
        /// <returns>List with the lines of code.</returns>
        private IEnumerable<string> GetGridConditions()
        {
            FiltersNode filters = this.GetChildByType<FiltersNode>();
            if (filters != null && !filters.Children.IsEmpty())
            {
                // Empty filter conditions are skipped, as in GenerateGridConditionsPropertyValue.
                foreach (string condition in filters.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data).Where(c => !string.IsNullOrEmpty(c)))
                {
                    yield return condition;
                }
            }

            if (this.Conditions != null && !String.IsNullOrEmpty(this.Conditions.Data))
            {
                // Splitting on ';' drops empty pieces, such as after a trailing ';', and each
                // piece becomes its own where clause.
                string[] splits = (this.Conditions.Data).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string condition in splits)
                {
                    yield return condition;
                }
            }

            if (this.AdvancedConditions != null && !String.IsNullOrEmpty(this.AdvancedConditions.StrCode))
            {
                string[] splits = (this.AdvancedConditions.StrCode).Split(';');
                foreach (string condition in splits)
                {
                    yield return condition;
                }

            }
        }

        /// <summary>
        /// Generates the loadMethod for the inferred grid type
        /// </summary>
        /// <returns>A string with the lines to add to the event.</returns>
        private string GenerateLoadMethodInferredForeach()
        {
            SDForm rootElement = this.FormDesignerPart.RootElement as SDForm;
            AttributesNode headers = this.GetChildByType<AttributesNode>();
            StringBuilder code = new StringBuilder();

            code.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} = 0");

            if (headers != null && this.SummaryLocation == SummaryLocation_Enum.Top)
            {
                code.AppendLine($"If &{rootElement.GetVariableNameFromId("start")} = 0");
                code.AppendLine($"{this.GetControlNameFromId("Grid")}.ItemLayout = \"{this.GetControlNameFromId("GridSummary")}\"");
                code.AppendLine("Load");
                code.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} += 1");
                code.AppendLine("EndIf");
            }

            if (this.BaseTrn != null)
            {
                // Without a base transaction the For each has no explicit table, and the base
                // table is inferred from the attributes that are used.
                code.AppendLine($"\r\nFor each {this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)}");
            }
            else
            {
                code.AppendLine("\r\nFor each");
            }

            // Blank pieces, such as the line break after a trailing ';' in the advanced
            // conditions, give no where clause.
            foreach (string condition in this.GetGridConditions().Where(c => !string.IsNullOrWhiteSpace(c)))
            {
                code.AppendLine($"where {condition}");
            }
            if (this.DefinedBy != null && !string.IsNullOrEmpty(this.DefinedBy.Data))
            {
                // The defined-by clause is appended on its own line, before the LoadCount line.
                code.AppendLine($"\r\n\t\tdefined by {this.DefinedBy.Data}");
            }

            code.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} += 1");
            code.AppendLine($"&{this.GetVariableNameFromId("LoadRow")} = True");

            AppendInitializeInGridItemsCode(code);

            this.AppendSpecificLoadCode(code);

            Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper helper = new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("LoadRowVars");
            code.AppendLine(helper.GetUserSectionStart());
            code.AppendLine(helper.GetUserSectionEnd());
            code.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            code.AppendLine($"If &{this.GetVariableNameFromId("LoadRow")} = True");
            code.AppendLine($"If (&{this.GetVariableNameFromId("LoadCount")} > &{rootElement.GetVariableNameFromId("start")} and &{this.GetVariableNameFromId("LoadCount")} <= &{rootElement.GetVariableNameFromId("start")} + &{rootElement.GetVariableNameFromId("count")}) or &{rootElement.GetVariableNameFromId("count")} = 0");
            code.AppendLine("Load");
            code.AppendLine("Else");
            // Once LoadCount is past start + count, the rest of the For each would only be
            // skipped, so the loop exits early. Rows before the window still have to be read to be
            // counted.
            code.AppendLine($"If  &{this.GetVariableNameFromId("LoadCount")} > &{rootElement.GetVariableNameFromId("start")} + &{rootElement.GetVariableNameFromId("count")}");
            code.AppendLine("Exit");
            code.AppendLine("EndIf");
            code.AppendLine("EndIf");
            code.AppendLine("Else");
            code.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} -= 1");
            code.AppendLine("EndIf");
            code.AppendLine("EndFor");

            // If the summary is placed at the bottom, we don't know how many records are there until the loop ends...
            // so we start adding the summaries at the end...
            if (headers != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // LoadCount includes the rows skipped before start, so the last page is detected
                // against start + count. Example: start 20, count 10 with 25 rows gives LoadCount
                // 25 < 30, and the summary is added.
                code.AppendLine($"If &{this.GetVariableNameFromId("LoadCount")} < &{rootElement.GetVariableNameFromId("count")} + &{rootElement.GetVariableNameFromId("start")}");
                code.AppendLine($"{this.GetControlNameFromId("Grid")}.ItemLayout = \"{this.GetControlNameFromId("GridSummary")}\"");
                code.AppendLine("Load");
                code.AppendLine("EndIf");
            }

            return code.ToString();
        }

        /// <summary>
        /// Generates the Load Method in the cases when the grid has a Base Trn or Base Sdt and
        /// it has Variables, calling the sub load row vars.
        /// </summary>
        /// <returns>The code of the event</returns>
        private string GenerateLoadMethodWithBaseTable()
        {
            StringBuilder sb = new StringBuilder();
            // Add the grid specific load code...
            this.AppendSpecificLoadCode(sb);
            UserMethodGeneratorHelper helper = new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
            return sb.ToString();
        }
        #endregion

        #region Generate Default Action Method
        /// <summary>
        /// Determines whether the grid must generate the default action method or not.
        /// </summary>
        /// <returns>True if the grid must generate default action method, otherwise false.</returns>
        public bool ShouldGenerateDefaultAction()
        {
            return true;
        }

        /// <summary>
        /// Generates the default action UserMethod content
        /// </summary>
        /// <returns>A string with the generated layout</returns>
        [BaseDesignerNodeMethodImplementer("UserDefaultAction")]
        public string GenerateDefaultActionUserMethod()
        {
            return string.Empty;
        }

        /// <summary>
        /// Generates the default action method content
        /// </summary>
        /// <returns>A string with the generated layout</returns>
        [BaseDesignerNodeMethodImplementer("DefaultAction")]
        public string GenerateDefaultActionMethod()
        {
            if (this.ShouldGenerateDefaultAction())
            {
                StringBuilder sb = new StringBuilder();
                UserMethodGeneratorHelper helper = new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("DefaultAction");
                sb.AppendLine(helper.GetUserSectionStart());
                sb.AppendLine(helper.GetUserSectionEnd());
                sb.AppendLine("Do " + this.GetEventNameFromId("UserDefaultAction"));
                return sb.ToString();
            }
            return null;
        }
        #endregion

        #region IMethodsGenerator members

        /// <summary>
        /// Gets the method parameters string.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <returns>The string that represents the method parameters.</returns>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// The methods definition of the generator decorator should be respected.
        /// This method indicates that statement.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        /// <summary>
        /// The Grid Type.
        /// </summary>
        public GridType_Enum GridType
        {
            get
            {
                // The order of these checks sets the precedence: an SDT wins over a data provider,
                // and both win over attributes and variables.
                if (GridSDT != null)
                    return GridType_Enum.SDTGrid;
                if (DataProvider != null)
                    return GridType_Enum.DataProviderGrid;
                if (GridAttributes.IsEmpty())
                {
                    if (GridVariables.IsEmpty())
                        return GridType_Enum.WithoutBaseTable;
                    // Only a variable based on a transaction attribute and loaded from that
                    // attribute turns a grid without attributes into an inferred For each.
                    // Otherwise it stays a grid with no base table.
                    return this.GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Transaction && varNode.LoadFromAttribute) ? GridType_Enum.WithoutBaseTableForEachInfered :
                             // If the grid has no attributes but has variables and one of them is "based on" a transaction attribute and "from Atr"
                             // the grid is actually loaded by an inferred for each even without attribute nodes.
                             GridType_Enum.WithoutBaseTable;
                }
                if (!GridVariables.IsEmpty()) // Has attributes and also have variables
                {
                    return GridType_Enum.WithBaseTableWithVariables;
                }

                return GridType_Enum.WithBaseTableOnlyAttributes;
            }
        }
        #endregion

        #region IVariablesGenerator members

        /// <summary>
        /// This method generates the Conditions property's value. It combines the conditions of the child filters with the Conditions property.
        /// </summary>
        /// <returns>A string with the conditions to apply in the GRID.</returns>
        public string GenerateGridConditionsPropertyValue()
        {
            // Only grids with a base table put the conditions into grid data. Other grid types
            // return null and build their conditions in the generated Load code instead.
            if (this.GridType == GridType_Enum.WithBaseTableOnlyAttributes || this.GridType == GridType_Enum.WithBaseTableWithVariables)
            {
                StringBuilder sb = new StringBuilder();
                FiltersNode filters = this.GetChildByType<FiltersNode>();

                if (filters != null && filters.GetChildrenByType<FilterNode>().Count() > 0)
                {
                    foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
                    {
                        if (!string.IsNullOrEmpty(filter.Condition.Data))
                        {
                            // Each filter condition is followed by ';'. The Conditions value comes
                            // last, with a trailing newline and no separator.
                            sb.Append($"{filter.Condition.Data};");
                        }
                    }
                }
                if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
                {
                    sb.AppendLine(this.Conditions.Data);
                }
                return sb.ToString();
            }

            return null;
        }

        /// <summary>
        /// Gets the grid variables.
        /// </summary>
        /// <remarks>This method gets called each time the Grid's content changes or when attributes are added/removed to/from the Grid.</remarks>
        /// <param name="varsPart">The variables part.</param>
        /// <returns>The list of variables to create based on certain conditions.</returns>
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varsPart)
        {
            GridType_Enum gridType = this.GridType;
            Variable var;

            if (gridType == GridType_Enum.DataProviderGrid)
            {
                // The variable that holds each item returned by the data provider
                KBModel model = this.FormDesignerPart.Model;
                // This assumes the data provider reference resolves and has an OutputSDT; a
                // missing object throws here instead of producing a validation message.
                Artech.Genexus.Common.Objects.SDT outputSDT = ((Artech.Genexus.Common.Objects.DataProvider)this.DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Artech.Genexus.Common.Objects.SDT;
                bool outputCollection = this.DataProvider.GetKBObject(model).GetPropertyValue<bool>("OutputCollection");
                var = new Artech.Genexus.Common.Variable(varsPart);
                // When the provider returns a collection, the For variable takes the whole SDT
                // type; otherwise it takes the type of the root collection item.
                if (outputCollection)
                {
                    VariableDefinitionHelper.DefineVariableOnSDT(var, outputSDT);
                }
                else
                {
                    VariableDefinitionHelper.DefineVariableOnSDTLevel(var, outputSDT, outputSDT.SDTStructure.Root.CollectionItemName);
                }
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(var, "DataProviderSdtItem");
            }

            // Only these two grid types generate code that uses LoadCount and LoadRow, so the
            // variables are created only for them.
            if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
            {
                // These grids count the loaded records and decide whether each row is loaded
                var = new Artech.Genexus.Common.Variable(varsPart);
                var.Type = eDBType.NUMERIC;
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(var, "LoadCount");

                var = new Artech.Genexus.Common.Variable(varsPart);
                var.Type = eDBType.Boolean;
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(var, "LoadRow");
            }

            // The SDT variable belongs only to the grid that defines it. Nested grids that are
            // bound to a level reuse the variable of the grid or attributes node that defines it.
            if (this.GridDefinesSDT())
            {
                var = new Artech.Genexus.Common.Variable(varsPart);
                VariableDefinitionHelper.DefineVariableOnSDT(var, this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.SDT);
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(var, "SDTVariable");
            }

            if (this.ContainsSelectionVariableInLayout())
            {
                var = new Artech.Genexus.Common.Variable(varsPart);
                var.Type = eDBType.Boolean;
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(var, "ItemSelected");
            }
        }
        #endregion

        /// <summary>
        /// Method that indicates if to create paging variables (count and skip).
        /// </summary>
        /// <returns>True if the paging variables should be created, otherwise false.</returns>
        public bool RequiresPagingVariables()
        {
            GridType_Enum gridType = this.GridType;
            if (gridType != GridType_Enum.WithoutBaseTable && gridType != GridType_Enum.WithoutBaseTableForEachInfered)
            {
                // Paging variables are created for grids without a base table, for inferred For
                // each grids and for data provider grids. Grids with a base table or an SDT get
                // none.
                return gridType == GridType_Enum.DataProviderGrid;
            }
            return true;
        }

        /// <summary>
        /// Method that indicates if to create search variables (SearchText and SearchField).
        /// </summary>
        /// <returns>True if to create the variables, otherwise false.</returns>
        /// <remarks>A grid would have this kind of variables only if it has filters. The reason is because the filters will be used to find text.</remarks>
        public bool RequiresSearchVariables()
        {
            FiltersNode filters = this.GetChildByType<FiltersNode>();

            // Search variables exist only in search-bar mode with at least one filter. In that
            // mode the filters become GridData search attributes.
            if (filters == null || filters.VisualizationMode != VisualizationModeEnum.SearchBar)
            {
                return false;
            }
            return !filters.GetChildrenByType<FilterNode>().IsEmpty();
        }

        /// <summary>
        /// Indicates if to call the search action when changing the value of the filters.
        /// </summary>
        /// <returns>True if to show the Search button, otherwise false.</returns>
        public bool RequiresSearchAction()
        {
            FiltersNode filters = this.GetChildByType<FiltersNode>();

            return filters != null && filters.VisualizationMode == VisualizationModeEnum.OnDemand;
        }

        #region Macro gets



        internal void AppendGridData(System.Text.StringBuilder sb)
        {
            FiltersNode filterNode = this.GetChildByType<FiltersNode>();
            sb.Append(SDLayoutHelper.BeginGridData(this.GetControlNameFromId("Grid"), this.GenerateGridConditionsPropertyValue()));
            // Display the Grid Data Search Section.
            sb.Append(SDLayoutHelper.BeginGridDataSearch());
            if (filterNode != null && !filterNode.Children.IsEmpty() && filterNode.VisualizationMode == VisualizationModeEnum.SearchBar)
            {
                foreach (FilterNode filter in filterNode.GetChildrenByType<FilterNode>())
                {
                    sb.Append(SDLayoutHelper.GridDataAttribute($"&{filter.GetVariableNameFromId("FilterVariable")}", filter.Name));
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataSearch());
            sb.Append(SDLayoutHelper.EndGridData());
        }

        /// <summary>
        /// Gets the SDT collection defined in the Grid.
        /// </summary>
        /// <returns>The SDT collection and level</returns>
        internal string GetSDTCollection()
        {
            string mainSDT = "&" + this.GetMainSDT();
            // Example: main SDT "Orders_SDT" with level "Lines" gives "&Orders_SDT.Lines".
            if (!string.IsNullOrEmpty(this.LevelGridSDT))
            {
                mainSDT += "." + this.LevelGridSDT;
            }
            return mainSDT;
        }

        /// <summary>
        /// Gets the SDT Variable name that this grid is based on.
        /// First, indicates if the grid has an SDT defined, if not, it gets the value of the node that defines the SDT:
        /// a parent Grid or the Attribute containing the Grid.
        /// </summary>
        /// <returns>The variable name.</returns>
        internal string GetMainSDT()
        {
            if (this.GridDefinesSDT())
                return this.GridSDTVariableName();

            BaseDesignerNode parent = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
            // The lookup walks up through the grid or attributes node that defines the SDT, and
            // fails if neither kind is found.
            if (parent is BaseGridNode)
                return (parent as BaseGridNode).GetMainSDT();
            else if (parent is AttributesNode)
                return (parent as AttributesNode).GetLevelSDT();

            throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.Name));
        }

        /// <summary>
        /// Indicates if the grid defines the variable associated with the SDT that defines the data in this particular grid.
        /// </summary>
        /// <returns>True if this grid indicates the main sdt variable, otherwise false.</returns>
        internal bool GridDefinesSDT()
        {
            // A grid with an SDT and a level is nested in another definer, so it does not declare
            // its own SDT variable.
            return this.GridType == GridType_Enum.SDTGrid && string.IsNullOrEmpty(LevelGridSDT);
        }

        /// <summary>
        /// Gets the SDT Variable name that the grid is based on.
        /// </summary>
        /// <returns>The name of the SDT variable.</returns>
        internal string GridSDTVariableName()
        {
            return GetVariableNameFromId("SDTVariable");
        }

        #endregion

        /// <summary>
        /// Validates that the grid internal data is correct.
        /// For grids based on a data provider, it checks that the variables loaded from it match its output members.
        /// </summary>
        /// <param name="output">The message list.</param>
        /// <returns></returns>
        protected override bool InternalValidateData(OutputMessages output)
        {
            // Only data provider grids have extra checks; every other grid type passes.
            return this.GridType != GridType_Enum.DataProviderGrid || ValidateDataProviderGrid(output);
        }

        private bool ValidateDataProviderGrid(OutputMessages output)
        {
            bool toReturn = true;
            List<string> validNamesFromDataProvider = GetValidNamesFromDataProvider();
            foreach (IGridVariableNode gridVar in this.GridVariables)
            {
                // Only variables marked to load from the data provider must match a leaf item name
                // of its output SDT. Names are compared case-sensitively with List.Contains.
                if (gridVar.LoadFromDataProvider && !validNamesFromDataProvider.Contains(gridVar.InternalName))
                {
                    // Variable not found in data provider...
                    toReturn = false;
                    output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, gridVar.InternalName, DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
                }
            }
            return toReturn;
        }

        private List<string> GetValidNamesFromDataProvider()
        {
            List<string> toReturn = new List<string>();
            Artech.Architecture.Common.Objects.KBModel model = FormDesignerPart.Model;
            // Only leaf items of the output SDT's root are valid names.
            foreach (Artech.Genexus.Common.Parts.SDT.SDTItem sdtItem in ((Artech.Genexus.Common.Objects.SDT)((Artech.Common.Properties.PropertiesObject)this.DataProvider.GetKBObject(model)).GetPropertyValue<Artech.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(model)).SDTStructure.Root.GetItems<Artech.Genexus.Common.Parts.SDT.SDTItem>().Where(i => i.IsLeafItem))
            {
                toReturn.Add(sdtItem.Name);
            }
            return toReturn;
        }


        /// <summary>
        /// Gets the Help Topic Id for this node.
        /// </summary>
        /// <returns>The help id.</returns>
        public override int GetHelpPageId()
        {
            return 20912;
        }

    }
}
