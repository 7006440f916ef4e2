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
		/// <summary>
		/// Gets the child definition attributes.
		/// </summary>
		/// <returns></returns>
		private IEnumerable<ChildDefinitionAttribute> GetChildDefinitionAttributes()
		{
			// The node info is looked up again for every child type; each child type must have an
			// entry in ChildDefinitionAttributes.
			foreach (Type childType in GetChildTypes())
				yield return FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType()).ChildDefinitionAttributes[childType];

			yield break;
		}

		/// <summary>
		/// Gets the definition attributes of the required children that are not present.
		/// </summary>
		/// <returns></returns>
		private IEnumerable<ChildDefinitionAttribute> GetMissingRequiredChildDefinitionAttributes()
		{
			// Yields lazily, so the model is checked when the caller enumerates; children added or
			// removed meanwhile change the result.
			foreach (Type childType in GetChildTypes())
			{
				ChildDefinitionAttribute att = FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType()).ChildDefinitionAttributes[childType];
				// A child type is reported only when it is not optional and no child of that type
				// exists yet; present or optional types are skipped.
				if (!att.Optional && !HasChildNodeType(childType))
					yield return att;
			}

			yield break;
		}

		/// <summary>
		/// Gets the support child definition attributes.
		/// </summary>
		/// <returns></returns>
		private IEnumerable<ChildDefinitionAttribute> GetSupportChildDefinitionAttributes()
		{
			foreach (Type childType in GetSupportChildsTypes())
				yield return FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType()).ChildDefinitionAttributes[childType];

			yield break;
		}
	}
}
