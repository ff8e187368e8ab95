// Stand-in for the absent host framework: the dialog that writes a value into a variable of the online application.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Online;
using CM = PELTELOR.ElreVia.Core.ComponentModel.ComponentModel;

namespace PELTELOR.ElreVia.OnlineWin
{
	/// <summary>
	/// Asks for a variable of the online application ("SFC_PRG.bStart", offered: the POUs'
	/// variables, the steps' active flags and times, the actions' active flags) and a value as an
	/// IEC literal (TRUE, T#2s, 5), and writes it into the online manager's table.
	/// </summary>
	public class SetValueDialog : Form
	{
		private static readonly Regex s_timePart = new Regex(@"(\d+(?:\.\d+)?)(ms|d|h|m|s)", RegexOptions.IgnoreCase);

		private OnlineManager _manager;
		private ILanguageModelManager9 _languageModel;
		private ComboBox _variableCombo = new ComboBox();
		private TextBox _valueTextBox = new TextBox();
		private Label _currentLabel = new Label();

		/// <summary>
		/// The dialog for the application the manager is logged in to.
		/// </summary>
		public SetValueDialog(OnlineManager manager)
		{
			_manager = manager;
			_languageModel = CM.Singleton.GetSharedInstance<ILanguageModelManager9>(null);
			Text = "Set Value";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(420, 130);

			Label variableLabel = new Label { Text = "Variable:", Location = new Point(10, 14), AutoSize = true };
			_variableCombo.Name = "_variableCombo";
			_variableCombo.Location = new Point(90, 10);
			_variableCombo.Width = 320;
			_variableCombo.Items.AddRange(GetVariables().ToArray());
			_variableCombo.TextChanged += delegate { ShowCurrentValue(); };
			Label valueLabel = new Label { Text = "New value:", Location = new Point(10, 44), AutoSize = true };
			_valueTextBox.Name = "_valueTextBox";
			_valueTextBox.Location = new Point(90, 40);
			_valueTextBox.Width = 320;
			_currentLabel.Location = new Point(90, 68);
			_currentLabel.AutoSize = true;
			Button ok = new Button { Text = "OK", Location = new Point(250, 96), Width = 75 };
			ok.Click += delegate { Apply(); };
			Button cancel = new Button { Text = "Cancel", Location = new Point(335, 96), Width = 75, DialogResult = DialogResult.Cancel };
			Controls.AddRange(new Control[] { variableLabel, _variableCombo, valueLabel, _valueTextBox, _currentLabel, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// The variable, relative to the application ("SFC_PRG.bStart").
		/// </summary>
		public string Variable
		{
			get { return _variableCombo.Text; }
			set { _variableCombo.Text = value; }
		}

		/// <summary>
		/// The new value as typed.
		/// </summary>
		public string ValueText
		{
			get { return _valueTextBox.Text; }
			set { _valueTextBox.Text = value; }
		}

		/// <summary>
		/// Writes the value into the variable and closes the dialog; tells the user and stays open
		/// where the variable is unknown or the value does not fit its type.
		/// </summary>
		public bool Apply()
		{
			IVarRef varRef = _languageModel.GetVarReference(OnlineManager.APPLICATION_NAME + "." + Variable.Trim());
			object value = varRef.AddressInfo != null ? ParseValue(varRef.Type, ValueText) : null;
			if (value == null)
			{
				MessageBox.Show(this, varRef.AddressInfo == null ? "The variable '" + Variable + "' is not known." : "'" + ValueText + "' is not a value of the type " + varRef.Type.Name + ".", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			_manager.SetValue(varRef, value);
			DialogResult = DialogResult.OK;
			return true;
		}

		private void ShowCurrentValue()
		{
			IVarRef varRef = _languageModel.GetVarReference(OnlineManager.APPLICATION_NAME + "." + Variable.Trim());
			object value = varRef.AddressInfo != null ? _manager.GetValue(varRef) : null;
			_currentLabel.Text = value != null ? "Current value: " + FormatValue(value) + " (" + varRef.Type.Name + ")" : string.Empty;
		}

		/// <summary>
		/// The variables with a value that the charts show: those declared in the POUs of the project, and
		/// the active flag and time of each step and the active flag of each action.
		/// </summary>
		private List<string> GetVariables()
		{
			List<string> result = new List<string>();
			foreach (Signature signature in LanguageModelManager.Instance.GetPOUSignatures(_manager.ProjectHandle))
			{
				foreach (Variable variable in signature.Variables)
				{
					string[] astMembers = variable.Type.EndsWith("SFCStepType", StringComparison.OrdinalIgnoreCase) ? new[] { "._x", ".t" }
						: variable.Type.EndsWith("SFCActionType", StringComparison.OrdinalIgnoreCase) ? new[] { ".x" } : new[] { string.Empty };
					foreach (string stMember in astMembers)
					{
						string stName = signature.Name + "." + variable.Name + stMember;
						IVarRef varRef = _languageModel.GetVarReference(OnlineManager.APPLICATION_NAME + "." + stName);
						if (varRef.AddressInfo != null && OnlineManager.DefaultValue(varRef.Type) != null)
							result.Add(stName);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// The value of an IEC literal for the type (a bool for BOOL, a TimeSpan for TIME, a long for
		/// the integers, a double for the reals, a string); null where it does not fit.
		/// </summary>
		private static object ParseValue(ICompiledType type, string stText)
		{
			string st = (stText ?? string.Empty).Trim().Replace("_", string.Empty);
			switch (type != null ? type.Name : null)
			{
				case "BOOL":
					if (st == "1" || st.Equals("TRUE", StringComparison.OrdinalIgnoreCase))
						return true;
					if (st == "0" || st.Equals("FALSE", StringComparison.OrdinalIgnoreCase))
						return false;
					return null;
				case "TIME":
					return ParseTime(st);
				case "REAL":
				case "LREAL":
					double d;
					return double.TryParse(st, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (object)d : null;
				case "STRING":
				case "WSTRING":
					string stString = (stText ?? string.Empty).Trim();
					return stString.Length >= 2 && stString[0] == '\'' && stString[stString.Length - 1] == '\'' ? stString.Substring(1, stString.Length - 2) : stString;
				default:
					long l;
					if (type == null || type.Class != TypeClass.Elementary)
						return null;
					return long.TryParse(st, NumberStyles.Integer, CultureInfo.InvariantCulture, out l) ? (object)l : null;
			}
		}

		private static object ParseTime(string st)
		{
			int nHash = st.IndexOf('#');
			if (nHash < 0 || !(st.Substring(0, nHash).Equals("T", StringComparison.OrdinalIgnoreCase) || st.Substring(0, nHash).Equals("TIME", StringComparison.OrdinalIgnoreCase)))
				return null;
			string stRest = st.Substring(nHash + 1);
			bool bNegative = stRest.StartsWith("-");
			if (bNegative)
				stRest = stRest.Substring(1);
			MatchCollection parts = s_timePart.Matches(stRest);
			int nLength = 0;
			double dMilliseconds = 0;
			foreach (Match part in parts)
			{
				double dValue = double.Parse(part.Groups[1].Value, CultureInfo.InvariantCulture);
				switch (part.Groups[2].Value.ToLowerInvariant())
				{
					case "d": dMilliseconds += dValue * 86400000; break;
					case "h": dMilliseconds += dValue * 3600000; break;
					case "m": dMilliseconds += dValue * 60000; break;
					case "s": dMilliseconds += dValue * 1000; break;
					default: dMilliseconds += dValue; break;
				}
				nLength += part.Length;
			}
			if (parts.Count == 0 || nLength != stRest.Length)
				return null;
			return TimeSpan.FromMilliseconds(bNegative ? -dMilliseconds : dMilliseconds);
		}

		/// <summary>
		/// The value as an IEC literal: TRUE/FALSE, T#1s500ms, numbers.
		/// </summary>
		private static string FormatValue(object value)
		{
			if (value is bool)
				return (bool)value ? "TRUE" : "FALSE";
			if (value is TimeSpan)
			{
				TimeSpan ts = (TimeSpan)value;
				StringBuilder sb = new StringBuilder();
				ts = ts.Duration();
				if (ts.Days > 0) sb.Append(ts.Days).Append("d");
				if (ts.Hours > 0) sb.Append(ts.Hours).Append("h");
				if (ts.Minutes > 0) sb.Append(ts.Minutes).Append("m");
				if (ts.Seconds > 0) sb.Append(ts.Seconds).Append("s");
				if (ts.Milliseconds > 0 || sb.Length == 0) sb.Append(ts.Milliseconds).Append("ms");
				return ((TimeSpan)value < TimeSpan.Zero ? "T#-" : "T#") + sb;
			}
			if (value is string)
				return "'" + value + "'";
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}
}
