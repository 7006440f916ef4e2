/*
 * Declares an internal helper type in the GarmeLin.GarroTix namespace that builds on the patterns
 * package's PatternImportHelper.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects.PartImporters;
using System.Windows.Forms;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// The body is empty, so an instance behaves exactly like its PatternImportHelper base and
	/// inherits every member unchanged.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
	}
}
