/*
 * Builds the "form:" design section of the generated web form: a chain of control declarations,
 * followed by layout markup. BuildDesign takes one of two paths. A single container is rendered
 * directly. With no containers, it appends in sequence the default content layout, style controls,
 * the selected layout object, grid markup, child web components and fixed markup and script
 * blocks. Several helpers load a LayoutObject's WebFormContent into an XmlDocument, find In
 * elements by their Container attribute, rewrite them and store InnerXml back, which mutates the
 * layout object they receive. Invalid or incomplete layouts are reported by throwing UserException
 * with a specific message.
 */
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers.Structure;
using System;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Xml.XPath;
using System.Xml;
using System.IO;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Common.Controls;
using System.Linq;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class WebFormNode
	{
		/// <summary>
		/// Control declarations are written before the layout markup, both inside the indented
		/// block opened after the "form:" header. The Deindent restores the indentation level for
		/// the sections that follow.
		/// </summary>
		private void AppendDesign(StringBuilder sb)
		{			
			sb.NewLine().Append("form:");
			InternalName.Serialize(sb, false);
			sb.NewLine().Indent();
			SerializeControlsDeclaration(sb, this);
			BuildDesign(sb, this);
			sb.Deindent(); 
		}

		#region Control Declaration
		/// <summary>
		/// FillControlMap runs first. The loop then follows only the first child at each level, so
		/// it walks one chain from this node down to a leaf instead of the whole tree. A node with
		/// Name "Btn" and a string Target "ctl1" yields "attribute:Btn=ctl1". If Name is present
		/// but Target is unset or not a string, the InternalName is appended after "=", for example
		/// "attribute:Btn=BtnInt". A node without a Name property yields "attribute:" plus its
		/// InternalName.
		/// </summary>
		private void SerializeControlsDeclaration(StringBuilder sb, BaseDesignerNode node)
		{
			FillControlMap(node);
			Artech.Common.Helpers.Structure.INode n = node;
			while (n.Children.Count != 0)
			{
				n = n.Children[0];
				sb.Append("attribute:");
				if (n.Properties.HasProperty(PropertyDesc_Enum.Name))
				{
					n.Name.Serialize(sb, false);
					sb.Append("=");
					if (n.IsPropertyValueSet(PropertyDesc_Enum.Target))
					{
						Object target = n.GetPropertyValue(PropertyDesc_Enum.Target);
						if (target is String)
						{
							sb.Append((String)target);
							sb.NewLine();
							// Skips the InternalName append, because the string target has already
							// completed this line.
							continue;
						}
					}
				}
				sb.Append(n.InternalName);
				sb.NewLine();
			}
		}
		#endregion

		#region Build Design
		/// <summary>
		/// More than one container is rejected. A single container is refused if it carries
		/// disallowed markup, and is otherwise rendered by the container overload of BuildDesign.
		/// Only the no-container branch builds from layout objects.
		/// </summary>
		private void BuildDesign(StringBuilder sb, WebFormNode webFormNode)
		{			
			// Looked up once here but used only in the no-container branch, both to build grid
			// design and to recognise the grid's "-R" companion child.
			GridNode gridNode = webFormNode.FindFirstChildNodeOfType<GridNode>();
			if (webFormNode.Containers.Count > 1)
			{
				throw new UserException(Messages.PELRETECBuiltinWebPanelsCantHaveMultipleContainers);
			}
			else if (webFormNode.Containers.Count == 1)
			{
				if (WebLayoutHelper.HasGeneXusMarkup(webFormNode.Containers[0]))
				{
					throw new UserException(Messages.PELRETECInvalidTokenFoundInDesign);
				}
				else
				{
					this.BuildDesign(sb, webFormNode.Containers[0]);
				}
			}
			else
			{				
				// The default content layout is looked up by name. If it is absent from the model,
				// this step is silently skipped. If the object exists but its cached layout cannot
				// be loaded, a UserException is thrown.
				Artech.Architecture.Common.Objects.KBObject contentLayoutRef = this.Model.Get(this.Model.FindByName(@"Content_Default", typeof(LanviRa.Resources.Icons), true));
				if (contentLayoutRef != null)
				{
					LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(contentLayoutRef.Key, contentLayoutRef.Model);
					if (layoutObject != null)
					{
						sb.Append(this.ReplaceByConfigLayoutContent(layoutObject.WebFormContent));
						sb.NewLine();
					}
					else
					{
						throw new UserException(Messages.PELRETECLayoutObjectNotFound.FormatWith(contentLayoutRef.Key.ToString()));
					}
				}				
				LocationNode styleFilesLocationNode = webFormNode.LayoutLocations[Location.StyleFile];
				if (styleFilesLocationNode != null)
				{
					// Only StyleControlNode children write markup; other children of the style
					// file location are ignored.
					foreach (BaseDesignerNode child in styleFilesLocationNode.Children)
					{
						StyleControlNode styleControlNode = child as StyleControlNode;
						if (styleControlNode != null)
						{
							styleControlNode.BuildDesign(sb);
						}
					}
				}


				LayoutReferenceRef layoutRef = webFormNode.GetPropertyValue(PropertyDesc_Enum.LayoutReference) as LayoutReferenceRef;

				// A layout must be selected. A null reference and KBObjectReference.Null are
				// treated alike.
				if (layoutRef == null || layoutRef.LayoutObjectRef == null || layoutRef.LayoutObjectRef == KBObjectReference.Null)
					throw new UserException(Messages.PELRETECSelectLayout);

				// Rejects a layout reference that points at this object itself, comparing the
				// entity key text with this node's InternalName.
				if (layoutRef.LayoutObjectRef.EntityKey.ToString() == this.InternalName)
					throw new UserException(Messages.PELRETECSelectLayoutObjectDifferentWPWC);

				LayoutObject mainLayoutObject = LayoutObjectCache.GetLayoutObject(layoutRef.LayoutObjectRef.EntityKey, layoutRef.LayoutObjectRef.Model);
				if (mainLayoutObject == null)
				{
					throw new UserException(Messages.PELRETECLayoutObjectNotFound.FormatWith(layoutRef.LayoutObjectRef.EntityKey));
				}
				sb.Append(this.ReplaceByConfigLayoutContent(mainLayoutObject.WebFormContent));
				sb.NewLine();
				// For an abstract layout, the main layout must contain a Placeholder element even
				// when there are no extensions to insert. The LayoutExtensions content comes from
				// the XML stored in the external-content property, and is appended only when that
				// In element exists.
				if (mainLayoutObject.IsAbstractLayout)
				{
					XmlDocument extLayoutXml = new XmlDocument();
					extLayoutXml.LoadXml(webFormNode.GetPropertyValue(ThemeClassDefinition.ExternalContentPropertyGUID) as string);
					XPathExpression expr = XPathExpression.Compile(@"/Content/In[@Container='LayoutExtensions']");
					XmlNode layoutExtensions = extLayoutXml.SelectSingleNode(expr.Expression);

					XmlDocument mainLayoutXml = new XmlDocument();
					mainLayoutXml.LoadXml(mainLayoutObject.WebFormContent);
					XmlNode placeHolderNode = mainLayoutXml.SelectSingleNode(@"//Placeholder");
					if (placeHolderNode == null)
					{
						throw new UserException(Messages.PELRETECLayoutObjectDoesNotContainAbstractForm);
					}
					if (layoutExtensions != null)
					{
						sb.Append(layoutExtensions.OuterXml);
						RemoveNode(placeHolderNode, layoutExtensions);
					}
				}

				// The single-grid design also checks that the main layout has a global grid or
				// content table, and throws otherwise.
				if (gridNode != null)
				{
					BuildGridDesign(sb, mainLayoutObject, gridNode);
				}
				#region SDT Grids
				foreach (BaseGridNode grid in webFormNode.AllChildNodesOfType<BaseGridNode>())
					grid.BuildDesign(sb);
				#endregion
				// Children whose InternalName ends with "-R" are built unless the child is the
				// main grid's own "-R" companion. Names starting with "StripPrefix-GridPrefixes"
				// produce nothing. Any other child is built only if it is a WebComponent. For
				// example, with gridNode "Grid1", the child "Grid1-R" is skipped and "Form-R" is
				// built.
				foreach (BaseDesignerNode child in webFormNode.Children)
				{
					if (!String.IsNullOrEmpty(child.InternalName) && (child.InternalName.EndsWith("-R")))
					{
						if ((gridNode == null) || (!(child.InternalName == gridNode.InternalName + @"-R")))
						{
							WebComponent webComponent = child as WebComponent;
							if (webComponent != null)
								 webComponent.BuildDesign(sb);
						}
					}
					else if (!String.IsNullOrEmpty(child.InternalName) && (child.InternalName.StartsWith(@"StripPrefix-GridPrefixes")))
					{
					}
					else
					{
						WebComponent webComponent = child as WebComponent;
						if (webComponent != null)
							webComponent.BuildDesign(sb);
					}
				}
				if (mainLayoutObject.IsAbstractLayout)
				{
					// The layout design child's inner XML is merged into the abstract layout's
					// placeholder; without such a child, nothing is added here.
					LayoutDesignNode layoutDesignNode = webFormNode.GetFirstChildNodeOfType<LayoutDesignNode>();
					if (layoutDesignNode != null)
						sb.Append(BuildAbstractLayoutDesign(mainLayoutObject.WebFormContent, layoutDesignNode.InnerXml));
				}
				GlobalHTMLNode globalHTMLNode = webFormNode.GetFirstChildNodeOfType<GlobalHTMLNode>();
				if (globalHTMLNode != null)
				{
					globalHTMLNode.BuildDesign(sb);
				}
				// The error-viewer markup is added only when ErrorHandling is set to the
				// K2BErrorViewer value. AddK2BError requires a matching layout container under the
				// same condition.
				if (webFormNode.GetPropertyValue(PropertyDesc_Enum.ErrorHandling) as String == ErrorHandlingType.K2BErrorViewer.ToString())
				{
					sb.Append(this.ReplaceByConfigLayoutContent(K2BPatternsHelper.K2BErrorHandlingMarkup(webFormNode)));
					sb.NewLine();
				}
				// Modal markup is added only for forms displayed as modal, and only when the theme
				// is not 3.0.
				if ((DisplayedAsModal) && (!Utils.IsTheme30))
				{
					sb.Append(this.ReplaceByConfigLayoutContent(K2BPatternsHelper.ModalMarkup));
					sb.NewLine();
				}
				// Either a security level other than None or a robot test other than none is
				// enough to add the shared security and captcha markup.
				if ((webFormNode.GetPropertyValue(PropertyDesc_Enum.SecurityLevel).ToString() != LanviRa.Resources.Messages.None)
					||
					(webFormNode.GetPropertyValue(PropertyDesc_Enum.WebCaptcha).ToString() != StaticPropertyValues.ValueRobotTest_None))
				{
					sb.Append(this.ReplaceByConfigLayoutContent(K2BPatternsHelper.K2BSecurityAndRobotTestMarkup));
					sb.NewLine();
				}

				// The error-message frame script is left out for forms that render as a
				// self-rendering SDT grid. The common error-message script below is appended in
				// every case.
				if(!webFormNode.IsSelfRenderingSDTGrid())
					sb.Append(@"<script language=""javascript"">" + Environment.NewLine + K2BPatternsHelper.K2BErrorMsgFrameScriptMarkup + Environment.NewLine + @"</script>" + Environment.NewLine);

				sb.Append(@"<script language=""javascript"">" + Environment.NewLine + K2BPatternsHelper.K2BCommonErrorMessageScriptMarkup(webFormNode) + Environment.NewLine + @"</script>" + Environment.NewLine);				
			}
		}
		#endregion

		/// <summary>
		/// Re-evaluated on every read: it searches all grid descendants for nested SDT grids.
		/// Callers that use Count() on it pay for a full walk each time.
		/// </summary>
		public IEnumerable<BaseGridNode> NestedSDTGrids
		{
			get
			{
				return AllChildNodesOfType<BaseGridNode>(grid => grid.IsNestedSDTGrid());
			}
		}

		/// <summary>
		/// The layout must be non-empty XML with a direct In child of Content whose Container is
		/// GlobalGrid or GlobalContent and whose Type is Table. An empty layout and a missing table
		/// raise the same error. The method then writes a helper script and each grid's markup.
		/// </summary>
		private void BuildGridDesign(StringBuilder sb, LayoutObject mainLayoutObject, GridNode gridNode)
		{
			XmlDocument layoutXML = new XmlDocument();
			#region Layout must contain a table where the grid will be placed
			if ((mainLayoutObject.WebFormContent == null) || (mainLayoutObject.WebFormContent.Length < 1))
				throw new UserException(Messages.PELRETECLayoutNotContainGlobalGridTable);
			else
				layoutXML.LoadXml(mainLayoutObject.WebFormContent);
			XPathExpression expr = XPathExpression.Compile("/Content/In[(@Container='GlobalGrid' or @Container='GlobalContent') and (@Type='Table')]");
			XmlNode gridNodeLayout = layoutXML.SelectSingleNode(expr.Expression);
			if (gridNodeLayout == null)
				throw new UserException(Messages.PELRETECLayoutNotContainGlobalGridTable);
			#endregion
			sb.NewLine();
			sb.Append("<script type=\"text/javascript\">");
			// The guard defines injectAdjacentElement only when HTMLElement exists and the method
			// is not yet defined on its prototype, so an existing definition is kept. The four
			// BaseGridNode calls emit the switch cases in order.
			sb.Append("if(window.HTMLElement && !HTMLElement.prototype[\"injectAdjacentElement\"]) {");
			sb.Append("HTMLElement.prototype.injectAdjacentElement = function(position, element) {");
			sb.Append("switch (position.toLowerCase()) {");
			BaseGridNode.generateBeforeBeginAdjacentElement(sb);
			BaseGridNode.generateAfterBeginAdjacentElement(sb);
			BaseGridNode.generateBeforeEndAdjacentElement(sb);
			BaseGridNode.generateAfterEndAdjacentElement(sb);
			sb.Append("}");
			sb.Append("};");
			sb.Append("};");
			sb.Append("</script>");
			foreach(BaseGridNode g in AllChildNodesOfType<BaseGridNode>())
			{
				// SDT grids write straight into sb. Other grids return their markup as a string,
				// which is appended followed by a new line.
				if((g is SDTGridNode) || (g is SDTGridNodeVertical))
				{
					g.BuildDesign(sb);
				}else
				sb.Append(g.BuildDesign()).NewLine();
			}
		}

		/// <summary>
		/// Serializes the StyleItemsExtension XML to text and removes every exact occurrence of
		/// that text from the layout design, so the removal only works when the design contains the
		/// same serialized form. The design is then checked for at most one Placeholder In element.
		/// Finally, it is placed inside the abstract layout's first Placeholder element and the
		/// whole document is returned as text.
		/// </summary>
		private string BuildAbstractLayoutDesign(string abstractLayout, string layoutDesign)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(K2BPatternsHelper.StyleItemsExtension);
			StringWriter swriter = new StringWriter();
			XmlTextWriter xwriter = new XmlTextWriter(swriter);
			xmlDocument.WriteTo(xwriter);
			swriter.Close();
			xwriter.Close();
			string styleItemExtension = swriter.ToString();
			string design = layoutDesign.Replace(styleItemExtension, string.Empty);


			// The Content wrapper gives the fragment a single root, because design may hold
			// several top-level elements and LoadXml needs exactly one.
			xmlDocument.LoadXml(@"<Content>" + design + @"</Content>");
			if (xmlDocument.SelectNodes(@"//In[@Container=""Placeholder""]").Count > 1)
			{
				UserException.ThrowMsg(Jalnora.SELDAZO.Common.Messages.PELRETECOneAbstractLayoutPlaceholderNeeded);
			}
			// LoadXml replaces the previous content, so the same XmlDocument is reused for the
			// abstract layout.
			xmlDocument.LoadXml(abstractLayout);
			XPathExpression expr = XPathExpression.Compile(@"//Placeholder");
			XmlNode ph = xmlDocument.SelectSingleNode(expr.Expression);
			if (ph == null)
			{
				throw new UserException(Messages.PELRETECLayoutObjectDoesNotContainAbstractForm);
			}
			// Assigning InnerXml parses design, so the stripped design must be a well-formed XML
			// fragment.
			ph.InnerXml = design;
			StringWriter sw = new StringWriter();
			XmlTextWriter xw = new XmlTextWriter(sw);
			xmlDocument.WriteTo(xw);
			sw.Close();
			xw.Close();
			return sw.ToString();
		}

		/// <summary>
		/// Detaches the second argument from its own parent. It then hands that element's OuterXml
		/// to ReplaceNode, which writes it as the inner XML of the first sibling sharing the first
		/// argument's element name.
		/// </summary>
		public static void RemoveNode(XmlNode node, XmlNode parentNode)        
		{
			parentNode.ParentNode.RemoveChild(parentNode);
			if (parentNode.InnerXml != null)
			{
				string nodeContent = parentNode.OuterXml;
				ReplaceNode(parentNode, node, nodeContent);
			}
		}

		#region Auxiliar Methods for Design
		/// <summary>
		/// Acts on the first attribute whose name matches. A null or empty value removes the
		/// attribute, any other value overwrites it, and the method returns at once. When no
		/// attribute matches, it throws the missing-title error.
		/// </summary>
		static void SetDefaultAttributeNode(XmlNode xmlNode, string attributeName, string attributeValue)
		{
			foreach (XmlNode attributeNode in xmlNode.Attributes)
			{
				if(attributeNode.Name == attributeName)
				{
					if(String.IsNullOrEmpty(attributeValue))
					{
						xmlNode.Attributes.Remove((XmlAttribute)attributeNode);
					}
					else
					{
						attributeNode.Value = attributeValue;
					}
					return;
				}
			}
			throw new UserException(Messages.PELRETECLayoutNotContainTitle);
		}

		/// <summary>
		/// A Title In element is required unless Animation is "SLIDE-RIGHT", in which case the
		/// method returns without changes. Each Reference targeting Title or webForm_Title gets
		/// Value set to the caption when panel titles are enabled in both settings. An empty
		/// caption falls back to InternalName, for example "CustomerWP". Otherwise the empty string
		/// removes the Value attribute.
		/// </summary>
		private void AddTitle(LayoutObject mainLayout)
		{
			
			XmlDocument mainLayoutDoc = new XmlDocument();
			mainLayoutDoc.LoadXml(mainLayout.WebFormContent);
			XmlNode xmlNode = mainLayoutDoc.SelectSingleNode("/Content/In[(@Container=\"Title\")]");
			WebFormNode webFormNode = this;
			if (xmlNode == null)
			{
				if (this.GetPropertyValue(PropertyDesc_Enum.Animation) as String != @"SLIDE-RIGHT")
					throw new UserException(Messages.PELRETECLayoutNotContainTitle);
				else
					return;
			}
			foreach (XmlNode node in xmlNode.SelectNodes("Reference[(@Target=\"Title\" or @Target=\"webForm_Title\")]"))
			{
				string value = string.Empty;
				if (DesignModeHelper.WebPanelTitle && K2BGeneralSettings.GeneratePanelTitles)
				{
					value = webFormNode.Caption;
					if (string.IsNullOrEmpty(value))
						value = webFormNode.InternalName;
				}
				SetDefaultAttributeNode(node, @"Value", value);
			}
		}

		/// <summary>
		/// Matches section-like nodes (Section, InnerLayout, TabSection, ScreenDiv) whose LayoutID
		/// equals the inner layout's InternalName joined with one of its variable names. For
		/// example, inner layout "Tabs" with variable "Main" matches LayoutID "TabsMain". A null
		/// inner layout or an empty Type returns false.
		/// </summary>
		private bool isInnerLayoutSection(XmlNode currNode, LayoutObject innerLayout)
		{
			if ((innerLayout == null) || String.IsNullOrEmpty(currNode.Attributes[@"Type"].Value))
				return false;
			if ((currNode.Attributes[@"Type"].Value == "Section") || (currNode.Attributes[@"Type"].Value == "InnerLayout") || (currNode.Attributes[@"Type"].Value == "TabSection") || (currNode.Attributes[@"Type"].Value == "ScreenDiv"))
			{
				for (int i = 0; i < innerLayout.Variables.Count; i++ )
				{
					if (currNode.Attributes[@"LayoutID"].Value == innerLayout.InternalName + innerLayout.Variables[i].Name)
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// For every direct child of Content that matches an inner layout section, the configured
		/// inner layout content is imported once per inner-layout variable. With two variables, the
		/// inner Content children are appended twice to that section. The updated document is
		/// written back to mainLayout after each pass.
		/// </summary>
		private void AddFolderLayout(LayoutObject mainLayout, LayoutObject innerLayout)
		{
			if (innerLayout == null)
				return;
			XmlDocument mainLayoutDoc = new XmlDocument();
			mainLayoutDoc.LoadXml(mainLayout.WebFormContent);

			XmlNode xmlNode = mainLayoutDoc.SelectSingleNode(@"/Content");
			foreach (XmlNode currNode in xmlNode.ChildNodes)
			{
				if (isInnerLayoutSection(currNode, innerLayout))
				{
					for (int i = 0; i < innerLayout.Variables.Count; i++)
					{
						string Value = ReplaceByConfigLayoutContent(innerLayout.WebFormContent);
						
						XmlDocument innerLayoutDoc = new XmlDocument();
						innerLayoutDoc.LoadXml(Value);
						XmlNode innerNode = innerLayoutDoc.SelectSingleNode(@"/Content");

						if (innerNode.ChildNodes.Count > 0)
							foreach (XmlNode newNode in innerNode.ChildNodes)
								currNode.AppendChild(mainLayoutDoc.ImportNode(newNode, true));

						ReplaceNode(mainLayoutDoc, currNode, currNode.InnerXml);

						mainLayout.WebFormContent = mainLayoutDoc.InnerXml;
					}
				}
			}
		}

		/// <summary>
		/// Looks among node's siblings for the first element with the same name as node, possibly
		/// node itself, and replaces its inner XML with newContents. The first parameter is not
		/// read. If no sibling matches, a UserException is thrown.
		/// </summary>
		static void ReplaceNode(XmlNode mainNodeDoc, XmlNode node, String newContents)
		{
			foreach (XmlNode childNode in node.ParentNode.ChildNodes)
			{
				if (childNode.Name == node.Name)
				{
					childNode.InnerXml = newContents;
					return;
				}
			}
			throw new UserException(Messages.PELRETECLayoutNotContainK2BErrorViewer);
		}
		#endregion
		#region Called by <keywords> %PanelTitle.Title
		/// <summary>
		/// If there is no PanelTitle container, WorkWithPlusEnabled is on, and the first
		/// WebPanelNode's name ends with "Detail_WP" (for example "CustomerDetail_WP"), the Title
		/// container is processed instead. For the chosen node, "%PanelTitle" in reference values
		/// is replaced by the node's value. The node's value, stripped of its wrapper tags, is
		/// passed through GetLayoutFromConfig and the document is written back.
		/// </summary>
		private void AddPanelTitle(LayoutObject mainLayout)
		{
			XmlDocument mainLayoutDoc = new XmlDocument();
			mainLayoutDoc.LoadXml(mainLayout.WebFormContent);
			XmlNode node = mainLayoutDoc.SelectSingleNode("/Content/In[(@Container=\"PanelTitle\")]");
			
			if (node == null && (bool)GetPropertyValue(PropertyDesc_Enum.WorkWithPlusEnabled))
			{				
				WebPanelNode webPanelNode = (WebPanelNode)FindFirstChildNodeOfType<WebPanelNode>();
				if (webPanelNode != null && !String.IsNullOrEmpty(webPanelNode.InternalName))
				{
					string suffix = @"Detail_WP";
					if (webPanelNode.InternalName.EndsWith(suffix))
					{
						node = mainLayoutDoc.SelectSingleNode("/Content/In[(@Container=\"Title\")]");
						if (node != null)
						{
							foreach (XmlNode refNode in node.SelectNodes("Reference[(@Target=\"Title\" or @Target=\"webForm_Title\")]"))
							{
								String refValue = (String)refNode.Value;
								refNode.Value = refValue;
							}
							node.Value = GetLayoutFromConfig(TrimSubstring(TrimSubstring(node.Value, @"<In Container=""Title"">"), @"</In>"));
							mainLayout.WebFormContent = mainLayoutDoc.InnerXml;
						}
					}
				}
			}
			if (node == null)
				return;
			foreach (XmlNode refNode in node.SelectNodes("Reference[(@Target=\"Title\" or @Target=\"webForm_Title\")]"))
			{
				string refValue = refNode.Value;

				refValue = (string)refValue.Replace(@"%PanelTitle", node.Value);
				refNode.Value = refValue;
			}
			node.Value = GetLayoutFromConfig(TrimSubstring(TrimSubstring(node.Value, @"<In Container=""PanelTitle"">"), @"</In>"));
			mainLayout.WebFormContent = mainLayoutDoc.InnerXml;
		}
		#endregion
		#region Called by <keywords> %K2BError
		private string K2BErrorMarkup
		{
			get
			{
				// Returns the shared error viewer markup unchanged.
				return K2BPatternsHelper.K2BErrorViewerMarkup;
			}
		}
		#endregion
		#region Generate New Layout with K2BErrorViewer
		/// <summary>
		/// The K2BError container is required under the same conditions that make BuildDesign add
		/// error-viewer or security markup. When present, its content is unwrapped and resolved
		/// through GetLayoutFromConfig. The document is written back to mainLayout even when
		/// nothing changed.
		/// </summary>
		private void AddK2BError(LayoutObject mainLayout)
		{
			XmlDocument mainLayoutDoc = new XmlDocument();
			mainLayoutDoc.LoadXml(mainLayout.WebFormContent);
			XmlNode node = mainLayoutDoc.SelectSingleNode(@"/Content/In[(@Container=""K2BError"")]");
			WebFormNode webFormNode = this;
			if ((node == null) &&
				((webFormNode.GetPropertyValue(PropertyDesc_Enum.ErrorHandling) as String == ErrorHandlingType.K2BErrorViewer.ToString()) ||
				((webFormNode.GetPropertyValue(PropertyDesc_Enum.SecurityLevel).ToString() != LanviRa.Resources.Messages.None)
					||
				(webFormNode.GetPropertyValue(PropertyDesc_Enum.WebCaptcha).ToString() != StaticPropertyValues.ValueRobotTest_None))))
				throw new UserException(Messages.PELRETECLayoutNotContainK2BErrorViewer);
			if (node != null)
				node.Value = GetLayoutFromConfig(TrimSubstring(TrimSubstring(node.Value, @"<In Container=""K2BError"">"), @"</In>"));
			mainLayout.WebFormContent = mainLayoutDoc.InnerXml;
		}
		#endregion

		#region Called by <keywords> %K2BGlobalContentTable
		/// <summary>
		/// A GlobalContentTable container is required when PromptUseTitle is on or a first-level
		/// container table class is configured. When present, the container is unwrapped and
		/// resolved like the other layout keywords.
		/// </summary>
		private void AddGlobalTableForContentInLayout(LayoutObject mainLayout)
		{
			XmlDocument mainLayoutDoc = new XmlDocument();
			mainLayoutDoc.LoadXml(mainLayout.WebFormContent);
			XmlNode node = mainLayoutDoc.SelectSingleNode(@"/Content/In[(@Container=""GlobalContentTable"")]");
			if ((node == null) && ((PromptUseTitle) || (FirstLevelContainerTableTheme3.Length > 0)))
			{
				throw new UserException(Messages.PELRETECLayoutNotContainGlobalContentTable);
			}
			if (node != null)
			{
				node.Value = GetLayoutFromConfig(
					TrimSubstring(TrimSubstring(node.Value, @"<In Container=""GlobalContentTable"">"), @"</In>"));
			}
			mainLayout.WebFormContent = mainLayoutDoc.InnerXml;
		}
		#endregion

		/// <summary>
		/// Each step reloads mainLayout.WebFormContent, so later steps see the XML written back by
		/// earlier ones. The K2BError step runs last in every case. The header of output parameters
		/// is added once per HeaderOutParameters group found, but only when PromptUseTitle is on.
		/// </summary>
		private void ChangeLayoutLeafs(LayoutObject mainLayout)
		{
			this.AddTitle(mainLayout);
			this.AddPanelTitle(mainLayout);
			if (PromptUseTitle)
			{
				this.AddGlobalTableForContentInLayout(mainLayout);
				
				ForEachNodeOfType<ChildNodesGroupNode>(childNodesGroupNode =>
					{
						if(childNodesGroupNode.GetGeneratorType() == StandardNodesGenerator.TableType.HeaderOutParameters)
							this.AddHeaderOfOutputParameters(mainLayout);
						return true;
					});
			}			
			this.AddK2BError(mainLayout);
		}
		
		/// <summary>
		/// Appends end code to a StringBuilder.
		/// </summary>
		/// <param name="sb">The StringBuilder instance.</param>
		private void AppendEndCode(StringBuilder sb)
		{
			sb.Append("//-//");
			sb.NewLine();
			sb.Append("//");
			sb.NewLine();
			sb.Append("include:WebUtils[]");
			sb.NewLine();
			// When the node has unsaved changes, KBObject.Design(false) is called after the
			// trailing lines have been written.
			if (this.IsDirty)
				this.KBObject.Design(false);
		}
	
		#region Location Code Child

		/// <summary>
		/// Serializes Code and Design links.
		/// </summary>
		/// <param name="sb">StringBuilder for inserting serialized links.</param>
		private void AppendLocationCode(StringBuilder sb)
		{
			// Each link is emitted at most once, based on the first child of its type. The
			// CodeBehind link is also written when a rule node exists without a CodeBehindNode.
			// The design layout location serializes its own text instead of a fixed source token.
			HeaderCodeNode header = this.FindFirstChildNodeOfType<HeaderCodeNode>();
			if (header != null)
			{
				sb.Append("source:HeaderCode");
				sb.NewLine();
			}
			CleanupCodeNode cleanUp = this.FindFirstChildNodeOfType<CleanupCodeNode>();
			if (cleanUp != null)
			{
				sb.Append("source:CleanupCode");
				sb.NewLine();
			}
			HeadCodeNode headCode = this.FindFirstChildNodeOfType<HeadCodeNode>();
			if (headCode != null)
			{
				sb.Append("source:HeadCode");
				sb.NewLine();
			}
			CodeBehindNode codeBehind = this.FindFirstChildNodeOfType<CodeBehindNode>();
			if (this.HasRuleNode || codeBehind != null)
			{
				sb.Append("source:CodeBehind");
				sb.NewLine();
			}
			StartupCodeNode startup = this.FindFirstChildNodeOfType<StartupCodeNode>();
			if (startup != null)
			{
				sb.Append("source:StartupCode");
				sb.NewLine();
			}
			DesignLayoutLocationNode designLayout = this.FindFirstChildNodeOfType<DesignLayoutLocationNode>();
			if (designLayout != null)
			{
				sb.Append(designLayout.Serialize());
				sb.NewLine();
			}
			WebCodeNode webCode = this.FindFirstChildNodeOfType<WebCodeNode>();
			if (webCode != null)
			{
				sb.Append("source:WebCode");
				sb.NewLine();
			}
		}
		#endregion
	}
}
