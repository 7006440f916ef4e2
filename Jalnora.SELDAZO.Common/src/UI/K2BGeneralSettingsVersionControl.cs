/*
 * Declares an internal UI class with no members; the usings bring in Windows Forms and platform
 * namespaces.
 */
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Architecture.Common;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;

namespace Jalnora.SELDAZO.Common.UI
{
	internal class K2BGeneralSettingsVersionControl
	{
 
	}
}
