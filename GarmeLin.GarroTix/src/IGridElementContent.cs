/*
 * Defines the contract for content shown in a grid element, so a caller can query its view
 * security, code, button image, container table and related controls, and have it add its own
 * activation code.
 */
using System.Collections.Generic;
using System.Text;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace GarmeLin.GarroTix
{
	interface IGridElementContent
	{
		bool ViewHasSecurity();

		string GetOnActiveViewSecurityCondition();

		string GetCode();

		Artech.Genexus.Common.Objects.Image GetButtonImage();

		string GetContainerTableName();

		IEnumerable<string> GetControlsRelatedToGridView();

		/// <summary>
		/// Writes into the builder passed in rather than returning text.
		/// </summary>
		void AppendOnActiveViewCode(StringBuilder sb);
	}
}
