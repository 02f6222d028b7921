using System.Windows;

namespace BraviRo
{
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Only one copy runs: a second start brings the running window forward and ends.
            if (!BraviRo.MainWindow.CheckSingleInstance())
            {
                Shutdown();
                return;
            }
            new MainWindow().Show();
        }
    }
}
