/*
 * Describes a grid control node for a panel designer. The class attributes declare the controls,
 * variables and methods the node owns, each named from a pattern filled with InternalName. From
 * the node's properties and child nodes the class produces the grid's layout XML, the generated
 * code of its Load, default-action and row subroutines, the form variables that code needs, the
 * grid-data block and validation errors. Most of this depends on GridType, which is recomputed on
 * every access from GridSDT, DataProvider, grid attributes and grid variables. Because of that,
 * changing those properties or children changes which code and variables are generated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Objects.EnterpriseBuilding;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Nodes;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers.SD;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings.Controllers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Immutable.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.Grid;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.Static, "{InternalName}", false)]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Protected, 
        "DP_SDT_ITEM_{InternalName}", true)]
    [ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.Static, "GridFilter_{InternalName}", false)]
    [ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.Static, "GridSummary_{InternalName}", false)]
    [VariableDef("ItemSelected", VariableVisibilityType_Enum.Protected, 
        "ItemSelected_{InternalName}", true)]
    [VariableDef("LoadRow", VariableVisibilityType_Enum.Protected,
        "LoadRow_{InternalName}", true)]
    [MethodDef("SubLoadRowVars", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_LoadRowVars{InternalName}'", false)]
    [MethodDef("DefaultAction", MethodType_Enum.Generated, MethodVisibilityType_Enum.PrivateExtended, "'E_GridDefaultAction{InternalName}'", false)]
    [MethodDef("UserDefaultAction", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_GridDefaultAction{InternalName}'", false)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Protected, "{InternalName}_SDT", true)]
    [MethodDef("Load", MethodType_Enum.Generated, MethodVisibilityType_Enum.PrivateExtended, "{InternalName}.Load", false)]
    [VariableDef("LoadCount", VariableVisibilityType_Enum.Protected, "LoadCount_{InternalName}", true)]
    public abstract partial class BaseGridNode : BaseDesignerNode, 
        IMethodsGenerator,
        IVariablesGenerator,
        ISDLayoutGenerator,
        INodeIsVisibleProperty,
        IGetCommands
    {
        // Falls back to the base caption while InternalName is null or empty, so an unnamed grid
        // still shows some caption.
        public override string InternalCaption
        {
            get
            {
                return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
            }
        }

        // An iterator method, so every enumeration creates a fresh CommandChangeGridLayout and no
        // instance is shared between callers.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandChangeGridLayout();
        }

        #region Properties

        // Stored in the property bag under "Page". The editor offers "<default>", "<unlimited>" or
        // the "*" entry, and "<default>" is the initial value.
        [DefaultValue("<default>")]
        [NodePropertyDefinitionAttribute(
            Values = "{<default>;<unlimited>;*}")]
        public string Page
        {
            get { return GetPropertyValue<string>("Page"); }
            set { this.SetPropertyValue("Page", value); }
        }

        // Semicolon-separated condition text. The inferred For each load splits it on ';' into
        // separate where clauses. The base-table grid-data block copies it whole.
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { this.SetPropertyValue("Conditions", value); }
        }

        // Only the inferred For each load reads this. Its StrCode is split on ';' the same way as
        // Conditions.
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public Jalnora.SELDAZO.Common.Code AdvancedConditions
        {
            get { return GetPropertyValue<Code>("AdvancedConditions"); }
            set { this.SetPropertyValue("AdvancedConditions", value); }
        }

        // When non-empty, it is emitted as a defined by clause after the where clauses of the
        // inferred For each.
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public ParseAttributesList DefinedBy
        {
            get { return this.GetPropertyValue<ParseAttributesList>("DefinedBy"); }
            set { this.SetPropertyValue("DefinedBy", value); }
        }

        // A non-null reference makes the grid a DataProviderGrid unless GridSDT is also set. It
        // also hides BaseTrn in the property grid.
        [Category("Data Source")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        // Named after For each in the inferred load, which fixes the base transaction. When it is
        // null, the For each line carries no name.
        [Category("Data Source")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [KBObjectReferenceSettings(typeof(Transaction))]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }

        // Takes precedence over every other data source. Any non-null value makes GridType return
        // SDTGrid.
        [NodePropertyDefinitionAttribute]
        [Category("SDT")]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference GridSDT
        {
            get { return this.GetPropertyValue<KBObjectReference>("GridSDT"); }
            set { this.SetPropertyValue("GridSDT", value); }
        }

        // Null when GridSDT is unset or when its reference does not resolve to an SDT in the
        // current model.
        public SDT BasedOnSdtObject
        {
            get
            {
                return GridSDT?.GetKBObject(FormDesignerPart.Model) as SDT;
            }
        }

        // When set, GetSDTCollection appends it as a member path. GridDefinesSDT also turns false,
        // so the SDT variable is looked up on an ancestor node instead of being defined here.
        [Category("SDT")]
        [NodePropertyDefinition]
        public string LevelGridSDT
        {
            get { return this.GetPropertyValue<string>("LevelGridSDT"); }
            set { this.SetPropertyValue("LevelGridSDT", value); }
        }

        // Used by the DataProvider and inferred For each loads only when an AttributesNode child
        // exists. Top loads the summary item before the rows, and Bottom loads it after the loop.
        [Category("Grid Summary")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public SummaryLocation_Enum SummaryLocation
        {
            get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
            set { SetPropertyValue("SummaryLocation", value); }
        }

        // Decides property-grid visibility for the two conditional properties. Every other
        // property name falls through to true.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "BaseTrn":
                    // A data provider supplies the rows itself, so a base transaction would have
                    // no effect.
                    if (DataProvider != null)
                    {
                        return false;
                    }
                    // Visible only when the grid has attributes, which are the sources a base
                    // transaction could qualify.
                    return !GridAttributes.IsEmpty();
                case "SummaryLocation":
                    // Mirrors the load generators, which use SummaryLocation only when an
                    // AttributesNode child exists.
                    return GetChildByType<AttributesNode>() != null;
                default:
                    break;
            }

            return true;
        }

        #endregion

        #region Layout Methods

        /// <summary>
        /// Generates a layout for this grid node.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Only a non-empty filters node in FixedPosition mode changes the layout. It wraps the
            // output in a table whose first row holds the filters and whose second row holds the
            // grid.
            FiltersNode filtersNode = GetChildByType<FiltersNode>();

            if ((filtersNode != null) && !filtersNode.Children.IsEmpty() && (filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition))
            {
                StringBuilder sbLayout = new StringBuilder();
                // The table is named by the "GridFilter" control id, whose pattern is
                // "GridFilter_{InternalName}". A grid named Orders gives GridFilter_Orders.
                sbLayout.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter"), null, null));
                sbLayout.Append(SDLayoutHelper.BeginTableRow());
                sbLayout.Append(SDLayoutHelper.BeginTableCell());
                sbLayout.Append(filtersNode.GetLayout(s, layoutRoot));
                sbLayout.Append(SDLayoutHelper.EndTableCell());
                sbLayout.Append(SDLayoutHelper.EndTableRow());
                sbLayout.Append(SDLayoutHelper.BeginTableRow());
                sbLayout.Append(SDLayoutHelper.BeginTableCell());
                sbLayout.Append(GetGridLayout(s, layoutRoot));
                sbLayout.Append(SDLayoutHelper.EndTableCell());
                sbLayout.Append(SDLayoutHelper.EndTableRow());
                sbLayout.Append(SDLayoutHelper.EndTable());
                return sbLayout.ToString();
            }
            else
            {
                // With no filters node, with no filter children, or in any other visualization
                // mode, the grid layout is returned unwrapped.
                return GetGridLayout(s, layoutRoot);
            }
        }

        /// <summary>
        /// Returns a specific layout for the "Search" action (the action button used to open the grid search panel).
        /// </summary>
        internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
        {
            // The settings supply the image shown on the show-filters action.
            SDPanelDesignerSettings settings =
                FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

            // The result is dereferenced without a null check, so callers need a FiltersNode child
            // to exist. RequiresSearchAction returns true only in that case.
            FiltersNode filtersNodes = GetChildByType<FiltersNode>();

            // Produces one high-priority action-bar item. Its action is bound to the filters
            // node's "ShowFilters" control and event, and it collapses its space while invisible.
            return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
                SDLayoutHelper.Action(filtersNodes.GetControlNameFromId("ShowFilters"),
                    filtersNodes.GetEventNameFromId("ShowFilters"), 0, 0, 
                    string.Empty, true, InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage,
                    null, ImagePositionEnum.AboveText, null) +
                SDLayoutHelper.EndActionBarItem();
        }

        // Builds the grid content layout. When an AttributesNode child exists, it injects that
        // node's layout inside the grid element.
        private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            string layout;

            layout = GetGridContentLayout(s, layoutRoot);
            AttributesNode attributes = this.GetChildByType<AttributesNode>();

            // Virtual grids don't have child attributes, but can be attribute based
            if (attributes != null)
            {
                // The grid must be decorated with the content list to show groups
                XmlDocument xDocument = new XmlDocument();
                // Parsing requires the content layout to be well-formed XML with a single root.
                // Otherwise the InnerXml setter throws an XmlException.
                xDocument.InnerXml = layout;

                // "//grid" selects the first grid element at any depth in the document. A layout
                // with no grid element would leave gridNode null.
                XmlNode gridNode = xDocument.SelectSingleNode("//grid");

                string glayout = attributes.GetLayout(s, layoutRoot);

                // The attribute layout is appended after the grid's existing children. The
                // concatenated string is re-parsed, so glayout must also be a well-formed
                // fragment.
                gridNode.InnerXml = gridNode.InnerXml + glayout;

                // Returns the re-serialized document, so formatting can differ from the original
                // layout string.
                return xDocument.InnerXml;
            }

            return layout;
        }

        #endregion

        #region UserMethodsMethods

        // Generates an empty body. The load generators call this subroutine with Do after their
        // user section, leaving its content to the user.
        [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            return string.Empty;
        }

        // Selects the load generator by GridType. The trailing null is reached only for a value
        // outside the five cases, and the GridType getter never returns one.
        [BaseDesignerNodeMethodImplementer("Load")]
        public string GenerateLoadMethod()
        {
            switch (GridType)
            {
                case GridType_Enum.WithBaseTable:
                    {
                        return GenerateLoadMethodWithBaseTable();
                    }
                case GridType_Enum.WithoutBaseTableForEachInfered:
                    {
                        return GenerateLoadMethodInferredForeach();
                    }
                case GridType_Enum.WithoutBaseTable:
                    {
                        return GenerateLoadMethodNoBaseTable();
                    }
                case GridType_Enum.SDTGrid:
                    {
                        return GenerateLoadMethodSDTGrid();
                    }
                case GridType_Enum.DataProviderGrid:
                    {
                        return GenerateLoadMethodDataProviderGrid();
                    }
            }

            return null;
        }

		// Emits a For loop over the data provider's output. Each item increments LoadCount, sets
		// LoadRow to True, initializes the grid variables, runs the user section and subroutine,
		// and then passes through a paging filter before Load. Optional summary items come before
		// and after the loop.
		private string GenerateLoadMethodDataProviderGrid()
        {
            SDForm form = FormDesignerPart.RootElement as SDForm;

            // This generator runs only for DataProviderGrid, so DataProvider is non-null here. The
            // exception covers references that do not resolve to a DataProvider.
            DataProvider dataprovider = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
            if (dataprovider == null)
            {
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDDataProviderMustBeSpecified);
            }

            StringBuilder sbInitialize = new StringBuilder();
            // Resets the counter at the start of every generated Load, so paging arithmetic starts
            // from zero on each call.
            sbInitialize.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
            
            // Emit update variables
            AttributesNode attributes = this.GetChildByType<AttributesNode>();
            // On the first page (start = 0), the summary layout is loaded as one item. It is
            // counted, so LoadCount already equals 1 when the first data row arrives.
            if (attributes != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                sbInitialize.AppendLine(String.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
                sbInitialize.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                sbInitialize.AppendLine("Load");
                sbInitialize.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
                sbInitialize.AppendLine("EndIf");
            }

            // The argument list comes from GenerateParameterOrdering and follows the data provider
            // signature order.
            sbInitialize.AppendLine(String.Format("For &{0} in {1}.Udp({2})",
                GetVariableNameFromId("DataProviderSdtItem"),
                dataprovider.Name,
                GenerateParameterOrdering(dataprovider)));

            // LoadCount is incremented before the user code runs. Setting LoadRow to True lets the
            // user section veto a row by assigning False.
            sbInitialize.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
            sbInitialize.AppendLine(String.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

            // Variable initialization is emitted before the user section, so user code sees the
            // item's values already copied into the grid variables.
            AppendInitializeInGridItemsCode(sbInitialize);

            this.AppendSpecificLoadCode(sbInitialize);


            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            sbInitialize.AppendLine(helper.GetUserSectionStart());
            sbInitialize.AppendLine(helper.GetUserSectionEnd());
            // The call to the user subroutine comes after the editable section, so both run for
            // every item.
            sbInitialize.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            // Check if the data provider has paging parameters
            if (!ParametersHelper.ContainsPagingParameters(dataprovider))
            {
                // Without paging parameters the provider returns every row, so the generated code
                // keeps only rows with start < LoadCount <= start + count, and count = 0 means all
                // rows. For example, start 20 and count 10 load rows 21 to 30.
                sbInitialize.AppendLine(String.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
                sbInitialize.AppendLine(String.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0",
                    GetVariableNameFromId("LoadCount"),
                    form.GetVariableNameFromId("start"),
                    form.GetVariableNameFromId("count")));

                sbInitialize.AppendLine("Load");
                sbInitialize.AppendLine("EndIf");
                sbInitialize.AppendLine("Else");
                // A row vetoed through LoadRow gives its position back, so skipped rows do not
                // take a page slot.
                sbInitialize.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
                sbInitialize.AppendLine("EndIf");
            }
            else
            {
                // With paging parameters, skip and count are already passed to the provider, so
                // every row not vetoed is loaded without range checks.
                sbInitialize.AppendLine(String.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
                sbInitialize.AppendLine("Load");
                sbInitialize.AppendLine("EndIf");
            }
            sbInitialize.AppendLine("EndFor");

            if (attributes != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // The bottom summary is added only when fewer than count rows were loaded, which
                // is taken to mean the last page was reached. Without paging parameters LoadCount
                // includes skipped rows, so start is added as in the inferred For each version.
                string bottomCheck = ParametersHelper.ContainsPagingParameters(dataprovider) ? "If &{0} < &{1}" : "If &{0} < &{1} + &{2}";
                // Worked example with count 10 and start 20. With paging, 7 rows on this page give
                // 7 < 10, so the summary loads. Without paging, 27 rows in total give 27 < 30, so
                // the summary loads, and with 40 rows it does not.
                sbInitialize.AppendLine(String.Format(bottomCheck, GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));
                sbInitialize.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", 
                    GetControlNameFromId("Grid"),
                    GetControlNameFromId("GridSummary")));
                sbInitialize.AppendLine("Load");
                sbInitialize.AppendLine("EndIf");
            }

            
            return sbInitialize.ToString();
        }

        // Each grid variable emits its own initialization text for the current grid type. Append
        // adds no line break, so each fragment must end its own lines.
        private void AppendInitializeInGridItemsCode(StringBuilder sb)
        {
            GridType_Enum gridType = GridType;
            foreach (IGridVariableNode varNode in this.GridVariables)
            {
                sb.Append(varNode.InitializeGridVariable(gridType, this));
            }
        }

        // Builds the comma-separated argument list in signature order. OrderBy, count and skip map
        // to the form's OrderBy, count and start variables. Any other parameter maps to the load
        // variable of the filter whose InternalName equals the parameter's candidate name. A
        // missing signature yields an empty string.
        private string GenerateParameterOrdering(DataProvider dataprovider)
        {
            SDForm form = FormDesignerPart.RootElement as SDForm;

            Signature signature = dataprovider.GetSignatures().FirstOrDefault();

            if (signature != null)
            {
                // Sized for all parameters except one. The filter below excludes the parameter
                // named exactly "ReturnValue".
                string[] parms = new string[signature.ParametersCount - 1];

                int i = 0;

                foreach (Parameter p in signature.Parameters.Where((Parameter p) => (p.Name != "ReturnValue")))
                {
                    if (p.Object != null)
                    {
                        // Lowercasing with the invariant culture makes "OrderBy", "ORDERBY" and
                        // "orderby" match alike.
                        string parmName = ((string)p.Name).ToLowerInvariant();
                        if (parmName == "orderby")
                        {
                            parms[i] = "&" + form.GetVariableNameFromId("OrderBy");
                        }
                        else if (parmName == "count")
                        {
                            parms[i] = "&" + form.GetVariableNameFromId("count");
                        }
                        else if (parmName == "skip")
                        {
                            // The provider's skip receives start, the number of rows the grid
                            // already has, so each page asks for the next block.
                            parms[i] = "&" + form.GetVariableNameFromId("start");
                        }
                        else
                        {
                            FiltersNode filtersNode = GetChildByType<FiltersNode>();
                            if (filtersNode != null)
                            {
                                bool found = false;
                                // The first filter whose InternalName equals the candidate name
                                // wins, and any later duplicates are ignored.
                                string parameterName = ParametersHelper.CandidateParameterName(p);
                                foreach (FilterNode filter in filtersNode.GetChildrenByType<FilterNode>())
                                {
                                    if (filter.InternalName == parameterName)
                                    {
                                        parms[i] = "&" + filter.GetVariableNameForLoadEvent();
                                        found = true;
                                        break;
                                    }
                                }
                                if (!found)
                                {
                                    // A parameter with no matching filter stops generation with an
                                    // exception rather than producing a call with a missing
                                    // argument.
                                    throw new SDPanelDesignerException(String.Format(Messages.ParameterValueNotFoundForParameter, p.Name));
                                }
                            }
                        }
                        i++;
                    }
                }

                // A signature OrderBy, Count, Skip, ReturnValue gives "&" plus the form's OrderBy
                // variable, then count, then start, joined as three comma-separated arguments.
                return String.Join(",", parms);
            }
            return string.Empty;
        }

        // An SDT grid is filled from its collection, so no loop or counting is emitted, only the
        // specific load code and the user section with its subroutine call.
        private string GenerateLoadMethodSDTGrid()
        {
            StringBuilder sbInitialize = new StringBuilder();
            this.AppendSpecificLoadCode(sbInitialize);

            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            sbInitialize.AppendLine(helper.GetUserSectionStart());
            sbInitialize.AppendLine(helper.GetUserSectionEnd());
            sbInitialize.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            return sbInitialize.ToString();
        }

        // A grid with no data source gets a comment block that lists the search and paging
        // variables, followed by the user section. The user writes the loading code.
        private string GenerateLoadMethodNoBaseTable()
        {
            StringBuilder sbInitialize = new StringBuilder();

            sbInitialize.AppendLine("/* Usage tips:");
            sbInitialize.AppendLine("&SearchText: Contains the text placed in the search field");
            sbInitialize.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
            sbInitialize.AppendLine("&start: Contains the index of the first record that should be loaded");
            sbInitialize.AppendLine("&count: Contains the amount of records that should be loaded");
            sbInitialize.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
            sbInitialize.AppendLine("*/");

            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            sbInitialize.AppendLine(helper.GetUserSectionStart());
            sbInitialize.AppendLine(helper.GetUserSectionEnd());
            sbInitialize.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            return sbInitialize.ToString();
        }

        // A lazy sequence that yields filter conditions first, then the pieces of Conditions, then
        // the pieces of AdvancedConditions. Empty pieces are yielded as they are and left for the
        // caller to drop.
        private IEnumerable<string> GetGridConditions()
        {
            // Add filter conditions
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            if (filtersNode != null && !filtersNode.Children.IsEmpty())
            {
                foreach (string condition in filtersNode.GetChildrenByType<FilterNode>().Select((f)=> f.Condition.Data))
                {
                    yield return condition;
                }
            }

            if (this.Conditions != null && !String.IsNullOrEmpty(this.Conditions.Data))
            {
                // "A>1;B=2;" yields "A>1", "B=2" and a final empty string.
                string[] searchConditions = this.Conditions.Data.Split(';');
                foreach (string condition in searchConditions)
                {
                    yield return condition;
                }
            }

            if (this.AdvancedConditions != null && !String.IsNullOrEmpty(this.AdvancedConditions.StrCode))
            {
                string[] aSearchConditions = this.AdvancedConditions.StrCode.Split(';');
                foreach (string condition in aSearchConditions)
                {
                    yield return condition;
                }
            }
        }

        // Uses the same counting and LoadRow scheme as the data-provider load, but over an
        // inferred For each. Once the page is full it leaves the loop with Exit, so later records
        // are not read.
        private string GenerateLoadMethodInferredForeach()
        {
            StringBuilder sbInitialize = null;
            SDForm form = FormDesignerPart.RootElement as SDForm;

            AttributesNode attributes = this.GetChildByType<AttributesNode>();

            sbInitialize = new StringBuilder();
            sbInitialize.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

            if (attributes != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                sbInitialize.AppendLine(String.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
                sbInitialize.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"",
                    GetControlNameFromId("Grid"),
                    GetControlNameFromId("GridSummary")));

                sbInitialize.AppendLine("Load");

                sbInitialize.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));

                sbInitialize.AppendLine("EndIf");
            }

            if (BaseTrn != null)
            {
                // The leading line break separates the loop from the summary block. The
                // transaction's qualified name fixes the base table.
                sbInitialize.AppendLine(String.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)));
            }
            else
            {
                // With no BaseTrn, the For each is left without a name, so the base table is
                // determined from the attributes the loop body references.
                sbInitialize.AppendLine("\r\nFor each");
            }

            // Each condition becomes its own where clause. Empty segments, such as one after a
            // trailing ';', are skipped.
            foreach (string condition in GetGridConditions().Where((c) => !String.IsNullOrWhiteSpace(c)))
            {
                sbInitialize.AppendLine(String.Format("where {0}", condition));
            }

            if (DefinedBy != null && !String.IsNullOrEmpty(DefinedBy.Data))
            {
                // The defined by clause ends with a line break, so the next statement starts on
                // its own line.
                sbInitialize.AppendLine(String.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));
            }

            // Every record that passes the where clauses is counted, including records before
            // start that are only skipped.
            sbInitialize.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
            sbInitialize.AppendLine(String.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

            AppendInitializeInGridItemsCode(sbInitialize);

            this.AppendSpecificLoadCode(sbInitialize);

            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            sbInitialize.AppendLine(helper.GetUserSectionStart());
            sbInitialize.AppendLine(helper.GetUserSectionEnd());
            sbInitialize.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            sbInitialize.AppendLine(String.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
            // Worked example with start 20 and count 10. Records 1 to 20 are counted but not
            // loaded, and records 21 to 30 are loaded. Record 31 makes LoadCount 31 > 30, which
            // runs Exit. With count 0, every record is loaded and Exit is never reached.
            sbInitialize.AppendLine(String.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0",
                GetVariableNameFromId("LoadCount"),
                form.GetVariableNameFromId("start"),
                form.GetVariableNameFromId("count")));
            sbInitialize.AppendLine("Load");
            sbInitialize.AppendLine("Else");
            sbInitialize.AppendLine(String.Format("If  &{0} > &{1} + &{2}",
                GetVariableNameFromId("LoadCount"),
                form.GetVariableNameFromId("start"),
                form.GetVariableNameFromId("count")));
            sbInitialize.AppendLine("Exit");
            sbInitialize.AppendLine("EndIf");
            sbInitialize.AppendLine("EndIf");
            sbInitialize.AppendLine("Else");
            // A vetoed record is uncounted, so it neither takes a page slot nor brings Exit
            // closer.
            sbInitialize.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
            sbInitialize.AppendLine("EndIf");

            sbInitialize.AppendLine("EndFor");

            if (attributes != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // After Exit, LoadCount is start + count + 1 and no summary appears. If the
                // records run out first, for example at 27 with start 20 and count 10, then 27 <
                // 30 and the summary loads.
                sbInitialize.AppendLine(String.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));

                sbInitialize.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"",
                    GetControlNameFromId("Grid"),
                    GetControlNameFromId("GridSummary")));

                sbInitialize.AppendLine("Load");
                sbInitialize.AppendLine("EndIf");
            }

            return sbInitialize.ToString();
        }

		// A base-table grid loads its own rows. Its conditions and orders travel in the grid-data
		// block, so only the specific load code and the user section are emitted.
		private string GenerateLoadMethodWithBaseTable()
        {
            StringBuilder sbInitialize = new StringBuilder();

            this.AppendSpecificLoadCode(sbInitialize);

            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            sbInitialize.AppendLine(helper.GetUserSectionStart());
            sbInitialize.AppendLine(helper.GetUserSectionEnd());
            sbInitialize.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            return sbInitialize.ToString();
        }

        #endregion

        #region DefaultActionMethods

        // Returns true unconditionally, so GenerateDefaultActionMethod always builds a body and
        // never returns null.
        public bool ShouldGenerateDefaultAction()
        {
            return true;
        }

        [BaseDesignerNodeMethodImplementer("UserDefaultAction")]
        public string GenerateDefaultActionUserMethod()
        {
            return string.Empty;
        }

        // The generated default-action event holds an editable user section and then calls the
        // user default-action method declared for this node.
        [BaseDesignerNodeMethodImplementer("DefaultAction")]
        public string GenerateDefaultActionMethod()
        {
            if (ShouldGenerateDefaultAction())
            {
                StringBuilder sbDefaultAction = new StringBuilder();
                UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("DefaultAction");
                sbDefaultAction.AppendLine(helper.GetUserSectionStart());
                sbDefaultAction.AppendLine(helper.GetUserSectionEnd());
                sbDefaultAction.AppendLine("Do " + this.GetEventNameFromId("UserDefaultAction"));

                return sbDefaultAction.ToString();
            }
            return null;
        }

        #endregion

        #region IMethodGenerator

        // Null means none of the node's declared methods receive parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Returning false means parameters edited by the user on generated methods are not
        // preserved.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion

        #region IVariablesGenerator

        // Precedence is GridSDT, then DataProvider, then non-empty grid attributes
        // (WithBaseTable), then no grid variables (WithoutBaseTable). Next comes any variable
        // based on an attribute with LoadFromAttribute set (inferred For each), and anything else
        // is WithoutBaseTable. Every access recomputes this from current children.
        public GridType_Enum GridType
        {
            get
            {
                if (GridSDT != null)
                {
                    return GridType_Enum.SDTGrid;
                }
                else if (this.DataProvider != null)
                {
                    return GridType_Enum.DataProviderGrid;
                }
                else
                {
                    if (!this.GridAttributes.IsEmpty())
                    {
                        return GridType_Enum.WithBaseTable;
                    }
                    if (this.GridVariables.IsEmpty())
                    {
                        return GridType_Enum.WithoutBaseTable;
                    }
                    // If there's a variable linked to any attribute
                    if (this.GridVariables.Any((IGridVariableNode varNode) => varNode.BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute && varNode.LoadFromAttribute))
                    {
                        // Such a variable can be read inside an inferred For each, so the load
                        // iterates the records instead of leaving loading to the user.
                        return GridType_Enum.WithoutBaseTableForEachInfered;
                    }
                }
                return GridType_Enum.WithoutBaseTable;
            }
        }

        // Only base-table grids get a conditions value. Each non-empty filter condition is written
        // as its own line ending in ';', followed by Conditions as written. For example, "A>1" and
        // Conditions "B=2" give "A>1;" and "B=2" on two lines. AdvancedConditions are not
        // included.
        public string GenerateGridConditionsPropertyValue()
        {
            if (GridType == GridType_Enum.WithBaseTable)
            {
                StringBuilder sbConditions = new StringBuilder();

                // Add filter conditions
                FiltersNode filtersNode = GetChildByType<FiltersNode>();
                if (filtersNode != null && filtersNode.GetChildrenByType<FilterNode>().Count() > 0)
                {
                    foreach (FilterNode filter in filtersNode.GetChildrenByType<FilterNode>())
                    {
                        if (!String.IsNullOrEmpty(filter.Condition.Data))
                        {
                            sbConditions.AppendLine(filter.Condition.Data + ";");
                        }
                    }
                }

                if (this.Conditions != null && !String.IsNullOrEmpty(this.Conditions.Data))
                {
                    sbConditions.AppendLine(this.Conditions.Data);
                }
                return sbConditions.ToString();
            }
            return null;
        }

        // A lazy iterator that yields each variable under the VariableDef id it fills. Which
        // variables appear depends on GridType, GridDefinesSDT and the layout's selection
        // variable.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            BaseGridNode gridNode = this;

            GridType_Enum gridType = gridNode.GridType;

            if (gridType == GridType_Enum.DataProviderGrid)
            {
                KBModel model = gridNode.FormDesignerPart.Model;
                // Reads the provider's OutputSDT reference to find the SDT that each For iteration
                // produces.
                SDT outputSdt = (gridNode.DataProvider.GetKBObject(model) as DataProvider).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;

                DataProvider dataProvider = gridNode.DataProvider.GetKBObject(model) as DataProvider;
                // When OutputCollection is true, the item variable is typed on the whole output
                // SDT. Otherwise it is typed on the SDT's collection item level.
                bool dpCollection = dataProvider.GetPropertyValue<bool>("OutputCollection");

                Variable variable = new Variable(varsPart);
                if (dpCollection)
                {
                    VariableDefinitionHelper.DefineVariableOnSDT(variable, outputSdt);
                }
                else
                {
                    string itemName = outputSdt.SDTStructure.Root.CollectionItemName;
                    VariableDefinitionHelper.DefineVariableOnSDTLevel(variable, outputSdt, itemName);
                }
                yield return new FormVariable(variable, "DataProviderSdtItem");
            }

            // Variables used to handle infarred fields from grids with DataProvider
            // Also used without DataProvider, to support variables from Attributes
            if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
            {
                Variable variable = new Variable(varsPart);
                // LoadCount (integer) and LoadRow (boolean) are the counters that the
                // data-provider and inferred For each loads read and write.
                variable.Type = eDBType.INT;

                yield return new FormVariable(variable, "LoadCount");

                variable = new Variable(varsPart);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "LoadRow");
            }

            if (gridNode.GridDefinesSDT())
            {
                // Only an SDT grid without a level owns the SDT variable. Grids with a level reuse
                // an ancestor's variable through GetMainSDT.
                Variable variable = new Variable(varsPart);
                VariableDefinitionHelper.DefineVariableOnSDT(variable,
                    gridNode.GridSDT.GetKBObject(gridNode.FormDesignerPart.Model) as SDT);

                yield return new FormVariable(variable, "SDTVariable");
            }

            if (this.ContainsSelectionVariableInLayout())
            {
                // ItemSelected is created only when the layout contains the selection variable, so
                // grids without selection get no extra variable.
                Variable variable = new Variable(varsPart);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "ItemSelected");
            }
        }

        /// <summary>
        /// Returns a value indicating whether this grid view requires paging variables (start, count)
        /// </summary>
        /// <returns></returns>
        public bool RequiresPagingVariables()
        {
            // These three types do their own paging with start and count. Base-table and SDT grids
            // are excluded.
            GridType_Enum grt = this.GridType;
            return (grt == GridType_Enum.WithoutBaseTable) || (grt == GridType_Enum.WithoutBaseTableForEachInfered) || (grt == GridType_Enum.DataProviderGrid);
        }

        public bool RequiresSearchVariables()
        {

            // Search variables are needed only when the filters are visible by default and at
            // least one FilterNode child exists.
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
            return 
                (filtersNode != null) &&
                (filtersNode.VisualizationMode == VisualizationModeEnum.VisibleByDefault) &&
                (!filtersNode.GetChildrenByType<FilterNode>().IsEmpty());
        }

        public bool RequiresSearchAction()
        {
            // Only the mode is checked here, not whether any filters exist.
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
            return (filtersNode != null) && (filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand);
        }

        // Writes the grid-data block in a fixed order: the grid name and conditions, then the
        // order options, then the search attributes.
        internal void AppendGridData(StringBuilder sb)
        {
            FiltersNode filtersNode = null;

            filtersNode = GetChildByType<FiltersNode>();

            OrdersNode ordersNode = GetChildByType<OrdersNode>();

            // The conditions argument is null for every grid type except WithBaseTable.
            sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"),
                GenerateGridConditionsPropertyValue()));

            sb.Append(SDLayoutHelper.BeginGridDataOrders());

            if (ordersNode != null)
            {
                // Each order option becomes one order entry listing its attributes. Each
                // attribute's boolean flag is passed to the layout helper as it is.
                foreach (OrderOption orderOption in ordersNode.GecyviLorptions())
                {
                    sb.Append(SDLayoutHelper.BeginGridDataOrder(orderOption.Description));

                    foreach ((Jalnora.Genexus.Common.Objects.Attribute, bool) attrFg in orderOption.Attributes)
                    {
                        sb.Append(SDLayoutHelper.GridDataOrderAttribute(attrFg.Item1, attrFg.Item2));
                    }

                    sb.Append(SDLayoutHelper.EndGridDataOrder());
                }
            }

            sb.Append(SDLayoutHelper.EndGridDataOrders());

            sb.Append(SDLayoutHelper.BeginGridDataSearch());

            // Search attributes are written only in VisibleByDefault mode. Each one is the "&"
            // prefix plus the filter's FilterVariable name, labelled with the filter's Name.
            if (filtersNode != null && !filtersNode.Children.IsEmpty() && filtersNode.VisualizationMode == VisualizationModeEnum.VisibleByDefault)
            {
                IEnumerable<FilterNode> filters = filtersNode.GetChildrenByType<FilterNode>();

                foreach (FilterNode filter in filters)
                {
                    sb.Append(SDLayoutHelper.GridDataAttribute(String.Format("&{0}", filter.GetVariableNameFromId("FilterVariable")), filter.Name));
                }
            }

            sb.Append(SDLayoutHelper.EndGridDataSearch());

            sb.Append(SDLayoutHelper.EndGridData());
        }

        #endregion

        #region SDTData

        // Builds the collection expression from the main SDT variable and, when set, the level. A
        // main variable Grid1_SDT with level Items gives "&Grid1_SDT.Items".
        internal string GetSDTCollection()
        {
            string sdtCollection = "&" + GetMainSDT();

            if (!String.IsNullOrEmpty(LevelGridSDT))
            {
                return sdtCollection + "." + LevelGridSDT;
            }

            return sdtCollection;
        }

        // An SDT grid without a level returns its own variable. Otherwise the SDT-defining node
        // located by SDTHandlingHelper answers, a grid recursively or an attributes node through
        // its level SDT. Any other result throws.
        internal string GetMainSDT()
        {
            if (GridDefinesSDT())
            {
                return GridSDTVariableName();
            }

            BaseDesignerNode parent = SDTHandlingHelper.GetSDTDefinerNode(this);
            if (parent is BaseGridNode)
            {
                return (parent as BaseGridNode).GetMainSDT();
            }
            else if (parent is AttributesNode)
            {
                return (parent as AttributesNode).GetLevelSDT();
            }

            throw new SDPanelDesignerException(String.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, LevelGridSDT)));

        }

        internal bool GridDefinesSDT()
        {
            // True only for SDT grids with an empty LevelGridSDT. The same rule decides whether
            // GetVariables creates the SDT variable.
            return (GridType == GridType_Enum.SDTGrid) && String.IsNullOrEmpty(this.LevelGridSDT);
        }

        internal string GridSDTVariableName()
        {
            return GetVariableNameFromId("SDTVariable");
        }

        #endregion

        #region Validation

        // Data-provider grids are checked against the provider output. Every other grid type
        // except WithBaseTable is rejected if it has an OrdersNode child, because only the
        // base-table grid-data block carries orders.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (GridType == GridType_Enum.DataProviderGrid)
            {
                return ValidateDataProviderGrid(output);
            }
            else if (GridType != GridType_Enum.WithBaseTable)
            {
                if (this.HasChildNodeType(typeof(OrdersNode)))
                {
                    output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD,
                        (MessageLevel)1,
                        new IPosition[] { new FormDesignerPosition(this) }));
                    return false;
                }
            }

            return true;
        }

        // Only variables flagged LoadFromDataProvider are checked. Every mismatch is reported
        // before returning, rather than stopping at the first.
        private bool ValidateDataProviderGrid(OutputMessages output)
        {
            bool retValue = true;

            List<string> validNames = GetValidNamesFromDataProvider();

            foreach (IGridVariableNode varNode in GridVariables)
            {
                if (!varNode.LoadFromDataProvider)
                {
                    continue;
                }
                else if (!validNames.Contains(varNode.InternalName))
                {
                    output.Add(new OutputError(String.Format(Messages.VariableDoesNotMatchSDTMember, varNode.InternalName,
                        this.DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
                    retValue = false;
                }
            }

            return retValue;
        }

        // Collects the names of the leaf items returned by the root of the provider's output SDT.
        // These are the member names that data-provider variables may match.
        private List<string> GetValidNamesFromDataProvider()
        {
            List<string> ret = new List<string>();

            KBModel model = base.FormDesignerPart.Model;

            DataProvider provider = this.DataProvider.GetKBObject(model) as DataProvider;

            KBObjectReference outputSDTReference = provider.GetPropertyValue<KBObjectReference>("OutputSDT");
            SDT sdtOutput = outputSDTReference.GetKBObject(model) as SDT;

            foreach (SDTItem item in sdtOutput.SDTStructure.Root.GetItems<SDTItem>().Where(
                (i) => i.IsLeafItem))
            {
                ret.Add(item.Name);
            }

            return ret;
        }

        #endregion

        #region Help

        public override int GetHelpPageId()
        {
            // Fixed help page identifier for this node type.
            return 20912;
        }

        #endregion
    }
}
