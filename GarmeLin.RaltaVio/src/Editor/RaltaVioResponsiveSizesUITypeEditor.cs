namespace GarmeLin.RaltaVio.Editor {
  using System;
  using System.Collections.Generic;
  using System.Drawing.Design;
  using System.Linq;
  using System.Windows.Forms;
  using System.ComponentModel;
  using Artech.Architecture.UI.Framework.Services;
  using Artech.Genexus.Common.CustomTypes;
  using Artech.Packages.Patterns.Objects;
  using Artech.Packages.Patterns.WorkWithDevices.Custom;
  using Artech.Architecture.Common.Objects;

  using Artech.Common.Collections;
  using GarmeLin.SELDAZO.Common;
  using GarmeLin.SELDAZO.Common.Item;
  using GarmeLin.SELDAZO.Common.Helpers.Form;
  using GarmeLin.RaltaVio.Helpers;

  /// <summary>
  /// UITypeEditor to edit the responsive sizes property of the prompt nodes
  /// </summary>
  public class RaltaVioResponsiveSizesUITypeEditor : UITypeEditor {
    /// <summary>
    /// Node types whose description may carry a label and so get the '+' prefix.
    /// </summary>
    static string[] variableTypes = new[] { 
                      "FilterAttribute",
                      "Attribute", 
                      "Variable",
                      "VariableInFormSection",
                     };
    /// <summary>
    /// Containers that hold the descriptionsLayout setting; the upward search stops at the first of
    /// these.
    /// </summary>
    static string[] noSkipContainers = new[] { 
                      "AttributesInFormSection", //to be able to change a variable inside a form section 
                      "Filter",  //To be able to change a variable inside the filter section 
                      "AdvancedFilters" //to be able to change a variable inside the filter section                   
                     };          
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      ResponsiveSizes currentValue = value as ResponsiveSizes;

      // When value is not ResponsiveSizes, currentValue is null and the editor control receives
      // null.
      using (ResponsiveSizesEditorControl responsiveConfig = new ResponsiveSizesEditorControl(currentValue, GetRowCells(context))) {
        responsiveConfig.StartPosition = FormStartPosition.CenterParent;
        DialogResult result = UIServices.Environment.ShowModalDialog(responsiveConfig);
        if (result == DialogResult.OK) {
          // On cancel, value keeps the incoming object, so the copy below reproduces the original
          // sizes.
          value = responsiveConfig.Value;
        }
      }

      // The result is always a new RaltaVioResponsiveSizes holding a copy of the values, never
      // the edited object itself.
      GarmeLin.SELDAZO.Common.CommonElements.RaltaVioResponsiveSizes type = new GarmeLin.SELDAZO.Common.CommonElements.RaltaVioResponsiveSizes();
      type.Values.Clear();
      // If value is not a ResponsiveSizes, the cast yields null and this throws.
      type.Values.AddRange((value as ResponsiveSizes).Values);
      return type;
    }

    /// <summary>
    /// Returns a string array for the element with row values calculated from its children
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public string[][] GetRowCells(ITypeDescriptorContext context) {
      // The instance must be the attributes of a pattern element; any other instance makes this a
      // null dereference.
      PatternInstanceElement element = (context.Instance as PatternInstanceElementAttributes).Element;

      // Column nodes form a single row, while other nodes are laid out as a table of rows and
      // cells.
      if (element.Type == "Columns" || element.Type == "ColumnsFilters")
        return GetRowCellsForColumnsNodes(element);

      return GetRowCellsForAttributesNodes(element);
    }

    /// <summary>
    /// Returns the row cells of the table formed by the elements of the given node
    /// </summary>
    private static string[][] GetRowCellsForAttributesNodes(PatternInstanceElement element) {
      IBaseCollection<IK2BInstanceElement> elements = TabularAbstractFormHelper.GetTableElements(element);
      // Must run before the rows are built, since forcing display can change which filter
      // attributes end up in the table.
      UpdateForceDisplayInProperty(element, elements);

      var rows = TabularWebFormHelper.GetTableRows(elements);
      // A table with no element in any cell yields null rather than an array of empty rows.
      if (rows.SelectMany(row => row).SelectMany(cell => cell).Any()) {
        // GetNoSkipContainer may return null when no such ancestor exists, which would throw here.
        string descriptionLayout = (string)GetNoSkipContainer(element).Attributes["descriptionsLayout"];
        KBModel model = element.Instance.Model;
        string[][] rowCells = new string[rows.Count][];
        int rowsIdx = 0;
        foreach (var row in rows) {
          rowCells[rowsIdx] = new string[row.Count];

          int cellsIdx = 0;
          foreach (var cell in row) {
            // Each cell becomes one string, for example "+Name - Code" for a labelled cell holding
            // two items.
            rowCells[rowsIdx][cellsIdx] = TryGetCellDescription(cell, descriptionLayout, model);
            cellsIdx++;
          }
          rowsIdx++;
        }
        return rowCells;
      }
      return null;
    }

    /// <summary>
    /// When the filter hosting the element sits beside an attributes node, the filter attributes are forced to be displayed
    /// </summary>
    /// <param name="elements"></param>
    private static void UpdateForceDisplayInProperty(PatternInstanceElement element, IEnumerable<IK2BInstanceElement> elements) {
      PatternInstanceElement hostElement = element;
      // Walks up to the nearest Filter ancestor, or null when there is none.
      while(hostElement != null && hostElement.Type != "Filter")
        hostElement = hostElement.Parent;

      // Applies only when the Filter has a sibling named Attributes; hostElement.Parent is assumed
      // non-null.
      if (hostElement != null && hostElement.Parent.Children.Any(child => child.Type == "Attributes")) {
        foreach (FilterAttributeElement child in elements.OfType<FilterAttributeElement>()) {
          child.ForceDisplayInPropertyValidity = true;
        }
      }
    }

    /// <summary>
    /// Concatenates the descriptions found in the cell with the ' - ' separator.
    /// 
    /// If the cell has a label, it will be a '+' prefix to identify it.
    /// </summary>
    private static string TryGetCellDescription(List<IK2BInstanceElement> cell, string descriptionLayout, KBModel model) {
      // A label prefix '+' is added only once per cell, based on its first element.
      return ((DataCellHasLabel(cell, descriptionLayout)) ? "+" : "") +
        string.Join(" - ", cell.Select(child => GetBareDescription(child, model)).ToArray());
    }

    /// <summary>
    /// Returns the bare description of a data element, if the element is data element
    /// Might include variables and grids
    /// </summary>
    /// <param name="child"></param>
    /// <returns></returns>
    private static string GetBareDescription(IK2BInstanceElement child, KBModel model) {

      // Position items need the model to describe themselves; tabular components do not.
      if (child is IElementRelativePositionItem) {
        return (child as IElementRelativePositionItem).GetResponsiveSizesDescription(model);
      }

      if (child is ITabularSectionComponent) {
        return (child as ITabularSectionComponent).GetResponsiveSizesDescription();
      }

      // return empty in case of other elements
      return "";
    }

    /// <summary>
    /// When the data cell has a description and its not none (meaning hidden by layout)
    /// a label is expected to be shown. 
    /// In that case Work Desk might or might not show the label depending on a css, so we need to force the label to be shown down the road,
    /// on a later stage we are using a '+' prefix to indicate it internally.
    /// 
    /// In order to detect the label we are assuming the first element
    /// is the one thats going to have the label, so basically this equals to <seealso cref="DataItemHasLabel(PatternInstanceElement)"/>
    /// </summary>
    private static bool DataCellHasLabel(List<IK2BInstanceElement> cell, string descriptionLayout) {

      // An empty cell never has a label.
      if (cell.Count >= 1) {
        IK2BInstanceElement child = cell.First();
        if (child is IElementRelativePositionItem) {
          IElementRelativePositionItem item = child as IElementRelativePositionItem;
          // A null layout means no label, unlike DataItemHasLabel, where a missing container or
          // layout still allows one.
          return descriptionLayout != null &&
            descriptionLayout != "Top" &&
            !string.IsNullOrEmpty(item.GetDescription());
        }
        return false;
      }
      return false;
    }


    /// <summary>
    /// When the data item has a description and its not none (meaning hidden by layout)
    /// a label is expected to be shown. 
    /// In that case Work Desk might or might not show the label depending on a css, so we need to force the label to be shown down the road,
    /// on a later stage we are using a '+' prefix to indicate it internally.
    /// </summary>
    private static bool DataItemHasLabel(PatternInstanceElement child) {
      if (variableTypes.Contains(child.Type)) {
        PatternInstanceElement container = GetNoSkipContainer(child);
        // A label counts unless the container's layout is explicitly "Top".
        if (container == null || 
          container.Attributes["descriptionsLayout"] == null ||
          "Top" != (string)container.Attributes["descriptionsLayout"]) {

          //label can not be none
          return !string.IsNullOrEmpty((string)child.Attributes["description"]);
        }
      }
      return false;
    }

    /// <summary>
    /// Tries to get the variable description, preppending it with '+' when it has a label
    /// </summary>
    private static string TryGetElementDescription(PatternInstanceElement child) {
      // Fallback order: name, description, controlName, ControlName, title, Id; an empty string if
      // all of these are empty.
      return ((DataItemHasLabel(child)) ? "+" : "") +
        ((!string.IsNullOrEmpty((string)child.Attributes["name"])) ? (string)child.Attributes["name"] :
          ((!string.IsNullOrEmpty((string)child.Attributes["description"])) ? (string)child.Attributes["description"] :
          ((!string.IsNullOrEmpty((string)child.Attributes["controlName"])) ? (string)child.Attributes["controlName"] :
          ((!string.IsNullOrEmpty((string)child.Attributes["ControlName"])) ? (string)child.Attributes["ControlName"] :
          ((!string.IsNullOrEmpty((string)child.Attributes["title"])) ? (string)child.Attributes["title"] :
          ((!string.IsNullOrEmpty((string)child.Attributes["Id"])) ? (string)child.Attributes["Id"] :
          ""))))));
    }

    /// <summary>
    /// Returns a single row with a cell for each child of the columns node
    /// </summary>
    private static string[][] GetRowCellsForColumnsNodes(PatternInstanceElement element) {
      string[][] rowCell = new string[1][];
      List<string> cellList = new List<string>(); //Each child we add is a cell
      // Yields one cell per child in order; a node without children gives one row with no cells.
      foreach (PatternInstanceElement child in element.Children) {
        cellList.Add(TryGetElementDescription(child));
      }
      rowCell[0] = cellList.ToArray();
      return rowCell;
    }

    /// <summary>
    /// Returns the closest node that will not skip a non visible node in the web preview
    /// 
    /// It is used for example to provide a description for a skip-able component with the properties of
    /// its host.
    /// 
    /// <see cref="noSkipContainers"/>
    /// </summary>
    private static PatternInstanceElement GetNoSkipContainer(PatternInstanceElement element) {
      PatternInstanceElement container = element;
      // The element itself counts when its own type is in the list.
      while (container != null && !noSkipContainers.Contains(container.Type)) {
        container = container.Parent;
      }
      return container;
    }
  }
}
