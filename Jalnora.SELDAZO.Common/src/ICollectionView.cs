/*
 * Declares the members of a collection view with switchable content views. Three return names as
 * strings: the switch toolbar control, the contents container control and the selector variable.
 * GetAvailableContentViewOptions returns the IGridElementContent choices.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public interface ICollectionView
	{
		string GetViewSwitchToolbarControlName();
		string ViewSelectorVariableName();
		IEnumerable<IGridElementContent> GetAvailableContentViewOptions();
		string GetContentsContainerControlName();
	}
}
