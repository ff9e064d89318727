namespace VideoBooster
{
    using System;
    using System.Linq;
    using System.Windows;
    using Microsoft.VisualBasic.ApplicationServices;

    /// <summary>
    /// The program. It runs as a single instance: a second start hands its command line over.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main(string[] args)
        {
            new SingleInstanceManager().Run(args);
        }

        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            base.OnStartup(e);

            // The main window is created first, so that it becomes MainWindow, which the controls
            // read in their constructors. It stays hidden until the splash screen closes.
            new Window1();
            new SolveVelSplash.splashScreen().Show();
        }

        /// <summary>
        /// A second start: the running window comes to the front and gets the new command line.
        /// </summary>
        public void ActivateInstance(string[] args)
        {
            Dispatcher.Invoke(new Action(delegate ()
            {
                Window1 mainWindow = (Window1)MainWindow;
                mainWindow.Activate(true);
                mainWindow.ApendArgs(args);
            }));
        }
    }

    /// <summary>
    /// Keeps the program to one instance, through Visual Basic's application model.
    /// </summary>
    public class SingleInstanceManager : WindowsFormsApplicationBase
    {
        private App app;

        public SingleInstanceManager()
        {
            IsSingleInstance = true;
        }

        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs e)
        {
            app = new App();
            app.Run();
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs e)
        {
            base.OnStartupNextInstance(e);
            app.ActivateInstance(e.CommandLine.ToArray());
        }
    }
}
