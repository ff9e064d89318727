/*
 * Tests the shared TranslationManager singleton. It must offer exactly English then German, give a
 * nonempty and distinct text for each listed key in both languages, and raise LanguageChanged only
 * on a real change. Instance is state shared across tests, so each test saves CurrentLanguage
 * first and restores it in finally. The event test also unsubscribes its handler there, so a
 * failed assertion never leaves the manager in German or with a stray handler.
 */
namespace VideoBooster.Tests
{
    using System;
    using System.Globalization;
    using Ralbevel.Localization;
    using Xunit;

    public class TranslationManagerTests
    {
        private static readonly string[] saKeys =
        {
            "IDS_MSG_T0_FILE_NOT_FOUND", "IDS_MSG_T0_ADDFILESINPROGRESS", "IDS_MSG_T0_NO_ENTRYS", "IDS_MSG_T0_NO_ENTRYS_SEL",
            "IDS_MSG_T0_INVALID_PATH", "IDS_DLG_T0_AUTO_COLOR", "IDS_DLG_T0_INFO_WORKING", "IDS_DLG_T0_INFO_DONE"
        };

        [Fact]
        public void GetString_GivesATextForEachKeyInEachLanguage()
        {
            TranslationManager manager = TranslationManager.Instance;
            CultureInfo startLanguage = manager.CurrentLanguage;
            try
            {
                // The order matters because the loop below uses Languages[0] as English and
                // Languages[1] as German.
                Assert.Equal(new[] { "en", "de" }, Array.ConvertAll(manager.Languages, c => c.Name));
                foreach (string sKey in saKeys)
                {
                    manager.CurrentLanguage = manager.Languages[0];
                    string sEnglish = manager.GetString(sKey);
                    manager.CurrentLanguage = manager.Languages[1];
                    string sGerman = manager.GetString(sKey);

                    Assert.False(string.IsNullOrEmpty(sEnglish), sKey);
                    Assert.False(string.IsNullOrEmpty(sGerman), sKey);
                    // This catches a German entry that is a copy of the English text.
                    Assert.NotEqual(sEnglish, sGerman);
                }
            }
            finally
            {
                manager.CurrentLanguage = startLanguage;
            }
        }

        [Fact]
        public void CurrentLanguage_Change_RaisesLanguageChangedAndChangesTheText()
        {
            TranslationManager manager = TranslationManager.Instance;
            CultureInfo startLanguage = manager.CurrentLanguage;
            // The manager is put into English before subscribing, so the starting state is known.
            // Assigning the same language again must not raise the event.
            manager.CurrentLanguage = manager.Languages[0];
            int iChanged = 0;
            EventHandler onChanged = (sender, e) => iChanged++;
            manager.LanguageChanged += onChanged;
            try
            {
                manager.CurrentLanguage = manager.Languages[0];
                Assert.Equal(0, iChanged);

                manager.CurrentLanguage = manager.Languages[1];

                // Switching from English to German must raise the event exactly once.
                Assert.Equal(1, iChanged);
                Assert.Equal("de", manager.CurrentLanguage.Name);
                // Compares against a literal German text to prove that GetString follows the new
                // language.
                Assert.Equal("Fertig.", manager.GetString("IDS_DLG_T0_INFO_DONE"));
            }
            finally
            {
                manager.LanguageChanged -= onChanged;
                manager.CurrentLanguage = startLanguage;
            }
        }
    }
}
