// Stand-in for the absent host framework: the message service, showing message boxes.
using System;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.MessageService
{
	/// <summary>
	/// Shows messages and prompts as message boxes over the active window.
	/// </summary>
	[TypeGuid("{A3E2C1B5-7F04-4E8A-9D2B-6C5A1E0F3B22}")]
	public class MessageService : IMessageServiceWithKeys2
	{
		/// <summary>
		/// Where set (tests set it), answers every prompt in place of the user and no box is shown:
		/// it is given the message and the prompt's control (or null), may set the control's parts
		/// by their ids, and returns the answer.
		/// </summary>
		public static Func<string, ICustomControlProvider, PromptResult> Answer;

		/// <summary>
		/// Shows an error.
		/// </summary>
		public void Error(string stMessage)
		{
			MessageBox.Show(Form.ActiveForm, stMessage, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Asks the user and gives the answer.
		/// </summary>
		public PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult)
		{
			if (Answer != null)
				return Answer(stMessage, null);
			MessageBoxButtons buttons = MessageBoxButtons.OK;
			switch (choice)
			{
				case PromptChoice.OKCancel:
					buttons = MessageBoxButtons.OKCancel;
					break;
				case PromptChoice.YES_NO:
					buttons = MessageBoxButtons.YesNo;
					break;
				case PromptChoice.YES_NO_CANCEL:
					buttons = MessageBoxButtons.YesNoCancel;
					break;
			}
			MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1;
			if ((defaultResult == PromptResult.No && choice != PromptChoice.OKCancel) || (defaultResult == PromptResult.Cancel && choice == PromptChoice.OKCancel))
				defaultButton = MessageBoxDefaultButton.Button2;
			else if (defaultResult == PromptResult.Cancel && choice == PromptChoice.YES_NO_CANCEL)
				defaultButton = MessageBoxDefaultButton.Button3;
			return ToResult(MessageBox.Show(Form.ActiveForm, stMessage, Application.ProductName, buttons, MessageBoxIcon.Question, defaultButton));
		}

		/// <summary>
		/// Asks the user and gives the answer; the key is not used here.
		/// </summary>
		public PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stKey)
		{
			return Prompt(stMessage, choice, defaultResult);
		}

		/// <summary>
		/// Asks the user in a box that shows the message, the caller's control below it and the
		/// buttons of the choice; the control is taken out of the box again before it closes, so the
		/// caller can read it. The key is not used here.
		/// </summary>
		public PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stKey, ICustomControlProvider customControl)
		{
			if (customControl == null)
				return Prompt(stMessage, choice, defaultResult);
			if (Answer != null)
				return Answer(stMessage, customControl);
			using (Form form = new Form())
			{
				form.Text = Application.ProductName;
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.StartPosition = FormStartPosition.CenterParent;
				form.MinimizeBox = false;
				form.MaximizeBox = false;
				form.ShowInTaskbar = false;
				form.AutoSize = true;
				form.AutoSizeMode = AutoSizeMode.GrowAndShrink;
				FlowLayoutPanel panel = new FlowLayoutPanel();
				panel.FlowDirection = FlowDirection.TopDown;
				panel.AutoSize = true;
				panel.Padding = new Padding(8);
				Label label = new Label();
				label.Text = stMessage;
				label.AutoSize = true;
				label.MaximumSize = new Size(400, 0);
				panel.Controls.Add(label);
				panel.Controls.Add(customControl.ControlPanel);
				FlowLayoutPanel buttons = new FlowLayoutPanel();
				buttons.FlowDirection = FlowDirection.RightToLeft;
				buttons.AutoSize = true;
				buttons.Anchor = AnchorStyles.Right;
				PromptResult[] results = choice == PromptChoice.OK ? new PromptResult[] { PromptResult.OK }
					: choice == PromptChoice.OKCancel ? new PromptResult[] { PromptResult.OK, PromptResult.Cancel }
					: choice == PromptChoice.YES_NO ? new PromptResult[] { PromptResult.Yes, PromptResult.No }
					: new PromptResult[] { PromptResult.Yes, PromptResult.No, PromptResult.Cancel };
				for (int i = results.Length - 1; i >= 0; i--)
				{
					Button button = new Button();
					button.Text = results[i].ToString();
					button.DialogResult = ToDialogResult(results[i]);
					buttons.Controls.Add(button);
					if (results[i] == defaultResult)
						form.AcceptButton = button;
					if (results[i] == PromptResult.Cancel || (results[i] == PromptResult.No && choice == PromptChoice.YES_NO))
						form.CancelButton = button;
				}
				panel.Controls.Add(buttons);
				form.Controls.Add(panel);
				if (customControl.ControlToSelect != null)
					form.ActiveControl = customControl.ControlToSelect;
				DialogResult result = form.ShowDialog(Form.ActiveForm);
				panel.Controls.Remove(customControl.ControlPanel);
				return ToResult(result);
			}
		}

		private static PromptResult ToResult(DialogResult result)
		{
			switch (result)
			{
				case DialogResult.Yes:
					return PromptResult.Yes;
				case DialogResult.No:
					return PromptResult.No;
				case DialogResult.Cancel:
					return PromptResult.Cancel;
				default:
					return PromptResult.OK;
			}
		}

		private static DialogResult ToDialogResult(PromptResult result)
		{
			switch (result)
			{
				case PromptResult.Yes:
					return DialogResult.Yes;
				case PromptResult.No:
					return DialogResult.No;
				case PromptResult.Cancel:
					return DialogResult.Cancel;
				default:
					return DialogResult.OK;
			}
		}
	}
}
