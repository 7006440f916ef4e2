/*
 * Defines the designer root node for a web panel form and the generator hooks that read from it.
 * When the node is a copy, it repairs the layout tree as child nodes are added and removes actions
 * whose component is gone. Validation runs the base checks first and processes the form's code
 * only when they pass. The class exposes its layout, attributes, events, rules and methods through
 * IForm and the generator interfaces. It builds a per-form set of dynamic variables by walking web
 * component actions, layout web components, grids and filter nodes in the node tree. It also reads
 * file name properties and exports localized form text as XML.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Common.Xml.XPath;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.Widgets;
using Jalnora.Genexus.Common.Strategies.ImageGenerator;
using Jalnora.Genexus.Common.Variables;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Browsers.Data;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Filters;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Grids;
using Jalnora.SELDAZO.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators;
using Jalnora.SELDAZO.WebPanelBuilderGen.KBModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes on this class declare the events, variables and controls that belong to every
	// web form node. Some variable names, such as the filter value ones, carry an {InternalName}
	// placeholder in braces instead of a fixed name.
	[NodeDefinition ("WebForm", false, "WebPanel", CaptionProperties = "Title", InternalNameVisible=false)]
	
	
	[MethodDef("Start", MethodType_Enum.EventAPI, MethodVisibilityType_Enum.None, "Start", false)] 
	[MethodDef("Refresh", MethodType_Enum.EventAPI, MethodVisibilityType_Enum.None, "Refresh", false)] 
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.EventAPI, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.EventAPI, MethodVisibilityType_Enum.None, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.EventAPI, MethodVisibilityType_Enum.None, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.EventAPI, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.EventAPI, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.EventAPI, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.EventAPI, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.EventAPI, MethodVisibilityType_Enum.None, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.EventAPI, MethodVisibilityType_Enum.None, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.EventAPI, MethodVisibilityType_Enum.None, "GlobalEvents.K2BT_ModalCancelled", true)]
	
	[VariableDefAttribute ("Guid")] 
	[VariableDefAttribute ("StepCompleted", VariableVisibilityType_Enum.RuleFalseLocal, "WizardStepCompleted", true)] 
	[VariableDefAttribute ("TrnContext", VariableVisibilityType_Enum.RuleFalseLocal, "TrnContext", false)]
	[VariableDefAttribute ("TrnContextAtt", VariableVisibilityType_Enum.RuleFalseLocal, "TrnContextAtt", false)]
	[VariableDefAttribute ("Message", VariableVisibilityType_Enum.RuleFalseLocal, "Message", false)]
	[VariableDefAttribute ("ActivityList", VariableVisibilityType_Enum.RuleTrueLocal, "ActivityList", true)] 
	[VariableDefAttribute ("ActivityListItem", VariableVisibilityType_Enum.RuleTrueLocal, "ActivityListItem", true)] 
	[VariableDefAttribute ("ConfirmationSubId", VariableVisibilityType_Enum.RuleTrueLocal, "ConfirmationSubId", true)] 
	[VariableDefAttribute ("ContextualHelpControlsList", VariableVisibilityType_Enum.RuleTrueLocal, "ControlsList", true)] 
	[VariableDefAttribute ("ContextualHelpControlsListItem", VariableVisibilityType_Enum.RuleFalseLocal, "ControlsListItem", true)]
	[VariableDefAttribute ("ConfirmMessage", VariableVisibilityType_Enum.RuleFalseLocal, "ConfirmMessage", true)] 
	[VariableDefAttribute ("LineSeparatorControlsList", VariableVisibilityType_Enum.RuleTrueLocal, "LineSeparatorControlsList", true)] 
	[VariableDefAttribute ("LineSeparatorControlsListItem", VariableVisibilityType_Enum.RuleFalseLocal, "LineSeparatorControlsListItem", true)] 
	[VariableDefAttribute ("Window", VariableVisibilityType_Enum.RuleFalseLocal, "Window", false)] 
	[VariableDefAttribute ("ServerNowVariable", VariableVisibilityType_Enum.RuleFalseLocal, "ServerNowVariable", true)] 
	[VariableDefAttribute ("ServerDateVariable", VariableVisibilityType_Enum.RuleFalseLocal, "ServerDateVariable", true)]
	[VariableDefAttribute ("GridState", VariableVisibilityType_Enum.RuleTrueLocal, "GridState", true)]
	[VariableDefAttribute ("GridStateFilterValue", VariableVisibilityType_Enum.RuleFalseLocal, "GridStateFilterValue", true)] 
	[VariableDefAttribute ("ActivityLogProperty")] 
	[VariableDefAttribute ("ActivityLogProperties")] 
	[VariableDefAttribute ("AttributeName", VariableVisibilityType_Enum.RuleFalseLocal, "AttributeName", true)] 
	[VariableDefAttribute ("PopOverControlsSDT", VariableVisibilityType_Enum.RuleFalseLocal, "PopOverControls", true)] 
	[VariableDefAttribute ("PopOverControlsSDTItem", VariableVisibilityType_Enum.RuleFalseLocal, "PopOverControlsItem", true)] 
	[VariableDefAttribute ("InCollection", VariableVisibilityType_Enum.RuleTrueLocal, "InCollection", true)] 
	[VariableDefAttribute ("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.RuleFalseLocal, "SELDAZOFilterValuesSDT_{InternalName}",true)]
	[VariableDefAttribute ("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.RuleFalseLocal, "SELDAZOFilterValuesSDTItem_{InternalName}", true )]		
	[VariableDefAttribute ("WizardItemIndex", VariableVisibilityType_Enum.RuleFalseLocal, "WizardItemIndex", true)]
	[VariableDefAttribute ("WizardItemInCollection", VariableVisibilityType_Enum.RuleFalseLocal, "WizardItemInCollection", true)]
	[VariableDefAttribute ("WizardData", VariableVisibilityType_Enum.RuleFalseLocal, "WizardData", true)]
	[VariableDefAttribute ("WizardMainSDT", VariableVisibilityType_Enum.RuleFalseLocal, "WizardMainSDT", true)]
	[VariableDefAttribute ("GridColumn", VariableVisibilityType_Enum.RuleFalseLocal, "GridColumn", true)]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.RuleFalseLocal, "ColumnTitle", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.RuleFalseLocal, "GridColumnSelectedByDefault", true)]	
	[VariableDefAttribute ("FoundColumn", VariableVisibilityType_Enum.RuleFalseLocal, "FoundColumn", true)]
	[VariableDefAttribute ("CurrentColumn", VariableVisibilityType_Enum.RuleFalseLocal, "CurrentColumn", true)]
	[VariableDefAttribute("GridConfiguration", VariableVisibilityType_Enum.RuleFalseLocal, "GridConfiguration", true)]
	[VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.RuleFalseLocal, "SavedGridView", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.RuleFalseLocal, "GridColumns", true)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.RuleFalseLocal, "ConfirmationRequired", true)]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.RuleFalseLocal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("HttpRequest")]
	[VariableDefAttribute("OutFile")]
	[VariableDefAttribute("Session")]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.RuleTrueLocal, "MultiRowCurrentIndex", true)]
	[VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.RuleFalseLocal, "ModalWindowOrigin", true)]
	[VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.RuleFalseLocal, "ModalEventProgramName", true)]
	[VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.RuleFalseLocal, "ModalEventReturnValues", true)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.RuleFalseLocal, "GridStateKey", true)]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.RuleFalseLocal, "PopOverSelectedUrl", true)]

	[ControlDef("ContextHelpUserControl", ControlType_Enum.AutomaticResource, ControlVisibilityType_Enum.NonVisible, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.AutomaticResource, ControlVisibilityType_Enum.NonVisible, "LineSeparatorUserControl", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.AutomaticResource, ControlVisibilityType_Enum.NonVisible, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.AutomaticResource, ControlVisibilityType_Enum.NonVisible, "PopOver_WC", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.AutomaticResource, ControlVisibilityType_Enum.NonVisible, "K2BT_ConfirmDialog", true)]
	[ControlDef("ModalWindow", ControlType_Enum.AutomaticResource, ControlVisibilityType_Enum.NonVisible, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.AutomaticResource, ControlVisibilityType_Enum.NonVisible, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverSection", ControlType_Enum.AutomaticResource, ControlVisibilityType_Enum.NonVisible, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.AutomaticResource, ControlVisibilityType_Enum.NonVisible, "Table_LineSeparator_ContextHelp_Container", true)]
	public class WebFormNode : BaseDesignerRootNode, 
	IWebFormGenerator, IAbstractWebFormGenerator, ISelectWebFormGenerator, IRulesGenerator, IMethodsGenerator, IVariablesGenerator,
	IVariablesDefinitionGenerator, ILanviRaPreview, INodeIsVisibleProperty, INodeGetDefaultValue, IDynamicVariablesGenerator, IForm, IPopOverGenerator, IHTMLFormProcessor
	{

		protected override void AddChildNodes()
		{
			// The base class adds its children first, so LayoutNode and the child collection
			// already exist when the copy-specific repair below runs.
			base.AddChildNodes ();
			// This repair happens only for a copied node; a newly created form keeps whatever
			// layout the base class built.
			if (Copy)
			{
				// A layout counts as unusable when it is empty or has a line collection with zero
				// lines. It is then dropped and replaced by a fresh horizontal layout child,
				// instead of being kept as an empty shell.
				if(LayoutNode.IsEmpty || 
					(LayoutNode.LayoutLineNodeCollection != null && LayoutNode.LayoutLineNodeCollection.Count == 0)){
					LayoutNode = null;
					AddChildNode(this.ChildNodeCollection, typeof(BaseHorizontalLayoutNode), false);
				}
				else{
					// When components are not copied with the form, layout references to them are
					// stripped first. ResetActionsNode then deletes the actions that pointed at
					// them.
					if(!CopyComponents){
						//Remove webcomponents from the layout
						RemoveLayoutWebComponentNodes(LayoutNode);
					}
					// This runs for every non-empty copied layout, whether or not its components
					// were copied.
					ResetActionsNode();
				}
			}
		}

		#region Model Functions
		private void ResetActionsNode()
		{
			// Deletes each WebComponentAction in the tree whose internal name matches no entry in
			// ComponentCollection, so actions never outlive the component they belong to. An
			// action named "Act1" survives only if some component is also named "Act1".
			foreach(WebComponentAction wcAction in ChildNodeCollection.GetDescendants<WebComponentAction>()){
				if(!ComponentCollection.Exists(cNode=>cNode.InternalName == wcAction.InternalName)){
					wcAction.Delete();
				}
			}
		}
		private void RemoveLayoutWebComponentNodes(BaseHorizontalLayoutNode layoutNode)
		{
			// A null layout or a null line collection is a no-op, so the recursion can be given
			// any nested node without a guard.
			if (layoutNode != null && layoutNode.LayoutLineNodeCollection != null)
			{
				for (int i = 0; i < layoutNode.LayoutLineNodeCollection.Count; i++)
				{
					BaseNode item = layoutNode.LayoutLineNodeCollection[i];
					// Web components are deleted and horizontal layout items are searched in turn;
					// any other node type in a layout line is left as it is.
					if (item is LayoutWebComponentNode)
					{
						item.Delete();
						// Steps the index back after a delete. Once the removed item leaves the
						// collection, the item that shifts into position i is still visited. For
						// lines [wcA, wcB, table], wcA is deleted at i=0, then i goes back to -1
						// and the loop returns to 0, wcB is deleted the same way, and the table at
						// index 0 is searched in turn.
						i--;
					}
					else if (item is BaseHorizontalLayoutNode)
						RemoveLayoutWebComponentNodes((BaseHorizontalLayoutNode)item);
				}
			}
		}
		#endregion

		public override bool Validate(UDM.ErrorHandler handler)
		{
			bool isValid = base.Validate(handler);//No eliminar esta llamada!!

			if (isValid)
			{
				// Code processing runs only after the base checks pass, so it never sees a form
				// that failed structural validation.
				var processor = new BytecodeProcessor(this);
				processor.ProcessCode();
			}

			// The result is the base validation result alone. The processor's work does not change
			// what is returned here.
			return isValid;
		}



		protected override bool ValidateChild(UDM.ErrorHandler handler, StaticNode child)
		{
			// Rule nodes are accepted without calling the base child validation. Any other child
			// type goes through the base check.
			if (child.Type.Equals(DesignerRuleNode.RULENODE_TYPE))
				return true;
			else
				return base.ValidateChild(handler, child);
		}
		
		#region IForm Members

		IFormLayout IForm.Layout
		{
			get
			{
				return LayoutNode;
			}
			set
			{
				// The cast throws InvalidCastException if the given layout is not a
				// BaseHorizontalLayoutNode.
				LayoutNode = (BaseHorizontalLayoutNode)value;
				// Points the new layout back at this form, so that upward searches from layout
				// nodes reach this node.
				LayoutNode.ParentNode = this;
			}
		}

		IFormAttributeCollection IForm.Attributes
		{
			get	{ return Attributes; }
		}

		IFormEventCollection IForm.Events
		{
			get { return EventCollection; }
		}

		string IForm.Caption
		{
			get { return Title; }
			set { Title = value; }
		}

		Stream IForm.ExportInfo()
		{
			// The caller owns the returned stream and must dispose of it.
			MemoryStream m_OutputXMLs = new MemoryStream();
			System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
			// Indent only affects formatting; the exported content is the same either way.
			settings.Indent = true;
			System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(m_OutputXMLs, settings);
			ExportLanguageInfo(writer, LanguageGeneratorTypes.All);
			// Closing the writer flushes its buffered output into the memory stream.
			// XmlWriterSettings leaves CloseOutput false by default, so the MemoryStream itself
			// stays open and readable.
			writer.Close();
			// Rewinds the stream so the caller reads the XML from the first byte and not from the
			// end of what was written.
			m_OutputXMLs.Position = 0;
			return m_OutputXMLs;
		}

		void IForm.ImportInfo(Stream stream)
		{
			System.Xml.XmlDocument document = new XmlDocument();
			// The whole stream is parsed into a document before import, so malformed XML throws
			// here and nothing is imported.
			document.Load(stream);
			// Imports for the node's current language, using the root element of the loaded
			// document as the source of all language entries.
			ImportLanguageInfo(0, Language.ID, document.DocumentElement, LanguageGeneratorTypes.All);
		}

		#endregion

		DataTable IWebFormGenerator.GetData(bool isDesign)
		{
			// Sample data is looked up in a fixed order. Multiple data providers on the layout
			// come first, then a work-with-grid binding on the layout, then a query binding on the
			// form layout. If none of them is found the result is null.
			BaseHorizontalLayoutNode layoutNode = LayoutNode;


			MultipleDataProviderCollection dataProviderCollection = MultipleDataProviderCollection.Read(layoutNode);
			if (dataProviderCollection != null)
			{
				return dataProviderCollection.GetDataSample(isDesign);
			}

			DataBindingCollection dataBindingCollection = DataBindingCollection.Read(layoutNode, AbstractDataBindingCollection.AbstractDataBindingType.WorkWithGrid);
			// The query binding is read from Form.Layout rather than from the local layoutNode,
			// and only when no work-with-grid binding exists.
			if (dataBindingCollection == null)
				dataBindingCollection = DataBindingCollection.Read(Form.Layout, AbstractDataBindingCollection.AbstractDataBindingType.Query);
			if (dataBindingCollection != null)
			{
				return dataBindingCollection.GetDataSample(isDesign);
			}



			return null;
		}	

		#region Layout's Methods end Rules Generation

		public IFormRuleCollection Rules
		{
			get
			{
				// Each get builds a new collection wrapper over this node, so two reads never
				// return the same object.
				return new FormRuleCollection(this);
			}
		}

		public IFormRuleCollection ConditionalRules
		{
			get
			{
				// Same as Rules, except the collection is created with the conditional flag set to
				// true.
				return new FormRuleCollection(this, true);
			}
		}

		public IFormMethodCollection Methods
		{
			get
			{
				return new FormMethodCollection(this);
			}
		}
		#endregion

		#region IVariablesGenerator Members

		string IVariablesGenerator.GetValue(string id)
		{
			// Looks up a linked reference form object by a guid resolved from two fixed names. The
			// system variable names are taken from that object and not from this form.
			KBObject referencedFormObject = this.Model.Objects.Get(DomainUtilities.GetLinkGuidByName("K2BTWeb_ReferenceFormObject", "Reference_Form"));
			if (referencedFormObject != null)
			{
				// The parts must be loaded before Parts.Get can return the structure part.
				referencedFormObject.Design.LoadParts();
				StructurePart structurePart = referencedFormObject.Design.Parts.Get<StructurePart>();

				if (structurePart != null)
				{
					// Three ids are recognised: HttpRequest, OutFile and Session. Each is mapped
					// to the variable carrying the matching system tag.
					if(id == SELDAZOAttributeConstants.HttpRequest)
					{
						Variable variable = structurePart.Variables.GetBySystemTag(SystemVariableTags.HTTP_REQUEST);										
						// Substring(1) drops the first character of the variable name before
						// returning it.
						return variable.Name.Substring(1);
					}
					else if(id == SELDAZOAttributeConstants.OutFile)
					{
						Variable variable = structurePart.Variables.GetBySystemTag(SystemVariableTags.OUT_FILE);										
						return variable.Name.Substring(1);
					}
					else if(id == SELDAZOAttributeConstants.Session)
					{
						Variable variable = structurePart.Variables.GetBySystemTag(SystemVariableTags.WEB_SESSION);
						return variable.Name.Substring(1);
					}
					
				}
			}
			// Reached when the reference object or its structure part is missing, or when the id
			// is not one of the three recognised ids.
			return null;
		}

		#endregion

		#region IDynamicVariablesGenerator Members


        public VariableCollection GetDynamicVariables(bool upgradeDisplay)
        {
		    VariableCollection variables = new VariableCollection();
            // In upgrade-display mode the collection comes back empty, so no dynamic variables are
            // offered at all.
            if (upgradeDisplay)
                return variables;

		    #region Multiples componentes
			
			// First pass: one entry per WebComponentAction anywhere below this node. Each action
			// may add a name variable, a step-completed flag, grid generator variables and an
			// index variable.
			GenericCollection<WebComponentAction> components  = ChildNodeCollection.GetDescendants<WebComponentAction>();
			
		    foreach(WebComponentAction action in components )
		    {
				bool completed = ((WebComponent)action.Component).StepCompleted;
				// The NVarChar(40) name variable is created only for multiple-instance actions
				// outside a wizard step. Actions inside a wizard step, and single-instance
				// actions, at most get the step-completed flag through the else branch.
				if (action.IsMultipleInstance && !action.ParentNode.IsBaseWizardStep())
				{
					Boolean repeated=false;
					foreach(System.Data.DataRow row in variables)
					{
						// Duplicates are detected by comparing the "Name" column with the
						// component's internal name. Several actions on the same component
						// therefore add a single name variable.
						if (row["Name"].ToString() == ((WebComponent)action.Component).InternalName)
						{
							repeated = true;
							break;
						}
					}
					if (!repeated)
					{
						VariableData newRow = new VariableData((string)action.Component.InternalName, "NVarChar", 40, ((WebComponent)action.Component).InternalName);
						newRow.AddReference(action.Component);
						variables.Add(newRow);
						
						if (completed)
						{
							// The Boolean flag is named "StepCompleted" followed by the component
							// name. For a component "Comp1" this gives "StepCompletedComp1".
							newRow = new VariableData("StepCompleted" + (string)action.Component.InternalName, "Boolean", 0, "WebComponentStepCompleted" + ((WebComponent)action.Component).InternalName);
							newRow.AddReference(action.Component);
							variables.Add(newRow);
						}
	                    foreach (WebComponent genWebComp in GetGridGeneratorComponents((WebComponent)action.Component))
	                    {
	                        newRow = new VariableData(SELDAZOAttributeConstants.GridGeneratorFilterValue, "NVarChar", 256, SELDAZOAttributeConstants.GridGeneratorFilterValue + ((WebComponent)action.Component).InternalName);						
	                        newRow.AddReference(action.Component);
	                        variables.Add(newRow);

	                        newRow = new VariableData(SELDAZOAttributeConstants.GridGeneratorLastSortedColumn, "NVarChar", 256, SELDAZOAttributeConstants.GridGeneratorLastSortedColumn + ((WebComponent)action.Component).InternalName);						
	                        newRow.AddReference(action.Component);
	                        variables.Add(newRow);

	                        newRow = new VariableData(SELDAZOAttributeConstants.GridGeneratorOrderASC, "Boolean", 0, SELDAZOAttributeConstants.GridGeneratorOrderASC + ((WebComponent)action.Component).InternalName);						
	                        newRow.AddReference(action.Component);
	                        variables.Add(newRow);
	                        // The break ends the loop after the first grid generator component. At
	                        // most one set of three grid variables (filter value, last sorted
	                        // column, ascending order) is added per action.
	                        break;
	                    }
					}
				}
				else if (completed)
				{
					// This branch has no duplicate check, so two actions on the same completed
					// component each add their own flag row.
					VariableData newRow = new VariableData("StepCompleted" + (string)action.Component.InternalName, "Boolean", 0, "WebComponentStepCompleted" + ((WebComponent)action.Component).InternalName);
					newRow.AddReference(action.Component);
					variables.Add(newRow);
				}
				if (action.IsMultipleInstance)
				{
					// Every multiple-instance action also gets an Int32 index variable named after
					// the action, not the component. Action "Act1" yields "Act1_Index"; a second
					// action with the same name is skipped.
					Boolean repeated = isVariableRepeated(action.InternalName + "_Index", variables);
					if (!repeated)
					{
						VariableData newRow = new VariableData((string)action.InternalName + "_Index", "Int32", 0, action.InternalName + "_Index");
						newRow.AddReference(action.Component);
						variables.Add(newRow);
					}
				}
		    }

			#endregion

			// The filter variable is added when a FiltersNode is found by the upward search from
			// this node.
			if (FindChildNodeRecursiveUpward(new Type[] { typeof(UDM.Filters.FiltersNode) }) != null)
				variables.Add(new FilterVariableData(this));

		    #region Multiples WebComponent

		    // Second pass over layout web component nodes. It mirrors the action pass but has no
		    // step-completed or grid generator variables.
		    foreach (LayoutWebComponentNode webComponentNode in FindAllNodesRecursive(typeof(LayoutWebComponentNode)))
		    {				
				WebComponent webComponent = webComponentNode.GetReferencedWebComponent();
				// The name variable needs a resolved referenced component. The index variable
				// below is still added when that reference is null.
				if (webComponentNode.IsMultipleInstance && webComponent != null)
				{
					Boolean repeated=false;
					foreach(System.Data.DataRow row in variables)
					{
						if (row["Name"].ToString() == webComponent.InternalName)
						{
							repeated = true;
							break;
						}
					}
					if (!repeated)
					{
						VariableData newRow = new VariableData(webComponent.InternalName, "NVarChar", 40, webComponent.InternalName);
						newRow.AddReference(webComponentNode.Component);
						variables.Add(newRow);
					}
				}
				if (webComponentNode.IsMultipleInstance)
				{
					Boolean repeated = isVariableRepeated(webComponentNode.InternalName + "_Index", variables);
					if (!repeated)
					{
						VariableData newRow = new VariableData((string)webComponentNode.InternalName + "_Index", "Int32", 0, webComponentNode.InternalName + "_Index");
						// The reference here is the layout node itself, whereas the name variable
						// above references the node's Component.
						newRow.AddReference(webComponentNode);
						variables.Add(newRow);
					}
				}
			}

			VariableData newVariableRow;

            // Automatically create a variable for all the Grids that uses server side actions for GridState persistency
            var gridsToBePersisted = ChildNodeCollection.GetDescendants<GridNode>().Where(gridNode => gridNode.ShouldGenerateGridViewPersistence());
            foreach (GridNode gridNode in gridsToBePersisted)
            {   
				// Existence is checked by the grid's persist internal name, the same value passed
				// as the fourth constructor argument below. A grid reached twice therefore adds
				// one variable.
				Boolean variableExists = variables.GetByInternalName(gridNode.GridToPersistInternalNamePropertyValue) != null;
                if (!variableExists)
                {
                    // Colons are removed from the configured grid state variable name, so a value
                    // "A:B" becomes the variable name "AB".
                    newVariableRow = new VariableData(gridNode.GridStateVarPropertyValue.Replace(":", ""), "Object", 0, gridNode.GridToPersistInternalNamePropertyValue, "SDTvalue_GridState");
                    newVariableRow.AddReference(gridNode);
                    variables.Add(newVariableRow);
                }
            }
            // Grids that redirect are gathered from three sources: descendants of the child
            // collection, a recursive node search, and the FiltersNode found upward. The same grid
            // can appear more than once; the existence check below keeps that from adding
            // variables twice.
            BaseCollection<GridNode> redirectableGrids = ChildNodeCollection.GetDescendants<GridNode>(new Type[] { typeof(ColumnNode) }, grid => grid.GetGridToRedirect() != null).ToBaseCollection();
            redirectableGrids.AddRange(FindAllNodesRecursive(typeof(GridNode), grid => grid.GetGridToRedirect() != null).ToBaseCollection());
            if (FindChildNodeRecursiveUpward(new Type[] { typeof(UDM.Filters.FiltersNode) }) != null)
                redirectableGrids.Add(FindChildNodeRecursiveUpward(new Type[] { typeof(UDM.Filters.FiltersNode) }) as UDM.Filters.FiltersNode);
            foreach (GridNode gridNode in redirectableGrids)
            {
                Boolean variableExists = variables.GetByInternalName(gridNode.GridToRedirectInternalNamePropertyValue) != null;
                if (!variableExists)
                {
                    // Runtime column selection adds the column item, the column collection and the
                    // views variables. Otherwise a grid that needs configuration gets only the
                    // column item variable.
                    if (gridNode.GetAllowRuntimeColumnSelectionValue())
                    {
                        newVariableRow = new VariableData(SELDAZOAttributeConstants.GridToRedirectColumnsSDTItem, "LanviRaGridColumn", 0, gridNode.GridToRedirectInternalNamePropertyValue);
                        newVariableRow.AddReference(gridNode);
                        variables.Add(newVariableRow);

                        newVariableRow = new VariableData(SELDAZOAttributeConstants.GridToRedirectColumnsSDT, "CollectionLanviRaGridColumn", 0, gridNode.GridToRedirectInternalNamePropertyValue);
                        newVariableRow.AddReference(gridNode);
                        variables.Add(newVariableRow);

                        newVariableRow = new VariableData(SELDAZOAttributeConstants.GridToRedirectViewsSDT, "K2BTViewsSDT", 0, gridNode.GridToRedirectInternalNamePropertyValue);
                        newVariableRow.AddReference(gridNode);
                        variables.Add(newVariableRow);
                    }
                    else if (gridNode.ShouldGenerateGridConfiguration())
                    {
                        newVariableRow = new VariableData(SELDAZOAttributeConstants.GridToRedirectColumnsSDTItem, "LanviRaGridColumn", 0, gridNode.GridToRedirectInternalNamePropertyValue);
                        newVariableRow.AddReference(gridNode);
                        variables.Add(newVariableRow);
                    }
                }
            }
            // The first source keeps only filter nodes with a semantic date range, but the
            // recursive search adds every FiltersNode. The Where in the loop below applies the
            // semantic date test to all of them again.
            BaseCollection<UDM.Filters.FiltersNode> filtersNodes = ChildNodeCollection.GetDescendants<UDM.Filters.FiltersNode>(null, filters => filters.IncludesSemanticDateRangeFilter());
            filtersNodes.AddRange(FindAllNodesRecursive(typeof(UDM.Filters.FiltersNode)).ToBaseCollection().ConvertAll<UDM.Filters.FiltersNode>());
            if (FindChildNodeRecursiveUpward(new Type[] { typeof(UDM.Filters.FiltersNode) }) != null)
                filtersNodes.Add(FindChildNodeRecursiveUpward(new Type[] { typeof(UDM.Filters.FiltersNode) }) as UDM.Filters.FiltersNode);
            foreach (UDM.Filters.FiltersNode filterNode in filtersNodes.Where(filters => filters.IncludesSemanticDateRangeFilter()))
            {
                BaseCollection<FilterNode> filtersWithSemanticDates = filterNode.GetSemanticDateRangeFilters();

                // Up to four variables come from each semantic date range filter: the first and
                // second date values as Date, and the first and second time values as Char. Each
                // one is skipped when its name is empty or a variable with that internal name
                // already exists.
                variables.AddRange(from filter in filtersWithSemanticDates
                                   where
                                       variables.GetByInternalName(filter.GetDefinedDateValue()) == null &&
                                       !String.IsNullOrEmpty(filter.GetDefinedDateValue())
                                   select new VariableData(filter.GetDefinedDateValue(), KBDataType.Date.ToString(), 0, filter.GetDefinedDateValue(),
                                                           filter.GetBetExpressionDbType().ToString()));
                variables.AddRange(from filter in filtersWithSemanticDates
                                   where
                                       variables.GetByInternalName(filter.GetSecondDefinedDateValue()) == null &&
                                       !String.IsNullOrEmpty(filter.GetSecondDefinedDateValue())
                                   select new VariableData(filter.GetSecondDefinedDateValue(), KBDataType.Date.ToString(), 0,
                                                           filter.GetSecondDefinedDateValue(),
                                                           filter.GetBetExpressionDbType().ToString()));
                // The time values are tested against string.Empty, whereas the date values above
                // use String.IsNullOrEmpty.
                variables.AddRange(from filter in filtersWithSemanticDates
                                   where
                                       variables.GetByInternalName(filter.GetDefinedDateValueTime()) == null &&
                                       filter.GetDefinedDateValueTime() != string.Empty
                                   select new VariableData(filter.GetDefinedDateValueTime(), KBDataType.Char.ToString(), 0,
                                                           filter.GetDefinedDateValueTime(),
                                                           filter.GetBetExpressionDbType().ToString()));
                variables.AddRange(from filter in filtersWithSemanticDates
                                   where
                                       variables.GetByInternalName(filter.GetSecondDefinedDateValueTime()) == null &&
                                       filter.GetSecondDefinedDateValueTime() != string.Empty
                                   select new VariableData(filter.GetSecondDefinedDateValueTime(), KBDataType.Char.ToString(), 0,
                                                           filter.GetSecondDefinedDateValueTime(),
                                                           filter.GetBetExpressionDbType().ToString()));
            }
            #endregion
            return variables;
        }

		private bool isVariableRepeated(string variableName, VariableCollection variableCollection)
		{
			Boolean repeated = false;
			// Linear scan of the "Name" column, stopping at the first exact, case-sensitive match.
			foreach(System.Data.DataRow row in variableCollection)
			{
				if (row["Name"].ToString() == variableName)
				{
					repeated = true;
					break;
				}
			}
			return repeated;
		}
		#endregion

		#region IVariablesDefinitionGenerator Members

		public bool IsParameter(IDataItem variable)
		{	
			// A variable counts as a parameter when its visibility type, looked up by its ID under
			// this node's Guid, is RuleParameter.
			if (VariableUtils.GetvisibilityType(Model, (variable.ID), Guid ) == VariableVisibilityType_Enum.RuleParameter)
			{
				return true;
			}
			else
				return false;
		}
		#endregion

		public string GetDefaultValue(bool design)
		{
			string value = String.Empty; 

			// Wraps the parameter list as "Parameters: ...;". With no parameters the result is
			// "Parameters: ;".
			value += String.Format("Parameters: {0};", GetParametersTuples());

			return value;
		}

		private string GetParametersTuples()
		{
			string value = String.Empty;
			bool isFirst = true;
			foreach (Parameter parameter in VariablesDefinition)
			{
				// Entries whose item is not tagged with the Parameter type id are skipped, so
				// other variable definitions never appear in the list.
				if (parameter.Item.ObjectDependentGuid != new Guid(VariableTypeIdWhen.Parameter))
					continue;
				// The separator goes before every parameter except the first. Two parameters give
				// "X (a, b), Y (c, d)" with no trailing comma.
				if (isFirst)
					isFirst = false;
				else
				{
					value += ", ";
				}
				String parName = NamingUtilities.ToXPathName(parameter.Value);
				// The first part comes from Parameter.If for the "Description" key, with the name
				// converted by NamingUtilities.ToXPathName. The second and third parts are the
				// parameter's value and its item's value.
				value += String.Format ("{0} ({1}, {2})" , Parameter.If(parameter, "Description", parName), parameter.Value, parameter.Item.Value);
			}
			return value;
		}

		#region IWebFormGenerator Members

		bool IWebFormGenerator.ForceLayout
		{
			// A layout is forced whenever the layout node is not empty.
			get { return !LayoutNode.IsEmpty; }
		}

		#endregion

		string ISelectWebFormGenerator.GetWebFormProgramId()
		{
			// The program id comes from the default web program of the default data of the
			// non-summary database.
			return this.Model.Databases.GetNonSummary().GetDefaultData().GetDefaultWebProgram().ID;
		}

		protected override void UpdateState()
		{
			base.UpdateState();
			// The contextual help check uses the Genexus module that encloses this node. The
			// result decides which UI type the node shows.
			bool hasContextualHelpFeature = new PopOverHelper().HasContextualHelpFeature(QueryableNode.FindParentByModule(this, GenexusModule.GUID));
			NodeUIType = hasContextualHelpFeature ? NodeUIType.ContextualHelpEnabled : NodeUIType.Default;
		}
		
		public bool GetAskForFileName()
		{
			AskForFilename askForFilename = Properties.GetProperty(Properties_CSharpDefaultProperties.AskForFileName).GetValue<AskForFilename>();
			// Any setting other than Yes, including a default or unset value, gives false.
			return askForFilename == AskForFilename.Yes;
		}

		public string GetFileName()
		{
			string value = Properties.GetPropertyValue(Properties_CSharpDefaultProperties.FileName);
			// An unset or empty property falls back to the literal name "FileName".
			if (string.IsNullOrEmpty(value)) value = "FileName";
			return value;
		}

        #region Private Static Functions
        private bool DataStoreContainsXMLTag(DataTable dataStore, string xml)
        {
            bool result = false;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);
			var nonDeletableTables = new[] { Constants.CodeProperties.TABLE_CUSTOM_TEXTS, Constants.CodeProperties.TABLE_SELDAZO_POP_OVERS_USER_TEXTS };
            // Each top-level child element is treated as a table. Those whose controlName
            // attribute names one of the two protected text tables are skipped, and tables without
            // a controlName attribute are always checked.
            foreach (XmlNode table in xmlDoc.DocumentElement.ChildNodes.OfType<XmlNode>().Where(table => table.Attributes["controlName"] == null || !nonDeletableTables.Contains(table.Attributes["controlName"].Value)))
            {
                // The table is only examined when the data store has no namespace, or when its
                // namespace matches the root element's namespace ignoring case.
                if (String.IsNullOrEmpty(dataStore.Namespace) || StringTools.AreStringsEqualIgnoreCase(xmlDoc.DocumentElement.NamespaceURI, dataStore.Namespace))
                {
                    foreach (XmlNode leaf in table.ChildNodes)
                    {
                        if (dataStore.Columns.Contains(leaf.Name))
                        {
                            System.Type datastoreColumnType = dataStore.Columns[leaf.Name].DataType;
                            object cellValue = leaf.InnerText;
                            // A leaf that names a missing column, or whose text cannot be cast to
                            // the column's type, sets the result to false. The break leaves only
                            // this table's leaf loop, and later tables are still examined.
                            if (!GxReflection.TryToCast(datastoreColumnType, ref cellValue))
                            {
                                result = false;
                                break;
                            }
                            else if (result == false)
                            {
                                // The result becomes true at the first leaf that fits its column
                                // and has non-empty text. With columns Name and Code and leaves
                                // Name "" and Code "7", the result stays false after Name and
                                // turns true at Code, provided both casts succeed.
                                result = result || !String.IsNullOrEmpty(leaf.InnerText);
                                continue;
                            }
                        }
                        else
                        {
                            result = false;
                            break;
                        }
                        // Reached only once the result is already true. With a single table in the
                        // document, the remaining leaves of that table are then not checked.
                        if (xmlDoc.DocumentElement.ChildNodes.Count == 1)
                        {
                            break;
                        }
                    }
                }
            }
            // The value left by the last table examined is returned, so a later table can reset an
            // earlier true to false.
            return result;
        }
		#endregion

		#region IPopOver Members

		public XmlDocument GetFormLocalization()
		{
			XmlDocument returnValue = new XmlDocument();
			// Exports using the project's language generator property and the node's language id
			// and culture. A document is returned when the export reports success, and null when
			// it does not.
			if(Localization.ExportLanguageInfo(Model.Toolkit.CurrentProject.GetProperty((int)LanguageGeneratorTypes.LanguageGeneratorType), out returnValue, Language.ID, Language.CultureName))
				return returnValue;
			else
				return null;
		}
		#endregion
	}
}
