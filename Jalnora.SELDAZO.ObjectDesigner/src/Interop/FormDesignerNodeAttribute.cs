using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{

    /// <summary>
    /// Specifies an alternate node to do a job. For example, you can have different instances of the same component and implement the different behaviors.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class FormDesignerNodeAttribute : Attribute
    {

        private readonly Type _DesignerNodeType;

        public FormDesignerNodeAttribute(Type type)
        {
            // The type is stored unchecked; whoever reads it decides how it is used.
            _DesignerNodeType = type;
        }

        public Type DesignerNodeType { get { return _DesignerNodeType; } }

    }

}
