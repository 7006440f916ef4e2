/*
 * Describes one layout element to look for by its node name and the value of an identifying
 * attribute, and turns that into an XPath query and a readable label for validation messages.
 */
namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{
	internal class ControlToFindInLayout
	{

		private readonly string _nodeName;
		private readonly string _controlName;
		private readonly string _friendlyName;
		private readonly string _attributeXPath;

		public ControlToFindInLayout(string nodeName, string controlName, string friendlyName, bool isResponsive)
		{
			this._nodeName = nodeName;
			this._controlName = controlName;
			this._friendlyName = friendlyName;
			if (isResponsive)
			{
				this._attributeXPath = "controlName";
			}
			else
			{
				this._attributeXPath = "id";
			}
		}

		public string FriendlyControlTypeName
		{
			get
			{
				return this._friendlyName;
			}
		}

		public string ControlName
		{
			get
			{
				return this._controlName;
			}
		}

		public ControlToFindInLayout(string nodeName, string controlName, string friendlyName, string attributePath)
			: this(nodeName, controlName, friendlyName, false)
		{
			this._attributeXPath = attributePath;
		}

		public string XPath()
		{
			return string.Concat(new string[] { ".//", this._nodeName, "[@", this._attributeXPath, "=\"", this._controlName, "\"]" });
		}

		public string FriendlyToString()
		{
			return string.Concat(new string[] { this._friendlyName, " with control name ", this._controlName });
		}
	}
}
