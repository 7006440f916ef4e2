/*
 * Exposes a designer node's allowed and supported child types as ChildDefinitionAttribute entries,
 * looking each Type up in the node-type info that the form designer's GeneratorManager holds for
 * the node's runtime type. The iterators run lazily, so FormDesignerPart must be set when the
 * result is enumerated, not when the method is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using System.Diagnostics;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	[DebuggerDisplay("InternalName={_Id}")]
	public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, IMethodNode
	{
		IEnumerable<ChildDefinitionAttribute> IBaseDesignerNode.GetChildTypes()
		{
			foreach (Type childType in this.GetChildTypes())
			{
				// The lookup runs again for each child on every pass, and the info must be a
				// BaseDesignerNodeTypeInfo or the cast throws.
				ChildDefinitionAttribute childDefinitionAttribute = ((BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[childType];
				yield return childDefinitionAttribute;
			}
		}

		public IEnumerable<ChildDefinitionAttribute> GetMissingRequiredChildTypes()
		{
			foreach (Type childType in this.GetChildTypes())
			{
				ChildDefinitionAttribute childDefinitionAttribute = ((BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[childType];
				// Yields a child type only when it is required and no child of that type exists
				// yet.
				if (!childDefinitionAttribute.Optional && !this.HasChildNodeType(childType))
				{
					yield return childDefinitionAttribute;
				}
			}
		}

		IEnumerable<ChildDefinitionAttribute> IBaseDesignerNode.GetOwnChildTypes()
		{
			// Passes straight through, since the class's own GetOwnChildTypes already yields
			// attributes.
			return GetOwnChildTypes();
		}

		IEnumerable<ChildDefinitionAttribute> IBaseDesignerNode.GetSupportChildsTypes()
		{
			foreach (Type childType in this.GetSupportChildsTypes())
			{
				ChildDefinitionAttribute childDefinitionAttribute = ((BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[childType];
				yield return childDefinitionAttribute;
			}
		}

		bool IBaseDesignerNode.HasChildNodeType(Type childType)
		{
			return this.HasChildNodeType(childType);
		}
	}
}
