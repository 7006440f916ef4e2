/*
 * Marks a class, possibly several times and without passing to subclasses, with the description of
 * one child entry. Only Category and IncludeInDefault can be set as named arguments; Optional and
 * Multiple stay at their initial values.
 */
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
	/// <summary>
	/// Define a child in Object Explorer for a Root Node.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class ChildDefinitionAttribute : Jalnora.Architecture.Common.Descriptors.BaseDescriptor
	{
        /// <summary>
        /// Nothing in this sealed class assigns these two flags after initialization, so both read
        /// as true.
        /// </summary>
        protected bool _optional = true;
        protected bool _multiple = true;
        protected string _category = null;
        protected bool _includeInDefault = false;
        public bool Optional
        {
            get { return _optional; }
        }

        public bool Multiple
        {
            get { return _multiple; }
        }
        public string Category
        {
            get { return _category; }
            set { _category= value; }
        }

        public bool IncludeInDefault
        {
            get { return _includeInDefault; }
            set { _includeInDefault = value; }
        }
    }
}
