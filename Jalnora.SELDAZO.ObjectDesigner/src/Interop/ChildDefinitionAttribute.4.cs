/*
 * Attribute that can be placed several times on one class, is not inherited by subclasses, and
 * carries a category plus flags telling whether a child node is optional, repeatable and included
 * by default.
 */
using Artech.Architecture.Common.Descriptors;
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    /// <summary>
    /// Defines the child nodes of a node.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed partial class ChildDefinitionAttribute : BaseDescriptor
    {
        public string Category { get; set; }

        public bool Optional { 
            get 
            { 
                return optional; 
            } 
        }

        public bool Multiple { 
            get 
            { 
                return multiple; 
            } 
        }

        /// <summary>
        /// Defaults to true, so a child counts as included unless a usage explicitly sets it false.
        /// </summary>
        public bool IncludeInDefault { get; set; } = true;
    }
}
