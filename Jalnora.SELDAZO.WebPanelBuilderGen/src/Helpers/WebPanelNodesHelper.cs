/*
 * Static helpers the web panel generator uses to walk the designer node tree and query the
 * knowledge base model. Ancestor searches climb through GetParentNode until they reach a node
 * whose runtime type matches exactly. The BC and BP descendant checks are built on that search.
 * SDT lookups cut a path down to its last segment and scan the model's public structured types by
 * name, ignoring case. Other helpers build a fixed asset XML, compare object names, compute
 * nesting depth and row/cell names, and validate export event settings by collecting every
 * validator message rather than stopping at the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Helpers;
using System.Xml.Linq;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Helpers
{
	public static class WebPanelNodesHelper
	{
		/// <summary>
		/// Builds an infoAssets document with a single asset entry for the transparent pixel image
		/// and returns it as text.
		/// </summary>
		public static string GetUserControlAsset(WebPanelNode webPanelNode, BaseDesignerNode node)
		{
			XDocument xDocument = new XDocument();

			xDocument.Add(new XElement("infoAssets"));

			XElement append = new XElement("asset");
			append.SetAttributeValue("name", "SELDAZO_TransparentPixel.gif");
			append.SetAttributeValue("source", "SELDAZO_TransparentPixel.gif");

			xDocument.Element("infoAssets").Add(append);

			return xDocument.ToString();
		}

		/// <summary>
		/// Recomputes ControlName for each node that GetAllChildren returns, using the control id
		/// "Attributes".
		/// </summary>
		public static void AssignControlNames(BaseDesignerNode node)
		{
			IEnumerable<BaseDesignerNode> childNodes = node.GetAllChildren();

			foreach (BaseDesignerNode childNode in childNodes)
			{
				childNode.ControlName = childNode.GetControlNameFromId("Attributes");
			}
		}

		/// <summary>
		/// Uses the segment after the last separator as the SDT name. For example, path
		/// "Module.Customer" with separator "." gives lastPoint 6, fromIndex 7 and name "Customer".
		/// A path with no separator is used whole. Returns null for a null or empty path, or when
		/// no public SDT has that name.
		/// </summary>
		public static StructureType GetStructureTypeFromPath(ModelParts model, string path, string separator)
		{
			if (String.IsNullOrEmpty(path))
			{
				return null;
			}
			// Get the index of the last separator.  
			int lastPoint = path.LastIndexOf(separator);
			int fromIndex = lastPoint + separator.Length;

			if (lastPoint < 0)
			{
				fromIndex = 0;
			}

			string sdtName = (path.Length == (lastPoint + separator.Length)) ? path : path.Substring(fromIndex);

			return GetStructureTypeByName(model, sdtName);

		}

		/// <summary>
		/// Same lookup as GetStructureTypeFromPath, with the separator fixed to ".".
		/// </summary>
		public static StructureType GetStructureFromPath(ModelParts model, string path)
		{
			if (String.IsNullOrEmpty(path))
			{
				return null;
			}
			// Get the index of the last dot.  
			int lastPoint = path.LastIndexOf(".");
			int fromIndex = lastPoint + 1;

			if (lastPoint < 0)
			{
				fromIndex = 0;
			}

			string sdtName = (path.Length == (lastPoint + 1)) ? path : path.Substring(fromIndex);

			return GetStructureTypeByName(model, sdtName);
		}

		/// <summary>
		/// Scans every SDT from CommonHelpers.GetAllSDTs and returns the first public StructureType
		/// whose name matches after ToLower on both sides. Returns null when none matches.
		/// </summary>
		public static StructureType GetStructureTypeByName(ModelParts model, String name)
		{
			foreach (ISDT sdt in CommonHelpers.GetAllSDTs(model))
			{
				if (sdt is StructureType && sdt.IsPublic)
				{
					if (sdt.Name.ToLower().Equals(name.ToLower()))
					{
						return sdt as StructureType;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// True when some ancestor is exactly a BCInstanceNode or a WebPanelInstanceNode. The node
		/// itself is not tested, because the search starts at its parent.
		/// </summary>
		public static bool IsBCDescendent(DataProviderNode data)
		{
			return ((GetParentBCInstanceDesigner(data) != null) || (GetParentWebPanelInstanceDesigner(data) != null));
		}

		public static bool IsBPDescendent(DataProviderNode data)
		{
			return (GetParentBPDesigner(data) != null);
		}

		public static object GetParentBCInstanceDesigner(BaseDesignerNode node)
		{
			return GetParentInstanceDesignerByType(node, typeof(BCInstanceNode));
		}

		public static object GetParentWebPanelInstanceDesigner(BaseDesignerNode node)
		{
			return GetParentInstanceDesignerByType(node, typeof(WebPanelInstanceNode));
		}

		public static object GetParentBPDesigner(BaseDesignerNode node)
		{
			return GetParentInstanceDesignerByType(node, typeof(BPDesignerNode));
		}

		/// <summary>
		/// Walks up from the node's parent and returns the first ancestor whose runtime type equals
		/// baseNodeType exactly, so subclasses do not match. Returns null when the top is reached
		/// without a match. Callers in this file only test the object result against null.
		/// </summary>
		public static object GetParentInstanceDesignerByType(BaseDesignerNode node, Type baseNodeType)
		{
			BaseDesignerNode parent = node.GetParentNode();
			bool isFormNode = false;

			while ((parent != null) && !isFormNode)
			{
				isFormNode = parent.GetType().Equals(baseNodeType);

				if (!isFormNode)
				{
					parent = parent.GetParentNode();
				}
			}

			return parent;
		}

		public static KBModel GetAllUserControlAjax(KBModel kbModel)
		{
			return CommonHelpers.GetExternalModel( kbModel, "SELDAZOTool_UserControlAJAX");
		}

		/// <summary>
		/// Returns a list of all Usercontrol ajax type of the application
		/// </summary>
		public static List<Type> GetAllUserControlAjaxTypes(KBModel kbModel)
		{
			List<Type> types = new List<Type>();

			KBModel ajaxUctrlModel = GetAllUserControlAjax( kbModel);
			if (ajaxUctrlModel != null)
			{
				types.AddRange(CommonHelpers.GetObjectsTypeFromCatalog(ajaxUctrlModel));
			}

			return types;
		}

		/// <summary>
		/// All three overloads compare names ordinally and ignore case. They return false whenever
		/// either side is null or, for strings, empty, so two empty names never compare equal.
		/// </summary>
		public static bool CompareObjects(KBObject objA, KBObject objB)
		{
			if (objA != null && objB != null)
			{
				return (string.Compare(objA.Name, objB.Name, StringComparison.OrdinalIgnoreCase) == 0);
			}

			return false;
		}

		public static bool CompareObjects(KBObject objA, String objB)
		{
			if (objA != null && !String.IsNullOrEmpty(objB))
			{
				return (string.Compare(objA.Name, objB, StringComparison.OrdinalIgnoreCase) == 0);
			}

			return false;
		}

		public static bool CompareObjects(string objA, String objB)
		{
			if (!String.IsNullOrEmpty(objA) && !String.IsNullOrEmpty(objB))
			{
				return (string.Compare(objA, objB, StringComparison.OrdinalIgnoreCase) == 0);
			}

			return false;
		}
		
		/// <summary>
		/// Starting at parentNode, skips ancestors whose runtime type equals the previous node's
		/// type and stops at the first ancestor of a different type. That ancestor is returned if
		/// it is a WebElementNode; otherwise the result is null. For an attributes section nested
		/// in another attributes section inside a grid, the grid node is examined.
		/// </summary>
		public static WebElementNode GetSectionNode(BaseDesignerNode parentNode)
		{
			if(parentNode != null)
			{
				BaseDesignerNode lastParent = parentNode;
				BaseDesignerNode currentParent = parentNode.Parent as BaseDesignerNode;

				while(currentParent != null)
				{
					if(currentParent.GetType() != lastParent.GetType())
					{
						if(currentParent is WebElementNode)
						{
							return currentParent as WebElementNode;
						}

						break;
					}
					else
					{
						lastParent = currentParent;
						currentParent = currentParent.Parent as BaseDesignerNode;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns a four-slot array in which only indexes 2 and 3 are set, both to the enclosing
		/// section's name minus its last two characters: "MainSection12" gives "MainSection". Slots
		/// 0 and 1 stay null. Returns null for other node types, when cellIndex equals the child
		/// count, when no section is found, or when its name is null or shorter than two
		/// characters.
		/// </summary>
		public static String[] GetRowCellInfo(WebElementNode node, int cellIndex)
		{
			String[] var = new String[4];
			if ((node is AttributesNode || node is BaseGridNode) && (cellIndex == -1 || cellIndex != node.Children.Count))
			{
				WebElementNode itemNode = GetSectionNode(node);
				if (itemNode != null)
				{
					String str = itemNode.Name;
					if (itemNode.Name != null && itemNode.Name.Length >= 2)
					{
						str = itemNode.Name.Substring(0, itemNode.Name.Length - 2);
						var[2] = str;
						var[3] = str;
						return var;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Counts parent steps until a FormDesignerPart or the top of the tree is reached. For node
		/// → parent → FormDesignerPart the result is 2. A FormDesignerPart or a parentless node
		/// gives 0.
		/// </summary>
		public static int GetDesignerNodeLevel(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node)
		{
			int level;
			Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode parent = node.Parent as Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode;

			for (level = 0; !(node is Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart) && parent != null; level++)
			{
				node = parent;
				parent = node.Parent as Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode;
			}

			return level;
		}

		/// <summary>
		/// Only nodes whose root is a WebPanelNode can qualify. For those, the result is whether
		/// the node has a child matching the interface-export XPath query.
		/// </summary>
		public static bool IsInterfaceExport(BaseDesignerNode node)
		{
			WebPanelNode webPanelNode = node.GetRoot() as WebPanelNode;

			if (webPanelNode != null)
			{
            InterfaceExportXPathQuery query = InterfaceExportXPathQuery.Create();
            return (node.HasChild(query));
			}

			return false;
		}

		/// <summary>
		/// Validates every EventNode child of every ExportNode below the part's root designer node.
		/// Each GeneratorException message is added to errors so that all problems are reported
		/// together; other exception types are not caught. errors is a new list, and it is empty
		/// exactly when the result is true.
		/// </summary>
		public static bool IsPanelExportSettingsValid(WebPanelPart part, out List<string> errors)
		{
			BaseDesignerNode startNode = part.RootDesignerNode as BaseDesignerNode;
			bool validSettings = true;
			errors = new List<string>();

         foreach (ExportNode exportNode in startNode.GetAllDescendentsByType<ExportNode>())
         {
            foreach (EventNode child in exportNode.Children)
         	{
         		try
         		{
         			IndividualEventNodeValidatorFromSettings.Validate(child);
         		}
         		catch (GeneratorException genEx)
         		{
         			errors.Add(genEx.Message);
         			validSettings = false;
         		}
         	}
         }
			
			return validSettings;
		}
      
	}
}
