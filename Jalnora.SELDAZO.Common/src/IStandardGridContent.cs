/*
 * Standard grid view content that also exposes its list of columns.
 */
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common
{
    public interface IStandardGridContent : IGridElementContent
    {
        IEnumerable<IStandardGridColumn> Columns { get; }
    }
}
