/*
 * Maps this node's child types to the child definition attributes stored in the node info that the
 * generator manager holds for the node's runtime type. The three lazy enumerators cover all child
 * types, the required ones with no child present yet, and the supported child types.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.XPath;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;


namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{

	[DebuggerDisplay("InternalName={_Id}")]
	public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, IMethodNode
	{
		private IEnumerable<ChildDefinitionAttribute> GetChildDefinitions()
		{
			foreach (Type childType in GetChildTypes())
			{
				// The node info lookup runs again for each child type, and only when the caller
				// enumerates the results.
				yield return ((BaseDesignerNodeTypeInfo)((FormDesignerPart)FormDesignerPart).GeneratorManager.GetNodeInfo(GetType())).ChildDefinitionAttributes[childType];
			}
		}

		private IEnumerable<ChildDefinitionAttribute> GetMissingRequiredChildDefinitions()
		{
			foreach (Type nodeType in GetChildTypes())
			{
				ChildDefinitionAttribute item = ((BaseDesignerNodeTypeInfo)((FormDesignerPart)FormDesignerPart).GeneratorManager.GetNodeInfo(GetType())).ChildDefinitionAttributes[nodeType];
				// A definition is yielded only if it is not optional and no child of its type
				// exists yet.
				if (item.Optional)
				{
					continue;
				}
				if (HasChildNodeType(nodeType))
				{
					continue;
				}
				yield return item;
			}
		}

		private IEnumerable<ChildDefinitionAttribute> GetSupportedChildDefinitions()
		{
			// This reads from GetSupportChildsTypes rather than GetChildTypes, so it may return a
			// different set of definitions.
			foreach (Type supportChildsType in GetSupportChildsTypes())
			{
				yield return ((BaseDesignerNodeTypeInfo)((FormDesignerPart)FormDesignerPart).GeneratorManager.GetNodeInfo(GetType())).ChildDefinitionAttributes[supportChildsType];
			}
		}
	}
}
