using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization.Editor
{
    /// <summary>
    /// LocalizedText component.
    /// Handles text translation for Unity UI Text component.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class LocalizedText : MonoBehaviour
    {
        /// <summary>
        /// Key within the language source to show.
        /// </summary>
        public string localizedKey = "INSERT_KEY_HERE";

        private Text textObject;

        #region Unity
        /// <summary>
        /// Subscribes and then renders once at once, so the text is right even if the language
        /// never changes afterwards.
        /// </summary>
        private void Start()
        {
            textObject = GetComponent<Text>();

            LanguageManager languageManager = LanguageManager.Instance;
            languageManager.OnChangeLanguage += OnChangeLanguage;
            OnChangeLanguage(languageManager);
        }

        private void OnDestroy()
        {
            // HasInstance is checked rather than Instance, so unsubscribing does not depend on the
            // manager still existing at teardown.
            if (LanguageManager.HasInstance)
            {
                LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
            }
        }
        #endregion

        #region Event Handling

        private void OnChangeLanguage(LanguageManager languageManager)
        {
            // Each language change will update the text.
            textObject.text = LanguageManager.Instance.GetTextValue(localizedKey);
        }

        #endregion

    }
}
