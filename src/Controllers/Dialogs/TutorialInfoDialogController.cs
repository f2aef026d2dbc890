/*
 * Shows a message in a dialog and, however the dialog is closed (its button or any other call to
 * CloseDialog), runs the callback stored by SetupDialog before the base close logic.
 */
using System;
using Fillwords.Utils;
using Fillwords.Utils.Localization;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Fillwords.Controllers.Dialogs
{
	public class TutorialInfoDialogController : BaseDialogController
	{
		public Text messageText;
		
		private Action _onCloseDialogDelegate;

		public void SetupDialog(string message, Action onCloseDialogDelegate)
		{
			messageText.text = message;
			_onCloseDialogDelegate = onCloseDialogDelegate;
		}

		public void OnCloseButtonClick()
		{
			CloseDialog();
		}

		public override void CloseDialog()
		{
			if (_onCloseDialogDelegate != null)
				_onCloseDialogDelegate();

			base.CloseDialog();
		}
	}
}
