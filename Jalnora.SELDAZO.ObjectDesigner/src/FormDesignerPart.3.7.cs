/*
 * Saves a smart-device panel from the designer tree, and tracks which layout controls were kept,
 * renamed, added or dropped between generation runs. OnSaveSDPanel generates variables first. It
 * then generates the layout between StartCollectControls and EndCollectControls, while
 * BeforeReturnGetControlNameFromId records control names, and then generates events that use the
 * resulting rename and delete sets. The texts are packed into one escaped detail XML element, read
 * into the panel's pattern part, and the object is validated. UpdateInformationOfGeneratedItems
 * stores the name lists on the root node for the next run, and Source renders the node tree as
 * indented text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Artech.Architecture.Common.Descriptors;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Runtime.CompilerServices;
using Artech.Common.Diagnostics;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IOptionalPart, IXPathNavigable, ISource
	{
		#region Save Management

		/// <summary>
		/// The part argument is cast to KBObjectPart and FormDesignerPart at each use, so it must
		/// be a FormDesignerPart whose KBObject is an SDPanel. lastVariables is updated by variable
		/// generation and handed back to the caller, as is lastEvents.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods,
			out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			SDPanel sdPanel = ((KBObjectPart)part).KBObject as SDPanel;

			// Fills the new, same and delete variable sets; sameVariables and deleteVariables are
			// passed on to event generation below.
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

			VariablesPart variablesPart = (VariablesPart)sdPanel.Parts.Get<VariablesPart>();

			// lastEvents starts from the events recorded on the root and is then updated by
			// GenerateEvents through ref.
			lastEvents = (((FormDesignerPart)part).RootElement as Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode).LastGeneratedEvents();

			((FormDesignerPart)part).StartCollectControls();
			// BeforeReturnGetControlNameFromId records names only while StartCollectControls has
			// set the generator flag, so layout generation must sit between the Start and End
			// calls.
			string layout = ((Jalnora.SELDAZO.ObjectDesigner.Interop.ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GenerateLayout();
			((FormDesignerPart)part).EndCollectControls();

			VirtualEventsPart eventsPart = new GarmeLin.WorkWithDevices.Parts.VirtualEventsPart(((KBObjectPart)part).KBObject);
			// Runs after EndCollectControls, so _deleteControls already holds the previous
			// controls not seen again and _sameControls holds the old-to-new renames.
			Generator.Generator.GenerateEvents(part, eventsPart.Source, sameVariables, deleteVariables,
																					((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls,
																					out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out BaseCollection<CodeFragment> customizationsEvents);

			// Start: Llamar al evento UserMethodCustomization
			if (((FormDesignerPart)part).UserMethodCustomization != null)
			{
				foreach (CodeFragment codeFragment in customizationsEvents)
				{
					if (codeFragment is MethodCode)
					{
						MethodCode methodCode = (MethodCode)codeFragment;
						// Only method fragments whose attribute is marked Custom are offered to
						// the handler.
						if (methodCode.MethodAttribute != null && methodCode.MethodAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Custom)
						{
							UserMethodCustomizationEventArgs args = new UserMethodCustomizationEventArgs(methodCode.Name, methodCode.Body, methodCode.MethodDef, methodCode.MethodAttribute);
							((FormDesignerPart)part).UserMethodCustomization(part, args);
							// The handler may change args.Body; writing it back is what lets the
							// customization reach the events text built below.
							methodCode.Body = args.Body;
						}
					}
				}
			}
			// End: Llamar al evento UserMethodCustomization

			StringBuilder eventsBuilder = new StringBuilder();
			// Every fragment, customized or not, is concatenated in order into the events source,
			// which is trimmed when written.
			foreach (CodeFragment codeFragment in customizationsEvents)
			{
				eventsBuilder.Append(codeFragment.ToString());
			}

			string variablesXml = VariableTransformation.ToXml<Jalnora.Common.Properties.KMString>(variablesPart);
			string conditions = "";

			StringBuilder detailBuilder = new StringBuilder();
			detailBuilder.Append("<detail variables=\"");
			// SecurityElement.Escape turns <, >, &, quote and apostrophe into entities, so the
			// variables, events and rules texts can sit inside double-quoted attributes.
			detailBuilder.Append(SecurityElement.Escape(variablesXml));
			detailBuilder.Append("\" events=\"");
			detailBuilder.Append(SecurityElement.Escape(eventsBuilder.ToString().Trim()));
			detailBuilder.Append("\" conditions=\"");
			detailBuilder.Append(SecurityElement.Escape(conditions));
			detailBuilder.Append("\" rules=\"");
			detailBuilder.Append(SecurityElement.Escape(sdPanel.Parts.Get<VirtualRulesPart>().Source));
			detailBuilder.Append("\">");
			// The layout is appended unescaped as the element's content, so it must be well-formed
			// XML or LoadXml below throws.
			detailBuilder.Append(layout);
			detailBuilder.Append("</detail>");

			XmlDocument detailDocument = new XmlDocument();
			detailDocument.LoadXml(detailBuilder.ToString());
			sdPanel.PatternPart.PanelElement.Deserialize(detailDocument.DocumentElement, SerializationFormat.Compact);

			((KBObjectPart)part).KBObject.SetDirty();

			IDocumentManagerService service = UIServices.DocumentManager;
			IGxDocument doc;
			// A null service or a panel that is not open skips this step; otherwise only the first
			// VirtualLayoutPart of the open document is switched to design mode.
			if (service != null && service.IsOpenDocument(sdPanel, out doc))
			{
				foreach (IGxDocumentPart docPart in doc.GetDocumentParts())
				{
					if (docPart.Part is VirtualLayoutPart)
					{
						docPart.SetInDesignMode(true);
						break;
					}
				}
			}

			OutputMessages messages = new OutputMessages();
			// Validation runs after the panel has been updated and marked dirty; on failure the
			// collection fields are cleared and the collected messages travel in the
			// ValidationException.
			if (!((KBObjectPart)part).KBObject.Validate(messages))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(string.Format(Messages.ObjectValidationFailed, ((KBObjectPart)part).KBObject.Name), messages);
			}
		}
		#endregion

		/// <summary>
		/// Refreshes generator-used properties on every node from GetNodesCollection(true), then
		/// stores the name lists on the root. The control list stored is _lastControls, which
		/// EndCollectControls set to the names seen in the latest layout pass.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			foreach (BaseDesignerNode node in this.GetNodesCollection(true))
			{
				node.UpdatePropertiesUsedInGenerator();
			}

			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			RootElement.SetLastGeneratedControls(_lastControls);
		}
		#region Controles

		//NewControls y NewLastControls
		//Cuando se obtiene un nombre de control válido en el GetControlNameFromGuid y no existe en LastControls se crea en NewControls
		//Cuando se obtiene un nombre de control válido en el GetContolNameFromGuid y existe en LastControls se le elimina de la lista 
		//        para dejar en LastControls aquellos que han sido eliminados
		//        1.- Se crea una lista de NewLastControls que contiene los controles obtenidos en este ciclo
		//        2.- En la lista de LastControls aquellos controles que hemos obtenido válidos se le eliminarán de la lista,
		//        de forma que en LasControls quedarán los elementos eliminados
		//        3.- Se guarda esta lista de NewLastControls en el SDPanelao para que estea disponible en posteriores generaciones
		//        4.- La lista de LastControls se une a la lista de DeleteControls

		//SameControls
		//Diccionario con todos aquellos controles que se han reaprovechado, el nombre anterior y el nuevo

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls()
		{
			// Clears the collections created by StartCollectControls; _lastControls is left as it
			// is.
			_deleteControls = null;
			_sameControls = null;
			_newControls = null;
			_newLastControls = null;
		}

		/// <summary>
		/// The AddRange must precede the reassignment: by now _lastControls holds only previous
		/// names that were not seen again, and those become deletions.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndCollectControls()
		{
			//Actualiza los layout y controles creados este ciclo de generacion, si se renombran en otro ciclo se borrarán de esta lista
			_deleteControls.AddRange(_lastControls);
			// Example: previous [A, B]; this run renames A to A2 and adds C. B goes to the
			// deletions, and _lastControls becomes [A2, C].
			_lastControls = _newLastControls;
			_insideWebFormGenerator = false;
		}
		#endregion
		#region ISource Members

		/// <summary>
		/// True only between StartCollectControls and EndCollectControls.
		/// </summary>
		private bool RuningFormGenerator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _insideWebFormGenerator; }
		}

		/// <summary>
		/// Renders the tree in pre-order as one text without line breaks, using a stack of (depth,
		/// node) pairs; a missing root gives an empty string.
		/// </summary>
		public string Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				const int sizeIndentation = 3;
				string indentation;
				string indentationRoot;
				string branch;
				string name;
				string value;
				StringBuilder strBuilder = new StringBuilder();

				Stack<ValueTuple<int, BaseDesignerNode>> stack = new Stack<ValueTuple<int, BaseDesignerNode>>();
				ValueTuple<int, BaseDesignerNode> itemCurrentProcessing;
				if (_RootNode != null)
				{
					stack.Push(new ValueTuple<int, BaseDesignerNode>(0, (BaseDesignerNode)_RootNode));
				}
				else
				{
					return strBuilder.ToString();
				}

				while (stack.Count > 0)
				{
					itemCurrentProcessing = stack.Pop();

					// The root at depth 0 gets no header. Each deeper node starts with "-->Name;"
					// indented by (depth-1)*3 spaces, so depth 2 gives three spaces then "-->".
					if (itemCurrentProcessing.Item1 > 0)
					{
						indentationRoot = new string(' ', (itemCurrentProcessing.Item1 - 1) * sizeIndentation);
						branch = new string('-', sizeIndentation - 1);
						strBuilder.Append(indentationRoot + branch + ">" + itemCurrentProcessing.Item2.Name + ";");
					}

					// Properties are indented by depth*3 spaces, which puts them three spaces past
					// their node's header.
					indentation = new string(' ', itemCurrentProcessing.Item1 * sizeIndentation);
					foreach (Jalnora.Common.Properties.Property prop in itemCurrentProcessing.Item2.PropertiesObject.Properties)
					{
						// Default-valued properties and names in InternalProperties are left out,
						// so only explicitly set visible ones are listed as "name = value;".
						if (prop.IsDefault)
							continue;

						if (InternalProperties.Contains(prop.Name))
							continue;

						name = itemCurrentProcessing.Item2.PropertiesObject.GetPropertyDescriptor(prop.Name).DisplayName;
						value = itemCurrentProcessing.Item2.PropertiesObject.GetPropertyValueString(prop.Name);
						strBuilder.Append(indentation + name + " = " + value + ";");
					}
					// itemCurrentProcessing is a value-tuple copy, so the increment only yields
					// the depth used for this node's children.
					itemCurrentProcessing.Item1++;

					// Children are pushed in reverse so the stack pops them in their original
					// order.
					foreach (BaseDesignerNode node in Enumerable.Reverse(itemCurrentProcessing.Item2.Children))
					{
						stack.Push(new ValueTuple<int, BaseDesignerNode>(itemCurrentProcessing.Item1, node));
					}
				}

				return strBuilder.ToString();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Source is read-only; any assignment throws.
				throw new NotSupportedException();
			}
		}

		#endregion

		#region IXPathNavigable Members

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			// _lastControls is loaded from the names the previous run stored on the root; the
			// delete, rename, new and new-last collections start empty.
			_lastControls = RootElement.LastGeneratedControls();
			_insideWebFormGenerator = true;
			_deleteControls = new BaseCollection<string>();
			_sameControls = new Dictionary<string, string>();
			_newControls = new BaseCollection<string>();
			_newLastControls = new List<string>();
		}

		#endregion


		#region Elemento Paginas
		/// <summary>
		/// Acts only while the layout generator runs and only for controls whose definition may
		/// contain children; other calls change nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(
			BaseDesignerNode baseDesignerNode,
			ControlDefAttribute controlDefAtt,
			string newName, string oldName)
		{
			if (RuningFormGenerator && controlDefAtt.MayContainChildren)
			{
				// If the old name was generated last time, the control is kept: the old-to-new
				// pair goes to _sameControls and the name leaves _lastControls, so what remains
				// there at EndCollectControls are the dropped controls.
				if (_lastControls.Contains(oldName))
				{
					_sameControls[oldName] = newName;
					_lastControls.Remove(oldName);
				}
				else
				{
					_newControls.Add(newName);
				}
				// Every recorded name, kept or new, goes to _newLastControls, which becomes the
				// stored list for the next run.
				_newLastControls.Add(newName);
			}
		}
		#endregion
	}
}
