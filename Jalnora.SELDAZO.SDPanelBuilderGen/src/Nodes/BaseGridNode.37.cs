/*
 * Works out what kind of grid a panel node is from its properties and children, then produces that
 * grid's layout markup, its generated variables and the text of its Load and default-action event
 * code. GridType is the hub of this: GenerateLoadMethod, GetVariables, RequiresPagingVariables,
 * GenerateGridConditionsPropertyValue and validation all read it, so the order of its checks
 * shapes every other output. GetLayout may place fixed-position filters in a table above the grid,
 * and GetGridLayout parses the grid markup as XML to append summary markup inside it. The Load
 * code for inferred For each grids and data provider grids relies on a LoadCount and LoadRow pair,
 * which GetVariables declares for those same two grid types. That Load code pages rows against the
 * form's start and count variables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("Grid", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "{InternalName}", false)]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Public, "DP_SDT_ITEM_{InternalName}", true)]
    [ControlDef("GridFilter", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "GridFilter_{InternalName}", false)]
    [ControlDef("GridSummary", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "GridSummary_{InternalName}", false)]
    [VariableDef("ItemSelected", VariableVisibilityType_Enum.Public, "ItemSelected_{InternalName}", true)]
    [VariableDef("LoadRow", VariableVisibilityType_Enum.Public, "LoadRow_{InternalName}", true)]
    [MethodDef("SubLoadRowVars", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_LoadRowVars{InternalName}'", false)]
    [MethodDef("DefaultAction", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "'E_GridDefaultAction{InternalName}'", false)]
    [MethodDef("UserDefaultAction", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_GridDefaultAction{InternalName}'", false)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Public, "{InternalName}_SDT", true)]
    [MethodDef("Load", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "{InternalName}.Load", false)]
    [VariableDef("LoadCount", VariableVisibilityType_Enum.Public, "LoadCount_{InternalName}", true)]
    public abstract partial class BaseGridNode :
        BaseDesignerNode,
        IMethodsGenerator,
        IVariablesGenerator,
        ISDLayoutGenerator,
        INodeIsVisibleProperty,
        IGetCommands
    {
        public override string InternalCaption
        {
            // Falls back to the base caption when InternalName is null or empty, so a grid with no
            // internal name still shows a caption.
            get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
        }

        /// <summary>
        /// Lazily yields one layout-change command, and a new command object is created on each
        /// enumeration.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandChangeGridLayout();
        }

        /// <summary>
        /// Stored as plain text in the property bag; the definition offers &lt;default&gt; and
        /// &lt;unlimited&gt; and defaults to &lt;default&gt;.
        /// </summary>
        [NodePropertyDefinition(Values = "{<default>;<unlimited>;*}"), DefaultValue("<default>")]
        public string Page
        {
            get { return GetPropertyValue<string>("Page"); }
            set { SetPropertyValue("Page", value); }
        }

        /// <summary>
        /// Semicolon-separated conditions. GetGridConditions splits them for inferred For each
        /// code, while GenerateGridConditionsPropertyValue copies the whole Data text for
        /// base-table grids.
        /// </summary>
        [NodePropertyDefinition, DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("")]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }

        /// <summary>
        /// GetGridConditions splits its StrCode on ';'. Unlike Conditions, it is not copied into
        /// the grid conditions property value.
        /// </summary>
        [NodePropertyDefinition, DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("")]
        public Code AdvancedConditions
        {
            get { return GetPropertyValue<Code>("AdvancedConditions"); }
            set { SetPropertyValue("AdvancedConditions", value); }
        }

        /// <summary>
        /// Its Data text is written as a defined by clause, and only in inferred For each Load
        /// code.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public ParseAttributesList DefinedBy
        {
            get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
            set { SetPropertyValue("DefinedBy", value); }
        }

        /// <summary>
        /// A non-null reference makes GridType report DataProviderGrid unless GridSDT is also set,
        /// because GridSDT is checked first.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [Category("Data Source")]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }
        
        /// <summary>
        /// Only inferred For each Load code uses this, as the For each target; when it is null,
        /// that code writes a bare For each.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [KBObjectReferenceSettings(typeof(Transaction))]
        [Category("Data Source")]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }

        /// <summary>
        /// Any non-null reference makes the grid an SDTGrid, taking precedence over every other
        /// data source in GridType.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        [Category("SDT")]
        public KBObjectReference GridSDT
        {
            get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
            set { SetPropertyValue("GridSDT", value); }
        }

        /// <summary>
        /// Resolves GridSDT against the form model and gives null when the reference is null or the
        /// resolved object is not an SDT.
        /// </summary>
        public SDT BasedOnSdtObject
        {
            get 
            {
                var sdtReference = this.GridSDT;
                return (sdtReference == null ? null : sdtReference.GetKBObject(this.FormDesignerPart.Model)) as SDT;
            }
        }

        /// <summary>
        /// When empty, the grid itself owns the SDT variable (see GridDefinesSDT). When set,
        /// GetSDTCollection appends it after a dot.
        /// </summary>
        [NodePropertyDefinition]
        [Category("SDT")]
        public string LevelGridSDT
        {
            get { return GetPropertyValue<string>("LevelGridSDT"); }
            set { SetPropertyValue("LevelGridSDT", value); }
        }

        /// <summary>
        /// Load code acts only on Top and Bottom, and only when the grid has an AttributesNode
        /// child; any other value adds no summary row.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Grid Summary")]
        public SummaryLocation_Enum SummaryLocation
        {
            get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
            set { SetPropertyValue("SummaryLocation", value); }
        }

        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // BaseTrn is shown only when no data provider is chosen and the grid has attributes.
            // SummaryLocation is shown only when an AttributesNode child exists, and every other
            // property is visible.
            switch (propertyName)
            {
                case "BaseTrn":
                    if (this.DataProvider == null)
                        return !this.GridAttributes.IsEmpty();
                    return false;
                case "SummaryLocation":
                    return base.GetChildByType<AttributesNode>() != null;
            }

            return true;
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            FiltersNode filters = base.GetChildByType<FiltersNode>();
            // The two-row table is built only for a filters node that has children and uses
            // FixedPosition mode. The table is named from the GridFilter control id, and in every
            // other case the bare grid layout is returned.
            if (filters != null && !filters.Children.IsEmpty() && filters.VisualizationMode == VisualizationModeEnum.FixedPosition)
            {
                StringBuilder selectionLayout = new StringBuilder();
                selectionLayout.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter"), null, null));
                selectionLayout.Append(SDLayoutHelper.BeginTableRow());
                selectionLayout.Append(SDLayoutHelper.BeginTableCell());
                selectionLayout.Append(filters.GetLayout(s, layoutRoot));
                selectionLayout.Append(SDLayoutHelper.EndTableCell());
                selectionLayout.Append(SDLayoutHelper.EndTableRow());
                selectionLayout.Append(SDLayoutHelper.BeginTableRow());
                selectionLayout.Append(SDLayoutHelper.BeginTableCell());
                selectionLayout.Append(GetGridLayout(s, layoutRoot));
                selectionLayout.Append(SDLayoutHelper.EndTableCell());
                selectionLayout.Append(SDLayoutHelper.EndTableRow());
                selectionLayout.Append(SDLayoutHelper.EndTable());
                return selectionLayout.ToString();
            }
            else
                return GetGridLayout(s, layoutRoot);
        }

        internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
        {
            // Creates a high-priority action bar item bound to the filters node's ShowFilters
            // control and event, using the filters image from the panel designer settings. The
            // filters node is dereferenced, so the grid needs a FiltersNode child before this is
            // called.
            SDPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
            var filtersNode = base.GetChildByType<FiltersNode>();
            return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High)
                    + SDLayoutHelper.Action(filtersNode.GetControlNameFromId("ShowFilters"),
                        filtersNode.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true,
                        InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null)
                    + SDLayoutHelper.EndActionBarItem();
        }

        /// <summary>
        /// With an AttributesNode child, the content layout is parsed as XML and the summary markup
        /// is appended inside the first grid element found anywhere in it. The content layout must
        /// therefore be well-formed XML that contains a grid element.
        /// </summary>
        private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            string layout = GetGridContentLayout(s, layoutRoot);
            var childAttributesNode = base.GetChildByType<AttributesNode>();
            if (childAttributesNode != null)
            {
                XmlDocument d = new XmlDocument();
                d.InnerXml = layout;
                XmlNode grid = d.SelectSingleNode("//grid");
                string gridSummaryLayout = childAttributesNode.GetLayout(s, layoutRoot);
                grid.InnerXml = grid.InnerXml + gridSummaryLayout;
                return d.InnerXml;
            }
            return layout;
        }

        /// <summary>
        /// Supplies an empty body for the load-row subroutine that every Load variant calls through
        /// Do.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            return string.Empty;
        }

        [BaseDesignerNodeMethodImplementer("Load")]
        public string GenerateLoadMethod()
        {
            // Chooses the Load generator by GridType; a value outside the five handled kinds
            // yields null.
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

        /// <summary>
        /// Generates Load code that walks the data provider's output with For ... in. It counts
        /// rows in LoadCount, and the user section and load-row subroutine can clear LoadRow to
        /// skip a row. Generation throws when the reference does not resolve to a data provider.
        /// </summary>
        private string GenerateLoadMethodDataProviderGrid()
        {
            var count = GetChildByType<AttributesNode>();
            SDForm form = this.FormDesignerPart.RootElement as SDForm;
            DataProvider dataProvider = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
            if (dataProvider == null)
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDDataProviderMustBeSpecified);
            StringBuilder loadMethodSB = new StringBuilder();
            // LoadCount is reset at the start of every Load so the paging test below counts from
            // zero.
            loadMethodSB.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
            // The top summary row is loaded only on the first page (start = 0) and is counted.
            // With start 0 and count 10, the summary makes LoadCount 1, so data rows counted 2
            // through 10 fill the page and nine data rows appear beside it.
            if (count != null && this.SummaryLocation == SummaryLocation_Enum.Top)
            {
                loadMethodSB.AppendLine(string.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
                loadMethodSB.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                loadMethodSB.AppendLine("Load");
                loadMethodSB.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
                loadMethodSB.AppendLine("EndIf");
            }
            // The arguments come from GenerateParameterOrdering in signature order, mapping the
            // order, paging and filter parameters to form and filter variables.
            loadMethodSB.AppendLine(string.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"), dataProvider.Name, GenerateParameterOrdering(dataProvider)));
            // A row is counted before the user code runs; if the user code then rejects the row,
            // the Else branch below takes the count back.
            loadMethodSB.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
            loadMethodSB.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
            // Per-row initialisation from each grid variable node is written before the
            // type-specific code and the user section, so those run after the variables are set.
            AppendInitializeInGridItemsCode(loadMethodSB);
            AppendSpecificLoadCode(loadMethodSB);
            // The start and end markers of the LoadRowVars user section are written with nothing
            // between them, and the generated subroutine is called after them.
            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            loadMethodSB.AppendLine(helper.GetUserSectionStart());
            loadMethodSB.AppendLine(helper.GetUserSectionEnd());
            loadMethodSB.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
            // When ContainsPagingParameters is true, paging is left to the provider call's
            // arguments. Each returned row is then loaded with no LoadCount window and no LoadRow
            // test.
            if (!ParametersHelper.ContainsPagingParameters(dataProvider))
            {
                loadMethodSB.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
                // With start 20 and count 10, rows counted 21 through 30 are loaded, and a count
                // of 0 loads every row.
                loadMethodSB.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
                loadMethodSB.AppendLine("Load");
                loadMethodSB.AppendLine("EndIf");
                loadMethodSB.AppendLine("Else");
                // A rejected row gives back its count, so skipped rows do not use up a page slot.
                loadMethodSB.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
                loadMethodSB.AppendLine("EndIf");
            }
            else
                loadMethodSB.AppendLine("Load");

            loadMethodSB.AppendLine("EndFor");

            // In the generated code the bottom summary is added only while LoadCount is below
            // count, meaning the page was not filled by data rows and this is the last page. When
            // the data provider does not page itself, LoadCount counts from the first row, so it
            // is compared against start + count, as in the inferred For each version below.
            if (count != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // Worked case without provider paging: with start 20 and count 10, the summary is
                // added when fewer than 30 rows were counted, for example 25 on a final partial
                // page.
                loadMethodSB.AppendLine(string.Format(ParametersHelper.ContainsPagingParameters(dataProvider) ? "If &{0} < &{1}" : "If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));
                loadMethodSB.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                loadMethodSB.AppendLine("Load");
                loadMethodSB.AppendLine("EndIf");
            }
            return loadMethodSB.ToString();
        }

        /// <summary>
        /// Reads GridType once and appends each grid variable node's initialisation text for that
        /// type.
        /// </summary>
        private void AppendInitializeInGridItemsCode(StringBuilder sb)
        {
            GridType_Enum gridType = this.GridType;
            foreach (IGridVariableNode varNode in this.GridVariables)
                sb.Append(varNode.InitializeGridVariable(gridType, this));
        }

        /// <summary>
        /// Builds the comma-separated argument list for the data provider's first signature, or
        /// returns an empty string when it has none. Parameter names are compared in lower case:
        /// orderby, count and skip map to the form's OrderBy, count and start variables, and every
        /// other name goes through the filter lookup.
        /// </summary>
        private string GenerateParameterOrdering(DataProvider dataprovider)
        {
            SDForm form = (SDForm)this.FormDesignerPart.RootElement;
			Signature sign = dataprovider.GetSignatures().FirstOrDefault();
            if (sign != null)
            {
				// Sized at ParametersCount minus one to match the exclusion of ReturnValue in the
				// loop below.
				string[] strParam = new string[sign.ParametersCount - 1];
				int i = 0;
				foreach (Parameter param in sign.Parameters.Where(p => p.Name != "ReturnValue")) //Return value won't count as a parameter here
				{
					// Only parameters with a non-null Object fill a slot and advance i.
					if (param.Object != null)
					{
						switch (param.Name.ToLowerInvariant())
						{
							case "orderby":
								strParam[i] = string.Concat("&", form.GetVariableNameFromId("OrderBy"));
								break;
							case "count":
								strParam[i] = string.Concat("&", form.GetVariableNameFromId("count"));
								break;
							case "skip":
								strParam[i] = string.Concat("&", form.GetVariableNameFromId("start"));
								break;
							default:
								// Any other parameter must match a filter of this grid by internal
								// name, and it receives that filter's load-event variable. When
								// the grid has no filters or none matches, generation stops with
								// an error that names the parameter.
								FiltersNode filters = base.GetChildByType<FiltersNode>();
								if (filters != null)
								{
									bool parameterFound = false;
									// A filter matches when its InternalName equals the name
									// ParametersHelper derives from the parameter, and the search
									// stops at the first match.
									string paramName = ParametersHelper.CandidateParameterName(param);
									foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
									{
										if (filter.InternalName == paramName)
										{
											strParam[i] = string.Concat("&", filter.GetVariableNameForLoadEvent());
											parameterFound = true;
											break;
										}
									}
									if (!parameterFound)
										throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ParameterValueNotFoundForParameter, param.Name));
								}
								else
									throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ParameterValueNotFoundForParameter, param.Name));
								break;
						}
						i++;
					}
				}
				return string.Join(",", strParam);
            }
            return string.Empty;
        }

        /// <summary>
        /// SDT grids get no row loop here: only the type-specific code, the empty user section and
        /// the load-row subroutine call are written.
        /// </summary>
        private string GenerateLoadMethodSDTGrid()
        {
            StringBuilder loadMethodSB = new StringBuilder();
            AppendSpecificLoadCode(loadMethodSB);
            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            loadMethodSB.AppendLine(helper.GetUserSectionStart());
            loadMethodSB.AppendLine(helper.GetUserSectionEnd());
            loadMethodSB.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			return loadMethodSB.ToString();
		}

        /// <summary>
        /// With no data source known, the Load body is a usage-tips comment describing the search,
        /// paging and order variables, followed by the user section and the subroutine call.
        /// </summary>
        private string GenerateLoadMethodNoBaseTable()
        {
            StringBuilder loadMethodSB = new StringBuilder();
            loadMethodSB.AppendLine("/* Usage tips:");
            loadMethodSB.AppendLine("&SearchText: Contains the text placed in the search field");
            loadMethodSB.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
            loadMethodSB.AppendLine("&start: Contains the index of the first record that should be loaded");
            loadMethodSB.AppendLine("&count: Contains the amount of records that should be loaded");
            loadMethodSB.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
            loadMethodSB.AppendLine("*/");
            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            loadMethodSB.AppendLine(helper.GetUserSectionStart());
            loadMethodSB.AppendLine(helper.GetUserSectionEnd());
            loadMethodSB.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
            return loadMethodSB.ToString();
        }

        private IEnumerable<string> GetGridConditions()
        {
            //	split filter conditions, 'where ...' and 'advanced where ...' in separated strings
            FiltersNode filters = base.GetChildByType<FiltersNode>();
            if (filters != null && !filters.Children.IsEmpty())
            {
                // Each filter's condition text is yielded whole, without splitting on semicolons.
                // Empty or whitespace pieces can come out of this method, and
                // GenerateLoadMethodInferredForeach drops them.
                foreach (string filterCondition in filters.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
                    yield return filterCondition;
            }
            string[] strConditionValueSet;
            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
            {
                strConditionValueSet = this.Conditions.Data.Split(';');
                foreach(string strConditionValue in strConditionValueSet)
                    yield return strConditionValue;
            }
            if (this.AdvancedConditions != null && !string.IsNullOrEmpty(this.AdvancedConditions.StrCode))
            {
                strConditionValueSet = this.AdvancedConditions.StrCode.Split(';');
                foreach(string strConditionValue in strConditionValueSet)
                    yield return strConditionValue;
            }
        }

        /// <summary>
        /// Generates a For each over BaseTrn, or with no named table, using the same LoadCount and
        /// LoadRow paging as the data provider version. It also leaves the loop with Exit once the
        /// count passes start + count, so records beyond the page are not read.
        /// </summary>
        private string GenerateLoadMethodInferredForeach()
        {
            StringBuilder loadMethodSB = new StringBuilder();
            AttributesNode gridSummaryNode = GetChildByType<AttributesNode>();
            SDForm form = this.FormDesignerPart.RootElement as SDForm;
            loadMethodSB.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
            if (gridSummaryNode != null && this.SummaryLocation == SummaryLocation_Enum.Top)
            {
                loadMethodSB.AppendLine(string.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
                loadMethodSB.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                loadMethodSB.AppendLine("Load");
                loadMethodSB.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
                loadMethodSB.AppendLine("EndIf");
            }
            // The leading line break puts the For each on its own line after any top-summary
            // block.
            if (this.BaseTrn != null)
                loadMethodSB.AppendLine(string.Format("\r\nFor each {0}", this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)));
            else
                loadMethodSB.AppendLine("\r\nFor each");
            // Each non-empty condition becomes its own where clause. Filter conditions come first,
            // then Conditions, then AdvancedConditions, all split on semicolons.
            foreach (string strCondition in this.GetGridConditions().Where(c => !string.IsNullOrWhiteSpace(c)))
                loadMethodSB.AppendLine(string.Format("where {0}", strCondition));
            // The defined by clause is written on its own line, ending the For each header before
            // the next AppendLine.
            if (this.DefinedBy != null && !string.IsNullOrEmpty(this.DefinedBy.Data))
                loadMethodSB.AppendLine(string.Format("\r\n\t\tdefined by {0}", this.DefinedBy.Data));
            loadMethodSB.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
            loadMethodSB.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
            AppendInitializeInGridItemsCode(loadMethodSB);
            AppendSpecificLoadCode(loadMethodSB);
            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            loadMethodSB.AppendLine(helper.GetUserSectionStart());
            loadMethodSB.AppendLine(helper.GetUserSectionEnd());
            loadMethodSB.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
            loadMethodSB.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
            // With start 0, count 10 and no summary, rows counted 1 to 10 are loaded. The eleventh
            // accepted row exceeds 10, reaches the Exit and ends the loop.
            loadMethodSB.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
            loadMethodSB.AppendLine("Load");
            loadMethodSB.AppendLine("Else");
            loadMethodSB.AppendLine(string.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
            loadMethodSB.AppendLine("Exit");
            loadMethodSB.AppendLine("EndIf");
            loadMethodSB.AppendLine("EndIf");
            loadMethodSB.AppendLine("Else");
            loadMethodSB.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
            loadMethodSB.AppendLine("EndIf");
            loadMethodSB.AppendLine("EndFor");
            if (gridSummaryNode != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // With start 0, count 10 and only 7 accepted rows, LoadCount ends at 7, which is
                // below 10, so the summary is loaded after those rows.
                loadMethodSB.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));
                loadMethodSB.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                loadMethodSB.AppendLine("Load");
                loadMethodSB.AppendLine("EndIf");
            }
            return loadMethodSB.ToString();
        }

        /// <summary>
        /// Base-table grids get no row loop here: only the type-specific code, the empty user
        /// section and the load-row subroutine call are written.
        /// </summary>
        private string GenerateLoadMethodWithBaseTable()
        {
            StringBuilder loadMethodSB = new StringBuilder();
            AppendSpecificLoadCode(loadMethodSB);
            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            loadMethodSB.AppendLine(helper.GetUserSectionStart());
            loadMethodSB.AppendLine(helper.GetUserSectionEnd());
            loadMethodSB.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
            return loadMethodSB.ToString();
        }

        [BaseDesignerNodeMethodImplementer("DefaultAction")]
        public string GenerateDefaultActionMethod()
        {
            // Writes the empty DefaultAction user section and then a Do call into the user
            // default-action method. The null branch runs only when ShouldGenerateDefaultAction is
            // false, which it never is here.
            if (this.ShouldGenerateDefaultAction())
            {
                StringBuilder defaultActionMethodSB = new StringBuilder();
                UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("DefaultAction");
                defaultActionMethodSB.AppendLine(helper.GetUserSectionStart());
                defaultActionMethodSB.AppendLine(helper.GetUserSectionEnd());
                defaultActionMethodSB.AppendLine("Do " + GetEventNameFromId("UserDefaultAction"));
                return defaultActionMethodSB.ToString();
            }
            return null;
        }


        /// <summary>
        /// Returns true every time, so every grid gets default action code.
        /// </summary>
        public bool ShouldGenerateDefaultAction()
        {
            return true;
        }

        [BaseDesignerNodeMethodImplementer("UserDefaultAction")]
        public string GenerateDefaultActionUserMethod()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns null for every method definition, and KeepUserParameters below returns false for
        /// every definition, whatever is passed in.
        /// </summary>
        public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute methodDef)
        {
            return false;
        }

        public GridType_Enum GridType
        {
            // Checks run in priority order: GridSDT, DataProvider, grid attributes, then grid
            // variables. A grid with no attributes is an inferred For each grid only when some
            // variable is based on an attribute and loads from it; with no variables, or none like
            // that, it has no base table. For example, a grid with both GridSDT and DataProvider
            // set is an SDTGrid.
            get
            {
                if (this.GridSDT != null)
                    return GridType_Enum.SDTGrid;

                if (DataProvider != null)
                    return GridType_Enum.DataProviderGrid;

                if (!GridAttributes.IsEmpty())
                    return GridType_Enum.WithBaseTable;

                if (this.GridVariables.IsEmpty())
                    return GridType_Enum.WithoutBaseTable;

                if (this.GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
                    return GridType_Enum.WithoutBaseTableForEachInfered;

                return GridType_Enum.WithoutBaseTable;
            }
        }

        public string GenerateGridConditionsPropertyValue()
        {
            // Only base-table grids get a value, and every other type gets null. Each non-empty
            // filter condition is written on its own line ending in ';', followed by Conditions as
            // is; for example, filters 'A > 1' and an empty one plus Conditions 'B = 2' give the
            // lines 'A > 1;' and 'B = 2'.
            if (this.GridType == GridType_Enum.WithBaseTable)
            {
                StringBuilder sb = new StringBuilder();
                var filtersNode = this.GetChildByType<FiltersNode>();
                if (filtersNode != null && filtersNode.GetChildrenByType<FilterNode>().Count() > 0)
                {
					foreach (FilterNode filter in filtersNode.GetChildrenByType<FilterNode>())
					{
						if (string.IsNullOrEmpty(filter.Condition.Data)) continue;
						sb.AppendLine(String.Concat(filter.Condition.Data, ";"));
					}
                }

                if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
                    sb.AppendLine(Conditions.Data);

                return sb.ToString();
            }
            return null;
        }

        public bool RequiresPagingVariables()
        {
            // True for the three grid types whose Load code uses or documents the form's start and
            // count variables.
            GridType_Enum gridType = this.GridType;
            return gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid;
        }

        public bool RequiresSearchVariables()
        {
            // Search variables are needed only when the filters node uses the enum's default
            // (zero) visualization mode and holds at least one FilterNode.
            FiltersNode filters = base.GetChildByType<FiltersNode>();
            if (filters != null && filters.VisualizationMode == default(VisualizationModeEnum))
                return !filters.GetChildrenByType<FilterNode>().IsEmpty();
            return false;
        }

        public bool RequiresSearchAction()
        {
            // A search action is needed in OnDemand mode whenever a filters node exists, however
            // many filters it holds.
            FiltersNode filters = base.GetChildByType<FiltersNode>();
            return filters != null && filters.VisualizationMode == VisualizationModeEnum.OnDemand;
        }

        internal void AppendGridData(StringBuilder sb)
        {
            // Writes the grid data block: the conditions from GenerateGridConditionsPropertyValue,
            // one order entry per option with its attributes and sort directions, and, in default
            // visualization mode only, one search entry per filter variable. The orders and search
            // sections are opened and closed even when empty.
            FiltersNode filters = base.GetChildByType<FiltersNode>();
            OrdersNode orders = base.GetChildByType<OrdersNode>();
            sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue()));
            sb.Append(SDLayoutHelper.BeginGridDataOrders());
            if (orders != null)
            {
                foreach (OrderOption orderOption in orders.GecyviLorptions())
                {
                    sb.Append(SDLayoutHelper.BeginGridDataOrder(orderOption.Description));
                    foreach (var (attribute, ascending) in orderOption.Attributes)
                        sb.Append(SDLayoutHelper.GridDataOrderAttribute(attribute, ascending));
                    sb.Append(SDLayoutHelper.EndGridDataOrder());
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataOrders());
            sb.Append(SDLayoutHelper.BeginGridDataSearch());
            if (filters != null && !filters.Children.IsEmpty() && filters.VisualizationMode == default(VisualizationModeEnum))
            {
                foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
                    sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", filter.GetVariableNameFromId("FilterVariable")), filter.Name));
            }
            sb.Append(SDLayoutHelper.EndGridDataSearch());
            sb.Append(SDLayoutHelper.EndGridData());
        }

        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            Variable variable;
            // Lazily declares the needed variables in a fixed order: the data provider item,
            // LoadCount and LoadRow, the SDT variable, then ItemSelected. Each one is a new
            // Variable on varsPart, tagged with an id that one of this class's VariableDef
            // attributes names.
            GridType_Enum gridType = this.GridType;

            if (gridType == GridType_Enum.DataProviderGrid)
            {
                KBModel model = this.FormDesignerPart.Model;
                DataProvider dataProvider = (DataProvider)this.DataProvider.GetKBObject(model);
                SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
                bool collection = dataProvider.GetPropertyValue<bool>("OutputCollection");
                variable = new Variable(varsPart);
                // When the provider output is a collection, the variable is defined on the whole
                // SDT; otherwise it is defined on the root level's collection item.
                if (collection)
                    VariableDefinitionHelper.DefineVariableOnSDT(variable, outputSDT);
                else
                    VariableDefinitionHelper.DefineVariableOnSDTLevel(variable, outputSDT, outputSDT.SDTStructure.Root.CollectionItemName);
                yield return new FormVariable(variable, "DataProviderSdtItem");
            }
            // LoadCount and LoadRow are declared exactly for the two grid types whose Load code
            // writes them.
            if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
            {
                variable = new Variable(varsPart);
                variable.Type = eDBType.INTEGER;
                yield return new FormVariable(variable, "LoadCount");
                variable = new Variable(varsPart);
                variable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(variable, "LoadRow");
            }
            // Only a grid that owns its SDT (an SDT grid with no level) gets an SDT variable.
            if (this.GridDefinesSDT())
            {
                SDT basedOnSDT = this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
                variable = new Variable(varsPart);
                VariableDefinitionHelper.DefineVariableOnSDT(variable, basedOnSDT);
                yield return new FormVariable(variable, "SDTVariable");
            }
            if (this.ContainsSelectionVariableInLayout())
            {
                variable = new Variable(varsPart);
                variable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(variable, "ItemSelected");
            }
        }

        internal string GetSDTCollection()
        {
            // Prefixes the main SDT name with '&' and adds '.LevelGridSDT' when a level is set; a
            // main name SDTVar with level Items gives &SDTVar.Items.
            string value = "&" + GetMainSDT();
            return !string.IsNullOrEmpty(this.LevelGridSDT) ? value + "." + this.LevelGridSDT : value;
        }

        internal string GetMainSDT()
        {
            // Finds the SDT variable from the node that defines it. That is this grid when
            // GridDefinesSDT is true; otherwise it is the node from SDTHandlingHelper, which
            // recurses through an outer grid or takes an AttributesNode level. Any other definer,
            // including null, raises an error that names the grid and the SDT element.
            if (this.GridDefinesSDT())
            {
                return this.GridSDTVariableName();
            }
            var sdtDefiner = SDTHandlingHelper.GetSDTDefinerNode(this);
            if(sdtDefiner is BaseGridNode)
            {
                return (sdtDefiner as BaseGridNode).GetMainSDT();                
            }
            else if(sdtDefiner is AttributesNode)
            {
                return (sdtDefiner as AttributesNode).GetLevelSDT();
            }

            throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, LevelGridSDT)));
        }

        internal bool GridDefinesSDT()
        {
            // True only for SDT grids with an empty level, the same case in which GetVariables
            // declares SDTVariable.
            if (this.GridType == GridType_Enum.SDTGrid && string.IsNullOrEmpty(this.LevelGridSDT))
                return true;
            else
                return false;
        }

        internal string GridSDTVariableName()
        {
            return GetVariableNameFromId("SDTVariable");
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            // Data provider grids have their own checks. Other grids pass unless they are not
            // base-table grids and contain an OrdersNode, in which case an error positioned at
            // this node is reported.
            if (this.GridType == GridType_Enum.DataProviderGrid)
                return ValidateDataProviderGrid(output);

            if (this.GridType == GridType_Enum.WithBaseTable || !this.HasChildNodeType(typeof(OrdersNode)))
                return true;

            output.Add(new OutputError(LanviRa.Resources.Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error, new FormDesignerPosition(this)));
            return false;
        }

        private bool ValidateDataProviderGrid(OutputMessages output)
        {
            // Returns false at once when the reference does not resolve. Otherwise it reports, in
            // one pass, every variable that loads from the data provider but whose InternalName is
            // not a leaf member name of the output SDT.
            bool valid = true;
            if ((DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider) == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.SDDataProviderMustBeSpecified, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            List<string> validNames = GetValidNamesFromDataProvider();
            foreach(IGridVariableNode varNode in GridVariables)
            {
                if(varNode.LoadFromDataProvider && !validNames.Contains(varNode.InternalName))
                {
                    valid = false;
                    output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
                }
            }
            return valid;
        }

        private List<string> GetValidNamesFromDataProvider()
        {
            // Collects the names of leaf items returned by GetItems on the root of the provider's
            // output SDT. List Contains compares these names case-sensitively.
            List<string> validNames = new List<string>();
            KBModel model = this.FormDesignerPart.Model;
            var sdt = ((DataProvider)DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
            foreach (SDTItem item in sdt.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
                validNames.Add(item.Name);

            return validNames;
        }

        public override int GetHelpPageId()
        {
            // Returns a fixed help page id for this node.
            return 20912;
        }
    }
}
