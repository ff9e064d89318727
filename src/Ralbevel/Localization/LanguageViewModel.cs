namespace Ralbevel.Localization
{
    using System.Globalization;

    /// <summary>
    /// The languages for the settings' Language box; choosing one sets TranslationManager's
    /// CurrentLanguage.
    /// </summary>
    public class LanguageViewModel
    {
        public CultureInfo[] Languages
        {
            get { return TranslationManager.Instance.Languages; }
        }

        public CultureInfo CurrentLanguage
        {
            get { return TranslationManager.Instance.CurrentLanguage; }
            set { TranslationManager.Instance.CurrentLanguage = value; }
        }
    }
}
