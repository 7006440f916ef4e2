/*
 * Holds process-wide static flags that show whether a pattern is being applied or an entity is
 * being generated.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;

namespace LanviRa.WebFormToFormDesigner
{
    public static class Status
    {
        static bool applyingPattern = false;
        static bool generatingEntity = false;

        public static bool IsApplyingPattern()
        {
            return applyingPattern;
        }
        /// <summary>
        /// Each call flips the flag, so two calls bring it back to its earlier value.
        /// </summary>
        public static void SetApplyingPattern()
        {
            applyingPattern = !applyingPattern;
        }
        public static bool IsGeneratingEntity()
        {
            return generatingEntity;
        }
        public static void SetGeneratingEntity()
        {
            generatingEntity = true;
        }
        public static void ResetEntityGeneration()
        {
            generatingEntity = false;
        }
    }
}
