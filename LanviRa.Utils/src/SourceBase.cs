/*
 * Builds generated source text in a StringBuilder with a tab-based indent level. Only AppendLine
 * writes the current tabs, while Append and NewLine write raw text.
 */
using System.Text;

namespace LanviRa.Utils
{
	public class SourceBase
	{
		private int m_indent;
		private int m_tabstop;
		private readonly char m_tabchar;
		private StringBuilder m_source;

		public SourceBase()
		{
			m_source = new StringBuilder();
			m_indent = 0;
			m_tabstop = 1;
			m_tabchar = '\t';
		}

		public void Append(string Code)
		{
			m_source.Append(Code);
		}

		public void AppendLine(string Code)
		{
			Tabs();
			m_source.AppendLine(Code);
		}

		public void Clear()
		{
			m_source.Remove(0, m_source.Length);
		}

		public virtual void NewLine()
		{
			m_source.Append('\n');
		}

		public void Tabs()
		{
			m_source.Append(m_tabchar, m_indent);
		}

		public void Indent()
		{
			m_indent += m_tabstop;
		}

		public void Outdent()
		{
			m_indent -= m_tabstop;
			// Clamps at zero, so extra Outdent calls never give Tabs a negative repeat count.
			if (m_indent >= 0)
			{
				return;
			}

			m_indent = 0;
		}

		public string Content
		{
			get
			{
				return m_source.ToString();
			}
		}

		public StringBuilder Source => m_source;
	}
}
