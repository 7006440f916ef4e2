/*
 * Maps this node's child types to their child-definition attributes in three deferred sequences:
 * all child types, required ones not yet present, and supported ones. The attributes come from the
 * type info that the generator manager holds for the node's runtime type.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;

using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	[System.Diagnostics.DebuggerDisplay("InternalName={_Id}")]
	public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, IMethodNode
	{
		public IEnumerable<ChildDefinitionAttribute> GetChildDefinitions()
		{
			foreach (Type childType in GetChildTypes())
			{
				yield return GetOwnTypeInfo().ChildDefinitionAttributes[childType];
			}
		}

		/// <summary>
		/// Because the sequence is deferred, presence is checked while the caller enumerates, so
		/// the result reflects the children at that moment.
		/// </summary>
		public IEnumerable<ChildDefinitionAttribute> GetMissingRequiredChildDefinitions()
		{
			foreach (Type childType in GetChildTypes())
			{
				ChildDefinitionAttribute definition = GetOwnTypeInfo().ChildDefinitionAttributes[childType];
				// Optional children are never reported as missing.
				if (definition.Optional)
					continue;
				if (HasChildNodeType(childType))
					continue;
				yield return definition;
			}
		}

		public IEnumerable<ChildDefinitionAttribute> GetSupportedChildDefinitions()
		{
			foreach (Type childType in GetSupportChildsTypes())
			{
				yield return GetOwnTypeInfo().ChildDefinitionAttributes[childType];
			}
		}

		/// <summary>
		/// Keyed by the runtime type, so each subclass gets its own definitions; this runs once per
		/// yielded item.
		/// </summary>
		private BaseDesignerNodeTypeInfo GetOwnTypeInfo()
		{
			IGeneratorManager generatorManager = FormDesignerPart.GeneratorManager;
			return (BaseDesignerNodeTypeInfo)generatorManager.GetNodeInfo(GetType());
		}
	}
}
