namespace Ralbevel.ApplicationUtils
{
    using System;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Folders of the program.
    /// </summary>
    public class AppHelper
    {
        #region Variables

        private static AppHelper instance;

        #endregion Variables

        #region Public Properties

        public static AppHelper Instance
        {
            get
            {
                if (instance == null)
                    instance = new AppHelper();
                return instance;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// The program's folder in the common application data, company\title as in the registry
        /// key, joined with the sub folder; bCreate creates it when it is missing.
        /// </summary>
        public string GetCommonProgramDataFolder(string sSubFolder, bool bCreate)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            string sCompany = ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyCompanyAttribute))).Company;
            string sTitle = ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyTitleAttribute))).Title;

            string sFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), sCompany, sTitle, sSubFolder);
            if (bCreate)
                Directory.CreateDirectory(sFolder);
            return sFolder;
        }

        #endregion Public Methods
    }
}
