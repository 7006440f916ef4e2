/*
 * Rewrites a pattern instance XML document in place after conversion, with each pass selecting
 * nodes by XPath and editing their text or children. PostConversionMain runs the passes in a fixed
 * order. In entity manager event code, primary-key attribute names become variables, and the code
 * of a SetWebComponent sub is merged into the LoadAllTabs sub, after which SetWebComponent is
 * removed. Other public passes rename reserved action names together with matching event code and
 * prefix TrnMode in parameter names. GenerateSingleEntityManager builds a detached entityManager
 * element.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Collections;
using Artech.Common.Helpers.Reflection;
using Artech.Genexus.Common.Parts;
using Artech.Common.Helpers.Structure;


namespace GarmeLin.GarroTix
{
	/// <summary>
	/// The primary key used for variable conversion comes from the inherited
	/// _mainTransactionObject.
	/// </summary>
	class  TalroVo : PatternImportHelper
	{

		[MethodImpl(MethodImplOptions.NoInlining)] 	
		public  void  PostConversionMain (System.Xml.XmlDocument instanceFile , Jalnora.Common.Collections.BaseCollection<ObjectTransformation> objectTransformationList )
		{
			PostConversionConvertLink(instanceFile);			
			PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
		
			// The attribute-to-variable pass runs before the tabs merge, so SetWebComponent code
			// has already been converted when it is copied into LoadAllTabs.
			PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
			PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
			PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}

		[MethodImpl(MethodImplOptions.NoInlining)] 	
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			// A node is left unchanged unless both subs exist and LoadAllTabs has an endCode.
			foreach (XmlElement line in documentElement.SelectNodes("//entityManager/events"))
			{
				XmlElement loadAllTabs = GetSubCodeBySubName("LoadAllTabs", line);

				XmlElement oSetWebComponent = GetSubCodeBySubName("SetWebComponent", line);

				if (loadAllTabs == null)
					continue;

				if (oSetWebComponent == null)
					continue;

				// The begin and end code are joined with no separator between them.
				string webComponentCode = string.Empty;
				webComponentCode += (oSetWebComponent["beginCode"] != null)
					? oSetWebComponent["beginCode"].InnerText
					: string.Empty;
				webComponentCode += (oSetWebComponent["endCode"] != null)
					? oSetWebComponent["endCode"].InnerText
					: string.Empty;

				if (loadAllTabs["endCode"] == null)
					continue;

				string loadAllTabsCode = ParseExtendedTabsCode(loadAllTabs["endCode"].InnerText, webComponentCode);
				
				loadAllTabs["endCode"].InnerText = loadAllTabsCode;
				// The sub is removed only after its code has been merged into LoadAllTabs. The
				// earlier continue statements leave it in place.
				line.RemoveChild(oSetWebComponent);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)] 	
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			XmlNode attrs;
			// The union matches workWith and subWorkWith nodes anywhere in the document. Nodes
			// without an attributes child are skipped.
			foreach (XmlNode wwNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				attrs = wwNode["attributes"];
				if (attrs == null)
					continue;

				// Bind is called once each for page and pageCount, with the node and its
				// attributes element.
				Bind(wwNode, attrs, "page");
				Bind(wwNode, attrs, "pageCount");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)] 	
		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			foreach (XmlElement line in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
			{
				if (line["beginCode"] != null)
				{
					line["beginCode"].InnerText = ConvertEntityManagerParmAttributeToVariable(line["beginCode"].InnerText);
				}

				if (line["endCode"] != null)
				{
					line["endCode"].InnerText = ConvertEntityManagerParmAttributeToVariable(line["endCode"].InnerText);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)] 	
		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			// Each primary-key attribute of the main transaction's root level is applied in turn
			// to the same string.
			foreach (Jalnora.Genexus.Common.Parts.TransactionAttribute attribute in this._mainTransactionObject.Structure.Root.PrimaryKey)
			{
				// The two passes shrink runs of spaces. For example, three spaces become two and
				// then one, so the For Each Order patterns below match with single spaces.
				value = value.Replace("  ", " ");

				value = value.Replace("  ", " ");

				// This is a plain substring replace. CustomerId becomes &CustomerId, and an
				// existing &CustomerId first becomes &&CustomerId, which the next line turns back.
				value = value.Replace(attribute.Name, "&" + attribute.Name);
				value = value.Replace("&&" + attribute.Name, "&" + attribute.Name);

				// Order clauses must keep the attribute itself. All four casings are normalized to
				// For Each Order.
				value = value.Replace("For Each Order &" + attribute.Name, "For Each Order " + attribute.Name);

				value = value.Replace("for Each Order &" + attribute.Name, "For Each Order " + attribute.Name);

				value = value.Replace("for each Order &" + attribute.Name, "For Each Order " + attribute.Name);

				value = value.Replace("For each Order &" + attribute.Name, "For Each Order " + attribute.Name);
			}

			return value;
		}
		[MethodImpl(MethodImplOptions.NoInlining)] 	
		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			// This also turns &TabOptions into &Tabs, which produces the &Tabs.Add( marker
			// searched for below.
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
			
			// The code is split and rejoined on \n only, so any \r stays at the end of its line.
			string[] loadAllTabsCodeArray = loadAllTabsCode.Split('\n');
			BaseCollection<string> result = new BaseCollection<string>();

			string webComponentLine = webComponentCode.Replace("&TabOption", "&Tab");
			// Data.Object in the merged SetWebComponent code is retargeted to &Tab.WebComponent.
			webComponentLine = webComponentLine.Replace("Data.Object", "&Tab.WebComponent");

			int i;
			for (i = 0; i < loadAllTabsCodeArray.Length; i++)
			{
				// Three lines are inserted before every line that contains &Tabs.Add(: link,
				// component type and the whole web component code.
				if (loadAllTabsCodeArray[i].Contains("&Tabs.Add("))
				{
					result.Add("&Tab.Link = \"#EntityManagerLink#\"");
					result.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					result.Add(webComponentLine);
				}

				result.Add(loadAllTabsCodeArray[i]);
			}

			return String.Join("\n", result);
		}
		[MethodImpl(MethodImplOptions.NoInlining)] 	
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			// Returns the first direct eventOrSub child whose type is Sub and whose name matches
			// exactly, or null if none matches. Every such child must have type and name elements.
			foreach (XmlElement element in eventsNode.SelectNodes("eventOrSub"))
			{
				if(element["type"].InnerText != "Sub")
					continue;

				if(element["name"].InnerText != subName)
					continue;

				return element;
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			{
				// The rename is applied to the name attribute. Each rename also rewrites the
				// matching text in all event code of the same instance.
				foreach (XmlNode action in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
				{
					action.Attributes["name"].Value = "UserInsert";
					// Because // is absolute, actions are matched across the whole document, not
					// only under instanceNode.
					PostConversionEventFixReservedWordsConversionChanged(action, "Insert", "UserInsert");
				}

				foreach (XmlNode action in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
				{
					action.Attributes["name"].Value = "UserUpdate";
					PostConversionEventFixReservedWordsConversionChanged(action, "Update", "UserUpdate");
				}
				foreach (XmlNode action in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
				{
					action.Attributes["name"].Value = "UserDelete";
					PostConversionEventFixReservedWordsConversionChanged(action, "Delete", "UserDelete");
				}
				foreach (XmlNode action in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
				{
					action.Attributes["name"].Value = "UserDisplay";
					PostConversionEventFixReservedWordsConversionChanged(action, "Display", "UserDisplay");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
		{

			// The grandparent of an action is the level holding both actions and events. The
			// replacement is a case-sensitive substring replace in begin and end code.
			foreach (XmlElement line in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
			{
				if (line["beginCode"] != null)
				{
					line["beginCode"].InnerText = line["beginCode"].InnerText.Replace(oldName, newName);
				}
				if (line["endCode"] != null)
				{
					line["endCode"].InnerText = line["endCode"].InnerText.Replace(oldName, newName);
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			// levelNode only supplies the owner document. The element is returned detached, so the
			// caller must append it.
			XmlElement entityManagerNode = levelNode.OwnerDocument.CreateElement("entityManager");
			XmlElement componentsNode = entityManagerNode.OwnerDocument.CreateElement("components");
			entityManagerNode.AppendChild(componentsNode);
			XmlElement componentNode = componentsNode.OwnerDocument.CreateElement("general");
			componentsNode.AppendChild(componentNode);
			componentNode.AppendChild(componentNode.OwnerDocument.CreateElement("code"));
			componentNode.AppendChild(componentNode.OwnerDocument.CreateElement("description"));
			componentNode["code"].InnerText = "General";
			componentNode["description"].InnerText = "General";
			return entityManagerNode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
		{
			// Parameters anywhere in the document are checked. Only names containing TrnMode.
			// change, for example TrnMode.Insert becomes K2BTrnMode.Insert.
			foreach (XmlNode parameterNode in instanceFile.SelectNodes("//parameter"))
			{
				if (!parameterNode["name"].InnerText.Contains("TrnMode."))
					continue;

				parameterNode["name"].InnerText = parameterNode["name"].InnerText.Replace("TrnMode", "K2BTrnMode");
			}
		}


	}
}
