/*
 * Partial definition of a layout-content designer node that takes part in web panel generation. It
 * contributes method and variable definitions, form-generation hooks, property visibility and
 * defaults, and the names of controls tied to its parent grid. Method generation and slot analysis
 * share one rule: an action definition counts as used only when one of this node's LayoutActions
 * points to its slot and a handled designer-event callable method names it. The listing content
 * view skips all of this. GetUsedSlots fills caller-owned name and action collections through the
 * per-variable GetUsedActionsName overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.CodeGenerator;
using System.Diagnostics.CodeAnalysis;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.CodeParser;
using Jalnora.SELDAZO.Common.Wrappers;
using Jalnora.SELDAZO.Common.Types.ComplexTypes.Style;
using Artech.Common.Diagnostics;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LayoutContent", CaptionProperties = "DynamicLayout", InternalNameVisible = false, ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Invisible, ControlVisibilityType_Enum.Never, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Never, "{InternalName}_SDT", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.SubroutineVoid, MethodVisibilityType_Enum.None, "\'ToggleContentView_{InternalName}\'",true)]
	public partial class LayoutContentNode : BaseDesignerNode, IDynamicMethodsGenerator,
		IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent,
		ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties, IGridElementContent
	{
		#region IAbstractFormGenerator Members

		/// <summary>
		/// No wrapping tag is produced for this node, so it adds no element of its own to the form.
		/// </summary>
		string IAbstractWebFormGenerator.TagName
		{
			get { return null; }
		}

		IEnumerable<string> IAbstractWebFormGenerator.CssClasses
		{
			get { return Enumerable.Empty<string>(); }
		}


		/// <summary>
		/// Gathers the control method definitions of every descendant that implements this
		/// interface, flattened into one sequence. The query is deferred, so descendants are read
		/// when the caller enumerates.
		/// </summary>
		IEnumerable<ControlDefinition> IAbstractWebFormGenerator.ControlMethodDefinitions
		{
			get
			{
				IEnumerable<ControlDefinition> childDefinitions = this.GetDescendantsOfType(typeof(IAbstractWebFormGenerator)).SelectMany(x =>
					((IAbstractWebFormGenerator)x).ControlMethodDefinitions);
				return childDefinitions;
			}
		}

		/// <summary>
		/// This getter and the next two return null rather than an empty sequence, unlike
		/// CssClasses.
		/// </summary>
		IEnumerable<ControlDefinition> IAbstractWebFormGenerator.ControlMembersDefinitions
		{
			get { return null; }
		}

		IEnumerable<ControlDefinition> IAbstractWebFormGenerator.ScriptMethodDefinitions
		{
			get { return null; }
		}

		IEnumerable<BaseDesignerNode> IAbstractWebFormGenerator.StyleList
		{
			get { return null; }
		}

		#endregion

		#region IMethodsGenerator Members

		IEnumerable<MethodDefinition> IMethodsGenerator.MethodDefinitions
		{
			get
			{
				// In the listing view no methods are produced at all: the result is null, not an
				// empty list.
				if (this.Content == ContentView.Listing) return null;

				// The list and the returned names start with the actions found directly on this
				// node. Each used variable definition then appends the actions it infers, through
				// the same two collections.
				List<LayoutDefinitionActionNode> usedActions = new List<LayoutDefinitionActionNode>();
				var usedActionsNames = GetUsedActionsName(usedActions);

				// Keeps the variable definitions whose InternalName equals the LayoutSlotName of
				// one of this node's LayoutVariables. ToArray evaluates the filter once before the
				// loop.
				IEnumerable<LayoutDefinitionVariableNode> usedVariablesDefinitions = LayoutVariablesDefinitions.Where(v => this.LayoutVariables.Any(@var => v.InternalName == @var.LayoutSlotName)).ToArray();


				foreach (LayoutDefinitionVariableNode var in usedVariablesDefinitions)
					GetUsedActionsName(var, usedActionsNames, usedActions);

				// The same definition can be reached from this node and from several variables, so
				// repeats are removed with the default equality comparer before their methods are
				// gathered.
				usedActions = usedActions.Distinct().ToList();

				var definitions = usedActions.Select(x => ((IMethodsGenerator)x).MethodDefinitions).ToList();

				// Actions that report no method definitions yield null and are dropped here rather
				// than flattened.
				IEnumerable<IEnumerable<MethodDefinition>> localMethodNames =
					definitions.Where(x => x != null);

				List<MethodDefinition> thisDefinitions = new List<MethodDefinition>();
				thisDefinitions.AddRange(localMethodNames.SelectMany(x => x));
				// The protected Validate subroutine is appended even when no action was used, so
				// outside the listing view the result always holds at least this one method. Its
				// GeneXus body comes from GetValidationCode.
				thisDefinitions.Add(
					new MethodDefinition(MethodType_Enum.SubroutineVoid, MethodVisibilityType_Enum.Protected, "Validate", @"Validate",
				GetValidationCode(this),
				true, null, SourceCodeLanguage.GeneXus));

				return thisDefinitions;
			}
		}

		#endregion
		#region IVariablesGenerator Members

		IEnumerable<VariableDefinition> IVariablesGenerator.Variables
		{
			get
			{
				// Declares two private variables: a boolean that starts as "false" and a
				// varchar(20) that starts empty. The predicate passed to each returns false for
				// any input.
				return new VariableDefinition[]
				{
					new VariableDefinition("&DynamicLayoutEvent", "boolean", "false", VariableType_Enum.Private, "Dynamic Layout Event", s => false),
					new VariableDefinition("&DynamicLayoutLayout", "varchar(20)", "",  VariableType_Enum.Private, "Layout to Use", s => false),
				};
			}
		}

		IEnumerable<VariableDefinition> IDynamicVariablesGenerator.Variables(GxObjectBase webPanel)
		{
			return null;
		}

		#endregion

		#region IContentPageProperties Members

		/// <summary>
		/// Falls back to a new empty ContentPageProperties when the part is not a web panel part or
		/// has no Layout. Otherwise it reads the layout's property through an 'as' cast, which
		/// yields null if the stored value has another type.
		/// </summary>
		ContentPageProperties IContentPageProperties.ContentPageProperties(DesignerPart part)
		{
			WebPanelDesignerPart wpPart = part as WebPanelDesignerPart;
			if (wpPart == null)
				return new ContentPageProperties();
			LayoutNode layout = wpPart.Layout;
			if (layout == null)
				return new ContentPageProperties();
			return layout.GetProperty(Jalnora.SELDAZO.WebPanelBuilderGen.NodeConstants.Pr_ContentPageProperties) as ContentPageProperties;
		}
		#endregion

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// ExpandableColumns and ResponsiveFooter are hidden for this node; every other property
		/// stays visible.
		/// </summary>
		bool INodeIsVisibleProperty.IsVisibleProperty(UDM.Property property)
		{
			if (property.Definition.Name == NodeConstants.Pr_ExpandableColumns ||
				property.Definition.Name == NodeConstants.Pr_ResponsiveFooter)
				return false;

			return true;
		}
		#endregion

		#region ICanDeleteChildNode Members

		/// <summary>
		/// No child node can be deleted from this node, whatever its type.
		/// </summary>
		bool ICanDeleteChildNode.CanDelete(BaseDesignerNode child)
		{
			return false;
		}

		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// HasChangeView defaults to true only while DynamicLayout is null or empty. Every other
		/// property gets no default from this node.
		/// </summary>
		object INodeGetDefaultValue.GetDefaultValue(UDM.Property p)
		{
			if (p.Definition.Name == NodeConstants.Pr_HasChangeView)
				return string.IsNullOrEmpty(this.DynamicLayout);
			return null;
		}

		#endregion

		/// <summary>
		/// Iterator, so the parent grid is looked up only when enumeration starts. Names are
		/// yielded in a fixed order: paging container, grid settings container, then the left and
		/// right associated values when those properties are defined. For example, a grid that only
		/// generates paging yields just its paging container name.
		/// </summary>
		public IEnumerable<string> GetGridAssociatedControls()
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			if (grid.ShouldGeneratePaging())
				yield return IGridExtensions.PagingControlContainerName(grid.InternalName);
			if (grid.ShouldGenerateGridSettings())
				yield return IGridExtensions.GridSettingsControlContainerName(grid.InternalName);
			if (grid.IsPropertyDefined("Grid-Associated (Left)"))
				yield return (string)grid.GetProperty("Grid-Associated (Left)");
			if (grid.IsPropertyDefined("Grid-Associated (Right)"))
				yield return (string)grid.GetProperty("Grid-Associated (Right)");
		}

		public HashSet<string> GetUsedSlots(DesignerPart part, List<LayoutDefinitionActionNode> usedActions, HashSet<string> usedActionsNames)
		{
			HashSet<string> usedSlots = new HashSet<string>();
			// Only the action list is cleared; the names set keeps whatever the caller put in it.
			// In the listing view the list stays empty.
			usedActions.Clear();
			if (this.Content == ContentView.Listing)
			{
				WebPanelDesignerPart wpart = part as WebPanelDesignerPart;
				RuntimeLayoutNode layout = this.GetRuntimeLayoutNode(wpart);
				if (layout != null)
				{
					// The listing view takes its slots from the runtime layout's slots-in-use
					// property. With no runtime layout the empty set is returned.
					usedSlots = (HashSet<string>)layout.GetCompositeProperty(NodeConstants.Pr_WebFormSlotsInUse);
				}
			}
			else
			{
				IEnumerable<LayoutDefinitionVariableNode> usedVariablesDefinitions =
					LayoutVariablesDefinitions.Where(v => this.LayoutVariables.Any(@var => v.InternalName == @var.LayoutSlotName));
				//Me fijo a qué slots estan embebidas las variables
				usedSlots.UnionWith(this.LayoutVariables.Where(lv => !string.IsNullOrEmpty((string)lv.LayoutSlotName)).Select(lv => (string)lv.LayoutSlotName));
				//Me fijo a qué slots estan embebidas las acciones
				usedSlots.UnionWith(this.LayoutActions.Where(la => !string.IsNullOrEmpty((string)la.LayoutSlotName)).Select(la => (string)la.LayoutSlotName));
				//Me fijo a qué slots estan embebidas las images
				usedSlots.UnionWith(this.LayoutImages.Where(i => !string.IsNullOrEmpty((string)i.LayoutSlotName)).Select(i => (string)i.LayoutSlotName));
				//Me fijo a qué slots estan embebidas los textblocks
				usedSlots.UnionWith(this.LayoutTextBlocks.Where(tb => !string.IsNullOrEmpty((string)tb.LayoutSlotName)).Select(tb => (string)tb.LayoutSlotName));
				//Me fijo si me falta alguna definición que venga de la tabulacion o de la grilla
				IEnumerable<string> missingUnembeddedVariablesDefinitions = LayoutVariablesDefinitions.Where(lv => string.IsNullOrEmpty((string)lv.LayoutSlotName) || !usedSlots.Contains((string)lv.LayoutSlotName)).Select(x => x.InternalName);
				// The missing-definitions query is deferred and reads usedSlots, so it must run
				// here, after all four unions. A definition with no slot, or whose slot no
				// variable, action, image or textblock filled, is added to the matched ones. A
				// definition may appear twice; the HashSet of names absorbs that repeat.
				usedVariablesDefinitions = usedVariablesDefinitions.Concat(
					LayoutVariablesDefinitions.Where(x => missingUnembeddedVariablesDefinitions.Contains(x.InternalName))
				).ToArray();
				foreach (LayoutDefinitionVariableNode var in usedVariablesDefinitions)
					GetUsedActionsName(var, usedActionsNames, usedActions);

			}
			return usedSlots;
		}

		#region GetUsedActionsName

		/// <summary>
		/// Collects the action definitions used through the given node's designer-event callable
		/// methods, then through this node's used textblock and image definitions. Names go to
		/// names and definitions to usedActions, with no de-duplication.
		/// </summary>
		void GetUsedActionsName(BaseDesignerNode node, List<string> names, List<LayoutDefinitionActionNode> usedActions)
		{
			if (this.Content == ContentView.Listing) return;

			IEnumerable<LayoutDefinitionActionNode> usedActionsDefinitions =
				LayoutActionsDefinitions.Where(a => this.LayoutActions.Any(actDef => a.InternalName == actDef.LayoutSlotName));

			HandlerNames h = new HandlerNames();
			List<string> usedDefinitionActionsNamesFromActionsUsedInExpressions = new List<string>();
			node.GetCallableMethods(m => m is MethodDefinitionFromActionNode &&
				h.HandlesEvent(((MethodDefinitionFromActionNode)m).EventUsed, MethodDefinitionFromActionNode.DesignerEventHandler)).ToList().ForEach(x =>
					{
						if (x is MethodDefinitionFromActionNode)
						{
							if (((MethodDefinitionFromActionNode)x).NodeSource is LayoutActionNode)
								if (usedActionsDefinitions.Any(actDef => actDef.InternalName == ((MethodDefinitionFromActionNode)x).DesignerName))
									usedDefinitionActionsNamesFromActionsUsedInExpressions.Add(((MethodDefinitionFromActionNode)x).DesignerName);
						}
					});

			IEnumerable<LayoutDefinitionActionNode> usedActionsWithDefinitionByExpression =
				usedActionsDefinitions.Where(actDef => usedDefinitionActionsNamesFromActionsUsedInExpressions.Contains(actDef.InternalName));

			IEnumerable<string> usedDefinitionsNamesByExpression = usedActionsWithDefinitionByExpression.Select(x => x.InternalName);

			names.AddRange(usedDefinitionsNamesByExpression);

			usedActions.AddRange(usedActionsWithDefinitionByExpression);
			//Busca en los textblocks
			IEnumerable<LayoutDefinitionTextblockNode> usedTextBlocksDefinitions =
				LayoutTextBlocksDefinitions.Where(tbDef => this.LayoutTextBlocks.Any(tb => tbDef.InternalName == tb.LayoutSlotName));
			foreach (LayoutDefinitionTextblockNode tb in usedTextBlocksDefinitions)
			{
				// Textblocks are matched against every action definition, but only those among the
				// slot-referenced definitions are added to usedActions. Any other match adds just
				// its name.
				IEnumerable<string> actions = GetActions(tb, usedActionsDefinitions.Concat(LayoutActionsDefinitions), names);
				names.AddRange(actions);
				usedActions.AddRange(usedActionsDefinitions.Where(actDef => actions.Any(aName => aName == actDef.InternalName)));
			}
			//Busca en las imagenes
			IEnumerable<LayoutDefinitionImageNode> usedImageDefinitions =
				LayoutImageDefinitions.Where(img => this.LayoutImages.Any(i => img.InternalName == i.LayoutSlotName));
			foreach (var img in usedImageDefinitions)
			{
				IEnumerable<string> actions = GetActions(img, usedActionsDefinitions, names);
				names.AddRange(actions);
				usedActions.AddRange(usedActionsDefinitions.Where(actDef => actions.Any(aName => aName == actDef.InternalName)));
			}
		}

		/// <summary>
		/// Works on the collections only through ICollection casts, so a caller passing a List or
		/// HashSet sees them grow, and other sequences are left untouched.
		/// </summary>
		void GetUsedActionsName(LayoutDefinitionVariableNode @var, IEnumerable<string> names, IEnumerable<LayoutDefinitionActionNode> usedActions)
		{
			if (this.Content == ContentView.Listing) return;

			ICollection<string> nameCollection = names as ICollection<string>;
			ICollection<LayoutDefinitionActionNode> actionCollection = usedActions as ICollection<LayoutDefinitionActionNode>;
			//Me fijo si la variable tiene alguna action de tipo "on Modified"
			string[] onModified = usedActions.Where(x => x.IsOnModifiedAction).Select(x => x.InternalName).ToArray();
			//Me fijo si tiene inferencia
			IEnumerable<string> actions = GetActions(var, Enumerable.Union<BaseDesignerNode>(LayoutActionsDefinitions, LayoutActionsDefinitions.SelectMany(x => x.Actions)), names.Concat(onModified)).ToArray();
			if (nameCollection != null)
				foreach (string n in onModified.Concat(actions).ToArray())
					nameCollection.Add(n);
			if (actionCollection != null)
				foreach (LayoutDefinitionActionNode a in LayoutActionsDefinitions.Where(a => actions.Contains(a.InternalName)).ToArray())
					actionCollection.Add(a);
		}
		#endregion


		/// <summary>
		/// Maps each callable method of layoutNode that handles the designer event and comes from a
		/// LayoutActionNode to its DesignerName, when some candidate definition has that
		/// InternalName. Methods that fail either test are filtered out. The result is deferred and
		/// may contain repeats.
		/// </summary>
		public IEnumerable<string> GetActions(BaseDesignerNode layoutNode, IEnumerable<BaseDesignerNode> usedActionsDefinitions, IEnumerable<string> usedActionsNames)
		{
			HandlerNames h = new HandlerNames();
			return layoutNode.GetCallableMethods(m =>
					m is MethodDefinitionFromActionNode &&
					h.HandlesEvent(((MethodDefinitionFromActionNode)m).EventUsed, MethodDefinitionFromActionNode.DesignerEventHandler)).Select(x =>
						{
							if (x is MethodDefinitionFromActionNode)
							{
								if (((MethodDefinitionFromActionNode)x).NodeSource is LayoutActionNode)
									if (usedActionsDefinitions.Any(actDef => actDef.InternalName == ((MethodDefinitionFromActionNode)x).DesignerName))
										return ((MethodDefinitionFromActionNode)x).DesignerName;
								return null;
							}
							else
								return null;
						}).Where(x => x != null);
		}

		/// <summary>
		/// Example: if this node's LayoutActions point to slots A and B, and its callable methods
		/// name B and C, the result is ["B"] and definition B is appended to usedActions. C has no
		/// referenced slot, and repeated B names are skipped.
		/// </summary>
		public IEnumerable<string> GetUsedActionsName(List<LayoutDefinitionActionNode> usedActions)
		{
			IEnumerable<LayoutDefinitionActionNode> usedActionsDefinitions =
				LayoutActionsDefinitions.Where(a => this.LayoutActions.Any(actDef => a.InternalName == actDef.LayoutSlotName));

			List<string> usedDefinitionActionsNamesFromActionsUsedInExpressions = new List<string>();
			GetCallableMethods(m => m is MethodDefinitionFromActionNode &&
				new HandlerNames().HandlesEvent(((MethodDefinitionFromActionNode)m).EventUsed, MethodDefinitionFromActionNode.DesignerEventHandler) &&
				((MethodDefinitionFromActionNode)m).NodeSource is LayoutActionNode).ToList().ForEach(x =>
				 {
					 if (usedActionsDefinitions.Any(actDef => actDef.InternalName == ((MethodDefinitionFromActionNode)x).DesignerName) && !usedDefinitionActionsNamesFromActionsUsedInExpressions.Contains(((MethodDefinitionFromActionNode)x).DesignerName))
						 usedDefinitionActionsNamesFromActionsUsedInExpressions.Add(((MethodDefinitionFromActionNode)x).DesignerName);
				 });

			IEnumerable<LayoutDefinitionActionNode> usedActionsWithDefinitionByExpression =
				usedActionsDefinitions.Where(actDef => usedDefinitionActionsNamesFromActionsUsedInExpressions.Contains(actDef.InternalName));

			IEnumerable<string> usedDefinitionsNamesByExpression = usedActionsWithDefinitionByExpression.Select(x => x.InternalName);

			List<string> names = new List<string>();

			names.AddRange(usedDefinitionsNamesByExpression);

			usedActions.AddRange(usedActionsWithDefinitionByExpression);

			return names;
		}
	}
}
