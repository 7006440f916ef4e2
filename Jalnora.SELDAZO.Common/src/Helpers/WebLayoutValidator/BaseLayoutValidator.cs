using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{ 
	/// <summary>
	/// Base class for validating the general aspects of a WebPanel generated layout.
	/// It validates:
	/// - the existance of specific controls in the layout. For example, the box that shows the grid pager, 
	///   expressed with the name of the layout "div" node.
	/// - the existance of specific variables in the WebPanel.
	/// - the existance of specific subroutines and events implemented. For example, the grid events.
	/// 
	/// When implementing the validator for a specific WebPanel you fill the lists of controls, variables,
	/// subroutines and events to look for, and you may override ValidateLayoutRelated to make additional
	/// validations of the layout XML.
	/// </summary>
	abstract internal class BaseLayoutValidator
	{ 
		#region Fields
		/// <summary>
		/// Names looked up by exact, case-sensitive match. Subclasses that need none leave these
		/// empty, which makes the matching checks pass.
		/// </summary>
		protected List<string> _requiredVariables = new List<string>();
		protected List<string> _requiredEvents = new List<string>();
		protected List<string> _requiredSubroutines = new List<string>();
		/// <summary>
		/// Left null here; every subclass constructor must assign both lists, because the
		/// validation loops enumerate them without a null check.
		/// </summary>
		protected List<ControlToFindInLayout> _atomicItems;
		protected List<ControlToFindInLayout> _containerItems;
		#endregion

		#region ControlToFindInLayout
		public static ControlToFindInLayout ControlToFindRWDTextBlock(string controlName)
		{
			return new ControlToFindInLayout("textblock", controlName, "TextBlock", true);
		}
		protected static ControlToFindInLayout ControlToFindRWDButton(string controlName)
		{
			return new ControlToFindInLayout("action", controlName, "Button", true);
		}
		protected static ControlToFindInLayout ControlToFindRWDSimpleGrid(string controlName)
		{
			return new ControlToFindInLayout("simplegrid", controlName, "Grid", true);
		}
		protected static ControlToFindInLayout ControlToFindRWDErrorViewer(string controlName)
		{
			return new ControlToFindInLayout("errorviewer", controlName, "ErrorViewer", true);
		} 
		protected static ControlToFindInLayout ControlToFindRWDTable(string controlName)
		{
			return new ControlToFindInLayout("table", controlName, "Table", true);
		} 
		protected static ControlToFindInLayout ControlToFindHtmlDiv(string controlName)
		{
			return new ControlToFindInLayout("DIV", controlName, "Section", false);
		}
		protected ControlToFindInLayout ControlToFindGridVariable(string importPreviewMessagesJsonVariableName)
		{
			return new ControlToFindInLayout("item", "&" + importPreviewMessagesJsonVariableName, "Variable", "attribute");
		}
		#endregion

		#region Validate
		/// <summary>
		/// Validates that the specified layout will work with the framework.
		/// It uses all the specific implementations of the class to validate something about the layout.
		/// </summary>
		/// <param name="webPanel">The Panel related to the layout</param>
		/// <param name="outputMessages">The messages where the validation errors are added</param>
		public virtual bool Validate(WebPanel webPanel, OutputMessages outputMessages)
		{
			// LoadXml throws XmlException on malformed or empty layout content; nothing here
			// catches it.
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(webPanel.WebForm.EditableContent);
			return Validate(webPanel, xmlDocument, outputMessages);
		}

		/// <summary>
		/// Validates that the specified layout will work with the framework.
		/// It uses all the specific implementations of the class to validate something about the layout.
		/// </summary>
		/// <param name="webPanel">The Panel related to the layout</param>
		/// <param name="xmlDocumentWebForm">The layout XML document to be validated</param>
		/// <param name="outputMessages">The messages where the validation errors are added</param>
		public virtual bool Validate(WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
		{ 
			// Short-circuit order: once a step fails, later steps do not run, so their errors are
			// not reported in the same pass. Atomic items are checked first.
			return ValidateAtomicItems(webPanel, xmlDocumentWebForm, outputMessages) && 
				ValidateContainerItems(webPanel, xmlDocumentWebForm, outputMessages) && 
				ValidateLayoutRelated(webPanel, xmlDocumentWebForm, outputMessages) && 
				ValidateVariables(webPanel, outputMessages) && 
				ValidateMethods(webPanel, outputMessages);
		}

		private bool ValidateMethods(WebPanel webPanel, OutputMessages outputMessages)
		{
			bool bValid = true;
			LanviRa.Utils.Helpers.BasicParser basicParser = new LanviRa.Utils.Helpers.BasicParser(webPanel.Events.Source);
			List<Jalnora.SELDAZO.Common.BasicLayout.BasicLayoutParsedEvent> parsedMethod = Jalnora.SELDAZO.Common.BasicLayout.LayoutObjectEventsHelper.GetParsedMethods(basicParser);
			// A subroutine counts only when a parsed method has event type "Sub" and the same
			// name; an event with that name does not satisfy it.
			foreach (string name in _requiredSubroutines.Where(sub => parsedMethod.All(m => (m.GetEventType() != "Sub") || (m.Name != sub))))
			{
				bValid = false;
				outputMessages.Add(new OutputError(string.Format(Messages.LayoutMustContainSubroutine, webPanel.Name, name)));
			}
			foreach (string name in _requiredEvents.Where(evt => parsedMethod.All(m => (m.GetEventType() != "Event") || (m.Name != evt))))
			{
				bValid = false;
				// Missing events are reported with the subroutine message text.
				outputMessages.Add(new OutputError(string.Format(Messages.LayoutMustContainSubroutine, webPanel.Name, name)));
			}
			return bValid;
		}

		private bool ValidateVariables(WebPanel webPanel, OutputMessages outputMessages)
		{ 
			bool bValid = true;
			Artech.Genexus.Common.Parts.VariablesPart variablesPart = webPanel.Variables;

			// Every required name absent from the panel variables yields its own error, so all
			// gaps are listed at once.
			foreach (string name in _requiredVariables.Where(v => variablesPart.Variables.All(var => var.Name != v)))
			{
				bValid = false;
				outputMessages.Add(new OutputError(string.Format(Messages.LayoutMustContainVariable, webPanel.Name, name)));
			}
			return bValid;
		}

		/// <summary>
		/// Allows to make additional validations of the layout XML.
		/// </summary>
		/// <param name="xmlDocumentWebForm">The layout XML document to be validated</param>
		protected virtual bool ValidateLayoutRelated(WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
		{ 
			// Default adds no checks and never fails.
			return true; ;
		}
		#endregion

		#region ValidateItems
		/// <summary>
		/// Validates that some "div" items exist in the layout.
		/// </summary>
		/// <param name="xmlDocumentForm">The layout XML document to be validated</param>
		private bool ValidateContainerItems(WebPanel webPanel, XmlDocument xmlDocumentForm, OutputMessages outputMessages)
		{
			bool bValid = true;
			foreach (ControlToFindInLayout controlToFind in _containerItems)
			{ 
				// Only the first matching node is examined; a later duplicate container is not
				// checked for nesting.
				XmlNode div = xmlDocumentForm.SelectSingleNode(controlToFind.XPath());
				if (div == null)
				{
					outputMessages.Add(new OutputError(string.Format(Messages.LayoutValidationErrorElementNotFound, webPanel.Name, controlToFind.FriendlyToString()))); 
					bValid = false;
				}
				else
				{ 
					// No atomic item may sit anywhere inside a required container, at any depth,
					// because the XPath starts with ".//".
					foreach (ControlToFindInLayout controlToFindInDiv in _atomicItems)
					{ 
						if (div.SelectSingleNode(controlToFindInDiv.XPath()) != null)
						{
							//item cannot be child of div.
							outputMessages.Add(new OutputError(string.Format(Messages.LayoutValidationErrorCannotBeChild, webPanel.Name, controlToFindInDiv.FriendlyToString(), controlToFind.FriendlyToString())));
							bValid = false;
						} 
					}
					foreach (ControlToFindInLayout controlToFindInDiv in _containerItems)
					{
						// Reference comparison skips the container itself; another entry with the
						// same name but a different object would still be tested.
						if (controlToFindInDiv != controlToFind && div.SelectSingleNode(controlToFindInDiv.XPath()) != null)
						{
							//item cannot be child of div.
							outputMessages.Add(new OutputError(string.Format(Messages.LayoutValidationErrorCannotBeChild, webPanel.Name, controlToFindInDiv.FriendlyToString(), controlToFind.FriendlyToString())));
							bValid = false;
						} 
					}				
				}
			}
			return bValid;
		}

		private bool ValidateAtomicItems(WebPanel webPanel, XmlDocument xmlDocumentForm, OutputMessages outputMessages)
		{
			bool bValid = true;
			foreach (ControlToFindInLayout controlToFind in _atomicItems)
			{ 
				// Any number of matches, even duplicates, passes; only a count of zero is an
				// error.
				if (xmlDocumentForm.SelectNodes(controlToFind.XPath()).Count == 0)
				{
					outputMessages.Add(new OutputError(string.Format(Messages.LayoutValidationErrorElementNotFound, webPanel.Name, controlToFind.FriendlyToString())));
					bValid = false;
				} 
			}
			return bValid;
		}
		#endregion
	}
}
