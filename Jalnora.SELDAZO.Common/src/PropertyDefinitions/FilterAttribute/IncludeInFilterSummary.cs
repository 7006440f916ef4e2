/*
 * When a filter enters the summary; only WhenNotEmpty carries a Description label.
 */
using System.ComponentModel;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute
{
    public enum IncludeInFilterSummary
    {
        [Description("When not empty")]
        WhenNotEmpty,
        Never,
        Yes
    }
}
