/*
 * Groups child element names by settings parent. Each nested class is named after a parent, and
 * its constants are the child names listed for that parent. Most values match SettingsElements
 * constants, but PromptLayout, Theme's Prompt and the StandardActions names have no counterpart
 * there.
 */
namespace LanviRa.Utils
{
    public static class SettingsChildren
    {
        public static class Config
        {
            public const string Template = "Template";
            public const string Transaction = "Transaction";
            public const string Objects = "Objects";
            public const string Theme = "Theme";
            public const string Labels = "Labels";
            public const string Grid = "Grid";
            public const string StandardActions = "StandardActions";
            public const string Context = "Context";
            public const string Layout = "Layout";
        }

        public static class ConditionOp
        {
            /// <summary>
            /// The underscore is needed because C# rejects a member named like its enclosing class.
            /// The value stays ConditionOp, so ConditionOp is listed as a child of itself.
            /// </summary>
            public const string _ConditionOp = "ConditionOp";
            public const string PatternCondition = "PatternCondition";
        }

        public static class Context
        {
            public const string ContextVariable = "ContextVariable";
        }

        public static class Grid
        {
            public const string PromptGrid = "PromptGrid";
        }

        public static class Layout
        {
            public const string PromptLayout = "PromptLayout";
        }

        public static class LayoutRule
        {
            /// <summary>
            /// LayoutRule lists the same two condition children as ConditionOp, plus
            /// Transformations, whose own children appear in the Transformations class below.
            /// </summary>
            public const string ConditionOp = "ConditionOp";
            public const string PatternCondition = "PatternCondition";
            public const string Transformations = "Transformations";
        }

        public static class PromptRulesLayout
        {
            public const string LayoutRule = "LayoutRule";
        }

        public static class StandardActions
        {
            public const string Insert = "Insert";
            public const string Refresh = "Refresh";
            public const string Cancel = "Cancel";
        }

        public static class Theme
        {
            public const string Prompt = "Prompt";
        }

        public static class Transformations
        {
            public const string CodeTransformation = "CodeTransformation";
            public const string WebFormTransformation = "WebFormTransformation";
            public const string VariablesTransformation = "VariablesTransformation";
        }
    }
}
