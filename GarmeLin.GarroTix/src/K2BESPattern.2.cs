/*
 * Declares an internal class K2BESPattern in the GarmeLin.GarroTix namespace, with empty Methods
 * and Properties regions and no members.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Model;
using Artech.Architecture.Common.Services;
using LanviRa.Resources;

namespace GarmeLin.GarroTix
{
	class K2BESPattern
	{
		#region Methods

		#endregion

		#region Properties

		#endregion
	}
}
