/*
 * Wraps an SD panel so a caller can fetch its variables part and later hand a part back to the
 * panel through AfterPartUsed.
 */
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    public class SDPanelHelper
    {
        public SDPanelHelper(SDPanel sdpanel)
        {
            this.SDPanel = sdpanel;
        }
        public SDPanel SDPanel { set; get; }
        public VariablesPart GetVariablesPart()
        {
            return this.SDPanel.GetPart<VariablesPart>();
        }

        public void SetVariablesPart(VariablesPart part)
        {
            this.SDPanel.AfterPartUsed(part);
        }
    }
}
