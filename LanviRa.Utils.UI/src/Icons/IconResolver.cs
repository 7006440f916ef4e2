/*
 * Maps fixed text keys to icon and image resources for the UI layer, through three static lookups
 * that share no state. GetIcon and GetImage each run a case-sensitive switch from a key to a
 * property of the resource classes, returning null for a null key and throwing ArgumentException
 * for a key they don't know. GetIconImage builds on GetIcon, passing the key through unchanged and
 * turning the resulting Icon into a Bitmap. Icon keys and image keys are separate sets, so a name
 * valid in one lookup may be missing from the other or lead to a different resource.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace LanviRa.Utils.UI.Icons
{
    /// <summary>
    /// Stateless, so its methods can be called in any order and from any caller without setup.
    /// </summary>
    public static class IconResolver
    {
        /// <summary>
        /// NoInlining keeps the JIT from inlining this method into its callers, so it stays a
        /// separate frame in stack traces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Icon GetIcon(string iconName)
        {
            // A null key is treated as "no icon" rather than an error, unlike an unknown key,
            // which throws below; callers must handle both outcomes.
            if (iconName == null)
            {
                return null;
            }

            // C# string switches use ordinal, case-sensitive equality, so "action" or "ACTION"
            // match nothing and reach the throw. Some keys differ from the property they return:
            // "help" gives HelpIcon, "Popover" gives PopOver, "Step" gives Step_Wizard,
            // "Steps_wizard" gives Steps_Wizard and "Wizard_main" gives Wizard_Main, so renaming a
            // property or a key means keeping both sides of the case in step.
            switch (iconName)
            {
                case "Action":
                    return global::LanviRa.Resources.UI.Icons.Action;
                case "Actions":
                    return global::LanviRa.Resources.UI.Icons.Actions;
                case "AdvancedFilters":
                    return global::LanviRa.Resources.UI.Icons.AdvancedFilters;
                case "Attribute":
                    return global::LanviRa.Resources.UI.Icons.Attribute;
                case "Attributes":
                    return global::LanviRa.Resources.UI.Icons.Attributes;
                case "AutomaticRule":
                    return global::LanviRa.Resources.UI.Icons.AutomaticRule;
                case "BasicLayout":
                    return global::LanviRa.Resources.UI.Icons.BasicLayout;
                case "BusinessAnalysisView":
                    return global::LanviRa.Resources.UI.Icons.BusinessAnalysisView;
                case "Calendar":
                    return global::LanviRa.Resources.UI.Icons.Calendar;
                case "Column":
                    return global::LanviRa.Resources.UI.Icons.Column;
                case "Columns":
                    return global::LanviRa.Resources.UI.Icons.Columns;
                case "ComponentsTable":
                    return global::LanviRa.Resources.UI.Icons.ComponentsTable;
                case "ControlInfo":
                    return global::LanviRa.Resources.UI.Icons.ControlInfo;
                case "DataProvider":
                    return global::LanviRa.Resources.UI.Icons.DataProvider;
                case "DataSelector":
                    return global::LanviRa.Resources.UI.Icons.DataSelector;
                case "EmbeddedPage":
                    return global::LanviRa.Resources.UI.Icons.EmbeddedPage;
                case "EntityManager":
                    return global::LanviRa.Resources.UI.Icons.EntityManager;
                case "EntityManagerWarning":
                    return global::LanviRa.Resources.UI.Icons.EntityManagerWarning;
                case "Entity_Summary":
                    return global::LanviRa.Resources.UI.Icons.Entity_Summary;
                case "Event":
                    return global::LanviRa.Resources.UI.Icons.Event;
                case "Events":
                    return global::LanviRa.Resources.UI.Icons.Events;
                case "Filters":
                    return global::LanviRa.Resources.UI.Icons.Filters;
                case "Folder":
                    return global::LanviRa.Resources.UI.Icons.Folder;
                case "FreeStyleGrid":
                    return global::LanviRa.Resources.UI.Icons.FreeStyleGrid;
                case "Grid":
                    return global::LanviRa.Resources.UI.Icons.Grid;
                case "GridColumns":
                    return global::LanviRa.Resources.UI.Icons.GridColumns;
                case "Group":
                    return global::LanviRa.Resources.UI.Icons.Group;
                // Lowercase key, unlike most keys here; "Help" with a capital letter falls through
                // to the exception.
                case "help":
                    return global::LanviRa.Resources.UI.Icons.HelpIcon;
                case "Image":
                    return global::LanviRa.Resources.UI.Icons.Image;
                case "InvisibleAtt":
                    return global::LanviRa.Resources.UI.Icons.InvisibleAtt;
                case "InvisibleSDTItem":
                    return global::LanviRa.Resources.UI.Icons.InvisibleSDTItem;
                case "InvisibleVar":
                    return global::LanviRa.Resources.UI.Icons.InvisibleVar;
                case "LanviRa":
                    return global::LanviRa.Resources.UI.Icons.LanviRa;
                case "Layout":
                    return global::LanviRa.Resources.UI.Icons.Layout;
                case "LayoutContent":
                    return global::LanviRa.Resources.UI.Icons.LayoutContent;
                case "LayoutGrid":
                    return global::LanviRa.Resources.UI.Icons.LayoutGrid;
                case "LineSeparator":
                    return global::LanviRa.Resources.UI.Icons.LineSeparator;
                case "Link":
                    return global::LanviRa.Resources.UI.Icons.Link;
                case "MenuLevel":
                    return global::LanviRa.Resources.UI.Icons.MenuLevel;
                case "Modes":
                    return global::LanviRa.Resources.UI.Icons.Modes;
                case "NoSkipAtt":
                    return global::LanviRa.Resources.UI.Icons.NoSkipAtt;
                case "NoSkipRequiredAtt":
                    return global::LanviRa.Resources.UI.Icons.NoSkipRequiredAtt;
                case "NoSkipRequiredVar":
                    return global::LanviRa.Resources.UI.Icons.NoSkipRequiredVar;
                case "NoSkipVar":
                    return global::LanviRa.Resources.UI.Icons.NoSkipVar;
                case "Order":
                    return global::LanviRa.Resources.UI.Icons.Order;
                case "Orders":
                    return global::LanviRa.Resources.UI.Icons.Orders;
                case "Parameter":
                    return global::LanviRa.Resources.UI.Icons.Parameter;
                case "Parameters":
                    return global::LanviRa.Resources.UI.Icons.Parameters;
                // Key and property differ in capitalization: "Popover" is the only spelling that
                // matches, while "PopOver" throws.
                case "Popover":
                    return global::LanviRa.Resources.UI.Icons.PopOver;
                case "Procedure":
                    return global::LanviRa.Resources.UI.Icons.Procedure;
                case "Prompt":
                    return global::LanviRa.Resources.UI.Icons.Prompt;
                case "QueryViewer":
                    return global::LanviRa.Resources.UI.Icons.QueryViewer;
                case "Refresh":
                    return global::LanviRa.Resources.UI.Icons.Refresh;
                case "RequiredAtt":
                    return global::LanviRa.Resources.UI.Icons.RequiredAtt;
                case "RequiredVar":
                    return global::LanviRa.Resources.UI.Icons.RequiredVar;
                case "SDDynamicLayout":
                    return global::LanviRa.Resources.UI.Icons.SDDynamicLayout;
                case "SDPanel":
                    return global::LanviRa.Resources.UI.Icons.SDPanel;
                case "SDT":
                    return global::LanviRa.Resources.UI.Icons.SDT;
                case "SDTField":
                    return global::LanviRa.Resources.UI.Icons.SDTField;
                case "SDTItemRequired":
                    return global::LanviRa.Resources.UI.Icons.SDTItemRequired;
                case "SDTItemSameRow":
                    return global::LanviRa.Resources.UI.Icons.SDTItemSameRow;
                case "SDTItemSameRowRequired":
                    return global::LanviRa.Resources.UI.Icons.SDTItemSameRowRequired;
                case "SdtLevelCollection":
                    return global::LanviRa.Resources.UI.Icons.SdtLevelCollection;
                case "SelectionSummary":
                    return global::LanviRa.Resources.UI.Icons.SelectionSummary;
                case "StatusWarning":
                    return global::LanviRa.Resources.UI.Icons.StatusWarning;
                // "Step" and "Steps_wizard" lead to two different resources, Step_Wizard and
                // Steps_Wizard, whose names differ only by one letter.
                case "Step":
                    return global::LanviRa.Resources.UI.Icons.Step_Wizard;
                case "Steps_wizard":
                    return global::LanviRa.Resources.UI.Icons.Steps_Wizard;
                case "Tab":
                    return global::LanviRa.Resources.UI.Icons.Tab;
                case "Tabs":
                    return global::LanviRa.Resources.UI.Icons.Tabs;
                case "Template":
                    return global::LanviRa.Resources.UI.Icons.Template;
                case "Textblock":
                    return global::LanviRa.Resources.UI.Icons.Textblock;
                case "Theme":
                    return global::LanviRa.Resources.UI.Icons.Theme;
                case "Transaction":
                    return global::LanviRa.Resources.UI.Icons.Transaction;
                case "UserRegion":
                    return global::LanviRa.Resources.UI.Icons.UserRegion;
                case "Variable":
                    return global::LanviRa.Resources.UI.Icons.Variable;
                case "WebComponentControl":
                    return global::LanviRa.Resources.UI.Icons.WebComponentControl;
                case "WebComponentObject":
                    return global::LanviRa.Resources.UI.Icons.WebComponentObject;
                case "WebComponentWarning":
                    return global::LanviRa.Resources.UI.Icons.WebComponentWarning;
                case "WebDynamicLayout":
                    return global::LanviRa.Resources.UI.Icons.WebDynamicLayout;
                case "WebPanel":
                    return global::LanviRa.Resources.UI.Icons.WebPanel;
                case "WebPanelWarning":
                    return global::LanviRa.Resources.UI.Icons.WebPanelWarning;
                case "Wizard_main":
                    return global::LanviRa.Resources.UI.Icons.Wizard_Main;
            }
            // Reached for any non-null key with no case above; the message repeats the key, so an
            // unknown name such as "Foo" produces "icon not found for Foo".
            throw new System.ArgumentException("icon not found for " + iconName);
        }

        /// <summary>
        /// Converts an icon into an Image for controls that take images rather than icons, and uses
        /// the same key set as GetIcon.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Image GetIconImage(string iconName)
        {
            // Any ArgumentException from GetIcon for an unknown key propagates unchanged, so this
            // method throws for the same keys that GetIcon rejects.
            Icon icon = GetIcon(iconName);
            // Only a null key leads here, because GetIcon never returns null for a key it matches
            // in its switch.
            if (icon == null)
            {
                return null;
            }
            // Icon.ToBitmap creates a new Bitmap at the icon's size on each call, so every call
            // yields a separate object that the caller owns and should dispose when done.
            return icon.ToBitmap();
        }

        /// <summary>
        /// Looks up full images rather than icons; keys are checked against their own list, so icon
        /// keys such as "Action" throw here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Image GetImage(string imageName)
        {
            // Same contract as GetIcon: null yields null, while an unrecognized non-null name
            // throws below.
            if (imageName == null)
            {
                return null;
            }

            // Ordinal, case-sensitive match as in GetIcon. The result is the resource property's
            // value as is, with no conversion, unlike GetIconImage.
            switch (imageName)
            {
                case "NoSummary_Preview":
                    return global::LanviRa.Resources.UI.Images.NoSummary_Preview;

                case "WebPanelDesignerLogo":
                    return global::LanviRa.Resources.UI.Images.WebPanelDesignerLogo;

                case "AttributesPreview":
                    return global::LanviRa.Resources.UI.Images.AttributesPreview;

                case "FreeStyleGridPreview":
                    return global::LanviRa.Resources.UI.Images.FreeStyleGridPreview;

                // "Grid" also appears among the icon keys, but here it returns the property from
                // the Images resource class, not the Icon from the Icons class, so the same name
                // gives a different resource depending on which method is called.
                case "Grid":
                    return global::LanviRa.Resources.UI.Images.Grid;

                case "SDPanelDesignerLogo":
                    return global::LanviRa.Resources.UI.Images.SDPanelDesignerLogo;

                case "StandardGridPreviewSD":
                    return global::LanviRa.Resources.UI.Images.StandardGridPreviewSD;

                case "AttributesPreviewSD":
                    return global::LanviRa.Resources.UI.Images.AttributesPreviewSD;
            }
            // The message starts with "image" rather than "icon", so the text alone tells which
            // lookup failed; for example "Foo" produces "image not found for Foo".
            throw new System.ArgumentException("image not found for " + imageName);

        }

    }
}
