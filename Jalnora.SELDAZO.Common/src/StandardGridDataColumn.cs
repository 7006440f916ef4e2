// What a grid's data columns take when their grid gives nothing: part 008's grid generation
// (CommonGridGenerationHelper.GetEffectiveFreezeColumnTitles) reads the freeze setting of a grid that has no attributes
// from here: its titles are not frozen.
namespace Jalnora.SELDAZO.Common
{
    public static class StandardGridDataColumn
    {
        public const FreezeColumnTitlesEnum DefaultFreezeColumnTitles = FreezeColumnTitlesEnum.Never;
    }
}
