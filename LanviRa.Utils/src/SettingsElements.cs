/*
 * Lists settings element names as public string constants, each value spelled exactly like its
 * member name.
 */
namespace LanviRa.Utils
{
    public static class SettingsElements
    {
        public const string Config = "Config";
        public const string Template = "Template";
        public const string Objects = "Objects";
        public const string Theme = "Theme";
        /// <summary>
        /// PromptTheme and PromptGrid are distinct from Theme and Grid. SettingsChildren lists
        /// PromptGrid under Grid, but under Theme it lists plain Prompt rather than PromptTheme.
        /// </summary>
        public const string PromptTheme = "PromptTheme";
        public const string Grid = "Grid";
        public const string PromptGrid = "PromptGrid";
        public const string StandardActions = "StandardActions";
        public const string Action = "Action";
        public const string Context = "Context";
        public const string ContextVariable = "ContextVariable";
        public const string Transaction = "Transaction";
        public const string Layout = "Layout";
        public const string PromptRulesLayout = "PromptRulesLayout";
        public const string LayoutRule = "LayoutRule";
        public const string Transformations = "Transformations";
        public const string WebFormTransformation = "WebFormTransformation";
        public const string VariablesTransformation = "VariablesTransformation";
        public const string CodeTransformation = "CodeTransformation";
        public const string ConditionOp = "ConditionOp";
        public const string PatternCondition = "PatternCondition";
        public const string Labels = "Labels";
    }
}
