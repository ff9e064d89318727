// Stand-in for the PelmerelInet2 service (online menus and version checks), which can't be had
// here. There is no server: the Service menu gets one entry per menu type, the version check finds
// no newer version, and a menu entry asks the program for nothing.
namespace Brivelin.CyUtil.Win32
{
    using System;
    using System.Reflection;
    using System.Windows.Controls;
    using Pelmerel;

    public static class AshInet2Api
    {
        public enum AinetResult
        {
            None,
            CloseApp,
            RestartApplication
        }

        public enum AinetMenuType
        {
            MyPelmerel,
            Settings,
            Help
        }

        public static bool Initialize(IntPtr hWnd, string sLanguage)
        {
            return true;
        }

        public static void GetMenu(AinetMenuType eMenuType)
        {
        }

        public static void AddMenuItems(ref StackPanel stackMenu, AinetMenuType eMenuType)
        {
            MenuEntryControl menuEntry = new MenuEntryControl();
            menuEntry.SetText(eMenuType.ToString());
            menuEntry.SetMenuID((int)eMenuType);
            stackMenu.Children.Add(menuEntry);
        }

        public static void SetMenuLanguage(ref StackPanel stackMenu, string sLanguage)
        {
        }

        public static bool StartAllChecks()
        {
            return true;
        }

        public static int ainet_ProcessMenuItem(IntPtr hWnd, int iMenuID)
        {
            return (int)AinetResult.None;
        }

        public static string GetProductDisplayVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public static void ainet_Shutdown(IntPtr hWnd)
        {
        }

        public static void ainet_Destroy()
        {
        }
    }
}
