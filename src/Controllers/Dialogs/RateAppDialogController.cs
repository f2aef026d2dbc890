using System;
using System.Globalization;
using Fillword.Utils;
using UnityEngine;

namespace Fillwords.Controllers.Dialogs
{
    public class RateAppDialogController : BaseDialogController
    {
        /// <summary>
        /// PlayerPrefs keys; renaming them loses the choices already saved on devices.
        /// </summary>
        private static readonly string IsRateAppShownPropertyName = "_IsRateAppShownProperty";
        private static readonly string DelayRateAppPropertyName = "_DelayRateAppProperty";

        public static bool IsRateAppShown
        {
            set {
                PlayerPrefs.SetInt(IsRateAppShownPropertyName, value ? 1 : 0);
                PlayerPrefs.Save();
            }
            get { return PlayerPrefs.GetInt(IsRateAppShownPropertyName, 0) > 0; }
        }

        /// <summary>
        /// The value is stored in the culture-independent round-trip form, so a change of the
        /// device's regional settings still reads it; a value saved in the device's own format
        /// is read as before. When nothing is stored, the getter returns yesterday so the prompt
        /// counts as due.
        /// </summary>
        public static DateTime DelayRateAppDateTime
        {
            set {
                PlayerPrefs.SetString(DelayRateAppPropertyName, value.ToString("o", CultureInfo.InvariantCulture));
                PlayerPrefs.Save();
            }
            get {
                string delayRateAppDateTimeString = PlayerPrefs.GetString(DelayRateAppPropertyName, string.Empty);
                if (string.IsNullOrEmpty(delayRateAppDateTimeString))
                {
                    return DateTime.UtcNow.AddDays(-1);
                }
                DateTime delayRateAppDateTime;
                return DateTime.TryParse(delayRateAppDateTimeString, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out delayRateAppDateTime)
                    ? delayRateAppDateTime : DateTime.Parse(delayRateAppDateTimeString);
            }
        }

        public static bool IsDialogAvailable()
        {
            // Shown only when never accepted or declined and the postponement time has passed.
            return !IsRateAppShown && !(DateTime.UtcNow.CompareTo(DelayRateAppDateTime) < 0);
        }

        public void OnCancelClick()
        {
            IsRateAppShown = true;
            CloseDialog();
        }

        /// <summary>
        /// Later postpones the prompt by one day without marking it as shown.
        /// </summary>
        public void OnLaterClick()
        {
            DelayRateAppDateTime = DateTime.UtcNow.AddDays(1);
            CloseDialog();
        }

        public void OnRateClick()
        {
            IsRateAppShown = true;
            Application.OpenURL(Consts.StoreLink);
            CloseDialog();
        }

        /// <summary>
        /// The back action cannot close this dialog; the user has to pick one of the buttons.
        /// </summary>
        public override bool IsCancelable()
        {
            return false;
        }
    }
}
