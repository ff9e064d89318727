using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;


namespace VideoBooster
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        #region Declaration and Properties


        // Declarations:

        // === Variables ===

        // Current version info (the true version number is evaluated from the running executable)
        public string sAPPINSTALL_VERSION;

        // Globals used for Registry access
        public string g_sAppTitle;
        public string g_sAppCompany;
        public string g_sAppRegKey;

        /// <summary>
        /// Null unless the first command-line argument names an existing file with an accepted
        /// extension.
        /// </summary>
        private string cmdInputFile;


        // PREVIOUS WINDOW STATE:
        // Access the previous (or current) window state
        public WindowState PreviousWindowState { get; private set; }



        // WINDOW'S HANDLE:
        // Access is for window handling API's
        public IntPtr Handle
        {
            get
            {
                // A new helper is made on each access. It returns IntPtr.Zero until the window's
                // HWND has been created, so callers must run after the window is shown.
                WindowInteropHelper wih = new WindowInteropHelper(this);
                return wih.Handle;
            }
        }

        #endregion Declaration and Properties

        #region WINDOWS WINAPI - Routed Events


        #region Import From DLL Files

        // 1a: Import from DLL file for: GetSystemMenu
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        // 1b: Import from DLL file for: InsertMenu
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool InsertMenu(IntPtr hMenu,
        int wPosition,
        int wFlags,
        int wIDNewItem,
        string lpNewItem);

        // 1c:Import from DLL file for: EnableMenuItem
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool EnableMenuItem(
        IntPtr hMenu,
        uint uIDEnableItem,
        uint uEnable);

        // 1d:Import from DLL file for: TrackPopupMenuEx
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern uint
             TrackPopupMenuEx(IntPtr hMenu,
                                      uint uFlags,
                                      int x,
                                      int y,
                                      IntPtr hWnd,
                                      IntPtr tpmParams);

        // 1e:Import from DLL file for: PostMessage
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool PostMessage(
        IntPtr hWnd,
        uint Msg,
        IntPtr wParam,
        IntPtr lParam);

        // 1f:Import from DLL file for: GetWindowLong
        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        // 1f:Import from DLL file for: SetWindowLong
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        #endregion

        #region Defines of WINAPI values

        // 2: Defines from WinUser.h

        const int GWL_STYLE = -16;
        const int WS_SYSMENU = 0x80000;

        public const int WM_SYSCOMMAND = 0x0112;
        public const int WM_CLOSE = 0x0010;
        public const uint TPM_RETURNCMD = 0x0100;

        const uint MF_INSERT = 0x00000000;
        const uint MF_CHANGE = 0x00000080;
        const uint MF_APPEND = 0x00000100;
        const uint MF_DELETE = 0x00000200;
        const uint MF_REMOVE = 0x00001000;

        const uint MF_BYCOMMAND = 0x00000000;
        const uint MF_BYPOSITION = 0x00000400;

        const uint MF_SEPARATOR = 0x00000800;
        const uint MF_ENABLED = 0x00000000;
        const uint MF_GRAYED = 0x00000001;
        const uint MF_DISABLED = 0x00000002;
        const uint MF_UNCHECKED = 0x00000000;
        const uint MF_CHECKED = 0x00000008;
        const uint MF_USECHECKBITMAPS = 0x00000200;
        const uint MF_STRING = 0x00000000;
        const uint MF_BITMAP = 0x00000004;
        const uint MF_OWNERDRAW = 0x00000100;
        const uint MF_POPUP = 0x00000010;
        const uint MF_MENUBARBREAK = 0x00000020;
        const uint MF_MENUBREAK = 0x00000040;

        const uint SC_SIZE = 0xF000;
        const uint SC_MOVE = 0xF010;
        const uint SC_MINIMIZE = 0xF020;
        const uint SC_MAXIMIZE = 0xF030;
        const uint SC_NEXTWINDOW = 0xF040;
        const uint SC_PREVWINDOW = 0xF050;
        const uint SC_CLOSE = 0xF060;
        const uint SC_RESTORE = 0xF120;

        const int WM_SHOWWINDOW = 0x0018;

        #endregion


        // Main Window Loaded Event Handler: adds the system menu style to the window
        void Window1_AddSystemMenu(object sender, RoutedEventArgs e)
        {
            // The XAML sets WindowStyle None, which leaves out WS_SYSMENU. Without this bit
            // GetSystemMenu in headerLogo_MouseLeftButtonDown has no menu to show. This runs on
            // Loaded because Handle is IntPtr.Zero until the HWND exists.
            SetWindowLong(Handle, GWL_STYLE, GetWindowLong(Handle, GWL_STYLE) | WS_SYSMENU);
        }

        #endregion WINDOWS WINAPI - Routed Events

        #region ASH INET API

        // 1: PelmerelInet2 API calls
        void InitializeINET_API(object sender, EventArgs e)
        {
            // initialize PelmerelInet2
            // IMPORTANT: must be called before any other PelmerelInet2 function!
            string sLang = Ralbevel.Localization.TranslationManager.Instance.CurrentLanguage.Name.ToString();
            // Initialize must succeed before any other AshInet2Api call. On failure the
            // application shuts down with exit code 0x0010, and the return skips the menu setup.
            bool result = Brivelin.CyUtil.Win32.AshInet2Api.Initialize(this.Handle, sLang);
            if (result == false)
            {
                App.Current.Shutdown(0x0010);
                return;
            }

            // menu entries after the menus show up in the main window ("items_added" event from PelmerelInet2)
            Brivelin.CyUtil.Win32.AshInet2Api.AddMenuItems(ref MenuEntryControlStack, Brivelin.CyUtil.Win32.AshInet2Api.AinetMenuType.MyPelmerel);
            Brivelin.CyUtil.Win32.AshInet2Api.AddMenuItems(ref MenuEntryControlStack, Brivelin.CyUtil.Win32.AshInet2Api.AinetMenuType.Settings);
            Brivelin.CyUtil.Win32.AshInet2Api.AddMenuItems(ref MenuEntryControlStack, Brivelin.CyUtil.Win32.AshInet2Api.AinetMenuType.Help);

            // start checking for latest version number
            result = Brivelin.CyUtil.Win32.AshInet2Api.StartAllChecks();
            // A failed version check also ends the application.
            if (result == false)
            {
                App.Current.Shutdown(0x0010);
            }

        } // Method void InitializeINET_API

        // 1: PelmerelInet2 API calls
        void InitializeINET_API(object sender, RoutedEventArgs e)
        {
            // initialize PelmerelInet2
            // IMPORTANT: must be called before any other PelmerelInet2 function!
            string sLang = Ralbevel.Localization.TranslationManager.Instance.CurrentLanguage.Name.ToString();
            bool result = Brivelin.CyUtil.Win32.AshInet2Api.Initialize(this.Handle, sLang);
            if (result == false)
            {
                App.Current.Shutdown(0x0010);
                return;
            }

            // get all necessary menu entry informations from PelmerelInet2
            Brivelin.CyUtil.Win32.AshInet2Api.GetMenu(Brivelin.CyUtil.Win32.AshInet2Api.AinetMenuType.MyPelmerel);
            Brivelin.CyUtil.Win32.AshInet2Api.GetMenu(Brivelin.CyUtil.Win32.AshInet2Api.AinetMenuType.Settings);
            Brivelin.CyUtil.Win32.AshInet2Api.GetMenu(Brivelin.CyUtil.Win32.AshInet2Api.AinetMenuType.Help);

        } // Method void InitializeINET_API

        // LayoutUpdated Event Handler
        // Purpose: Remember the current window state
        // Called: every time a layout update is necessary
        private void Window_LayoutUpdated(object sender, EventArgs e)
        {
            // Save the window state in the PreviousWindowState member, but not while minimized
            if (this.WindowState != WindowState.Minimized)
                PreviousWindowState = this.WindowState;
        }

        // A file given to a second start opens like cmdInputFile at the first start
        public void ApendArgs(string[] args)
        {
            if (args.Length > 0 && System.IO.File.Exists(args[0]) && ucConvertVideo.IsVideoExtension(System.IO.Path.GetExtension(args[0])))
                ucConvertVideo.OpenCmdFile(args[0]);
        }


        // Activate Function
        // Purpose: custom activate function for gratis single instance applications!
        //          it works with 'System.Windows.Window.Activate' and extends the functionality with showing from minimized
        public bool Activate(bool restoreIfMinimized)
        {
            // PreviousWindowState holds the last state before minimizing: Normal restores to
            // Normal, Maximized to Maximized.
            if (restoreIfMinimized && this.WindowState == WindowState.Minimized)
                this.WindowState = (PreviousWindowState == System.Windows.WindowState.Normal ? WindowState.Normal : WindowState.Maximized);

            // Returns true only if the window was actually activated.
            return base.Activate();
        }


        #endregion ASH INET API

        #region INITIALIZATION

        public Window1()
        {
            InitializeComponent();

            // Initialize variables...
            System.Reflection.AssemblyTitleAttribute myAppTitle = (System.Reflection.AssemblyTitleAttribute)System.Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyTitleAttribute));
            // The assembly must carry AssemblyTitle and AssemblyCompany attributes. Otherwise
            // GetCustomAttribute yields null and these lines throw.
            g_sAppTitle = myAppTitle.Title;
            System.Reflection.AssemblyCompanyAttribute myCompanyTitle = (System.Reflection.AssemblyCompanyAttribute)System.Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyCompanyAttribute));
            g_sAppCompany = myCompanyTitle.Company;
            // For example, company Co and title App give Software\Co\App under HKEY_CURRENT_USER.
            g_sAppRegKey = "Software" + "\\" + g_sAppCompany + "\\" + g_sAppTitle;

            // Set titles 
            Title = g_sAppTitle;
            txtAppTitle.Text = g_sAppTitle;

            // Add system menu to be used as a second right-click menu on the title bar
            Loaded += new RoutedEventHandler(Window1_AddSystemMenu);

            // Is needed to resize player window on maximizing app window
            StateChanged += new System.EventHandler(Window1_StateChanged);


            // Parse for Command Line
            int iArgsCount = Environment.GetCommandLineArgs().Length;
            // Index 0 is the executable path, so only the first user argument is considered.
            if (iArgsCount > 1)
            {
                try
                {
                    string str = Environment.GetCommandLineArgs()[1];
                    System.IO.FileInfo file = new System.IO.FileInfo(str);

                    // The argument is kept only if the file exists and its lower-case extension is
                    // not empty and in stdFileFilter. An invalid path makes FileInfo throw; the
                    // catch swallows it and cmdInputFile stays null.
                    if (file.Exists && ucConvertVideo.IsVideoExtension(file.Extension))
                    {
                        cmdInputFile = str;
                    }
                }
                catch { }
            }

            // get the version of the app which is installed...
            Microsoft.Win32.RegistryKey regKeyUserAppData;
            object obj;
            regKeyUserAppData = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(this.g_sAppRegKey);
            if (regKeyUserAppData != null)
            {
                obj = regKeyUserAppData.GetValue("InstallVersion");
                if (obj != null)
                    sAPPINSTALL_VERSION = obj.ToString();
                regKeyUserAppData.Close();
            }
            // A missing key, a missing value or an empty value all fall back to the assembly
            // version, for example 1.2.3.4.
            if (string.IsNullOrEmpty(sAPPINSTALL_VERSION))
                sAPPINSTALL_VERSION = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();


            // initialize PelmerelInet2 for each language change!
            Ralbevel.Localization.TranslationManager.Instance.LanguageChanged += new EventHandler(Instance_LanguageChanged);
            // ***!!! yes - it is necessary => the Language is only once ('Start') set in the resource file!!!

        }

        private void Instance_LanguageChanged(object sender, EventArgs e)
        {
            Brivelin.CyUtil.Win32.AshInet2Api.SetMenuLanguage(ref MenuEntryControlStack, Ralbevel.Localization.TranslationManager.Instance.CurrentLanguage.Name.ToString());
        }

        // Destructor (~)
        // Purpose: Clean up native resources
        // Called: Window is closed
        ~Window1()
        {
            // Runs on the finalizer thread when the garbage collector reclaims the window, so its
            // timing is not tied to closing.
            Brivelin.CyUtil.Win32.AshInet2Api.ainet_Destroy();
        }

        // Window Loaded Event
        // Purpose: (a) - Initialize the controls
        //          (b) - Begin the fadein and fadeout storyboards
        // Called: After the window is displayed
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Initialize controls
            InitializeControls();

            if (ucSettings.checkBoxStartMaximized.IsChecked == true)
            {
                WindowState = System.Windows.WindowState.Maximized;
            }

            // Display and fadein the main window
            Storyboard fadeInStoryBrd = (Storyboard)this.FindResource("fadeInMain");
            fadeInStoryBrd.Begin(this);

            // Initialize the PelmerelInet API after the main window fadeout completes...
            Storyboard fadeoutStoryBrd = (Storyboard)FindResource("fadeOutMain");
            // The PelmerelInet2 setup runs from Completed, so it starts only after this 0.5 s
            // storyboard ends. The rectangle is still Hidden here, so this run changes nothing on
            // screen and acts only as a delay. The handler stays attached to the shared resource
            // instance until fadeOutMain(bool) removes it.
            fadeoutStoryBrd.Completed += new EventHandler(InitializeINET_API);
            fadeoutStoryBrd.Begin(this);

            // This is the no-file state: Save, Information and rotation are disabled, the Open
            // button shows, and the player is hidden.
            EnableMenuItems(false);


            if (cmdInputFile != null)
            {
                // A file passed on the command line opens only after the controls are initialized.
                ucConvertVideo.OpenCmdFile(cmdInputFile);
            }
        }

        // Window State Changed Event
        // Purpose: resize player window on window resizing
        private void Window1_StateChanged(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                btnMax_Img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/Main/norm.png"));
                img_Maximize.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/Buttons/btn_restore.png"));
            }
            else
            {
                btnMax_Img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/Main/max.png"));
                img_Maximize.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/Buttons/btn_Maximize.png"));
            }

        }

        #endregion INITIALIZATION

        #region EVENTS AND FUNCTIONS

        // Window Closing Event
        // Purpose: Close all controls
        // Called: When the window is about to close
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The controls close before ainet_Shutdown, which must be the last PelmerelInet2 call.
            CloseControls();

            // shut down PelmerelInet2
            // IMPORTANT: must be called when all other PelmerelInet2 functions have been called 
            Brivelin.CyUtil.Win32.AshInet2Api.ainet_Shutdown(Handle);
        }

        // Window Size Changed Event
        // Purpose: Resize all child controls if the window is resized
        // Called: If the window is resized
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ucConvertVideo.ctrlPreviewPlayer.ResizePlayerWindow();
            ucConvertVideo.ctrlOriginalPlayer.ResizePlayerWindow();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // process help
            if (e.Key == Key.F1)
            {
                mainMenu_Help_Click(null, null);
            }
        }



        #region CAPTION EVENTS


        private void Border_Top_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // A double-click toggles maximize. Any other press starts DragMove, which works only
            // while the left button is down.
            if (e.ClickCount == 2)
            {
                if (WindowState == WindowState.Maximized)
                {
                    WindowState = WindowState.Normal;

                    btnMax_Img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/Main/max.png"));
                    img_Maximize.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/Buttons/btn_Maximize.png"));
                    
                }
                else
                {
                    WindowState = WindowState.Maximized;

                    btnMax_Img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/Main/norm.png"));
                    img_Maximize.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/Buttons/btn_restore.png"));
                }
            }
            else
            {
                this.DragMove();
            }
        }

        private void btnMax_Click(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;

                btnMax_Img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/Main/max.png"));
                img_Maximize.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/Buttons/btn_Maximize.png"));
            }
            else
            {
                // Maximizes while the style is ToolWindow and then sets the style back to None, so
                // the window ends up borderless. Keep these three assignments in this order. The
                // double-click path in Border_Top_MouseLeftButtonDown maximizes without this
                // switch.
                WindowStyle = WindowStyle.ToolWindow;
                WindowState = WindowState.Maximized;
                WindowStyle = WindowStyle.None;

                btnMax_Img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/Main/norm.png"));
                img_Maximize.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/Buttons/btn_restore.png"));
            }
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void image_LogoBottomRight_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GoToWebPage("http://www.vendor.example");
        }

        private void headerLogo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {   // Caption dropdown menu...
            //// Do a double click... so close program
            if (e.ClickCount == 2)
            {
                // A double-click on the logo closes the window, like a classic caption icon.
                Close();
                return;
            }

            // Doing a left menu
            {
                IntPtr hSysMenu = GetSystemMenu(Handle, false);
                if (WindowState == System.Windows.WindowState.Normal)
                {
                    // MF_DISABLED without MF_GRAYED makes Restore inactive without graying it.
                    // Restore is enabled in every state other than Normal.
                    EnableMenuItem(hSysMenu, SC_RESTORE, MF_DISABLED);
                }
                else
                {
                    EnableMenuItem(hSysMenu, SC_RESTORE, MF_ENABLED);
                }

                // Custom: new drop down menu at caption left corner
                uint TPM_LEFTALIGN = 0x0000;
                // TPM_RETURNCMD makes the call return the chosen command ID instead of sending it,
                // and 0 when the menu is dismissed. The menu opens just below the title row. For
                // example, Left 100, border 4 and Border_Top height 32 give x = 104 and y = Top +
                // 36.
                var returnValue = TrackPopupMenuEx(hSysMenu, TPM_LEFTALIGN | TPM_RETURNCMD, (int)(Left + SystemParameters.ResizeFrameVerticalBorderWidth), (int)(Top + SystemParameters.ResizeFrameHorizontalBorderHeight + Border_Top.ActualHeight), Handle, IntPtr.Zero);

                if (returnValue != 0)
                {
                    // Posting WM_SYSCOMMAND with the returned ID lets the window itself carry out
                    // move, size, close and the other system commands.
                    PostMessage(Handle, WM_SYSCOMMAND, (IntPtr)returnValue, IntPtr.Zero);
                }
            }
        }

        #endregion

        #region SIDE MENU PROCEDURES


        // Initializes all controls
        public void InitializeControls()
        {
            ucConvertVideo.InitControl();
            ucSettings.InitControl();
            ucBatchProcessing.InitControl();
        }

        // Close all controls
        public void CloseControls()
        {
            ucConvertVideo.CloseControl();
            ucSettings.CloseControl();
            ucBatchProcessing.CloseControl();
        }

        // Enable main menu items via current state
        public void EnableMenuItems(bool bEnable)
        {
            // True means a file is loaded; each branch sets exactly the opposite states of the
            // other.
            if (bEnable)
            {
                stack_MenuSave.IsEnabled = true;
                stack_MenuImageInfo.IsEnabled = true;
                stack_MenuRotateLeft.IsEnabled = true;
                stack_MenuRotateRight.IsEnabled = true;

                ucConvertVideo.button_GlobalSaveFile.Visibility = Visibility.Visible;
                ucConvertVideo.button_GlobalOpenFile.Visibility = Visibility.Hidden;

                ucConvertVideo.grid_OptimizationSlider.Visibility = Visibility.Visible;
                ucConvertVideo.grid_RotateButtons.Visibility = Visibility.Visible;

                ucConvertVideo.HidePlayerWindow(false);  // unhide player
            }
            else
            {
                stack_MenuSave.IsEnabled = false;
                stack_MenuImageInfo.IsEnabled = false;
                stack_MenuRotateLeft.IsEnabled = false;
                stack_MenuRotateRight.IsEnabled = false;

                ucConvertVideo.button_GlobalSaveFile.Visibility = Visibility.Hidden;
                ucConvertVideo.button_GlobalOpenFile.Visibility = Visibility.Visible;

                ucConvertVideo.grid_OptimizationSlider.Visibility = Visibility.Hidden;
                ucConvertVideo.grid_RotateButtons.Visibility = Visibility.Hidden;

                ucConvertVideo.HidePlayerWindow(true);  // hide player
            }
        }

        // Open a file
        private void mainMenu_OpenFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ucConvertVideo.btnOpenPhoto_Click(null, null);
            }
            catch { }
        }

        // Save (convert) the current file
        private void mainMenu_SaveFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ucConvertVideo.btnStartCurrentConvert_Click(null, null);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        // Start the batch processing mode
        private void mainMenu_Batch_Click(object sender, RoutedEventArgs e)
        {
            // The convert list is cleared before the batch overlay is shown.
            ucConvertVideo.ClearList();
            this.fadeInBatchMode(true);
        }


        // Exit the program having a nested menu
        private void mainMenu_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        // Display the image informations
        private void mainMenu_ImageInformation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ucConvertVideo.menuVideoInformation_Click(null, null);
            }
            catch { }
        }

        // Rotate image to left
        public void mainMenu_RotateLeft_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ucConvertVideo.btnEditRotateLeft_Click(null, null);
            }
            catch { }
        }

        // Rotate image to right
        public void mainMenu_RotateRight_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ucConvertVideo.btnEditRotateRight_Click(null, null);
            }
            catch { }
        }

        // Auto Color
        private void checkBox_MenuAutoColor_Checked(object sender, RoutedEventArgs e)
        {
            ucConvertVideo.EnhancePreview(false);
        }
        private void checkBox_MenuAutoColor_Unchecked(object sender, RoutedEventArgs e)
        {
            ucConvertVideo.EnhancePreview(false);
        }

        // Menu Settings clicked
        private void mainMenu_Settings_Click(object sender, RoutedEventArgs e)
        {
            btnShowSettings_Click(null, null); // fade over screen
        }

        // Help clicked
        private void mainMenu_Help_Click(object sender, RoutedEventArgs e)
        {
            // Every failure while reading HelpURL leaves sHelpURL null: a missing key gives a null
            // myRegKeyUser, and a missing value gives a null from GetValue. Either throws on the
            // next call and is caught.
            Microsoft.Win32.RegistryKey myRegKeyUser;
            myRegKeyUser = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(this.g_sAppRegKey);

            string sHelpURL = null;
            try
            {
                sHelpURL = myRegKeyUser.GetValue("HelpURL").ToString();  // Read entry HelpURL
            }
            catch
            {
                sHelpURL = null;
            }
            finally
            {
                if (myRegKeyUser != null)
                    myRegKeyUser.Close();
            }

            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            string sHelpDIR = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "help");
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(sHelpDIR);
            string culture_info_name = System.Globalization.CultureInfo.CurrentUICulture.Name;
            // For example, assembly name App and UI culture de-DE give help\App_de-DE.chm.
            string sHelpCHM = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + "_" + culture_info_name + ".chm";
            string sHelpFN = System.IO.Path.Combine(sHelpDIR, sHelpCHM);
            if (System.IO.File.Exists(sHelpFN) == false)
            {
                // use any other CHM file
                try
                {
                    // This takes the first .chm in the help folder. A missing folder or an empty
                    // match throws, and the throw is swallowed, so sHelpFN keeps the
                    // culture-specific path and fails the check below.
                    System.IO.FileInfo[] safi = di.GetFiles("*.chm");
                    sHelpFN = safi[0].FullName;
                }
                catch { }
            }

            if (sHelpURL == null)
                sHelpURL = sHelpFN; // Color app help (standard)

            // Show message box if no help file exists; a web address is handed to the shell as it is
            Uri uriHelp;
            bool bWebURL = Uri.TryCreate(sHelpURL, UriKind.Absolute, out uriHelp) && (uriHelp.Scheme == Uri.UriSchemeHttp || uriHelp.Scheme == Uri.UriSchemeHttps);
            if (!bWebURL && System.IO.File.Exists(sHelpURL) == false)
            {
                System.Windows.MessageBox.Show(Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_MSG_T0_FILE_NOT_FOUND"));
                return;
            }

            try
            {
                // With shell execution, the file opens in the program associated with its
                // extension.
                proc.StartInfo.FileName = sHelpURL;
                proc.Start();
            }
            catch
            {
                System.Windows.MessageBox.Show(Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_MSG_T0_FILE_NOT_FOUND"));
            }

        }

        // About clicked
        private void mainMenu_About_Click(object sender, RoutedEventArgs e)
        {
            // open about window
            wndAbout wndAbt = new wndAbout();
            wndAbt.Owner = this;        // Show dialog in center of owner

            // The About box shows the version from PelmerelInet2, not sAPPINSTALL_VERSION.
            string sProductVersion = Brivelin.CyUtil.Win32.AshInet2Api.GetProductDisplayVersion();
            wndAbt.SetProductVersion(sProductVersion);

            wndAbt.ShowDialog();
        }

        #endregion SIDE MENU PROCEDURES

        #region HTTP ROUTERS

        // Web page Uri patch router
        private void GoToWebPage(string WebUrl)
        {
            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            // A URL opens in the default browser through the shell. Start failures are swallowed.
            proc.StartInfo.FileName = WebUrl;
            try
            {
                proc.Start();
            }
            catch { }
        }

        #endregion HTTP ROUTERS

        #region Handle Batch Mode menu

        #region fade routines

        public void fadeInSettings(bool bShowSettings)
        {
            if (bShowSettings)  // fade in
            {
                // The dim rectangle and the overlay become visible before the fade-in. The player
                // is hidden while the overlay is up and shown again on fade-out.
                rectangle.Visibility = Visibility.Visible;
                ucSettings.Visibility = Visibility.Visible;
                Storyboard fadeInStoryBrd = (Storyboard)this.FindResource("fadeInSettings");
                fadeInStoryBrd.Begin(this);
                if (ucConvertVideo != null)
                    ucConvertVideo.HidePlayerWindow(true);
            }
            else   // fade out
            {
                Storyboard fadeOutStoryBrd = (Storyboard)this.FindResource("fadeOutSettings");
                fadeOutStoryBrd.Begin(this);
                rectangle.Visibility = Visibility.Hidden;
                ucSettings.Visibility = Visibility.Hidden;
                if (ucConvertVideo != null)
                    ucConvertVideo.HidePlayerWindow(false);
            }
        }

        // Handle event for start batch mode
        public void fadeInBatchMode(bool bShowBatchMode)
        {
            if (bShowBatchMode)  // fade in
            {
                rectangle.Visibility = Visibility.Visible;
                ucBatchProcessing.Visibility = Visibility.Visible;
                Storyboard fadeInStoryBrd = (Storyboard)this.FindResource("fadeInBatchMode");
                fadeInStoryBrd.Begin(this);
                if (ucConvertVideo != null)
                    ucConvertVideo.HidePlayerWindow(true);
            }
            else   // fade out
            {
                Storyboard fadeOutStoryBrd = (Storyboard)this.FindResource("fadeOutBatchMode");
                fadeOutStoryBrd.Begin(this);
                rectangle.Visibility = Visibility.Hidden;
                ucBatchProcessing.Visibility = Visibility.Hidden;
                if (ucConvertVideo != null)
                    ucConvertVideo.HidePlayerWindow(false);
            }
        }

        // fade out / in main window
        public void fadeOutMain(bool bFadeOutMain)
        {
            // True dims the main window through the rectangle; false fades the main content in and
            // hides the rectangle.
            if (bFadeOutMain)  // fade out
            {
                rectangle.Visibility = Visibility.Visible;
                Storyboard fadeInStoryBrd = (Storyboard)this.FindResource("fadeOutMain");
                // Completed is an EventHandler, so this removes the EventArgs overload of
                // InitializeINET_API that Window_Loaded attached. Without the removal, every later
                // run of this storyboard would initialize PelmerelInet2 again.
                fadeInStoryBrd.Completed -= InitializeINET_API; // prevent second call!
                fadeInStoryBrd.Begin(this);
            }
            else   // fade in
            {
                Storyboard fadeOutStoryBrd = (Storyboard)FindResource("fadeInMain");
                // Only fadeOutMain ever gets the handler, so this removal has no effect on
                // fadeInMain.
                fadeOutStoryBrd.Completed -= InitializeINET_API; // prevent second call!
                fadeOutStoryBrd.Begin(this);
                rectangle.Visibility = Visibility.Hidden;
            }
        }


        public void btnShowSettings_Click(object sender, RoutedEventArgs e)
        {
            fadeInSettings(true);
        }

        #endregion fade routines

        #endregion Handle Batch Mode menu

        /// <summary>
        /// Any nonzero value, for example -1, maps to true.
        /// </summary>
        public bool IntToBool(int i)
        {
            if (i == 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Returns only 0 or 1.
        /// </summary>
        public int BoolToInt(bool b)
        {
            if (b == false)
                return 0;
            else
                return 1;
        }

        #endregion EVENTS AND FUNCTIONS

    } // Class Window1 

} // Namespace VideoBooster
