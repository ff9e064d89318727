namespace Ralbevel.Localization
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Resources;

    /// <summary>
    /// The program's texts in the current language, from the string tables Strings.resx (English)
    /// and Strings.de.resx (German).
    /// </summary>
    public class TranslationManager
    {
        #region Variables

        private static TranslationManager translationManager;

        private readonly ResourceManager resourceManager = new ResourceManager("Ralbevel.Localization.Strings", typeof(TranslationManager).Assembly);

        private CultureInfo currentLanguage;

        #endregion Variables

        private TranslationManager()
        {
            Languages = new CultureInfo[] { new CultureInfo("en"), new CultureInfo("de") };

            // the user's language where there is a table, else English
            currentLanguage = Languages.FirstOrDefault(c => c.TwoLetterISOLanguageName == CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) ?? Languages[0];
        }

        public event EventHandler LanguageChanged;

        #region Public Properties

        public static TranslationManager Instance
        {
            get
            {
                if (translationManager == null)
                    translationManager = new TranslationManager();
                return translationManager;
            }
        }

        /// <summary>
        /// The languages that have a string table.
        /// </summary>
        public CultureInfo[] Languages { get; private set; }

        /// <summary>
        /// Setting another language raises LanguageChanged.
        /// </summary>
        public CultureInfo CurrentLanguage
        {
            get
            {
                return currentLanguage;
            }
            set
            {
                if (value == null || value.Equals(currentLanguage))
                    return;
                currentLanguage = value;
                if (LanguageChanged != null)
                    LanguageChanged(this, EventArgs.Empty);
            }
        }

        #endregion Public Properties

        #region Public Methods

        public string GetString(string sKey)
        {
            return resourceManager.GetString(sKey, currentLanguage);
        }

        #endregion Public Methods
    }
}
