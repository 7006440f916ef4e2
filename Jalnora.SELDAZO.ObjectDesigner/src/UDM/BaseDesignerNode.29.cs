/*
 * Converts a designer node's child types into their child definitions, and finds which required
 * children the node still lacks. Each method walks the types from the class's own type lists and
 * looks up each one's definition in the node info that FormDesignerPart.GeneratorManager holds for
 * the node's runtime type. Because the methods use yield, the lookups run only as the caller
 * enumerates the result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Xml.XPath;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Navigation;
using Artech.Architecture.Common.Collections.Generic;
using Kb = Artech.Genexus.Common.Objects.KnowledgeBase;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Diagnostics;
using LanviRa.Resources;
using ObjectModel = Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.IntelliSense;
using System.Collections;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Refactor;
using LanviRa.Utils.UI;
using K2B_Declaration = Jalnora.SELDAZO.Common.Declaration;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Managers;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	[DebuggerDisplay("InternalName={_Id}")]
	public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, IMethodNode
	{
		#region IBaseDesignerNode Members

		IEnumerable<ChildDefinitionAttribute> IBaseDesignerNode.GetChildTypes()
		{
			foreach (Type childType in GetChildTypes())
			{
				// The info is keyed on this.GetType(), so a subclass gets its own child
				// definitions rather than those of BaseDesignerNode.
				BaseDesignerNodeTypeInfo info = FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType());
				yield return info.ChildDefinitionAttributes[childType];
			}
		}

		/// <summary>
		/// Works like GetChildTypes above, but reads the supported child types list instead.
		/// </summary>
		IEnumerable<ChildDefinitionAttribute> IBaseDesignerNode.GetSupportChildsTypes()
		{
            foreach (Type childType in GetSupportChildsTypes())
            {
                BaseDesignerNodeTypeInfo info = FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType());
                yield return info.ChildDefinitionAttributes[childType];
            }
		}

		#endregion

		public IEnumerable<ChildDefinitionAttribute> GetMissingRequiredChildTypes()
		{
			foreach (Type childType in GetChildTypes())
			{
				BaseDesignerNodeTypeInfo info = FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType());
				ChildDefinitionAttribute childDefinition = info.ChildDefinitionAttributes[childType];
				// A child type is reported only if its definition is not Optional and
				// HasChildNodeType finds no child of that type. For example, with two required
				// types of which one is present, exactly one definition is returned.
				if (!childDefinition.Optional && !HasChildNodeType(childType))
					yield return childDefinition;
			}
		}
	}
}
