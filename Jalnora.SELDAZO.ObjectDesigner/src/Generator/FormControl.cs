using System;
namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    /// <summary>
    /// Represents a UI control in the Output. Uniquely identified by InternalId
    /// </summary>
    public class FormControl : IComparable<FormControl>,IEquatable<FormControl>
	{
		/// <summary>
		/// Constructs a new instance
		/// </summary>
		public FormControl(string internalId, string controlName)
		{
			InternalId = internalId;
			ControlName = controlName;
		}

		/// <summary>
		/// Control ID
		/// </summary>
		public string InternalId { get; }

		/// <summary>
		/// Control Name
		/// </summary>
		public string ControlName {get;}

		internal FormControl ReplacedFormVariable { get; set;}

		#region IComparable<FormControl> Members
		/// <summary>
		/// Compares two FormControl
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public int CompareTo(FormControl other) 
		{
			// Identity is InternalId only; ControlName does not affect ordering or equality.
			// Culture-invariant, not ordinal, comparison.
			return String.Compare(this.InternalId, other.InternalId, StringComparison.InvariantCulture);
		}
		#endregion

		#region IEquatable<FormControl> Members
		/// <summary>
		/// Check for equality
		/// </summary>
		public bool Equals(FormControl other)
		{
			// Equals is not overridden along with GetHashCode, so hashed collections still use
			// reference equality.
			return this.CompareTo(other) == 0;
		}
		#endregion
	}


}
