/*
 * Accumulates text in a StringBuilder while tracking an indent level counted in tab characters.
 * Writers call Tabs to start a line at the current level and NewLine to end it. Command and
 * Comment wrap both around one piece of text, and Content returns everything written so far.
 */
using System.Linq;
using System.Text;

namespace LanviRa.Utils.ObjectParts
{
	public class TextPart
	{
		protected StringBuilder Source { get; private set; }
		readonly private int m_tabstop = 1;
		readonly private char m_tabchar = '\t';
		/// <summary>
		/// The current depth in tab stops. Indent adds m_tabstop (1), and Outdent clamps at 0, so
		/// extra closers never produce negative tabs.
		/// </summary>
		private int m_indent;
		#region Constructor
		public TextPart()
		{
			Source = new StringBuilder();
		} 

		public TextPart(string initialContent)
		{
			Source = new StringBuilder(initialContent);
		}
		#endregion

		/// <summary>
		/// Starts with Tabs but ends no line; follow it with NewLine or use AppendLine.
		/// </summary>
		public void Append(string code)
		{
			Tabs();
			Source.Append(code);
		}

		public void AppendLine(string code)
		{
			Append(code);
			NewLine();
		}

		public void Clear()
		{
			// Empties the text but leaves m_indent unchanged.
			Source.Clear();
		}
		public virtual void NewLine()
		{
			// Lines always end with '\n' alone, whatever the platform.
			Source.Append('\n');
		}
		public void Tabs()
		{
			Source.Append(m_tabchar, m_indent);
		}

		public void Indent()
		{
			m_indent += m_tabstop;
		}

		public void Outdent()
		{
			m_indent -= m_tabstop;
			if (m_indent < 0)
				m_indent = 0;
		}

		#region Content
		public string Content
		{
			get { return Source.ToString(); }
		}
		#endregion

		public void Command(string command)
		{
			Command(command, null);
		}

		public void Command(string command, string comment)
		{
			Tabs();
			Source.Append(command);
			if (!string.IsNullOrEmpty(comment))
			{
				Source.Append(" /* ");
				Source.Append(comment);
				Source.Append(" */");
			}
			NewLine();
		}

		public void Comment(string comment)
		{
			Tabs();
			Source.Append(" /* ");
			Source.Append(comment);
			Source.Append(" */");
			NewLine();
		}
	}
}
