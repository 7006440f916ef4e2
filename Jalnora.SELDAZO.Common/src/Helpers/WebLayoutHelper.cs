/*
 * Builds the markup fragments that describe a web form layout as strings, plus the CSS class lists
 * that hide grid columns, images, buttons and attributes at given screen sizes. Most methods
 * forward to the platform WebLayout helper. Many of them first trim the theme class, and the table
 * methods also reject an empty name before forwarding. User control, section and user-control-slot
 * markup is built directly here, with property dictionaries split into plain attributes and an
 * escaped custom-properties block. The class keeps no state besides constants, so callers must
 * themselves pair each Begin call with its End call in nesting order to get well-formed output.
 */
using System.Xml;
using System.Collections.Generic;
using System.Text;
using System.Security;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes;
using static Artech.Genexus.Common.Properties.MODEL;
using Artech.Genexus.Common.Parts;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Resources;
using Messages = LanviRa.Resources.Messages;
using Strings = LanviRa.Utils.Strings;
using Variables = LanviRa.Utils.Variables;

namespace Jalnora.SELDAZO.Common.Helpers
{
    /// <summary>
    /// Every member is static and works only on its arguments and the constants below, so calls may
    /// be made in any order as long as the emitted Begin and End fragments nest correctly.
    /// </summary>
    public static class WebLayoutHelper
	{
        /// <summary>
        /// CSS class names that the column and responsive helpers add to their output. The
        /// column-level variants carry a Column suffix, and the element-level ones get an element
        /// type appended by GetResponsiveClass.
        /// </summary>
        private const string ActionColumn = "ActionColumn";
        private const string ActionVisibleOnRowHover = "ActionVisibleOnRowHover";
        private const string LanviRaGridColumn = "LanviRaGridColumn";
        private const string LanviRaSortableColumn = "LanviRaSortableColumn";
        private const string LanviRaColumnWithFilter = "K2BT_ColumnWithFilter";
        private const string InvisibleInExtraSmallColumn = "InvisibleInExtraSmallColumn";
        private const string InvisibleInSmallColumn = "InvisibleInSmallColumn";
        private const string InvisibleInMediumColumn = "InvisibleInMediumColumn";
        private const string InvisibleInLargeColumn = "InvisibleInLargeColumn";
        private const string ActionForOverflowMenu = "K2BT_ActionForOverflowMenu";
        private const string InvisibleInExtraSmall = "InvisibleInExtraSmall";
        private const string InvisibleInSmall = "InvisibleInSmall";
        private const string InvisibleInMedium = "InvisibleInMedium";
        private const string InvisibleInLarge = "InvisibleInLarge";

        /// <summary>
        /// Property keys and values that BeginFlexTable writes into the properties dictionary it
        /// passes on, marking the table as a flex table with a given item alignment.
        /// </summary>
        private const string ALIGNITEMS_PROPERTYNAME = "alignItems";
        private const string TABLETYPE_PROPERTYNAME = "tableType";
        private const string TABLETYPE_RESPONSIVE = "Responsive";
        private const string TABLETYPE_FLEX = "Flex";

        /// <summary>
        /// Class list for a data column of a responsive grid. The base column class comes first,
        /// then filter and sort markers, then one Invisible class for each size where the column is
        /// hidden. For example, hasOrder with showInSmall false gives LanviRaGridColumn,
        /// LanviRaSortableColumn and InvisibleInSmallColumn.
        /// </summary>
        public static List<string> GetResponsiveColumnClasses(bool hasFilter, bool hasOrder, bool showInExtraSmall, bool showInSmall, bool showInMedium, bool showInLarge)
        {
            // A fresh list is built on each call, so callers may add to the returned list without
            // affecting later calls.
            List<string> columnClasses = new List<string>();
            columnClasses.Add(LanviRaGridColumn);
            if (hasFilter) columnClasses.Add(LanviRaColumnWithFilter);
            if (hasOrder) columnClasses.Add(LanviRaSortableColumn);
            // Each size flag is checked on its own, so any mix of hidden sizes is possible; with
            // all four flags false the column gets all four Invisible classes.
            if (!showInExtraSmall)
                columnClasses.Add(InvisibleInExtraSmallColumn);
            if (!showInSmall)
                columnClasses.Add(InvisibleInSmallColumn);
            if (!showInMedium)
                columnClasses.Add(InvisibleInMediumColumn);
            if (!showInLarge)
                columnClasses.Add(InvisibleInLargeColumn);

            return columnClasses;
        }

        /// <summary>
        /// Builds the classes for an action column in a grid. The row-hover class depends on the
        /// model's general settings, and moveToOverflowMenu decides which sizes hide the column and
        /// move the action into the overflow menu.
        /// </summary>
        public static CssClasses GetResponsiveColumnClassesForAction(KBModel model,
            string moveToOverflowMenu, bool showInExtraSmall, bool showInSmall, bool showInMedium, bool showInLarge)
        {
            CssClasses columnClasses = new CssClasses();
            
            columnClasses.AddClass(LanviRaGridColumn);
            columnClasses.AddClass(ActionColumn);

            // The settings are read from the model on every call, so a change to
            // GridActionsVisibility takes effect the next time classes are computed.
            GridActionsVisibility actionsVisibility = SELDAZOGeneralSettings.Get(model).GridActionsVisibility;
            
            if (actionsVisibility == GridActionsVisibility.OnRowHover)
            {
                columnClasses.AddClass(ActionVisibleOnRowHover);
            }

            // The match is exact and case-sensitive. A value not listed here adds neither the
            // overflow class nor any Invisible class, leaving only the base, action and optional
            // hover classes.
            switch (moveToOverflowMenu)
            {
                // Only this branch uses the four showIn flags; the overflow branches ignore them
                // and hide the column for a fixed range of sizes.
                case "Never":
                    if (!showInExtraSmall)
                        columnClasses.AddClass(InvisibleInExtraSmallColumn);
                    if (!showInSmall)
                        columnClasses.AddClass(InvisibleInSmallColumn);
                    if (!showInMedium)
                        columnClasses.AddClass(InvisibleInMediumColumn);
                    if (!showInLarge)
                        columnClasses.AddClass(InvisibleInLargeColumn);
                    break;
                case "In Extra Small":
                    columnClasses.AddClass(ActionForOverflowMenu);
                    columnClasses.AddClass(InvisibleInExtraSmallColumn);
                    break;
                // Each overflow option hides the column from extra small up to the named size. For
                // example, "In Small and lower" hides it in extra small and small while it stays
                // visible in medium and large.
                case "In Small and lower":
                    columnClasses.AddClass(ActionForOverflowMenu);
                    columnClasses.AddClass(InvisibleInExtraSmallColumn);
                    columnClasses.AddClass(InvisibleInSmallColumn);
                    break;
                case "In Medium and lower":
                    columnClasses.AddClass(ActionForOverflowMenu);
                    columnClasses.AddClass(InvisibleInExtraSmallColumn);
                    columnClasses.AddClass(InvisibleInSmallColumn);
                    columnClasses.AddClass(InvisibleInMediumColumn);
                    break;
                case "Always":
                    columnClasses.AddClass(ActionForOverflowMenu);
                    columnClasses.AddClass(InvisibleInExtraSmallColumn);
                    columnClasses.AddClass(InvisibleInSmallColumn);
                    columnClasses.AddClass(InvisibleInMediumColumn);
                    columnClasses.AddClass(InvisibleInLargeColumn);
                    break;
            }
            return columnClasses;
        }

        /// <summary>
        /// Plain HTML grids get only the base column class and, when sortable, the sort marker,
        /// with no filter or per-size visibility classes.
        /// </summary>
        public static List<string> GetHTMLColumnClasses(bool hasOrder)
        {
            List<string> columnClasses = new List<string>();
            columnClasses.Add(LanviRaGridColumn);
            if (hasOrder) columnClasses.Add(LanviRaSortableColumn);

            return columnClasses;
        }
        
        /// <summary>
        /// Appends one space-separated class for each hidden size, joining the size name with
        /// elementType, and then trims the leading space. For example, elementType "Button" with
        /// showInSmall and showInLarge false gives "InvisibleInSmallButton InvisibleInLargeButton".
        /// With all flags true the result is an empty string, not null.
        /// </summary>
        public static string GetResponsiveClass(string elementType, bool showInExtraSmall, bool showInSmall, bool showInMedium, bool showInLarge)
        {
            string classStr = "";
            classStr = showInExtraSmall ? classStr : classStr + " InvisibleInExtraSmall" + elementType;
            classStr = showInSmall ? classStr : classStr + " InvisibleInSmall" + elementType;
            classStr = showInMedium ? classStr : classStr + " InvisibleInMedium" + elementType;
            classStr = showInLarge ? classStr : classStr + " InvisibleInLarge" + elementType;

            return classStr.Trim();
        }

        /// <summary>
        /// This method and the two that follow differ only in the element type suffix given to
        /// GetResponsiveClass.
        /// </summary>
        public static string GetResponsiveImageClass(bool showInExtraSmall, bool showInSmall, bool showInMedium, bool showInLarge)
        {
            return GetResponsiveClass("Image", showInExtraSmall, showInSmall, showInMedium, showInLarge);
        }
        public static string GetResponsiveButtonClass(bool showInExtraSmall, bool showInSmall, bool showInMedium, bool showInLarge)
        {
            return GetResponsiveClass("Button", showInExtraSmall, showInSmall, showInMedium, showInLarge);
        }
        public static string GetResponsiveAttributeClass(bool showInExtraSmall, bool showInSmall, bool showInMedium, bool showInLarge)
        {
            return GetResponsiveClass("Attribute", showInExtraSmall, showInSmall, showInMedium, showInLarge);
        }

        /// <summary>
        /// Extension method that turns each double quote into the &amp;quot; entity so the text can
        /// sit inside a double-quoted attribute value. Other characters are left unchanged, and
        /// calling it on a null string throws NullReferenceException.
        /// </summary>
        public static string ParseQuotesInText(this string inviteMessage)
        {
            return inviteMessage.Replace("\"", "&quot;");
        }

        /// <summary>
        /// Looks only at the panel's web form part, so this overload behaves the same as the one
        /// taking the part directly.
        /// </summary>
        public static bool WebPanelFormRootIsAbstract(WebPanel webPanel)
        {
            return WebPanelFormRootIsAbstract(webPanel.WebForm);
        }

        /// <summary>
        /// When the part has saved XML, the answer comes from that XML. Otherwise it comes from the
        /// model's default web form editor property.
        /// </summary>
        public static bool WebPanelFormRootIsAbstract(WebFormPart part)
        {
            if (part.EditableContent != null)
            {
                XmlDocument xmlContent = new XmlDocument();
                // LoadXml throws XmlException if the stored content is not well-formed XML.
                xmlContent.LoadXml(part.EditableContent);
                // Reads rootId from the document element and finds the Form element with that id.
                // The result is true only if that form's type attribute is exactly "layout". A
                // missing rootId, a missing form or a missing type attribute all end in a null
                // comparison and give false, not an exception.
                return xmlContent.SelectSingleNode("//Form[@id='" + xmlContent.DocumentElement?.Attributes["rootId"]?.Value + "']")?.Attributes["type"]?.Value == "layout";
            }
            else
            {
                // With no saved content, the form is treated as abstract exactly when the model's
                // default editor is Framework.
                return part.Model.GetPropertyValue<DefaultWebFormEditor_Enum>("DefaultWebFormEditor") == DefaultWebFormEditor_Enum.Framework;
            }
        }

        #region Overriden from WebLayout

        /// <summary>
        /// The methods in this region keep the platform WebLayout signatures. Some of them add
        /// theme class trimming and a table name check before forwarding.
        /// </summary>
        public static string BeginLayout()
        {
            return Artech.Genexus.Common.Helpers.WebLayout.BeginLayout();
        }

        public static string EndLayout()
        {
            return Artech.Genexus.Common.Helpers.WebLayout.EndLayout();
        }

        /// <summary>
        /// Forwards directly to the platform with null properties.
        /// </summary>
        public static string BeginTable(string name, string themeClass)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.BeginTable(name, themeClass, null);
        }

        public static string BeginTable(string name, string themeClass, Dictionary<string, object> properties)
        {
            // The theme class is trimmed before the name check, so a null theme class stays null
            // and one made only of spaces becomes empty. The name itself is not trimmed, so a name
            // of spaces passes the check.
            themeClass = GetValidThemeClass(themeClass);
            // An empty or null table name throws ApplicationException with the resource message
            // instead of producing a table without a name.
            if (string.IsNullOrEmpty(name))
                throw new System.ApplicationException(Messages.TableNameCannotBeEmpty);

            return Artech.Genexus.Common.Helpers.WebLayout.BeginTable(name, themeClass, properties);
        }

        public static string EndTable()
        {
            return Artech.Genexus.Common.Helpers.WebLayout.EndTable();
        }

        /// <summary>
        /// Named only, without sizes or theme class (called with the argument name tableNaming). Used by part 009
        /// (GarmeLin.GarroTix).
        /// </summary>
        public static string BeginResponsiveTable(string tableNaming)
        {
            return BeginResponsiveTable(null, tableNaming, null);
        }

        /// <summary>
        /// Without a theme class. Used by part 008 (GarmeLin.SELDAZO.Common).
        /// </summary>
        public static string BeginResponsiveTable(ResponsiveSizes sizes, string name)
        {
            return BeginResponsiveTable(sizes, name, null);
        }

        public static string BeginResponsiveTable(ResponsiveSizes sizes, string name, string themeClass)
        {
            // Same trimming and name check as BeginTable, then forwarded with the given responsive
            // sizes, which may be null.
            themeClass = GetValidThemeClass(themeClass);
            if (string.IsNullOrEmpty(name))
                throw new System.ApplicationException(Messages.TableNameCannotBeEmpty);

            return Artech.Genexus.Common.Helpers.WebLayout.BeginResponsiveTable(sizes, name, themeClass);
        }

        public static string BeginFlexTable(string name, string themeClass, Artech.Genexus.Common.Properties.FlexClassThemeStyle.AlignItems_Enum alignItems, Dictionary<string, object> properties)
        {
            themeClass = GetValidThemeClass(themeClass);
            if (string.IsNullOrEmpty(name))
                throw new System.ApplicationException(Messages.TableNameCannotBeEmpty);

            // When the caller passes a dictionary, that same dictionary is changed. The table type
            // and alignment keys below overwrite any values the caller had put under those keys.
            properties = properties ?? new Dictionary<string, object>();
            properties[TABLETYPE_PROPERTYNAME] = TABLETYPE_FLEX;
            // The enum's name, not its number, becomes the alignment value, so the platform
            // receives the member name as text.
            properties[ALIGNITEMS_PROPERTYNAME] = alignItems.ToString();

            // A flex table is emitted as an ordinary table that carries the flex type property,
            // which is why EndFlexTable closes it with EndTable.
            return Artech.Genexus.Common.Helpers.WebLayout.BeginTable(name, themeClass, properties);
        }

        /// <summary>
        /// Without extra properties. Used by part 008 (GarmeLin.SELDAZO.Common).
        /// </summary>
        public static string BeginFlexTable(string name, string themeClass, Artech.Genexus.Common.Properties.FlexClassThemeStyle.AlignItems_Enum alignItems)
        {
            return BeginFlexTable(name, themeClass, alignItems, null);
        }

        public static string EndFlexTable()
        {
            return Artech.Genexus.Common.Helpers.WebLayout.EndTable();
        }

        public static string BeginResponsiveTable(ResponsiveSizes sizes, string name, string themeClass, Dictionary<string, object> properties)
        {
            // Same checks as the three-argument responsive overload, with extra properties passed
            // through to the platform.
            themeClass = GetValidThemeClass(themeClass);
            if (string.IsNullOrEmpty(name))
                throw new System.ApplicationException(Messages.TableNameCannotBeEmpty);

            return Artech.Genexus.Common.Helpers.WebLayout.BeginResponsiveTable(sizes, name, themeClass, properties);
        }

        public static string EndResponsiveTable()
        {
            return Artech.Genexus.Common.Helpers.WebLayout.EndResponsiveTable();
        }

        public static string BeginTableRow()
        {
            return Artech.Genexus.Common.Helpers.WebLayout.BeginTableRow();
        }

        /// <summary>
        /// The row gets no name, only the given class names.
        /// </summary>
        public static string BeginTableRow(string classNames)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.BeginTableRow(null, classNames);
        }

        public static string EndTableRow()
        {
            return Artech.Genexus.Common.Helpers.WebLayout.EndTableRow();
        }

        public static string BeginTableCell()
        {
            return Artech.Genexus.Common.Helpers.WebLayout.BeginTableCell();
        }

        /// <summary>
        /// Builds a new properties dictionary holding the grow and shrink factors as boxed
        /// integers, for cells inside a table opened with BeginFlexTable.
        /// </summary>
        public static string BeginFlexTableCell(int flexGrow, int flexShrink)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.BeginTableCell(
                new Dictionary<string, object>
                {
                    {"flexGrow", flexGrow},
                    {"flexShrink", flexShrink}
                }
            );
        }

        /// <summary>
        /// Named only, without a theme class. Used by part 009 (GarmeLin.GarroTix).
        /// </summary>
        public static string BeginTableCell(string name)
        {
            return BeginTableCell(name, null);
        }

        public static string BeginTableCell(string name, string themeClass)
        {
            // Only the theme class is trimmed; unlike the table methods, an empty cell name is not
            // rejected here.
            themeClass = GetValidThemeClass(themeClass);
            return Artech.Genexus.Common.Helpers.WebLayout.BeginTableCell(name, themeClass);
        }

        public static string BeginTableCell(string name, string themeClass, int? rowSpan, int? colSpan)
        {
            themeClass = GetValidThemeClass(themeClass);
            return Artech.Genexus.Common.Helpers.WebLayout.BeginTableCell(name, themeClass, rowSpan, colSpan);
        }

        public static string BeginTableCell(string name, string themeClass, int? rowSpan, int? colSpan, string hAlign, string vAlign)
        {
            themeClass = GetValidThemeClass(themeClass);
            return Artech.Genexus.Common.Helpers.WebLayout.BeginTableCell(name, themeClass, rowSpan, colSpan);
        }

        public static string EndTableCell()
        {
            return Artech.Genexus.Common.Helpers.WebLayout.EndTableCell();
        }

        public static string Attribute(Artech.Genexus.Common.Objects.Attribute att)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.Attribute(att);
        }

        /// <summary>
        /// Attribute and Variable overloads forward unchanged, without trimming the theme class.
        /// </summary>
        public static string Attribute(string name)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.Attribute(name);
        }

        public static string Attribute(string name, string themeClass)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.Attribute(name, themeClass);
        }

        public static string Attribute(string name, string themeClass, string labelCaption)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.Attribute(name, themeClass, labelCaption);
        }

        public static string Attribute(string name, string themeClass, string labelCaption, ControlInfo controlInfo)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.Attribute(name, themeClass, labelCaption, controlInfo);
        }

        public static string Attribute(string name, string themeClass, string labelCaption, ControlInfo controlInfo, Dictionary<string, object> properties)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.Attribute(name, themeClass, labelCaption, controlInfo, properties);
        }

        public static string Variable(string name)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.Variable(name);
        }

        public static string Variable(string name, string themeClass)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.Variable(name, themeClass);
        }

        /// <summary>
        /// Without control info, like the overload taking one. Used by part 008 (GarmeLin.SELDAZO.Common).
        /// </summary>
        public static string Variable(string name, string themeClass, Dictionary<string, object> properties)
        {
            // The null argument can only match the overload whose third parameter is a
            // ControlInfo, because the fourth argument is a dictionary. That overload then
            // supplies Variables.DefaultDescription as the label caption.
            return Variable(name, themeClass, null, properties);
        }

        public static string Variable(string name, string themeClass, string labelCaption, ControlInfo controlInfo)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.Variable(name, themeClass, labelCaption, controlInfo);
        }

        public static string Variable(string name, string themeClass, ControlInfo controlInfo, Dictionary<string, object> properties)
        {
            // The label caption is always Variables.DefaultDescription here, so callers who need
            // their own caption must use the five-argument overload.
            return Artech.Genexus.Common.Helpers.WebLayout.Variable(name, themeClass, Variables.DefaultDescription, controlInfo, properties);
        }

        public static string Variable(string name, string themeClass, string labelCaption, ControlInfo controlInfo, Dictionary<string, object> properties)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.Variable(name, themeClass, labelCaption, controlInfo, properties);
        }

        /// <summary>
        /// Grid overloads forward unchanged. The rows, conditions and order values reach the
        /// platform exactly as given.
        /// </summary>
        public static string BeginGrid(string name, string themeClass)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.BeginGrid(name, themeClass);
        }

        public static string BeginGrid(string name, string themeClass, int? rows)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.BeginGrid(name, themeClass, rows);
        }

        public static string BeginGrid(string name, string themeClass, int? rows, string conditions, string order)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.BeginGrid(name, themeClass, rows, conditions, order);
        }


        public static string BeginGrid(string name, string themeClass, int? rows, string conditions, string order, Dictionary<string, object> properties)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.BeginGrid(name, themeClass, rows, conditions, order, properties);
        }

        public static string EndGrid()
        {
            return Artech.Genexus.Common.Helpers.WebLayout.EndGrid();
        }

        public static string BeginSimpleGrid(string name, string themeClass)
        {
            // The theme class is combined with the K2BT_SG class through Strings.Prepend before
            // forwarding.
            return Artech.Genexus.Common.Helpers.WebLayout.BeginSimpleGrid(name, Strings.Prepend(themeClass, "K2BT_SG"));
        }

        public static string BeginSimpleGrid(string name, string themeClass, string conditions, string order)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.BeginSimpleGrid(name, themeClass, conditions, order);
        }

        public static string BeginSimpleGrid(string name, string themeClass, string conditions, string order, Dictionary<string, object> properties)
        {
            // Same combination of the theme class with K2BT_SG as in the two-argument overload,
            // with conditions, order and extra properties forwarded as given.
            return Artech.Genexus.Common.Helpers.WebLayout.BeginSimpleGrid(name, Strings.Prepend(themeClass, "K2BT_SG"), conditions, order, properties);
        }

        public static string EndSimpleGrid()
        {
            return Artech.Genexus.Common.Helpers.WebLayout.EndSimpleGrid();
        }

        /// <summary>
        /// Only the attribute's name is used. From there the call follows the string overload chain
        /// with null theme class, title, control info and properties.
        /// </summary>
        public static string SimpleGridAttribute(Artech.Genexus.Common.Objects.Attribute att)
        {
            // Checked here because the next line reads att.Name, which would otherwise throw a
            // less clear NullReferenceException.
            if (att == null)
                throw new System.ArgumentNullException(nameof(att));

            return SimpleGridAttribute(att.Name);
        }

        public static string SimpleGridAttribute(string name)
        {
            // Each shorter SimpleGridAttribute overload fills the missing arguments with null and
            // calls the next longer one, ending at the five-argument form that calls the platform.
            return SimpleGridAttribute(name, null, null);
        }

        public static string SimpleGridAttribute(string name, string themeClass, string title)
        {
            return SimpleGridAttribute(name, themeClass, title, null);
        }

        public static string SimpleGridAttribute(string name, string themeClass, string title, ControlInfo controlInfo)
        {
            return SimpleGridAttribute(name, themeClass, title, controlInfo, null);
        }

        public static string SimpleGridAttribute(string name, string themeClass, string title, ControlInfo controlInfo, Dictionary<string, object> properties)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.SimpleGridAttribute(name, themeClass, title, controlInfo, properties);
        }

        public static string SimpleGridVariable(string name)
        {
            // Same chain of null-filling overloads as SimpleGridAttribute, ending in the platform
            // SimpleGridVariable call.
            return SimpleGridVariable(name, null, null);
        }

        public static string SimpleGridVariable(string name, string themeClass, string title)
        {
            return SimpleGridVariable(name, themeClass, title, null);
        }

        public static string SimpleGridVariable(string name, string themeClass, string title, ControlInfo controlInfo)
        {
            return SimpleGridVariable(name, themeClass, title, controlInfo, null);
        }

        public static string SimpleGridVariable(string name, string themeClass, string title, ControlInfo controlInfo, Dictionary<string, object> properties)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(name, themeClass, title, controlInfo, properties);
        }

        public static string TextBlock(string name, string themeClass, string text)
        {
            // Text blocks, images, buttons, groups and tabs all trim the theme class before
            // forwarding.
            themeClass = GetValidThemeClass(themeClass);
            return Artech.Genexus.Common.Helpers.WebLayout.TextBlock(name, themeClass, text);
        }

        public static string TextBlock(string name, string themeClass, string text, Dictionary<string, object> properties)
        {
            themeClass = GetValidThemeClass(themeClass);
            return Artech.Genexus.Common.Helpers.WebLayout.TextBlock(name, themeClass, text, properties);
        }

        public static string Image(string name, string themeClass, string imageSource)
        {
            themeClass = GetValidThemeClass(themeClass);
            return Artech.Genexus.Common.Helpers.WebLayout.Image(name, themeClass, imageSource);
        }

        public static string Image(string name, string themeClass, string imageName, Dictionary<string, object> properties)
        {
            themeClass = GetValidThemeClass(themeClass);
            return Artech.Genexus.Common.Helpers.WebLayout.Image(name, themeClass, imageName, properties);
        }

        public static string Button(string name, string themeClass, string caption, string clickEvent)
        {
            themeClass = GetValidThemeClass(themeClass);
            return Artech.Genexus.Common.Helpers.WebLayout.Button(name, themeClass, caption, clickEvent);
        }

        public static string Button(string name, string themeClass, string caption, string clickEvent, Dictionary<string, object> properties)
        {
            themeClass = GetValidThemeClass(themeClass);
            return Artech.Genexus.Common.Helpers.WebLayout.Button(name, themeClass, caption, clickEvent, properties);
        }

        public static string BeginGroup(string name, string themeClass, string caption)
        {
            themeClass = GetValidThemeClass(themeClass);
            return Artech.Genexus.Common.Helpers.WebLayout.BeginGroup(name, themeClass, caption);
        }

        public static string BeginGroup(string name, string themeClass, string caption, Dictionary<string, object> properties)
        {
            themeClass = GetValidThemeClass(themeClass);
            return Artech.Genexus.Common.Helpers.WebLayout.BeginGroup(name, themeClass, caption, properties);
        }

        public static string EndGroup()
        {
            return Artech.Genexus.Common.Helpers.WebLayout.EndGroup();
        }

        /// <summary>
        /// formId is passed as given; this helper does not check that it refers to an existing
        /// form.
        /// </summary>
        public static string Html(string name, int formId)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.Html(name, formId);
        }

        public static string Html(string name, int formId, Dictionary<string, object> properties)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.Html(name, formId, properties);
        }

        public static string ErrorViewer(string name)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.ErrorViewer(name);
        }

        public static string WebComponent(string name, string wcName)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.WebComponent(name, wcName);
        }

        /// <summary>
        /// parameters is passed to the platform as one string, unchanged.
        /// </summary>
        public static string WebComponent(string name, string wcName, string parameters, Dictionary<string, object> properties)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.WebComponent(name, wcName, parameters, properties);
        }

        public static string EmbeddedPage(string name, string source)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.EmbeddedPage(name, source);
        }

        public static string EmbeddedPage(string name, string source, Dictionary<string, object> properties)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.EmbeddedPage(name, source, properties);
        }

        /// <summary>
        /// Without a theme class. Used by part 008 (GarmeLin.SELDAZO.Common).
        /// </summary>
        public static string BeginTab(string name)
        {
            // The theme class is null here, and GetValidThemeClass leaves null as it is.
            return BeginTab(name, null);
        }

        public static string BeginTab(string name, string themeClass)
        {
            themeClass = GetValidThemeClass(themeClass);
            return Artech.Genexus.Common.Helpers.WebLayout.BeginTab(name, themeClass);
        }

        public static string BeginTab(string name, string themeClass, Dictionary<string, object> properties)
        {
            themeClass = GetValidThemeClass(themeClass);
            return Artech.Genexus.Common.Helpers.WebLayout.BeginTab(name, themeClass, properties);
        }

        public static string EndTab()
        {
            return Artech.Genexus.Common.Helpers.WebLayout.EndTab();
        }

        public static string BeginTabPage(string controlName, string caption)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.BeginTabPage(controlName, caption);
        }

        public static string BeginTabPage(string controlName, string caption, Dictionary<string, object> properties)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.BeginTabPage(controlName, caption, properties);
        }

        public static string EndTabPage()
        {
            return Artech.Genexus.Common.Helpers.WebLayout.EndTabPage();
        }
        #endregion

        /// <summary>
        /// Action group methods forward unchanged. Callers nest them as groups, then group, then
        /// item or block, and close them in reverse order.
        /// </summary>
        public static string BeginActionGroups()
        {
            return Artech.Genexus.Common.Helpers.WebLayout.BeginActionGroups();
        }

        public static string EndActionGroups()
        {
            return Artech.Genexus.Common.Helpers.WebLayout.EndActionGroups();
        }

        public static string BeginActionGroup(string name)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.BeginActionGroup(name);
        }

        public static string EndActionGroup()
        {
            return Artech.Genexus.Common.Helpers.WebLayout.EndActionGroup();
        }

        public static string BeginActionGroupItem()
        {
            return Artech.Genexus.Common.Helpers.WebLayout.BeginActionGroupItem();
        }

        /// <summary>
        /// The properties dictionary goes to the platform as given and may be null.
        /// </summary>
        public static string BeginActionGroupItem(Dictionary<string, object> properties)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.BeginActionGroupItem(properties);
        }

        public static string EndActionGroupItem()
        {
            return Artech.Genexus.Common.Helpers.WebLayout.EndActionGroupItem();
        }

        public static string BeginActionGroupBlock(string name)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.BeginActionGroupBlock(name);
        }

        public static string EndActionGroupBlock()
        {
            return Artech.Genexus.Common.Helpers.WebLayout.EndActionGroupBlock();
        }

        #region User Controls

        /// <summary>
        /// Single-element user control overloads are handled by the platform. BeginUserControl
        /// below builds its own opening tag so that inner content can be placed before
        /// EndUserControl.
        /// </summary>
        public static string UserControl(KBModel model, string name, string userControlName)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.UserControl(model, name, userControlName);
        }

        public static string UserControl(KBModel model, string controlName, string userControlName, Dictionary<string, object> properties)
        {
            return Artech.Genexus.Common.Helpers.WebLayout.UserControl(model, controlName, userControlName, properties);
        }

        public static string BeginUserControl(KBModel model, string controlName, string userControlName, Dictionary<string, object> customProperties)
        {
            // The control type is looked up by name in the model's user control definitions.
            ControlDefinition controlDefinition = GenexusBLServices.UserControlsManager.GetDefinition(model, userControlName);
            if (controlDefinition == null)
                return "User Control Type " + userControlName + " not found";

            Dictionary<string, object> iProperties = new Dictionary<string, object>();
            // ControlName is written into the caller's custom properties, so a non-null caller
            // dictionary gets this entry added. A null controlName removes any ControlName entry
            // instead, and a null dictionary is replaced by a new local one.
            SetProperty(ref customProperties, "ControlName", controlName);
            // The control's info id is stored under gxControlType among the attributes that go
            // directly onto the tag.
            SetProperty(ref iProperties, "gxControlType", controlDefinition.ControlInfoId);

            //add custom properties
            AddCustomProperties(iProperties, customProperties, typeof(LayoutUCItem));

            // The collected properties become the attributes of the ucw opening tag, which
            // EndUserControl later closes.
            return General.BeginTag("ucw", iProperties);
        }


        public static string EndUserControl()
        {
            // Closes the ucw tag opened by BeginUserControl, so each BeginUserControl needs one
            // matching call after its contents.
            return General.EndTag("ucw");
        }

        #endregion

        public static string BeginResponsiveTableForUserControlSlot(string ucontrolName, string slotName)
        {
            // Builds the opening tag of a responsive table with an empty sizes list that is bound
            // to the named slot of a user control. The slot name is inserted into the attribute
            // text as given, and no closing tag is emitted here.
            return "<table tableType=\"Responsive\" responsiveSizes=\"[]\" containerSlotName=\"" + slotName + "\">";
        }
        public static string BeginResponsiveTableForUserControlSlot(string ucontrolName, string slotName, string className)
        {
            // Same tag as the two-argument overload, with the class attribute placed first.
            return "<table class=\"" + className + "\" tableType=\"Responsive\" responsiveSizes=\"[]\" containerSlotName=\"" + slotName + "\">";
        }

        /// <summary>
        /// Sets an attribute on an XML node, creating it through the node's owner document when it
        /// is missing. An existing value is overwritten, so calling twice with one name keeps only
        /// the last value.
        /// </summary>
        static public void SetProperty(XmlNode node, string name, string value)
        {
            if (node.Attributes[name] == null)
            {
                XmlAttribute attr = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(attr);
            }

            node.Attributes[name].Value = value;
        }

        public static string BeginSection(string controlName)
        {
            // Delegates with a null class name, so the class attribute is left out.
            return BeginSection(controlName, null);

        }
        /// <summary>
        /// Builds the section opening tag as text. For example, BeginSection("Main", "Big") gives
        /// &lt;section controlName="Main" class="Big"&gt;. Values are inserted as given, and an
        /// empty className still gives class="".
        /// </summary>
        public static string BeginSection(string controlName, string className)
        {
            string result = "<section controlName=\"" + controlName + "\"";
            if (className != null)
                result += " class=\"" + className + "\"";

            result += ">";

            return result;

        }
        /// <summary>
        /// Items go inside a section and are closed with EndSectionItem before EndSection is
        /// called.
        /// </summary>
        public static string BeginSectionItem()
        {
            string result = "<item>";

            return result;

        }

        public static string EndSection()
        {
            return "</section>";
        }

        public static string EndSectionItem()
        {
            return "</item>";
        }

        #region Helpers

        /// <summary>
        /// Creates the dictionary when it is null, so callers can pass an unset local by ref. A
        /// null value removes the key instead of storing null. A non-null value replaces any
        /// earlier one under the same name.
        /// </summary>
        static internal void SetProperty(ref Dictionary<string, object> dictionary, string name, object value)
        {
            if (dictionary == null)
                dictionary = new Dictionary<string, object>();

            if (value != null)
                dictionary[name] = value;
            else
                dictionary.Remove(name);
        }

        /// <summary>
        /// Uses reflection over iType's public fields and treats each const field's value as a
        /// known property name. Each matching entry is moved out of customProperties into
        /// iProperties, so what remains in customProperties is only the names iType does not
        /// declare.
        /// </summary>
        static void MoveNormalProperties(Dictionary<string, object> iProperties, Dictionary<string, object> customProperties, System.Type iType)
        {
            if (customProperties == null)
                return;

            var fcs = iType.GetFields();
            foreach (System.Reflection.FieldInfo fi in fcs)
            {
                if (fi.IsLiteral)
                {
                    // GetRawConstantValue reads the const's value without an instance. Its text
                    // form is the key that is looked up.
                    string propName = fi.GetRawConstantValue().ToString();
                    if (customProperties.ContainsKey(propName))
                    {
                        // Add throws ArgumentException if iProperties already holds this key, for
                        // example a name already set by the caller before this method runs.
                        iProperties.Add(propName, customProperties[propName]);
                        customProperties.Remove(propName);
                    }
                }
            }

        }

        /// <summary>
        /// Splits customProperties in two. Names declared as constants on iType become direct tag
        /// attributes, and all other entries are packed into one XML string stored under
        /// PATTERN_ELEMENT_CUSTOM_PROPERTIES.
        /// </summary>
        static void AddCustomProperties(Dictionary<string, object> iProperties, Dictionary<string, object> customProperties, System.Type iType)
        {
            // A null or empty dictionary adds nothing, not even an empty Properties element.
            if ((customProperties == null) || (customProperties.Count <= 0))
                return;

            //move "normal" properties to the output array
            MoveNormalProperties(iProperties, customProperties, iType);

            // Checked again because moving the known properties may have emptied the dictionary,
            // and then no custom block is needed.
            if (customProperties.Count <= 0)
                return;

            StringBuilder sb = new StringBuilder("<Properties>");
            foreach (KeyValuePair<string, object> entry in customProperties)
            {
                // Each remaining entry becomes one Property element. The value is XML-escaped, so
                // "a<b" is written as a&lt;b, while the key is written as is. A null value throws
                // at ToString.
                sb.AppendFormat("<Property><Name>{0}</Name><Value>{1}</Value></Property>", entry.Key, SecurityElement.Escape(entry.Value.ToString()));
            }

            sb.Append("</Properties>");
            iProperties.Add("PATTERN_ELEMENT_CUSTOM_PROPERTIES", sb.ToString());

        }

        /// <summary>
        /// Returns null for null and otherwise trims surrounding white space. For example, "  Title
        /// " becomes "Title" and a string of only spaces becomes empty.
        /// </summary>
        static string GetValidThemeClass(string themeClass)
        {
            return themeClass?.Trim();
        }

		#endregion

		/// <summary>
		/// A web component whose object is set at run time. Used by part 009 (GarmeLin.GarroTix).
		/// </summary>
		public static string WebComponent(string name)
		{
			// Passes null as the web component object name, so the component has no fixed object
			// in the generated markup.
			return Artech.Genexus.Common.Helpers.WebLayout.WebComponent(name, null);
		}
	}
}
