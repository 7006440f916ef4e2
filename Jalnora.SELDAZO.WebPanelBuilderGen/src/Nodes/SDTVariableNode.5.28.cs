using System;
using System.Linq;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common;
using Artech.GXplorer.Common.Extensions;
using Artech.GXplorer.Common.Controls.DesignSurface.Tools.ToolboxSupport;
using Artech.GXplorer.Common.Controls.DesignSurface.Tools.Filter;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils.GeneratedResx;
using Jalnora.SELDAZO.Common;
using Artech.Core.InteropServices;
using Jalnora.SELDAZO.Common.GenerationHelpers;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Designer, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Designer, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Designer, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Designer, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Designer, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Designer, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Designer, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Designer, "{InternalName}_var_RightText", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Designer, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Designer, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Designer, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Designer, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Designer, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Designer, "GridKey_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn
	{

		#region Properties (18) 

		#region Exported Properties (2) 

		/// <summary>
		/// Identifies the SDT data item associated with this variable. It can be either a leaf item or one of its parent structures. You can use any format of the property pane and 'SDT' as the description of this property. You can also leave 'SDT' (the internal name of the property) to be used as the description.
		/// </summary>
		[PropertyDesc(CaptionDescriptionProperty = "SDT", LinkSubpropertyName = "Field,Host")]
		public string SDTItem
		{
			get { return base.GetPropertyValue<string>("SDTItem"); }
			set { base.SetPropertyValue<string>("SDTItem", value); }
		}

		#endregion Exported Properties 

		#region Overriden Properties (12) 

		/// <inheritdoc cref="BaseWebDesignerNode.AllowedParentTypes"/>
		public override KBObjectPartItemCollection AllowedParentTypes
		{
			get { return this.GetAllowedParentTypesForControlsInWebDesigner(); }
		}

		/// <inheritdoc cref="BaseWebDesignerNode.AllowedSubTypes"/>
		public override KBObjectPartItemCollection AllowedSubTypes
		{
			get { return this.GetAllowedSubTypesForControlsInWebDesigner(); }
		}

		/// <inheritdoc cref="IncrementalGeneratorNode.Parameters"/>
		protected override bool Parameters
		{
			get { return false; }
		}

		/// <inheritdoc cref="IncrementalGeneratorNode.PublicInternalName"/>
		protected override bool PublicInternalName
		{
			get { return true; }
		}

		/// <inheritdoc cref="IncrementalGeneratorNode.Scope"/>
		protected override bool Scope
		{
			get { return false; }
		}

		/// <inheritdoc cref="IncrementalGeneratorNode.ShowInDataView"/>
		protected override bool ShowInDataView
		{
			get { return false; }
		}

		/// <inheritdoc cref="BaseWebDesignerNode.TagClassAttributePropertyName"/>
		public override string TagClassAttributePropertyName
		{
			get { return Properties.DesignerGeneratedProperties.TagClassAttributePropertyName; }
		}

		/// <inheritdoc cref="IncrementalGeneratorNode.URL"/>
		protected override bool URL
		{
			get { return false; }
		}

		/// <inheritdoc cref="BaseWebDesignerNode.UseThemeTag"/>
		public override bool UseThemeTag
		{
			get { return false; }
		}

		/// <inheritdoc cref="BaseWebDesignerNode.ViewDesignerNode"/>
		public override string ViewDesignerNode
		{
			get { return null; }
		}

		/// <inheritdoc cref="DefaultNodeToolbox.ToolboxItemBitmap"/>
		public override Icon ToolboxItemBitmap
		{
			get { return Jalnora.SELDAZO.Common.Resources.Icons.ToolboxVariable; }
		}
		#endregion Overriden Properties 
		#endregion Properties 

		#region Methods (102)

		#region Overridden Methods (56) 

		/// <inheritdoc cref="BaseWebDesignerNode.AddDependenciesForWebDesigner(Dependencies)"/>
		public override void AddDependenciesForWebDesigner(Dependencies dependencies)
		{
			base.AddDependenciesForWebDesigner(dependencies);
			dependencies.Add(LabelNode.GetDependencies(this));
			dependencies.Add(TextBlockNode.GetDependencies(this));
			dependencies.Add(ControlHasLabelWithLayoutInHeaderGrid());
		}

		/// <inheritdoc cref="BaseWebDesignerNode.AddFatherTypesToDependencies()"/>
		protected override IEnumerable<Type> AddFatherTypesToDependencies()
		{
			yield return typeof(ControlInfoNode);

			// A popover is only a possible parent type for read-only nodes.
			if (Readonly)
			{
				yield return typeof(PopOverNode);
			}
			yield break;
		}

		/// <inheritdoc cref="BaseWebDesignerNode.OnCreated()"/>
		protected override void OnCreated()
		{
			base.OnCreated();

			//The internal name of this node is the AttributeNameOrVariablePropertyName.
			this.AttributeNameOrVariableName = this.InternalName;

			// Automatic property numbering is turned off only for nodes created in the designer;
			// imported nodes keep whatever setting they came with.
			if (!this.IsImport)
			{
				this.AutoNumberProperties = false;
			}
		}

		/// <inheritdoc cref="IWebFormGenerator.OnGenerationStart(WebFormGenerator)"/>
		public override void OnGenerationStart(WebFormGenerator generator)
		{
			base.OnGenerationStart(generator);
			webFormGenerator = generator;
			// Controls and variables are only looked up when an SDT item is set; with an empty
			// SDTItem every field stays null until generation ends.
			if (SDTItem.IsValueTrimNotNullNotEmpty())
			{
				// An unresolved item is reported as an error before any controls are looked up.
				EnsureSDTItem();
				tableContainer = webFormGenerator.WebProject.FindControlByName(Properties.DesignerGeneratedProperties.TableContainerControlName);
				textBlockNodeLabel = webFormGenerator.WebProject.FindControlByName(Properties.DesignerGeneratedProperties.LabelControlName);
				textBlockNodeRequired = webFormGenerator.WebProject.FindControlByName(Properties.DesignerGeneratedProperties.RequiredControlName);
				WebFormVariable = webFormGenerator.WebProject.FindVariableByName(Properties.DesignerGeneratedProperties.VariableFormVariableName);
				RunTimeSelector_TextBlock = webFormGenerator.WebProject.FindControlByName(Properties.DesignerGeneratedProperties.RunTimeSelectorTextBlock);
				// Left text, right text and the help image are looked up only when defined, so
				// these fields may be null and every later use is guarded by the same checks.
				if (HasLeftTextDefined())
				{
					LeftText = webFormGenerator.WebProject.FindControlByName(Properties.DesignerGeneratedProperties.LeftTextControlName);
				}
				if (HasRightTextDefined())
				{
					RightText = webFormGenerator.WebProject.FindControlByName(Properties.DesignerGeneratedProperties.RightTextControlName);
				}
				if (HasContextHelpImageDefined())
				{
					ContextHelpImage = webFormGenerator.WebProject.FindControlByName(Properties.DesignerGeneratedProperties.ContextHelpImageControlName);
				}
			}
		}

		/// <inheritdoc cref="IWebFormGenerator.GenerateChildren(IGenerationScope)"/>
		public override void GenerateChildren(IGenerationScope scope)
		{
			base.GenerateChildren(scope);
			// Theme cell classes and conditional texts are generated only when their properties
			// hold text, so a node without conditions adds nothing here.
			if (!string.IsNullOrEmpty(base.GetPropertyValue<string>(Properties.INodeWithConditionalClassProperties.ConditionalClassesPropertyName)))
			{
				CreateThemeClassTableCell();
			}
			if (!string.IsNullOrEmpty(base.GetPropertyValue<string>(Properties.INodeWithConditionalTextsProperties.ConditionalTextsPropertyName)))
			{
				// The same condition list is scanned once for the left text and once for the right
				// text, and each pass picks up only the entries that match its own control.
				CreateCondTextForControl(this, Properties.INodeWithConditionalTextsProperties.ConditionalTextsPropertyName, ControlNodeProperties.LeftText);
				CreateCondTextForControl(this, Properties.INodeWithConditionalTextsProperties.ConditionalTextsPropertyName, ControlNodeProperties.RightText);
			}
		}

		/// <inheritdoc cref="IWebFormGenerator.GenerateHtmlPreview(IGenerationScope, XmlElement)"/>
		public void GenerateHtmlPreview(IGenerationScope scope, XmlElement element)
		{
			WebFormGeneratorUtilities.CreateElement(element, scope.Document, "div", WebFormGeneratorUtilities.GetObjectDescription(this));
		}

		/// <inheritdoc cref="BaseDesignerNode.GetDefaultValue(string)"/>
		public override object GetDefaultValue(string propName)
		{
			// Prop "Visible" default value
			if (propName == (Properties.DesignerGeneratedProperties.VisiblePropertyName))
			{
				if (this.SDTItem.IsValueTrimNotNullNotEmpty())
				{
					LeafItem<SDTItemEntity> SDTItemRef;
					bool ok = this.TryGetSDTStructureItem(out SDTItemRef);
					// A Visible default of false is considered only for structure items that are
					// not plain variables; plain variables and items that cannot be resolved fall
					// through to true.
					if (ok && (SDTItemRef.Item.Type != Jalnora.Genexus.Common.KBObjectReferenceType.NonSDT))
					{
						//If data item is not required
						if (!SDTItemRef.Item.Required)
						{
							//If data item is currently hidden imported and there are no currenty conditions defined for controlprops, visible can have the value False as default (=in desmode) 
							if (IsDataItemCurrentlyImportedHidden())
							{
								return false;
							}
							else
							{
								// Items whose structure belongs to a transaction default to hidden
								// when they are not required.
								if (SDTItemRef.Root.GetParent<TransactionDesignPart>() != null)  //For transaction levels default visible = false
								{
									return false;
								}
							}
						}
					}
					return true;
				}
				else
				{
					return base.GetDefaultValue(propName);
				}
			}
			else
			{
				return base.GetDefaultValue(propName);
			}
		}

		/// <inheritdoc cref="IWebFormGenerator.GetHtmlReference(IGenerationScope, string)"/>
		public string GetHtmlReference(IGenerationScope scope, string suffix)
		{
			return null;
		}

		/// <inheritdoc cref="IWebFormGenerator.OnGenerationEnd(WebFormGenerator)"/>
		public override void OnGenerationEnd(WebFormGenerator generator)
		{
			base.OnGenerationEnd(generator);
			// Every reference taken in OnGenerationStart is released here so a node never carries
			// controls from one generation into the next.
			webFormGenerator = null;
			tableContainer = null;
			textBlockNodeLabel = null;
			LeftText = null;
			RightText = null;
			ContextHelpImage = null;
			textBlockNodeRequired = null;
			WebFormVariable = null;
			RunTimeSelector_TextBlock = null;
		}

		/// <inheritdoc cref="IWebFormGenerator.OnGenerationScopeEnd(IGenerationScope)"/>
		public override void OnGenerationScopeEnd(IGenerationScope scope)
		{
			base.OnGenerationScopeEnd(scope);
			// Si no se puede aplicar el tema, restauramos el clase original agregado durante el generador.
			// Created by ThemeTableCell.
			if (scope.IsSupportedObject<TableCell>("ThemeTableCell") && !DesignerAppliesTheme(scope))
			{
				if (PropertyExist(Jalnora.Genexus.Common.eWebProperty.Class))
				{
					TableCell cell = scope.GetObject<TableCell>(InternalName, true);
					cell.SetPropertyValue(Jalnora.Genexus.Common.eWebProperty.Class, this.GetPropertyValue(Jalnora.Genexus.Common.eWebProperty.Class));
					cell = scope.GetObject<TableCell>("ThemeTableCell", true);
					cell.SetPropertyValue(Jalnora.Genexus.Common.eWebProperty.Class, this.GetPropertyValue(Jalnora.Genexus.Common.eWebProperty.Class));
				}
			}
		}

		#endregion Overridden Methods 

		#region Newly Introduced Methods (25) 

		/// <summary>
		/// Returns the variables declared by this node: the visibility variable, the grid key,
		/// the row selection variable and the selection summary variable, when each of them applies.
		/// </summary>
		/// <param name="varParts">The variables part where the variables are created.</param>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			// The visibility variable is declared only for visible nodes whose visibility can
			// change at runtime.
			if (Visible && NeedsIsVisibleVariable())
			{
				Variable isVisibleVariable = new Variable(varParts);
				isVisibleVariable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(isVisibleVariable, "IsVisibleSDTVariable");
			}

			// The grid key, row selection and summary variables take their type from the SDT item,
			// so they follow that item's definition.
			if (SelectedKey && NeedShowGridKey)
			{
				Variable gridKeyVariable = new Variable(varParts);
				DefineVariableBasedOnSDTITem(gridKeyVariable);
				yield return new FormVariable(gridKeyVariable, "GridKeySDT");
			}

			if (GenerateRowSelectionVariable)
			{
				Variable rowSelectionVariable = new Variable(varParts);
				DefineVariableBasedOnSDTITem(rowSelectionVariable);
				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}

			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			// The summary variable exists only inside a grid that lists this item in its selection
			// summary.
			if (gridNode != null && gridNode.ContainsGridItemInSummary(this))
			{
				Variable selectionSummaryVariable = new Variable(varParts);
				DefineVariableBasedOnSDTITem(selectionSummaryVariable);
				yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
			}
		}

		private void CreateThemeClassTableCell()
		{
			string defaultClass = GetDefaultThemeClassForTableCell();
			Action<string, object> defaultPropValueSetter = delegate (string s, object o) { webFormGenerator.WebProject.DefaultValues.SetDefaultPropertyValue(webFormGenerator.Scope, "ThemeTableCell", "ThemeTableCell:" + s, o); };
			Action<string> reseter = delegate (string s) { webFormGenerator.WebProject.DefaultValues.ResetDefaultPropertyValue(webFormGenerator.Scope, "ThemeTableCell", "ThemeTableCell:" + s); };

			// The theme cell default is only touched at the top-level scope or when the parent
			// scope is a table cell; in any other nesting the existing default is left as it is.
			if (webFormGenerator.Scope.Count == 1 || (webFormGenerator.Scope.Parent as TableCell) != null)
			{
				// An empty default class resets the default value instead of setting an empty one,
				// so a class left over from an earlier node is not carried forward.
				if (!string.IsNullOrEmpty(defaultClass))
				{
					defaultPropValueSetter("Class", defaultClass);
				}
				else
				{
					reseter("Class");
				}
			}
		}

		private string GetDefaultThemeClassForTableCell()
		{
			var themeNodeHelper = new ThemeNodeHelper<SDTVariableNode>(this);
			List<object> args = [themeNodeHelper, defaultClassGetter, allClassesGetter, LookInAllThemesAttribute.GetMode(this, Properties.INodeWithConditionalClassProperties.ThemeClassPartPropertyName, Properties.INodeWithConditionalClassProperties.ConditionalClassesPropertyName, Properties.INodeWithConditionalClassProperties.ThemePropertyName)];
			// The call goes through the themed node helper by method name, so the argument list
			// must match that method's parameters in order.
			return (string)CallThemeMethodIfAvailableInThemedNode(nameof(GetDefaultThemeClassForBlockControl.GetDefaultClass), args);
		}

		private bool DesignerAppliesTheme(IGenerationScope scope)
		{
			var themeNodeHelper = new ThemeNodeHelper<SDTVariableNode>(this);
			List<object> args = [themeNodeHelper, webFormGenerator, defaultClassGetter, allClassesGetter, scope, false, LookInAllThemesAttribute.GetMode(this, Properties.INodeWithConditionalClassProperties.ThemeClassPartPropertyName, Properties.INodeWithConditionalClassProperties.ConditionalClassesPropertyName, Properties.INodeWithConditionalClassProperties.ThemePropertyName)];
			// The argument order must match DesignerAppliesTheme's parameters; the false value is
			// passed as one of them.
			return (bool)CallThemeMethodIfAvailableInThemedNode(nameof(AddWebThemeClasses.DesignerAppliesTheme), args);
		}

		/// <summary>
		/// This method is invoked in order to add generated controls and variables to the generated output of GridNode and GridTableNode.
		/// </summary>
		/// <param name="childScope">The generation scope used during OnGenerationStart</param>
		/// <param name="generator">The web form generator to use if controls or variables are needed.</param>
		public void GenerateControlsAndVariablesInGrid(IGenerationScope childScope, WebFormGenerator generator)
		{
			if (SDTItem.IsValueTrimNotNullNotEmpty())
			{
				GenerateLabelControls(childScope, textBlockNodeLabel, textBlockNodeRequired);
				CreateTableControl(childScope, tableContainer, webFormGenerator, InnerContainerInternalName);
				CreateControlAndVisualBindVariable(childScope, WebFormVariable, tableContainer, false);
				//Este metodo se ejecuta 2 veces en el generador.
				//1ra vez: hay que generar las variables para que ni bien se genere la grid estas funcionen bien como parámetros de la grilla del lado del servidor.
				//2da vez: Estamos en una grilla dentro de otra grilla y lo primero que hace el generador interno(que genera esas variables que son parámetros de la grilla) es llamar a FindVariableByName que nos dá el objeto y no se bindean esas variables en el evento resfresh.
				//Como las variables fueron agregadas dentro del evento "Start" del grid estas no se bindean al evento "Refresh".
				//Para ello aqui decidimos si generar la declaración o no en función de la cantidad de scopes.
				//Esto vale para estas variables(del tipo SDT)
				if (generator.Scope.Count == 1 || (generator.Scope.Parent as EventGenerationScope) != null)
				{
					GenerateVariables(childScope);
				}
				GenerateRequired(childScope, textBlockNodeRequired);
				GenerateRunTimeSelectorTextBlockInGrid(childScope, RunTimeSelector_TextBlock, WebFormVariable, this);
			}
		}

		/// <summary>
		/// This method is invoked in order to add RunTime property to the generated output of GridNode and GridTableNode.
		/// </summary>
		/// <param name="scope">The generation scope used during OnGenerationStart</param>
		public void GenerateRunTimeInGrid(IGenerationScope scope)
		{
			if (IsVariable)
			{
				//When the variable is declared in a grid, the variable needs to be initialized. But only once, not in each row.
				//RunTime is not the best place to initialize a variable, but we don't have another place where we can do this.
				//The event Start is empty when the Grid form (the related webform) is invoked from this Grid. This is a problem only when is a static grid, because
				//in this case the RunTime code is generated inside the event Load. This happens because the prop Fill is True in the Grid's sections.
				//For this particular case, we are going to get the generated code for the event Start and add it to the Load.
				//Later, other generators will remove this code from the generated Load.
				if (webFormGenerator.LoadIncludeStaticGridEvents && !CommonHelpers.GetLayout(this).IsDynamicGrid())
				{
					IClassEventHandler eventHandler = scope.GetObject<IClassEventHandler>(CommonConstants.StartEvent);
					string generatedRunTime = string.Concat(eventHandler.Method.Source, Environment.NewLine, "/* End Code Block */");
					string varName = WebFormVariable.GetPropertyValue<string>(Properties.DesignerGeneratedProperties.NamePropertyName);
					// The rewrite only happens when the generated Start code contains both the
					// emptiness test for this variable and the SDT data marker; otherwise the
					// Start event is left untouched and only the normal runtime code is generated.
					if (generatedRunTime.Contains("!!(" + varName + " != Null()) && gx_empty_" + varName + " == 1)") && generatedRunTime.Contains("datosSDT"))
					{
						// The visibility test on the variable is replaced by a constant true so
						// the initialization block runs unconditionally once it is moved out of
						// Start; the IndexOf calls below look for "if (true))", so both strings
						// must change together.
						string tmpRunTime = generatedRunTime.Replace("!!(" + varName + " != Null()) && gx_empty_" + varName + " == 1)", "(true))");
						//Here we strip the generated code for geting only the generated code for the variable initialization
						var initCode = tmpRunTime.Substring(tmpRunTime.IndexOf("if (true))"));
						//We change 'Start' for 'this.e11501_client();' now and 'Load' later.
						initCode = initCode.Replace(CommonConstants.StartEvent, "e11501_client();");
						// The offset 53 skips past the matched visibility test so that the code
						// after it is kept while the original test itself is dropped; it only
						// works while that test text has this exact length, so changing the
						// matched string means recounting this number.
						tmpRunTime = tmpRunTime.Substring(0, tmpRunTime.IndexOf("if (true))")) + initCode.Substring(initCode.IndexOf("{")) + generatedRunTime.Substring(generatedRunTime.IndexOf("!!(" + varName + " != Null()) && gx_empty_" + varName + " == 1)") + 53);
						// The Start event is cleared before being redefined so the rewritten code
						// replaces the original instead of being added next to it.
						scope.ClearEvent(CommonConstants.StartEvent);
						scope.DefineEvent(CommonConstants.StartEvent, new ClassEventHandler(tmpRunTime, CommonConstants.StartEvent, CommonConstants.ClientLanguage));
						ISourcePart internalTask = webFormGenerator.WebProject.Instance() as ISourcePart;
						var tmp = internalTask.Sources.Load(Jalnora.Genexus.Common.SourceCode.ClientLanguage);
						// The loaded source is inserted at the front only when it is not already
						// in the list, so sources already present are not added twice.
						if (!internalTask.Sources.Contains(tmp))
						{
							internalTask.Sources.Insert(0, tmp);
						}
					}
				}
				TryGenerateRunTime(scope);
			}
		}

		/// <summary>
		/// This method ensures that if a not existing SDT item is graphically removed from the call/combo that is still linked to the SDTItem will break the processing for the Webpanel generation.
		/// </summary>
		protected void EnsureSDTItem()
		{
			LeafItem<SDTItemEntity> SDTItem;
			bool foundItem = this.TryGetSDTStructureItem(out SDTItem);
			if (!foundItem)
			{
				// The message receives both the out value and the property text, so the error
				// shows the configured name even when nothing was found.
				Error(string.Format(Messages.SDTItemIsNotDefined, SDTItem, this.SDTItem), this.ObjectDesc, this, Properties.DesignerGeneratedProperties.SDTItemPropertyName);
			}
		}

		/// <summary>
		/// This method abstracts the logic for generating controls and variables, in webpanels and grids.
		/// It is called only in webpanels, for grid we do something different so we search if it is in a grid
		/// and avoid the call.
		/// </summary>
		protected virtual void GenValueArgsForGinstance()
		{
			LeafItem<SDTItemEntity> SDTItemRef;
			bool ok = this.TryGetSDTStructureItem(out SDTItemRef);
			// Labels and texts are generated only when a label control was found, but parent
			// notification, variables and runtime code still run for every structure item that is
			// not a plain variable.
			if (ok && SDTItemRef.Item.Type != Jalnora.Genexus.Common.KBObjectReferenceType.NonSDT)
			{
				if (textBlockNodeLabel != null)
				{
					GenerateLabelControlsForGinstance(textBlockNodeLabel, textBlockNodeRequired, RunTimeSelector_TextBlock);
					GenerateRequired(webFormGenerator.Scope, textBlockNodeRequired);
					if (HasLeftTextDefined())
					{
						LeftText.VisibleToPropertyValue(Properties.DesignerGeneratedProperties.LeftTextVisiblePropertyName, Properties.DesignerGeneratedProperties.TextPropertyName, () => GenerateLeftText(webFormGenerator.Scope, LeftText));
					}
					if (HasRightTextDefined())
					{
						RightText.VisibleToPropertyValue(Properties.DesignerGeneratedProperties.RightTextVisiblePropertyName, Properties.DesignerGeneratedProperties.TextPropertyName, () => GenerateRightText(webFormGenerator.Scope, RightText));
					}
					if (HasContextHelpImageDefined())
					{
						GenerateContextHelpImage(webFormGenerator.Scope, ContextHelpImage);
					}
				}
				
				//This method is used to notify that a control has been created,
				//so the parent block control can update the collection of child controls to find.
				ControlInfoNode.NotifyParentBlock(this, webFormGenerator.Scope, tableContainer, webFormGenerator);

				GenerateVariables(webFormGenerator.Scope);
				TryGenerateRunTime(webFormGenerator.Scope);
			}
		}

		/// <summary>
		/// Determines if this node needs an 'IsVisible' variable, which is necessary if the variable is hidden either
		/// because an attribute condition or a &lt;controlprop&gt; 'Visible' condition is defined.
		/// </summary>
		/// <returns></returns>
		public override bool NeedsIsVisibleVariable()
		{
			// An imported hidden item or a controlprop condition that hides the node is enough to
			// need the variable, whatever the base class decides.
			if (IsDataItemCurrentlyImportedHidden() || HasControlPropsVisibleFalseCondtionDefined())
			{
				return true;
			}
			else
			{
				return base.NeedsIsVisibleVariable();
			}
		}

		/// <summary>
		/// Indicates whether is a variable in the SDT.
		/// </summary>
		public bool IsVariable
		{
			get
			{
				// The result is cached in isVariable and is only computed when SDTItem has text;
				// with an empty SDTItem it stays null and the property returns false without
				// caching, so a later value is still picked up.
				if (isVariable == null && this.SDTItem.IsValueTrimNotNullNotEmpty())
				{
					LeafItem<SDTItemEntity> SDTItem;
					bool ok = this.TryGetSDTStructureItem(out SDTItem);
					if (ok)
					{
						isVariable = (SDTItem.Item.Type == Jalnora.Genexus.Common.KBObjectReferenceType.NonSDT);
					}
					else
					{
						isVariable = false;
					}
				}
				// Comparing with true maps both null and false to false.
				return isVariable == true;
			}
		}

		/// <summary>
		/// FormVariable for this node. This variable will keep the value in the view (defined in this node or defined in the code).
		/// </summary>
		/// <remarks>To get the view variable for a control use this property, this property will return a FormVariable instance.</remarks>
		/// <returns>
		/// Attribute that represents the view variable or null if the view variable is not created.
		/// </returns>
		private FormVariable WebFormVariable { get; set; }

		/// <summary>
		/// Add an error to the scope if a SDT has the property "Multiple" as "True" and the subtype node has the "RowSelection" set to "On"
		/// </summary>
		/// <param name="childScope"></param>
		public void ContainSDTWithSelectMultiple(IGenerationScope childScope)
		{
			LeafItem<SDTItemEntity> SDTItem;
			bool ok = this.TryGetSDTStructureItem(out SDTItem);
			if (ok && this.IsVariable == false)
			{
				SDTStructurePart sdtStructurePart = SDTItem.Root;
				// The check only applies to collection structures under a parent with single row
				// selection.
				if (sdtStructurePart.Root.IsCollection == true)
				{
					ISelectionNode parentNode = this.GetParent<ISelectionNode>();
					// parentNode comes from GetParent and is used without a null check, so this
					// node must sit under an ISelectionNode.
					if (!string.IsNullOrWhiteSpace(SDTItem.Name) && parentNode.RowSelection == eRowSelection.OnSingle)
					{
						childScope.Errors.Add(new GeneratorException(string.Format(Messages.ContainSDTWithSelectMultiple,
							Properties.ExportedProperties.RowSelectionPropertyName,
							eRowSelection.OnSingle,
							Properties.ExportedProperties.SDTItemPropertyName,
							SDTItem.Name,Properties.DesignerGenerationProperties.MultipleSelection), 
							this.ObjectDesc,
							(IObjectNode) parentNode));
					}
				}
			}
		}
		/// <summary>
		/// Returns the internal name of the inner container
		/// </summary>
		/// <returns></returns>
		public string GetInnerContainerInternalName()
		{
			return InnerContainerInternalName;
		}

		/// <summary>
		/// This method returns all available classes based on the conditional classes
		/// defined in the designer properties. If propertyToFind parameter has a value, instead
		/// of return all the conditional classes, returns all available classes for the property.
		/// </summary>
		/// <param name="propertyToFind">Name of the property to find.</param>
		/// <returns>
		/// Returns all available classes based on the conditional classes defined in the designer properties.
		/// </returns>
		public IEnumerable<string> GetAvailableConditionalColumnClasses(string propertyToFind = "")
		{
			IEnumerable<string> conditionalClasses = null;
			string condClasses = ((ControlInfoNode)this).GetConditionalClasses();

			// With no conditional classes the method returns null, not an empty sequence.
			if (condClasses.IsValueTrimNotNullNotEmpty())
			{
				List<string> classesPerProperty = new List<string>();
				// Splitting on both newline characters produces empty entries between them; those
				// are dropped.
				conditionalClasses = condClasses.Split(Environment.NewLine.ToCharArray()).Where(it => it != string.Empty);
				if (!propertyToFind.IsValueTrimNotNullNotEmpty())
				{
					var settings = webPanelBuilderGenEnvironment.Model.StandardClasses.Get<WebPanelDesignerSettings>();

					IEnumerable<ConditionalClass> addedConditionalClasses = settings.AvailableConditionalClasses.Select(it => it as ConditionalClass);

					// Each entry has the form "prefix:Property=value"; the part before '=' and
					// after the last ':' is the property name, so "Cond:Class=Red" gives "Class".
					IEnumerable<string> conditonalClassStringArray = conditionalClasses.Select(it => it.Split('=')[0].Split(':').Last());

					foreach (string className in conditionalClasses)
					{
						string propName = className.Split('=')[0].Split(':').Last();
						// Gets only the first item added using the conditions, but check if it is in the list of "Columns" properties.
						if (addedConditionalClasses.Where(it => it != null &&
													it.Property.Name == propName &&
													it.Condition.Split(' ').First() == it.Condition.Split(' ').Last() &&
													!it.ConditionParters.Any(itc => conditonalClassStringArray.Contains(itc.AttPropToCompare)))
													.Any())
						{
							classesPerProperty.Add(className);
						}
					}
				}
				else
				{
					// Add the propery only if not exists. Property condition only has one condition.
					if (!classesPerProperty.TryFirst(it => it.Contains(propertyToFind), out string existingClass))
					{
						classesPerProperty.Add(conditionalClasses.Where(it => it.Split('=')[0].Split(':').Last() == propertyToFind).FirstOrDefault());
					}
				}

				conditionalClasses = classesPerProperty;
			}

			return conditionalClasses;
		}

		/// <summary>
		/// This method generate the table cell thet container all available classes thet need to be applied.
		/// </summary>
		/// <param name="nodeProperty">Name of the property.</param>
		/// <param name="controlProperty">Control property that thet have to be set.</param>
		private void CreateCondTextForControl(IWebPanelProperties node, string nodeProperty, Enum controlProperty)
		{
			string cond = node.GetPropertyValue<string>(nodeProperty);

			if (cond.IsValueTrimNotNullNotEmpty())
			{
				foreach (var item in cond.Split(System.Environment.NewLine.ToCharArray()))
				{
					if (item != string.Empty)
					{
						string condType = item.Split('=')[0];
						// Every non-empty line must contain '='; a line without one throws here.
						string textToApply = item.Split('=')[1];
						if (VariableNameProcessingTools.IsBetweenQuotes(textToApply))
						{
							textToApply = VariableNameProcessingTools.Unquote(textToApply);
						}

						if (condType == nodeProperty + ":" + LeftRightTextControlNode.TextPropertyName && ControlNodeProperties.LeftText.Equals(controlProperty))
						{
							var textBlockNode = webFormGenerator.WebProject.FindControlByName(Properties.DesignerGeneratedProperties.LeftTextControlName);
							webFormGenerator.WebProject.DefaultValues.SetDefaultPropertyValue(webFormGenerator.Scope, "LeftTextConditional", Properties.DesignerGeneratedProperties.TextPropertyName, ((ControlInfoNode)this).GetThemeClass(textToApply + ":Text"));
							webFormGenerator.TryGenerateRunTimeCall(specialRunTimeForLeftText, webFormGenerator.Scope, textBlockNode, "LeftTextConditional");
						}
						else if (condType == nodeProperty + ":" + LeftRightTextControlNode.TextPropertyName && ControlNodeProperties.RightText.Equals(controlProperty))
						{
							var textBlockNode = webFormGenerator.WebProject.FindControlByName(Properties.DesignerGeneratedProperties.RightTextControlName);
							webFormGenerator.WebProject.DefaultValues.SetDefaultPropertyValue(webFormGenerator.Scope, "RightTextConditional", Properties.DesignerGeneratedProperties.TextPropertyName, ((ControlInfoNode)this).GetThemeClass(textToApply + ":Text"));
							webFormGenerator.TryGenerateRunTimeCall(specialRunTimeForRightText, webFormGenerator.Scope, textBlockNode, "RightTextConditional");
						}
						else if (condType == "ThemeClass:" + ThemeClassHelper.SpecialClasses.ToolTip)
						{
							var toolTipManager = webFormGenerator.WebProject.FindControlByName("BootstrapToolTipManager");
							if (toolTipManager != null)
							{
								bool isVar = false;
								string toolTipValue = textToApply.Trim();
								// A leading '&' marks the tooltip value as a variable name, which
								// is passed without the '&'.
								if (toolTipValue.StartsWith("&"))
								{
									isVar = true;
									toolTipValue = toolTipValue.Substring(1);
								}
								webFormGenerator.TryGenerateRunTimeCall(specialRunTimeForToolTipAttributes, webFormGenerator.Scope, this.GetThemeClassOwnerNode(), "ToolTipAttributes", toolTipManager, toolTipValue, isVar);
							}
						}
					}
				}
			}
		}

		#endregion Newly Introduced Methods 

		#endregion Methods 
	}
}
