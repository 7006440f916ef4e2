/*
 * Static helpers for converting pattern instance XML to newer formats and for adjusting the
 * knowledge base that instances refer to. Most methods rewrite nodes of an XmlDocument or XmlNode
 * in place, often moving plain XML attributes into custom properties through XmlHelpers. Many
 * return a bool that tells whether anything changed, so callers can OR the results of several
 * conversion steps. Other methods resolve stored object references to KB objects, with
 * ConvertReferenceToKBObject shared by several of them. Others walk up the XML tree to find a
 * node's transaction, import missing objects from a bundled export file, or decide from grid
 * element properties whether grid settings UI is generated.
 */
namespace GarmeLin.SELDAZO.Common.Helpers
{
	using System;
    using System.Collections.Generic;
    using System.Linq;
	using System.Xml;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Services;
	using Artech.Architecture.BL.Framework.Services;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.CustomTypes;
	using Artech.Common.Helpers.IO;
	using Jalnora.SELDAZO.Common.Entities;
	using Jalnora.SELDAZO.Common.PropertyDefinitions;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Parts;
    using Jalnora.SELDAZO.Common.Helpers;
	using Artech.Packages.Patterns.Objects;
	using Artech.Udm.Framework;
    using GarmeLin.SELDAZO.Common.PropertyDefinitions;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.Common;
	using LanviRa.Utils;
	using LanviRa.Resources;
	using BasedOnReference = Jalnora.SELDAZO.Common.Types.BasedOnReference;
	using TypeDescriptorContext = Artech.Common.Properties.TypeDescriptorContext;

    public static class InstanceConverterHelper
    {
		public const string DescriptionProperty = "description";

		/// <summary>
		/// Writes the relative-position custom property so the node starts a new row. The property
		/// name comes from the GarmeLin definition and the stored text from the Jalnora
		/// definition's encoding of the enum. The three SetNoSkip methods differ only in the enum
		/// value they write.
		/// </summary>
		public static void SetNoSkipToNewRow(XmlNode nodeWithNoSkip)
		{
			XmlHelpers.SetCustomXmlProperty(nodeWithNoSkip, GarmeLin.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty.Instance.Name,
				Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty.GetStoredValue(ElementRelativePositionEnum.FirstItemInNewRow));
		}

		public static void SetNoSkipToSameCell(XmlNode nodeWithNoSkip)
		{
			XmlHelpers.SetCustomXmlProperty(nodeWithNoSkip, GarmeLin.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty.Instance.Name,
				Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty.GetStoredValue(ElementRelativePositionEnum.FirstInLastElementCell));
		}

		public static void SetNoSkipToNewCell(XmlNode nodeWithNoSkip)
		{
			XmlHelpers.SetCustomXmlProperty(nodeWithNoSkip, GarmeLin.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty.Instance.Name,
				Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty.GetStoredValue(ElementRelativePositionEnum.FirstItemInNewCell));
		}

		/// <summary>
		/// Decides whether a node has no model element it can take a description from. "attribute"
		/// nodes always have one. "filterAttribute" nodes, and "variable" nodes outside transaction
		/// form patterns, have one only when basedOn resolves to an Attribute. "bcVariable" nodes
		/// have one only when their field names an attribute in the structure of the transaction
		/// found by GetRelatedTransaction. Any other node name returns true.
		/// </summary>
		public static bool DefaultDescriptionIsEmpty(KBModel model, XmlNode nodeWithNoSkip, bool isTrnFormPattern)
		{
			if (nodeWithNoSkip.Name == "attribute")
			{
				return false;
			}

			if (nodeWithNoSkip.Name == "filterAttribute" || (nodeWithNoSkip.Name == "variable" && !isTrnFormPattern))
			{
				// A missing basedOn attribute passes null to the lookup, and a null result leads
				// to true below.
				KBObject relatedAttribute = Jalnora.SELDAZO.Common.Helpers.Helpers.GetKBObjectFromEntityKeyString(nodeWithNoSkip.Attributes["basedOn"]?.Value, model);
				if (relatedAttribute != null && relatedAttribute is Artech.Genexus.Common.Objects.Attribute)
				{
					return false;
				}
				return true;
			}

			if (nodeWithNoSkip.Name == "bcVariable")
			{
				Transaction trn = GetRelatedTransaction(nodeWithNoSkip, model);
				// Checks that the field attribute exists before its Value is read; a missing
				// transaction or missing field both give true.
				if (trn != null && nodeWithNoSkip.Attributes["field"] != null && trn.Structure.GetAttribute(nodeWithNoSkip.Attributes["field"].Value) != null)
				{
					return false;
				}

				return true;
			}

			return true;
		}

		/// <summary>
		/// Climbs the ancestors to the nearest "attributes" element and resolves its
		/// BusinessComponent attribute as an entity key. The search stops at that first
		/// "attributes" ancestor even when it has no parsable key, returning null instead of
		/// looking higher. The 'as' cast also yields null when the key names an object that is not
		/// a Transaction.
		/// </summary>
		private static Transaction GetRelatedTransaction(XmlNode nodeWithNoSkip, KBModel model)
		{
			XmlNode parentNode = nodeWithNoSkip.ParentNode;
			string bcPropertyName = "BusinessComponent";

			while (parentNode != null)
			{
				if (parentNode.Name == "attributes")
				{
					EntityKey bcKey;
					if (parentNode.Attributes[bcPropertyName] != null && EntityKey.TryParse(parentNode.Attributes[bcPropertyName].Value, out bcKey))
					{
						return KBObject.Get(model, bcKey) as Transaction;
					}

					return null;
				}

				parentNode = parentNode.ParentNode;
			}

			return null;
		}

		/// <summary>
		/// Gives every node matched by the XPath a value for attributeName when the value is
		/// missing or empty, creating the attribute if needed. The counter grows only when a value
		/// is assigned. Example: with startNewName "Action" and three nodes where the second
		/// already holds "Save", the results are "Action0", "Save", "Action1".
		/// </summary>
		public static void ConvertToKey(XmlDocument document, string xpathExpression, string attributeName, string startNewName)
        {
			var idenctifier = 0;
            foreach (XmlNode node in document.SelectNodes(xpathExpression))
            {
                XmlAttribute attribute = node.Attributes[attributeName];
                if (attribute == null)
                {
                    attribute = document.CreateAttribute(attributeName);
                    node.Attributes.Append(attribute);
                }

				if (string.IsNullOrEmpty(attribute.Value))
                {
					attribute.Value = startNewName + idenctifier;
					idenctifier++;
				}
			}
        }

		/// <summary>
		/// Works like ConvertToKey, but replaces any value that ControlNameValidResolver rejects,
		/// not only empty ones. A newly created attribute starts with an empty value, which the
		/// resolver then judges.
		/// </summary>
		public static void ConvertToKeyRegularDontMatchControlName(XmlDocument document, string xpathExpression, string attributeName, string startNewName)
        {
			var idenctifier = 0;
            foreach (XmlNode node in document.SelectNodes(xpathExpression))
            {
                XmlAttribute attribute = node.Attributes[attributeName];
                if (attribute == null)
                {
                    attribute = document.CreateAttribute(attributeName);
                    node.Attributes.Append(attribute);
                }

				if (!Jalnora.SELDAZO.Common.PropertyDefinitions.ControlNameValidResolver.IsValid(attribute.Value))
				{
					attribute.Value = startNewName + idenctifier;
					idenctifier++;
				}
			}
        }
		
		/// <summary>
		/// Moves each variable's isCollection XML attribute into the IsCollection custom property.
		/// Returns true if any single move reported a change.
		/// </summary>
		public static bool ConvertVariableDefinitionIsCollectionProperty(XmlDocument document)
		{
			bool hasChange = false;
            foreach (XmlNode node in document.SelectNodes("//variable"))
            {
				// The move call sits on the left of ||, so it runs for every node even after a
				// change has been seen; swapping the operands would skip later moves.
				hasChange = XmlHelpers.MoveXmlPropertyToCustom(node, "isCollection", "IsCollection")  || hasChange;
            }
			return hasChange;

		}

		/// <summary>
		/// Imports the objects named objectName from a bundled export file under the packages path.
		/// ExploreExport lists the file's items, and PrepareImport builds an importer over the same
		/// file and model. Each item whose name matches exactly is prepared against the current
		/// model and saved. Returns true whether or not any item matched.
		/// </summary>
		public static bool ImportObject(string objectName, KBModel currentModel)
		{
			string path = System.IO.Path.Combine(PathHelper.PackagesPath, @"Patterns\GarroTix\Resources\LanviRa80UpgradeEvo3.xml");
			ExploreExportOptions options = new ExploreExportOptions();
			IList<IExportItem> objects;				// resulting export objects
			IList<ExportAction> actions;			// resulting actions per export object
			IList<Artech.Architecture.Common.Services.IdentityMapItem> identityMap;			// resulting identities: from the original file to the current model
			BLServices.KnowledgeManager.ExploreExport(path, currentModel, options, out objects, out actions, out identityMap);
			IKnowledgeManagerImport importer = BLServices.KnowledgeManager.PrepareImport(
				path, 
				currentModel, 
				ImportOptions.Default);
			// The == comparison is ordinal and case-sensitive, and every matching item is saved,
			// not just the first.
			foreach (var exportItem in objects)
			{
				if (exportItem.ObjectName == objectName)
				{
					exportItem.PrepareImport(
						currentModel, 
						currentModel, 
						importer);
					exportItem.Save();
				}
			}
			return true;
		}

		/// <summary>
		/// Looks the SDT up with an empty module qualifier. Returns false when it already exists;
		/// otherwise the result comes from ImportObject, which is always true.
		/// </summary>
		public static bool FindSDT(string sdtName, KBModel currentmodel)
		{
			var sdtObject = KBObject.Get(currentmodel, Artech.Genexus.Common.ObjClass.SDT, new QualifiedName("", sdtName));
			if (sdtObject == null)
			{
				return ImportObject(sdtName, currentmodel);
			}
			return false;
		}

		/// <summary>
		/// Same lookup-then-import pattern as FindSDT, applied to web panels.
		/// </summary>
		public static bool FindResponsiveWebObject(string responsiveName, KBModel currentModel)
		{
			var webPanelObject = KBObject.Get(currentModel, Artech.Genexus.Common.ObjClass.WebPanel, new QualifiedName("", responsiveName));
			if (webPanelObject == null)
			{
				return ImportObject(responsiveName, currentModel);
			}

			return false;
		}
		/// <summary>
		/// Parses a serialized object reference through KBObjectReferenceConverter, using a type
		/// descriptor context bound to the model and the invariant culture. The parsed reference is
		/// then resolved against the model. Returns null when the string does not convert to a
		/// KBObjectReference.
		/// </summary>
		public static KBObject ConvertReferenceToKBObject(string objectReference, KBModel currentModel)
		{
			KBObjectReferenceConverter converter = new KBObjectReferenceConverter();
			System.ComponentModel.ITypeDescriptorContext context = new TypeDescriptorContext(null, currentModel);
			KBObjectReference reference = converter.ConvertFrom(context, System.Globalization.CultureInfo.InvariantCulture, new StringStorage(objectReference)) as KBObjectReference;
			if (reference == null)
			{
				return null;
			}
			return reference.GetKBObject(currentModel);
		}

		/// <summary>
		/// Ensures layoutNode has a child named rulesLayoutNode whose LayoutObject refers to the
		/// web panel layoutObjectName. Does nothing when that web panel is not in the model. If no
		/// existing child resolves to that name, a new element is appended with LayoutObject and,
		/// when masterPageObjectName names an existing web panel, MasterPage. Returns true only
		/// when an element was appended.
		/// </summary>
		public static bool AddLayoutRulesNode(XmlNode layoutNode, KBModel model, string rulesLayoutNode, string layoutObjectName, string masterPageObjectName)
		{
			bool hasChange = false;
			KBObject layoutObject = KBObject.Get(model, Artech.Genexus.Common.ObjClass.WebPanel, new QualifiedName("", layoutObjectName));
			if (layoutObject != null)
			{
				bool hasLayoutObject = false;
				// rulesLayoutNode is used both as the XPath for existing children and as the
				// element name of the new child.
				foreach (XmlNode entityManagerLayoutRules in layoutNode.SelectNodes(rulesLayoutNode))
				{
					if (ConvertReferenceToKBObject(entityManagerLayoutRules.Attributes["LayoutObject"].Value, model).Name == layoutObjectName)
					{
						hasLayoutObject = true;
						break;
					}
				}

				if (!hasLayoutObject)
				{
					hasChange = true;
					XmlElement entityManagerLayoutRules = layoutNode.OwnerDocument.CreateElement(rulesLayoutNode);
					XmlAttribute layoutAttribute = layoutNode.OwnerDocument.CreateAttribute("LayoutObject");
					if (!string.IsNullOrEmpty(masterPageObjectName))
					{
						// The master page is looked up with the single-argument QualifiedName,
						// while the layout object above uses an explicit empty module.
						KBObject masterPageObject = KBObject.Get(model, Artech.Genexus.Common.ObjClass.WebPanel, new QualifiedName(masterPageObjectName));
						if (masterPageObject != null)
						{
							XmlAttribute masterPageAttribute = layoutNode.OwnerDocument.CreateAttribute("MasterPage");
							masterPageAttribute.Value = new KBObjectReference(masterPageObject.Key).ToString();
							entityManagerLayoutRules.Attributes.Append(masterPageAttribute);
						}
					}

					// References are stored as the string form of a KBObjectReference built from
					// the object key, the same form ConvertReferenceToKBObject parses back.
					layoutAttribute.Value = new KBObjectReference(layoutObject.Key).ToString();

					entityManagerLayoutRules.Attributes.Append(layoutAttribute);
					layoutNode.AppendChild(entityManagerLayoutRules);
				}
			}

			return hasChange;
		}

		/// <summary>
		/// Maps an instance's text value to AfterNavigation_Enum and writes it when it differs from
		/// the design transaction's current value. Recognized texts are "&lt;None&gt;",
		/// "EntityManager", and both "ReturnCaller" and "Return to Caller". A null or any other
		/// text changes nothing and returns false.
		/// </summary>
		public static bool SetPropertyToTransaction(Transaction designTransaction, Transaction transaction, string transactionProperty, string instanceValue)
		{
			bool hasChange = false;

			if (instanceValue != null)
			{
				switch (instanceValue)
				{
					case "<None>":
						hasChange = SetPropertyIfDifferent(designTransaction, transaction, transactionProperty, global::SELDAZO.Packages.K2BCommonProperties.AfterNavigation_Enum.None);
						break;

					case "EntityManager":
						hasChange = SetPropertyIfDifferent(designTransaction, transaction, transactionProperty, global::SELDAZO.Packages.K2BCommonProperties.AfterNavigation_Enum.EntityManager);
						break;

					case "ReturnCaller":
					case "Return to Caller":
						hasChange = SetPropertyIfDifferent(designTransaction, transaction, transactionProperty, global::SELDAZO.Packages.K2BCommonProperties.AfterNavigation_Enum.ReturnToCaller);
						break;

				}
			}
			return hasChange;
		}

		/// <summary>
		/// Copies the value under a possibly different name onto newNode, creating or overwriting
		/// the attribute there. Nothing happens when the source attribute is absent.
		/// </summary>
		public static void CopyAttributeValueIfExists(XmlNode newNode, string newPropertyName, XmlNode originalNode, string propertyName)
		{
			if (originalNode.Attributes[propertyName] != null)
			{
				SetPropertyAndAddAttribute(newNode, newPropertyName, originalNode.Attributes[propertyName].Value);
			}
		}

		/// <summary>
		/// Compares against designTransaction but writes to transaction; both must be non-null.
		/// True means the write happened.
		/// </summary>
		private static bool SetPropertyIfDifferent(Transaction designTransaction, Transaction transaction, string transactionProperty, global::SELDAZO.Packages.K2BCommonProperties.AfterNavigation_Enum value)
		{
			if (transaction != null && designTransaction != null && designTransaction.GetPropertyValue<global::SELDAZO.Packages.K2BCommonProperties.AfterNavigation_Enum>(transactionProperty) != value)
			{
				transaction.SetPropertyValue(transactionProperty, value);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Finds the EntityManagerRulesLayout child whose LayoutObject resolves to
		/// layoutObjectName. If its TabbedViewWebCompoent attribute is missing or no longer
		/// resolves, it is replaced with a reference to the web panel tabbedViewObjectName. Returns
		/// true at the first rule that needs a tabbed view, even when that web panel is not found
		/// and nothing is written. Returns false when no rule needs one.
		/// </summary>
		public static bool SetTabbedViewInAbstractEntityManagerLayout(XmlNode layoutNode, KBModel model, string layoutObjectName, string tabbedViewObjectName)
		{
			foreach (XmlNode entityManagerLayoutRules in layoutNode.SelectNodes("EntityManagerRulesLayout"))
			{
				if (ConvertReferenceToKBObject(entityManagerLayoutRules.Attributes["LayoutObject"].Value, model).Name == layoutObjectName)
				{
					// The attribute name is spelled exactly as it is stored in the instance XML,
					// so it must not be changed here alone.
					XmlAttribute tabbedViewAttribute = entityManagerLayoutRules.Attributes["TabbedViewWebCompoent"];
					if (tabbedViewAttribute == null || ConvertReferenceToKBObject(tabbedViewAttribute.Value, model) == null)
					{
						KBObject tabbedViewObject = KBObject.Get(model, Artech.Genexus.Common.ObjClass.WebPanel, new QualifiedName(tabbedViewObjectName));
						if (tabbedViewObject != null)
						{
							entityManagerLayoutRules.Attributes.Remove(tabbedViewAttribute);
							XmlAttribute layoutAttribute = layoutNode.OwnerDocument.CreateAttribute("TabbedViewWebCompoent");
							layoutAttribute.Value = new KBObjectReference(tabbedViewObject.Key).ToString();
							entityManagerLayoutRules.Attributes.Append(layoutAttribute);
						}
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Drops the attribute when its value is "&lt;default&gt;" in any letter case, so the
		/// property falls back to its default.
		/// </summary>
		public static void ResetPropertyIfDeprecatedDefault(XmlNode element, string attName)
		{
			if (element.Attributes[attName] != null && element.Attributes[attName].Value.ToLowerInvariant() == "<default>")
			{
				// Remove property attribute.
				element.Attributes.RemoveNamedItem(attName);
			}
		}

		/// <summary>
		/// Walks up from baseNode to find the transaction a node belongs to. workWith, general and
		/// prompt nodes, or running past the root where ParentNode is null, yield baseTransaction.
		/// subWorkWith and paralelTransaction nodes with relatedTransaction yield that referenced
		/// transaction, or null if it does not resolve to a Transaction. Such nodes without the
		/// attribute are passed over. Example: a node inside subWorkWith inside workWith returns
		/// the subWorkWith's transaction, because the nearer ancestor is checked first.
		/// </summary>
		public static Transaction FindRelatedTransaction(Artech.Genexus.Common.Objects.Transaction baseTransaction, XmlNode baseNode, KBModel model)
		{
			if (baseNode == null)
			{
				return baseTransaction;
			}
			if (baseNode.Name == "workWith")
			{
				return baseTransaction;
			}

			if (baseNode.Name == "general")
			{
				return baseTransaction;
			}

			if (baseNode.Name == "subWorkWith" && baseNode.Attributes["relatedTransaction"] != null)
			{
				return ConvertReferenceToKBObject(baseNode.Attributes["relatedTransaction"].Value, model) as Artech.Genexus.Common.Objects.Transaction;
			}

			if (baseNode.Name == "paralelTransaction" && baseNode.Attributes["relatedTransaction"] != null)
			{
				return ConvertReferenceToKBObject(baseNode.Attributes["relatedTransaction"].Value, model) as Artech.Genexus.Common.Objects.Transaction;
			}

			if (baseNode.Name == "prompt")
			{
				return baseTransaction;
			}
			return FindRelatedTransaction(baseTransaction, baseNode.ParentNode, model);
		}

		/// <summary>
		/// Extension method: creates the attribute through OwnerDocument when it is absent, so
		/// afterwards the node always holds attributeName set to attributeValue.
		/// </summary>
		public static void SetPropertyAndAddAttribute(this XmlNode baseElement, string attributeName, 	string attributeValue)
		{
			XmlAttribute configToUse = baseElement.Attributes[attributeName];
			if (configToUse == null)
			{
				configToUse = baseElement.OwnerDocument.CreateAttribute(attributeName);
				baseElement.Attributes.Append(configToUse);
			}
			configToUse.Value = attributeValue;
		}

		/// <summary>
		/// Removes the Page attribute when its value does not parse as an Int32; for example "10"
		/// is kept and "Default" is removed.
		/// </summary>
		public static void ConvertPagePropertyToNumber(KBModel model, XmlNode workWithNode)
		{
			XmlAttribute pageProperty = workWithNode.Attributes["Page"];
			if (pageProperty != null && !int.TryParse(pageProperty.Value, out int _))
			{
				workWithNode.Attributes.Remove(pageProperty);
			}
		}

		/// <summary>
		/// True when grid view persistence is on, or when rows-per-page, order-by or run-time
		/// column selection UI would be generated. The checks run left to right and stop at the
		/// first true. All element and property names come from the caller.
		/// </summary>
		public static bool IsGeneratingGridSettings(this PatternInstanceElement gridNode, string generateGridViewPersistenceProperty, string pageOptionsProperty, string pagingModeProperty, string pageSizeProperty, string attributesElementName, string layoutContentElementName, string orderByElementName, string compoundOrderByElementName, string simpleOrderByElementName, string allowRunTimeColumnSelectionProperty)
		{
			return gridNode.Attributes.GetPropertyValue<bool>(generateGridViewPersistenceProperty)
				   || GenerateRowsPerPage(gridNode, pageOptionsProperty, pagingModeProperty, pageSizeProperty, attributesElementName, layoutContentElementName)
				   || GenerateOrderByUI(gridNode, orderByElementName, compoundOrderByElementName, simpleOrderByElementName, attributesElementName)
				   || GenerateAllowRunTimeColumnSelection(gridNode, attributesElementName, allowRunTimeColumnSelectionProperty);
		}

		/// <summary>
		/// True only when the attributes element exists and its column-selection property is true.
		/// </summary>
		private static bool GenerateAllowRunTimeColumnSelection(PatternInstanceElement gridNode, string attributesElementName, string allowRunTimeColumnSelectionProperty)
		{
			PatternInstanceElement attributes = gridNode.SelectSingleElement(attributesElementName);
			return attributes != null && attributes.Attributes.GetPropertyValue<bool>(allowRunTimeColumnSelectionProperty);
		}

		/// <summary>
		/// Requires more than one order among compound and simple orders together. When an
		/// attributes element exists and the general setting ShowOrderByWhenOnlySimpleOrders is
		/// off, at least one compound order is also required. Example: two simple orders and no
		/// compound order give true only without an attributes element or with the setting on.
		/// </summary>
		private static bool GenerateOrderByUI(PatternInstanceElement gridNode, string orderByElementName, string compoundOrderElementName, string simpleOrderElementName, string attributesElementName)
		{
			SELDAZOGeneralSettings generalSettings = SELDAZOGeneralSettings.Get(gridNode.Instance.Model);
			PatternInstanceElement orderByElement = gridNode.SelectSingleElement(orderByElementName);
			if (gridNode.SelectSingleElement(attributesElementName) == null || generalSettings.GetPropertyValue<bool>("ShowOrderByWhenOnlySimpleOrders"))
			{
				// The " | " joins the two element names into an XPath union, so both kinds are
				// counted together.
				return orderByElement != null && orderByElement.SelectElements(compoundOrderElementName + " | " + simpleOrderElementName).Count > 1;
			}

			return orderByElement != null && orderByElement.SelectElements(compoundOrderElementName + " | " + simpleOrderElementName).Count > 1 && orderByElement.SelectElements(compoundOrderElementName).Count > 0;
		}

		/// <summary>
		/// All of these must hold: an attributes element exists, its page options property is
		/// non-empty, UseGenexusPaging is off, the page size is nonzero, and the paging mode is not
		/// "InfiniteScrolling". Because the attributes element must exist here, GetPageSize and
		/// GetPagingMode always read from it on this path.
		/// </summary>
		private static bool GenerateRowsPerPage(PatternInstanceElement gridNode, string pageOptionsProperty, string pagingModeProperty, string pageSizeProperty, string attributesElementName, string layoutContentElementName)
		{
			SELDAZOGeneralSettings generalSettings = SELDAZOGeneralSettings.Get(gridNode.Instance.Model);
			PatternInstanceElement attributes = gridNode.SelectSingleElement(attributesElementName);
			return attributes != null && ((!string.IsNullOrEmpty(attributes.Attributes.GetPropertyValue<string>(pageOptionsProperty)))
								   && (!generalSettings.GetPropertyValue<bool>("UseGenexusPaging") && (GetPageSize(gridNode, attributesElementName, layoutContentElementName, pageSizeProperty) != 0 && (GetPagingMode(gridNode, attributesElementName, layoutContentElementName, pagingModeProperty) != "InfiniteScrolling"))));
		}

		/// <summary>
		/// Reads the paging mode from the attributes element, else from the layout content element
		/// when its name is given, else returns "OnePageAtATime".
		/// </summary>
		private static string GetPagingMode(PatternInstanceElement gridNode, string attributesElementName, string layoutContentElementName, string pagingModeProperty)
		{
			PatternInstanceElement attributes = gridNode.SelectSingleElement(attributesElementName);
			if (attributes != null)
				return attributes.Attributes.GetPropertyValue<string>(pagingModeProperty);
			
			if(!string.IsNullOrEmpty(layoutContentElementName))
			{
				PatternInstanceElement layoutContent = gridNode.SelectSingleElement(layoutContentElementName);
				return layoutContent.Attributes.GetPropertyValue<string>(pagingModeProperty);
			}

			return "OnePageAtATime";
		}

		/// <summary>
		/// Uses the same fallback order as GetPagingMode and returns 0 when neither element
		/// applies; 0 makes GenerateRowsPerPage false.
		/// </summary>
		private static int GetPageSize(PatternInstanceElement gridNode, string attributesElementName, string layoutContentElementName, string pageSizeProperty)
		{
			PatternInstanceElement attributes = gridNode.SelectSingleElement(attributesElementName);
			if (attributes != null)
			{
				return attributes.Attributes.GetPropertyValue<int>(pageSizeProperty);
			}

			if (!string.IsNullOrEmpty(layoutContentElementName))
			{
				PatternInstanceElement layoutContent = gridNode.SelectSingleElement(layoutContentElementName);
				return layoutContent.Attributes.GetPropertyValue<int>(pageSizeProperty);
			}
			return 0;
		}

		/// <summary>
		/// Accepts value either as an EntityKey string, tried first, or as an object name key. In
		/// both cases it stores "BasedOn:QualifiedName" in the custom property propertyName.
		/// Returns false and leaves the node untouched when neither parse succeeds.
		/// </summary>
		public static bool ConvertAttributeReferenceToCustomProperty(KBModel model, XmlNode node, string value, string propertyName)
		{
			EntityKey entityKey;
			if (EntityKey.TryParse(value, out entityKey))
			{
				BasedOnReference reference = new BasedOnReference(entityKey);
				XmlHelpers.SetCustomXmlProperty(node, propertyName, string.Format("{0}:{1}", reference.BasedOn, KBObject.Get(model, reference.ObjKey).QualifiedName));
				return true;
			}

			KBObjectNameKey nameKey;
			if (KBObjectNameKey.TryParse(value, model, out nameKey))
			{
				KBObject kbObject = KBObject.Get(model, nameKey.Type, nameKey.QualifiedName);
				BasedOnReference reference = new BasedOnReference(kbObject.Key);
				XmlHelpers.SetCustomXmlProperty(node, propertyName, string.Format("{0}:{1}", reference.BasedOn, kbObject.QualifiedName));
				return true;
			}

			return false;
		}

		/// <summary>
		/// For every controlInfo element, first gives checkboxes the default checked and unchecked
		/// values "true" and "false" when these are missing. It then moves a fixed list of XML
		/// attributes into custom properties and finally packs the controlInfoValue children into
		/// Values.
		/// </summary>
		public static bool ConvertControlInfoProperties(XmlDocument document)
		{
			var hasChange = false;
			foreach (XmlNode node in document.SelectNodes("//controlInfo"))
			{
				// Must run before the moves below, because it reads the plain controlType
				// attribute and sets checkedValue and uncheckValue, which are moved afterwards.
				// The defaults themselves do not set hasChange.
				if (node.Attributes["controlType"]?.Value == "Check Box")
				{
					if (node.Attributes["checkedValue"] == null)
					{
						XmlHelpers.SetXmlProperty(node, "checkedValue", "true");
					}

					if (node.Attributes["uncheckValue"] == null)
					{
						XmlHelpers.SetXmlProperty(node, "uncheckValue", "false");
					}
				}

				// Each move call is on the left of ||, so every move runs for every node
				// regardless of earlier changes.
				hasChange = XmlHelpers.MoveXmlPropertyToCustom(node, "StepperStep", "NumericControlTypeStep") || hasChange;
				hasChange = XmlHelpers.MoveXmlPropertyToCustom(node, "StepperMaxValue", "NumericControlTypeMax") || hasChange;
				hasChange = XmlHelpers.MoveXmlPropertyToCustom(node, "StepperMinValue", "NumericControlTypeMin") || hasChange;
				hasChange = XmlHelpers.MoveXmlPropertyToCustom(node, "controlType", "ControlType") || hasChange;
				hasChange = XmlHelpers.MoveXmlPropertyToCustom(node, "suggest", "Suggest") || hasChange;
				hasChange = XmlHelpers.MoveXmlPropertyToCustom(node, "notifyContextChange", "NotifyContextChange") || hasChange;
				hasChange = XmlHelpers.MoveXmlPropertyToCustom(node, "inputType", "InputType") || hasChange;
				hasChange = XmlHelpers.MoveXmlPropertyToCustom(node, "filterOperator", "FilterOperator") || hasChange;
				hasChange = XmlHelpers.MoveXmlPropertyToCustom(node, "caseSensitive", "CaseSensitive") || hasChange;
				hasChange = XmlHelpers.MoveXmlPropertyToCustom(node, "suggestMaxItems", "SuggestMaxItems") || hasChange;
				hasChange = XmlHelpers.MoveXmlPropertyToCustom(node, "emptyItem", "EmptyItem") || hasChange;
				hasChange = XmlHelpers.MoveXmlPropertyToCustom(node, "emptyItemText", "EmptyItemText") || hasChange;
				hasChange = XmlHelpers.MoveXmlPropertyToCustom(node, "controlTitle", "ControlTitle") || hasChange;
				hasChange = XmlHelpers.MoveXmlPropertyToCustom(node, "checkedValue", "CheckedValue") || hasChange;
				hasChange = XmlHelpers.MoveXmlPropertyToCustom(node, "uncheckValue", "UncheckValue") || hasChange;
				hasChange = XmlHelpers.MoveXmlPropertyToCustom(node, "switchCheckedValue", "SwitchCheckedValue") || hasChange;
				hasChange = XmlHelpers.MoveXmlPropertyToCustom(node, "switchUncheckedValue", "SwitchUncheckedValue") || hasChange;
				hasChange = XmlHelpers.MoveXmlPropertyToCustom(node, "radioDirection", "RadioDirection") || hasChange;
				hasChange = ConvertControlInfoValues(node) || hasChange;
			}
			return hasChange;
		}

        /// <summary>
        /// Collects descendant controlInfoValue elements that have both name and value, formats
        /// each as "name:value", and joins them with commas into the Values custom property.
        /// Example: (A, 1) and (B, 2) give "A:1,B:2". Elements missing either attribute are
        /// skipped. If none qualify, nothing is written and false is returned.
        /// </summary>
        public static bool ConvertControlInfoValues(XmlNode controlInfo)
        {
            // ".//" searches all descendants, not just direct children.
            var valueNames = controlInfo.SelectNodes(".//controlInfoValue")
                .Cast<XmlNode>()
                .Select(value =>
                {
                    var name = value.Attributes["name"]?.Value;
                    var itemValue = value.Attributes["value"]?.Value;
                    return name != null && itemValue != null
                        ? name + ":" + itemValue
                        : null;

                })
                .Where(n => n != null)
                .ToArray();

            if (valueNames.Any())
            {
                XmlHelpers.SetCustomXmlProperty(controlInfo, "Values", string.Join(",", valueNames));
                return true;
            }

            return false;
        }
	}
}
