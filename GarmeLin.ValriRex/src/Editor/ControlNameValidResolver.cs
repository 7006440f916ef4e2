/*
 * Validates a property value as a control name: it must start with an ASCII letter, followed only
 * by ASCII letters, digits or underscores.
 */
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

namespace GarmeLin.ValriRex.Editor
{
	internal class ControlNameValidResolver : Artech.Common.Properties.IValidResolver, Artech.Common.Properties.IResolver
	{
		/// <summary>
		/// For example, "txtName_2" matches, while "2txt" and "txt-name" fail.
		/// </summary>
		static Regex validControlNameRegexp = new Regex("^[A-Za-z][A-Za-z0-9_]*$");

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetDependencies()
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsValid(Artech.Common.Properties.IPropertyBag propertyBag, object value)
		{
			string controlName = value as string;
			// A value that is not a string becomes null here, and Regex.IsMatch throws
			// ArgumentNullException on null input.
			return validControlNameRegexp.IsMatch(controlName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ControlNameValidResolver()
		{
		}
	}
}
