// Stand-in for the absent host framework: the message service, showing message boxes.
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
			switch (MessageBox.Show(Form.ActiveForm, stMessage, Application.ProductName, buttons, MessageBoxIcon.Question, defaultButton))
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

		/// <summary>
		/// Asks the user and gives the answer; the key is not used here.
		/// </summary>
		public PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stKey)
		{
			return Prompt(stMessage, choice, defaultResult);
		}
	}
}
