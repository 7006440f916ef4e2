/*
 * A modal text editor whose GetPartType reports the Conditions part type.
 */
using System;
using System.Drawing.Design;
using Artech.Packages.Genexus.UI.TypeEditors;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.UITypeEditors
{
    public class CodeUITypeEditor : ModalTextUITypeEditor
    {
        protected override Guid GetPartType()
        {
            return PartType.Conditions;
        }
    }
}
