/*
 * Holds a web panel name and resolves it in a model through RefToXpz.Get, giving null when the
 * match is not a WebPanel.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class RefToWebPanel
	{
		public readonly string Name;
		public RefToWebPanel(string name)
		{
			Name = name;
		}

		public WebPanel Get(KBModel model)
		{
			return RefToXpz.Get(model, ObjClass.WebPanel, Name) as WebPanel;
		}
	}
}
