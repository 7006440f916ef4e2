/*
 * Extends the base provider's preview variable script with one more assignment that carries the
 * configured overflow menu position.
 */
using System.Text;
using Artech.Common.Helpers.IO;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils.GenexusExtensions;
using LanviRa.Utils.Preview;

namespace Jalnora.SELDAZO.Common.Preview
{
    public class BasePreviewProvider : LanviRaPreviewProvider
    {
        public BasePreviewProvider(KBModel model) : base(model) { }

        public override string PreviewVariables()
        {
            StringBuilder variables = new StringBuilder(base.PreviewVariables());

            // Appended after all base variables, as K2BT_OverflowMenuPosition = "<text>"; where
            // the text is the setting's ToString result.
            variables.AppendLine(
                string.Format("K2BT_OverflowMenuPosition = \"{0}\";", K2BGeneralSettings.Instance.OverflowMenuPosition.ToString()));
            return variables.ToString();
        }
    }
}
