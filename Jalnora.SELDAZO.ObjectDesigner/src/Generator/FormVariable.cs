using System;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    /// <summary>
    /// A Genexus varaible that can be defined as a layout part variable
    /// </summary>
    public class FormVariable : IComparable<FormVariable>, IEquatable<FormVariable>
	{
		/// <summary>
		/// Implements a copy constructor to refresh the referenced objects
		/// </summary>
		internal FormVariable(FormVariable formVariable)
		{
			InternalId = formVariable.InternalId;
			IdIsActualName = formVariable.IdIsActualName;
			// The copy starts with no replacement link.
			ReplacedFormVariable = null;
			// Reloads the variable by name from its part so the copy points at the current
			// instance; if it is no longer found the old reference is kept.
			Variable objVariable = formVariable.Variable.Part.GetVariable(formVariable.Variable.Name);
			if(objVariable != null)
				Variable = objVariable;
			else
				Variable = formVariable.Variable;
		}
		
		/// <summary>
		/// Constructs a new form variable, which can be associated to a Layout part
		/// </summary>
		/// <param name="variable"></param>
		/// <param name="internalId"></param>
		public FormVariable(Variable variable, string internalId)
        {
			InternalId = internalId;
			Variable = variable;
        }
		/// <summary>
		/// strawman:no_doc
		/// </summary>
		public FormVariable(Variable variable) : this(variable, variable.Name)
		{
			// Only this overload sets the flag; the two-argument one leaves it false even when the
			// id equals the name.
			IdIsActualName = true;
		}

		#region IComparable<FormVariable> Members
		/// <summary>
		/// Compares two FormVariables
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public int CompareTo(FormVariable other)
		{
			// Identity is InternalId alone, compared culture-invariantly; the variable itself is
			// ignored.
			return String.Compare(this.InternalId, other.InternalId, StringComparison.InvariantCulture);
		}

		#endregion

		#region IEquatable<FormVariable> Members
		/// <summary>
		/// Check if a FormVariable is equal to another
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public bool Equals(FormVariable other)
		{
			return this.CompareTo(other) == 0;
		}
		#endregion

		/// <summary>
		/// ID of the variable. May be different to variable ID.
		/// </summary>
		public string InternalId { get; }

		/// <summary>
		/// Genexus variable
		/// </summary>
		public Variable Variable { get; }

		/// <summary>
		/// if the Variable name is the same as id
		/// </summary>
		public bool IdIsActualName { get; }

        internal FormVariable ReplacedFormVariable { get; set; }

	}


}
