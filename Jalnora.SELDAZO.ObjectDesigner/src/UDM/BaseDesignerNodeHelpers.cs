using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using System;
using System.Collections.Generic;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, IMethodNode
	{
		#region Helpers

		/// <summary>
		/// Gets the child definition attributes.
		/// </summary>
		/// <returns></returns>
		protected IEnumerable<ChildDefinitionAttribute> GetChildDefinitionAttributes()
		{
			// Lazy iterator: the type-info lookup runs per child type only as the caller
			// enumerates, so changes to this node's state between calls are seen. The indexer
			// throws if a child type has no attribute entry.
			foreach (Type childType in GetChildTypes())
				yield return ((BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[childType];
		}

		/// <summary>
		/// Gets the definition attributes of the required child types that have no child node yet.
		/// </summary>
		/// <returns></returns>
		protected IEnumerable<ChildDefinitionAttribute> GetMissingChildDefinitionAttributes()
		{
			foreach (Type childType in GetChildTypes())
			{
				ChildDefinitionAttribute childDef = ((BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[childType];
				// Only non-optional kinds with no existing child are yielded; an optional kind is
				// never reported missing, even when absent.
				if (!childDef.Optional && !this.HasChildNodeType(childType))
					yield return childDef;
			}
		}

		/// <summary>
		/// Gets the definition attributes of the supported child types.
		/// </summary>
		/// <returns></returns>
		protected IEnumerable<ChildDefinitionAttribute> GetSupportedChildDefinitionAttributes()
		{
			// Draws from GetSupportChildsTypes rather than GetChildTypes, so this list can differ
			// from GetChildDefinitionAttributes.
			foreach (Type childType in GetSupportChildsTypes())
				yield return ((BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[childType];
		}

		#endregion
	}
}
