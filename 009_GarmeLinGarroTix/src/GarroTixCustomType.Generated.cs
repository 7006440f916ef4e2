using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using GarmeLin.K2B.Common.Objects;
using GarmeLin.K2B.Common.Services;
using Jalnora.Architecture.Common.Attributes;
using GarmeLin.GarroTix.Exceptions;
using Jalnora.Genexus.Common.Parts.Properties;
using Jalnora.Genexus.Common.Utils;
using Jalnora.Architecture.Common.Exceptions;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Constants;
using Jalnora.Architecture.Common;
using Jalnora.Genexus.Common.Parts.Variables;
using Jalnora.Architecture.Language.Services;
using Jalnora.Architecture.Common.Dialogs;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Common;
using System.Windows.Forms;
using GarmeLin.K2B.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common;
using Jalnora.Common.Diagnostics;
using Jalnora.Architecture.Common.Search;
using Jalnora.Architecture.Common.Diff;

namespace GarmeLin.GarroTix
{
	#region Constants
	/// <summary>
	/// This holds names of custom property types, kept apart from the element and link names.
	/// </summary>
	public static class GarroTixCustomType
	{
		/// <summary>
		/// This is the name of the custom type used for responsive sizes.
		/// </summary>
		public const string ResponsiveSizes = "ResponsiveSizes";
	}

	/// <summary>
	/// These are the sides where the mode buttons can be placed. Right is declared first, so it is
	/// the enum's default value, 0.
	/// </summary>
	public enum ModesLayout
	{
		Right,
		Left
	}
	#endregion Constants
}
