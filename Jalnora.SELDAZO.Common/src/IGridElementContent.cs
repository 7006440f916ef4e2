/*
 * Describes one grid view. It supplies the view's generated code, button image, security condition
 * for activation, container control, related controls and filter context. Code for activating the
 * view is appended to a StringBuilder supplied by the caller.
 */
using Artech.Genexus.Common.Objects;
using System.Collections.Generic;
using System.Text;

namespace Jalnora.SELDAZO.Common
{
    public interface IGridElementContent
    {
        string GetCode();
        Image GetButtonImage();
        bool HasSecurity { get; }
        string GetOnActiveViewSecurityCondition();
        string GetContainerControlName();

        IEnumerable<string> GetControlsRelatedToGridView();
        void AppendOnActiveViewCode(StringBuilder sb);
        IFilterContext GetFilterContext();
        string GetAbstractWebForm();
    }
}
