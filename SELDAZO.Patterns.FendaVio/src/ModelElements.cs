/*
 * Defines the string keys of the FendaVio pattern instance: element type names, the child
 * collection names under each parent, and each element's attribute names. It also declares the
 * IFendaVioInstanceElement contract for element wrappers. Editor commands compare node types
 * against InstanceElements, and CommandOpenObject reads a web object's target through
 * InstanceAttributes.WebObject.Gxobject.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using System;
using SELDAZO.Patterns.FendaVio;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
namespace SELDAZO.Patterns.FendaVio
{
using ModelMenuLevel = Artech.Packages.Patterns.Objects.PatternInstanceElement;
    /// <summary>
    /// Each element wrapper exposes its owning instance and parent element, and Clone produces a
    /// copy of it.
    /// </summary>
    public interface IFendaVioInstanceElement
    {
        FendaVioInstance Instance { get;}

        IFendaVioInstanceElement Parent { get;}

        IFendaVioInstanceElement Clone();

    }

    /// <summary>
    /// Element type names in PascalCase. CommandGetNodeHelp matches them against a node's
    /// specification name and FendaVioEditorHelper against its Type, so changing a value makes
    /// those matches fail for that type.
    /// </summary>
    public static class InstanceElements
    {
        public const string Instance = "Instance";

        public const string Menu = "Menu";

        public const string SubMenu = "SubMenu";

        public const string IncludedMenu = "IncludedMenu";

        public const string WebObject = "WebObject";

        public const string Arguments = "Arguments";

        public const string Argument = "Argument";
    }

    /// <summary>
    /// Child collection names in camelCase, grouped by parent element. Menu and SubMenu accept the
    /// same three children, so submenus can nest.
    /// </summary>
    public static class InstanceChildren
    {
        public static class Instance
        {
            public const string Menu = "menu";

        }

        public static class Menu
        {
            public const string SubMenu = "subMenu";

            public const string IncludedMenu = "includedMenu";

            public const string WebObject = "webObject";

        }

        public static class SubMenu
        {
            /// <summary>
            /// Carries an underscore because C# forbids a member with the same name as its
            /// enclosing class SubMenu; the value is still subMenu.
            /// </summary>
            public const string _SubMenu = "subMenu";

            public const string IncludedMenu = "includedMenu";

            public const string WebObject = "webObject";

        }

        public static class WebObject
        {
            public const string Arguments = "arguments";

        }

        public static class Arguments
        {
            public const string Argument = "argument";

        }

    }

    /// <summary>
    /// Attribute keys per element type, in camelCase, used to index an element's Attributes, as
    /// CommandOpenObject does with Gxobject.
    /// </summary>
    public static class InstanceAttributes
    {
        public static class Menu
        {
            public const string GenerateStaticLoadMenuProcedure = "generateStaticLoadMenuProcedure";

            public const string GenerateInitializationProcedure = "generateInitializationProcedure";

            public const string ProcedureName = "procedureName";

            public const string InitializationProcedureName = "initializationProcedureName";

            public const string IncludeInStaticMenuList = "includeInStaticMenuList";

            public const string IncludeInMenuInitializationList = "includeInMenuInitializationList";

        }

        public static class SubMenu
        {
            public const string Code = "code";

            public const string Description = "description";

            public const string Image = "image";

            public const string ImageReference = "imageReference";

            public const string ImageClass = "imageClass";

            public const string ShowAs = "showAs";

            public const string GeneratedByScanMenu = "generatedByScanMenu";

            public const string ShowInExtraSmall = "showInExtraSmall";

            public const string ShowInSmall = "showInSmall";

            public const string ShowInMedium = "showInMedium";

            public const string ShowInLarge = "showInLarge";

        }

        public static class IncludedMenu
        {
            public const string Object = "object";

            public const string ObjectReference = "objectReference";

            public const string StaticMenuLoadProcedure = "staticMenuLoadProcedure";

            public const string StaticMenuLoadProcedureReference = "staticMenuLoadProcedureReference";

        }

        public static class WebObject
        {
            /// <summary>
            /// Holds the referenced object, which CommandOpenObject reads and casts to WebPanel.
            /// </summary>
            public const string Gxobject = "gxobject";

            public const string GxobjectReference = "gxobjectReference";

            public const string Code = "code";

            public const string Description = "description";

            public const string Image = "image";

            public const string ImageReference = "imageReference";

            public const string ImageClass = "imageClass";

            public const string Condition = "condition";

            public const string EntityName = "entityName";

            public const string TransactionName = "transactionName";

            public const string StandardActivityType = "standardActivityType";

            public const string UserActivityType = "userActivityType";

            public const string GeneratedByScanMenu = "generatedByScanMenu";

            /// <summary>
            /// Four per-size visibility keys, the same set that SubMenu carries.
            /// </summary>
            public const string ShowInExtraSmall = "showInExtraSmall";

            public const string ShowInSmall = "showInSmall";

            public const string ShowInMedium = "showInMedium";

            public const string ShowInLarge = "showInLarge";

        }

        public static class Argument
        {
            public const string Value = "value";

        }

        public static class Arguments
        {
            public const string Hidden = "hidden";

        }

    }

}
