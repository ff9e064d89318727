/*
 * Plays a splash animation by swapping this window's overlay image every 50 ms through numbered
 * PNG frames embedded in the assembly. Once the frames run out, it stops the timer, runs the
 * fadeInImage storyboard, and closes the window when that storyboard completes. While closing, it
 * queues a call that shows the application's main window.
 */
namespace SolveVelSplash
{
    using System;
    using System.Reflection;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using System.Threading;
    using System.IO;

    public partial class splashScreen : Window
    {
        /// <summary>
        /// Starts at zero and is incremented before each load, so frames 1 through 28 are shown.
        /// </summary>
        int nFrame;
        DispatcherTimer dt;

        private static int nFrameCount = 28;

        public splashScreen()
        {
            InitializeComponent();
        }

        private void dt_Tick(object sender, EventArgs e)
        {
            if (nFrame < nFrameCount)
            {
                nFrame += 1;

                Assembly asm = Assembly.GetExecutingAssembly();
                // D2 pads to two digits, so frame 7 loads ses_07.png.
                string strImageName = String.Format(@"SolveVelSplash.PNG.ses_{0}.png", nFrame.ToString("D2"));
                Debug.WriteLine("Loading Image {0}", strImageName);
                Stream s = asm.GetManifestResourceStream(strImageName);
                BitmapImage bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.StreamSource = s;
                bmp.EndInit();
                OverlayImage.Source = bmp;
            }
            else
            {
                // Stopping first means the storyboard handler is attached and started only once.
                dt.Stop();
                // Perform End Of Animation solutions
                Storyboard sb = (Storyboard)FindResource("fadeInImage");
                sb.Completed += StoryboardEnd_Callback;
                sb.Begin(this);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.dt = new DispatcherTimer();
            // At 50 ms per frame, the 28 frames take about 1.4 seconds before the fade.
            this.dt.Interval = new TimeSpan(0, 0, 0, 0, 50);
            this.dt.Tick += dt_Tick;
            this.dt.Start();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            Debug.WriteLine("OnClosing...");
            base.OnClosing(e);

            // default is app-hidden so show
            ThreadStart a = delegate ()
            {
                Application.Current.MainWindow.Show();
            };
            // BeginInvoke queues the show call, so it runs after this override returns.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, a);
        }

        void StoryboardEnd_Callback(object sender, EventArgs e)
        {
            Close();
        }

    }
}
