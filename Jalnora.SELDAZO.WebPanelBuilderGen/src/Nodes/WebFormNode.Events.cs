/*
 * Internal static helpers on WebFormNode take and return object, cast their arguments to the real
 * types and forward each call to one member of a grid, a designer node, an SDT structure, a layout
 * object, the layout cache, a message resource or System.Xml. Each helper does one step, so a
 * caller chains them itself: Compile, then GetExpression, then SelectSingleNode; or SelectNodes,
 * then GetEnumerator, then GetCurrent. The helpers keep no state of their own, and every result
 * comes from the wrapped member. Bool and int results come back unboxed, other results come back
 * as object, and a few helpers return nothing. The RemoveNode and ReplaceNode wrappers forward to
 * the typed static methods of the same names in the design part of the class.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using System;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class WebFormNode
	{
		/// <summary>
		/// These static helpers take and return object and cast to the real types; NoInlining keeps
		/// each one as its own method call, and a wrong argument type fails with
		/// InvalidCastException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsNestedSDTGrid(object grid)
		{
				// This call goes to the instance IsNestedSDTGrid on BaseGridNode, which is the
				// same test NestedSDTGrids uses as its filter, and not back to this static method.
				return ((BaseGridNode)grid).IsNestedSDTGrid();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ShouldGeneratePreviousValueFiltersInGlobalRefresh(object grid)
		{
				return ((BaseGridNode)grid).ShouldGeneratePreviousValueFiltersInGlobalRefresh();
		}

		/// <summary>
		/// The buffer arrives as object and is cast back, so the grid appends to the caller's own
		/// StringBuilder and returns no text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void GridRefreshPreviousValueFilters(object grid, object sb)
		{
			((BaseGridNode)grid).GridRefreshPreviousValueFilters((StringBuilder)sb);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ShouldGenerateFilterSummary(object grid)
		{
				return ((BaseGridNode)grid).ShouldGenerateFilterSummary();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ShouldGenerateNewCheckAll(object grid)
		{
				return ((BaseGridNode)grid).ShouldGenerateNewCheckAll();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool PersistSelectedRows(object grid)
		{
				// PersistSelectedRows is read as a property of the grid, not called like the
				// neighbouring checks.
				return ((BaseGridNode)grid).PersistSelectedRows;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void UpdateGridRefreshVariablesWhenNoPersistence(object grid, object sb)
		{
			((BaseGridNode)grid).UpdateGridRefreshVariablesWhenNoPersistence((StringBuilder)sb);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ShouldGenerateNoResultsFoundBlock(object grid)
		{
				return ((BaseGridNode)grid).ShouldGenerateNoResultsFoundBlock();
		}

		/// <summary>
		/// The wizard argument must be a WizardMainNode, and its start code goes into the given
		/// buffer.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendStartCode(object wizard, object sb)
		{
				((WizardMainNode)wizard).AppendStartCode((StringBuilder)sb);
		}

		/// <summary>
		/// The collection must implement ICollection&lt;BaseDesignerNode&gt;.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int Count(object collection)
		{
				// A List<BaseDesignerNode> passes the cast, but a sequence that only implements
				// IEnumerable<BaseDesignerNode> does not.
				return ((ICollection<BaseDesignerNode>)collection).Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object SelectSingleElement(object node, object path)
		{
				return ((BaseDesignerNode)node).SelectSingleElement((System.String)path);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetInternalName(object node)
		{
				return ((BaseDesignerNode)node).InternalName;
		}

		/// <summary>
		/// GetSDTStructure, GetRoot and GetName walk from an SDT to its structure part, then to the
		/// root, then to a leaf item's name, and each one takes the result of the step before it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSDTStructure(object sdt)
		{
				return ((Artech.Genexus.Common.Objects.SDT)sdt).SDTStructure;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRoot(object structurePart)
		{
				return ((Artech.Genexus.Common.Parts.SDTStructurePart)structurePart).Root;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetName(object leaf)
		{
				return ((LeafItem<Artech.Genexus.Common.Parts.SDT.SDTLevelEntity>)leaf).Name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GeneratePopOverActivateComponent(object generator)
		{
				return PopOverHelper.GeneratePopOverActivateComponent((IPopOverGenerator)generator);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GeneratePopOverClearComponent(object generator)
		{
				return PopOverHelper.GeneratePopOverClearComponent((IPopOverGenerator)generator);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AreSameReference(object left, object right)
		{
				// Because both sides are cast first, the comparison uses KBObjectReference's
				// equality operator where that type declares one, rather than the reference
				// comparison that two object parameters would give.
				return (Artech.Architecture.Common.Objects.KBObjectReference)left == (Artech.Architecture.Common.Objects.KBObjectReference)right;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLayoutObjectNotFoundMessage()
		{
				// This is returned unformatted; the design code fills it through FormatWith with
				// the layout's entity key.
				return LanviRa.Resources.Messages.PELRETECLayoutObjectNotFound;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetEntityKey(object reference)
		{
				return ((Artech.Architecture.Common.Objects.KBObjectReference)reference).EntityKey;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLayoutObject(object key, object model)
		{
				// The design code reports a null result from the cache as a layout object that was
				// not found.
				return LayoutObjectCache.GetLayoutObject((Artech.Udm.Framework.EntityKey)key, (Artech.Architecture.Common.Objects.KBModel)model);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsAbstractLayout(object layout)
		{
				return ((LayoutObject)layout).IsAbstractLayout;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLayoutObjectDoesNotContainAbstractFormMessage()
		{
				// This message is used when an abstract layout has no Placeholder element.
				return LanviRa.Resources.Messages.PELRETECLayoutObjectDoesNotContainAbstractForm;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetWebFormContent(object layout)
		{
				return ((LayoutObject)layout).WebFormContent;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object Compile(object xpath)
		{
				return XPathExpression.Compile((string)xpath);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetExpression(object expression)
		{
				// Returns the text the expression was compiled from, which is the string form that
				// SelectSingleNode and SelectNodes here take.
				return ((XPathExpression)expression).Expression;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object SelectSingleNode(object node, object xpath)
		{
				// Gives null when nothing matches the path, so callers must test the result before
				// using it.
				return ((XmlNode)node).SelectSingleNode((string)xpath);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLayoutNotContainGlobalGridTableMessage()
		{
				// This message covers both empty layout content and a layout with no Table in the
				// GlobalGrid or GlobalContent container.
				return LanviRa.Resources.Messages.PELRETECLayoutNotContainGlobalGridTable;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetOuterXml(object node)
		{
				return ((XmlNode)node).OuterXml;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RemoveNode(object node, object parentNode)
		{
				// Casting both arguments to XmlNode makes the call resolve to the typed RemoveNode
				// overload, so this wrapper does not call itself.
				RemoveNode((XmlNode)node, (XmlNode)parentNode);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object SelectNodes(object node, object xpath)
		{
				return ((XmlNode)node).SelectNodes((string)xpath);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetEnumerator(object nodeList)
		{
				return ((XmlNodeList)nodeList).GetEnumerator();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCurrent(object enumerator)
		{
				// No MoveNext helper is offered, so the caller advances the enumerator itself;
				// Current is defined only after MoveNext has returned true.
				return ((IEnumerator)enumerator).Current;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAttributes(object node)
		{
				return ((XmlNode)node).Attributes;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAttribute(object attributes, object name)
		{
				// Gives null when the node has no attribute with that name.
				return ((XmlAttributeCollection)attributes)[(string)name];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetValue(object node)
		{
				return ((XmlNode)node).Value;
		}

		/// <summary>
		/// Throws FormatException on text that is not an integer and ArgumentNullException on null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ParseInt(object text)
		{
				// Text outside the Int32 range, such as "2147483648", throws OverflowException.
				return int.Parse((string)text);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetNodeCount(object nodeList)
		{
				return ((XmlNodeList)nodeList).Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetNextSibling(object node)
		{
				// Gives null for the last child of its parent.
				return ((XmlNode)node).NextSibling;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetParentNode(object node)
		{
				return ((XmlNode)node).ParentNode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object RemoveChild(object parent, object child)
		{
				// Returns the removed node, and throws ArgumentException when child is not a child
				// of parent.
				return ((XmlNode)parent).RemoveChild((XmlNode)child);
		}

		/// <summary>
		/// An index outside the list gives null rather than throwing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetNodeAt(object nodeList, int index)
		{
				return ((XmlNodeList)nodeList)[index];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ReplaceChild(object parent, object newChild, object oldChild)
		{
				// The new node comes before the node it replaces, as in XmlNode.ReplaceChild, and
				// the replaced node is returned.
				return ((XmlNode)parent).ReplaceChild((XmlNode)newChild, (XmlNode)oldChild);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ToArray(object list)
		{
				// Returns a new array, so later changes to the list do not show in it.
				return ((List<string>)list).ToArray();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GeneratePanelTitles()
		{
				// Only the general setting is read here; AddTitle also needs the design mode
				// setting before it fills a title.
				return Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.GeneratePanelTitles;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLayoutNotContainTitleMessage()
		{
				return LanviRa.Resources.Messages.PELRETECLayoutNotContainTitle;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetValue(object node, object value)
		{
				((XmlNode)node).Value = (string)value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ReplaceNode(object document, object node, object newContents)
		{
				// The casts select the typed ReplaceNode overload with XmlNode, XmlNode and String
				// parameters, so this wrapper does not call itself.
				ReplaceNode((XmlNode)document, (XmlNode)node, (string)newContents);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLayoutNotContainK2BErrorViewerMessage()
		{
				// AddK2BError raises this for a missing K2BError container, and ReplaceNode raises
				// it when no sibling has the node's name.
				return LanviRa.Resources.Messages.PELRETECLayoutNotContainK2BErrorViewer;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLayoutNotContainGlobalContentTableMessage()
		{
				// This message is raised when a prompt that uses a title, or a set Theme 3
				// first-level table, finds no GlobalContentTable container.
				return LanviRa.Resources.Messages.PELRETECLayoutNotContainGlobalContentTable;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetChildren(object node)
		{
				// Children[0] on this list is the link that SerializeControlsDeclaration follows
				// down the first-child chain.
				return ((BaseDesignerNode)node).Children;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object BeginTableRow()
		{
				return WebLayoutHelper.BeginTableRow();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object BeginTableCell()
		{
				return WebLayoutHelper.BeginTableCell();
		}
	}
}
