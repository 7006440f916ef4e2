/*
 * Drives method generation for the node. Motor runs the user-control pass, which asks each
 * not-deleted UserControlNode child to write its methods. ParseMethods, for WPDV2 forms only,
 * writes RefreshPage, StartPage, Refresh and Start in that order, and the IEE refresh when
 * MustGenerateIEE is set. The file also holds XML helpers that find a node by its Key attribute
 * and either replace it or append a sibling after it.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	partial class WebFormNode
	{
		/// <summary>
		/// Kept in insertion order. AppendJSInitObjectName adds a name only when it is not already
		/// present.
		/// </summary>
		internal List<string> lstJSInitObjects = new List<string>();
		private bool? methodRefreshInClient = null;
		/// <summary>
		/// Worked out on the first read and cached in methodRefreshInClient. Without
		/// MustGenerateIEE the value is False without any search. The result is the bool's text,
		/// True or False.
		/// </summary>
		internal string MethodRefreshClientPage
		{
			get
			{
				if (!this.methodRefreshInClient.HasValue)
				{
					if (this.MustGenerateIEE)
					{
						methodRefreshInClient = this.SearchMethod(Constants.RefreshClientPageMethod, false);
					}
					else
					{
						methodRefreshInClient = false;
					}
				}
				return methodRefreshInClient.ToString();
			}
		}

		private void GenerateMethodUserControlLoad()
		{
			foreach (BaseNode node in this.AllNotDeletedChildren)
			{
				if (node is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UserControlNode)
				{
					Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UserControlNode userControlNode = (Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UserControlNode)node;
					userControlNode.GenerateMethodParser();
				}
			}
		}


		#region IMethodsGenerator Members

		/// <summary>
		/// Generates the methods section of this node.
		/// </summary>
		public void Motor()
		{
			this.GenerateParseEventsMethodMain();
		}

		#endregion

		#region Events methods
		/// <summary>
		/// Generates the methods of the user controls.
		/// </summary>
		private void GenerateParseEventsMethodMain()
		{
			this.GenerateMethodUserControlLoad();
		}

		public void AppendJSInitObjectName(string objName)
		{
			if (!this.lstJSInitObjects.Contains(objName))
				this.lstJSInitObjects.Add(objName);
		}

		#region Methods Definition

		/// <summary>
		/// Generates the page methods.
		/// </summary>
		private void ParseMethods()
		{
			// Any other layout version writes no methods on this path.
			if (this.WPFormGenVersion == PELRETECLayoutVersion.WPDV2)
			{
				RefreshPage();
				StartPage();
				Refresh();
				Start();

				if (this.MustGenerateIEE)
				{
					RefreshPageIEE();
				}
			}
		}

		#region RefreshPage

		private void RefreshPage()
		{
			this.GenerateMethodUserObject("U_RefreshPage");
		}

		private void RefreshPageIEE()
		{
			this.GenerateMethodUserObject("U_RefreshPageIEE");
		}
		#endregion

		private void StartPage()
		{
			// Master pages get U_StartMasterPage instead of U_StartPage.
			if (this.IsMasterPage)
			{
				this.GenerateMethodUserObject("U_StartMasterPage");
			}
			else
			{
				this.GenerateMethodUserObject("U_StartPage");
			}
		}

		#endregion

		/// <summary>
		/// Generates the system methods and the user object methods.
		/// </summary>
		private void GenerateParseMethodMain()
		{
			this.GenerateMethod("Start", 2);
			this.GenerateMethod("Refresh", 2);
			this.GenerateParseUserObjectMethodMain();
		}

		/// <summary>
		/// Generates the user object methods and the methods of the user controls.
		/// </summary>
		private void GenerateParseUserObjectMethodMain()
		{
			// Unlike StartPage, this path writes U_StartPage even for master pages.
			this.GenerateMethodUserObject("U_StartPage");
			this.GenerateMethodUserObject("U_RefreshPage");
			if (this.MustGenerateIEE)
			{
				this.GenerateMethodUserObject("U_RefreshPageIEE");
			}
			foreach (BaseNode node in this.AllNotDeletedChildren)
			{
				if (node is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UserControlNode)
				{
					Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UserControlNode userControlNode = (Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UserControlNode)node;
					userControlNode.GenerateMethodParser();
				}
			}
		}
		#endregion
		private void ReplaceNode(XmlDocument Document, String NameNodeToReplace, XmlNode NodeToBeReplaced)
		{
			XmlNode SearchID = Document.SelectSingleNode("//node()[@Key=" + "\"" + NameNodeToReplace + "\"" + "]");
			XmlNode NewNode = Document.ImportNode(NodeToBeReplaced, true);
			if (SearchID != null)
			{
				XmlNode Parent = SearchID.ParentNode;
				Parent.ReplaceChild(NewNode, SearchID);
			}
		}

		/// <summary>
		/// The imported copy is appended as the last child of the matched node's parent, so it
		/// lands among that node's siblings, not inside it. Nothing is added when no node has the
		/// Key.
		/// </summary>
		private void AddNode(XmlDocument Document, String NameNode, XmlNode NewNode, bool removeIdAttribute = false)
		{
			XmlNode SearchID = Document.SelectSingleNode("//node()[@Key=" + "\"" + NameNode + "\"" + "]");

			if (removeIdAttribute == true)
			{
				// Searches from the last occurrence of "id" for the first pair of adjacent double
				// quotes, then removes the id attribute from the node.
				int unpatternize_node = NewNode.OuterXml.LastIndexOf("id");

				Regex regex = new Regex("\"");
				for (int i = unpatternize_node; i < NewNode.OuterXml.Length; i++)
				{
					Match match = regex.Match(NewNode.OuterXml[i].ToString());

					if (match.Success)
					{
						if (i + 1 < NewNode.OuterXml.Length)
						{
							if (NewNode.OuterXml[i + 1] == '"')
							{
								unpatternize_node = i + 1;
								break;
							}
						}
					}
				}
				// The id is removed from the caller's NewNode itself before import, so the
				// caller's node loses the attribute too.
				if (NewNode.Attributes != null)
				{
					NewNode.Attributes.RemoveNamedItem("id");
				}
			}

			XmlNode NewNodeImported = Document.ImportNode(NewNode, true);
			if (SearchID != null)
			{
				XmlNode Parent = SearchID.ParentNode;
				Parent.AppendChild((XmlNode)NewNodeImported);
			}
		}

        #region IAbstractWebFormGenerator Members

        /// <summary>
        /// Returns the part's web form only when it is marked abstract. A null part fails the is
        /// test and returns null.
        /// </summary>
        public AbstractWebForm GetAbstractWebForm(WebFormPart part)
        {
            if (part is WebFormPart)
            {
                WebFormPart wfPart = (WebFormPart)part;
                if (wfPart.WebForm.IsAbstract)
                {
                    return wfPart.WebForm;
                }
            }
            return null;
        }

        #endregion
    }
}
