/*
 * Generates Smart Device panel artifacts for an abstract grid node: the layout XML, the generated
 * source of its Load and DefaultAction events, the variables the grid needs, and the grid-data
 * block with orders and search fields. Nearly every decision branches on GridType, which
 * classifies the grid from its properties in a fixed priority order: SDT, data provider, grid
 * attributes, then grid variables. Generated code refers to controls, variables and events only
 * through GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId, using the ids
 * declared in the class attributes. The data-provider and inferred For each loads also rely on the
 * form's start and count variables for paging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Architecture.Common.UI.Util;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.ComponentModel;
using Artech.Common.Collections;
using Artech.Common.Framework.IO;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WorkWithForWeb;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.BL.Framework.Model;
using Artech.Architecture.Common.Services.NodeDesigner;
using System.Xml;
using Artech.Common;
using GarmeLin.WorkWithDevices.Constants;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Packages.Patterns;
using Artech.Genexus.Common.Services.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.WorkWithDevices.Nodes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// This node represents an SD Panel control
    /// </summary>
	[ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "{InternalName}")]
	[ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "GridFilter_{InternalName}")]
	[MethodDef("Load", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "{InternalName}.Load")]
    [MethodDef("DefaultAction", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'E_GridDefaultAction{InternalName}'")]
    [MethodDef("UserDefaultAction", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_GridDefaultAction{InternalName}'")]
	[MethodDef("SubLoadRowVars", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_LoadRowVars{InternalName}'")]
    [VariableDef("LoadRow", VariableVisibilityType_Enum.Private, "LoadRow_{InternalName}", true)]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}", true)]
    [VariableDef("LoadCount", VariableVisibilityType_Enum.Private, "LoadCount_{InternalName}", true)]
    [ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "GridSummary_{InternalName}")]
    [VariableDef("ItemSelected", VariableVisibilityType_Enum.Private, "ItemSelected_{InternalName}", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
        #region Internal properties

        /// <summary>
		/// Gets the node's caption
		/// </summary>
		public override string InternalCaption
		{
			// Falls back to the base caption when InternalName is null or empty, so an unnamed
			// node still shows a caption.
			get { return (this.InternalName == null || this.InternalName == String.Empty) ? base.InternalCaption : this.InternalName; }
		}
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
			// Only one command is exposed for this node. The iterator is lazy, so the command
			// object is created when the caller enumerates.
			yield return new CommandChangeGridLayout();
        }
        #region properties

        /// <summary>
        /// Gets or sets  the page to display the Grid Panel
        /// </summary>
        [NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
        [DefaultValue("<default>")]
        public string Page
        {
            // The allowed values come from NodePropertyDefinition; "<default>" is used when
            // nothing is set.
            get { return GetPropertyValue<string>("Page"); }
            set { SetPropertyValue("Page", value); }
        }

        /// <summary>
        /// Gets or sets the conditions clause.
        /// </summary>
        /// <value>The conditions string</value>
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        [DefaultValue("")]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }

        /// <summary>
        /// Gets or sets the conditions clause.
        /// </summary>
        /// <value>The conditions string</value>
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        [DefaultValue("")]
        public Code AdvancedConditions
        {
            get { return GetPropertyValue<Code>("AdvancedConditions"); }
            set { SetPropertyValue("AdvancedConditions", value); }
        }

        /// <summary>
        /// Gets or sets the attributes list for a temporal grid.
        /// </summary>
        /// <value>The grid attributes list.</value>
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public ParseAttributesList DefinedBy
        {
            get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
            set { SetPropertyValue("DefinedBy", value); }
        }

        /// <summary>
        /// Gets or sets the grid's height
        /// </summary>
        /// <value>The height in pixels</value>
        [NodePropertyDefinition]
        [DefaultValue("100%")]
        public string ScrollHeight
        {
            get { return GetPropertyValue<string>("ScrollHeight"); }
            set { SetPropertyValue("ScrollHeight", value); }
        }

        /// <summary>
        /// Gets or sets the data provider.
        /// </summary>
        /// <value>The data provider.</value>
        [NodePropertyDefinition]
        [Category("Data Source")]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// Gets or sets the base Trn.
        /// </summary>
        /// <value>The base Trn'.</value>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Transaction))]
        [Category("Data Source")]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }

        /// <summary>
        /// Gets or sets the grid SDT.
        /// </summary>
        /// <value>The grid SDT.</value>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        [Category("SDT")]
        public KBObjectReference GridSDT
        {
            get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
            set { SetPropertyValue("GridSDT", value); }
        }

        /// <summary>
        /// Gets the SDT object this this grid is attached to. Returns NULL if this grid is not attached to a free style grid based on an SDT.
        /// </summary>
        public SDT BasedOnSdtObject
        {
            get
            {
                KBObjectReference gridSdt = this.GridSDT;
                // Resolves the reference against the form's model. The result is null both when
                // GridSDT is unset and when the resolved object is not an SDT.
                return (gridSdt == null) ? null : gridSdt.GetKBObject(this.FormDesignerPart.Model) as SDT;
            }
        }

        /// <summary>
        /// Gets the name of the level of the SDT object this grid is based on.
        /// </summary>
        /// <value>The level SDT.</value>
        [Category("SDT")]
        [NodePropertyDefinition]
        public string LevelGridSDT
        {
            get { return GetPropertyValue<string>("LevelGridSDT"); }
            set { SetPropertyValue("LevelGridSDT", value); }
        }

        /// <summary>
        /// Gets or sets the grid summary location.
        /// </summary>
        /// <value>The grid summary location.</value>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Grid Summary")]
        public SummaryLocation_Enum SummaryLocation
        {
            // Unlike the other getters, this one adds a cast to the enum around the typed read.
            get { return (SummaryLocation_Enum)GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
            set { SetPropertyValue("SummaryLocation", value); }
        }

        /// <summary>
        /// Gets or sets the refresh timeout
        /// </summary>
        /// <value>The lapse.</value>
        [NodePropertyDefinition]
        [Category("Refresh timeout")]
        public int Lapse
        {
            get { return GetPropertyValue<int>("Lapse"); }
            set { SetPropertyValue("Lapse", value); }
        }
		#endregion

        /// <summary>
        /// Decides which properties the designer shows for this node. Any property name not handled
        /// here is visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // BaseTrn is hidden as soon as a data provider is set. Without one, it is shown only
            // when the grid has attributes, which is the WithBaseTable case in GridType.
            if (propertyName == "BaseTrn")
            {
                if (this.DataProvider != null)
                {
                    return false;
                }
                return !this.GridAttributes.IsEmpty();
            }
            // SummaryLocation is meaningful only when an AttributesNode child exists, because the
            // load generators emit the summary row only in that case.
            if (propertyName == "SummaryLocation")
            {
                return this.GetChildByType<AttributesNode>() != null;
            }
            return true;
        }

        /// <summary>
        /// Gets the layout defined by the FiltersNode and the grid's layout as well
        /// </summary>
        /// <param name="s">The layout size</param>
        /// <param name="layoutRoot">An XmlNode used to help in he layout generation</param>
        /// <returns>A string containing the layout of the webpanel</returns>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Filters are laid out inline only in fixed-position mode and only when the filters
            // node has children. Otherwise just the grid is returned.
            FiltersNode filterNode = this.GetChildByType<FiltersNode>();
            if (filterNode != null && filterNode.VisualizationMode == VisualizationModeEnum.FixedPosition && !filterNode.Children.IsEmpty())
            {
                StringBuilder sb = new StringBuilder();
                // Wraps the filters and the grid in a two-row table named after the GridFilter
                // control id: filters in the first row, the grid in the second.
                sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridFilter"), null, null));
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(filterNode.GetLayout(s, layoutRoot));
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
            else
            {
                return this.GetGridLayout(s, layoutRoot);
            }
        }
        /// <summary>
        /// Builds a high-priority action bar item bound to the filters node's ShowFilters control
        /// and event, using the image from the panel settings. It requires a FiltersNode child,
        /// because filterNode is dereferenced without a null check.
        /// </summary>
        internal string GetSearchButtonLayout( XmlNode layoutRoot, LayoutSize s)
        {
            SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            FiltersNode filterNode = this.GetChildByType<FiltersNode>();
            return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
                SDLayoutHelper.Action(filterNode.GetControlNameFromId("ShowFilters"), filterNode.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage,null, ImagePositionEnum.AboveText, null) +
                SDLayoutHelper.EndActionBarItem();
        }


        /// <summary>
        /// Merges the attributes node's layout into the grid content. Without an AttributesNode
        /// child, the content layout is returned unchanged.
        /// </summary>
        private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            string layout = (string)this.GetGridContentLayout(s, layoutRoot);
            AttributesNode attributesNode = this.GetChildByType<AttributesNode>();
            if (attributesNode == null)
            {
                return layout;
            }
            // The content layout must be well-formed XML containing a grid element. "//grid"
            // selects the first one in document order, and the attribute layout is appended after
            // that element's existing children.
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.InnerXml = layout;
            XmlNode xmlNode = xmlDocument.SelectSingleNode("//grid");
            string newAttributes = (string)attributesNode.GetLayout(s, layoutRoot);
            xmlNode.InnerXml = xmlNode.InnerXml + newAttributes;
            return xmlDocument.InnerXml;
        }

        /// <summary>
        /// Generates the name of the sub load row variables.
        /// </summary>
        /// <returns>The method's body</returns>
        [BaseDesignerNodeMethodImplementerAttribute("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            // Returns an empty body, so the generated subroutine holds nothing unless the user
            // adds code.
            return string.Empty;
        }

        [BaseDesignerNodeMethodImplementerAttribute("Load")]
        public string GenerateLoadMethod()
        {
            // Each grid type has its own generator, so changing the GridType rules also changes
            // which Load body is produced.
            switch (this.GridType)
            {
                case GridType_Enum.WithBaseTable:
                    return this.GenerateLoadMethodWithBaseTable();
                case GridType_Enum.WithoutBaseTableForEachInfered:
                    return this.GenerateLoadMethodInferredForeach();
                case GridType_Enum.WithoutBaseTable:
                    return this.GenerateLoadMethodNoBaseTable();
                case GridType_Enum.SDTGrid:
                    return this.GenerateLoadMethodSDTGrid();
                case GridType_Enum.DataProviderGrid:
                    return this.GenerateLoadMethodDataProviderGrid();
			}
            // Reached only for a GridType value with no case above, in which case no Load body is
            // produced.
            return null;
        }

        /// <summary>
        /// Generates a Load that iterates the data provider's output. It counts rows in LoadCount
        /// and pages on the client when the provider has no paging parameters of its own. It throws
        /// if the DataProvider reference does not resolve to a DataProvider object.
        /// </summary>
        private string GenerateLoadMethodDataProviderGrid()
        {
            AttributesNode attributesNode = this.GetChildByType<AttributesNode>();
            SDForm form = this.FormDesignerPart.RootElement as SDForm;
            DataProvider dataProvider = this.DataProvider.GetKBObject( this.FormDesignerPart.Model) as DataProvider;
            if (dataProvider == null)
            {
                throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
            }

            StringBuilder sb = new StringBuilder();
            // LoadCount is reset at the start of every load, because the paging tests below
            // compare it with start and count.
            sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));

            // A top summary row is loaded only on the first page (start = 0). It also counts
            // toward LoadCount, so the data rows start at LoadCount 2 within the paging window.
            if (attributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Top)
            {
                sb.AppendLine(string.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }

            // Calls the provider's Udp with an argument list built from its signature, binding
            // each item in turn to the DataProviderSdtItem variable.
            sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})", this.GetVariableNameFromId("DataProviderSdtItem"), dataProvider.Name, this.GenerateParameterOrdering(dataProvider)));
            sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
            // LoadRow starts as True for every row. Code in the user section or the LoadRowVars
            // subroutine can set it to False to skip the row.
            sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));
            this.AppendInitializeInGridItemsCode(sb);
            this.AppendSpecificLoadCode(sb);
            // The empty user section marks where user code is preserved between generations; the
            // LoadRowVars subroutine runs right after it.
            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
            // Client-side paging is emitted only when the provider cannot page itself. Otherwise
            // every returned row is loaded directly.
            if (!ParametersHelper.ContainsPagingParameters(dataProvider))
            {
                sb.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
                // Loads a row only inside the window (start, start + count], or always when count
                // is 0. For example, with start = 10 and count = 5, rows whose LoadCount is 11 to
                // 15 are loaded.
                sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
                sb.AppendLine("Else");
                // A skipped row is uncounted, so rows rejected through LoadRow do not use up slots
                // in the paging window.
                sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }
            else
            {
                sb.AppendLine("Load");
            }
            sb.AppendLine("EndFor");

            // A bottom summary row is added only when the load ended short of the window, which
            // identifies the last page.
            if (attributesNode != null)
            {
                if (this.SummaryLocation == SummaryLocation_Enum.Bottom)
                {
                    // When the data provider pages itself LoadCount holds only this page's rows,
                    // so it is compared with count alone; otherwise with start+count.
                    sb.AppendLine(string.Format(ParametersHelper.ContainsPagingParameters(dataProvider) ? "If &{0} < &{1}" : "If &{0} < &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));
                    sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                    sb.AppendLine("Load");
                    sb.AppendLine("EndIf");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Appends any custom code needed to load the variables associated with all grid items.
        /// </summary>
        /// <param name="sb">The <see cref="StringBuilder"/> to append the code to.</param>
        private void AppendInitializeInGridItemsCode(StringBuilder sb)
        { 
            // The grid type is read once and passed to every grid variable, so each variable can
            // emit initialization code suited to how the grid loads.
            GridType_Enum gridType = this.GridType;
            foreach (IGridVariableNode varNode in this.GridVariables)
            {
                sb.Append(varNode.InitializeGridVariable(gridType, this));
            }
        }

        /// <summary>
        /// Builds the comma-separated argument list for the data provider call from its first
        /// signature, in parameter order. With no signature the list is empty.
        /// </summary>
        private string GenerateParameterOrdering(DataProvider dataprovider)
        {
            SDForm form = (SDForm)this.FormDesignerPart.RootElement;
            Signature signature = dataprovider.GetSignatures().FirstOrDefault();
            if (signature == null)
            {
                return string.Empty;
            }
            // The array has one slot fewer than the parameter count because the ReturnValue
            // parameter is excluded by the Where below.
            string[] parms = new string[signature.ParametersCount - 1]; //remove return value
            int i = 0;
            // For example, parameters (OrderBy, skip, count, CustomerName) become the form's
            // OrderBy, start and count variables followed by the matching filter's load-event
            // variable.
            foreach (Parameter parm in signature.Parameters.Where(p => p.Name != "ReturnValue"))
            {
                // The index advances only for parameters whose Object is set.
                if (parm.Object != null)
                {
                    string parmName = parm.Name.ToLowerInvariant();
                    // Names are matched in lower case, so "OrderBy", "Count" and "Skip" map to the
                    // form's paging and ordering variables whatever their casing.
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
                        parms[i] = "&" + form.GetVariableNameFromId("start");
                    }
                    else
                    {
                        // Any other parameter must match a filter, either by its own name or by
                        // the candidate name from ParametersHelper, ignoring case. The first
                        // matching filter wins.
                        FiltersNode filterNode = this.GetChildByType<FiltersNode>();
                        if (filterNode != null)
                        {
                            bool found = false;
                            string candidateParameterName = ParametersHelper.CandidateParameterName(parm);
                            foreach (FilterNode varNode in filterNode.GetChildrenByType<FilterNode>())
                            {
                                if (varNode.InternalName.Equals(parm.Name, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    parms[i] = "&" + varNode.GetVariableNameForLoadEvent();
                                    found = true;
                                }
                                else if (varNode.InternalName.Equals(candidateParameterName, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    parms[i] = "&" + varNode.GetVariableNameForLoadEvent();
                                    found = true;
                                }
                                else
                                {
                                    continue;
                                }
                                break;
                            }
                            // The exception is raised only when a filters node exists. Without
                            // one, the slot is left unfilled and the index still advances.
                            if (!found)
                            {
                                throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, parm.Name));
                            }
                        }
                    }
                    i++;
                }
            }
            // string.Join writes an empty string for any slot that was left unset.
            return string.Join(",", parms);
        }

        /// <summary>
        /// An SDT grid needs no loop here. Its Load holds only the type-specific load code, the
        /// preserved user section and the LoadRowVars call.
        /// </summary>
        private string GenerateLoadMethodSDTGrid()
        {
			StringBuilder sb = new StringBuilder();

			this.AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());

            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
        }

        /// <summary>
        /// Grids without a base table get no data access. The user fills the preserved section, and
        /// the emitted comment block lists the variables available for that.
        /// </summary>
        private string GenerateLoadMethodNoBaseTable()
        {
            StringBuilder sb = new StringBuilder();
			// The usage-tips text becomes part of the generated source as a block comment.
			sb.AppendLine("/* Usage tips:");
			sb.AppendLine("&SearchText: Contains the text placed in the search field");
			sb.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
			sb.AppendLine("&start: Contains the index of the first record that should be loaded");
			sb.AppendLine("&count: Contains the amount of records that should be loaded");
			sb.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
            sb.AppendLine("*/");

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            return sb.ToString();
        }
        /// <summary>
        /// Yields the where clauses for the inferred For each in a fixed order: non-empty filter
        /// conditions first, then the pieces of Conditions, then the pieces of AdvancedConditions.
        /// </summary>
        private IEnumerable<string> GetGridConditions()
        {
            FiltersNode filterNode = this.GetChildByType<FiltersNode>();
            if (filterNode != null && !filterNode.Children.IsEmpty())
            {
                foreach (string condition in filterNode.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data).Where(c => !string.IsNullOrEmpty(c)))
                {
                    yield return condition;
                }
            }
            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
            {
                // Conditions may hold several clauses separated by ';', and each piece between
                // semicolons is yielded unchanged.
                string[] str = this.Conditions.Data.Split(new char[] { ';' });
                for (int i = 0; i < str.Length; i++)
                {
                    yield return str[i];
                }
            }
            if (this.AdvancedConditions != null && !string.IsNullOrEmpty(this.AdvancedConditions.StrCode))
            {
                string[] str = this.AdvancedConditions.StrCode.Split(new char[] { ';' });
                for (int i = 0; i < str.Length; i++)
                {
                    yield return str[i];
                }
            }
        }
        /// <summary>
        /// Generates a Load that uses a For each, with the base transaction as its base when
        /// BaseTrn is set. It applies the same LoadCount paging and summary-row logic as the
        /// data-provider grid, but also stops the loop once the window is passed.
        /// </summary>
        private string GenerateLoadMethodInferredForeach()
        {
            SDForm form = this.FormDesignerPart.RootElement as SDForm;
            AttributesNode attributesNode = this.GetChildByType<AttributesNode>();
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));
            // As in the data-provider load, a top summary row is loaded only when start is 0, and
            // it counts toward LoadCount.
            if (attributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Top)
            {
                stringBuilder.AppendLine(string.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
                stringBuilder.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                stringBuilder.AppendLine("Load");
                stringBuilder.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
                stringBuilder.AppendLine("EndIf");
            }
            // Without BaseTrn, a bare For each is emitted and the base table is left for inference
            // from the loop's contents.
            if (BaseTrn != null)
            {
                stringBuilder.AppendLine(string.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)));
            }
            else
            {
                stringBuilder.AppendLine("\r\nFor each");
            }
            // Each condition becomes a separate where clause under the For each.
            foreach (string sln in GetGridConditions())
            {
                stringBuilder.AppendLine("where " + sln);
            }
            // The defined by clause is emitted only when DefinedBy has text.
            if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
            {
                stringBuilder.AppendLine(string.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));
            }
            stringBuilder.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
            stringBuilder.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));
            this.AppendInitializeInGridItemsCode(stringBuilder);
            this.AppendSpecificLoadCode(stringBuilder);
            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            stringBuilder.AppendLine(helper.GetUserSectionStart());
            stringBuilder.AppendLine(helper.GetUserSectionEnd());
            stringBuilder.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
            stringBuilder.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
            // Same window test as the data-provider load. For example, with start = 0 and count =
            // 10, rows with LoadCount 1 to 10 are loaded.
            stringBuilder.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
            stringBuilder.AppendLine("Load");
            stringBuilder.AppendLine("Else");
            // Leaves the For each once LoadCount passes start + count, so rows after the requested
            // page are not read.
            stringBuilder.AppendLine(string.Format("If  &{0} > &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
            stringBuilder.AppendLine("Exit");
            stringBuilder.AppendLine("EndIf");
            stringBuilder.AppendLine("EndIf");
            stringBuilder.AppendLine("Else");
            // A row rejected through LoadRow is uncounted so that it does not consume a slot in
            // the paging window.
            stringBuilder.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
            stringBuilder.AppendLine("EndIf");
            stringBuilder.AppendLine("EndFor");
            if (attributesNode != null)
            {
                if (this.SummaryLocation == SummaryLocation_Enum.Bottom)
                {
                    // The summary row is added only when fewer rows than start + count were
                    // counted, meaning the data ran out inside this page.
                    stringBuilder.AppendLine(string.Format("If &{0} < &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));
                    stringBuilder.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                    stringBuilder.AppendLine("Load");
                    stringBuilder.AppendLine("EndIf");
                }
            }
            return stringBuilder.ToString();
        }
        /// <summary>
        /// A base-table grid's Load holds only the type-specific load code, the preserved user
        /// section and the LoadRowVars call.
        /// </summary>
        private string GenerateLoadMethodWithBaseTable()
        {
            StringBuilder sb = new StringBuilder();

            this.AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());

            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
            return sb.ToString();
        }

		/// <summary>
		/// Determines whether the default action method should be generated or not.
		/// </summary>
		/// <returns>Always true by default</returns>
		public bool ShouldGenerateDefaultAction()
		{
			// Returns true unconditionally, so GenerateDefaultActionMethod always produces a body
			// here.
			return true;
		}

		/// <summary>
		/// Returns an empty body for the user-editable default action subroutine.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			// The DefaultAction event keeps a preserved user section and then calls the
			// UserDefaultAction subroutine by its generated event name.
			if (this.ShouldGenerateDefaultAction())
			{
				StringBuilder sb = new StringBuilder();

				UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("DefaultAction");
				sb.AppendLine(helper.GetUserSectionStart());
				sb.AppendLine(helper.GetUserSectionEnd());
                sb.AppendLine("Do " + this.GetEventNameFromId("UserDefaultAction"));

				return sb.ToString();
			}
			// Reached only if ShouldGenerateDefaultAction returns false, which this class's
			// implementation never does.
			return null;
		}

		/// <summary>
		/// Gets the method parameters.
		/// </summary>
		/// <param name="method">Method definition of type <see cref="MethodDefAttribute"/></param>
		/// <returns>Returns always NULL at this node, because method parameters are generated by each composite node.</returns>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Returns null, so this node contributes no parameter list to any of its methods.
			return null;
		}

		/// <summary>
		/// Determines whether variabledeclaration user section should be kept.
		/// </summary>
		/// <param name="methodDef">Method definition</param>
		/// <returns>
		///   <c>true</c> if user variable declarations should be kept; otherwise, <c>false</c>.
		/// </returns>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			// User variable declarations in the method's user section are not kept for this node.
			return false;
		}

        /// <summary>
        /// Gets the grid type.
        /// </summary>
        /// <value>The type of the grid as defined by <see cref="GridType_Enum"/></value>
        public GridType_Enum GridType
        {
            // The checks run in priority order. An SDT reference wins over a data provider, which
            // wins over grid attributes, so a grid with both GridSDT and DataProvider set is an
            // SDTGrid.
            get
            {
                if (this.GridSDT != null)
                {
                    return GridType_Enum.SDTGrid;
                }
                if (this.DataProvider != null)
                {
                    return GridType_Enum.DataProviderGrid;
                }
                // Any grid attribute makes the grid a base-table grid.
                if (!this.GridAttributes.IsEmpty())
                {
                    return GridType_Enum.WithBaseTable;
                }
                // With no grid variables the grid has no source at all. A For each is inferred
                // only if some variable is based on an attribute and loads from it; otherwise the
                // grid is treated as having no base table.
                if (this.GridVariables.IsEmpty())
                {
                    return GridType_Enum.WithoutBaseTable;
                }
                else if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute ))
                {
                    return GridType_Enum.WithoutBaseTableForEachInfered;
                }
                return GridType_Enum.WithoutBaseTable;
            }
        }



        /// <summary>
        /// Builds the conditions value for the grid-data block, used only for base-table grids.
        /// Each non-empty filter condition gets a trailing ';', and Conditions is appended as is.
        /// AdvancedConditions is not included.
        /// </summary>
        public string GenerateGridConditionsPropertyValue()
        {
            if (GridType == GridType_Enum.WithBaseTable)
            {
                StringBuilder builder = new StringBuilder();
                FiltersNode filterNode = this.GetChildByType<FiltersNode>();
                // Count() enumerates the filter children once before the loop enumerates them
                // again.
                if (filterNode != null && filterNode.GetChildrenByType<FilterNode>().Count() > 0)
                {
                    foreach (FilterNode varNode in filterNode.GetChildrenByType<FilterNode>())
                    {
                        if (string.IsNullOrEmpty(varNode.Condition.Data))
                        {
                            continue;
                        }
                        builder.AppendLine(varNode.Condition.Data + ";");
                    }
                }
                if (this.Conditions != null && !String.IsNullOrEmpty(this.Conditions.Data))
                {
                    builder.AppendLine(this.Conditions.Data);
                }
                return builder.ToString();
            }
            // For every other grid type, null is passed to the grid-data block as the conditions
            // value.
            return null;
        }

        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// Gets the variables that are used by this node.
        /// </summary>
        /// <param name="varsPart">The variables KB part.</param>
        /// <returns>An enumerator of <see cref="FormVariable"/> objects</returns>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            // Yields lazily, so the data provider and SDT lookups happen only when the caller
            // enumerates. Each FormVariable id matches a VariableDef attribute on the class.
            GridType_Enum gridType = this.GridType;
            // The data-provider item variable takes its type from the provider's OutputSDT
            // property.
            if (gridType == GridType_Enum.DataProviderGrid)
            {
                KBModel model = this.FormDesignerPart.Model;
                Jalnora.Genexus.Common.Objects.DataProvider dataProvider = (Jalnora.Genexus.Common.Objects.DataProvider)this.DataProvider.GetKBObject(model);
                Jalnora.Genexus.Common.Objects.SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
                bool outputCollection = dataProvider.GetPropertyValue<bool>("OutputCollection");
                Variable var = new Variable(varsPart);
                // When OutputCollection is true, the variable is typed on the SDT itself.
                // Otherwise it is typed on the level named by the root's CollectionItemName.
                if (outputCollection)
                {
                    VariableDefinitionHelper.DefineVariableOnSDT(var, sdt);
                }
                else
                {
                    VariableDefinitionHelper.DefineVariableOnSDTLevel(var, sdt, sdt.SDTStructure.Root.CollectionItemName);
                }
                yield return new FormVariable(var, "DataProviderSdtItem");
            }

            // LoadCount and LoadRow are declared only for the two grid types whose generated Load
            // uses them: the inferred For each and the data-provider loop.
            if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
            {
                Variable varLoadCount = new Variable(varsPart);
                varLoadCount.Type = eDBType.NUMERIC;
                yield return new FormVariable(varLoadCount, "LoadCount");

                Variable varLoadRow = new Variable(varsPart);
                varLoadRow.Type = eDBType.BOOLEAN;
                yield return new FormVariable(varLoadRow, "LoadRow");
            }

            // The SDT variable is declared only when this grid owns it (an SDT grid with no
            // level). Grids bound to a level reuse the definer node's variable instead.
            if (this.GridDefinesSDT())
            {
                Variable varSdt = new Variable(varsPart);
                SDT sdt = this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
                VariableDefinitionHelper.DefineVariableOnSDT(varSdt, sdt);
                yield return new FormVariable(varSdt, "SDTVariable");
            }

            // ItemSelected is declared only when the layout contains a selection variable.
            if (this.ContainsSelectionVariableInLayout())
            {
                Variable varItemSelected = new Variable(varsPart);
                varItemSelected.Type = eDBType.BOOLEAN;
                yield return new FormVariable(varItemSelected, "ItemSelected");
            }
        }

        #endregion

        #region Grid data

        public bool RequiresPagingVariables()
        {
            // The paging variables (start and count) are needed by the three grid types whose
            // generated Load filters rows against them.
            GridType_Enum gridType = this.GridType;
            if (gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.WithoutBaseTableForEachInfered)
            {
                return true;
            }
            return gridType == GridType_Enum.DataProviderGrid;
        }

        public bool RequiresSearchVariables()
        {
            // Search variables are needed only for fixed-position filters with at least one
            // FilterNode child.
            FiltersNode filterNode = this.GetChildByType<FiltersNode>();
            if (filterNode != null && filterNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
            {
                return !filterNode.GetChildrenByType<FilterNode>().IsEmpty();
            }
            return false;
        }

        public bool RequiresSearchAction()
        {
            // An on-demand filters node needs a search action, whether or not it has children.
            FiltersNode filterNode = this.GetChildByType<FiltersNode>();
            return filterNode != null && filterNode.VisualizationMode == VisualizationModeEnum.OnDemand;
        }

        internal void AppendGridData(StringBuilder sb)
        {
            FiltersNode filterNode = this.GetChildByType<FiltersNode>();
            OrdersNode ordersNode = this.GetChildByType<OrdersNode>();
            // The grid-data block carries the grid control name, the conditions (null unless the
            // grid has a base table) and Lapse as the refresh timeout.
            sb.Append(SDLayoutHelper.BeginGridData(this.GetControlNameFromId("Grid"), this.GenerateGridConditionsPropertyValue(), this.Lapse));
            sb.Append(SDLayoutHelper.BeginGridDataOrders());
            // The orders element is always written, and it stays empty when there is no OrdersNode
            // child.
            if (ordersNode != null)
            {
                foreach (OrderOption orderOption in ordersNode.GecyviLorptions())
                {
                    sb.Append(SDLayoutHelper.BeginGridDataOrder(orderOption.Description));
                    // Each order option lists its attributes with their ascending flag, in the
                    // option's own order.
                    foreach (var (attribute, ascending) in orderOption.Attributes)
                    {
                        sb.Append(SDLayoutHelper.GridDataOrderAttribute(attribute, ascending));
                    }
                    sb.Append(SDLayoutHelper.EndGridDataOrder());
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataOrders());
            sb.Append(SDLayoutHelper.BeginGridDataSearch());
            // Search fields are listed only for fixed-position filters with children, each as the
            // filter's variable paired with the node name.
            if (filterNode != null && !filterNode.Children.IsEmpty() && filterNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
            {
                foreach (FilterNode varNode in filterNode.GetChildrenByType<FilterNode>())
                {
                    sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", varNode.GetVariableNameFromId("FilterVariable")), varNode.Name));
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataSearch());
            sb.Append(SDLayoutHelper.EndGridData());
        }

        #endregion

		#region Protected methods

        /// <summary>
        /// Internals the validate data.
        /// </summary>
        /// <param name="output">The output.</param>
        /// <returns>True when the grid definition is valid</returns>
        protected override bool InternalValidateData(OutputMessages output)
        {
            // Data-provider grids are validated only against the provider's output, so the orders
            // check below is not applied to them.
            if (GridType == GridType_Enum.DataProviderGrid)
            {
                return this.ValidateDataProviderGrid(output);
            }

            //only grids with a base table can contain orders
            if (GridType != GridType_Enum.WithBaseTable && this.HasChildNodeType(typeof(OrdersNode)))
            {
                // The error is tied to this node's position so the designer can point at it, and
                // validation fails.
                output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        private bool ValidateDataProviderGrid(OutputMessages output)
        {
            // Checks every variable that loads from the data provider and reports every mismatch
            // before returning, instead of stopping at the first one.
            bool allSynced = true;
            List<string> validNames = this.GetValidNamesFromDataProvider();
            foreach(IGridVariableNode varNode in GridVariables)
            {
                if (!varNode.LoadFromDataProvider)
                {
                    continue;
                }
                // The name match uses List.Contains and is therefore case-sensitive.
                if (validNames.Contains(varNode.InternalName))
                {
                    continue;
                }
                allSynced = false;
                output.Add(new OutputError(String.Format(Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, this.DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
            }
            // Returns true when no mismatch was found, including when no variable loads from the
            // provider.
            return allSynced;
        }

        private List<string> GetValidNamesFromDataProvider()
        {
            // Collects the names of the leaf items that GetItems returns under the output SDT's
            // root. These are the names a data-provider grid variable may use.
            List<string> result = new List<string>();

            Jalnora.Architecture.Common.Objects.KBModel model = ((BaseGridNode)this).FormDesignerPart.Model;
            Jalnora.Genexus.Common.Objects.DataProvider dataProvider = (Jalnora.Genexus.Common.Objects.DataProvider)((BaseGridNode)this).DataProvider.GetKBObject(model);
            Jalnora.Genexus.Common.Objects.SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
            // Only leaf items are collected, so group items cannot be matched by grid variables.
            foreach (SDTItem item in sdt.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
            {
                result.Add(item.Name);
            }
            return result;
        }

        #endregion

        #region Internals

        /// <summary>
        /// Gets the main SDT object the generation must attach to.
        /// </summary>
        /// <returns>The name of the level to attach to.</returns>
        internal string GetSDTCollection()
        {
            // For example, a main SDT variable named X with LevelGridSDT "Items" gives "&X.Items".
            // With no level the result is just "&X".
            string ret = "&" + this.GetMainSDT();

            if (!String.IsNullOrEmpty(this.LevelGridSDT))
            {
                ret += "." + this.LevelGridSDT;
            }
            return ret;
        }

        /// <summary>
        /// Walks up to the node that defines the SDT. A grid owning its SDT returns its own
        /// variable, and another grid is asked recursively.
        /// </summary>
        internal string GetMainSDT()
        {
            if (this.GridDefinesSDT())
            {
                return this.GridSDTVariableName();
            }

            // SDTHandlingHelper decides which node defines the SDT. Only a BaseGridNode or an
            // AttributesNode result is handled below.
            BaseDesignerNode definerNode = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);

            BaseGridNode baseGridNode = definerNode as BaseGridNode;
            if (baseGridNode != null)
            {
                return baseGridNode.GetMainSDT();
            }
            // An AttributesNode supplies the variable for its SDT level.
            AttributesNode attributesNode = definerNode as AttributesNode;
            if (attributesNode != null)
            {
                return attributesNode.GetLevelSDT();
            }
            // No usable definer was found, so generation stops with an error naming this grid and
            // its SDT element.
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, this.LevelGridSDT)));
        }

        /// <summary>
        /// Determines whether this grid defines its own SDT variable.
        /// </summary>
        /// <returns></returns>
        internal bool GridDefinesSDT()
        {
            // A grid owns its SDT variable only when it is an SDT grid and no level is set. A grid
            // with a level is bound to a level of an SDT held elsewhere.
            if (this.GridType == GridType_Enum.SDTGrid && String.IsNullOrEmpty(this.LevelGridSDT))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the variable name used for the grid.
        /// Variable represents an SDT and is based on the SD Panel's free style grid.
        /// </summary>
        /// <returns>Variable name for the grid</returns>
        internal string GridSDTVariableName()
        {
            // The name comes from the SDTVariable id, whose pattern in the class attributes is
            // "{InternalName}_SDT".
            return (string)GetVariableNameFromId("SDTVariable");
        }


        #endregion
		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20912;
		}
	}
}
