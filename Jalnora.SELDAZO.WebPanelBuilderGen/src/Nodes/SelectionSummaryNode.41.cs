/*
 * Models a selection summary attached to a grid in a form designer, rendered either as a simple
 * grid or through a referenced dynamic layout web panel. GridSummaryRender is the switch that
 * decides which properties are visible, which icon is shown, and which generator
 * GetAbstractWebForm uses. In dynamic layout mode, UpdateLayoutContent fills the node with
 * SelectionSummaryFieldNode children, one per variable slot of the layout. The transformation
 * methods then rename the layout's "Remove" action variable to the parent grid's
 * SelectedItemRemoveAction variable. Default captions come from the designer settings, and default
 * column counts are read from the layout's own web form XML.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using System.Text;
  using System.Xml;
  using Artech.Architecture.Common.Objects;
  using Artech.Architecture.Common.Services;
  using Artech.Architecture.UI.Framework.Designer;
  using Artech.Common.Properties;
  using Artech.Genexus.Common;
  using Artech.Genexus.Common.Objects;
  using Artech.Genexus.Common.Parts;
  using Jalnora.SELDAZO.Common;
  using Jalnora.SELDAZO.Common.Helpers;
  using Jalnora.SELDAZO.ObjectDesigner;
  using Jalnora.SELDAZO.ObjectDesigner.Commands;
  using Jalnora.SELDAZO.ObjectDesigner.Interop;
  using Jalnora.SELDAZO.ObjectDesigner.UDM;
  using Jalnora.SELDAZO.ObjectDesigner.Types;
  using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
  using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
  using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
  using LanviRa.Resources;
  using Artech.Genexus.Common.Helpers;

  [NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(Icons), ImageProperties = "GridSummaryRender", ManagesChildrenSet = true, InternalNameVisible = false)]
  public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
  {
    public override string ImageName
    {
      get {
        // Every render mode except DynamicLayout shows the "Columns" icon, including Grid and any
        // other enum value.
        return (GridSummaryRender != GridSummaryRender_Enum.DynamicLayout) ? "Columns" : "SelectionSummary";
      }
    }

    public bool CanDeleteChild(BaseDesignerNode child)
    {
      // Returns false for every child, so field children cannot be deleted one by one; the node
      // manages its own child set, as declared in NodeDefinition.
      return false;
    }

    /// <summary>
    /// Drives the visibility of the grid-only and layout-only properties in IsVisibleProperty, the
    /// icon in ImageName, and the branch taken by GetAbstractWebForm.
    /// </summary>
    [NodePropertyDefinition]
    public GridSummaryRender_Enum GridSummaryRender
    {
      get { return GetPropertyValue<GridSummaryRender_Enum>(nameof(GridSummaryRender)); }
      set { SetPropertyValue(nameof(GridSummaryRender), value); }
    }

    /// <summary>
    /// When no value has been set, the framework asks GetDefaultValue, which copies the caption
    /// from the WebPanelDesignerSettings of the designer part.
    /// </summary>
    [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
    public string NoItemsSelectedCaption
    {
      get { return GetPropertyValue<string>(nameof(NoItemsSelectedCaption)); }
      set { SetPropertyValue(nameof(NoItemsSelectedCaption), value); }
    }

    [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]
    public string AllItemsCaption
    {
      get { return GetPropertyValue<string>(nameof(AllItemsCaption)); }
      set { SetPropertyValue(nameof(AllItemsCaption), value); }
    }

    [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]
    public string SelectedItemsCaption
    {
      get { return GetPropertyValue<string>(nameof(SelectedItemsCaption)); }
      set { SetPropertyValue(nameof(SelectedItemsCaption), value); }
    }

    /// <summary>
    /// Shown only in Grid mode; it defaults to the "Image_Action" class and styles the
    /// remove-action column emitted by GetGridAbstractWebForm.
    /// </summary>
    [NodePropertyDefinition, Category("Grid"), BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
    public ClassType RemoveItemActionClass
    {
      get { return GetPropertyValue<ClassType>(nameof(RemoveItemActionClass)); }
      set { SetPropertyValue(nameof(RemoveItemActionClass), value); }
    }

    [NodePropertyDefinition, Category("DynamicLayout"), KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.WeakExternal), BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
    public KBObjectReference DynamicLayout
    {
      get { return GetPropertyValue<KBObjectReference>(nameof(DynamicLayout)); }
      set
      {
        // Stores the new reference and then resets the stored version number to -1, so a number
        // recorded for a previously chosen layout does not carry over.
        SetPropertyValue(nameof(DynamicLayout), value);
        SetPropertyValue(nameof(LastDynamicLayoutStructureVersionNumber), -1);
      }
    }

    /// <summary>
    /// IsVisibleProperty always returns false for this property, so it is kept in the property bag
    /// but never shown to the user.
    /// </summary>
    [NodePropertyDefinition, Category("DynamicLayout"), BaseDesignerNodeVisibleResolver("")]
    public int LastDynamicLayoutStructureVersionNumber
    {
      get { return GetPropertyValue<int>(nameof(LastDynamicLayoutStructureVersionNumber)); }
      set { SetPropertyValue(nameof(LastDynamicLayoutStructureVersionNumber), value); }
    }

    /// <summary>
    /// Its default comes from GetColumnsForScreenSize("multi_columns_xs"); the medium, small and
    /// large counts below use the _md, _sm and _lg keys in the same way.
    /// </summary>
    [NodePropertyDefinition, Category("DynamicLayout"), BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender)), BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
    public int ColumnsExtraSmall
    {
      get { return GetPropertyValue<int>(nameof(ColumnsExtraSmall)); }
      set { SetPropertyValue(nameof(ColumnsExtraSmall), value); }
    }

    [NodePropertyDefinition, Category("DynamicLayout"), BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender)), BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
    public int ColumnsSmall
    {
      get { return GetPropertyValue<int>(nameof(ColumnsSmall)); }
      set { SetPropertyValue(nameof(ColumnsSmall), value); }
    }

    [NodePropertyDefinition, Category("DynamicLayout"), BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender)), BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
    public int ColumnsMedium
    {
      get { return GetPropertyValue<int>(nameof(ColumnsMedium)); }
      set { SetPropertyValue(nameof(ColumnsMedium), value); }
    }

    [NodePropertyDefinition, Category("DynamicLayout"), BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender)), BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
    public int ColumnsLarge
    {
      get { return GetPropertyValue<int>(nameof(ColumnsLarge)); }
      set { SetPropertyValue(nameof(ColumnsLarge), value); }
    }

    /// <summary>
    /// Each caption's visibility depends on what the layout object of the parent grid supports.
    /// Both caption cases need a BaseGridNode ancestor with a ResponsiveLayoutObject, which is
    /// resolved through LayoutObjectCache for the current model.
    /// </summary>
    public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
    {
      switch (propertyName)
      {
        case nameof(SelectedItemsCaption):
        {
          LayoutObject layoutObject = (LayoutObject) LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, (KBModel) FormDesignerPart.Model);
          // Shown when the layout object supports the "selected" variant either as a tab or as a
          // textblock.
          return layoutObject.SupportsSelectionSummarySelectedTab || layoutObject.SupportsSelectionSummarySelectedTextblock;
        }
        case nameof(AllItemsCaption):
        {
          LayoutObject layoutObject = (LayoutObject) LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, (KBModel) FormDesignerPart.Model);
          return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;
        }
        case nameof(DynamicLayout):
        case nameof(ColumnsExtraSmall):
        case nameof(ColumnsSmall):
        case nameof(ColumnsMedium):
        case nameof(ColumnsLarge):
          // All five layout-related properties follow one rule: they are visible only while the
          // render mode is DynamicLayout.
          return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
        case nameof(LastDynamicLayoutStructureVersionNumber):
          return false;
        case nameof(RemoveItemActionClass):
          return GridSummaryRender == GridSummaryRender_Enum.Grid;
      }
      // Any property not listed above, such as GridSummaryRender or NoItemsSelectedCaption, is
      // always visible.
      return true;
    }

    /// <summary>
    /// Returns true with a value for each property it knows. Otherwise it returns false with a null
    /// value, so the caller falls back to its own default. The three captions come from the
    /// designer settings, and the four column counts come from the referenced layout.
    /// </summary>
    public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
    {
      switch (propertyName)
      {
        case nameof(NoItemsSelectedCaption):
          value = ((WebPanelDesignerSettings) ((FormDesignerPart) FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).NoItemsSelectedCaption;
          return true;
        case nameof(AllItemsCaption):
          value = ((WebPanelDesignerSettings) ((FormDesignerPart) FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).AllItemsCaption;
          return true;
        case nameof(SelectedItemsCaption):
          value = ((WebPanelDesignerSettings) ((FormDesignerPart) FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).SelectedItemsCaption;
          return true;
        case nameof(ColumnsMedium):
          value = GetColumnsForScreenSize("multi_columns_md");
          return true;
        case nameof(ColumnsExtraSmall):
          value = GetColumnsForScreenSize("multi_columns_xs");
          return true;
        case nameof(ColumnsSmall):
          value = GetColumnsForScreenSize("multi_columns_sm");
          return true;
        case nameof(ColumnsLarge):
          value = GetColumnsForScreenSize("multi_columns_lg");
          return true;
        case nameof(RemoveItemActionClass):
          // Builds the class from the current model by name each time it is asked for.
          value = new ClassType((KBModel) FormDesignerPart.Model, "Image_Action");
          return true;
        default:
          value = null;
          return false;
      }
    }

    /// <summary>
    /// Reads the layout's web form XML and takes the PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute of
    /// the first grid element. That attribute holds a second XML document, where it looks for the
    /// Property whose Name equals propName and parses its Value. For example, a Property with Name
    /// "multi_columns_md" and Value "3" yields 3. It returns 1 when no layout is set, the attribute
    /// is absent, or the property is not found.
    /// </summary>
    private int GetColumnsForScreenSize(string propName)
    {
      if (DynamicLayout != null)
      {
        string str = (string) DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.LoadXml(str);
        XmlAttribute xmlAttribute = xmlDocument.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
        if (xmlAttribute != null)
        {
          string innerXml = (string) xmlAttribute.Value;
          XmlDocument xmlDocument1 = new XmlDocument();
          xmlDocument1.LoadXml(innerXml);
          // propName is placed inside an XPath string literal; the only callers pass the fixed
          // multi_columns_* keys.
          XmlNode xmlNode = xmlDocument1.SelectSingleNode("//Property/Name[text()='" + propName + "']");
          if (xmlNode != null)
            return int.Parse(xmlNode.ParentNode.SelectSingleNode("./Value").InnerText);
        }
      }
      return 1;
    }

    #region IAbstractWebFormGenerator Members

    public string GetAbstractWebForm(WebFormPart webFormPart)
    {
      // Render values other than Grid and DynamicLayout produce no web form (null).
      switch (GridSummaryRender)
      {
        case GridSummaryRender_Enum.Grid:
          return GetGridAbstractWebForm(webFormPart);
        case GridSummaryRender_Enum.DynamicLayout:
          return GetDynamicLayoutAbstractWebForm(webFormPart);
        default:
          return null;
      }
    }

    /// <summary>
    /// Delegates to the referenced layout's designer root, passing this node as the content source
    /// and the empty rename map from GetMethodNameTransformationMap. DynamicLayout must be set
    /// before calling.
    /// </summary>
    public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
    {
      LayoutDefinitionRootNode layoutDefinition = (LayoutDefinitionRootNode) DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
      Dictionary<string, string> map = GetMethodNameTransformationMap(layoutDefinition);

      return layoutDefinition.GetGridAbstractWebForm(this, FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, map);
    }

    /// <summary>
    /// Builds simple grid markup in a fixed order: the grid opening, the remove-action variable
    /// column, one entry per field child, hidden columns for uncovered selected key items, and the
    /// grid closing.
    /// </summary>
    private string GetGridAbstractWebForm(WebFormPart webFormPart)
    {
      StringBuilder sb = new StringBuilder();
      BaseGridNode baseGridNode = GetParent<BaseGridNode>();

      string str2;
      // A GridNode parent supplies its own theme; any other BaseGridNode kind uses the
      // "Grid_WorkWith" theme.
      switch (baseGridNode)
      {
        case GridNode _:
          str2 = baseGridNode.Theme.ToString();
          break;
        default:
          str2 = "Grid_WorkWith";
          break;
      }
      string theme = str2;
      sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid((string) baseGridNode.GetControlNameFromId("SelectedItemsGrid"), theme));

      sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable((string) baseGridNode.GetVariableNameFromId("SelectedItemRemoveAction"), this.RemoveItemActionClass.ToString(), string.Empty));

      foreach (SelectionSummaryFieldNode field in GetChildrenByType<SelectionSummaryFieldNode>())
        field.AppendAbstractGridWebForm(sb, webFormPart);

      // A selected key item that no field child refers to still gets a column, emitted with
      // ColVisible false. This gives every selected key a column in the summary grid;
      // GetInvisibleVariables uses the same filter.
      foreach (IGridItem k in baseGridNode.GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => (object) f.GetRelatedGridField() != k)))
      {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary["ColVisible"] = false;
        sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable((string) k.SelectionSummaryVariableName, null, null, null, dictionary));
      }

      sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSimpleGrid());

      return sb.ToString();
    }

    internal bool RequiresDeleteActionVariable()
    {
      // && binds tighter than ||, so Grid mode always needs the variable, while DynamicLayout mode
      // needs it only when the layout defines a "Remove" action.
      return GridSummaryRender == GridSummaryRender_Enum.Grid || GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && this.LayoutHasRemoveAction();
    }

    private bool LayoutHasRemoveAction()
    {
      // Looks for an action node with InternalName "Remove" under the UI elements node of the
      // referenced layout; returns false when no layout is referenced.
      if (DynamicLayout != null)
      {
        LayoutDefinitionUIElementsNode childByType = ((BaseDesignerNode) ((LayoutDefinitionRootNode) DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement))?.GetChildByType<LayoutDefinitionUIElementsNode>();
        return childByType.GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
      }
      return false;
    }

    /// <summary>
    /// Runs only in DynamicLayout mode with a layout set. For every variable slot in the layout
    /// without a field child, it adds a new field and picks a grid field by the slot's preferences
    /// in this order: primary key, description attribute, image attribute, domain. Each later
    /// preference runs only while GridFieldName is still empty, so the later ones act as fallbacks.
    /// </summary>
    internal void UpdateLayoutContent()
    {
      if (this.GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout || this.DynamicLayout == null)
        return;
      BaseGridNode gridNode = this.GetParent<BaseGridNode>();
      LayoutDefinitionUIElementsNode uiElementsNode = this.GetUIElementsNode();
      KBModel model = (KBModel) this.FormDesignerPart.Model;
      foreach (LayoutDefinitionVariableNode definitionVariableNode in uiElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
      {
        // Skips slots already claimed by a field whose LayoutSlotName matches, so repeated calls
        // add no duplicate fields.
        if (!this.GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != definitionVariableNode.InternalName))
          continue;

        SelectionSummaryFieldNode summaryFieldNode = new SelectionSummaryFieldNode(this, (FormDesignerPart) this.FormDesignerPart);
        summaryFieldNode.LayoutSlotName = definitionVariableNode.InternalName;

        if (definitionVariableNode.PreferPrimaryKey)
        {
          summaryFieldNode.GridFieldName = gridNode.GetSelectedKeyItems().First().InternalName;
        }
        else if (definitionVariableNode.PreferDescriptionAttribute)
        {
          // With a base table, it matches the base transaction's description attribute against the
          // grid attributes by entity key.
          if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
          {
            if (gridNode.BaseTrn != null)
            {
              Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute) (gridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
              IGridAttributeNode attributeNode = gridNode.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == descriptionAttribute.Key);
              summaryFieldNode.GridFieldName = attributeNode != null ? attributeNode.InternalName : null;
            }
          }
          else if (gridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && gridNode.BaseTrn != null)
          {
            Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute) (gridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
            IGridVariableNode variableNode = gridNode.GridVariables.FirstOrDefault(@var => @var.BasedOn.BasedOn == BasedOnType.Attribute && @var.BasedOn.ObjKey == descriptionAttribute.Key);
            summaryFieldNode.GridFieldName = variableNode != null ? variableNode.InternalName : null;
          }
          // If nothing matched, the first grid item whose data type is one of the three listed
          // types is used.
          if (string.IsNullOrEmpty(summaryFieldNode.GridFieldName))
            summaryFieldNode.GridFieldName = gridNode.GridItems.FirstOrDefault(a => a.DataType == (eDBType) 5 || a.DataType == (eDBType) 13 || a.DataType == (eDBType) 8)?.InternalName;
        }

        // Reached only when no field has been chosen yet. It resolves the base transaction's image
        // attribute the same way as the description attribute, skipping the lookup when the
        // transaction has no image attribute.
        if (string.IsNullOrEmpty(summaryFieldNode.GridFieldName) && definitionVariableNode.PreferImageAttribute)
        {
          if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable && gridNode.BaseTrn != null)
          {
            Jalnora.Genexus.Common.Objects.Attribute imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute) (gridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
            if (imageAttribute != null)
            {
              IGridAttributeNode attributeNode = gridNode.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == imageAttribute.Key);
              summaryFieldNode.GridFieldName = attributeNode != null ? attributeNode.InternalName : null;
            }
          }
          else if (gridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && gridNode.BaseTrn != null)
          {
            Jalnora.Genexus.Common.Objects.Attribute imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute) (gridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
            if (imageAttribute != null)
            {
              IGridVariableNode variableNode = gridNode.GridVariables.FirstOrDefault(@var => @var.BasedOn.BasedOn == BasedOnType.Attribute && @var.BasedOn.ObjKey == imageAttribute.Key);
              summaryFieldNode.GridFieldName = variableNode != null ? variableNode.InternalName : null;
            }
          }
          if (string.IsNullOrEmpty(summaryFieldNode.GridFieldName))
            summaryFieldNode.GridFieldName = gridNode.GridItems.FirstOrDefault(a => a.DataType == (eDBType) 7)?.InternalName;
        }

        // Tries three sources in turn: grid attributes whose domain is the preferred one, then
        // grid variables based on that domain, then any grid item with the domain's data type.
        if (string.IsNullOrEmpty(summaryFieldNode.GridFieldName) && definitionVariableNode.PreferAttributesBasedOnDomain != null)
        {
          Domain domain = definitionVariableNode.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
          if (domain != null)
          {
            summaryFieldNode.GridFieldName = gridNode.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain)?.InternalName;
            summaryFieldNode.GridFieldName = !string.IsNullOrEmpty(summaryFieldNode.GridFieldName) ? summaryFieldNode.GridFieldName : gridNode.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == definitionVariableNode.PreferAttributesBasedOnDomain.ObjKey)?.InternalName;
            summaryFieldNode.GridFieldName = !string.IsNullOrEmpty(summaryFieldNode.GridFieldName) ? summaryFieldNode.GridFieldName : gridNode.GridItems.FirstOrDefault(v => v.DataType == domain.Type)?.InternalName;
          }
        }

        // The field is added even when no grid field matched, in which case its GridFieldName
        // stays empty or null.
        this.AddNewChild((BaseDesignerNode) summaryFieldNode);
      }
    }

    private LayoutDefinitionUIElementsNode GetUIElementsNode()
    {
      // Returns null when the layout's designer root is not a LayoutDefinitionRootNode.
      return (this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
    }

    public string LayoutSlotName
    {
      // This node itself fills the "Remove" slot; GetContentNodes lists it alongside the field
      // children, and the transformations look up the action by the same name.
      get {  return "Remove";  }
    }

    public string GetGridControlName()
    {
      // The same control id is used by GetGridAbstractWebForm when it opens the simple grid.
      return (string) this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
    }

    public string GetMultirowIsSelectedVariableName()
    {
      return (string) null;
    }

    public bool ImplementsGrid()
    {
      return true;
    }

    public bool HasRowSelection()
    {
      return false;
    }

    public bool HasActions()
    {
      return false;
    }

    public string GetUserRegionControlName()
    {
      // For an InternalName of "Summary1", the result is "Summary1_UserRegion".
      return InternalName + "_UserRegion";
    }

    public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
    {
      // For a parent "Grid1" and a layoutName of "Card", the result is
      // "Grid1_SelectionSummary_Card".
      return Parent.InternalName + "_SelectionSummary_" + layoutName;
    }

    public IEnumerable<string> GetInvisibleAttributes(
      IEnumerable<string> slotsInWebForm)
    {
      return Enumerable.Empty<string>();
    }

    /// <summary>
    /// slotsInWebForm is ignored here. The result lists the summary variable name of each selected
    /// key item that no field child refers to, the same items hidden in the grid form.
    /// </summary>
    public IEnumerable<string> GetInvisibleVariables(
      IEnumerable<string> slotsInWebForm)
    {
      return this 
        .GetParent<BaseGridNode>()
        .GetSelectedKeyItems()
        .Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => (object) f.GetRelatedGridField() != k))
        .Select<IGridItem, string>((Func<IGridItem, string>) (k => (string) k.SelectionSummaryVariableName));
    }

    public string GetInvisibleControlsSectionName()
    {
      return (string) this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
    }

    public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
    {
      // Yields the children that implement IDynamicLayoutContentNode and have a non-empty
      // LayoutSlotName, followed by this node last.
      return Enumerable.Cast<IDynamicLayoutContentNode>(Enumerable.Append<BaseDesignerNode>((IEnumerable<BaseDesignerNode>) Enumerable.Where<BaseDesignerNode>((IEnumerable<BaseDesignerNode>) base.Children, (Func<BaseDesignerNode, bool>) (c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((string) (c as IDynamicLayoutContentNode).LayoutSlotName))), (BaseDesignerNode) this));
    }

    public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
    {
      return (string) this.GetParent<BaseGridNode>().GetVariableNameFromId(id);
    }

    public Dictionary<string, string> GetMethodNameTransformationMap(
      LayoutDefinitionRootNode layoutDefinitionRootNode)
    {
      // Always empty, so no method names in the layout are renamed for this content.
      return new Dictionary<string, string>();
    }

    public int GetColumnsExtraSmall()
    {
      return this.ColumnsExtraSmall;
    }

    public int GetColumnsSmall()
    {
      return this.ColumnsSmall;
    }

    public int GetColumnsMedium()
    {
      return this.ColumnsMedium;
    }

    public int GetColumnsLarge()
    {
      return this.ColumnsLarge;
    }

    /// <summary>
    /// Finds the layout child named "Remove". For every XML node matched by its variable XPath, it
    /// points the "attribute" value at "&amp;" plus the grid's SelectedItemRemoveAction variable.
    /// It does nothing when the layout has no such action.
    /// </summary>
    public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
    {
      LayoutDefinitionActionNode definitionActionNode = (LayoutDefinitionActionNode) Enumerable.FirstOrDefault<BaseDesignerNode>((IEnumerable<BaseDesignerNode>) layoutNode.Children, (Func<BaseDesignerNode, bool>) (n => n.InternalName == "Remove"));
      if (definitionActionNode == null)
        return;
      foreach (XmlNode node in xml.SelectNodes(definitionActionNode.VariableXpathSearchExpression))
        node.Attributes["attribute"].Value = "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
    }

    public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
    {
    }

    /// <summary>
    /// Maps the layout's Remove action variable "&amp;&lt;Action variable&gt;" to the grid's
    /// "&amp;&lt;SelectedItemRemoveAction variable&gt;". Dictionary.Add throws if that key is
    /// already present, so each map should receive this entry once.
    /// </summary>
    public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
    {
      DynamicLayoutActionNode layoutActionNode = Enumerable.FirstOrDefault<DynamicLayoutActionNode>(layoutNode.GetChildrenByType<DynamicLayoutActionNode>(), (Func<DynamicLayoutActionNode, bool>) (a => a.InternalName == "Remove"));
      if (layoutActionNode == null)
        return;
      variableNameMap.Add("&" + layoutActionNode.GetVariableNameFromId("Action"), "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
    }
    #endregion
    #region IGetCommands implementation

    public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
    {
      // Exposes a single command, which opens the referenced layout.
      yield return (IBaseDesignerNodeCommand) new CommandOpenLayout();
    }

    #endregion

    /// <summary>
    /// Only acts in DynamicLayout mode. First it emits SetEmpty calls for the empty variables of
    /// fields not tied to a grid field. Then it appends the layout's Load event source, mapped for
    /// this content, between start and end marker comments. The Load block is skipped when the
    /// mapped code is blank after trimming.
    /// </summary>
    internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
    {
      if (this.GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
      {
        foreach (SelectionSummaryFieldNode child in this.GetChildrenByType<SelectionSummaryFieldNode>().Where<SelectionSummaryFieldNode>((Func<SelectionSummaryFieldNode, bool>) (f => !f.IsRelatedToGridField())))
          sb.AppendLine("&" + child.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
        LayoutDefinitionUIElementsNode uiElementsNode = this.GetUIElementsNode();
        LayoutDefinitionRootNode elementsNode = (LayoutDefinitionRootNode) uiElementsNode.FormDesignerPart.RootElement;
        // Calls GetMappedSource with this node as the ILayoutContent, so the layout's names are
        // resolved through this node's transformation methods.
        string code = (string) (uiElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(elementsNode.GetStandardEventNameSourceFromId("Load"), (ILayoutContent) this);
        if (!string.IsNullOrEmpty(code.Trim()))
        {
          sb.AppendLine();
          sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", this.DynamicLayout.GetName(this.FormDesignerPart.Model)));
          sb.AppendLine(code);
          sb.AppendLine(string.Format("//- Code inherited form layout {0} end", this.DynamicLayout.GetName(this.FormDesignerPart.Model)));
        }
      }
    }

    public override int GetHelpPageId()
    {
      return 21512;
    }
  }
}
