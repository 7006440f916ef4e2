/*
 * Adds one more assignment, taken from the general settings, to the script variables the base
 * preview provider produces.
 */
using LanviRa.Utils.Preview;
using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using LanviRa.Utils.WizardSettings;
using System.Text;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Definition;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.Preview
{
    public partial class BasePreviewProvider : LanviRaPreviewProvider
    {
        public override string PreviewVariables()
        {
            // The builder starts from the base output, so the inherited variables come first and
            // the new assignment follows them.
            StringBuilder previewVariablesSB = new StringBuilder(base.PreviewVariables());

            // The setting is placed between double quotes as is, and AppendLine ends the
            // assignment with a line break.
            previewVariablesSB.AppendLine(string.Format("K2BT_OverflowMenuPosition = \"{0}\";", K2BGeneralSettings.Instance.OverflowMenuPosition));
            
            return previewVariablesSB.ToString();
        }
    }
}
