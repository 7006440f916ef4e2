/*
 * Caches reflection data for one designer node type so it is read once rather than on every node
 * creation. The constructor reads the node type's child, method, control, variable and icon
 * definition attributes, including inherited ones, into lookup collections keyed by child type or
 * internal id. The static helpers fetch the node definition attribute and the two-argument
 * constructor that GeneratorManager needs to build each instance. GetChildTypeIndex turns a child
 * type into its position among the declared children for node types that keep ordered children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.ObjectDesigner.Managers
{
    public sealed class BaseDesignerNodeTypeInfo
    {
        public IDictionary<string, MethodDefAttribute> MethodDefAttributes { get; }
        public IDictionary<string, VariableDefAttribute> VariableDefAttributes { get; }
        public IDictionary<string, ControlDefAttribute> ControlDefAttributes { get; }
        public Dictionary<Type, ChildDefinitionAttribute> ChildDefinitionAttributes { get; }
        public List<IconDefAttribute> IconDefAttributes { get; }

        public Type Type { get; }
        public ConstructorInfo ConstructorInfo { get; }
        public NodeDefinitionAttribute NodeDefinitionAttribute { get; }

        public bool ManagesChildrenSet
        {
            get { return NodeDefinitionAttribute.ManagesChildrenSet; }
        }

        internal BaseDesignerNodeTypeInfo(Type nodeType, ConstructorInfo constInfo, NodeDefinitionAttribute nodeDefAtt)
        {
            Type = nodeType;
            ConstructorInfo = constInfo;
            NodeDefinitionAttribute = nodeDefAtt;

            ChildDefinitionAttributes = new Dictionary<Type, ChildDefinitionAttribute>();
            // Passing true also collects attributes declared on base classes, and Add throws if
            // two child definitions name the same Type.
            foreach (ChildDefinitionAttribute att in Type.GetCustomAttributes(typeof(ChildDefinitionAttribute), true))
            {
                ChildDefinitionAttributes.Add(att.Type, att);
            }

            MethodDefAttributes = new Dictionary<string, MethodDefAttribute>();
            foreach (MethodDefAttribute att in Type.GetCustomAttributes(typeof(MethodDefAttribute), true))
            {
                // Keyed by InternalId, so a duplicate id on the type or its bases throws here.
                MethodDefAttributes.Add(att.InternalId, att);
            }

            ControlDefAttributes = new Dictionary<string, ControlDefAttribute>();
            foreach (ControlDefAttribute att in Type.GetCustomAttributes(typeof(ControlDefAttribute), true))
            {
                ControlDefAttributes.Add(att.InternalId, att);
            }

            VariableDefAttributes = new Dictionary<string, VariableDefAttribute>();
            foreach (VariableDefAttribute att in Type.GetCustomAttributes(typeof(VariableDefAttribute), true))
            {
                VariableDefAttributes.Add(att.InternalId, att);
            }

            // Icons go in a plain list, so duplicates are kept in the order GetCustomAttributes
            // returns them.
            IconDefAttributes = new List<IconDefAttribute>(Type.GetCustomAttributes(typeof(IconDefAttribute), true).OfType<IconDefAttribute>());
        }

        public static NodeDefinitionAttribute GetNodeDefinitionAttribute(Type nodeType)
        {
            // Takes the first NodeDefinitionAttribute found on the type or its base classes.
            NodeDefinitionAttribute ret = nodeType.GetCustomAttributes(typeof(NodeDefinitionAttribute), true)[0] as NodeDefinitionAttribute;
            if (ret == null)
            {
                throw new Exception.SELDAZOObjectDesignerException(string.Format(Messages.FormDesignerNodeDefinitionAttributeNotFoundForType, nodeType.Name, nodeType.Assembly.GetName().Version), @"C:\ProgramData\Jenkins\.jenkins\workspace\LanviRa 15.1.2- Nightbuild\LanviRa\Designer\Jalnora.SELDAZO.FormDesigner\Managers\BaseDesignerNodeTypeInfo.cs", 67);
            }
            return ret;
        }

        /// <summary>
        /// Every non-root node needs a public constructor taking (BaseDesignerNode parent,
        /// FormDesignerPart part), since GeneratorManager invokes it with exactly those two
        /// arguments.
        /// </summary>
        internal static ConstructorInfo GetConstructorInfo(Type nodeType)
        {
            Type[] types = { typeof(BaseDesignerNode), typeof(FormDesignerPart) };
            ConstructorInfo ret = nodeType.GetConstructor(types);
            if (ret == null)
            {
                throw new Exception.SELDAZOObjectDesignerException(string.Format(Messages.FormDesignerConstructorInfoForTypeNotFound, nodeType.FullName), @"C:\ProgramData\Jenkins\.jenkins\workspace\LanviRa 15.1.2- Nightbuild\LanviRa\Designer\Jalnora.SELDAZO.FormDesigner\Managers\BaseDesignerNodeTypeInfo.cs", 75);
            }
            return ret;
        }

        /// <summary>
        /// Returns the zero-based position of a child type in the enumeration of
        /// ChildDefinitionAttributes. With children A, B and C enumerated in that order, B gives 1.
        /// </summary>
        internal int GetChildTypeIndex(Type type)
        {
            // Positions only mean something when the node definition declares its children as
            // ordered, so any other node type is rejected.
            if (!NodeDefinitionAttribute.ChildrenOrdered)
            {
                throw new SELDAZOObjectDesignerException("GetChildTypePlace", @"C:\ProgramData\Jenkins\.jenkins\workspace\LanviRa 15.1.2- Nightbuild\LanviRa\Designer\Jalnora.SELDAZO.FormDesigner\Managers\BaseDesignerNodeTypeInfo.cs", 83);
            }
            int index = 0;
            foreach (ChildDefinitionAttribute att in ChildDefinitionAttributes.Values)
            {
                if (att.Type == type)
                    return index;
                index++;
            }
            // The type is not among this node's declared children.
            throw new SELDAZOObjectDesignerException("GetChildTypePlace", @"C:\ProgramData\Jenkins\.jenkins\workspace\LanviRa 15.1.2- Nightbuild\LanviRa\Designer\Jalnora.SELDAZO.FormDesigner\Managers\BaseDesignerNodeTypeInfo.cs", 94);
        }
    }
}
