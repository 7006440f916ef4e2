/*
 * A text expression editor whose GetPartType reports the Documentation part type.
 */
using System;
using System.Drawing.Design;
using Artech.Packages.Genexus.UI.TypeEditors;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.UITypeEditors
{
    public class K2BTextExpressionEditor :TextExpressionEditor
    {
        protected override Guid GetPartType()
        {
            return PartType.Documentation;
        }
    }
}
