/*
 * Adds an optional authorization check to pop-over nodes. A node keeps a security transaction only
 * if the security property marks it. From that transaction it derives a per-node boolean variable
 * name and a call expression for its value; these return null when no transaction is kept. The
 * static helpers walk a pop-over generator: one defines the boolean variables, recursing into
 * nested generators, and the other writes the assignment lines that initialize them.
 */
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using System.Linq;
using Artech.Common.Helpers;
using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Helpers;
using System.Collections.Generic;
using Artech.Genexus.Common;
using System.Text;
using Variables = Artech.Genexus.Common.Helpers.Variables;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	public abstract class CommonPopOver : IPopOverNode
	{
		private Transaction _securityTrn = null;
		
		public abstract string GetControl();
		public abstract string GetUrl(); 
		public abstract string GetCondition ();
		public abstract WebPanel GetWebPanel();
		public abstract void SetWebPanel(WebPanel webPanel);
		public abstract void AddArgument(string argument);
		public abstract CommonArguments GetArugments();
		
		/// <summary>
		/// A transaction for which SecurityTrnProperty is false is ignored, and the stored one
		/// stays as it was.
		/// </summary>
		public void SetSecurityTransction(Transaction trn)
		{
			if (Jalnora.SELDAZO.Common.PropertyDefinitions.SecurityTrnProperty.Instance.GetValue(trn))
			{
				_securityTrn = trn;
			}
		}

		public Transaction GetSecurityTransaction()
		{
			return _securityTrn;
		}
		
		/// <summary>
		/// Example: transaction "Customer" and web panel "CustomerView" give
		/// "IsAuthorized_PopOver_Customer_CustomerView". The web panel must be set before this is
		/// called.
		/// </summary>
		public string IsAuthorizedVariableName()
		{
			if(_securityTrn != null)
			{
				return "IsAuthorized_PopOver_" + _securityTrn.Name + "_" + GetWebPanel().Name;
			}
			
			return null;
		}
		
		/// <summary>
		/// Builds the call from the entity security name, the transaction name, the display
		/// activity and the web panel name, each written as a literal prefixed with '!'.
		/// </summary>
		public string GetSecurityPlainCondition()
		{
			if(_securityTrn != null)
			{
				return "SELDAZOIsAuthorizedActivityName(" + "!'" + Jalnora.SELDAZO.Common.PropertyDefinitions.EntitySecurityNameTrnProperty.Instance.GetValue(_securityTrn) + "', " + "!'" + _securityTrn.Name + "',"
					+ "SELDAZOStandardActivityType.Display, " + "!'" + Jalnora.SELDAZO.Common.PropertyDefinitions.DisplayUserActivityProperty.Instance.GetValue(_securityTrn) + "',"
					+ "!'" + GetWebPanel().Name + "')";
			}
			
			return null;
		}

		/// <summary>
		/// Writes "&amp;&lt;variable&gt; = &lt;condition&gt;"; writes nothing when there is no
		/// security transaction.
		/// </summary>
		public void AppendIsAuthorizedVariablesInitialization(StringBuilder sb)
		{
			if(_securityTrn != null)
			{
				sb.AppendLine("&" + this.IsAuthorizedVariableName() + " = " + this.GetSecurityPlainCondition());
			}
		}
		
		/// <summary>
		/// Grid conditions use the precomputed variable rather than the call itself.
		/// </summary>
		public string GetSecurityInGridCondition()
		{
			if(_securityTrn != null)
			{
				return "&" + this.IsAuthorizedVariableName();
			}
			
			return null;
		}
		
		/// <summary>
		/// Direct elements are covered only when plain pop-over controls are generated, and nested
		/// generators only when pop-over controls are. The same name is passed as key and as
		/// variable name.
		/// </summary>
		public static void DefinePopOverSecurityVariables(IDictionary<string, string> varDefinitions, IPopOverGenerator popOverGenerator)
		{
			// Define PopOver direct elements security variables
			if(PopOverHelper.ShouldGeneratePlainPopOversControls(popOverGenerator))
			{
				foreach(CommonPopOver popOver in popOverGenerator.GetPopOverDirectElements().OfType<CommonPopOver>())
				{
					if(!string.IsNullOrEmpty(popOver.IsAuthorizedVariableName()))
					{
						Helper.AddVariable(varDefinitions, popOver.IsAuthorizedVariableName(), Variables.Basic(popOver.IsAuthorizedVariableName(), popOver.IsAuthorizedVariableName(), eDBType.BOOLEAN));
					}
				}
			}
				
			// Define PopOver generator elements security variables
			if(PopOverHelper.ShouldGeneratePopOverControls(popOverGenerator))
			{
				if(popOverGenerator.GetPopOverGenerators() != null)
				{
					foreach(IPopOverGenerator generator in popOverGenerator.GetPopOverGenerators())
					{
						DefinePopOverSecurityVariables(varDefinitions, generator);
					}
				}
			}
		}
		
		/// <summary>
		/// Visits only this generator's direct elements, not nested generators, and writes one
		/// assignment per secured node.
		/// </summary>
		public static void AppendPopOverSecurityInitialization(StringBuilder sb, IPopOverGenerator popOverGenerator)
		{
			// Append PopOver direct elements security variables initialization
			if(popOverGenerator.GetPopOverDirectElements() != null)
			{
				foreach(CommonPopOver popOver in popOverGenerator.GetPopOverDirectElements().OfType<CommonPopOver>())
				{
					popOver.AppendIsAuthorizedVariablesInitialization(sb);
				}
			}
		}
	}
}
