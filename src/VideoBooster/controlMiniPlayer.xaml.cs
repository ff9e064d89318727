/*
 * A WPF user control that previews a video through an HDX4 media player whose output is drawn into
 * a WinForms PictureBox hosted inside borderPlayerVideoDisplay. InitMiniPlayer must run first,
 * because oPlayer stays null until then. Opening a file does not hand the path to the player: it
 * builds a converter job with an enhancer filter and, for a nonzero angle, a rotator filter,
 * serializes the job to XML and opens that XML. The play, pause and stop handlers and the open
 * path record the last action in ePlayState, and bMediaLoaded controls whether a snapshot can be
 * taken. Most player calls sit in try blocks that swallow every exception, including the
 * NullReferenceException thrown before InitMiniPlayer, so failures leave the fields as they were.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

using System.Windows.Threading;

using System.Runtime.InteropServices;
using System.Windows.Forms.Integration;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO; 
using System.Resources;
using System.Threading;

using HDX4MediaPlayer2;
using HDX4MediaRevealLib;
using HDX4MediaConverter2;
using System.Windows.Controls.Primitives;

namespace VideoBooster
{
    public partial class controlMiniPlayer : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Set once in the constructor from Application.Current.MainWindow with an "as" cast, so it
        /// is null if the main window is not yet assigned or is not a Window1; only the enhanced
        /// open path reads it.
        /// </summary>
        private Window1 mainWindow;
        // Available Player Actions
        public enum ePLAY_STATE
        {
            PLAY_STATE_NONE = -1,
            PLAY_STATE_PLAY = 0,
            PLAY_STATE_PAUSE = 1,
            PLAY_STATE_STOP = 2
        };
        /// <summary>
        /// Holds the last action this control asked for, not a state queried from the player: NONE
        /// at start and after ClosePlayerWindow, STOP after a successful open. Each handler assigns
        /// it only after its player call returned without throwing.
        /// </summary>
        public ePLAY_STATE ePlayState = ePLAY_STATE.PLAY_STATE_NONE;

        /// <summary>
        /// Null until InitMiniPlayer creates it; every other member depends on it.
        /// </summary>
        private HDX4MediaPlayer2Impl oPlayer;

        /// <summary>
        /// Set after a successful open and cleared by ClosePlayerWindow or a failed open;
        /// PlayerCapture does nothing while it is false.
        /// </summary>
        private bool bMediaLoaded = false; // a media source has been loaded

        private WindowsFormsHost host;
        private PictureBox picBox;
        /// <summary>
        /// Native window handle of picBox, given to the player as the surface it renders into.
        /// </summary>
        private IntPtr picBoxHwnd;

        /// <summary>
        /// With PreserveSig = false, the interop layer turns a failing HRESULT into a thrown
        /// exception and returns the interface named by riid as an object.
        /// </summary>
        [DllImport("ole32.dll", EntryPoint = "CoGetClassObject", ExactSpelling = true, CharSet = CharSet.Unicode, PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Interface)]
        private static extern object CoGetClassObject([In, MarshalAs(UnmanagedType.LPStruct)] Guid rclsid, CLSCTX dwClsContext, IntPtr pServerInfo, [In, MarshalAs(UnmanagedType.LPStruct)] Guid riid);

        /// <summary>
        /// Flag values combine bitwise: CLSCTX_INPROC is 0x1 | 0x2 = 0x3, CLSCTX_SERVER is 0x1 |
        /// 0x4 | 0x10 = 0x15, and CLSCTX_ALL adds 0x2 to give 0x17.
        /// </summary>
        [Flags]
        private enum CLSCTX : uint
        {
            CLSCTX_INPROC_SERVER = 0x1,
            CLSCTX_INPROC_HANDLER = 0x2,
            CLSCTX_LOCAL_SERVER = 0x4,
            CLSCTX_INPROC_SERVER16 = 0x8,
            CLSCTX_REMOTE_SERVER = 0x10,
            CLSCTX_INPROC_HANDLER16 = 0x20,
            CLSCTX_RESERVED1 = 0x40,
            CLSCTX_RESERVED2 = 0x80,
            CLSCTX_RESERVED3 = 0x100,
            CLSCTX_RESERVED4 = 0x200,
            CLSCTX_NO_CODE_DOWNLOAD = 0x400,
            CLSCTX_RESERVED5 = 0x800,
            CLSCTX_NO_CUSTOM_MARSHAL = 0x1000,
            CLSCTX_ENABLE_CODE_DOWNLOAD = 0x2000,
            CLSCTX_NO_FAILURE_LOG = 0x4000,
            CLSCTX_DISABLE_AAA = 0x8000,
            CLSCTX_ENABLE_AAA = 0x10000,
            CLSCTX_FROM_DEFAULT_CONTEXT = 0x20000,
            CLSCTX_INPROC = CLSCTX_INPROC_SERVER | CLSCTX_INPROC_HANDLER,
            CLSCTX_SERVER = CLSCTX_INPROC_SERVER | CLSCTX_LOCAL_SERVER | CLSCTX_REMOTE_SERVER,
            CLSCTX_ALL = CLSCTX_SERVER | CLSCTX_INPROC_HANDLER
        }

        /// <summary>
        /// In a ComImport interface derived from IUnknown, the declaration order of the methods
        /// fixes their vtable slots, so reordering, inserting or removing a member makes calls land
        /// on the wrong native method.
        /// </summary>
        [ComImport]
        [Guid("B196B28F-BAB4-101A-B69C-00AA00341D07")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IClassFactory2
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            object CreateInstance([In, MarshalAs(UnmanagedType.Interface)] object unused, [In, MarshalAs(UnmanagedType.LPStruct)] Guid iid);
            void LockServer(int fLock);
            IntPtr GetLicInfo();
            [return: MarshalAs(UnmanagedType.BStr)]
            string RequestLicKey([In, MarshalAs(UnmanagedType.U4)] int reserved);
            [return: MarshalAs(UnmanagedType.Interface)]
            object CreateInstanceLic([In, MarshalAs(UnmanagedType.Interface)] object pUnkOuter, [In, MarshalAs(UnmanagedType.Interface)] object pUnkReserved, [In, MarshalAs(UnmanagedType.LPStruct)] Guid iid, [In, MarshalAs(UnmanagedType.BStr)] string bstrKey);
        }

        /// <summary>
        /// The main window is looked up here, so the control must be constructed after the
        /// application has set its main window, or mainWindow stays null.
        /// </summary>
        public controlMiniPlayer()
        {
            InitializeComponent();
            mainWindow = (System.Windows.Application.Current.MainWindow as Window1);
        }

        private void wndMouseDoubleClick(int aMask)
        {
            
        }

        // https://stackoverflow.com/questions/1981530/wpf-way-to-call-an-event-handler-when-a-usercontrol-is-hidden
        private void UserControlMiniPlayer_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Keeps the video border's visibility in step with the control's own visibility, so
            // the hosted video surface is hidden whenever the control is.
            if (!IsVisible)
            {
                HidePlayerWindow(true);
            }
            else
                HidePlayerWindow(false);
        }

        /// <summary>
        /// Creates the player and its video surface, a PictureBox hosted in borderPlayerVideoDisplay.
        /// </summary>
        public void InitMiniPlayer()
        {
            // The PictureBox is placed in the WindowsFormsHost and the host in the border before
            // Handle is read. Reading Handle creates the native window if it does not exist yet,
            // so the player receives a real HWND. Each call replaces picBox, host and oPlayer with
            // new objects.
            picBox = new PictureBox();
            host = new WindowsFormsHost();
            host.Child = picBox;
            borderPlayerVideoDisplay.Child = host;
            picBoxHwnd = picBox.Handle;

            oPlayer = new HDX4MediaPlayer2Impl();
            oPlayer.SetVideoWindow(picBoxHwnd);
        }

        /// <summary>
        /// Create Player Window
        /// </summary>
        private void CreatePlayerWindow()
        {
        }

        /// <summary>
        /// remove the Player window from the control
        /// </summary>
        public void ClosePlayerWindow()
        {
            // The null check lets this run before InitMiniPlayer. Stop comes before Close, then
            // this control's own slider, the loaded flag and the state are reset to their starting
            // values.
            if (null != oPlayer)
            {
                oPlayer.Stop();
                oPlayer.Close();
                slider.Value = 0;
                bMediaLoaded = false;
                ePlayState = ePLAY_STATE.PLAY_STATE_NONE;
            }
        }

        private void player_OnProgress(double dCurrentPosition, double dDuration)
        {
        }

        /// <summary> When playing ended </summary>
        private void player_OnStop()
        {
            ePlayState = ePLAY_STATE.PLAY_STATE_STOP;
        }

        /// <summary>
        /// Open a file for preview
        /// </summary>
        public void miniPlayer_OpenFile(string title, string filename, bool bEnhance, int iEnhance, bool bAutocolor, int iAngle, string sPrevProfileLink)
        {
                // One try covers the whole open, and the catch only clears bMediaLoaded;
                // ePlayState and the title keep whatever they held before. The two branches build
                // the same pipeline. When bEnhance is false, the enhancer is added with auto color
                // off and strength 0, and bAutocolor and iEnhance are ignored. Only the enhanced
                // branch also sets the range of the convert view's slider.
                try
                {
                    CreatePlayerWindow();

                    if (!bEnhance)
                    {
                        // The job only describes the conversion; job.Get below serializes it to
                        // XML, and that XML string, not the file path, is what oPlayer.Open
                        // receives.
                        CHDX4MediaConverterJob2Impl job = new CHDX4MediaConverterJob2Impl();

                        // Create file job, specify input file name
                        job.CreateFileJob(filename);
                        // Load output file configuration
                        job.LoadProfile(sPrevProfileLink);
                        // Set output file name
                        job.SetTargetFileName(System.IO.Path.Combine(System.IO.Path.GetTempPath(),"vm_preview.tmp"));
                        // Select conversion part, start 0, to the end of the file
                        job.SelectPart(0, -1);
                        // The manager creates a video processor and an enhancer filter. The
                        // filter's first settings zone, added with AddZone(0, 0), is where the
                        // enhancement parameters are set.
                        IHDX4MediaConverterProcessorManager procManager = new HDX4MediaConverterProcessorManagerClass();
                        IHDX4MediaConverterProcessorJob videoProcessor;
                        procManager.CreateProcessor(EBEProcessingStreamType.Video, out videoProcessor);

                        IHDX4MediaConverterFilter enhanceFilter;
                        procManager.CreateFilter(EBEProcessingFilterType.HDX4MCFVideoEnhancer, out enhanceFilter);

                        string strFilterName, strFilterDescription;
                        EBEProcessingFilterType eFilterType;
                        enhanceFilter.GetDescription(out strFilterName, out strFilterDescription, out eFilterType);

                        IHDX4MediaConverterFiltersSettingsZones pZonesCollection;
                        enhanceFilter.GetSettingsZones(out pZonesCollection);

                        IHDX4MediaConverterFiltersSettings pZone1Session;
                        pZonesCollection.AddZone(0, 0, out pZone1Session);
                        EBEProcessingFilterType eSessionFilterType;
                        pZone1Session.GetID(out eSessionFilterType);

                        // This cast is a COM interface query; if the zone session does not support
                        // the enhancer settings interface, it throws InvalidCastException, which
                        // the outer catch handles as a failed open.
                        IHDX4MCFVideoEnhancerSettings pEnhanceSettings = (IHDX4MCFVideoEnhancerSettings)pZone1Session;
                        pEnhanceSettings.SetAutoColorBalance(false);
                        pEnhanceSettings.SetEnhancementStrength(0);
                        videoProcessor.AddFilter(enhanceFilter);

                        // A rotator filter is added for any nonzero angle, but only ±90, ±180 and
                        // ±270 choose a mode. For example, iAngle = -90 matches the second test
                        // and selects Mode270, while 45 or 360 add the filter without setting any
                        // rotation mode.
                        if (iAngle != 0)
                        {
                            IHDX4MediaConverterFilter EffectFilter;
                            procManager.CreateFilter(EBEProcessingFilterType.HDX4MCFVideoRotator, out EffectFilter);
                            string strEffectFilterName, strEffectFilterDescription;
                            EBEProcessingFilterType eEffectFilterType;
                            EffectFilter.GetDescription(out strEffectFilterName, out strEffectFilterDescription, out eEffectFilterType);

                            IHDX4MediaConverterFiltersSettingsZones pEffectZonesCollection;
                            EffectFilter.GetSettingsZones(out pEffectZonesCollection);

                            IHDX4MediaConverterFiltersSettings pEffectZone1Session;
                            pEffectZonesCollection.AddZone(0, 0, out pEffectZone1Session);
                            EBEProcessingFilterType eEffectSessionFilterType;
                            pEffectZone1Session.GetID(out eEffectSessionFilterType);

                            IHDX4MCFVideoRotarorSettings pRotationSettings = (IHDX4MCFVideoRotarorSettings)pEffectZone1Session;
                            if ((iAngle == 90) || (iAngle == -270))
                                pRotationSettings.SetRotationMode(EBEPFRotationMode.EBEPFRotationMode90, EBEPFRotationPlacingMode.EBEPFRotationPlacingModeStretch);
                            if ((iAngle == -90) || (iAngle == 270))
                                pRotationSettings.SetRotationMode(EBEPFRotationMode.EBEPFRotationMode270, EBEPFRotationPlacingMode.EBEPFRotationPlacingModeStretch);
                            if ((iAngle == -180) || (iAngle == 180))
                                pRotationSettings.SetRotationMode(EBEPFRotationMode.EBEPFRotationMode180, EBEPFRotationPlacingMode.EBEPFRotationPlacingModeStretch);

                            videoProcessor.AddFilter(EffectFilter);
                        }

                        // The processor goes onto video stream 0 with its filters in the order
                        // they were added: enhancer first, then rotator.
                        job.AddVideoStream(0, EBEStreamIDType.EBEStreamIDTypeAuto, EBEStreamEditingMode.EBEStreamEditingModeKeep, videoProcessor);

                        string strNewXml;
                        job.Get(out strNewXml);

                        // Open a converted output file
                        oPlayer.Open(strNewXml);

                        // Show title
                        contTitel.Content = title;

                        // The flag is set only after Open has succeeded. If any step throws,
                        // the catch clears it.
                        bMediaLoaded = true;

                        // Called after bMediaLoaded is set, so an exception here still reaches the
                        // catch and clears the flag.
                        double dDuration;
                        oPlayer.GetPlayDuration(out dDuration);

                        // A freshly opened source is treated as stopped until Play is pressed.
                        ePlayState = ePLAY_STATE.PLAY_STATE_STOP;
                    }
                    else
                    {
                        // Same pipeline as the branch above, except that the caller's auto color
                        // flag and enhancement strength are applied.
                        CHDX4MediaConverterJob2Impl job = new CHDX4MediaConverterJob2Impl();

                        // Create file job, specify input file name
                        job.CreateFileJob(filename);
                        // Load output file configuration
                        job.LoadProfile(sPrevProfileLink);
                        // Set output file name
                        job.SetTargetFileName(System.IO.Path.Combine(System.IO.Path.GetTempPath(),"vm_preview.tmp"));
                        // Select conversion part, start 0, to the end of the file
                        job.SelectPart(0, -1);
                        IHDX4MediaConverterProcessorManager procManager = new HDX4MediaConverterProcessorManagerClass();
                        IHDX4MediaConverterProcessorJob videoProcessor;
                        procManager.CreateProcessor(EBEProcessingStreamType.Video, out videoProcessor);

                        IHDX4MediaConverterFilter enhanceFilter;
                        procManager.CreateFilter(EBEProcessingFilterType.HDX4MCFVideoEnhancer, out enhanceFilter);

                        string strFilterName, strFilterDescription;
                        EBEProcessingFilterType eFilterType;
                        enhanceFilter.GetDescription(out strFilterName, out strFilterDescription, out eFilterType);

                        IHDX4MediaConverterFiltersSettingsZones pZonesCollection;
                        enhanceFilter.GetSettingsZones(out pZonesCollection);

                        IHDX4MediaConverterFiltersSettings pZone1Session;
                        pZonesCollection.AddZone(0, 0, out pZone1Session);
                        EBEProcessingFilterType eSessionFilterType;
                        pZone1Session.GetID(out eSessionFilterType);

                        IHDX4MCFVideoEnhancerSettings pEnhanceSettings = (IHDX4MCFVideoEnhancerSettings)pZone1Session;
                        pEnhanceSettings.SetAutoColorBalance(bAutocolor);
                        // The uint cast does not check range: in the default unchecked context, -1
                        // becomes 4294967295.
                        pEnhanceSettings.SetEnhancementStrength((uint)iEnhance);
                        videoProcessor.AddFilter(enhanceFilter);

                        if (iAngle != 0)
                        {
                            IHDX4MediaConverterFilter EffectFilter;
                            procManager.CreateFilter(EBEProcessingFilterType.HDX4MCFVideoRotator, out EffectFilter);
                            string strEffectFilterName, strEffectFilterDescription;
                            EBEProcessingFilterType eEffectFilterType;
                            EffectFilter.GetDescription(out strEffectFilterName, out strEffectFilterDescription, out eEffectFilterType);

                            IHDX4MediaConverterFiltersSettingsZones pEffectZonesCollection;
                            EffectFilter.GetSettingsZones(out pEffectZonesCollection);

                            IHDX4MediaConverterFiltersSettings pEffectZone1Session;
                            pEffectZonesCollection.AddZone(0, 0, out pEffectZone1Session);
                            EBEProcessingFilterType eEffectSessionFilterType;
                            pEffectZone1Session.GetID(out eEffectSessionFilterType);

                            IHDX4MCFVideoRotarorSettings pRotationSettings = (IHDX4MCFVideoRotarorSettings)pEffectZone1Session;
                            if ((iAngle == 90) || (iAngle == -270))
                                pRotationSettings.SetRotationMode(EBEPFRotationMode.EBEPFRotationMode90, EBEPFRotationPlacingMode.EBEPFRotationPlacingModeStretch);
                            if ((iAngle == -90) || (iAngle == 270))
                                pRotationSettings.SetRotationMode(EBEPFRotationMode.EBEPFRotationMode270, EBEPFRotationPlacingMode.EBEPFRotationPlacingModeStretch);
                            if ((iAngle == -180) || (iAngle == 180))
                                pRotationSettings.SetRotationMode(EBEPFRotationMode.EBEPFRotationMode180, EBEPFRotationPlacingMode.EBEPFRotationPlacingModeStretch);

                            videoProcessor.AddFilter(EffectFilter);
                        }

                        job.AddVideoStream(0, EBEStreamIDType.EBEStreamIDTypeAuto, EBEStreamEditingMode.EBEStreamEditingModeKeep, videoProcessor);

                        string strNewXml;
                        job.Get(out strNewXml);

                        // Open a converted output file
                        oPlayer.Open(strNewXml);

                        // Show title
                        contTitel.Content = title;

                        // The steps after this line can still throw; the catch then clears the
                        // flag again even though Open succeeded.
                        bMediaLoaded = true;

                        double dDuration;
                        oPlayer.GetPlayDuration(out dDuration);

                        // This sets the slider of the main window's ucConvertVideo, not this
                        // control's slider. If mainWindow is null, the NullReferenceException ends
                        // the open through the catch.
                        mainWindow.ucConvertVideo.slider.Minimum = 0;
                        mainWindow.ucConvertVideo.slider.Maximum = dDuration;
                        mainWindow.ucConvertVideo.slider.Value = 0;

                  ePlayState = ePLAY_STATE.PLAY_STATE_STOP;
                    }
                }
                catch (Exception)
                {
                    // Nothing is loaded when opening failed
                    bMediaLoaded = false;
                }
                return;

        }

        /// <summary>
        /// Start Play
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnPlayerPlay_Click(object sender, RoutedEventArgs e)
        {
            // Any exception, including the one thrown while oPlayer is null, is swallowed and
            // ePlayState keeps its previous value.
            try
            {
                oPlayer.Play();
                ePlayState = ePLAY_STATE.PLAY_STATE_PLAY;
            }
            catch (Exception)
            {
            }
            return;
        }
        /// <summary>
        /// Same pattern as play: the state becomes STOP only if Stop returned normally.
        /// </summary>
        public void btnPlayerStop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                oPlayer.Stop();
                ePlayState = ePLAY_STATE.PLAY_STATE_STOP;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Pause Play
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnPlayerPause_Click(object sender, RoutedEventArgs e)
        {
            // The state becomes PAUSE only if Pause returned normally.
            try
            {
                oPlayer.Pause();
                ePlayState = ePLAY_STATE.PLAY_STATE_PAUSE;
            }
            catch (Exception)
            {
            }
        }

        private void btnPlayerBackward_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnPlayerForward_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnFullscreen_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnPlayerCapture_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnVideoCut_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Writes the current frame to output as a JPEG. It returns without writing when no media
        /// is loaded, when the reported bit depth is not 15, 16, 24 or 32, or when any call throws;
        /// the finally block still disposes the bitmap.
        /// </summary>
        public void PlayerCapture(string output)
        {
            if (!bMediaLoaded)
                return;
            int iBufferLength, iBmpWidth, iBmpHeight, iBmpStride, lDepth, iBmp;
            iBufferLength = iBmpWidth = iBmpHeight = iBmpStride = lDepth = iBmp = -1;
            System.Drawing.Bitmap bitMapTemp = null;

            try
            {
                // Width, height and bit depth from this call decide the bitmap's size and pixel
                // format.
                oPlayer.GetSnapshotInfo(out iBufferLength, out iBmpWidth, out iBmpHeight, out iBmpStride, out lDepth, out iBmp);

                System.Drawing.Imaging.PixelFormat pixelFormat = System.Drawing.Imaging.PixelFormat.Format32bppRgb;
                // Depth maps to format as follows: 24 gives 24bpp RGB, 16 gives 565, 15 gives 555
                // (both 16-bit formats), and 32 gives 32bpp RGB. For example, lDepth = 15 selects
                // Format16bppRgb555.
                switch (lDepth)
                {
                    case 24: // BC_24BIT
                        {
                            pixelFormat = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
                            break;
                        }

                    case 16: // BC_16BIT
                        {
                            pixelFormat = System.Drawing.Imaging.PixelFormat.Format16bppRgb565;
                            break;
                        }

                    case 15: // BC_15BIT
                        {
                            pixelFormat = System.Drawing.Imaging.PixelFormat.Format16bppRgb555;
                            break;
                        }

                    case 32:
                        {
                           pixelFormat = System.Drawing.Imaging.PixelFormat.Format32bppRgb;
                            break;
                        }

                    default:
                        {
                            return;
                        }
                }
                // The bitmap is created only after the format is known, so on the default branch
                // bitMapTemp is still null when finally runs.
                bitMapTemp = new System.Drawing.Bitmap(iBmpWidth, iBmpHeight, pixelFormat);

                // Lock the bits of a bitmap image

                System.Drawing.Rectangle recBmpRect = new System.Drawing.Rectangle(0, 0, iBmpWidth, iBmpHeight);

                BitmapData bmpPixels = bitMapTemp.LockBits(recBmpRect, System.Drawing.Imaging.ImageLockMode.ReadWrite, bitMapTemp.PixelFormat);
                // The destination is the bitmap's own locked pixel memory, so the player writes
                // the frame straight into the bitmap. It must stay between LockBits and
                // UnlockBits.
                // Width, height and stride come from the locked data, so the player fills rows
                // using the bitmap's real stride, which may include row padding.
                oPlayer.GetSnapshot(bmpPixels.Scan0.ToInt32(), bmpPixels.Width, bmpPixels.Height, bmpPixels.Stride);
                // Unlocking must come before Save. If GetSnapshot throws, this line is skipped and
                // the finally block disposes the still-locked bitmap.
                bitMapTemp.UnlockBits(bmpPixels);

                bitMapTemp.Save(output, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            catch
            {
            }
            finally
            {
                if (bitMapTemp != null)
                    bitMapTemp.Dispose();
            }
            return;

        }

        /// <summary>
        /// True from the moment the left button goes down on the slider until the button is
        /// released.
        /// </summary>
        bool bPositionChanged = false;

/// <summary>
/// Preview events tunnel, so this runs before the slider handles the press itself.
/// </summary>
private void slider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
{
    bPositionChanged = true;
}

/// <summary>
/// Seeking happens once, on release, to whatever value the slider holds then. The flag is cleared
/// outside the try, so it resets even when the seek throws.
/// </summary>
private void slider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
{
    try
    {
        oPlayer.SetPlayPosition(slider.Value);
    }
    catch (Exception)
    {
    }	    
    bPositionChanged = false;	    
}

/// <summary>
/// hide or makes the player window visible
/// </summary>
public void HidePlayerWindow(bool bHide)
{
    // Hidden keeps the border's layout space reserved, so surrounding elements do not move when
    // the video is hidden.
    if (bHide)
        borderPlayerVideoDisplay.Visibility = Visibility.Hidden;
    else
        borderPlayerVideoDisplay.Visibility = Visibility.Visible;
}

/// <summary>
/// Returns 0 when the player is missing or the call throws, so a 0 result does not prove the
/// playback is at the start.
/// </summary>
public double GetCurrentPosistion()
{
    double dPos = 0;
    try
    {
        oPlayer.GetPlayPosition(out dPos);
    }
    catch (Exception)
    {
    }	    
    return dPos;
}

/// <summary>
/// Failures, including a null player, are ignored and the position stays unchanged.
/// </summary>
public void SetCurrentPosistion(double pos)
{
    try
    {
        oPlayer.SetPlayPosition(pos);
    }
    catch (Exception)
    {
    }	    
}
/// <summary>
/// HDX4mediaPlayer2, request player state
/// </summary>
/// <returns></returns>
public ePLAY_STATE GetState()
{
// Returns the recorded field only; the player is not asked.
return ePlayState;
}

// when player-settings change, we have to resize the player window
public void ResizePlayerWindow()
{
// Passes the border's width minus 12 and its height, both truncated to int: an ActualWidth of
// 640.7 gives (int)628.7 = 628. Unlike RefreshPlayerWindow, exceptions here are not caught.
if ( null != oPlayer )
{
    oPlayer.SetWindowSize((int)(borderPlayerVideoDisplay.ActualWidth-12), (int)borderPlayerVideoDisplay.ActualHeight);
}
}

/// <summary>
/// Does nothing before the player exists or while either dimension is 0, which ActualWidth and
/// ActualHeight report before the first layout pass; the size calculation matches
/// ResizePlayerWindow.
/// </summary>
public void RefreshPlayerWindow()
{
    if (null != oPlayer)
    {
        int width = (int)borderPlayerVideoDisplay.ActualWidth;
        int height= (int)borderPlayerVideoDisplay.ActualHeight;

		if ((width != 0) && (height != 0))
		{
        	try {
        		oPlayer.SetWindowSize((int)(borderPlayerVideoDisplay.ActualWidth-12), (int)borderPlayerVideoDisplay.ActualHeight);
			}
			catch {
			}			
		}
    }
}

/// <summary>
/// HDX4MediaPlayer2 set volume
/// </summary>
/// <param name="vol"></param>
public void PlayerSetVolume(int vol)
{
    // Math.Log with one argument is the natural logarithm. For vol = 50, db = 10 × ln(0.5) ≈
    // -6.93, and the player receives (int)(-693.1) = -693. A vol of 100 gives 0. A vol of 0 gives
    // negative infinity, which is clamped to -100 and sent as -10000.
    double db = 10 * Math.Log(vol / 100.0);
    if (db < -100)
        db = -100;
    try
    {
        oPlayer.SetVolume((int)(db * 100));
    }
    catch (Exception)
    {
    }	    
}

/// <summary>
/// get duration
/// </summary>
/// <returns></returns>
public double GetCurrentDuration()
{
    // Returns 0 when the player is missing or the call throws.
    double dDuration = 0;
    try
    {
        oPlayer.GetPlayDuration(out dDuration);
    }	    
    catch { }		
    return dDuration;		
}

/// <summary>
/// HDX4MediaPlayer2 mute player
/// </summary>
/// <param name="mute"></param>
public void PlayerMute(int mute)
{
    // The integer is passed to the player unchanged; any exception is ignored.
    try
    {
        oPlayer.SetMute(mute);
    }
    catch (Exception)
    {
    }	    
}

    }
}
