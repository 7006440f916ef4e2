 /*
  * Turns the child nodes of a pattern instance element into typed instance elements. Each child's
  * Type string picks a concrete element class. That element is created, filled through LoadFrom
  * and appended to a new collection in the children's order. Children with any other Type are
  * skipped without notice, so the result can be shorter than element.Children.
  */
 using Artech.Common.Collections;
 using Artech.Packages.Patterns.Objects;
 using GarmeLin.SELDAZO.Common;

 namespace GarmeLin.GarroTix.Helpers
{
    static class TabularAbstractFormHelper
    {
        /// <summary>
        /// Returns a fresh collection on each call. An element with no children yields an empty
        /// collection, not null.
        /// </summary>
        public static IBaseCollection<IK2BInstanceElement> GetTableElements(PatternInstanceElement element)
        {
            IBaseCollection<IK2BInstanceElement> children = new BaseCollection<IK2BInstanceElement>();
            foreach (var child in element.Children)
            {
                // The string switch matches exactly and case-sensitively, so a Type such as
                // "attribute" matches no case and is dropped. Supporting a new child type means
                // adding a case here.
                switch (child.Type)
                {
                    // Every case follows the same steps: create the element, LoadFrom the raw
                    // child, then Add. Because LoadFrom runs first, an element is already loaded
                    // when it enters the collection.
                    case "Attribute":
                        AttributeElement attribute = new AttributeElement();
                        attribute.LoadFrom(child);
                        children.Add(attribute);
                        break;
                    case "Variable":
                        VariableElement variable = new VariableElement();
                        variable.LoadFrom(child);
                        children.Add(variable);
                        break;                  
                    case "Group":
                        GroupElement group = new GroupElement();
                        group.LoadFrom(child);
                        children.Add(group);
                        break;
                    case "Columns":
                        ColumnsElement columns = new ColumnsElement();
                        columns.LoadFrom(child);
                        children.Add(columns);
                        break;
                    case "Tabs":
                        TabsElement Tabs = new TabsElement();
                        Tabs.LoadFrom(child);
                        children.Add(Tabs);
                        break;
                    case "VariableInFormSection":
                        VariableInFormSectionElement VariableInFormSectionElement = new VariableInFormSectionElement();
                        VariableInFormSectionElement.LoadFrom(child);
                        children.Add(VariableInFormSectionElement);
                        break;
                    case "LineSeparator":
                        LineSeparatorElement LineSeparatorElement = new LineSeparatorElement();
                        LineSeparatorElement.LoadFrom(child);
                        children.Add(LineSeparatorElement);
                        break;
                    // The filter types, FilterAttribute through AdvancedFilters, have their own
                    // element classes. These are separate from the similarly named Group, Columns
                    // and Tabs classes above.
                    case "FilterAttribute":
                        FilterAttributeElement filterAttribute = new FilterAttributeElement();
                        filterAttribute.LoadFrom(child);
                        children.Add(filterAttribute);
                        break;
                    case "LineSeparatorFilters":
                        LineSeparatorFiltersElement lineSeparatorFiltersElement = new LineSeparatorFiltersElement();
                        lineSeparatorFiltersElement.LoadFrom(child);
                        children.Add(lineSeparatorFiltersElement);
                        break;
                    case "GroupFilters":
                        GroupFiltersElement groupFilters = new GroupFiltersElement();
                        groupFilters.LoadFrom(child);
                        children.Add(groupFilters);
                        break;
                    case "ColumnsFilters":
                        ColumnsFiltersElement columnsFilters = new ColumnsFiltersElement();
                        columnsFilters.LoadFrom(child);
                        children.Add(columnsFilters);
                        break;
                    case "TabsFilters":
                        TabsFiltersElement tabsFilters = new TabsFiltersElement();
                        tabsFilters.LoadFrom(child);
                        children.Add(tabsFilters);
                        break;
                    case "AdvancedFilters":
                        AdvancedFiltersElement advancedFiltersElement = new AdvancedFiltersElement();
                        advancedFiltersElement.LoadFrom(child);
                        children.Add(advancedFiltersElement);
                        break;

                }
            }

            // Children whose Type matched no case are missing here, and no warning is written.
            return children;
        }
    }
}
