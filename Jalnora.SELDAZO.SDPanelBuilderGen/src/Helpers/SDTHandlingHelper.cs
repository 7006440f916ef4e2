/*
 * Walks up the designer node tree to find the node that binds a control to an SDT, then turns that
 * binding into a variable name, a structure item or an access expression. GetSDTDefinerNode does
 * the search, and IsInsideSDT and GetSDTVariableName_recursive build on it. GetSDTReference does a
 * similar walk up the parents but returns the reference and its level instead of the node.
 * GetSDTItem and GetCurrentItemExpression resolve a dot-separated field path, starting from the
 * SDT's root level.
 */
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Helpers
{
	internal static class SDTHandlingHelper
	{
		/// <summary>
		/// Looks only at the immediate parent. A grid parent ends the search: it is returned if its
		/// GridSDT is set, otherwise the result is null. An attributes parent is returned if it has
		/// its own SDT. If it has none, its grid parent is checked the same way; with no grid
		/// parent the walk continues upward. A LayoutContent parent is returned, or its grid parent
		/// is returned, without checking any SDT. For any other parent the walk goes up one level.
		/// A root node leads to a call with null, which returns null.
		/// </summary>
		internal static BaseDesignerNode GetSDTDefinerNode(BaseDesignerNode node)
		{
			if (node == null)
			{
				return null;
			}
			if (node.Parent is BaseGridNode)
			{
				BaseGridNode baseGridNode = node.Parent as BaseGridNode;
				if (baseGridNode.GridSDT != null)
				{
					return baseGridNode;
				}
				return null;
			}
			if (node.Parent is AttributesNode)
			{
				AttributesNode attributesNode = node.Parent as AttributesNode;
				if (attributesNode.BasedOnSDT != null)
				{
					return attributesNode;
				}
				if (attributesNode.Parent is BaseGridNode)
				{
					BaseGridNode attributesParentGrid = attributesNode.Parent as BaseGridNode;
					if (attributesParentGrid.GridSDT != null)
					{
						return attributesParentGrid;
					}
					return null;
				}
				return GetSDTDefinerNode(node.Parent);
			}
			if (node.Parent is LayoutContentNode)
			{
				LayoutContentNode layoutContentNode = node.Parent as LayoutContentNode;
				if (layoutContentNode.Parent is BaseGridNode)
				{
					return layoutContentNode.Parent;
				}
				return layoutContentNode;
			}
			return GetSDTDefinerNode(node.Parent);
		}

		/// <summary>
		/// This also returns true for any node under a LayoutContent node, because
		/// GetSDTDefinerNode returns such nodes without checking for an SDT.
		/// </summary>
		internal static bool IsInsideSDT(BaseDesignerNode node)
		{
			return GetSDTDefinerNode(node) != null;
		}
		/// <summary>
		/// A grid that defines the SDT itself, or an attributes node with an empty level, supplies
		/// the variable name directly. Otherwise the search restarts from the enclosing definer. A
		/// null definer, or any other node type, gives an empty string.
		/// </summary>
		internal static string GetSDTVariableName_recursive(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
			{
				BaseGridNode baseGridNode = baseDesignerNode as BaseGridNode;
				if (baseGridNode.GridDefinesSDT())
				{
					return baseGridNode.GridSDTVariableName();
				}
				return GetSDTVariableName_recursive(GetSDTDefinerNode(baseGridNode));
			}
			if (baseDesignerNode is AttributesNode)
			{
				AttributesNode attributesNode = baseDesignerNode as AttributesNode;
				if (string.IsNullOrEmpty(attributesNode.BasedOnSDTLevel))
				{
					return attributesNode.BasedOnSDTVariableName();
				}
				return GetSDTVariableName_recursive(GetSDTDefinerNode(baseDesignerNode));
			}
			if (baseDesignerNode is LayoutContentNode)
			{
				return ((LayoutContentNode)baseDesignerNode).BasedOnSDTVariableName();
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns null when the reference is null or when it resolves to an object that is not an
		/// SDT.
		/// </summary>
		internal static SDT GetSDTFromReference(KBModel model, KBObjectReference objref)
		{
			SDT sDT;
			if (objref != null)
			{
				sDT = (objref.GetKBObject(model) as SDT);
				if (sDT != null)
				{
					return sDT;
				}
			}
			return null;
		}

		/// <summary>
		/// node must not be null. Both outputs are reset first, so a walk that finds nothing leaves
		/// the level empty and the reference null. For a LayoutContent parent, only a grid directly
		/// above it counts.
		/// </summary>
		internal static void GetSDTReference(BaseDesignerNode node, out KBObjectReference sdt, out string levelSDT)
		{
			levelSDT = string.Empty;
			sdt = null;
			if (node.Parent != null)
			{
				if (node.Parent is AttributesNode)
				{
					AttributesNode basedOnSDT = (node.Parent as AttributesNode);
					if (basedOnSDT.BasedOnSDT != null)
					{
						levelSDT = basedOnSDT.BasedOnSDTLevel;
						sdt = basedOnSDT.BasedOnSDT;
					}
				}
				else if (node.Parent is BaseGridNode)
				{
					BaseGridNode baseGridNode = node.Parent as BaseGridNode;
					if (baseGridNode.GridSDT != null)
					{
						levelSDT = baseGridNode.LevelGridSDT;
						sdt = baseGridNode.GridSDT;
					}
				}
				else if (node.Parent is LayoutContentNode)
				{
					BaseGridNode contentParentGrid = node.Parent.Parent as BaseGridNode;
					if (contentParentGrid != null && contentParentGrid.GridSDT != null)
					{
						levelSDT = contentParentGrid.LevelGridSDT;
						sdt = contentParentGrid.GridSDT;
					}
				}
				// If the parent supplied nothing, the search recurses from the parent, and the
				// recursive call overwrites both outputs.
				if (sdt == null)
				{
					SDTHandlingHelper.GetSDTReference(node.Parent, out sdt, out levelSDT);
				}
			}
		}

		/// <summary>
		/// Splits the specifier on dots and descends one level per segment, matching item names
		/// exactly. For "A.B", A is looked up in the root and B inside A. Once the current item is
		/// not a level, whether because it is a leaf or because a match failed, later segments are
		/// ignored. The result is null unless the path ends on an SDTItem.
		/// </summary>
		internal static SDTItem GetSDTItem(SDT sdt, string fieldSpecifier)
		{
			SDTStructurePart part = sdt.Parts.Get<SDTStructurePart>();
			string[] array = fieldSpecifier.Split('.');
			ISDTStructureItem iSDTStructureItem = part.Root;
			foreach (string field in array)
			{
				SDTLevel sDTLevel = iSDTStructureItem as SDTLevel;
				if (sDTLevel != null)
				{
					iSDTStructureItem = (ISDTStructureItem)(from it in sDTLevel.Items
					where it.Name == field
					select it).FirstOrDefault();
				}
			}
			SDTItem sDTItem = iSDTStructureItem as SDTItem;
			if (sDTItem != null)
			{
				return sDTItem;
			}
			return null;
		}

		/// <summary>
		/// Appends the variable name and then each segment. ".CurrentItem" is inserted before a
		/// segment whenever the level being left is a collection. For example, variable V and path
		/// "A.B", with a root that is not a collection and A a collection, give
		/// "V.A.CurrentItem.B". If a segment remains after the current item has stopped being a
		/// level, the method throws SDPanelDesignerException, which is also logged.
		/// </summary>
		internal static string GetCurrentItemExpression(string variableName, SDT sdt, string fieldSpecifier)
		{
			StringBuilder stringBuilder = new StringBuilder("");
			stringBuilder.Append(variableName);
			ISDTStructureItem iSDTStructureItem = sdt.Parts.Get<SDTStructurePart>().Root;
			string[] array = fieldSpecifier.Split('.');
			foreach (string text in array)
			{
				if (iSDTStructureItem is SDTLevel)
				{
					SDTLevel sDTLevel = iSDTStructureItem as SDTLevel;
					if ((iSDTStructureItem as SDTLevel).IsCollection)
					{
						stringBuilder.Append(".CurrentItem");
					}
					iSDTStructureItem = (ISDTStructureItem)sDTLevel.GetItem(text);
					stringBuilder.Append("." + text);
					continue;
				}
				throw new SDPanelDesignerException($"Field specifier {fieldSpecifier} is not valid for sdt {sdt.QualifiedNameString}");
			}
			return stringBuilder.ToString();
		}
	}
}
