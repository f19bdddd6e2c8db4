/*
 * Handles any exception that reaches the WPF dispatcher unhandled. App_Startup subscribes the
 * handler, and the handler shows the message in an error box and marks the exception handled.
 */
using System;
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
            //Обработка необработанных исключений.
            Application.Current.DispatcherUnhandledException += AppDispatcherUnhandledException;
        }

        void AppDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            var exceptionText = new StringBuilder();
            exceptionText.AppendLine("Возникло необработанное исключение");
            exceptionText.AppendLine(e.Exception.Message);
            if (e.Exception.InnerException != null)
            {
                var innerText = e.Exception.InnerException.ToString();
                // Takes the inner exception's full ToString text, which includes its type and
                // stack trace, cut to at most 255 characters; a 1000-character text yields its
                // first 255.
                exceptionText.AppendLine(innerText.Substring(0, Math.Min(255, innerText.Length)));
            }
            MessageBox.Show(exceptionText.ToString(),
                "Ошибка",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
            // Marking it handled keeps the dispatcher running, so the application continues after
            // the message box.
            e.Handled = true;
        }
    }
}
