/*
 * Lazily yields child-definition attributes for this node from the generator manager's node info
 * for its runtime type, keyed by child type. The three sequences cover all child types, required
 * child types this node lacks, and support child types. No lookup runs until a caller enumerates
 * the results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	[DebuggerDisplay("InternalName={_Id}")]
	public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable
	{
		public IEnumerable<ChildDefinitionAttribute> GetChildDefinitions()
		{
			foreach (Type nodeType in GetChildTypes())
			{
				// The lookup is keyed by GetType(), so a derived node uses its own definitions,
				// and it is repeated for every child type.
				ChildDefinitionAttribute childDefinitionAttribute = ((FormDesignerPart) this.FormDesignerPart).GeneratorManager
					.GetNodeInfo(this.GetType()).ChildDefinitionAttributes[nodeType];
				yield return childDefinitionAttribute;
			}
		}

		public IEnumerable<ChildDefinitionAttribute> GetMissingRequiredChildDefinitions()
		{
			foreach (Type childType in GetChildTypes())
			{
				ChildDefinitionAttribute childDefinitionAttribute = ((FormDesignerPart) this.FormDesignerPart).GeneratorManager
					.GetNodeInfo(this.GetType()).ChildDefinitionAttributes[childType];
				// Optional children are never reported, and a required type counts as missing only
				// when HasChildNodeType is false for it.
				if (!childDefinitionAttribute.Optional)
				{
					if (!HasChildNodeType(childType))
					{
						yield return childDefinitionAttribute;
					}
				}
			}
		}

		public IEnumerable<ChildDefinitionAttribute> GetSupportChildDefinitions()
		{
			foreach (Type supportChildType in GetSupportChildsTypes())
			{
				// Support child types are resolved through the same attribute map as ordinary
				// child types.
				ChildDefinitionAttribute chatt = ((FormDesignerPart) this.FormDesignerPart).GeneratorManager
					.GetNodeInfo(this.GetType()).ChildDefinitionAttributes[supportChildType];

				yield return chatt;
			}
		}
	}
}
