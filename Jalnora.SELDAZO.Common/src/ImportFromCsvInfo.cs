/*
 * A mutable struct holding the three object names generated for CSV import, so it is copied
 * whenever it is passed or assigned.
 */
namespace Jalnora.SELDAZO.Common
{
    public struct ImportFromCsvInfo
    {
        public string GeneratedObjectName;
        public string GeneratedPreviewObjectName;
        public string GeneratedPreviewPanelObjectName;
    }
}
