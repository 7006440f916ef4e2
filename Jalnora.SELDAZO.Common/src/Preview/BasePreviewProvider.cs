using System;
using System.Text;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils.Preview;
using Messages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.Common.Preview
{
    /// <summary>
    /// Base preview provider for the add-on; it adds the general settings that preview markup reads
    /// on top of whatever the base provider already declares.
    /// </summary>
    public class BasePreviewProvider : LanviRaPreviewProvider
    {
        /**
         * <summary>
         * Constructs a new instance of <see cref="BasePreviewProvider"/> using the given model.
         * </summary>
         * <param name="model">The model.</param>
         */
        public BasePreviewProvider(KBModel model) : base(model)
        {
        }

        /**
         * <summary>
         * Gets the DKT (preview-only code) to be used to render variables in the preview.
         * </summary>
         * <param name="model">The model</param>
         * <returns>variables DKT</returns>
         */
        public override string PreviewVariables(KBModel model)
        {
            SELDAZOGeneralSettings generalSettings = SELDAZOGeneralSettings.Get(model);
            StringBuilder stringBuilder = new StringBuilder(base.PreviewVariables(model));
            // Emits one assignment line per call, so the preview markup can read the overflow menu
            // position from the model's general settings instead of a fixed value.
            stringBuilder.AppendLine(String.Format("K2BT_OverflowMenuPosition = \"{0}\";", generalSettings.OverflowMenuPosition));
            return stringBuilder.ToString();
        }
    }
}
