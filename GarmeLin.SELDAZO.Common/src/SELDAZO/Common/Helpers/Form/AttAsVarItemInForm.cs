/*
 * Renders an item's variable value as read-only HTML by passing a ReadOnly attribute and a name
 * suffix to HtmlVariableValue. One shared instance is handed out by a static factory that rewrites
 * its suffix on each call.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Item;

namespace GarmeLin.SELDAZO.Common.Helpers.Form
{
	public class AttAsVarItemInForm : ItemInForm
	{
		private static AttAsVarItemInForm _attAsVarItemInForm;
		private AttAsVarItemInForm(string sufixVariableName)
		{
			SuffixAttAsVarName = sufixVariableName;
		}

		public string SuffixAttAsVarName { get; set; }

		public override string putNode(IElementRelativePositionItem item)
		{
			Dictionary<string, object> attributes = new Dictionary<string, object>();
			attributes.Add("ReadOnly", "True");
			return item.HtmlVariableValue(attributes, SuffixAttAsVarName);
		}

		public static ItemInForm GetAttAsVarItemInForm(string sufixAttAsVarName)
		{
			if (_attAsVarItemInForm == null)
			{
				_attAsVarItemInForm = new AttAsVarItemInForm(sufixAttAsVarName);
			}
			// This runs on every call, not just the first, so the shared instance always holds the
			// suffix of the latest request.
			_attAsVarItemInForm.SuffixAttAsVarName = sufixAttAsVarName;

			return _attAsVarItemInForm;
		}
	}
}
