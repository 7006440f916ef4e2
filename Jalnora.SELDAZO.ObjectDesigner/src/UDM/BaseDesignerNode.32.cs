/*
 * Maps this node's child types to their child definition attributes. It reads them from the type
 * info that the generator manager holds for the node's runtime type. Each method is a lazy
 * iterator, so the lookups run only while the caller enumerates.
 */
using System;
using System.Collections;
using System.Xml.XPath;
using System.Resources;
using System.Collections.Generic;
using System.Diagnostics;

using Artech.Common.Helpers.Collections;

using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.ObjectDesigner.Managers;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM 
{
	[DebuggerDisplay("InternalName={_Id}")]
	public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable
	{
		private IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Interop.ChildDefinitionAttribute> GetChildDefinitions()
		{
			foreach(System.Type childType in GetChildTypes())
			{
				// The type info is fetched and cast again for every child type, then indexed by
				// that child type.
				ChildDefinitionAttribute childDef = ((BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[childType];
				yield return childDef;
			}
		}

		/// <summary>
		/// Yields only non-optional definitions whose type HasChildNodeType reports absent: a
		/// mandatory type with no child is yielded, and an optional type never is.
		/// </summary>
		private IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Interop.ChildDefinitionAttribute> GetMissingMandatoryChildDefinitions()
		{
			foreach(System.Type childType in GetChildTypes())
			{
				ChildDefinitionAttribute childDef = ((BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[childType];
				if(!childDef.Optional && !HasChildNodeType(childType))
				{
					yield return childDef;
				}
			}
		}

		/// <summary>
		/// Same lookup as GetChildDefinitions, but over the types from GetSupportChildsTypes
		/// instead of GetChildTypes.
		/// </summary>
		private IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Interop.ChildDefinitionAttribute> GetSupportedChildDefinitions()
		{
			foreach(System.Type childType in GetSupportChildsTypes())
			{
				ChildDefinitionAttribute childDef = ((BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[childType];
				yield return childDef;
			}
		}

	}
}
