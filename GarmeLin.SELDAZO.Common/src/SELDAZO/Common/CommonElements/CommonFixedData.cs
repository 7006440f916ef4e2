/*
 * Renders the fixed-data attributes of an instance as classic HTML or as an abstract layout, split
 * into a leading first row and everything after it. GetFirstRow takes the leading run of items
 * that have a relative position other than None, and GetRemovingFirstRow drops that many items
 * from the front. The first-row renderers put each of those items in its own cell with the
 * fixed-data theme class. ToHtml and ToAbstractLayout render the remaining items as one section.
 * DefineVariablesAttAsVars adds variable definitions for every attribute.
 */
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GarmeLin.SELDAZO.Common.CommonElements;
using WebLayoutHelper = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
    public abstract class CommonFixedData
    {
        public abstract CommonAttributesInFormSection GetAttributes();

        /// <summary>
        /// The theme is resolved through this object cast to IK2BInstanceElement and its Instance
        /// cast to IGetObjectTheme. A subclass that lacks either interface makes the `as` yield
        /// null, and the call then throws NullReferenceException.
        /// </summary>
        private IFixedDataTheme GetIFixedDataTheme()
        {
            return (((this as IK2BInstanceElement).Instance as IGetObjectTheme).GetObjectTheme<IFixedDataTheme>(this as IK2BInstanceElement));
        }

        /// <summary>
        /// Unlike ToAbstractLayout, this always emits the container table, even when no items are
        /// left after the first row.
        /// </summary>
        public string ToHtml(ItemInForm itemInForm)
        {

            StringBuilder sb = new StringBuilder();

            sb.Append(WebForm.BeginTable("SELDAZOTableBottomFixedDataContainer", GetIFixedDataTheme().TableBottomFixedData));

            sb.Append("<TR>");
            sb.Append("<TD>");

            sb.Append(TabularWebFormHelper.PutSection(GetRemovingFirstRow(), itemInForm));

            sb.Append("</TD>");
            sb.Append("</TR>");

            sb.Append(WebForm.EndTable());

            return sb.ToString();

        }

        public string ToAbstractLayout(ItemInForm itemInForm)
        {
            // When nothing follows the first row this returns null rather than an empty string, so
            // callers must handle null.
            if (GetRemovingFirstRow().Any<IK2BInstanceElement>())
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, "SELDAZOTableBottomFixedDataContainer", GetIFixedDataTheme().TableBottomFixedData ));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                // GetRemovingFirstRow is called twice in this method, and each call rebuilds the
                // first row from GetAttributes.
                TabularWebFormHelper.GenerateResponsiveAttributesInFormSection("SELDAZOTableBottomFixedDataTable", null, GetRemovingFirstRow(), sb, itemInForm);

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());

                sb.Append(WebLayoutHelper.EndTable());

                return sb.ToString();
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// asVariable selects HtmlVariableValue with the given suffix instead of HtmlValue. Every
        /// cell receives the same parameters dictionary carrying the fixed-data attribute theme
        /// class.
        /// </summary>
        public string ToHtmlFirstRow(bool asVariable, string fixedDataAttAsVariableSuffix)
        {
            StringBuilder sb = new StringBuilder();

            IFixedDataTheme fixedDataTheme = GetIFixedDataTheme();

            sb.Append(WebForm.BeginTable("SELDAZOTableFirstRowFixedDataContainer", fixedDataTheme.TableFirstRowFixedData));

            sb.Append("<TR>");

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("ThemeClass", fixedDataTheme.AttributeInFixedData);

            bool hasprints = false;
            foreach (IElementRelativePositionItem itemInForm in GetFirstRow().OfType<IElementRelativePositionItem>())
            {
                sb.Append("<TD>");

                if (asVariable)
                {
                    sb.Append(itemInForm.HtmlVariableValue(parameters, fixedDataAttAsVariableSuffix));
                }
                else
                {
                    sb.Append(itemInForm.HtmlValue(parameters));
                }

                sb.Append("</TD>");

                hasprints = true;
            }

            // A row with no positioned items still gets one empty cell, so the row is never empty.
            if (!hasprints)
            {
                sb.Append("<TD></TD>");
            }

            sb.Append("</TR>");

            sb.Append(WebForm.EndTable());

            return sb.ToString();
        }

        public string ToAbstractLayoutFirstRow(bool asVariable, string fixedDataAttAsVariableSuffix)
        {
            StringBuilder sb = new StringBuilder();

            IFixedDataTheme fixedDataTheme = GetIFixedDataTheme();

            sb.Append(WebLayoutHelper.BeginTable("SELDAZOTableFirstRowFixedDataContainer", fixedDataTheme.TableFirstRowFixedData));
            sb.Append(WebLayoutHelper.BeginTableRow());


            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("ThemeClass", fixedDataTheme.AttributeInFixedData);
            // Unlike the HTML variant, the abstract layout also passes labelPosition None to every
            // first-row item.
            parameters["labelPosition"] = "None";

            bool hasprints = false;
            foreach (IElementRelativePositionItem itemInForm in GetFirstRow().OfType<IElementRelativePositionItem>())
            {
                sb.Append(WebLayoutHelper.BeginTableCell());

                if (asVariable)
                {
                    sb.Append(itemInForm.AbstractLayoutVariableValue(parameters, fixedDataAttAsVariableSuffix));
                }
                else
                {
                    sb.Append(itemInForm.AbstractLayoutValue(parameters));
                }

                sb.Append(WebLayoutHelper.EndTableCell());

                hasprints = true;
            }

            // The empty cell mirrors the HTML variant, so a first row with no items still holds
            // one cell.
            if (!hasprints)
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.EndTableRow());

            sb.Append(WebLayoutHelper.EndTable());

            return sb.ToString();
        }

        /// <summary>
        /// Scanning stops at the first item that is not positioned or whose position is None, so
        /// the result is always a prefix. For example, items A and B positioned, C with None and D
        /// positioned give [A, B]; D is left out because the scan already ended at C.
        /// </summary>
        public IBaseCollection<IK2BInstanceElement> GetFirstRow()
        {
            BaseCollection<IK2BInstanceElement> returnBaseCollection = new BaseCollection<IK2BInstanceElement>();

            foreach (IK2BInstanceElement item in GetAttributes().IItems)
            {
                if (!(item is IElementRelativePositionItem))
                {
                    return returnBaseCollection;
                }

                IElementRelativePositionItem rItem = item as IElementRelativePositionItem;

                if (rItem.GetElementRelativePosition() == ElementRelativePositionEnum.None)
                {
                    return returnBaseCollection;
                }

                returnBaseCollection.Add(rItem as IK2BInstanceElement);

            }

            return returnBaseCollection;
        }

        /// <summary>
        /// The method relies on the first row being a prefix, and skips that many items by
        /// counting. For example, with four items and a first row of two, cont takes the values 1
        /// and 2 for the skipped items, then 3 and 4 are added, which gives [C, D].
        /// </summary>
        public IBaseCollection<IK2BInstanceElement> GetRemovingFirstRow()
        {
            IBaseCollection<IK2BInstanceElement> firstRow = GetFirstRow();

            if (firstRow.Count != 0)
            {
                BaseCollection<IK2BInstanceElement> removeFirstRow = new BaseCollection<IK2BInstanceElement>();

                int cont = 1;
                foreach (IK2BInstanceElement item in GetAttributes().IItems)
                {
                    if (cont > firstRow.Count)
                    {
                        removeFirstRow.Add(item);
                    }
                    cont++;
                }

                return removeFirstRow;
            }
            else
            {
                // With no first row, the attributes' IItems collection is returned as given
                // instead of a new collection.
                return GetAttributes().IItems;
            }
        }

        /// <summary>
        /// The foreach casts every item to IElementRelativePositionItem, so an item lacking that
        /// interface throws InvalidCastException.
        /// </summary>
        public void DefineVariablesAttAsVars(string sufix, IDictionary<string, string> varDefinitions)
        {
            foreach (IElementRelativePositionItem item in GetAttributes().GetIItems())
            {
                if (!item.GetIsVariable())
                {
                    // For an attribute with base name CustomerId and suffix _Fixed, the key is
                    // CustomerId_Fixed, with a definition based on that attribute. Adding a key
                    // that is already present makes Add throw.
                    varDefinitions.Add($"{item.GetBaseItemName()}{sufix}",
                        Artech.Genexus.Common.Helpers.Variables.BasedOnAttribute($"{item.GetBaseItemName()}{sufix}", (item as CommonAttribute).GetAttribute()));
                }
                else
                {
                    (item as CommonVariableInFormSection).DefineVariable(varDefinitions);
                }
            }
        }

    }

}
