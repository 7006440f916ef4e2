/*
 * Defines an abstract designer node for a list grid on a panel. From its properties the node
 * generates the grid's layout XML, the body of its Load event, the form variables that event
 * needs, and validation messages. The GridType property looks at GridSDT, DataProvider,
 * GridAttributes and GridVariables to pick one of five grid kinds. That kind then decides which
 * Load generator runs, which variables GetVariables yields, whether conditions go into the grid
 * data block, and which checks InternalValidateData applies. Child FiltersNode, OrdersNode and
 * AttributesNode nodes are looked up by type on each call and add filter conditions, orders,
 * search fields and summary rows. Every property here is read from and written to the node's
 * property bag, so the results follow the current property values.
 */
using System;
using System.Collections.Generic;
using Artech.Genexus.Common.Objects;
using System.Linq;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Collections;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.UI.Framework;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Common.Helpers;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Diagnostics;
using Attr = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
   // The ControlDef, MethodDef and VariableDef attributes declare the ids that the code below
   // resolves through GetControlNameFromId, GetEventNameFromId and GetVariableNameFromId, such as
   // "Grid", "GridSummary", "LoadCount", "LoadRow" and "SubLoadRowVars". Each InternalName
   // template embeds {InternalName}, so the generated names carry this node's name.
   [ControlDef("Grid", ControlType_Enum.Container, ControlVisibilityType_Enum.Immutable, InternalName = "{InternalName}")]
   [ControlDef("GridFilter", ControlType_Enum.Container, ControlVisibilityType_Enum.Immutable, InternalName = "GridFilter_{InternalName}")]
   [MethodDef("Load", MethodType_Enum.Custom, MethodVisibilityType_Enum.Immutable, InternalName = "{InternalName}.Load")]
   [MethodDef("UserDefaultAction", MethodType_Enum.User, MethodVisibilityType_Enum.HideInUserCode, InternalName = "'U_GridDefaultAction{InternalName}'")]
   [MethodDef("SubLoadRowVars", MethodType_Enum.User, MethodVisibilityType_Enum.HideInUserCode, InternalName = "'U_LoadRowVars{InternalName}'")]
   [ControlDef("GridSummary", ControlType_Enum.Container, ControlVisibilityType_Enum.Immutable, InternalName = "GridSummary_{InternalName}")]
   [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Immutable, InternalName = "DP_SDT_ITEM_{InternalName}", InternalDescription = true)]
   [VariableDef("LoadCount", VariableVisibilityType_Enum.Immutable, InternalName = "LoadCount_{InternalName}", InternalDescription = true)]
   [MethodDef("DefaultAction", MethodType_Enum.Custom, MethodVisibilityType_Enum.Immutable, InternalName = "'E_GridDefaultAction{InternalName}'")]
   [VariableDef("SDTVariable", VariableVisibilityType_Enum.Immutable, InternalName = "{InternalName}_SDT", InternalDescription = true)]
   [VariableDef("LoadRow", VariableVisibilityType_Enum.Immutable, InternalName = "LoadRow_{InternalName}", InternalDescription = true)]
   [VariableDef("ItemSelected", VariableVisibilityType_Enum.Immutable, InternalName = "ItemSelected_{InternalName}", InternalDescription = true)]
   public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
   {
      // Top makes the DataProvider and inferred For each Load generators load a GridSummary item
      // before the data rows, but only on the first page, when start is 0. Bottom makes them load
      // one after the loop when the page was not filled. Neither generator adds a summary row for
      // Embedded.
      public enum SummaryLocation_Enum
      {
         Top,
         Bottom,
         Embedded
      }

      // Falls back to the base caption while InternalName is null or empty, and otherwise shows
      // the node's own name.
      public override string InternalCaption
      {
         get
         {
            if (string.IsNullOrEmpty(InternalName))
               return base.InternalCaption;
            else
               return InternalName;
         }
      }

      // Yields a single command, created anew on each enumeration.
      public System.Collections.Generic.IEnumerable<IBaseDesignerNodeCommand> GetCommands()
      {
         yield return new CommandChangeGridLayout();
      }

      // Each node property stores its value in the property bag under a key string equal to the
      // property name. The names checked by string elsewhere, such as "BaseTrn" in
      // IsVisibleProperty, only match while the key and the property name stay the same.
      [NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
      [DefaultValue("<default>")]
      public string Page
      {
         set { SetPropertyValue("Page", value); }
         get { return GetPropertyValue<string>("Page"); }
      }

      // Feeds two consumers. GetGridConditions splits this text on ';' into where clauses for the
      // inferred For each. GenerateGridConditionsPropertyValue appends it unsplit to the grid data
      // conditions.
      [NodePropertyDefinition]
      [BaseDesignerNodeVisibleResolver("")]
      [DefaultValue("")]
      public ConditionType Conditions
      {
         get { return GetPropertyValue<ConditionType>("Conditions"); }
         set { SetPropertyValue("Conditions", value); }
      }

      // Its StrCode text is also split on ';', but it is only used by the inferred For each Load
      // generator, through GetGridConditions.
      [NodePropertyDefinition]
      [BaseDesignerNodeVisibleResolver("")]
      [DefaultValue("")]
      public Code AdvancedConditions
      {
         get { return GetPropertyValue<Code>("AdvancedConditions"); }
         set { SetPropertyValue("AdvancedConditions", value); }
      }

      // When it has text, it becomes a "defined by" clause of the inferred For each.
      [NodePropertyDefinition]
      [BaseDesignerNodeVisibleResolver("")]
      public ParseAttributesList DefinedBy
      {
         get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
         set { SetPropertyValue("DefinedBy", value); }
      }

      [NodePropertyDefinition]
      [DefaultValue("100%")]
      public string ScrollHeight
      {
         set { SetPropertyValue("ScrollHeight", value); }
         get { return GetPropertyValue<string>("ScrollHeight"); }
      }

      // When set and GridSDT is not, GridType becomes DataProviderGrid. That choice then selects
      // GenerateLoadMethodDataProviderGrid, the extra variables in GetVariables and
      // ValidateDataProviderGrid.
      [NodePropertyDefinition]
      [Category("Data Source")]
      [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
      public KBObjectReference DataProvider
      {
         get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
         set { SetPropertyValue("DataProvider", value); }
      }

      // Names the transaction after "For each" in GenerateLoadMethodInferredForeach. Whether the
      // designer shows it depends on IsVisibleProperty.
      [NodePropertyDefinition]
      [Category("Data Source")]
      [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
      [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Transaction))]
      public KBObjectReference BaseTrn
      {
         get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
         set { SetPropertyValue("BaseTrn", value); }
      }

      // Has the highest precedence in GridType: any non-null reference makes the grid an SDTGrid,
      // even when DataProvider is also set.
      [NodePropertyDefinition]
      [Category("SDT")]
      [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
      public KBObjectReference GridSDT
      {
         get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
         set { SetPropertyValue("GridSDT", value); }
      }

      public SDT BasedOnSdtObject
      {
         // Evaluates to null when GridSDT is null, or when the referenced object is not an SDT.
         get { return (GridSDT?.GetKBObject((FormDesignerPart.Model)) as SDT); }
      }

      // An empty value means the grid owns a variable of the whole SDT (see GridDefinesSDT). A
      // non-empty value is a member path appended to the main SDT variable in GetSDTCollection.
      [NodePropertyDefinition]
      [Category("SDT")]
      public string LevelGridSDT
      {
         get { return GetPropertyValue<string>("LevelGridSDT"); }
         set { SetPropertyValue("LevelGridSDT", value); }
      }

      // Visible only while the grid has an AttributesNode child, because both Load generators that
      // add summary rows also require that child.
      [NodePropertyDefinition]
      [Category("Grid Summary")]
      [BaseDesignerNodeVisibleResolver("OnParentChange")]
      public SummaryLocation_Enum SummaryLocation
      {
         get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
         set { SetPropertyValue("SummaryLocation", value); }
      }

      // Passed unchanged to SDLayoutHelper.BeginGridData in AppendGridData.
      [NodePropertyDefinition]
      [Category("Refresh timeout")]
      public int Lapse
      {
         get { return GetPropertyValue<int>("Lapse"); }
         set { SetPropertyValue("Lapse", value); }
      }

      // BaseTrn is shown only when no DataProvider is set and GridAttributes has entries.
      // SummaryLocation is shown only when an AttributesNode child exists. Every other property is
      // always visible.
      public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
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

      // When filters are shown in FixedPosition mode and the FiltersNode has children, the filter
      // layout and the grid layout are nested as two rows of a table named after the "GridFilter"
      // control id. In any other case only the grid layout is returned, without a wrapping table.
      public string GetLayout(LayoutSize s, XmlNode layoutRoot)
      {
         FiltersNode filtersNode = GetChildByType<FiltersNode>();
         if (filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition && !filtersNode.Children.IsEmpty())
         {
            StringBuilder sb = new StringBuilder();
            sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter")));
            sb.Append(SDLayoutHelper.BeginTableRow());
            sb.Append(SDLayoutHelper.BeginTableCell());
            sb.Append(filtersNode.GetLayout(s, layoutRoot));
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

         return GetGridLayout(s, layoutRoot);
      }

      /// <summary>
      /// Genera el layout del boton de búsqueda que debe llevar el filtro implícito.
      /// Todo lo que contiene la búsqueda debe generarse en este método.
      /// </summary>
      internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
      {
         SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
         // The result of GetChildByType is dereferenced without a check, so callers must only use
         // this method when the grid has a FiltersNode child.
         FiltersNode FilterNode = GetChildByType<FiltersNode>();
         string ActionLayout = SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High);
         // Builds one high-priority action bar item whose control and event names come from the
         // filters node's "ShowFilters" id, with the image taken from the designer settings.
         ActionLayout += SDLayoutHelper.Action(FilterNode.GetControlNameFromId("ShowFilters"), FilterNode.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage);
         ActionLayout += SDLayoutHelper.EndActionBarItem();
         return ActionLayout;
      }

      // Parses the content layout as XML and appends the AttributesNode layout inside the first
      // grid element that the XPath "//grid" finds. The content must therefore be well-formed XML
      // containing a grid element whenever an AttributesNode child exists. Without that child the
      // content string is returned untouched.
      private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
      {
         string xmlLayout = GetGridContentLayout(s, layoutRoot);

         if (this.GetChildByType<AttributesNode>() != null)
         {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.InnerXml = xmlLayout;
            XmlNode column = xmlDoc.SelectSingleNode("//grid");
            string attributeLayout = GetChildByType<AttributesNode>().GetLayout(s, layoutRoot);
            column.InnerXml = column.InnerXml + attributeLayout;
            return xmlDoc.InnerXml;
         }

         return xmlLayout;
      }

      // The SubLoadRowVars subroutine is generated with an empty body. Each Load generator still
      // calls it with Do after its user section.
      [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
      public string GenerateLoadRowVarsSubroutine()
      {
         return string.Empty;
      }

      // Dispatches on GridType, which is recomputed here. Any kind without a case, if one is
      // added, gets null instead of a Load body.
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
            default:
               return null;
         }
      }

      // Emits a For loop over the data provider's Udp call. LoadCount numbers the items that are
      // kept, LoadRow lets user code drop an item, and the form's start and count variables select
      // the page. This method is only reached when GridType is DataProviderGrid, so the
      // DataProvider reference is not null here.
      private string GenerateLoadMethodDataProviderGrid()
      {
         AttributesNode attrs = GetChildByType<AttributesNode>();
         SDForm sdForm = FormDesignerPart.RootElement as SDForm;
         DataProvider dataProvider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;

         // Throws when the reference does not resolve to a DataProvider object in the model, so no
         // Load body is produced.
         if (dataProvider == null)
            throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);

         StringBuilder sb = new StringBuilder();
         sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} = 0");
         // A top summary row takes a LoadCount slot. Example: start = 0 and count = 10. After the
         // summary LoadCount is 1, so data items one to nine reach 2..10 and are loaded, and the
         // tenth item reaches 11 and falls outside the window.
         if (attrs != null && this.SummaryLocation == SummaryLocation_Enum.Top)
         {
            sb.AppendLine($"If &{sdForm.GetVariableNameFromId("start")} = 0");
            sb.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
            sb.AppendLine("Load");
            sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");
            sb.AppendLine($"EndIf");
         }
         sb.AppendLine($"For &{GetVariableNameFromId("DataProviderSdtItem")} in {dataProvider.Name}.Udp({GenerateParameterOrdering(dataProvider)})");
         sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");
         sb.AppendLine($"&{GetVariableNameFromId("LoadRow")} = True");
         // Row variables are initialized before the specific code, the user section and
         // SubLoadRowVars. That later code therefore sees the item's values, and can set LoadRow
         // to False before it is tested below.
         AppendInitializeInGridItemsCode(sb);
         this.AppendSpecificLoadCode(sb);
         // Start and end markers are emitted with nothing between them, which leaves an empty user
         // section in the generated code.
         UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
         sb.AppendLine(userMethodHelper.GetUserSectionStart());
         sb.AppendLine(userMethodHelper.GetUserSectionEnd());
         sb.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");
         // When the data provider takes paging parameters itself, it already returns only the
         // requested page, so every item it yields that LoadRow keeps is loaded without the
         // LoadCount window.
         if (!ParametersHelper.ContainsPagingParameters(dataProvider))
         {
            sb.AppendLine($"If &{GetVariableNameFromId("LoadRow")} = True");
            // Keeps item n when start < n <= start + count, or when count is 0. Example: start =
            // 10 and count = 5 keep the items numbered 11 through 15; with count = 0 every kept
            // item is loaded.
            sb.AppendLine($"If (&{GetVariableNameFromId("LoadCount")} > &{sdForm.GetVariableNameFromId("start")} and &{GetVariableNameFromId("LoadCount")} <= &{sdForm.GetVariableNameFromId("start") } + &{sdForm.GetVariableNameFromId("count")}) or &{sdForm.GetVariableNameFromId("count")} = 0");
            sb.AppendLine("Load");
            sb.AppendLine("EndIf");
            sb.AppendLine("Else");
            // A row rejected through LoadRow gives its number back, so later rows move up and the
            // page window still counts only loaded rows.
            sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} -= 1");
            sb.AppendLine("EndIf");
         }
         else
         {
            sb.AppendLine($"If &{GetVariableNameFromId("LoadRow")} = True");
            sb.AppendLine("Load");
            sb.AppendLine("EndIf");
         }
         sb.AppendLine("EndFor");
         if (attrs != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
         {
            // The bottom summary is added only when fewer rows than expected were counted, which
            // signals that the source ran out before the page was full. Without paging parameters
            // LoadCount counts from the first item, so it is compared with start + count, as in the
            // inferred For each variant; with paging parameters it is compared with count alone.
            sb.AppendLine($"If &{GetVariableNameFromId("LoadCount")} < &{sdForm.GetVariableNameFromId("count")}" + (ParametersHelper.ContainsPagingParameters(dataProvider) ? string.Empty : $" + &{sdForm.GetVariableNameFromId("start")}"));
            sb.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
            sb.AppendLine("Load");
            sb.AppendLine($"EndIf");
         }
         return sb.ToString();
      }

      // Appends each grid variable's own initialization code in GridVariables order. The grid kind
      // is read once and passed to every variable node.
      private void AppendInitializeInGridItemsCode(StringBuilder sb)
      {
         GridType_Enum gridType = this.GridType;
         foreach (IGridVariableNode varNode in this.GridVariables)
         {
            sb.Append(varNode.InitializeGridVariable(gridType, this));
         }
      }

      /// <summary>
      /// Genera un string con los parametros en el orden necesario para el método Udp()
      /// </summary>
      private string GenerateParameterOrdering(DataProvider dataprovider)
      {
         SDForm sdForm = (SDForm)this.FormDesignerPart.RootElement;
         Signature signature = dataprovider.GetSignatures().FirstOrDefault();

         if (signature != null)
         {
            // The array has one slot fewer than the parameter count, matching the ReturnValue
            // parameter that the Where below leaves out.
            string[] outputArray = new string[signature.ParametersCount - 1];

            int i = 0;
            //Los parámetros de paginación ya están declarados en la variables del form,
            foreach (Parameter p in signature.Parameters.Where(p => p.Name != "ReturnValue"))
            {
               // A parameter whose Object is null neither fills a slot nor advances i.
               if (p.Object != null)
               {
                  switch (p.Name.ToLowerInvariant())
                  {
                     case "orderby":
                        outputArray[i] = "&" + (this.FormDesignerPart.RootElement as SDForm).GetVariableNameFromId("OrderBy");
                        break;
                     case "count":
                        outputArray[i] = "&" + sdForm.GetVariableNameFromId("count");
                        break;
                     case "skip":
                        outputArray[i] = "&" + sdForm.GetVariableNameFromId("start");
                        break;
                     default:
                        {
                           // Without a FiltersNode child the slot stays null, and String.Join
                           // writes it as an empty argument. With filters, an unmatched parameter
                           // throws.
                           FiltersNode filtersChild = GetChildByType<FiltersNode>();
                           if (filtersChild != null)
                           {
                              bool found = false;
                              string searchParameter = ParametersHelper.CandidateParameterName(p);

                              foreach (FilterNode filterNode in filtersChild.GetChildrenByType<FilterNode>())
                              {
                                 if (filterNode.InternalName.Equals(searchParameter, StringComparison.InvariantCultureIgnoreCase))
                                 {
                                    found = true;
                                    outputArray[i] = "&" + filterNode.GetVariableNameForLoadEvent();
                                    break;
                                 }

                                 if (filterNode.InternalName.Equals(p.Name, StringComparison.InvariantCultureIgnoreCase))
                                 {
                                    found = true;
                                    outputArray[i] = "&" + filterNode.GetVariableNameForLoadEvent();
                                    break;
                                 }
                              }

                              if (!found)
                                 throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, p.Name));
                           }
                           break;
                        }
                  }
                  i++;
               }
            }

            return String.Join(",", outputArray);
         }

         // With no signature, the Udp call is emitted with an empty argument list.
         return string.Empty;
      }

      // An SDT grid gets no loop here: only the specific load code, an empty user section and the
      // call to SubLoadRowVars.
      private string GenerateLoadMethodSDTGrid()
      {
         StringBuilder sb = new StringBuilder();
         this.AppendSpecificLoadCode(sb);
         UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
         sb.AppendLine(userMethodHelper.GetUserSectionStart());
         sb.AppendLine(userMethodHelper.GetUserSectionEnd());
         sb.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");

         return sb.ToString();
      }

      // Writes a usage-tip comment into the generated event that describes the search and paging
      // variables. Loading is left entirely to the user section that follows.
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

         UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
         sb.AppendLine(userMethodHelper.GetUserSectionStart());
         sb.AppendLine(userMethodHelper.GetUserSectionEnd());
         sb.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");
         return sb.ToString();
      }

      // A lazy iterator, so the filters and properties are read again on every enumeration. Filter
      // conditions come first, then the Conditions pieces, then the AdvancedConditions pieces, and
      // that order is the order of the where clauses.
      private IEnumerable<string> GetGridConditions()
      {
         FiltersNode filtersNode = GetChildByType<FiltersNode>();
         if (filtersNode != null && !filtersNode.Children.IsEmpty())
         {
            foreach (FilterNode f in filtersNode.GetChildrenByType<FilterNode>())
            {
               // Empty filter conditions are skipped, as in GenerateGridConditionsPropertyValue.
               if (string.IsNullOrWhiteSpace(f.Condition.Data))
                  continue;
               yield return f.Condition.Data;
            }
         }

         if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
         {
            // Conditions are split on ';' and each piece becomes its own where clause. Empty
            // pieces, such as the one after a trailing ';', are skipped.
            string[] conditions = this.Conditions.Data.Split(';');
            foreach (string condition in conditions)
            {
               if (string.IsNullOrWhiteSpace(condition))
                  continue;
               yield return condition;
            }
         }

         // AdvancedConditions is read through StrCode rather than Data, and each piece after the
         // ';' split is yielded without a blank check.
         if (this.AdvancedConditions != null && !string.IsNullOrEmpty(this.AdvancedConditions.StrCode))
         {
            string[] conditions = this.AdvancedConditions.StrCode.Split(';');
            foreach (string condition in conditions)
            {
               yield return condition;
            }
         }
      }

      // Builds a For each that counts and windows rows like the data provider variant. It also
      // exits the loop once the page is full. Example: with start = 20 and count = 10, rows 1 to
      // 20 are skipped, rows 21 to 30 are loaded, and row 31 (LoadCount 31 > 30) hits Exit, so the
      // remaining rows are not read.
      private string GenerateLoadMethodInferredForeach()
      {
         SDForm sdForm = this.FormDesignerPart.RootElement as SDForm;
         AttributesNode attrs = GetChildByType<AttributesNode>();
         StringBuilder sb = new StringBuilder();
         sb.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} = 0");

         if (attrs != null && this.SummaryLocation == SummaryLocation_Enum.Top)
         {
            sb.AppendLine($"If &{sdForm.GetVariableNameFromId("start")} = 0");
            sb.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
            sb.AppendLine("Load");
            sb.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} += 1");
            sb.AppendLine("EndIf");
         }

         // With BaseTrn set, the For each names that transaction. Otherwise it names nothing and
         // its base is left to be inferred from the attributes used in its body and clauses.
         if (this.BaseTrn != null)
            sb.AppendLine($"\r\nFor each {this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)}");
         else
            sb.AppendLine("\r\nFor each");

         // Each condition becomes its own where line, in the order GetGridConditions yields them.
         foreach (string condition in GetGridConditions())
         {
            sb.AppendLine($"where {condition}");
         }

         if (this.DefinedBy != null && !string.IsNullOrEmpty(this.DefinedBy.Data))
         {
            sb.AppendLine($"\r\n\t\tdefined by {this.DefinedBy.Data}");
         }

         // Counting happens inside the loop, after the where and defined by clauses, so only rows
         // the For each returns get numbered.
         sb.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} += 1");
         sb.AppendLine($"&{this.GetVariableNameFromId("LoadRow")} = True");
         AppendInitializeInGridItemsCode(sb);
         this.AppendSpecificLoadCode(sb);

         UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
         sb.AppendLine(userMethodHelper.GetUserSectionStart());
         sb.AppendLine(userMethodHelper.GetUserSectionEnd());
         sb.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");
         sb.AppendLine($"If &{GetVariableNameFromId("LoadRow")} = True");
         sb.AppendLine($"If (&{GetVariableNameFromId("LoadCount")} > &{sdForm.GetVariableNameFromId("start")} and &{GetVariableNameFromId("LoadCount")} <= &{sdForm.GetVariableNameFromId("start")} + &{sdForm.GetVariableNameFromId("count")}) or &{sdForm.GetVariableNameFromId("count")} = 0");
         sb.AppendLine("Load");
         sb.AppendLine("Else");
         // Reached only when count is not 0, because a zero count takes the Load branch above. The
         // Exit therefore never cuts off an unlimited load.
         sb.AppendLine($"If  &{this.GetVariableNameFromId("LoadCount")} > &{sdForm.GetVariableNameFromId("start")} + &{sdForm.GetVariableNameFromId("count")}");
         sb.AppendLine("Exit");
         sb.AppendLine("EndIf");
         sb.AppendLine("EndIf");
         sb.AppendLine("Else");
         sb.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} -= 1");
         sb.AppendLine("EndIf");
         sb.AppendLine("EndFor");

         // Example: start = 0, count = 10 and only 7 matching rows leave LoadCount at 7, which is
         // below 10, so the bottom summary is added. On a full page the exiting row has already
         // pushed LoadCount past start + count, and no summary is added.
         if (attrs != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
         {
            sb.AppendLine($"If &{this.GetVariableNameFromId("LoadCount")} < &{sdForm.GetVariableNameFromId("count")} + &{sdForm.GetVariableNameFromId("start")}");
            sb.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
            sb.AppendLine("Load");
            sb.AppendLine("EndIf");
         }

         return sb.ToString();
      }

      // A grid with a base table gets no For each here. Its rows come from the grid data block
      // that AppendGridData writes, with conditions and orders, and the Load body only adds the
      // specific code and the user section.
      private string GenerateLoadMethodWithBaseTable()
      {
         StringBuilder sb = new StringBuilder();
         this.AppendSpecificLoadCode(sb);
         UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");

         sb.AppendLine(userMethodHelper.GetUserSectionStart());
         sb.AppendLine(userMethodHelper.GetUserSectionEnd());
         sb.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");

         return sb.ToString();
      }

      // As written it always returns true, so GenerateDefaultActionMethod always produces a body
      // for this class.
      public bool ShouldGenerateDefaultAction()
      {
         return true;
      }

      // The UserDefaultAction subroutine is generated with an empty body and is called from the
      // DefaultAction method.
      [BaseDesignerNodeMethodImplementer("UserDefaultAction")]
      public string GenerateDefaultActionUserMethod()
      {
         return string.Empty;
      }

      // Emits an empty user section and then a Do call to the UserDefaultAction subroutine.
      [BaseDesignerNodeMethodImplementer("DefaultAction")]
      public string GenerateDefaultActionMethod()
      {
         if (this.ShouldGenerateDefaultAction())
         {
            StringBuilder sb = new StringBuilder();
            UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("DefaultAction");
            sb.AppendLine(userMethodHelper.GetUserSectionStart());
            sb.AppendLine(userMethodHelper.GetUserSectionEnd());
            sb.AppendLine($"Do {GetEventNameFromId("UserDefaultAction")}");
            return sb.ToString();
         }
         return null;
      }

      // Returns null for every method; KeepUserParameters below likewise returns false for every
      // method.
      public string GetMethodParameters(MethodDefAttribute method)
      {
         return null;
      }

      public bool KeepUserParameters(MethodDefAttribute method)
      {
         return false;
      }

      // Checked in precedence order: GridSDT, then DataProvider, then grid attributes, then
      // variables based on an attribute with LoadFromAttribute set. Example: a grid with no
      // GridSDT, no DataProvider and no attributes, but with one such variable, becomes
      // WithoutBaseTableForEachInfered. The kind is computed again on each read, so it follows
      // property changes immediately.
      public GridType_Enum GridType
      {
         get
         {
            if (this.GridSDT != null)
            {
               return GridType_Enum.SDTGrid;
            }
            else if (this.DataProvider != null)
            {
               return GridType_Enum.DataProviderGrid;
            }
            else if (!GridAttributes.IsEmpty())
            {
               return GridType_Enum.WithBaseTable;
            }
            else if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute && varNode.LoadFromAttribute))
            {
               return GridType_Enum.WithoutBaseTableForEachInfered;
            }
            else
            {
               return GridType_Enum.WithoutBaseTable;
            }
         }
      }

      // Only a grid with a base table gets a value. Each non-empty filter condition is written
      // with a trailing ';' on its own line, followed by Conditions as entered. Example: filters
      // "A > 1" and "B < 2" with Conditions "C = 3" give the lines "A > 1;", "B < 2;" and "C = 3".
      // Every other grid kind returns null.
      public string GenerateGridConditionsPropertyValue()
      {
         if (this.GridType == GridType_Enum.WithBaseTable)
         {
            StringBuilder sb = new StringBuilder();

            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            if (filtersNode != null && filtersNode.GetChildrenByType<FilterNode>().Any())
            {
               foreach (FilterNode f in filtersNode.GetChildrenByType<FilterNode>())
               {
                  if (string.IsNullOrEmpty(f.Condition.Data))
                     continue;

                  sb.AppendLine(f.Condition.Data + ";");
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

      // A lazy iterator that yields only the variables the chosen grid kind's generated code
      // refers to, each tagged with the VariableDef id it fills.
      public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
      {
         Variable variable = null;
         GridType_Enum gridType = this.GridType;

         if (gridType == GridType_Enum.DataProviderGrid)
         {
            KBModel model = FormDesignerPart.Model;
            DataProvider dp = (DataProvider)DataProvider.GetKBObject(model);
            // The item variable is typed from the data provider's OutputSDT. A provider that
            // returns a collection gets a variable on the whole SDT; otherwise the variable is
            // defined on the root's collection item level.
            SDT outputSdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
            bool returnsCollection = dp.GetPropertyValue<bool>("OutputCollection");

            variable = new Variable(varPart);
            if (returnsCollection)
            {
               VariableDefinitionHelper.DefineVariableOnSDT(variable, outputSdt);
            }
            else
            {
               VariableDefinitionHelper.DefineVariableOnSDTLevel(variable, outputSdt, outputSdt.SDTStructure.Root.CollectionItemName);
            }

            yield return new FormVariable(variable, "DataProviderSdtItem");
         }

         // LoadCount and LoadRow are produced for exactly the two kinds whose Load generators emit
         // counting code.
         if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
         {
            variable = new Variable(varPart);
            variable.Type = eDBType.INT;
            yield return new FormVariable(variable, "LoadCount");

            variable = new Variable(varPart);
            variable.Type = eDBType.BOOLEAN;
            yield return new FormVariable(variable, "LoadRow");
         }

         if (GridDefinesSDT())
         {
            variable = new Variable(varPart);
            VariableDefinitionHelper.DefineVariableOnSDT(variable, GridSDT.GetKBObject(FormDesignerPart.Model) as SDT);
            yield return new FormVariable(variable, "SDTVariable");
         }

         if (ContainsSelectionVariableInLayout())
         {
            variable = new Variable(varPart);
            variable.Type = eDBType.BOOLEAN;
            yield return new FormVariable(variable, "ItemSelected");
         }
      }

      // True for the kinds whose generated Load refers to the form's paging variables: the data
      // provider and inferred For each windows, and the usage tips written for grids without a
      // base table.
      public bool RequiresPagingVariables()
      {
         GridType_Enum GridType = this.GridType;

         if (GridType == GridType_Enum.WithoutBaseTable || GridType == GridType_Enum.WithoutBaseTableForEachInfered || GridType == GridType_Enum.DataProviderGrid)
            return true;

         return false;
      }

      // Requires filters shown in the mode equal to default(VisualizationModeEnum) with at least
      // one FilterNode. AppendGridData applies the same mode test when it writes the search
      // fields.
      public bool RequiresSearchVariables()
      {
         FiltersNode filters = GetChildByType<FiltersNode>();

         return filters != null && filters.VisualizationMode == default(VisualizationModeEnum) && filters.GetChildrenByType<FilterNode>().Any();
      }

      // Depends only on OnDemand mode, so it is true even when the filters node has no children.
      public bool RequiresSearchAction()
      {
         FiltersNode filters = GetChildByType<FiltersNode>();

         return filters != null && filters.VisualizationMode == VisualizationModeEnum.OnDemand;
      }

      // Writes the grid data block as nested begin and end pairs that must stay balanced. It holds
      // the grid's conditions (null for kinds other than WithBaseTable), Lapse, the OrdersNode
      // options with each attribute's direction, and the search fields.
      internal void AppendGridData(StringBuilder sb)
      {
         FiltersNode Filters = GetChildByType<FiltersNode>();
         OrdersNode orders = GetChildByType<OrdersNode>();

         sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue(), Lapse));
         sb.Append(SDLayoutHelper.BeginGridDataOrders());
         if (orders != null)
         {
            foreach (OrderOption order in orders.GecyviLorptions())
            {
               sb.Append(SDLayoutHelper.BeginGridDataOrder(order.Description));
               foreach ((Jalnora.Genexus.Common.Objects.Attribute attribute, bool ascending) in order.Attributes)
               {
                  sb.Append(SDLayoutHelper.GridDataOrderAttribute(attribute, ascending));
               }
               sb.Append(SDLayoutHelper.EndGridDataOrder());
            }
         }
         sb.Append(SDLayoutHelper.EndGridDataOrders());

         sb.Append(SDLayoutHelper.BeginGridDataSearch());
         // Each filter adds its FilterVariable variable, named with a leading '&', together with
         // the filter's name, but only in the default visualization mode.
         if (Filters != null && !Filters.Children.IsEmpty() && Filters.VisualizationMode == default(VisualizationModeEnum))
         {
            foreach (FilterNode filter in Filters.GetChildrenByType<FilterNode>())
               sb.Append(SDLayoutHelper.GridDataAttribute($"&{filter.GetVariableNameFromId("FilterVariable")}", filter.Name));
         }
         sb.Append(SDLayoutHelper.EndGridDataSearch());

         sb.Append(SDLayoutHelper.EndGridData());
      }

      // Example: if GetMainSDT returns S and LevelGridSDT is "Items", the result is "&S.Items";
      // with an empty level it is just "&S".
      internal string GetSDTCollection()
      {
         string variableName = string.Concat("&", GetMainSDT());
         if (!string.IsNullOrEmpty(this.LevelGridSDT))
         {
            return variableName + "." + this.LevelGridSDT;
         }
         return variableName;
      }

      // A grid that defines its own SDT returns its variable. Otherwise the node found by
      // SDTHandlingHelper decides: a grid is asked recursively, so nested grids resolve up to the
      // defining one, and an AttributesNode supplies its level SDT. A null or any other node ends
      // in the exception.
      internal string GetMainSDT()
      {
         if (GridDefinesSDT())
         {
            return this.GridSDTVariableName();
         }

         BaseDesignerNode grid = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
         if (grid is BaseGridNode)
            return (grid as BaseGridNode).GetMainSDT();

         if (grid is AttributesNode)
            return (grid as AttributesNode).GetLevelSDT();

         throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, BaseDesignerNode.GetBasedOnSdtElementName(this.BasedOnSdtObject, LevelGridSDT)));
      }

      // True only for an SDT grid with an empty LevelGridSDT. A grid bound to a level uses a
      // variable found through GetMainSDT instead of declaring one.
      internal bool GridDefinesSDT()
      {
         if (this.GridType != GridType_Enum.SDTGrid)
         {
            return false;
         }
         else if (string.IsNullOrEmpty(this.LevelGridSDT))
            return true;

         return false;
      }

      internal string GridSDTVariableName()
      {
         return GetVariableNameFromId("SDTVariable");
      }

      // Data provider grids return early, so only the member check applies to them and the orders
      // rule below is never reached. For other kinds, an OrdersNode child is allowed only on a
      // grid with a base table.
      protected override bool InternalValidateData(OutputMessages output)
      {
         if (GridType == GridType_Enum.DataProviderGrid)
         {
            return ValidateDataProviderGrid(output);
         }

         if (GridType != GridType_Enum.WithBaseTable && HasChildNodeType(typeof(OrdersNode)))
         {
            output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error, new FormDesignerPosition(this)));
            return false;
         }

         return true;
      }

      // Checks every variable marked LoadFromDataProvider, with case-sensitive name matching, and
      // reports each mismatch instead of stopping at the first.
      private bool ValidateDataProviderGrid(OutputMessages output)
      {
         bool result = true;

         List<string> names = GetValidNamesFromDataProvider();

         foreach (IGridVariableNode varNode in this.GridVariables)
         {
            if (varNode.LoadFromDataProvider && !names.Contains(varNode.InternalName))
            {
               result = false;
               output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, DataProvider.GetFullQualifiedName(FormDesignerPart.Model))));
            }
         }

         return result;
      }

      private List<string> GetValidNamesFromDataProvider()
      {
         List<string> names = new List<string>();
         KBModel model = FormDesignerPart.Model;

         // Keeps only the leaf items among those GetItems returns from the OutputSDT root, so
         // group members never count as valid names.
         var SDTItems = from i in (((DataProvider)this.DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT).SDTStructure.Root.GetItems<SDTItem>() where i.IsLeafItem select i;
         foreach (SDTItem item in SDTItems)
         {
            names.Add(item.Name);
         }

         return names;
      }

      // Returns a fixed help page id for this node type.
      public override int GetHelpPageId()
      {
         return 20912;
      }
   }
}
