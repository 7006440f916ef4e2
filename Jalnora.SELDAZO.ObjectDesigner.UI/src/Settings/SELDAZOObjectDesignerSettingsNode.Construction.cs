using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using LanviRa.Utils.UI.Icons;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.Settings
{
	/// <summary>
	/// Settings node of one generator, shown with the generator's description and icon; its
	/// settings object is loaded through ThisSettings on first use.
	/// </summary>
	public partial class SELDAZOObjectDesignerSettingsNode
	{
		private readonly ThisSettings _data;

		public SELDAZOObjectDesignerSettingsNode(IGeneratorManager genManager)
			: base(genManager.GeneratorDescription,
				IconResolver.GetIcon(genManager.Icon),
				IconResolver.GetIcon(genManager.Icon),
				false)
		{
			_data = new ThisSettings(genManager);
		}

		private partial class ThisSettings
		{
			private readonly IGeneratorManager genManager;
			private BaseDesignerNodeSettingsAttributes m_data;
		}
	}
}
