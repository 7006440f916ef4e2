using System.Collections.Generic;
using System.Text;
using Artech.Common.Collections.Layers;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Framework.Commands;
using Artech.Architecture.Common.Services;
using Artech.Packages.Genexus.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Language.Services;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Editors;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Descriptors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Artech.Architecture.UI.Framework.Editors.Regions;
using Artech.Architecture.UI.Framework.Components;
using Artech.Architecture.Common.Utils;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Content shown in a grid view: its security check, code, button image, container table, the
	/// controls tied to the view, and the code appended when the view becomes active.
	/// </summary>
	interface IGridElementContent
	{
		bool ViewHasSecurity();

		string GetOnActiveViewSecurityCondition();

		string GetCode();

		Jalnora.Genexus.Common.Objects.Image GetButtonImage();

		string GetContainerTableName();

		IEnumerable<string> GetControlsRelatedToGridView();

		/// <summary>
		/// Writes into the caller's builder instead of returning a string, so output from several
		/// contents can share one buffer.
		/// </summary>
		void AppendOnActiveViewCode(StringBuilder sb);
	}
}
