/*
 * Regenerates a panel's variables, layout and events from the designer node tree and writes the
 * result back into the panel, while tracking which generated control names carry over, appear or
 * disappear between generations. OnSaveSDPanel drives the sequence: it generates variables, then
 * wraps layout generation in StartCollectControls and EndCollectControls. While that flag is set,
 * BeforeReturnGetControlNameFromId sorts control names into same, new and next-generation sets,
 * and EndCollectControls turns the unmatched previous names into deletions. Event generation uses
 * these sets, and the output is assembled into a detail XML element that is deserialized into the
 * panel. Source renders the node tree as indented text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Services;
using GarmeLin.WorkWithDevices.Objects;
using System.Runtime.InteropServices;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.Genexus.Common.Parts;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		#region PanelSD BASE_DESIGNER_MODEL_NODE_GENERATOR_DP

		/// <summary>
		/// The part must be a FormDesignerPart whose object is an SDPanel and whose root node
		/// implements ISDRootLayoutGenerator; otherwise the casts fail. The order of steps matters:
		/// the previous event names are read before regeneration, and the layout has to be built
		/// between StartCollectControls and EndCollectControls so that _sameControls and
		/// _deleteControls are filled before GenerateEvents reads them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, 
			out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables,
			out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			StringBuilder stringBuilder;
			SDPanel sdPanel = ((FormDesignerPart)part).KBObject as SDPanel;
			VariablesPart variablesPart;
			string ispLayout;
			OutputMessages outMessages;

			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			variablesPart = sdPanel.Variables;
			lastEvents = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedEvents();

			((FormDesignerPart)part).StartCollectControls();
			ispLayout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).LayoutContent();
			((FormDesignerPart)part).EndCollectControls();

			// _deleteControls holds deletions only after EndCollectControls has added the leftover
			// names from the previous generation, so this call must come after the layout step.
			Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((FormDesignerPart)part).KBObject), sameVariables, deleteVariables, 
				((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls,
				out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out BaseCollection<CodeFragment> cFragments);

			// The optional dp callback can rewrite the code of public methods only; whatever the
			// callback leaves in args.Code replaces the method body before the fragments are
			// concatenated.
			if (((FormDesignerPart)part).dp != null)
			{
				foreach (CodeFragment code in cFragments)
				{
					MethodCode methodCode = code as MethodCode;
					if (methodCode == null || methodCode.Attribute == null)
						continue;
					if (methodCode.Attribute.Visibility != MethodVisibilityType_Enum.Public)
						continue;
					UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(methodCode.Name, methodCode.Code, methodCode.Node, methodCode.Attribute);
					((FormDesignerPart)part).dp(part, args);
					methodCode.Code = args.Code;
				}
			}

			StringBuilder sb = new StringBuilder();
			foreach (CodeFragment cf in cFragments)
			{
				sb.Append(cf.ToString());
			}
			string variables = VariableTransformation.ToXml<KMString>(variablesPart);
			// The conditions attribute is always written as an empty string.
			string conditions = string.Empty;

			stringBuilder = new StringBuilder();
			// Every attribute value goes through SecurityElement.Escape so that quotes and angle
			// brackets in code or rules cannot break the attribute. The layout is appended
			// unescaped because it is the element's XML content.
			stringBuilder.Append("<detail variables=\"");
			stringBuilder.Append(SecurityElement.Escape(variables));
			stringBuilder.Append("\" events=\"");
			stringBuilder.Append(SecurityElement.Escape(Helper.EncodeEventsCode(sb.ToString())));
			stringBuilder.Append("\" conditions=\"");
			stringBuilder.Append(SecurityElement.Escape(conditions));
			stringBuilder.Append("\" rules=\"");
			stringBuilder.Append(SecurityElement.Escape(sdPanel.Parts.Get<VirtualRulesPart>().Source));
			stringBuilder.Append("\">");
			stringBuilder.Append(ispLayout);
			stringBuilder.Append("</detail>");

			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(stringBuilder.ToString());
			// Full deserialization loads the newly built detail element into the panel's pattern
			// element; the virtual parts are then refreshed from it.
			sdPanel.PatternPart.PanelElement.Deserialize(xmlDocument.DocumentElement, SerializationFormat.Full);
			Helper.RefreshVirtualParts(((FormDesignerPart)part).KBObject);

			// When the panel is open in an interactive session, only the first layout part of the
			// open document is synced from the nodes.
			if (Helper.IsInteractive() && ((IDocumentManagerService)Services.Get<IDocumentManagerService>())
					.IsOpenDocument(sdPanel, out IGxDocument gxDocument))
			{
				foreach (IGxDocumentPart gxDocumentPart in gxDocument.GetDocumentParts())
				{
					if (gxDocumentPart.Part is VirtualLayoutPart)
					{
						gxDocumentPart.SyncFromNodeToPart(true);
						break;
					}
				}
			}

			// If validation passes, the method returns and the control collections stay allocated.
			// Only on failure are they released, and a ValidationException is thrown carrying the
			// collected messages.
			outMessages = new OutputMessages();
			//Modulo de Validacion
			if (Helper.IsValidationCheckAndVisualStudio(((FormDesignerPart)part).KBObject, outMessages))
				return;

			((FormDesignerPart)part).ReleaseCollectControls();
			throw new ValidationException(
				string.Format(CommonMessages.E_ValidationGenerate, ((FormDesignerPart)part).KBObject.Name), outMessages);
		}
#endregion

		#region FormWeb Methods

		/// <summary>
		/// Refreshes each node's generator-relevant properties, then stores the name lists on the
		/// root node. _lastControls is the list that EndCollectControls promoted, so the next
		/// generation compares against it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(
			List<string> lastVariables,
			List<string> lastEvents)
		{
			// Para cada nodo, hago un refresh de las propiedades relevantes
			foreach (BaseDesignerNode node in GetNodesCollection(true))
				node.UpdatePropertiesUsedInGenerator();

			// Guardo en los nodos los valores que quedaron de las variables y eventos
			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			RootElement.SetLastGeneratedControls(_lastControls);
		}


		/// <summary>
		/// Drops the per-generation working collections while keeping _lastControls.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls()
		{
			// Ya no necesito estas colecciones
			_newLastControls = null;
			_newControls = null;
			_sameControls = _deleteControls = null;
		}

		/// <summary>
		/// Requires StartCollectControls first, otherwise _deleteControls is null. Names still in
		/// _lastControls were never matched by BeforeReturnGetControlNameFromId, so they become
		/// deletions, and the names collected during this run become the baseline for the next
		/// generation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndCollectControls()
		{
				_deleteControls.AddRange(_lastControls);
				_lastControls = _newLastControls;
				_insideWebFormGenerator = false;
		}

		/// <summary>
		/// True only between StartCollectControls and EndCollectControls.
		/// </summary>
		private bool RuningFormGenerator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _insideWebFormGenerator; }
		}

		/// <summary>
		/// Gets a text with the designer nodes and their properties
		/// </summary>
		public string Source
		{
			// Walks the tree depth-first with an explicit stack and produces one line-free string
			// in which entries end with ';'. A node at level 2 is announced as three spaces, "--",
			// ">" and the node text, and its properties follow at six spaces. Read-only properties
			// and names in InternalProperties are skipped.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				Stack<ValueTuple<int, BaseDesignerNode>> nodeLevelStack = new Stack<(int, BaseDesignerNode)>();

				const int INDENT = 3;
				StringBuilder sb = new StringBuilder();

				if (_RootNode != null)
					nodeLevelStack.Push((0, (BaseDesignerNode)_RootNode));

				while (nodeLevelStack.Count > 0)
				{
					ValueTuple<int, BaseDesignerNode> currentItem = nodeLevelStack.Pop();

					if (currentItem.Item1 > 0)
					{
						string closingIndent = new string(' ', (currentItem.Item1 - 1) * INDENT);

						string classNameIndent = new string('-', INDENT - 1);

						sb.Append($"{closingIndent}{classNameIndent}>{currentItem.Item2};");
					}

					string indent = new string(' ', currentItem.Item1 * INDENT);

					foreach (Property property in currentItem.Item2.Properties.Properties)
					{
						if (!property.IsReadOnly)
						{
							if (!InternalProperties.Contains(property.Name))
							{
								string propertyName = currentItem.Item2.Properties.GetPropertyDescriptor(property.Name).DisplayName;
								// The value is cast directly, so a property holding a non-string
								// value throws InvalidCastException.
								string propertyValue = (string)currentItem.Item2.Properties.Get(property.Name);
								sb.Append($"{indent}{propertyName} = {propertyValue};");
							}
						}
					}

					// Incrementing the popped tuple copy only sets the level given to the
					// children.
					currentItem.Item1++;

					// Children are pushed in reverse so that they pop, and print, in their
					// original order.
					foreach (var item in Enumerable.Reverse(currentItem.Item2.GetNodesCollection()))
					{
						nodeLevelStack.Push((currentItem.Item1, item));
					}
				}

				return sb.ToString();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				throw new NotSupportedException();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			// Turns on name collection and loads the previous generation's control names as the
			// baseline for matching.
			_insideWebFormGenerator = true;

			// Añado los nuevos controles
			_newControls = new BaseCollection<string>();

			// Modo de generacion incremental
			_lastControls = RootElement.LastGeneratedControls();
			// Estos nombres de controles no estan en el form generado. Asumo que estan entre los '_lastControls' si hay que generarlos
			_sameControls = new Dictionary<string, string>();
			// Estos nombres de controles son los que estan en el form generado y no vamos a generar (a priori). Asumo que no esta en los '_lastControls'
			_deleteControls = new BaseCollection<string>();
			// Estos nombres de controles son los que se van a generar en el proximo form generado
			_newLastControls = new List<string>();
		}

		/// <summary>
		/// Runs only while collection is active and for controls whose type is not None. Example:
		/// with last controls [A, B], the calls (old A, new A2) and (old C, new C) give same {A:
		/// A2}, new [C] and newLast [A2, C]. EndCollectControls then deletes [B].
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			if (!RuningFormGenerator)
				return;

			if (controlDefAtt.ControlType == ControlTypes.None)
				return;

			// Supongo que nunca valdrá null
			if (_lastControls.Contains(oldName))
			{
				// Removing the matched name keeps EndCollectControls from treating it as deleted.
				_sameControls[oldName] = newName;
				_lastControls.Remove(oldName);
			}
			else
			{
				_newControls.Add(newName);
			}
			_newLastControls.Add(newName);
		}

		#endregion
	}
}
