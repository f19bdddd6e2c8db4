/*
 * When the app starts, installs a handler for exceptions left unhandled on the WPF dispatcher. The
 * handler shows their message and any inner exception in an error box, then marks them handled so
 * the app keeps running.
 */
using System;
using System.Linq;
using System.Windows;
using System.Text;

namespace BelleVex
{
    /// <summary>
    /// Логика взаимодействия для App.xaml
    /// </summary>
    public partial class App : Application
    {
        void App_Startup(object sender, StartupEventArgs e)
        {
            Application.Current.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(AppDispatcherUnhandledException);
        }

        private void AppDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            StringBuilder errors = new StringBuilder();
            errors.AppendLine("Возникло необработанное исключение");
            errors.AppendLine(e.Exception.Message);
            if (e.Exception.InnerException != null)
			{
				string inner = e.Exception.InnerException.ToString();
				// Caps the inner exception text at 255 characters. Math.Min keeps Substring in
				// range when the text is shorter.
				errors.AppendLine(inner.Substring(0, Math.Min(255, inner.Length)));
			}
			
            MessageBox.Show(errors.ToString(),"Ошибка",MessageBoxButton.OK,MessageBoxImage.Error);
            e.Handled = true;
        }
    }
}
