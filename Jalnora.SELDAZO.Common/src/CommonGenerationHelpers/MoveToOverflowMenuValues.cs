// Its callers (part 006's ActionNode, part 009's MoveToOverflowMenuValuesResolver) offer AllValues for an in-grid
// action's MoveToOverflowMenu property; the values are those WebLayoutHelper.GetResponsiveColumnClassesForAction reads.
namespace Jalnora.SELDAZO.Common.CommonGenerationHelpers
{
    public static class MoveToOverflowMenuValues
    {
        public const string Never = "Never";
        public const string InExtraSmall = "In Extra Small";
        public const string InSmallAndLower = "In Small and lower";
        public const string InMediumAndLower = "In Medium and lower";
        public const string Always = "Always";

        /// <summary>
        /// Every value, from never moved to the overflow menu to always moved.
        /// </summary>
        public static readonly string[] AllValues = { Never, InExtraSmall, InSmallAndLower, InMediumAndLower, Always };
    }
}
