/*
 * Class-level attribute describing one method (event or subroutine) that a class declares:
 * internal id, method type, visibility, pattern name, optional flag and parentheses flag.
 * Constructors chain so that the four-argument form sets optional to false and the six-argument
 * form overrides hasParentheses. After construction, only PatternName and MayBeDefinedByUser can
 * change.
 */
using System;
using System.Diagnostics;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
	/// <summary>
	/// AllowMultiple lets one class declare several methods, each with its own attribute instance.
	/// Inherited passes them to subclasses.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class,
		AllowMultiple = true, Inherited = true)]
	[DebuggerDisplay("InternalId={_internalId},PatternName={_patternName},Visibility={_MethodVisibilityType},MethodType={_methodType}")]
	public sealed class MethodDefAttribute : System.Attribute
	{
		private readonly string _internalId;
		private string _patternName;
		private readonly MethodVisibilityType_Enum _MethodVisibilityType;
		private readonly MethodType_Enum _methodType;
		private readonly bool _optional;
		private readonly bool _hasParentheses;
		private bool _mayBeDefinedByUser;

		/// <summary>
		/// A method declared without the optional flag is not optional.
		/// </summary>
		public MethodDefAttribute(string internalId, MethodType_Enum methodType, MethodVisibilityType_Enum methodVisibilityType, string patternName) : this(internalId, methodType, methodVisibilityType, patternName, false)
		{
		}

		public MethodDefAttribute(string internalId, MethodType_Enum methodType, MethodVisibilityType_Enum methodVisibilityType, string patternName, bool optional)
		{
			_internalId = internalId;
			_patternName = patternName;
			_methodType = methodType;
			_MethodVisibilityType = methodVisibilityType;
			// Every constructor passes through here, so MayBeDefinedByUser starts false and can
			// only be turned on through its setter.
			this.MayBeDefinedByUser = false;
			_optional = optional;
			_hasParentheses = false;
		}

		public MethodDefAttribute(string internalId, MethodType_Enum methodType, MethodVisibilityType_Enum methodVisibilityType, string patternName, bool optional, bool hasParentheses) : this(internalId, methodType, methodVisibilityType, patternName, optional)
		{
			// This runs after the chained constructor has set the flag to false, so this value
			// wins.
			_hasParentheses = hasParentheses;
		}

		#region Properties
		public string InternalId { get { return _internalId; } }
		public string PatternName { get { return _patternName; } set { _patternName = value; } }
		public MethodType_Enum MethodType { get { return _methodType; } }
		public MethodVisibilityType_Enum MethodVisibilityType { get { return _MethodVisibilityType; } }
		public bool Optional { get { return _optional; } }
		public bool MayBeDefinedByUser { get { return _mayBeDefinedByUser; } set { _mayBeDefinedByUser = value; } }
		public bool HasParentheses { get { return _hasParentheses; } }
		#endregion
	}
}
