/*
 * Maps child node types of this node to the ChildDefinitionAttribute entries in the node info that
 * FormDesignerPart.GeneratorManager returns for this node's runtime type. Each of the three
 * methods walks a list of types from another member of the class and indexes that info's
 * ChildDefinitionAttributes by each type. One of them keeps only definitions that are required and
 * still have no matching child. All three are iterators, so no lookup runs until the caller
 * enumerates the result, and each new enumeration repeats the lookups.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.CsdlHelpers;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Description;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Serializer;
using Artech.UdmFramework;
using Artech.Common.Helpers;
using System.Xml.XPath;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Views;
using Jalnora.SELDAZO.NodePropertiesManager;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Refactoring;
using Jalnora.SELDAZO.ObjectDesigner.Dependencies;
using Jalnora.SELDAZO.ObjectDesigner.Factories;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Artech.Genexus.Common.Rules;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Search;
using Artech.Architecture.Common.Exceptions.Design;
using Artech.Genexus.Common.Search.Objects;
using Artech.Genexus.Common.Search.Objects.Cache;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Genexus.Common;
using Artech.Architecture.UI.Framework.Managers;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	[DebuggerDisplay("InternalName={_Id}")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Refactor")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Refactor")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Refactor")]
	public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, IMethodNode
	{
		/// <summary>
		/// Yields one definition per type from GetSupportChildsTypes, in that order. The node info
		/// is fetched with this.GetType(), the runtime subclass, not BaseDesignerNode.
		/// </summary>
		public IEnumerable<ChildDefinitionAttribute> GetSupportChildsDefinitions()
		{
			foreach (Type nodeType in GetSupportChildsTypes())
			{
				yield return ((BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[nodeType];
			}
		}

		public IEnumerable<ChildDefinitionAttribute> GetChildLinksToResolve()
		{
			foreach (Type nodeType in GetChildTypes())
			{
				ChildDefinitionAttribute definition = ((BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[nodeType];
				// A definition is yielded only when it is not Optional and HasChildNodeType finds
				// no child of that type. Optional children and children already present are
				// skipped.
				if (!definition.Optional && !HasChildNodeType(nodeType))
				{
					yield return definition;
				}
			}
		}

		/// <summary>
		/// Same lookup as GetSupportChildsDefinitions, but over GetChildTypes and with no filter.
		/// </summary>
		public IEnumerable<ChildDefinitionAttribute> GetChildsDefinitions()
		{
			foreach (Type nodeType in GetChildTypes())
			{
				yield return ((BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[nodeType];
			}
		}
	}
}
