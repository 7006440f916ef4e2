/*
 * Event data carrying a method node, its MethodDefAttribute and the method's source text.
 */
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    public class UserMethodCustomizationEventArgs : EventArgs
    {
        public UserMethodCustomizationEventArgs(string name, string str_code, IMethodNode node,MethodDefAttribute methodDefAttribute)
        {
            Node = node;
            MethodDefAttribute = methodDefAttribute;
            Str_Source = str_code;
        }

        public IMethodNode Node { get; }
        public MethodDefAttribute MethodDefAttribute { get; }
        /// <summary>
        /// Writable, unlike the other two properties, so an event handler can replace the source
        /// text.
        /// </summary>
        public string Str_Source { get; set; }
    }
}
