/*
 * Declares the grid node's designer properties and the controls, variables and methods it
 * contributes, then builds its layout and the code of its Load and default-action methods.
 * GridType picks the Load variant. Data-provider and inferred for-each grids get a full loop with
 * a LoadCount counter, a LoadRow flag and paging against the form's start and count variables.
 * SDT, base-table and no-base-table grids get only a user section and a call to the SubLoadRowVars
 * event, which ends every variant. Layouts are XML text, and a summary child is inserted into the
 * grid element after the content layout is parsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Common.Diagnostics;
using LanviRa.Utils;
using System.ComponentModel;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using System.Xml;
using System.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // Each attribute declares a control, variable or method id with a name template built from
    // InternalName; the same ids appear in the GetControlNameFromId, GetVariableNameFromId and
    // GetEventNameFromId calls below and in GetVariables.
    [ControlDef("Grid", ControlType_Enum.HTMLWindow, ControlVisibilityType_Enum.NotSupported, "{InternalName}", false)]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.NotSupported, "DP_SDT_ITEM_{InternalName}", true)]
    [ControlDef("GridFilter", ControlType_Enum.HTMLWindow, ControlVisibilityType_Enum.NotSupported, "GridFilter_{InternalName}", false)]
    [ControlDef("GridSummary", ControlType_Enum.HTMLWindow, ControlVisibilityType_Enum.NotSupported, "GridSummary_{InternalName}", false)]
    [VariableDef("ItemSelected", VariableVisibilityType_Enum.NotSupported, "ItemSelected_{InternalName}", true)]
    [VariableDef("LoadRow", VariableVisibilityType_Enum.NotSupported, "LoadRow_{InternalName}", true)]
    [MethodDef("SubLoadRowVars", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'U_LoadRowVars{InternalName}'", false)]
    [MethodDef("DefaultAction", MethodType_Enum.ObjectDesignerGenerated, MethodVisibilityType_Enum.ObjectDesignerDefined, "'E_GridDefaultAction{InternalName}'", false)]
    [MethodDef("UserDefaultAction", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'U_GridDefaultAction{InternalName}'", false)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.NotSupported, "{InternalName}_SDT", true)]
    [MethodDef("Load", MethodType_Enum.ObjectDesignerGenerated, MethodVisibilityType_Enum.ObjectDesignerDefined, "{InternalName}.Load", false)]
    [VariableDef("LoadCount", VariableVisibilityType_Enum.NotSupported, "LoadCount_{InternalName}", true)]
    public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
    {
        public override string InternalCaption
        {
            get
            {
                if (String.IsNullOrEmpty(InternalName))
                {
                    return base.InternalCaption;
                }
                return InternalName;
            }
        }

        // Offers a single command, a new CommandChangeGridLayout instance on each enumeration.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandChangeGridLayout();
        }

        [NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
        [DefaultValue("<default>")]
        public string Page
        {
            get { return GetPropertyValue<string>("Page"); }
            set { SetPropertyValue("Page", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("")]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }


        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("")]
        public Jalnora.SELDAZO.Common.Code AdvancedConditions
        {
            get { return GetPropertyValue<Jalnora.SELDAZO.Common.Code>("AdvancedConditions"); }
            set { SetPropertyValue("AdvancedConditions", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public ParseAttributesList DefinedBy
        {
            get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
            set { SetPropertyValue("DefinedBy", value); }
        }

        /// <summary>
        /// Utilizado cuando el Grid recibe una Dataprovider
        /// </summary>
        [NodePropertyDefinition]
        [Category("Data Source")]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider 
        {
            // A non-null value makes GridType return DataProviderGrid unless GridSDT is also set.
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        [NodePropertyDefinition]
        [Category("Data Source")]
        [KBObjectReferenceSettings(typeof(Transaction))]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }

        /// <summary>
        /// Contiene el SDT que contiene la collection de items completa de todos los que devuelve el grid
        /// </summary>
        [NodePropertyDefinition]
        [Category("SDT")]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference GridSDT
        {
            // A non-null value makes the grid an SDTGrid whatever DataProvider and the attributes
            // hold.
            get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
            set { SetPropertyValue("GridSDT", value); }
        }

        public SDT BasedOnSdtObject
        {
            // Null when GridSDT is unset or resolves to an object that is not an SDT.
            get { return (GridSDT?.GetKBObject(FormDesignerPart.Model)) as SDT; }
        }

        /// <summary>
        /// Contiene el nombre de la collection de items del SDT que es llenado por el grid
        /// </summary>
        [NodePropertyDefinition]
        [Category("SDT")]
        public string LevelGridSDT
        {
            // An empty level means the grid defines its own SDT variable (see GridDefinesSDT); a
            // non-empty level names a collection reached through the main SDT.
            get { return GetPropertyValue<string>("LevelGridSDT"); }
            set { SetPropertyValue("LevelGridSDT", value); }
        }

        /// <summary>
        /// Ubicación del sumario
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Grid Summary")]
        public SummaryLocation_Enum SummaryLocation
        {
            get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
            set { SetPropertyValue("SummaryLocation", value); }
        }


        // BaseTrn is hidden whenever a data provider is set and otherwise shows only for grids
        // with attributes. SummaryLocation shows only when an AttributesNode child exists, the
        // only case in which the Load code reads it. Every other property is always visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "BaseTrn")
            {
                if (DataProvider != null)
                {
                    return false;
                }
                return !GridAttributes.IsEmpty();
            }

            if (propertyName == "SummaryLocation")
            {
                return GetChildByType<AttributesNode>() != null;
            }

            return true;
        }

        // When the filters are in fixed position and have at least one child, everything is
        // wrapped in a one-column table named after the GridFilter control: the first row holds
        // the filters' layout and the second holds the grid. Otherwise the grid layout is returned
        // unwrapped, so on-demand filters add nothing here.
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {

            FiltersNode filters = GetChildByType<FiltersNode>();
            if (filters != null && !filters.Children.IsEmpty() &&
                filters.VisualizationMode == VisualizationModeEnum.FixedPosition)
            {
                //Construyo un grid que representa una tabla de 2 filas y 1 columna, de forma que al final del template
                // tenga los actions de los filtros de busqueda, y en la otra celda del grid los campos del search, y el grid en si mismo.

                StringBuilder gridlayout = new StringBuilder();
                gridlayout.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter")));
                gridlayout.Append(SDLayoutHelper.BeginTableRow());
                gridlayout.Append(SDLayoutHelper.BeginTableCell());

                gridlayout.Append(filters.GetLayout(s, layoutRoot));

                gridlayout.Append(SDLayoutHelper.EndTableCell());
                gridlayout.Append(SDLayoutHelper.EndTableRow());
                gridlayout.Append(SDLayoutHelper.BeginTableRow());
                gridlayout.Append(SDLayoutHelper.BeginTableCell());
                gridlayout.Append(GetGridLayout(s, layoutRoot));
                gridlayout.Append(SDLayoutHelper.EndTableCell());
                gridlayout.Append(SDLayoutHelper.EndTableRow());
                gridlayout.Append(SDLayoutHelper.EndTable());

                return gridlayout.ToString();
            }

            return GetGridLayout(s, layoutRoot);

        }

        // Builds a high-priority action-bar item whose action takes its control and event names
        // from the filters node's ShowFilters ids and its image from the panel settings. It
        // expects a FiltersNode child to exist.
        internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
        {
            SDPanelDesignerSettings settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            string actionBarItem = SDLayoutHelper.BeginActionBarItem(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.ToolbarActionPriority.High);

            actionBarItem += SDLayoutHelper.Action(((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)filtersNode).GetControlNameFromId("ShowFilters"), ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)filtersNode).GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage, (object)null, ImagePositionEnum.AboveText, (object)null);
            return actionBarItem + SDLayoutHelper.EndActionBarItem();
        }

        // Without a summary child the content layout is returned as produced, without parsing.
        // Otherwise the content must be a well-formed XML document containing a grid element, and
        // the summary markup is appended after the children of the first grid element found
        // anywhere in it.
        private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            AttributesNode summaryNode = GetChildByType<AttributesNode>();

            string gridLayout = GetGridContentLayout(s, layoutRoot);

            if (summaryNode == null)
            {
                return gridLayout;
            }

            XmlDocument doc = new XmlDocument();
            doc.InnerXml = gridLayout;

            XmlNode gridNode = doc.SelectSingleNode("//grid");
            string summaryLayout = summaryNode.GetLayout(s, layoutRoot);
            gridNode.InnerXml = gridNode.InnerXml + summaryLayout;

            return doc.InnerXml;

        }

        #region IMethodsGenerator Members

        // Returns an empty body; the subroutine is user-defined, and the Load code only calls it.
        [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            return string.Empty;
        }

        // Returns null only for a GridType value not listed here.
        [BaseDesignerNodeMethodImplementer("Load")]
        public string GenerateLoadMethod()
        {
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
            }
            return null;
        }

        // LoadCount counts the items taken so far. LoadRow is set to True for each item, and code
        // run before the check, including the user subroutine, can set it to False to skip that
        // item. The form's start and count variables choose the page.
        private string GenerateLoadMethodDataProviderGrid()
        {
            SDForm form = this.FormDesignerPart.RootElement as SDForm;
            DataProvider dp = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
            // Throws when the reference does not resolve to a DataProvider object.
            if (dp == null)
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDDataProviderMustBeSpecified);
            StringBuilder sb = new StringBuilder();

            // Limpiar el contador
            sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

            AttributesNode summaryNode = GetChildByType<AttributesNode>();
            // A top summary is written only on the first page (start = 0) and counts as one loaded
            // item, so it takes a slot of the page. Example without paging parameters: start 0 and
            // count 5 load the summary plus the data items counted 2 to 5, which is four items.
            if (summaryNode != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                sb.AppendLine(string.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }

            // Each item of the provider's output is bound to the DataProviderSdtItem variable, and
            // the argument list comes from GenerateParameterOrdering in the order of the
            // provider's signature.
            sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"), dp.Name, GenerateParameterOrdering(dp)));

            sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
            sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

            // Obtención de variables para el grid
            this.AppendInitializeInGridItemsCode(sb);

            this.AppendSpecificLoadCode(sb);
            UserMethodGeneratorHelper umgh = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(umgh.GetUserSectionStart());
            sb.AppendLine(umgh.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

            // Without paging parameters the provider returns every item, so the page is cut here.
            // An item is loaded when LoadCount falls in (start, start + count], or always when
            // count is 0, and a skipped item is uncounted so it takes no slot. Example: start 10
            // and count 5 load the items counted 11 to 15. With paging parameters the provider
            // already returns one page, so every item is loaded and LoadRow is not checked.
            if (!Jalnora.SELDAZO.ObjectDesigner.ParametersHelper.ContainsPagingParameters(dp))
            {
                sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
                sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
                sb.AppendLine("Else");
                sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }
            else
            {
                sb.AppendLine("Load");
            }

            sb.AppendLine("EndFor");

            if (summaryNode != null)
            {
                // A bottom summary is loaded only when the loop ends short of the page end, that
                // is on the last page. Example without paging parameters: start 10, count 5 and 13
                // items leave LoadCount at 13, which is below 15, so the summary is added. With
                // paging parameters LoadCount counts only this page's items and is compared with
                // count alone.
                if (this.SummaryLocation == SummaryLocation_Enum.Bottom)
                {
                    if (!Jalnora.SELDAZO.ObjectDesigner.ParametersHelper.ContainsPagingParameters(dp))
                        sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));
                    else
                        sb.AppendLine(string.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count")));
                    sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                    sb.AppendLine("Load");
                    sb.AppendLine("EndIf");
                }
            }

            return sb.ToString();

        }

        // GridType is read once, because each read recomputes it, and the same value is passed to
        // the initialization code of every grid variable.
        private void AppendInitializeInGridItemsCode(StringBuilder sb)
        {
            GridType_Enum gridType = this.GridType;

            foreach (IGridVariableNode varNode in this.GridVariables)
            {
                sb.Append(varNode.InitializeGridVariable(gridType, this));
            }
        }

        // Builds the arguments for the provider's first signature in signature order, skipping
        // ReturnValue. The names orderby, count and skip match case-insensitively and map to the
        // form's OrderBy, count and start variables. Any other parameter must match a filter's
        // InternalName through ParametersHelper.CandidateParameterName, or an exception names it.
        // Example: parameters Skip and Count give the start and count variables, each prefixed
        // with &, joined by a comma. Without a signature the result is empty.
        private string GenerateParameterOrdering(DataProvider dataprovider)
        {
            SDForm form = (SDForm)this.FormDesignerPart.RootElement;
            Signature signature = dataprovider.GetSignatures().FirstOrDefault();
            if (signature != null)
            {
                // ParametersCount - 1 leaves one slot for each parameter except ReturnValue.
                string[] parameterList = new string[signature.ParametersCount - 1];
                int paramCount = 0;
                foreach (Parameter parameter in signature.Parameters.Where(p => p.Name != "ReturnValue"))
                {
                    // Parameters with no Object are skipped and use no slot.
                    if (parameter.Object != null)
                    {
                        String candidateParameterName = parameter.Name.ToLowerInvariant();
                        if (candidateParameterName == "orderby")
                        {
                            parameterList[paramCount] = "&" + ((SDForm)this.FormDesignerPart.RootElement).GetVariableNameFromId("OrderBy");
                        }
                        else if (candidateParameterName == "count")
                        {
                            parameterList[paramCount] = "&" + form.GetVariableNameFromId("count");
                        }
                        else if (candidateParameterName == "skip")
                        {
                            parameterList[paramCount] = "&" + form.GetVariableNameFromId("start");
                        }
                        else
                        {
                            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
                            if (filtersNode != null)
                            {
                                Boolean found = false;
                                string candidatedParameterName = ParametersHelper.CandidateParameterName(parameter);
                                foreach (var filter in filtersNode.GetChildrenByType<FilterNode>())
                                {
                                    // Me fijo que en el nombre del parámetro haya aparecido el de alguna de las variables de búsqueda
                                    if (filter.InternalName == candidatedParameterName)
                                    {
                                        found = true;
                                        parameterList[paramCount] = "&" + filter.GetVariableNameForLoadEvent();
                                        break;
                                    }
                                }
                                if (!found)
                                    // Si no encontre ningún parámetro de búsqueda con ese nombre, es porque lo declararon con un nombre equivalente
                                    throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.ParameterValueNotFoundForParameter, parameter.Name));
                            }
                        }
                        paramCount++;
                    }
                }
                return string.Join(",", parameterList);

            }
            return string.Empty;
        }

        // An SDT grid gets no loop; its body is the type-specific code from AppendSpecificLoadCode
        // followed by the user section and the SubLoadRowVars call.
        private string GenerateLoadMethodSDTGrid()
        {
            StringBuilder sb = new StringBuilder();

            this.AppendSpecificLoadCode(sb);

            UserMethodGeneratorHelper umgh = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(umgh.GetUserSectionStart());
            sb.AppendLine(umgh.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

            return sb.ToString();
        }

        // Writes only a comment block of usage tips for the search, paging and order variables,
        // then the user section and the subroutine call; no loading code is generated.
        private string GenerateLoadMethodNoBaseTable()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("/* Usage tips:");
            sb.AppendLine("&SearchText: Contains the text placed in the search field");
            sb.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all" +
                " fields are used");
            sb.AppendLine("&start: Contains the index of the first record that should be loaded");
            sb.AppendLine("&count: Contains the amount of records that should be loaded");
            sb.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
            sb.AppendLine("*/");
            UserMethodGeneratorHelper umgh = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(umgh.GetUserSectionStart());
            sb.AppendLine(umgh.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
            return sb.ToString();
        }

        // Yields lazily, first the filter conditions and then the Conditions and
        // AdvancedConditions texts split on ';'. Filter conditions come as they are, empty ones
        // included, and a split keeps empty pieces: "A > 1;B < 2;" yields "A > 1", "B < 2" and an
        // empty string.
        private IEnumerable<string> GetGridConditions()
        {
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
            if (filtersNode != null && !filtersNode.Children.IsEmpty())
            {
                foreach (string condition in filtersNode.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
                {
                    yield return condition;
                }
            }
            if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
            {
                foreach (string s in Conditions.Data.Split(new char[] { ';' }))
                {
                    yield return s;
                }
            }
            if (AdvancedConditions != null && !string.IsNullOrEmpty(AdvancedConditions.StrCode))
            {
                foreach (string s in AdvancedConditions.StrCode.Split(new char[] { ';' }))
                {
                    yield return s;
                }
            }
        }

        // Writes a For each over BaseTrn when it is set, with one where clause per condition from
        // GetGridConditions and an optional defined by clause. The counter, LoadRow and summary
        // logic match the data-provider loop without paging parameters.
        private string GenerateLoadMethodInferredForeach()
        {
            SDForm form = this.FormDesignerPart.RootElement as SDForm;
            AttributesNode summaryNode = this.GetChildByType<AttributesNode>();
            StringBuilder sb = new StringBuilder();

            // Limpiar el contador
            sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

            if (summaryNode != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                sb.AppendLine(string.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }

            if (BaseTrn != null)
            {
                // The \r\n prefix puts a blank line before the loop.
                sb.AppendLine(string.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)));
            }
            else
            {
                sb.AppendLine("\r\nFor each");
            }

            foreach (string condition in GetGridConditions())
            {
                sb.AppendLine(string.Format("where {0}", condition));

            }

            // The defined by clause ends its own line, so the following LoadCount line starts on a
            // new line.
            if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
            {
                sb.AppendLine(string.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));
            }

            sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
            sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

            this.AppendInitializeInGridItemsCode(sb);

            this.AppendSpecificLoadCode(sb);

            UserMethodGeneratorHelper umgh = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(umgh.GetUserSectionStart());
            sb.AppendLine(umgh.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

            sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
            sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
            sb.AppendLine("Load");
            sb.AppendLine("Else");
            // Unlike the data-provider loop, an item counted past start + count exits the For
            // each, so no rows after the page are read. Example: start 0 and count 10 exit on the
            // item counted 11. Items before start are not loaded but stay counted.
            sb.AppendLine(string.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("Else");
            sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");

            if (summaryNode != null)
            {
                if (this.SummaryLocation == SummaryLocation_Enum.Bottom)
                {
                    sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));
                    sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                    sb.AppendLine("Load");
                    sb.AppendLine("EndIf");
                }
            }
            return sb.ToString();
        }

        // A base-table grid gets no loop here; only the type-specific code, the user section and
        // the SubLoadRowVars call are written.
        private string GenerateLoadMethodWithBaseTable()
        {
            StringBuilder sb = new StringBuilder();
            this.AppendSpecificLoadCode(sb);
            UserMethodGeneratorHelper umgh = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(umgh.GetUserSectionStart());
            sb.AppendLine(umgh.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
            return sb.ToString();
        }

        #endregion

        #region IMethodsGenerator Members


        public bool ShouldGenerateDefaultAction()
        {
            return true;
        }


        [BaseDesignerNodeMethodImplementer("UserDefaultAction")]
        public string GenerateDefaultActionUserMethod()
        {
            return string.Empty;
        }

        // Writes the DefaultAction user section followed by a call to the UserDefaultAction event.
        // Because ShouldGenerateDefaultAction returns true, the null branch is not taken in this
        // class.
        [BaseDesignerNodeMethodImplementer("DefaultAction")]
        public string GenerateDefaultActionMethod()
        {
            if (this.ShouldGenerateDefaultAction())
            {
                StringBuilder sb = new StringBuilder();
                UserMethodGeneratorHelper umgh = new UserMethodGeneratorHelper("DefaultAction");
                sb.AppendLine(umgh.GetUserSectionStart());
                sb.AppendLine(umgh.GetUserSectionEnd());
                sb.AppendLine("Do " + GetEventNameFromId("UserDefaultAction"));
                return sb.ToString();

            }
            return null;
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion
    }
}
