using Artech.Common.Diagnostics;
using System;
using Artech.Common.Location;
using Artech.Architecture.Common.Services;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace LanviRa.Utils
{
	/// <summary>
	/// This class encapsulates an error from a K2BT object and adds a K2BT prefix.
	/// </summary>
	public class OutputError : Artech.Common.Diagnostics.OutputError
	{
		//Static instantiation:
		//		Second Parameter position
		public OutputError(Message msg)
			: this(msg.Code, msg.Text, MessageLevel.Error) { }

		/// <summary>
		/// Messages default to Error level when no level is given.
		/// </summary>
		public OutputError(Message msg, params IPosition[] position)
			: this(msg.Code, msg.Text, MessageLevel.Error, position) { }

		//		Third parameter position
		internal OutputError(Message msg, MessageLevel level, params IPosition[] position)
			: this(msg.Code, msg.Text, level, position) { }

		//		Text\Code instantiation:
		internal OutputError(string code, string text, MessageLevel msglevel, params IPosition[] position)
			: base(code + text, msglevel, position)
		{ }
	}

	/// <summary>
	/// This class encapsulates a informational message from a K2BT object and adds a K2BT prefix.
	/// </summary>
	public class OutputMessage : OutputError
	{
		public OutputMessage(Message msg) : base(msg, MessageLevel.Message) { }

		public OutputMessage(Message msg, params IPosition[] position) : base(msg.Code, msg.Text, MessageLevel.Message, position) { }
	}

	/// <summary>
	/// This class encapsulates a warning from a K2BT object and adds a K2BT prefix.
	/// </summary>
	public class OutputWarning : OutputError
	{
		public OutputWarning(Message msg) : base(msg, MessageLevel.Warning) { }

		public OutputWarning(Message msg, params IPosition[] position) : base(msg.Code, msg.Text, MessageLevel.Warning, position)
		{ }
	}

	/// <summary>
	/// Class to store the messages common code and obtain a
	/// Message instance from the code.
	/// </summary>
	public class MessageGroup
	{
		private readonly string m_prefix;

		/// <summary>
		/// Creates a instance of MessageGroup, associated with the specified prefix.
		/// The messages in this resource will also receive that prefix in front of the
		/// message code when generating the output message.
		/// </summary>
		/// <param name="messageCodePrefix"></param>
		public MessageGroup(string messageCodePrefix)
		{
			m_prefix = messageCodePrefix;
		}

		public string GetMessageCode(int value)
		{
			return GetMessageCode(m_prefix, value);
		}

		/// <summary>
		/// Code 0 yields no code at all; otherwise the value is padded to four digits, so prefix
		/// "K2BT" and 5 give "K2BT0005: ".
		/// </summary>
		public static string GetMessageCode(string messageGroupPrefix, int value)
		{
			if (value != 0)
				return string.Format(messageGroupPrefix + "{0,4:D4}: ", value);
			else
				return string.Empty;
		}
	}

	/// <summary>
	/// This class provides all the messages of the LanviRa
	/// </summary>
	public class Message
	{
		//Common Messages
		public static readonly Message Unknown = new();

		/// <summary>
		/// Every Message defaults to the "K2BT" group; copying a Message carries its group over.
		/// </summary>
		protected virtual MessageGroup MessageGroup { get; set; } = new MessageGroup("K2BT");


		public static readonly Message TransactionNotBC = new(1, "Transaction '{0}' should be a Business Component.");
		public static readonly Message AutonumberWithoutPK = new(2, "Table '{0}' is autonumbered and does not have a candidate key. Please define one.");
		public static readonly Message DataUnitNameMustEqualObjectName = new(3, "Data unit name must be the same as the object name.");
		public static readonly Message MustBeAnDataUnitName = new(4, "'{0}' must be a Data unit name.");
		public static readonly Message DescriptionAttributeNotSet = new(5, "Level '{0}' does not have a Description Attribute set. Please define one.");
		public static readonly Message MustBeTransactionOrDataUnit = new(6, "'{0}' must be a Transaction or Data unit name.");
		public static readonly Message AttributeDoesNotExist = new(7, "Attribute '{0}' does not exist.");
		public static readonly Message CannotBeReferencedMoreThanOnce = new(8, "'{0}' cannot be reference more than once.");
		public static readonly Message SyntaxError = new(9, "{0}");
		public static readonly Message VariableIsNotDefined = new(10, "Variable '{0}' is not defined.");
		public static readonly Message MissingSubtypeDefinitionForAttribute = new(11, "Missing subtype definition for attribute '{0}' in group '{1}'");
		public static readonly Message MultipleCandidateKeys = new(12, "Using default value ('{1}') for Candidate Key property of table '{0}'. The value may change due to retrieved indexes order.");
		public static readonly Message DataUnitNameCannotBeEmpty = new(13, "Data unit name must be specified.");
		public static readonly Message MissingSubtypeDefinition = new(14, "Missing subtype definition for relationship between table '{0}' and '{2}' on attribute(s) {1}.");
		public static readonly Message AttributeOrDomainDoesNotExist = new(15, "Attribute or Domain '{0}' does not exist.");
		public static readonly Message AttributeNotInAnyTable = new(16, "Attribute '{0}' is not in any table.");
		public static readonly Message AllOrdersMustHaveAName = new(17, "All orders must have a name when multiple orders are specified.");
		public static readonly Message DuplicateOrderName = new(18, "Order names cannot be repeated in the same service. Name repeated '{0}'.");
		public static readonly Message ReturnsValueIsOutOfRange = new(19, "The returns clause expects a positive integer greater than zero.");

		public static MessageLevel MessageType(bool errorsAsWarnings) =>
			errorsAsWarnings ? MessageLevel.Warning : MessageLevel.Error;

		public static string GetText(string formatText) =>
			GetText(formatText, null);

		/// <summary>
		/// A format string that does not match its arguments is shown unformatted instead of
		/// throwing.
		/// </summary>
		public static string GetText(string formatText, object[]? parameters)
		{
			if (parameters == null)
				return formatText;

			try { return string.Format(formatText, parameters); }
			catch (Exception) { return formatText; }
		}

		private int m_Code;

		private readonly string m_formatText;

		private readonly object[]? m_Parameters;

		public string Code => MessageGroup.GetMessageCode(m_Code);

		public string Text => GetText(m_formatText, m_Parameters);

		/// <summary>
		/// Code 0 and "{0}" with no parameters, so the text prints literally as "{0}" and no code
		/// is shown.
		/// </summary>
		public Message()
			: this(0, "{0}")
		{ }

		/// <summary>
		/// Chains through Unknown, so the text is formatted as "{0}" and formatText only becomes a
		/// parameter: braces in it are never interpreted.
		/// </summary>
		public Message(string formatText)
			: this(Unknown, formatText)
		{ }

		public Message(string formatText, params object[] parameters)
			: this(0, formatText)
		{
			m_Parameters = parameters;
		}

		/// <summary>
		/// Keeps the code and group of msg and replaces only the parameters.
		/// </summary>
		public Message(Message msg, params object[] parameters)
			: this(msg.m_Code, msg.m_formatText)
		{
			MessageGroup = msg.MessageGroup;
			m_Parameters = parameters;
		}

		public Message(int code, string formatText)
		{
			m_Code = code;
			m_formatText = formatText;
		}
	}



	/// <summary>
	/// Static class to change the output window and type text messages.
	/// This same thing can be achieved using the base class GxCommon.Services.CommonServices.Output.
	/// It exists to simplify using the most common API
	/// </summary>
	public static class SELDAZOOutput
	{
		/// <summary>
		/// String that specifies default GeneXus window
		/// </summary>
		public static readonly string DefaultWindow = Artech.Architecture.Common.Services.OutputService2Extensions.GetDefaultOutputId(Artech.Architecture.Common.Services.CommonServices.Output);

		public const string BuildWindow = "Build";

		public const string ImportExportWindow = "Import/Export";

		/// <summary>
		/// Listener that turns every written line into a stored message; it writes into the static
		/// capture list, so it must only be used while capture is active.
		/// </summary>
		public class CaptureOutput : IOutputTarget
		{
			public void Add(Artech.Common.Diagnostics.OutputError value) => m_CapturedMessages!.Add(value);

			public void AddAll(IOutputMessages output, bool textOnly)
			{
				foreach (BaseMessage m in output)
					m_CapturedMessages!.Add(m);
			}

			public void AddErrorLine(string value) =>
				m_CapturedMessages!.Add(new OutputError(new Message(value)));

			public void AddLine(string value) =>
				m_CapturedMessages!.Add(new OutputMessage(new Message(value)));

			public void AddText(string value) =>
				m_CapturedMessages!.Add(new OutputMessage(new Message(value)));

			public void AddWarningLine(string value) =>
				m_CapturedMessages!.Add(new OutputWarning(new Message(value)));

			public void Clear() => m_CapturedMessages!.Clear();

			public void EndSection(string sectionName, bool success)
			{
				EndSection(sectionName, sectionName, success);
			}

			public void EndSection(string sectionId, string sectionName, bool success)
			{
				// Sections are recorded as plain lines, since a captured list has no section
				// structure.
				if (success)
					AddLine(sectionName + " ended successfully");
				else
					AddErrorLine(sectionName + " ended unsuccessfully");
			}

			public void Show() { }

			public void StartSection(string sectionName)
			{
				StartSection(sectionName, sectionName, true);
			}

			public void StartSection(string sectionName, bool reuseSection)
			{
				StartSection(sectionName, sectionName, reuseSection);
			}

			public void StartSection(string sectionId, string sectionName)
			{
				StartSection(sectionId, sectionName, true);
			}

			public void StartSection(string sectionId, string sectionName, bool reuseSection)
			{
				AddLine("========== " + sectionName + " started ==========");
			}
		}

		internal class OutputSection
		{
			public string Name;
			public string Window;
			public OutputSection? Parent;
			public bool Success = true;
			public OutputSection(string Name, string Window)
			{
				this.Name = Name;
				this.Window = Window;
			}
		}

		/// <summary>
		/// Shared by all callers; sections must be ended in the reverse order they were started.
		/// </summary>
		static Stack<OutputSection> openSections = new Stack<OutputSection>();
		/// <summary>
		/// Used whenever no section is open, so success flags set then land on this one shared
		/// object and persist.
		/// </summary>
		static readonly OutputSection defaultSection = new OutputSection("Default section", DefaultWindow);

		/// <summary>
		/// Gets and sets current output window
		/// </summary>
		public static string CurrentWindow
		{
			get
			{
				return CommonServices.Output.SelectedOutput;
			}
			set
			{
				// Only switches when different, avoiding a needless window selection.
				if (CommonServices.Output.SelectedOutput != value)
				{
					CommonServices.Output.SelectOutput(value);
				}
			}
		}
		/// <summary>
		/// Gets and sets success flag of current output section.
		/// Note that individual messages can mark the section as failed with AddError.
		/// </summary>
		public static bool Success
		{
			get { return CurrentSection.Success; }
			set { CurrentSection.Success = value; }
		}

		/// <summary>
		/// Gets success flag of current output section. This is true if there are no errors in the current section.
		/// </summary>
		public static bool Fail
		{
			get { return !CurrentSection.Success; }
		}

		/// <summary>
		/// Starts a new output section with in the default output window.
		/// </summary>
		/// <param name="text">Name of the section</param>
		public static void StartSection(string text)
		{
			StartSection(text, DefaultWindow);
		}

		/// <summary>
		/// Starts a new output "job". This records all sections started after the call inside of it.
		/// Any unfinished sections contained in it when ending the job are automatically ended.
		/// </summary>
		public static void StartJob()
		{
			// Records the stack depth, so EndJob closes only sections opened after this point;
			// jobs do not nest, as a new call overwrites the depth.
			m_JobStart = openSections.Count;
		}

		/// <summary>
		/// Ends all unfinished sections remaining since last call to StartJob, allowing
		/// for a clean exit in case of exceptions. This has no effect if there has been no 
		/// call to StartJob.
		/// </summary>
		public static void EndJob()
		{
			// With no StartJob the depth is 0, so every open section is ended.
			while (openSections.Count > m_JobStart)
				EndSection();
		}

		/// <summary>
		/// Selects and shows the output of the current section
		/// </summary>
		public static void Clear()
		{
			Clear(CurrentSection.Window);
		}

		/// <summary>
		/// Selects and shows a specified output
		/// </summary>
		/// <param name="window">Name of the output</param>
		public static void Clear(string window)
		{
			CurrentWindow = window;
			CommonServices.Output.Show(window);
		}

		/// <summary>
		/// Starts a new output section
		/// </summary>
		/// <param name="text">Name of the section</param>
		/// <param name="window">Window in which the section to be started</param>
		public static void StartSection(string text, string window)
		{
			// The selected window is restored afterwards so starting a section does not change
			// where unrelated output goes.
			string current = CurrentWindow;
			CurrentWindow = window;
			// The default window is not brought forward, and neither is a window already in use by
			// the current section.
			if (CurrentSection.Window != window && window != DefaultWindow)
			{
				CommonServices.Output.Show(window);
			}

			CommonServices.Output.StartSection(text);
			CurrentWindow = current;
			// Pushed after the IDE section is started, so CurrentSection still means the enclosing
			// section during the checks above.
			openSections.Push(new OutputSection(text, window));
		}

		/// <summary>
		/// Starts a nested section from another section.
		/// Once the section ends, the success of the nested section is
		/// propagated to the parent section.
		/// </summary>
		/// <param name="text"></param>
		public static void StartNestedSection(string text)
		{
			// Captured before StartSection pushes the new section, which would otherwise become
			// CurrentSection.
			OutputSection lastSection = CurrentSection;
			StartSection(text, CurrentSection.Window);
			CurrentSection.Parent = lastSection;
		}

		/// <summary>
		/// Adds a message to the default gx window
		/// </summary>
		/// <param name="bm">message to be included</param>
		public static void Message(BaseMessage bm)
		{
			// Rebuilt as a plain Message, so any code the original text had is kept only as part
			// of the text.
			if (bm is OutputError bmme)
				Message(new OutputError(new Message(bm.Text), bm.Level, bmme.Position));
			else
				Message(new OutputError(new Message(bm.Text), bm.Level));
		}

		/// <summary>
		/// Adds an OutputError instance to the specified output
		/// </summary>
		/// <param name="oe">Message to be included</param>
		public static void Message(OutputError oe)
		{
			Message(oe, null);
		}

		/// <summary>
		/// Adds an OutputError instance to the specified output. If window is null then current window is used.
		/// </summary>
		/// <param name="oe">Message to be included</param>
		/// <param name="window">The destination output window, if null, the current window</param>
		public static void Message(OutputError oe, string? window)
		{
			string current = CurrentWindow;
			// Without a window the message goes to the current section's window, not the window
			// selected now.
			CurrentWindow = window ?? CurrentSection.Window;
			CommonServices.Output.Add(oe);

			// Only Error level fails the section; warnings and messages leave it unchanged.
			if (oe.Level == MessageLevel.Error)
				CurrentSection.Success = false;

			CurrentWindow = current;
		}

		/// <summary>
		/// Adds a message to the default K2BT window
		/// </summary>
		/// <param name="text">Text of the output message</param>
		public static void Message(string text)
		{
			Message(text, (string?)null);
		}

		/// <summary>
		/// Adds a message to the specified window
		/// </summary>
		/// <param name="text">Text of the output message</param>
		/// <param name="window">The destination output window</param>
		public static void Message(string text, string? window)
		{
			Message(new OutputMessage(new Message(text)), window);
		}

		/// <summary>
		/// Adds a message to the default K2BT window with a position context
		/// </summary>
		/// <param name="text">Text of the output message</param>
		/// <param name="position">Context position of the output message</param>
		public static void Message(string text, IPosition position)
		{
			Message(text, position, null);
		}

		/// <summary>
		/// Adds a message to the specified window with a position context
		/// </summary>
		/// <param name="text">The destination output window</param>
		/// <param name="position">Context position of the output message</param>
		/// <param name="window">The destination output window</param>
		public static void Message(string text, IPosition position, string? window)
		{
			Message(new OutputMessage(new Message(text), position), window);
		}

		/// <summary>
		/// Adds a set of messages to the default K2BT window
		/// </summary>
		/// <param name="OutputMessage">Set of OutputMessages from GeneXus</param>
		public static void Messages(IOutputMessages OutputMessage)
		{
			Messages(OutputMessage, null);
		}

		/// <summary>
		/// Adds a set of messages to the default K2BT window
		/// </summary>
		/// <param name="OutputMessage">Set of OutputMessages from GeneXus</param>
		/// <param name="window">The destination output window</param>
		public static void Messages(IOutputMessages OutputMessage, string? window)
		{
			// Reads the selection directly rather than through CurrentWindow; both give the same
			// value.
			string current = CommonServices.Output.SelectedOutput;
			CurrentWindow = window ?? CurrentSection.Window;

			foreach (Artech.Common.Diagnostics.OutputError m in OutputMessage)
			{
				CommonServices.Output.Add(m);
			}

			if (OutputMessage.HasErrors)
				CurrentSection.Success = false;

			CurrentWindow = current;
		}

		/// <summary>
		/// Adds a warning to the default K2BT window
		/// </summary>
		/// <param name="text">Text of the warning message</param>
		public static void Warning(string text)
		{
			Message(new OutputWarning(new Message(text)));
		}

		/// <summary>
		/// Adds a warning to the specified window
		/// </summary>
		/// <param name="text">Text of the warning message</param>
		/// <param name="window">The destination output window</param>
		public static void Warning(string text, string window)
		{
			Message(new OutputWarning(new Message(text)), window);
		}

		/// <summary>
		/// Adds a warning to the default K2BT window with a position context
		/// </summary>
		/// <param name="text">Text of the warning message</param>
		/// <param name="position">Context position of the output message</param>
		public static void Warning(string text, IPosition position)
		{
			Warning(text, position, null);
		}

		/// <summary>
		/// Adds a warning to the specified window with a position context
		/// </summary>
		/// <param name="text">Text of the warning message</param>
		/// <param name="position">Context position of the output message</param>
		/// <param name="window">The destination output window</param>
		public static void Warning(string text, IPosition position, string? window)
		{
			Message(new OutputWarning(new Message(text), position), window);
		}

		/// <summary>
		/// Adds an error message to the default K2BT window and marks the current section as failed.
		/// </summary>
		/// <param name="text">Text of the error message</param>
		public static void Error(string text)
		{
			Message(new OutputError(new Message(text)));
		}

		/// <summary>
		/// Adds an error message to the specified window and marks the current section as failed.
		/// </summary>
		/// <param name="text">Text of the error message</param>
		/// <param name="window">The destination output window</param>
		public static void Error(string text, string? window)
		{
			Message(new OutputError(new Message(text)), window);
		}

		/// <summary>
		/// Adds an error message to the default K2BT window with a position context and marks the current section as failed.
		/// </summary>
		/// <param name="text">Text of the error message</param>
		/// <param name="position">Context position of the output message</param>
		public static void Error(string text, IPosition position)
		{
			Error(text, position, null);
		}

		/// <summary>
		/// Adds an error message to the specified window with a position context and marks the current section as failed.
		/// </summary>
		/// <param name="text">Text of the error message</param>
		/// <param name="position">Context position of the output message</param>
		/// <param name="window">The destination output window</param>
		public static void Error(string text, IPosition position, string? window)
		{
			Message(new OutputError(new Message(text), position), window);
		}

		/// <summary>
		/// Creates an error message
		/// </summary>
		/// <param name="text">Text of the error message</param>
		/// <returns>OutputError with an error message</returns>
		public static OutputError GetError(string text)
		{
			return new OutputError(new Message(text));
		}

		/// <summary>
		/// Creates an error message with a position context
		/// </summary>
		/// <param name="text">Text of the error message</param>
		/// <param name="position">Context position of the output error</param>
		/// <returns>OutputError with an error message</returns>
		public static OutputError GetError(string text, IPosition position)
		{
			return new OutputError(new Message(text), position);
		}

		///<inheritdoc />
		public static OutputError GetError(Message message)
		{
			return new OutputError(message);
		}

		///<inheritdoc />
		public static OutputError GetError(Message message, IPosition position)
		{
			return new OutputError(message, position);
		}



		///<inheritdoc />
		public static OutputError GetWarning(string text)
		{
			return new OutputWarning(new Message(text));
		}

		///<inheritdoc />
		public static OutputError GetWarning(string text, IPosition position)
		{
			return new OutputWarning(new Message(text), position);
		}

		///<inheritdoc />
		public static OutputError GetMessage(string text)
		{
			return new OutputMessage(new Message(text));
		}

		///<inheritdoc />
		public static OutputError GetMessage(string text, IPosition position)
		{
			return new OutputMessage(new Message(text), position);
		}

		///<inheritdoc />
		public static OutputError GetMessage(MessageLevel level, Message message, IPosition position)
		{
			return new OutputError(message, level, position);
		}

		///<inheritdoc />
		public static OutputError GetMessage(MessageLevel level, Message message)
		{
			return new OutputError(message, level);
		}

		/// <summary>
		/// Adds the following error message to the output sequence and marks the current section as failed.
		/// </summary>
		/// <param name="e">The exception that generated the error</param>
		public static void Error(Exception e)
		{
			Error(e, null);
		}

		/// <summary>
		/// Adds the following error message to the specified window and marks the current section as failed.
		/// </summary>
		/// <param name="e">The exception that generated the error</param>
		/// <param name="window">The destination output window</param>
		public static void Error(Exception e, string? window)
		{
			// One instance is reused: each exception in the inner chain is written in turn,
			// outermost first, then the outermost stack trace is written last.
			OutputError outputError = new OutputError(Utils.Message.Unknown);
			// Only the outermost stack trace is kept; inner exceptions show their messages only.
			string? s = (e != null) ? e.StackTrace : null;
			while (e != null)
			{
				if (e is ValidationException ve)
					outputError.Text = ve.FullMessage;
				else
					outputError.Text = e.Message;
				Message(outputError, window);
				e = e.InnerException;
			}
			if (s != null)
			{
				outputError.Text = s;
				Message(outputError, window);
			}
		}

		/// <summary>
		/// Writes the rendition of the current code location as an error of type VALIDATION.
		/// </summary>
		public static void InternalError(string text,
			[CallerFilePath] string sourceFile = "",
			[CallerLineNumber] int lineNumber = 0)
		{
			InternalError(text, (IPosition?)null, sourceFile, lineNumber);
		}

		/// <summary>
		/// Writes the rendition of the current code location as an error of type VALIDATION.
		/// </summary>
		public static void InternalError(string text,
			IPosition? position,
			[CallerFilePath] string sourceFile = "",
			[CallerLineNumber] int lineNumber = 0)
		{
			// Source file and line come from the caller through the Caller attributes, so callers
			// should not pass them.
			string originalText = $"Internal error: {text}";
			if (position == null)
				Message(new OutputError(new Message($"{originalText}. In file {sourceFile}, line {lineNumber}.")));
			else
				Message(new OutputError(new Message($"{originalText}. In file {sourceFile}, line {lineNumber}."), position));
		}


		/// <summary>
		/// Writes the rendition of the current code location and exception as an error of type EXCEPTION.
		/// </summary>
		public static void InternalError(System.Exception exception,
			[CallerFilePath] string sourceFile = "",
			[CallerLineNumber] int lineNumber = 0)
		{
			InternalError(exception.Message, exception, sourceFile, lineNumber);
		}

		/// <summary>
		/// Writes the rendition of the current code location and exception as an error of type EXCEPTION.
		/// </summary>
		public static void InternalError(string message, System.Exception exception,
			[CallerFilePath] string sourceFile = "",
			[CallerLineNumber] int lineNumber = 0)
		{
			InternalError(message, null, exception, sourceFile, lineNumber);
		}

		/// <summary>
		/// Writes the rendition of the current code location and exception as an error of type EXCEPTION.
		/// </summary>
		public static void InternalError(IPosition position, System.Exception exception)
		{
			InternalError(exception.Message, position, exception);
		}

		/// <summary>
		/// Writes the rendition of the current code location and exception as an error of type EXCEPTION.
		/// </summary>
		public static void InternalError(string message, IPosition? position, System.Exception exception,
			[CallerFilePath] string sourceFile = "",
			[CallerLineNumber] int lineNumber = 0)
		{
			// Writes the message with location first, then the exception's own text, then its
			// stack trace as a plain message, so only the first two fail the section.
			InternalError(message, position, sourceFile, lineNumber);
			if (exception is ValidationException vex)
				Error(string.Format("{0}. In file {1}, line {2}.", vex.FullMessage, sourceFile, lineNumber));
			else
				Error(string.Format("{0}. In file {1}, line {2}.", exception.Message, sourceFile, lineNumber));
			Message(exception.StackTrace!);

		}

		/// <summary>
		/// Ends the current output section.
		/// </summary>
		/// <returns>Success flag for the ended section.</returns>
		public static bool EndSection()
		{
			OutputSection sectionToEnd;
			// With no open section, the shared default section is ended and remains current.
			if (openSections.Count > 0)
			{
				sectionToEnd = openSections.Pop();
			}
			else
			{
				sectionToEnd = CurrentSection;
			}
			string originalWindow = CommonServices.Output.SelectedOutput;
			CurrentWindow = sectionToEnd.Window;
			CommonServices.Output.EndSection(sectionToEnd.Name, sectionToEnd.Success);
			CurrentWindow = originalWindow;
			// Only nested sections have a parent; a failed child fails its parent, but a
			// succeeding child never clears a parent's failure.
			if (sectionToEnd.Parent != null)
				sectionToEnd.Parent.Success = sectionToEnd.Success && sectionToEnd.Parent.Success;

			return sectionToEnd.Success;
		}

		internal static OutputSection CurrentSection
		{
			get
			{
				if (openSections.Count > 0)
					return openSections.Peek();
				else
					return defaultSection;
			}
		}

		static CaptureOutput? m_CapturedOutput;
		static OutputMessages? m_CapturedMessages;

		public static void StartCapture(string window = "General")
		{
			// A second StartCapture while one is active is ignored and does not switch windows.
			if (m_CapturedOutput != null)
				return;
			m_CapturedOutput = new CaptureOutput();
			m_CapturedMessages = new OutputMessages();
			CommonServices.Output.AddListener(window, m_CapturedOutput);
		}
		public static OutputMessages? EndCapture()
		{
			if (m_CapturedOutput != null)
			{
				CommonServices.Output.RemoveListener(m_CapturedOutput);
				m_CapturedOutput = null;
				// The list is not cleared, so a later StartCapture creates a fresh one; EndCapture
				// without an active capture returns a shared empty list.
				return m_CapturedMessages;
			}
			return EmptyOutputMessages;
		}
		/// <summary>
		/// Shared between calls, so callers must not add to it.
		/// </summary>
		static readonly OutputMessages EmptyOutputMessages = new OutputMessages();
		static int m_JobStart = 0;
	}
}
