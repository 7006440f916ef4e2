/*
 * Builds the preview variable script by taking the inherited script and appending one more
 * assignment holding the configured overflow menu position.
 */
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.Objects.Commands;
using Artech.Genexus.Common.Parts.SDPanel;

using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils.Preview;


namespace Jalnora.SELDAZO.Common.Preview
{
    public class BasePreviewProvider : LanviRaPreviewProvider
    {
        public BasePreviewProvider(KBModel model) : base(model)
        {
        }

        public override string PreviewVariables()
        {
            StringBuilder html = new StringBuilder(base.PreviewVariables());
            // For a setting whose text is Right, this appends the line K2BT_OverflowMenuPosition =
            // "Right"; after the base variables.
            html.AppendLine(string.Format("K2BT_OverflowMenuPosition = \"{0}\";", SELDAZOGeneralSettings.Instance.OverflowMenuPosition));
            return html.ToString();
        }


    }
}
