using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the variables, controls and events this node can contribute to the
	// generated page. Names that contain {InternalName}, such as MultipleFilterItem_{InternalName}
	// and SELDAZOFilterValuesSDT_{InternalName}, take a per-node suffix, so two forms or grids on
	// one page get separate variables instead of sharing one. Names quoted in single quotes, like
	// 'U_StartPage' or 'ConfirmYes', are subroutines or user events, while dotted names like
	// K2BT_ModalWindow.OnClose or GlobalEvents.K2BT_ModalConfirmed bind to a control event or a
	// global event. The argument order of these attributes is fixed by their constructors, so
	// entries must not be reordered when edited.
	public partial class WebFormNode
	{
		#region Private Methods

		// Yields, in document order, every LayoutContent element below this node that reports it
		// implements a grid. The path ".//LayoutContent" searches all descendants, not just direct
		// children, so grids nested inside other layout parts are also found. Because this is an
		// iterator, nothing is selected until the result is enumerated, and each new enumeration
		// runs the search again against the current tree. If the tree changes while a caller is
		// enumerating, the outcome depends on SelectElements. When no layout part holds a grid,
		// the sequence is empty rather than null.
		private IEnumerable<LayoutContentNode> ExplicitGridFormLayoutContents()
		{
			foreach (LayoutContentNode lc in SelectElements<LayoutContentNode>(".//LayoutContent"))
			{
				// Only layout parts that implement a grid pass through; all other layout content
				// is skipped without being reported.
				if (lc.ImplementsGrid())
				{
					yield return lc;
				}
			}
		}

		// Returns the first entry whose SDT is the same object as sdtToFind, or null when none
		// matches, when the list is empty or when sdtToFind is null and no entry has a null SDT.
		// The comparison uses ==, so it matches by reference unless KBObject overloads the
		// operator. If the list holds two entries for the same SDT, only the earlier one is
		// returned. Callers must pass a non-null list, since FirstOrDefault throws on a null
		// source.
		private ReferencedSDT FindSDT(List<ReferencedSDT> referencesSDTs, KBObject sdtToFind)
		{
			return referencesSDTs.FirstOrDefault(referencedSDT => referencedSDT.SDT == sdtToFind);
		}

		#endregion
	}
}
