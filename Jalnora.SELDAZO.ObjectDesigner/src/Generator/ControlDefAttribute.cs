using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{

    /// <summary>
    /// Defines a valid control of the Layout
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class ControlDefAttribute : Attribute
	{

        private readonly string _internalId;
        private readonly string _patternName;
		private readonly ControlVisibilityType_Enum _controlVisibilityType;
		private readonly ControlType_Enum _controlType;
        private readonly bool _optional;
		private readonly string[] _oldPatternNames;

		/// <summary>
		/// Control Def; a control declared without the optional flag is not optional.
		/// </summary>
        public ControlDefAttribute(string internalId, ControlType_Enum controlType, ControlVisibilityType_Enum controlVisibilityType,
            string patternName) : this(internalId, controlType, controlVisibilityType, patternName, false)
        {
        }

		/// <summary>
		/// Control Def
		/// </summary>
        public ControlDefAttribute(string internalId, ControlType_Enum controlType, ControlVisibilityType_Enum controlVisibilityType,
            string patternName, bool optional) : this(internalId, controlType, controlVisibilityType, patternName, optional, null)
        {
        }

        /// <summary>
		/// Control Def
		/// </summary>
        public ControlDefAttribute(string internalId, ControlType_Enum controlType, ControlVisibilityType_Enum controlVisibilityType,
            string patternName, bool optional, params string[] oldPatternNames)
        {
            _internalId = internalId;
            _controlType = controlType;
            _patternName = patternName;
            _controlVisibilityType = controlVisibilityType;
            _optional = optional;
			// Null when the five-argument overload is used.
			_oldPatternNames = oldPatternNames;
        }


		/// <summary>
		/// Identifies uniquely in the metadata. Cannot be repeated.
		/// </summary>
        public string InternalId { get { return _internalId; } }


		/// <summary>
		/// Name as defined in the tpl file
		/// </summary>
        public string PatternName { get { return _patternName; } }


		/// <summary>
		/// Type of object defined in the tpl file
		/// </summary>
		public ControlType_Enum ControlType { get { return _controlType; } }

		/// <summary>
		/// When the control will be displayed or hidden
		/// </summary>
		public ControlVisibilityType_Enum ControlVisibilityType { get { return _controlVisibilityType; } }


		/// <summary>
		/// Is this layout part optional
		/// </summary>
        public bool Optional { get { return _optional; } }

		/// <summary>
		/// List of the old Pattern names used.
		/// allows to change de name of the layout part without affecting existing objects
		/// </summary>
		public string[] OldPatternNames { get => _oldPatternNames; }
	}

}
