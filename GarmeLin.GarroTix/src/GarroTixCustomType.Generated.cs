/*
 * Holds a public string constant whose value equals its own name, plus a two-member enumeration.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Helpers;
using Artech.Common;
using System.Windows.Forms;
using GarmeLin.SELDAZO.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common;
using Artech.Common.Diagnostics;

namespace GarmeLin.GarroTix
{
	#region Constants
	public static class GarroTixCustomType
	{
		public const string ResponsiveSizes = "ResponsiveSizes";
	}

	/// <summary>
	/// No explicit values are given, so Right is 0 and Left is 1; reordering the members swaps
	/// them.
	/// </summary>
	public enum ModesLayout
	{
		Right,
		Left
	}
	#endregion Constants
}
