/*
 * Defines a designer node that describes a reusable dynamic layout and turns that layout into
 * parts of a generated web panel. At design time it builds an abstract web form from the object's
 * WebFormPart: a user region table, an unused-items section, and any HTML Forms the user region
 * links to. For grid layouts it also contributes a Boolean selection variable and placeholder
 * methods. At generation time it parses a fresh copy of the web form and builds name maps
 * (control, variable, variable-as-control, auxiliary variable) from an ILayoutContent. It applies
 * those maps and the content's transformations to the abstract XML and the linked HTML Forms, then
 * hands each HTML Form to an IHTMLFormProcessor. Event source is rewritten through the same maps
 * with regular expressions.
 */
using GxClasses = Artech.Genexus.Common;
using GxObject = Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using GxParts = Artech.Genexus.Common.Parts;
using UDMFramework = Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.CodeGeneration;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.UI;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.GenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.Linq;
using System.Text;
using Artech.Common.Framework.Selector;
using System.Text.RegularExpressions;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.CodeGenerationHelpers;
using System.Xml;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.LayoutHelper;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Formats;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    // The string ids declared here ("MainTable", "UnusedItemsSection", "Grid", "GridTable",
    // "UserRegion", "Selected" and the method ids) are the same ids this class passes to
    // GetControlNameFromId, GetVariableNameFromId and the GetMethod switch. The {InternalName}
    // placeholders make the main table, the Selected variable and the subroutine names distinct
    // for each layout node.
    [NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false,
		CaptionProperties = "Title")]
    [ControlDef("MainTable", ControlType_Enum.ControlTable, ControlVisibilityType_Enum.Private, "MainTable_{InternalName}", false)]
    [ControlDef("UnusedItemsSection", ControlType_Enum.ControlTable, ControlVisibilityType_Enum.ProtectedProperty, "UnusedItemsSection", true)]
    [ControlDef("Grid", ControlType_Enum.ControlTable, ControlVisibilityType_Enum.ProtectedProperty, "Grid", true)]
    [ControlDef("GridTable", ControlType_Enum.ControlTable, ControlVisibilityType_Enum.ProtectedProperty, "GridTable", true)]
    [ControlDef("UserRegion", ControlType_Enum.ControlTable, ControlVisibilityType_Enum.ProtectedProperty, "UserRegion", true)]
    [VariableDef("Selected", VariableVisibilityType_Enum.Private, "Selected_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicMethod, "Refresh", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicMethod, "Start", true)]
    [MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicMethod, "Load", true)]
    [MethodDef("RefreshGridPanelActions", MethodType_Enum.MainSubroutine, MethodVisibilityType_Enum.ProtectedMethod, "'RefreshGridActions({InternalName})'", true)]
    [MethodDef("LoadGridState", MethodType_Enum.MainSubroutine, MethodVisibilityType_Enum.ProtectedMethod, "'LoadGridState({InternalName})'", true)]
    [MethodDef("DisplayPersistentActions", MethodType_Enum.MainSubroutine, MethodVisibilityType_Enum.ProtectedMethod, "'DisplayPersistentActions({InternalName})'", true)]
    [MethodDef("DisplaySingleActions", MethodType_Enum.MainSubroutine, MethodVisibilityType_Enum.ProtectedMethod, "'DisplaySingleActions({InternalName})'", true)]
    [MethodDef("SaveGridState", MethodType_Enum.MainSubroutine, MethodVisibilityType_Enum.ProtectedMethod, "'SaveGridState({InternalName})'", true)]
    [MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.MainSubroutine, MethodVisibilityType_Enum.ProtectedMethod, "'ProcessSelection({InternalName})'", true)]
    [MethodDef("HideSingleActions", MethodType_Enum.MainSubroutine, MethodVisibilityType_Enum.ProtectedMethod, "'HideSingleActions({InternalName})'", true)]
    [MethodDef("HideMultipleActions", MethodType_Enum.MainSubroutine, MethodVisibilityType_Enum.ProtectedMethod, "'HideMultipleActions({InternalName})'", true)]
    [MethodDef("UpdatePagingControls", MethodType_Enum.MainSubroutine, MethodVisibilityType_Enum.ProtectedMethod, "'UpdatePagingControls({InternalName})'", true)]
    [MethodDef("SubGridSearch", MethodType_Enum.MainSubroutine, MethodVisibilityType_Enum.ProtectedMethod, "'U_Search({InternalName})'", true)]
    [MethodDef("UserPagingFirst", MethodType_Enum.MainSubroutine, MethodVisibilityType_Enum.ProtectedMethod, "'U_PagingFirst({InternalName})'", true)]
    [MethodDef("UserPagingNext", MethodType_Enum.MainSubroutine, MethodVisibilityType_Enum.ProtectedMethod, "'U_PagingNext({InternalName})'", true)]
    [MethodDef("UserPagingPrevious", MethodType_Enum.MainSubroutine, MethodVisibilityType_Enum.ProtectedMethod, "'U_PagingPrevious({InternalName})'", true)]
    [MethodDef("UserPagingLast", MethodType_Enum.MainSubroutine, MethodVisibilityType_Enum.ProtectedMethod, "'U_PagingLast({InternalName})'", true)]

    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
    {

        // Shows the Title property when it holds a non-empty string; a null or empty Title falls
        // back to the base caption.
        public override string InternalCaption
        {
			get
			{
				return (string.IsNullOrEmpty((string)this.Title) ? base.InternalCaption : (string)this.Title);
			}
		}

        // Stored in the node's property bag under "WebFormGenerator". The effective default comes
        // from GetDefaultValue, and IsVisibleProperty hides the property from the designer.
        [DefaultValue(WebFormGenerators_Enum.Standard)]
        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[System.ComponentModel.Category("Web Form Generation")]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get { return this.GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
			set { this.SetPropertyValue("WebFormGenerator", value); }
		}

		// The base class gets the first chance to supply a default. This override adds only
		// "WebFormGenerator"; any other property that the base does not resolve ends in an
		// exception naming the property and this node's path.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
			{
				return true;
			}
			if (propertyName == "WebFormGenerator")
			{
				// A responsive model yields Standard and a non-responsive model yields
				// StandardBootstrap, so the default follows the knowledge base model rather than
				// the DefaultValue attribute.
				value = LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model) ? WebFormGenerators_Enum.Standard : WebFormGenerators_Enum.StandardBootstrap;
				return true;
			}
			// Reached only for property names that neither the base nor this method handles.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

        #region INodeIsVisibleProperty Members

        // Hides only "WebFormGenerator"; every other property name, including unknown ones, is
        // reported as visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {

            if (propertyName == "WebFormGenerator") {
                return false;
            }

            return true;
        }

		#endregion

		// The && short-circuits, so when components are missing the folder location check does not
		// run. ValidateObjectLocation returns true in every case, so the overall result is decided
		// by the component check alone, and the location check can only add an error message.
		protected override bool InternalValidateData(OutputMessages output)
        {
            return true && ValidateComponentsPresence(output) && ValidateObjectLocation(output);
        }

        // Walks up the parent chain from the layout's KB object, looking for the "DesignerLayouts"
        // folder. If the model has no such folder, no check is made.
        private bool ValidateObjectLocation(OutputMessages output)
        {
            KBObject obj = this.FormDesignerPart.KBObject;
            Folder folder = Folder.Get(this.FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));

            if (folder != null)
            {
                // The loop stops either on the folder itself or at null. Null means no ancestor of
                // the object is the folder.
                while (obj != null && obj.Key != folder.Key)
                {
                    obj = obj.Parent;
                }

                if (obj == null)
                {
                    output.Add(new OutputError(string.Format(Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                }
            }

            return true;
        }

        // Fails when there is no UI elements child or when it has no children. The message is
        // logged at Warning level, yet the method still returns false, and that false fails
        // validation.
        private bool ValidateComponentsPresence(OutputMessages output)
        {
            LayoutDefinitionUIElementsNode uiElements = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            if (uiElements == null || uiElements.Children.Count == 0)
            {
                output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        #region IAbstractWebFormGeneratorMembers

        // Produces a GxMultiForm document whose single layout Form (id 1) has a main table with
        // two rows: the user region first, then the unused-items section. HTML Forms linked from
        // the user region are appended after that Form. AppendDynamicLayoutContent must run first,
        // because its out node is the parsed user region that the later two calls read.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");

            sb.Append(WebLayoutHelper.BeginLayout());

            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            XmlNode dynLayoutWebFormRoot;
            // dynLayoutWebFormRoot is null when the part has no user region table; a default user
            // region has then been written instead.
            AppendDynamicLayoutContent(sb, webFormPart, out dynLayoutWebFormRoot);

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            // The parsed user region decides which controls count as already placed and which are
            // emitted here as unused.
            AppendUnusedControlsContent(sb, webFormPart, dynLayoutWebFormRoot);

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndLayout());

            sb.Append("</detail></Form>");

            // These Form elements are siblings of the layout Form inside GxMultiForm, not part of
            // its detail.
            AppendLayoutsUsedInUserRegion(sb, dynLayoutWebFormRoot);
            
            sb.Append("</GxMultiForm>");

            return sb.ToString();
        }

        // For each html element under the user region, copies the whole Form whose id equals its
        // formId, taken from the same parsed document. The formId is inserted into the XPath
        // without quotes, so the comparison is numeric. Two html elements with the same formId
        // make the Form appear twice.
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node == null)
            {
                return;
            }
            foreach (XmlNode n in node.SelectNodes(".//html"))
            {
                sb.Append(node.OwnerDocument.SelectSingleNode($"//Form[@id={n.Attributes["formId"].Value}]").OuterXml);
            }
        }

        // Emits a one-row table for the unused-items section. In grid layouts the Selected
        // variable must appear somewhere on the form. If it is found neither as a data element in
        // the user region nor as a gxAttribute in any linked HTML Form, it is added here without a
        // label. Each UI element child then appends its own controls that the user region does not
        // use.
        private void AppendUnusedControlsContent(StringBuilder sb, Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, XmlNode contentContainer)
		{
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());

            List<System.Xml.XmlNode> htmlForms = this.GetHtmlForms(contentContainer);

            // With no user region (contentContainer null), htmlForms is empty and a grid layout
            // always gets the Selected cell.
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid && (contentContainer == null || (contentContainer.SelectSingleNode(this.SelectedVariableXpathSearchExpression) == null && !htmlForms.Any(hf => hf.SelectSingleNode(this.SelectedVariableHTMLXpathSearchExpression) != null))))
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> attrProperties = new Dictionary<string, object>();
                attrProperties["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, null, attrProperties));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            // Only children implementing IDynamicLayoutDefinitionNode contribute. They receive
            // both the abstract container and the HTML Forms so they can check placement in
            // either.
            foreach (var node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
            {
                ((IDynamicLayoutDefinitionNode)node).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Resolves each html element's formId to its Form element in the owner document. The
        // result is in document order and is empty when there is no container.
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            List<XmlNode> htmlForms = new List<XmlNode>();
            if (contentContainer != null)
            {
                foreach (XmlNode n in contentContainer.SelectNodes(".//html"))
                {
                    htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode($"//Form[@id=\"{n.Attributes["formId"].Value}\"]"));
                }
            }
            return htmlForms;
        }

        // For example, if the Selected variable name is "Selected_Main", this yields
        // .//data[@attribute="&Selected_Main"]. The abstract form stores variables with a leading
        // ampersand.
        public string SelectedVariableXpathSearchExpression
        {
            get
            {
                return $".//data[@attribute=\"&{GetVariableNameFromId("Selected")}\"]";
            }
        }

        // HTML Forms reference the same variable through the AttID attribute of gxAttribute, again
        // with the leading ampersand.
        public string SelectedVariableHTMLXpathSearchExpression
        {
            get
            {
                return $".//gxAttribute[@AttID=\"&{GetVariableNameFromId("Selected")}\"]";
            }
        }

        // The user region is found by control name, not by position. Every read of an existing
        // layout goes through this expression.
        public string UserRegionXpathSearchExpression
        {
            get
            {
                return $".//table[@controlName=\"{GetControlNameFromId("UserRegion")}\"]";
            }
        }

        public string GridXpathSearchExpression
        {
            get
            {
                return $".//grid[@controlName=\"{GetControlNameFromId("Grid")}\"]";
            }
        }
        // Parses the given part's EditableContent into a new XmlDocument. If that content has a
        // user region, the region is copied verbatim; a grid layout whose region lacks the grid
        // throws. If there is no region, a default empty one is written; for grid layouts it holds
        // a grid wrapping an empty GridTable.
        private void AppendDynamicLayoutContent(StringBuilder sb, Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(webFormPart.EditableContent);
            // The expression is relative, but it is evaluated from the document node, so it
            // searches the whole form.
            node = doc.SelectSingleNode(this.UserRegionXpathSearchExpression);

            if (node != null)
            {
                if (this.LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(this.GridXpathSearchExpression).Count == 0)
                {
                    // The message names the grid control name that was expected, so the user can
                    // see which control is missing.
                    throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
                }
                sb.Append(node.OuterXml);
            }
            else
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
                {
                    sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), null));
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("GridTable"), null));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.EndTable());
                    sb.Append(WebLayoutHelper.EndGrid());
                }

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
            }
        }

        #endregion

        #region IWebFormGeneratorMembers
        // Returns an empty string. The layout content for this node comes from GetAbstractWebForm.
        public string GetWebForm(WebFormPart webFormPart){
            return string.Empty;
        }

        // An iterator, so nothing runs until the result is enumerated. Only grid layouts declare a
        // variable: one Boolean bound to the "Selected" id. Other layout types yield an empty
        // sequence.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart) {
			if(this.LayoutType == DynamicLayoutTypeEnum.Grid){
				GxClasses.Variable var = new GxClasses.Variable(varPart);
				var.Type = eDBType.BOOLEAN;
				yield return new FormVariable(var, "Selected");
			}
		}
        #endregion

        #region IMethodsGeneratorMembers
        // Supplies the initial source for each declared method. The grid helper subroutines get a
        // one-line stub comment in grid layouts and null otherwise. Refresh and Start always get
        // an explanatory comment, Load gets one only in grid layouts, and unlisted ids go to the
        // base implementation.
        public override string GetMethod(MethodDefAttribute method)
        {
			switch (method.InternalId)
			{
                case "HideSingleActions":
                case "HideMultipleActions":
                case "LoadGridState":
                case "DisplayPersistentActions":
                case "DisplaySingleActions":
                case "SaveGridState":
                case "SaveGridSettings":
                case "UMultirowItemSelected":
                case "MultirowItemSelectedSubroutine":
                case "SubGridSearch":
                case "DisplayMultipleActions":
                case "UpdatePagingControls":
                case "UserPagingNext":
                case "UserPagingLast":
                case "UserPagingFirst":
                case "UserPagingPrevious":
                case "RefreshGridPanelActions":
                    if(this.LayoutType == DynamicLayoutTypeEnum.Grid)
                    {
                        return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                    }
                    else
                    {
                        return null;
                    }
                case "Refresh":
                case "Start":
                    // MethodType is formatted by name, so for an Event the text reads "Code in
                    // this Event will be included ...".
                    return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                case "Load":
					if(this.LayoutType == DynamicLayoutTypeEnum.Grid)
					{
						return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
					}
					else
					{
						return null;
					}
                default:
                    return base.GetMethod(method);
            }
        }
        #endregion

	    // Parses the object's Events part on every call and looks up the generated event whose
	    // definition has this InternalId. It returns that event's source, or null when no
	    // generated event matches.
	    public string GetStandardEventNameSourceFromId(string eventId)
	    {
			var parsedEventLines = CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source);
			Dictionary<MethodDefAttribute, MethodCode> generatedEvents = GetEventsPartGeneratedEvents(parsedEventLines);
			MethodDefAttribute keyAttribute = generatedEvents.Keys.FirstOrDefault(def => def.InternalId == eventId);
			if(keyAttribute != null)
			{
				return generatedEvents[keyAttribute].Source;
			}

			return null;
		}

		// Returns null for every method, so no parameters are generated here.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

        // Returns false for every method, so user-entered parameters are not kept.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Lists the InternalName of each direct child of the UI elements node, in child order;
        // these names are the slots content can fill.
        public override List<string> GetCustomizableContentFields()
        {
            List<string> fields = new List<string>();
            foreach (BaseDesignerNode n in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                fields.Add(n.InternalName);
            }
            return fields;
        }

        // Returns the first event node whose MethodName matches, or null. Unlike
        // GetLayoutDefinitionEventNodes, it expects the events child to exist.
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => (n is LayoutDefinitionEventNode) && ((LayoutDefinitionEventNode)n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        // The null-conditional and ?? make a node without an events child yield an empty sequence
        // instead of throwing.
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            return (GetChildByType<LayoutDefinitionEventsNode>()?.Children.OfType<LayoutDefinitionEventNode>()) ?? Enumerable.Empty<LayoutDefinitionEventNode>();
        }

        // Starts from a fresh parse of the object's web form, so the stored part is not changed.
        // The transformations edit that copy in place, and its user region is returned as XML.
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            XmlNode node = this.GetDynamicLayoutWebFormRoot();
            this.ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
            return node.OuterXml;
        }

        // The HTML Form map is keyed by the original formIds and is captured before any edit. The
        // controlNameMap lookup for the grid requires content.ImplementsGrid() to be true, since
        // only then is that key added. UpdateHtmlForms must follow every edit to the HTML Forms,
        // because it registers their current InnerXml with the processor. AddInvisibleAttributes
        // runs last and appends to the grid table of the transformed copy.
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            var htmlFormNodes = this.GetHTMLFormNodes(node);
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariables = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlMap, auxiliarVariables);
            // The unique setting is passed only when the content asks for it; otherwise null
            // reaches the grid step, which then skips the Unique property.
            this.ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, content.GetPagingMode(), content.GetScrollBar(), shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap, content.GetDataSelector(), content.GetDataSelectorParameters(), content.ShouldSetUniqueInGridControl() ? content.GetUnique() : null);
            this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariables);
            this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            this.RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
            this.AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            this.UpdateHtmlForms(node, htmlFormNodes, processor);
            this.AddInvisibleAttributes(node, content);
        }

        // Removes attribute groups and actions that no content node fills. A slot is missing when
        // its InternalName matches no content node's LayoutSlotName. For example, with content
        // only for "Attributes1", an action node "Actions1" has its elements removed from the
        // abstract form and every HTML Form.
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {

            List<XmlNode> nodesToRemove = new List<XmlNode>();

            foreach (LayoutDefinitionAttributesNode atts in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode n in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
                {
                    nodesToRemove.Add(n);
                }

                foreach (XmlNode n in htmlFormNodes.Values)
                {
                    foreach (XmlNode n2 in n.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
                    {
                        nodesToRemove.Add(n2);
                    }
                }
            }

            foreach (LayoutDefinitionActionNode atts in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode n in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
                {
                    nodesToRemove.Add(n);
                }

                foreach (XmlNode n in htmlFormNodes.Values)
                {
                    foreach (XmlNode n2 in n.SelectNodes(atts.GetHTMLFormSearchExpression()))
                    {
                        nodesToRemove.Add(n2);
                    }
                }
            }

            // Nodes are collected first and removed afterwards, so nothing is removed while a
            // SelectNodes result is still being enumerated.
            foreach (var n in nodesToRemove)
            {
                n.ParentNode.RemoveChild(n);
            }
        }

        // Passes the variable slots placed in the layout to the content, which returns attributes
        // and variables that must exist but stay hidden. If either list is non-empty and the copy
        // has a grid table, a new row holding one section is appended, with one section item per
        // attribute and then per variable. Without a grid table nothing is added.
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            IEnumerable<string> slots = GetVariableSlotsInWebForm();
            IEnumerable<string> invisibleAttributes = content.GetInvisibleAttributes(slots);
            IEnumerable<string> invisibleVariables = content.GetInvisibleVariables(slots);

            StringBuilder sb;
            if (!Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleAttributes) || !Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariables))
            {
                XmlNode gridNode = node.SelectSingleNode(".//grid/table");
                if (gridNode != null)
                {
                    sb = new StringBuilder();
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
                    foreach (string attribute in invisibleAttributes)
                    {
                        sb.Append(WebLayoutHelper.BeginSectionItem());
                        sb.Append(WebLayoutHelper.Attribute(attribute));
                        sb.Append(WebLayoutHelper.EndSectionItem());
                    }
                    foreach (string variable in invisibleVariables)
                    {
                        sb.Append(WebLayoutHelper.BeginSectionItem());
                        sb.Append(WebLayoutHelper.Variable(variable));
                        sb.Append(WebLayoutHelper.EndSectionItem());
                    }
                    sb.Append(WebLayoutHelper.EndSection());
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());
                    XmlDocument doc = new XmlDocument();
                    // The row is built as text, parsed on its own, and then imported. ImportNode
                    // is needed because a node from another XmlDocument cannot be appended
                    // directly.
                    doc.LoadXml(sb.ToString());
                    gridNode.AppendChild(gridNode.OwnerDocument.ImportNode(doc.DocumentElement, true));
                }
            }
        }

        // Re-parses the stored web form, so placement is judged on the untransformed layout names.
        // It yields the InternalName of each variable child found in the user region or in any
        // linked HTML Form. Evaluation is lazy and happens on enumeration.
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            XmlNode webForm = GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(webForm);
            foreach (var node in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (webForm.SelectSingleNode(node.VariableXpathSearchExpression) != null || htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(node.VariableHTMLXpathSearchExpression) != null))
                {
                    yield return node.InternalName;
                }
            }
        }

        // Each content node transforms the abstract form first, then each HTML Form in turn. All
        // of them receive the same UI elements node so they can look up their slot definitions.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            var layoutDef = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (var contentNode in contentNodes)
            {
                contentNode.ApplyTransformation(node, layoutDef);
            }

            foreach (XmlNode htmlForm in htmlFormNodes.Values)
            {
                foreach (var contentNode in contentNodes)
                {
                    contentNode.ApplyTransformationToHtmlForm(htmlForm, layoutDef);
                }
            }
        }

        // Configures the grid of the copy. It renames the grid, optionally binds a collection,
        // rebuilds the PATTERN_ELEMENT_CUSTOM_PROPERTIES document with ordering, conditions,
        // paging, column counts and uniqueness, then writes rows and the data selector. The
        // Selected variable is handled last. A copy without a grid throws.
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, string pagingMode, string scrollBar, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap, DataSelector dataSelector, string[] dataSelectorParameters, UniqueType unique)
        {
            XmlNode gridNode = node.SelectSingleNode(this.GridXpathSearchExpression);
            if (gridNode == null)
            {
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, this.GetControlNameFromId("Grid")));
            }
            gridNode.Attributes["controlName"].Value = gridControlName;
            if (gridSDTCollection != null)
            {
                WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
            }
            XmlDocument propDoc = new XmlDocument();
            // Existing custom properties are kept and edited. Without them the step starts from an
            // empty Properties element, and the multi_columns values are not set.
            if(gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customPropCode = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;

                foreach (var entry in variableNameMap)
                {
                    customPropCode = customPropCode.Replace(entry.Key, entry.Value);
                    // The attribute value holds XML text, so a variable can appear escaped. For
                    // example, "&Sel_Main" becomes "&Sel" in raw text, and in escaped text
                    // "&amp;Sel_Main" becomes "&amp;Sel". The raw key cannot match the escaped
                    // form, so both replacements are needed.
                    customPropCode = customPropCode.Replace(entry.Key.Replace("&", "&amp;"), entry.Value.Replace("&", "&amp;"));
                }                

                XmlDocument customPropDoc = new XmlDocument();
                customPropDoc.LoadXml(customPropCode);

                // Column counts are stored as decimal text, e.g. 3 becomes "3"; existing entries
                // are overwritten, missing ones are added.
                SetCustomProperty(customPropDoc, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(customPropDoc, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(customPropDoc, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(customPropDoc, "multi_columns_lg", columnsLarge.ToString());

                propDoc.InnerXml = customPropDoc.OuterXml;
            }
            else
            {
                propDoc.InnerXml = "<Properties></Properties>";
            }

            // ControlOrder is written only when orders is non-empty. ControlWhere is written on
            // every call.
            if(!String.IsNullOrEmpty(orders))
            {
                SetProperty(propDoc, "ControlOrder", orders);
            }
            SetProperty(propDoc, "ControlWhere", conditions);
            
            // Only "InfiniteScrolling" turns it on, with ScrollBar "1" when scrollBar is "Form"
            // and "0" otherwise. For any other paging mode InfiniteScrolling is "0" and ScrollBar
            // is left as it was.
            if(pagingMode=="InfiniteScrolling")
            {
                SetProperty(propDoc, "InfiniteScrolling", 1.ToString());
                if(scrollBar == "Form")
                {
                    SetProperty(propDoc, "ScrollBar", 1.ToString());
                }
                else
                {
                    SetProperty(propDoc, "ScrollBar", 0.ToString());
                }
            }
            else
            {
                SetProperty(propDoc, "InfiniteScrolling", 0.ToString());
            }

            // A null unique, or one without Data, leaves the Unique grid property untouched.
            if (unique?.Data != null)
            {
                SetProperty(propDoc, UniqueHelper.UNIQUE_GRID_PROPERTY, UniqueHelper.UniqueCustomPropertyValue(unique));
            }

            // The properties document is serialized back into the attribute; SetXmlProperty
            // creates the attribute when it is absent.
            SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", propDoc.OuterXml);
            SetXmlProperty(gridNode, "rows", maxRows.ToString());
            if (dataSelector != null)
            {
                SetXmlProperty(gridNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
                // Parameters are joined with commas, e.g. {"&A", "&B"} gives "&A,&B".
                SetXmlProperty(gridNode, "dataSelectorParameters", String.Join(",", dataSelectorParameters));
            }
            this.UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        // Finds a Property whose Name text equals propName and overwrites its sibling Value. If
        // none exists, it appends a new Property with Name and Value under the first Properties
        // element. The name is placed inside single quotes in the XPath.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            XmlNode propName_xXpath = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
            if(propName_xXpath == null)
            {
                XmlNode property = customPropDoc.CreateElement("Property");
                XmlNode name = customPropDoc.CreateElement("Name");
                XmlNode valueNode = customPropDoc.CreateElement("Value");

                name.InnerText = propName;
                valueNode.InnerText = value;

                property.AppendChild(name);
                property.AppendChild(valueNode);

                customPropDoc.SelectSingleNode("//Properties").AppendChild(property);
            }
            else
            {
                XmlNode valueXpath = propName_xXpath.ParentNode.SelectSingleNode("./Value");
                valueXpath.InnerText = value;
            }
        }

        // With row selection, every occurrence of the layout's Selected variable is renamed to the
        // generated panel's variable, in the grid and in each HTML Form. If no occurrence exists,
        // generation throws, because selection would have nothing to bind to. Without row
        // selection, every occurrence is removed.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                // The map entry is added only by AddControlTransformationsForGrids. Its value
                // already carries the leading ampersand, so renamed attributes keep the "&name"
                // form.
                string multirowIsSelectedVariableName = variableNameMap["&" + GetVariableNameFromId("Selected")];
                bool found = false;

                foreach (XmlNode n in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
                {
                    n.Attributes["attribute"].Value = multirowIsSelectedVariableName;
                    found = true;
                }

                foreach (XmlNode n in htmlFormNodes.Values)
                {
                    foreach (XmlNode n2 in n.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                    {
                        n2.Attributes["AttID"].Value = multirowIsSelectedVariableName;
                        found = true;
                    }
                }

                if (!found)
                {
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
                }
            }
            else
            {
                foreach (XmlNode n in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
                {
                    n.ParentNode.RemoveChild(n);
                }

                foreach (XmlNode n in htmlFormNodes.Values)
                {
                    foreach (XmlNode n2 in n.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        n2.ParentNode.RemoveChild(n2);
                    }
                }
            }
        }
        // The detail counterpart of GetGridAbstractWebForm. It works on a fresh copy of the stored
        // user region and uses the WebFormNode as the processor for HTML Forms.
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, Nodes.WebFormNode webFormNode)
        {
            XmlNode node = this.GetDynamicLayoutWebFormRoot();
            this.ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);
            return node.OuterXml;
        }

        // Runs the steps shared with grids, without the grid settings, slot removal or invisible
        // attributes. The maps must be built first, and UpdateHtmlForms stays last so the
        // processor receives the fully renamed HTML.
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariables = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlMap, auxiliarVariables);
            var HtmlFormNodes = this.GetHTMLFormNodes(node);
            this.ApplyAuxiliarVariableTransformations(node, HtmlFormNodes, auxiliarVariables);
            this.ApplyInstanceTransformations(node, HtmlFormNodes, content.GetContentNodes());
            this.AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, HtmlFormNodes);
            this.UpdateHtmlForms(node, HtmlFormNodes, processor);
        }

        // Keys and values carry the leading ampersand (see
        // AddControlTransformationsForAuxiliaryVariables). They are matched exactly against data
        // attributes in the abstract form and AttID values in the HTML Forms.
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            foreach (var entry in auxiliarVariablesMap)
            {
                foreach (XmlNode n in node.SelectNodes($".//data[@attribute=\"{entry.Key}\"]"))
                {
                    n.Attributes["attribute"].Value = entry.Value;
                }
            }

            foreach (XmlNode node1 in htmlFormNodes.Values)
            {
                foreach (var entry in auxiliarVariablesMap)
                {
                    foreach (XmlNode n in node1.SelectNodes($".//gxAttribute[@AttID=\"{entry.Key}\"]"))
                    {
                        n.Attributes["AttID"].Value = entry.Value;
                    }
                }
            }
        }

        // Renames abstract controlName and onClickEvent values, then HTML eventGX, Event,
        // ControlName and id values. Every path begins with //, so it searches the whole owner
        // document, not just the given subtree. With several HTML Forms the same document-wide
        // pass repeats; attributes renamed earlier no longer match their old key.
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (var entry in controlNameMap)
            {
                foreach (XmlNode n in node.SelectNodes($"//*[@controlName=\"{entry.Key}\"]"))
                {
                    WebLayoutHelper.SetProperty(n, "controlName", entry.Value);
                }
            }

            foreach (var entry in layoutEventsMap)
            {
                foreach (XmlNode n in node.SelectNodes($"//*[@onClickEvent=\"{entry.Key}\"]"))
                {
                    WebLayoutHelper.SetProperty(n, "onClickEvent", entry.Value);
                }
            }

            foreach (XmlNode node1 in htmlFormNodes.Values)
            {
                foreach (var entry in layoutEventsMap)
                {
                    foreach (XmlNode n in node1.SelectNodes($"//*[@eventGX=\"{entry.Key}\"]"))
                    {
                        WebLayoutHelper.SetProperty(n, "eventGX", entry.Value);
                    }
                    foreach (XmlNode n in node1.SelectNodes($"//*[@Event=\"{entry.Key}\"]"))
                    {
                        WebLayoutHelper.SetProperty(n, "Event", entry.Value);
                    }
                }
                foreach (var entry in controlNameMap)
                {
                    foreach (XmlNode n in node1.SelectNodes($"//*[@ControlName=\"{entry.Key}\"]"))
                    {
                        WebLayoutHelper.SetProperty(n, "ControlName", entry.Value);
                    }
                }
                foreach (var entry in controlNameMap)
                {
                    foreach (XmlNode n in node1.SelectNodes($"//*[@id=\"{entry.Key}\"]"))
                    {
                        WebLayoutHelper.SetProperty(n, "id", entry.Value);
                    }
                }
            }
        }

        // For each original formId, it finds the html placeholder, registers that Form's inner XML
        // with the processor, and writes the returned id back into formId. Because the lookup uses
        // the original ids, this step runs once per transformation.
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (var entry in htmlFormNodes)
            {
                XmlNode htmlNode = node.SelectSingleNode($".//html[@formId=\"{entry.Key}\"]");
                int id = processor.AddHTMLFormSection(entry.Value.InnerXml);
                htmlNode.Attributes["formId"].Value = id.ToString();
            }
        }

        // Maps each html element's formId to its Form element in the same document. Dictionary.Add
        // throws if two html elements reference the same formId.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();
            foreach (XmlNode n in node.SelectNodes(".//html"))
            {
                htmlFormNodes.Add(n.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode($"//Form[@id=\"{n.Attributes["formId"].Value}\"]"));
            }
            return htmlFormNodes;
        }

        // Rewrites layout event code for one content instance. Words bounded by non-word
        // characters are mapped as controls. Then "&var.property" uses for the listed web control
        // properties are mapped as variables used as controls, ignoring case. Remaining "&var"
        // references are mapped as variables, and Do calls are mapped to method names. Each
        // ControlMatchEvaluator decides replacements from its map, and grid conditional slots are
        // stripped last.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            string eventSource;

            Dictionary<string, string> controlNameMap, variableNameMap, varAsControlMap;
            controlNameMap = new Dictionary<string, string>();
            variableNameMap = new Dictionary<string, string>();
            varAsControlMap = new Dictionary<string, string>();

            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlMap);
            var methodNameTransformationMap = content.GetMethodNameTransformationMap(this);

            // Controls run first so that control names are mapped before the variable passes
            // change the text around them.
            eventSource = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlNameMap).Evaluator);
            eventSource = Regex.Replace(eventSource, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + @")\W?", new ControlMatchEvaluator(varAsControlMap).Evaluator, RegexOptions.IgnoreCase);
            //Handle variables
            eventSource = Regex.Replace(eventSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
            //Handle calls to the 'Do' procedure of the dynamic layout
            eventSource = Regex.Replace(eventSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameTransformationMap).Evaluator);
            eventSource = this.RemoveUnneededSlots(eventSource, content);

            return eventSource;
        }

        // Only content that implements a grid has conditional slots removed; any other content
        // gets the source back unchanged.
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            if (content.ImplementsGrid())
            {
                return this.RemoveUnneddedSlotsForGrids(eventSource, content);
            }
            return eventSource;
        }

        // Each slot is removed only when the content lacks the feature. For example, content
        // without row selection loses the "GridHasRowSelection" slot, while its actions slot
        // remains if it has actions.
        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            if (!content.HasRowSelection())
            {
                eventSource = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", eventSource);
            }

            if (!content.HasActions())
            {
                eventSource = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", eventSource);
            }

            return eventSource;
        }

        // Auxiliary variables are still collected and merged into variableNameMap; only the
        // separate auxiliary map is discarded.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            Dictionary<string, string> auxiliarVariables = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariables);
        }

        // Entries are added in priority order: user region, grid, content nodes, auxiliary
        // variables, then fallbacks for every remaining control name in the layout. Fallbacks are
        // added only for names not yet mapped, so explicit entries win. Merging auxiliary
        // variables with Add throws if a content node already mapped the same variable.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
            this.AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
            this.AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
            this.AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
            foreach (var entry in auxiliarVariablesMap)
            {
                variableNameMap.Add(entry.Key, entry.Value);
            }
            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
            this.AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
            this.AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        // Only for grid content. It maps the layout grid to the content's grid control and the
        // Selected variable to the content's selection variable, with "&" added on both sides.
        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(this.GetControlNameFromId("Grid"), content.GetGridControlName());
                variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            var layoutDef = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (var contentNode in content.GetContentNodes())
            {
                contentNode.AddControlsToTransformationMap(layoutDef, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        // Every non-standard variable that the layout did not generate is treated as auxiliary.
        // For example, "&Counter" maps to "&" plus the content's generated name for "Counter".
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            foreach (var auxVariable in this.GetAuxiliarVariables())
            {
                variableNameMap["&" + auxVariable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(auxVariable.Name);
            }
        }

        // The // path scans the whole parsed web form document, not only the user region subtree.
        // Empty control names are skipped.
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode node in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(node.Attributes["controlName"].Value))
                {
                    controlNameMap[node.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(node.Attributes["controlName"].Value);
                }
            }
        }

        // The inner scans are document-wide and do not depend on node1. They therefore run once
        // per html element, but later passes add nothing new, and with no html elements no HTML
        // fallbacks are added. An id without an entry becomes the parent's InternalName, an
        // underscore and the id, e.g. "Layout1" and "btnOk" give "Layout1_btnOk".
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode node1 in dynLayoutForm.SelectNodes($".//html"))
            {
                foreach (XmlNode node in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(node.Attributes["ControlName"].Value))
                    {
                        controlNameMap[node.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(node.Attributes["ControlName"].Value);
                    }
                }
                foreach (XmlNode node in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(node.Attributes["id"].Value))
                    {
                        controlNameMap[node.Attributes["id"].Value] = this.Parent.InternalName + "_" + node.Attributes["id"].Value;
                    }
                }
            }
        }

        // Reads the class attribute of the first grid table, split on spaces with blanks dropped;
        // e.g. " row  item " yields "row", "item". Without a grid table or class, it returns an
        // empty sequence.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            XmlNode node = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (node != null && node.Attributes != null && node.Attributes["class"] != null)
            {
                string value = node.Attributes["class"].Value;
                if (!string.IsNullOrEmpty(value))
                {
                    return value.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
                }
            }
            return Enumerable.Empty<string>();
        }

        // Maps the first grid table's controlName to its generated panel name through a freshly
        // built control map. This requires the table to have a non-empty controlName: a null name
        // makes the indexer throw ArgumentNullException, and an unmapped name throws
        // KeyNotFoundException.
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            string controlName = null;
            XmlNode gridNode = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (gridNode != null)
            {
                var node = gridNode.Attributes["controlName"];
                if (node != null)
                {
                    controlName = node.Value;
                }
            }
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlMap = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlMap);
            return controlNameMap[controlName];
        }

        // Lazy filter over the object's variables: standard variables and those named in
        // LastGeneratedVariables are excluded. The filter runs again on each enumeration.
        public IEnumerable<GxClasses.Variable> GetAuxiliarVariables()
        {
            var layoutGeneratedVariables = LastGeneratedVariables();
            return FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.
                Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        // Each call parses the stored WebFormPart again, so every caller gets an independent copy
        // and edits never reach the part. It returns null when there is no user region table.
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument dynLayoutForm = new XmlDocument();
            dynLayoutForm.LoadXml(FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
            return dynLayoutForm.SelectSingleNode(this.UserRegionXpathSearchExpression);
        }

        // Finds the Value of the Property whose Name text equals propName and overwrites it. If
        // none is found, it appends a new Property under a root element that must be named
        // Properties. Both name and value are written through ToString.
        private static void SetProperty(object doc, object propName, object propValue)
        {
            XmlNode propName_xXpath = ((XmlDocument)doc).SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
            if(propName_xXpath == null)
            {
                // Create nodes for property

                XmlNode property = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);
                XmlNode name = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
                XmlNode value = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);

                name.InnerText = propName.ToString();
                value.InnerText = propValue.ToString();

                property.AppendChild(name);
                property.AppendChild(value);

                ((XmlDocument)doc).SelectSingleNode("/Properties").AppendChild(property);
            }
            else
            {
                propName_xXpath.InnerText = propValue.ToString();
            }
            

        }

        // Creates the attribute when it is missing, then sets its value, so existing attributes
        // are overwritten in place.
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            if (node.Attributes[name] == null)
            {
                XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(attribute);
            }
            node.Attributes[name].Value = value;
        }

		// Returns a fixed help page id for this node type.
		public override int GetHelpPageId()
		{
			return 20787;
		}

    }
}
