/*
 * Lazily yields child definition attributes for a designer node, read from the node-type info that
 * the generator manager returns for the node's runtime type. Each property fetches that info when
 * enumeration starts, then maps each child type to its attribute by indexing the info's attribute
 * table. The three properties differ only in which child types they walk and whether they filter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.XPath;
using LanviRa.Xml;

using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.XmlGenerator;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Events;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers.PostEvents;
using System.Diagnostics;



namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	[DebuggerDisplay("InternalName={_Id}")]
	public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable
	{		
		#region Child Definition Attributes

		public IEnumerable<Interop.ChildDefinitionAttribute> ChildDefinitionAttributes
		{
			// As an iterator, this body runs only when enumeration begins, and runs again each
			// time the sequence is enumerated.
			get
			{
				Type instanceType = this.GetType();
				BaseDesignerNodeTypeInfo baseDesignerNodeTypeInfo = this.FormDesignerPart.GeneratorManager.GetNodeInfo(instanceType);

				foreach (Type childType in this.GetChildTypes())
				{
					Interop.ChildDefinitionAttribute childDefinitionAttribute = baseDesignerNodeTypeInfo.ChildDefinitionAttributes[childType];
					yield return childDefinitionAttribute;
				}
			}
		}

		public IEnumerable<Interop.ChildDefinitionAttribute> DefaultInmutableChildDefinitionAttributes
		{
			get
			{
				Type instanceType = this.GetType();
				BaseDesignerNodeTypeInfo baseDesignerNodeTypeInfo = this.FormDesignerPart.GeneratorManager.GetNodeInfo(instanceType);

				foreach (Type childType in this.GetChildTypes())
				{
					Interop.ChildDefinitionAttribute childDefinitionAttribute = baseDesignerNodeTypeInfo.ChildDefinitionAttributes[childType];
					// Yields only the required children whose type the node does not currently
					// have.
					if ((!childDefinitionAttribute.Optional) && (!this.HasChildNodeType(childType)))
						yield return childDefinitionAttribute;
				}
			}
		}

		public IEnumerable<Interop.ChildDefinitionAttribute> SupportsChildDefinitionAttributes
		{
			get
			{
				Type instanceType = this.GetType();
				BaseDesignerNodeTypeInfo baseDesignerNodeTypeInfo = this.FormDesignerPart.GeneratorManager.GetNodeInfo(instanceType);

				// Walks the supported child types instead of GetChildTypes, with no filtering.
				foreach (Type childType in this.GetSupportChildsTypes())
				{
					Interop.ChildDefinitionAttribute childDefinitionAttribute = baseDesignerNodeTypeInfo.ChildDefinitionAttributes[childType];
					yield return childDefinitionAttribute;
				}
			}
		}

		#endregion

	}
}
