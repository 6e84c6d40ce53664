#pragma warning disable 1591

namespace FENTADOR {
    
    
    /// <summary>
    /// App
    /// </summary>
    public class App : System.Windows.Application {
        
        private bool _contentLoaded;

        public App()
        {
        	// NBug Global Exception Handler
        	System.AppDomain.CurrentDomain.UnhandledException += NBug.Handler.UnhandledException;
        	System.Windows.Application.Current.DispatcherUnhandledException += NBug.Handler.DispatcherUnhandledException;
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
        }
        
        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.STAThreadAttribute()]
        public static void Main() {
            FENTADOR.App app = new FENTADOR.App();
            app.InitializeComponent();
            app.Run(new FENTADOR.MainWindow());
        }
    }
}

#pragma warning restore 1591
