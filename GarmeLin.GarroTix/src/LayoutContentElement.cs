/*
 * Holds one grid's layout content: its paging and column settings, a linked web panel whose form
 * designer defines the layout, and a list of child variable, action and attribute elements. At
 * generation time the parent grid element supplies the data selector, filters, orders and
 * parameters, while the layout definition root read from the linked panel renders the grid form
 * and the event code. Properties track whether each value is still the default, so that SaveTo
 * writes only changed values. LoadFrom replaces all state from a stored element, and Clone copies
 * the settings and deep-copies the children. Most generation methods cast Parent to IGridElement,
 * so Parent must be set to one before they run.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Linq;
using Artech.Common.Helpers;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Location;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Language.Parser;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Actions;
using GarmeLin.SELDAZO.Common.CommonElements;
using ConditionsHelper = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper;

namespace GarmeLin.GarroTix
{
   /// <summary>
   /// A grid content whose children must be LayoutVariableElement, LayoutActionsElement or
   /// LayoutAttributesElement; adding any other child type throws in Items_ItemAdded. It serves
   /// both primary grids, whose code is generated by the parent's grid helper, and secondary ones,
   /// which are shown through a web component.
   /// </summary>
   public class LayoutContentElement : CommonLayoutContent, IPopOverGenerator, ILayoutContent, IGridElementContent, ISetProperties, IEnumerable<IGarroTixInstanceElement>, IEnumerable, IGarroTixInstanceElement, GarmeLin.SELDAZO.Common.IK2BInstanceElement
   {
      /// <summary>
      /// Set to "&lt;Unknown&gt;" by Initialize and replaced by the stored element's name in
      /// LoadFrom; Clone does not copy it.
      /// </summary>
      protected string m_ElementName;

      #region Attribute code

      /// <summary>
      /// String values that DefaultSource may hold; Initialize uses "Attribute".
      /// </summary>
      public static class DefaultSourceValue
      {
         public const string Attribute = "Attribute";
         public const string Variable = "Variable";
      }
      /// <summary>
      /// String values for PagingMode; Initialize uses OnePageAtATime.
      /// </summary>
      public static class PagingModeValue
      {
         public const string OnePageAtATime = "OnePageAtATime";
         public const string InfiniteScrolling = "InfiniteScrolling";
      }
      /// <summary>
      /// String values for ScrollBar; Initialize uses Form.
      /// </summary>
      public static class ScrollBarValue
      {
         public const string Form = "Form";
         public const string Grid = "Grid";
      }

      /// <summary>
      /// Each value field has a matching m_Is...Default flag. Initialize and LoadFrom set these
      /// flags, every public setter clears its flag, and SaveAttribute skips any value whose flag
      /// is still true.
      /// </summary>
      private string m_Code;
      private bool m_IsCodeDefault;
      private int m_RowsPerPage;
      private bool m_IsRowsPerPageDefault;
      private string m_PagingMode;
      private bool m_IsPagingModeDefault;
      private string m_ScrollBar;
      private bool m_IsScrollBarDefault;
      private int m_ColumnsExtraSmall;
      private bool m_IsColumnsExtraSmallDefault;
      private int m_ColumnsSmall;
      private bool m_IsColumnsSmallDefault;
      private int m_ColumnsMedium;
      private bool m_IsColumnsMediumDefault;
      private int m_ColumnsLarge;
      private bool m_IsColumnsLargeDefault;
      /// <summary>
      /// Resolved object behind m_DynamicLayoutReference. LoadFrom fills only the reference, so
      /// this stays null until the DynamicLayout getter resolves it.
      /// </summary>
      private WebPanel m_DynamicLayout;
      private KBObjectReference m_DynamicLayoutReference;
      private bool m_IsDynamicLayoutDefault;
      private string m_DefaultSource;
      private bool m_IsDefaultSourceDefault;
      private int m_LastDynamicLayoutStructureVersionNumber;
      private bool m_IsLastDynamicLayoutStructureVersionNumberDefault;
      

      #endregion

      #region IGridElementContent Members
      /// <summary>
      /// Variables are included only when they have a slot name; the rest are reported by
      /// GetInvisibleAttributes instead. Union also drops duplicate nodes.
      /// </summary>
      public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
      {
         return LayoutVariables.Where(lv => !string.IsNullOrEmpty(lv.LayoutSlotName)).Cast<IDynamicLayoutContentNode>().Union(LayoutActions.Cast<IDynamicLayoutContentNode>()).Union(LayoutAttributes.Cast<IDynamicLayoutContentNode>());
      }

      public IFilterContext GetFilterContext()
      {
         // The cast throws if Parent is not an IGrid.
         return (IGrid)this.Parent;
      }

      public string GetGridControlName()
      {
         return "Grid";
      }

      public string GetUserRegionControlName()
      {
         return GetInnerContainerTableName();
      }

      public string GetMultirowIsSelectedVariableName()
      {
         return "Selected";
      }

      public string GetInnerContainerTableName()
      {
         return "InnerGridContainer_" + Code;
      }

      public string GetNoResultsFoundTextblock()
      {
         return "NoResultsFoundTextblock_" + Code;
      }

      public bool ImplementsGrid()
      {
         return true;
      }

      public override string GetCode()
      {
         return Code;
      }

      public override string GetContainerControlName()
      {
         return "GridContainer_" + this.Code;
      }

      public override int GetColumnsExtraSmall()
      {
         return ColumnsExtraSmall;
      }

      public override int GetColumnsSmall()
      {
         return ColumnsSmall;
      }

      public override int GetColumnsMedium()
      {
         return ColumnsMedium;
      }

      public override int GetColumnsLarge()
      {
         return ColumnsLarge;
      }

      public DataSelector GetDataSelector()
      {
         // The data selector, unique setting and parameters all come from the parent grid element.
         // Parent must be an IGridElement, or the 'as' cast gives null and the call throws.
         return (this.Parent as IGridElement).GetDataSelectorForGridWebForm();
      }

      public bool ShouldSetUniqueInGridControl()
      {
         // True only when the parent has a Unique value and its Data is not null.
         return GetUnique()?.Data != null;
      }

      public UniqueType GetUnique()
      {
         return (this.Parent as IGridElement).Unique;
      }

      public string[] GetDataSelectorParameters()
      {
         return (this.Parent as IGridElement).GetDataSelectorParameters();
      }

      public IEnumerable<string> GetControlsRelatedToGridView()
      {
         // Only the primary grid reports related controls. Inside this branch IsPrimaryGrid() is
         // true, so the helper always receives false.
         if (IsPrimaryGrid())
         {
            return (this.Parent as IGridElement).GetGridGenerationHelper().GridRelatedControls(!IsPrimaryGrid());
         }
         return System.Linq.Enumerable.Empty<string>();
      }

      public bool HasSecurity
      {
         get
         {
            return false;
         }
      }

      public string GetOnActiveViewSecurityCondition()
      {
         return null;
      }

      public void AppendOnActiveViewCode(StringBuilder sb)
      {
         // A primary grid lets the parent's helper write its code. Otherwise the web component
         // slot named in GetAbstractWebForm is loaded with a panel whose name is the parent's Name
         // followed by Code; for example Name "Orders" and Code "Grid" give
         // "OrdersGrid.Create(&CustomerId)".
         if (IsPrimaryGrid())
         {
            (this.Parent as IGridElement).GetGridGenerationHelper().AppendOnActiveViewCode(sb);
         }
         else
         {
            sb.AppendLine("LayoutContentComponent.Object = " + (this.Parent as IGridElement).Name + this.GetCode() + ".Create(" + GetWebComponentArguments() + ")");
         }
      }

      /// <summary>
      /// Builds the argument list for the component's Create call in a fixed order: each parent
      /// parameter attribute prefixed with "&amp;", then any filter arguments, then
      /// "&amp;OrderedBy" when the orders need a choice. For example, attributes CustomerId and
      /// OrderId with a choosable order give "&amp;CustomerId, &amp;OrderId, &amp;OrderedBy". With
      /// no arguments it returns an empty string, giving "Create()".
      /// </summary>
      private string GetWebComponentArguments()
      {
         IGridElement gridElement = this.Parent as IGridElement;
         BaseCollection<string> arguments = new BaseCollection<string>();
         arguments.AddRange(gridElement.ParametersHelper.Attributes.ConvertAll<string>(x => "&" + x));
         if (gridElement.Filter != null)
         {
            gridElement.Filter.AddFilterRelatedArguments(arguments, false);
         }
         if (gridElement.Orders != null && gridElement.Orders.NeedsChoice)
         {
            arguments.Add("&OrderedBy");
         }
         if (arguments.Count > 0)
         {
            return string.Join(", ", arguments.ToArray());
         }

         return string.Empty;
      }

      public Artech.Genexus.Common.Objects.Image GetButtonImage()
      {
         return this.Instance.Settings.Grid.ShowLayoutContentViewImage;
      }

      public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
      {
         // Variables without a layout slot cannot be placed on the form, so their attribute values
         // are listed as invisible. This is the complement of the filter in GetContentNodes.
         return this.LayoutVariables.Where(lv => string.IsNullOrEmpty(lv.LayoutSlotName)).Select(lv => lv.GetAttributeValue());
      }

      public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
      {
         return System.Linq.Enumerable.Empty<string>();
      }

      public string GetInvisibleControlsSectionName()
      {
         return "InvisibleControlsSection_" + Code;
      }

      public override int GetPageSize()
      {
         // The page holds RowsPerPage rows of ColumnsLarge items each; for example 10 rows and 3
         // columns give 30. With the Initialize defaults (10 and 0) the result is 0.
         return RowsPerPage * ColumnsLarge;
      }

      public override string GetPagingMode()
      {
         return PagingMode;
      }

      public override string GetScrollBar()
      {
         return ScrollBar;
      }

      public override string GetPageOptions()
      {
         return string.Empty;
      }

      public override IEnumerable<CommonLayoutVariable> GetLayoutVariables()
      {
         return LayoutVariables;
      }

      public override IEnumerable<CommonVariableInFormSection> GetVariablesInFormSection()
      {
         // Flattens the variables of every LayoutAttributesElement child into a single sequence.
         return LayoutAttributes.SelectMany(atts => atts.Variables);
      }

      public override bool IsPrimaryGrid()
      {
         // A parent grid with no Attributes collection counts as the primary grid; otherwise this
         // content is a secondary view, shown through a web component.
         return (this.Parent as IGridElement).Attributes == null;
      }

      /// <summary>
      /// The slot named here is the one that AppendOnActiveViewCode and AppendGridRefreshCode load
      /// with a Create call.
      /// </summary>
      public string GetAbstractWebForm()
      {
         return WebLayoutHelper.WebComponent("LayoutContentComponent");
      }

      /// <summary>
      /// Builds a one-column responsive table named by GetContainerControlName. Its first row holds
      /// the grid form produced by the layout definition root, using this content, the parent's
      /// order condition, its context conditions and RowsPerPage. When
      /// shouldGenerateShowNoResultsLabel is true, a second row holds a nested table with a text
      /// block named by GetNoResultsFoundTextblock that shows the parent's NoResultsLabel. Each
      /// Begin call is matched by its End call in reverse order, so any new row must keep that
      /// nesting.
      /// </summary>
      public string ToAbstractLayout(bool shouldGenerateShowNoResultsLabel, bool shouldIncludeRowSelection)
      {
         // This goes through DynamicLayout, so it throws if no layout panel is linked or it cannot
         // be resolved.
         LayoutDefinitionRootNode layoutDefinitionRoot = GetLayoutDefinitionRoot();
         IGridElement gridElement = this.Parent as IGridElement;
         StringBuilder sb = new StringBuilder();
         sb.Append(WebLayoutHelper.BeginResponsiveTable(null,
                                                        GetContainerControlName()));
         sb.Append(WebLayoutHelper.BeginTableRow());
         sb.Append(WebLayoutHelper.BeginTableCell());
         sb.Append(layoutDefinitionRoot.GetGridAbstractWebForm(this,
                                                               null,
                                                               gridElement.Orders?.Condition,
                                                               ConditionsHelper.DefineConditionsForWebFormProperty(gridElement.AllContextConditions),
                                                               RowsPerPage,
                                                               null,
                                                               shouldIncludeRowSelection,
                                                               new Dictionary<string, string>()));
         sb.Append(WebLayoutHelper.EndTableCell());
         sb.Append(WebLayoutHelper.EndTableRow());
         if (shouldGenerateShowNoResultsLabel)
         {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginTable("NoResultsFoundTable",
                                                 "LanviRaTable_NoResultsFound"));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.TextBlock(GetNoResultsFoundTextblock(),
                                                "LanviRaTextBlock_NoResultsFound",
                                                gridElement.NoResultsLabel));
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
         }

         sb.Append(WebLayoutHelper.EndTable());
         return sb.ToString();
      }

      protected override LayoutDefinitionRootNode GetLayoutDefinitionRoot()
      {
         // The layout definition is the root element of the linked web panel's form designer part.
         return (LayoutDefinitionRootNode)DynamicLayout.Parts.Get<FormDesignerPart>().RootElement;
      }

      /// <summary>
      /// Maps each layout event id to the final event name used in generated code. It fills the
      /// same three transformation maps as AppendLayoutEvents and keeps the same filter on
      /// selectable events, so both agree on which events exist and on their names.
      /// </summary>
      public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
      {
         Dictionary<string, string> methodsMap = new Dictionary<string, string>();
         Dictionary<string, string>
            variableHtmlControlNameTransformationMap = new Dictionary<string, string>(),
            attributeSlotNameTransformationMap = new Dictionary<string, string>(),
            variableSlotNameTransformationMap = new Dictionary<string, string>();

         // The three maps start empty and are filled by this call; the event name patterns below
         // read them.
         layoutDefinitionRootNode.GetControlsAndVariablesTransformationMap(this,
                                                                           variableHtmlControlNameTransformationMap,
                                                                           attributeSlotNameTransformationMap,
                                                                           variableSlotNameTransformationMap);
         foreach (LayoutDefinitionEventNode eventNode in layoutDefinitionRootNode.GetLayoutDefinitionEventNodes())
         {
            // Events flagged as needing selectable grid elements are kept only when the parent
            // generates multirow selection.
            if (!eventNode.IncludeOnlyIfGridElementsAreSelectable || HasRowSelection())
            {
               // Dictionary.Add throws if two events map to the same key.
               methodsMap.Add(eventNode.GetEventNameFromId("Event"),
                              eventNode.GetFinalGenerationEventNamePattern(variableHtmlControlNameTransformationMap,
                                                                           attributeSlotNameTransformationMap,
                                                                           variableSlotNameTransformationMap).Replace("{InternalName}", "Grid"));
            }
         }
         // The multirow selection subroutine id is always added and mapped to 'ProcessSelection',
         // whether or not the grid has row selection.
         methodsMap.Add(layoutDefinitionRootNode.GetEventNameFromId("MultirowItemSelectedSubroutine"), "'ProcessSelection'");

         return methodsMap;
      }

      /// <summary>
      /// For each included layout event, writes a block opened with "Event" or "Sub" plus the
      /// transformed name, then the user source mapped for this content, then "EndEvent" or
      /// "EndSub". The name and the filter are the same ones used in
      /// GetMethodNameTransformationMap.
      /// </summary>
      public override void AppendLayoutEvents(StringBuilder sb)
      {
         LayoutDefinitionRootNode layoutDefinitionRootNode = GetLayoutDefinitionRoot();
         Dictionary<string, string>
            variableHtmlControlNameTransformationMap = new Dictionary<string, string>(),
            attributeSlotNameTransformationMap = new Dictionary<string, string>(),
            variableSlotNameTransformationMap = new Dictionary<string, string>();

         layoutDefinitionRootNode.GetControlsAndVariablesTransformationMap(this,
                                                                           variableHtmlControlNameTransformationMap,
                                                                           attributeSlotNameTransformationMap,
                                                                           variableSlotNameTransformationMap);
         foreach (LayoutDefinitionEventNode eventNode in layoutDefinitionRootNode.GetLayoutDefinitionEventNodes())
         {
            if (!eventNode.IncludeOnlyIfGridElementsAreSelectable || HasRowSelection())
            {
               // Only the Event method type gives "Event"; every other method type is written as a
               // subroutine.
               string methodType = (eventNode.MethodType == Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event) ? "Event" : "Sub";
               sb.AppendLine(methodType + " " + eventNode.GetFinalGenerationEventNamePattern(variableHtmlControlNameTransformationMap,
                                                                                             attributeSlotNameTransformationMap,
                                                                                             variableSlotNameTransformationMap).Replace("{InternalName}", "Grid"));
               sb.AppendLine(layoutDefinitionRootNode.GetMappedSource(eventNode.GetUserDefinedEventSource(), this));
               sb.AppendLine("End" + methodType);
            }
         }
      }

      public bool HasRowSelection()
      {
         return (this.Parent as IGridElement).GetGridGenerationHelper().ShouldGenerateMultirow();
      }

      /// <summary>
      /// A parent with no Actions object counts as having no actions, as does one whose
      /// GetAllActions yields nothing.
      /// </summary>
      public bool HasActions()
      {
         var actions = (this.Parent as IGridElement).Actions;
         if (actions == null)
         {
            return false;
         }
         else
         {
            return actions.GetAllActions().Any();
         }
      }
      
      public void SetProperties(KBObject kbObject,
                                PatternObject patternObject,
                                SELDAZOGeneralSettings generalSettings)
      {
         // Marks the generated object as a web component, which matches how secondary grids are
         // loaded through a Create call.
         kbObject.SetPropertyValue("WEB_COMP", "Yes");
      }

      public void AppendGridRefreshCode(StringBuilder sb)
      {
         // Writes the same load line as the secondary branch of AppendOnActiveViewCode, here with
         // no check for the primary grid.
         sb.AppendLine("LayoutContentComponent.Object = " + (this.Parent as IGridElement).Name + this.GetCode() + ".Create(" + GetWebComponentArguments() + ")");
      }

      public override bool ContainsInGridActionSlots()
      {
         // True when at least one LayoutActionsElement child exists.
         return LayoutActions.IsEmpty() == false;
      }
      #region IPopOverGenerator Members

      /// <summary>
      /// Fixed control and type names used for the grid's pop-over support. They are the same for
      /// every instance, since none depends on Code.
      /// </summary>
      public override string PopOverUCName
      {
         get { return "PopOver_Grid_UC"; }
      }

      public override string PopOverWebComponentName
      {
         get { return "PopOver_Grid_WC"; }
      }
      public override string PopOverSectionName
      {
         get { return "PopOver_Grid_Section"; }
      }

      public override string PopOverControlsSDT
      {
         get { return "PopOver_Grid_Controls"; }
      }

      public override string PopOverControlsSDTITem
      {
         get { return "PopOver_Grid_ControlsItem"; }
      }

      public override string PopOverSelectedUrl
      {
         get { return "PopOver_Grid_SelectedURL"; }
      }

      public override bool HasParent
      {
         get
         {
            return true;
         }
      }

      /// <summary>
      /// Returns null rather than an empty sequence, so callers must check for null before
      /// enumerating.
      /// </summary>
      public override IEnumerable<IPopOverGenerator> GetPopOverGenerators()
      {
         return null;
      }

      /// <summary>
      /// A lazy iterator that yields pop-overs in child order: for each LayoutAttributesElement,
      /// first those of its attributes, then those of its variables. Items whose GetPopOver returns
      /// null are skipped, and GetPopOver is called a second time for each item that is yielded.
      /// </summary>
      public override IEnumerable<IPopOverNode> GetPopOverDirectElements()
      {
         if (this.LayoutAttributes != null)
         {
            foreach (var layoutAttsElement in this.LayoutAttributes)
            {
               if (layoutAttsElement.Attributes != null)
               {
                  foreach (AttributeElement att in layoutAttsElement.Attributes)
                  {
                     if (att.GetPopOver() != null)
                     {
                        yield return att.GetPopOver();
                     }
                  }
               }
               if (layoutAttsElement.Variables != null)
               {
                  foreach (VariableInFormSectionElement att in layoutAttsElement.Variables)
                  {
                     if (att.GetPopOver() != null)
                     {
                        yield return att.GetPopOver();
                     }
                  }
               }
            }
         }
      }

      #endregion
      #endregion

      #region Initialize & Collections

      public LayoutContentElement()
      {
         // The constructor only applies the defaults; Parent stays null until a parent's handler
         // sets it.
         Initialize();
      }

      /// <summary>
      /// Resets every setting to its default, marks all of them as defaults, and replaces the child
      /// collection with a new, empty one. Because LoadFrom calls this, reloading drops any earlier
      /// children along with the cached layout.
      /// </summary>
      public void Initialize()
      {
         m_ElementName = "<Unknown>";
         m_Code = "Grid";
         m_IsCodeDefault = true;
         m_RowsPerPage = 10;
         m_IsRowsPerPageDefault = true;
         m_PagingMode = "OnePageAtATime";
         m_IsPagingModeDefault = true;
         m_ScrollBar = "Form";
         m_IsScrollBarDefault = true;
         m_ColumnsExtraSmall = 0;
         m_IsColumnsExtraSmallDefault = true;
         m_ColumnsSmall = 0;
         m_IsColumnsSmallDefault = true;
         m_ColumnsMedium = 0;
         m_IsColumnsMediumDefault = true;
         m_ColumnsLarge = 0;
         m_IsColumnsLargeDefault = true;
         m_DynamicLayout = null;
         m_DynamicLayoutReference = null;
         m_IsDynamicLayoutDefault = true;
         m_DefaultSource = "Attribute";
         m_IsDefaultSourceDefault = true;
         m_LastDynamicLayoutStructureVersionNumber = 0;
         m_IsLastDynamicLayoutStructureVersionNumberDefault = true;
         


         m_Items = new BaseCollection<IGarroTixInstanceElement>();
         // The handler sets the parent of each added child and rejects children of unexpected
         // types.
         m_Items.ItemAdded += Items_ItemAdded;
      }

      public GarroTixInstance Instance
      {
         get
         {
            // Reads the instance through the parent chain, so it throws while Parent is null.
            return this.Parent.Instance;
         }
      }

      GarmeLin.SELDAZO.Common.IK2BInstance GarmeLin.SELDAZO.Common.IK2BInstanceElement.Instance
      {
         get
         {
            // Unlike the public Instance, this returns null when there is no parent.
            return ((GarmeLin.SELDAZO.Common.IK2BInstanceElement)this.Parent)?.Instance;
         }
      }

      public TData GetInstance<TData>() where TData : class
      {
         // The cast throws InvalidCastException when the instance is not a TData, and returns null
         // when there is no instance.
         return (TData)(object)Instance;
      }

      private IGarroTixInstanceElement m_Parent = null;
      public IGarroTixInstanceElement Parent
      {
         get { return m_Parent; }
         // Set by the owning element when this one is added to it.
         internal set { m_Parent = value; }
      }

      IGarroTixInstanceElement IGarroTixInstanceElement.Parent
      {
         get { return Parent; }
      }

      GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Parent
      {
         get { return Parent; }
      }

      GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Clone()
      {
         return Clone();
      }

      internal string ElementName
      {
         get { return m_ElementName; }
      }

      /// <summary>
      /// Holds the children in the order they were added; SaveTo writes them in this order, and
      /// GetEnumerator exposes them directly.
      /// </summary>
      private BaseCollection<IGarroTixInstanceElement> m_Items;

      public string Code
      {
         get { return m_Code; }
         set { m_Code = value; m_IsCodeDefault = false; }
      }
      public int RowsPerPage
      {
         get { return m_RowsPerPage; }
         set { m_RowsPerPage = value; m_IsRowsPerPageDefault = false; }
      }
      public string PagingMode
      {
         get { return m_PagingMode; }
         set { m_PagingMode = value; m_IsPagingModeDefault = false; }
      }
      public string ScrollBar
      {
         get { return m_ScrollBar; }
         set { m_ScrollBar = value; m_IsScrollBarDefault = false; }
      }
      public int ColumnsExtraSmall
      {
         get { return m_ColumnsExtraSmall; }
         set { m_ColumnsExtraSmall = value; m_IsColumnsExtraSmallDefault = false; }
      }
      public int ColumnsSmall
      {
         get { return m_ColumnsSmall; }
         set { m_ColumnsSmall = value; m_IsColumnsSmallDefault = false; }
      }
      public int ColumnsMedium
      {
         get { return m_ColumnsMedium; }
         set { m_ColumnsMedium = value; m_IsColumnsMediumDefault = false; }
      }
      public int ColumnsLarge
      {
         get { return m_ColumnsLarge; }
         set { m_ColumnsLarge = value; m_IsColumnsLargeDefault = false; }
      }
      public WebPanel DynamicLayout
      {
         get
         {
            // On first read after LoadFrom, the stored reference is resolved against the
            // instance's model and cached. This needs Parent to be set, and the cast throws if the
            // object is not a WebPanel.
            if (m_DynamicLayout == null && m_DynamicLayoutReference != null)
            {
               m_DynamicLayout = (WebPanel)m_DynamicLayoutReference.GetKBObject(Instance.Model);
            }
            return m_DynamicLayout;
         }
         set
         {
            m_DynamicLayout = value;
            // Keeps the reference in step with the object so that SaveTo stores the new link;
            // setting null clears both.
            m_DynamicLayoutReference = (value != null) ? new KBObjectReference(value) : null;
            m_IsDynamicLayoutDefault = false;
         }
      }
      public string DynamicLayoutName
      {
         get
         {
            // Null when no layout is linked, which makes ToString show "Content ()".
            return (DynamicLayout != null) ? DynamicLayout.Name : null;
         }
      }
      public string DefaultSource
      {
         get { return m_DefaultSource; }
         set { m_DefaultSource = value; m_IsDefaultSourceDefault = false; }
      }
      public int LastDynamicLayoutStructureVersionNumber
      {
         get { return m_LastDynamicLayoutStructureVersionNumber; }
         set { m_LastDynamicLayoutStructureVersionNumber = value; m_IsLastDynamicLayoutStructureVersionNumberDefault = false; }
      }
      /// <summary>
      /// Builds a new read-only snapshot of the matching children on each read, so later additions
      /// do not appear in an earlier result. The same applies to LayoutActions and
      /// LayoutAttributes.
      /// </summary>
      public IBaseCollection<LayoutVariableElement> LayoutVariables
      {
         get
         {
            IBaseCollection<LayoutVariableElement> result = new BaseCollection<LayoutVariableElement>();
            foreach (IGarroTixInstanceElement childElm in m_Items)
            {
               if (childElm is LayoutVariableElement)
               {
                  result.Add((LayoutVariableElement)childElm);
               }
            }
            return result.AsReadOnly();
         }
      }
      public IBaseCollection<LayoutActionsElement> LayoutActions
      {
         get
         {
            IBaseCollection<LayoutActionsElement> result = new BaseCollection<LayoutActionsElement>();
            foreach (IGarroTixInstanceElement childElm in m_Items)
            {
               if (childElm is LayoutActionsElement)
               {
                  result.Add((LayoutActionsElement)childElm);
               }
            }
            return result.AsReadOnly();
         }
      }
      public IBaseCollection<LayoutAttributesElement> LayoutAttributes
      {
         get
         {
            IBaseCollection<LayoutAttributesElement> result = new BaseCollection<LayoutAttributesElement>();
            foreach (IGarroTixInstanceElement childElm in m_Items)
            {
               if (childElm is LayoutAttributesElement)
               {
                  result.Add((LayoutAttributesElement)childElm);
               }
            }
            return result.AsReadOnly();
         }
      }

      public IBaseCollection<IGarroTixInstanceElement> Items
      {
         get
         {
            return m_Items;
         }
      }

      public IEnumerator<IGarroTixInstanceElement> GetEnumerator()
      {
         return m_Items.GetEnumerator();
      }

      System.Collections.IEnumerator IEnumerable.GetEnumerator()
      {
         return m_Items.GetEnumerator();
      }

      public void Add(IGarroTixInstanceElement item)
      {
         // Goes through m_Items, so the added item is given this element as its parent and
         // non-layout types are rejected.
         m_Items.Add(item);
      }

      /// <summary>
      /// Creates an empty child, attaches it, and returns it so the caller can fill it.
      /// </summary>
      public LayoutVariableElement AddLayoutVariable()
      {
         LayoutVariableElement element = new LayoutVariableElement();
         m_Items.Add(element);
         return element;
      }

      private void LayoutVariables_ItemAdded(object sender, CollectionItemEventArgs<LayoutVariableElement> e)
      {
         e.Data.Parent = this;
      }
      public LayoutActionsElement AddLayoutActions()
      {
         LayoutActionsElement element = new LayoutActionsElement();
         m_Items.Add(element);
         return element;
      }

      private void LayoutActions_ItemAdded(object sender, CollectionItemEventArgs<LayoutActionsElement> e)
      {
         e.Data.Parent = this;
      }
      public LayoutAttributesElement AddLayoutAttributes()
      {
         LayoutAttributesElement element = new LayoutAttributesElement();
         m_Items.Add(element);
         return element;
      }

      private void LayoutAttributes_ItemAdded(object sender, CollectionItemEventArgs<LayoutAttributesElement> e)
      {
         e.Data.Parent = this;
      }

      /// <summary>
      /// Gives each accepted child this element as its parent. Any other type throws
      /// PatternInstanceException, which limits Items to the three layout child types.
      /// </summary>
      private void Items_ItemAdded(object sender, CollectionItemEventArgs<IGarroTixInstanceElement> e)
      {
         if (e.Data is LayoutVariableElement)
         {
            ((LayoutVariableElement)e.Data).Parent = this;
         }
         else if (e.Data is LayoutActionsElement)
         {
            ((LayoutActionsElement)e.Data).Parent = this;
         }
         else if (e.Data is LayoutAttributesElement)
         {
            ((LayoutAttributesElement)e.Data).Parent = this;
         }
         else
         {
            throw new PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), this.GetType()));
         }
      }
      #endregion

      #region Serialization
      private string m_InternalPath;
      /// <summary>
      /// Copied from the element passed to LoadFrom or SaveTo.
      /// </summary>
      public string InternalPath
      {
         get { return m_InternalPath; }
         internal set { m_InternalPath = value; }
      }

      /// <summary>
      /// Replaces all state with the stored element: it checks the type, resets through Initialize,
      /// reads every attribute with its default flag, then loads children by name. Child names
      /// other than the three layout kinds are ignored.
      /// </summary>
      internal void LoadFrom(PatternInstanceElement element)
      {
         if (element == null)
         {
            throw new ArgumentNullException("element");
         }

         // Copied before the type check, so it is updated even when the load then throws.
         InternalPath = element.InternalPath;

         if (element.Type != "LayoutContent")
         {
            throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "LayoutContent"));
         }

         Initialize();


         m_ElementName = element.Name;
         m_Code = element.Attributes.GetPropertyValue<String>("code");
         m_IsCodeDefault = element.Attributes.IsPropertyDefault("code");
         m_RowsPerPage = element.Attributes.GetPropertyValue<int>("rowsPerPage");
         m_IsRowsPerPageDefault = element.Attributes.IsPropertyDefault("rowsPerPage");
         m_PagingMode = element.Attributes.GetPropertyValue<String>("pagingMode");
         m_IsPagingModeDefault = element.Attributes.IsPropertyDefault("pagingMode");
         m_ScrollBar = element.Attributes.GetPropertyValue<String>("scrollBar");
         m_IsScrollBarDefault = element.Attributes.IsPropertyDefault("scrollBar");
         m_ColumnsExtraSmall = element.Attributes.GetPropertyValue<int>("columnsExtraSmall");
         m_IsColumnsExtraSmallDefault = element.Attributes.IsPropertyDefault("columnsExtraSmall");
         m_ColumnsSmall = element.Attributes.GetPropertyValue<int>("columnsSmall");
         m_IsColumnsSmallDefault = element.Attributes.IsPropertyDefault("columnsSmall");
         m_ColumnsMedium = element.Attributes.GetPropertyValue<int>("columnsMedium");
         m_IsColumnsMediumDefault = element.Attributes.IsPropertyDefault("columnsMedium");
         m_ColumnsLarge = element.Attributes.GetPropertyValue<int>("columnsLarge");
         m_IsColumnsLargeDefault = element.Attributes.IsPropertyDefault("columnsLarge");
         // Only the reference is read; the WebPanel is resolved later by the DynamicLayout getter.
         m_DynamicLayoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("dynamicLayoutReference");
         m_IsDynamicLayoutDefault = element.Attributes.IsPropertyDefault("dynamicLayout");
         m_DefaultSource = element.Attributes.GetPropertyValue<String>("defaultSource");
         m_IsDefaultSourceDefault = element.Attributes.IsPropertyDefault("defaultSource");
         m_LastDynamicLayoutStructureVersionNumber = element.Attributes.GetPropertyValue<int>("lastDynamicLayoutStructureVersionNumber");
         m_IsLastDynamicLayoutStructureVersionNumberDefault = element.Attributes.IsPropertyDefault("lastDynamicLayoutStructureVersionNumber");


         foreach (PatternInstanceElement child in element.Children)
         {
            switch (child.Name)
            {
               case "layoutVariable":
                  LayoutVariableElement layoutVariable = new LayoutVariableElement();
                  layoutVariable.LoadFrom(child);
                  // Adding through Add sets the child's parent after the child has loaded its own
                  // data.
                  this.Add(layoutVariable);
                  break;
               case "layoutActions":
                  LayoutActionsElement layoutActions = new LayoutActionsElement();
                  layoutActions.LoadFrom(child);
                  this.Add(layoutActions);
                  break;
               case "layoutAttributes":
                  LayoutAttributesElement layoutAttributes = new LayoutAttributesElement();
                  layoutAttributes.LoadFrom(child);
                  this.Add(layoutAttributes);
                  break;

            }
         }
      }

      /// <summary>
      /// Clears the target element, then writes only non-default, non-null settings and one child
      /// element per item, in item order. The serializing flag is set before any values are written
      /// and reset at the end.
      /// </summary>
      internal void SaveTo(PatternInstanceElement element)
      {
         if (element == null)
         {
            throw new ArgumentNullException("element");
         }
         if (element.Type != "LayoutContent")
         {
            throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "LayoutContent"));
         }

         // Clearing first means stale attributes or children from an earlier save do not remain.
         element.Initialize();

         element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

         SaveAttribute(element, "code", m_Code, m_IsCodeDefault);
         SaveAttribute(element, "rowsPerPage", m_RowsPerPage, m_IsRowsPerPageDefault);
         SaveAttribute(element, "pagingMode", m_PagingMode, m_IsPagingModeDefault);
         SaveAttribute(element, "scrollBar", m_ScrollBar, m_IsScrollBarDefault);
         SaveAttribute(element, "columnsExtraSmall", m_ColumnsExtraSmall, m_IsColumnsExtraSmallDefault);
         SaveAttribute(element, "columnsSmall", m_ColumnsSmall, m_IsColumnsSmallDefault);
         SaveAttribute(element, "columnsMedium", m_ColumnsMedium, m_IsColumnsMediumDefault);
         SaveAttribute(element, "columnsLarge", m_ColumnsLarge, m_IsColumnsLargeDefault);
         SaveAttribute(element, "dynamicLayoutReference", m_DynamicLayoutReference, m_IsDynamicLayoutDefault);
         SaveAttribute(element, "defaultSource", m_DefaultSource, m_IsDefaultSourceDefault);
         SaveAttribute(element, "lastDynamicLayoutStructureVersionNumber", m_LastDynamicLayoutStructureVersionNumber, m_IsLastDynamicLayoutStructureVersionNumberDefault);

         foreach (IGarroTixInstanceElement childElement in m_Items)
         {
            if (childElement is LayoutVariableElement)
            {
               PatternInstanceElement newElement = element.Children.AddNewElement("layoutVariable");
               ((LayoutVariableElement)childElement).SaveTo(newElement);
            }
            else if (childElement is LayoutActionsElement)
            {
               PatternInstanceElement newElement = element.Children.AddNewElement("layoutActions");
               ((LayoutActionsElement)childElement).SaveTo(newElement);
            }
            else if (childElement is LayoutAttributesElement)
            {
               PatternInstanceElement newElement = element.Children.AddNewElement("layoutAttributes");
               ((LayoutAttributesElement)childElement).SaveTo(newElement);
            }
         }

			// Read back after saving, because the target element supplies the path.
			InternalPath = element.InternalPath;

			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
      }

      /// <summary>
      /// Writes nothing for a default value or a null value, for example a cleared dynamic layout
      /// reference, so that on load the element reports the property as default.
      /// </summary>
      private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
      {
         // A property is not serialized if it's value is the default.
         if (!isAttDefault)
         {
            if (attValue != null)
            {
               element.Attributes.SilentSetPropertyValue(attName, attValue);
            }
         }
      }
      #endregion

      #region ESInstanceElement Members
      /// <summary>
      /// Copies settings through the public setters, so every property of the clone is marked as
      /// non-default and SaveTo on the clone writes them all. DynamicLayout is read through its
      /// getter, which resolves the link using this element's instance. Children are deep-cloned
      /// and re-parented to the clone, while ElementName, InternalPath and Parent are not copied.
      /// </summary>
      public LayoutContentElement Clone()
      {
         LayoutContentElement clonedElement = new LayoutContentElement
         {
            Code = Code,
            RowsPerPage = RowsPerPage,
            PagingMode = PagingMode,
            ScrollBar = ScrollBar,
            ColumnsExtraSmall = ColumnsExtraSmall,
            ColumnsSmall = ColumnsSmall,
            ColumnsMedium = ColumnsMedium,
            ColumnsLarge = ColumnsLarge,
            DynamicLayout = DynamicLayout,
            DefaultSource = DefaultSource,
            LastDynamicLayoutStructureVersionNumber = LastDynamicLayoutStructureVersionNumber,
         }
;
         foreach (IGarroTixInstanceElement childElement in this)
         {
            clonedElement.Add(childElement.Clone());
         }

         return clonedElement;
      }

      IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
      {
         return Clone();
      }

      /// <summary>
      ///   Finds the sub-element of this element referenced by the path.
      /// </summary>
      /// <param name="path">
      ///   The child path, to be taken station by station.
      /// </param>
      internal object GetElement(List<string> path)
      {
         // An empty path means the path ends at this element.
         if (path.Count == 0)
         {
            return this;
         }

         string childName;
         int childIndex;
         GarroTixInstance.ParseChildPath(path[0], out childName, out childIndex);
         // The caller's list is consumed, since the first step is removed before the rest is
         // passed down to the child.
         path.RemoveAt(0);

         switch (childName)
         {
            case "layoutVariable":
               // The index counts only children of that kind; for example "layoutActions" index 0
               // is the first actions child, even if variables come before it in Items. An index
               // out of range returns null.
               if (LayoutVariables != null && childIndex >= 0 && childIndex < LayoutVariables.Count)
               {
                  return LayoutVariables[childIndex].GetElement(path);
               }
               break;
            case "layoutActions":
               if (LayoutActions != null && childIndex >= 0 && childIndex < LayoutActions.Count)
               {
                  return LayoutActions[childIndex].GetElement(path);
               }
               break;
            case "layoutAttributes":
               if (LayoutAttributes != null && childIndex >= 0 && childIndex < LayoutAttributes.Count)
               {
                  return LayoutAttributes[childIndex].GetElement(path);
               }
               break;
            default:
               // An unknown child name throws, while a known name with a bad index falls through
               // to return null.
               throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
         }
         return null;
      }
      #endregion

      #region Overrides
      public override string ToString()
      {
         // Formatted with the current culture, for example "Content (CustomerLayout)".
         return string.Format(CultureInfo.CurrentCulture, "Content ({0})", DynamicLayoutName);
      }
      #endregion
      #region ILayoutContent Members

      string ILayoutContent.GetGeneratedPanelAuxiliarVariableNameFromId(string id)
      {
         // Explicit interface members that forward to the base class.
         return base.GetGeneratedPanelAuxiliarVariableNameFromId(id);
      }

      string ILayoutContent.GetGeneratedPanelControlNameFromLayoutName(string layoutName)
      {
         return base.GetGeneratedPanelControlNameFromLayoutName(layoutName);
      }      
      #endregion
   }
}
