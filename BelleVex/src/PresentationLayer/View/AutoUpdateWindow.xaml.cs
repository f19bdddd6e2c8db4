using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace BelleVex.PresentationLayer.View
{
    /// <summary>
    /// Логика взаимодействия для AutoUpdateWindow.xaml
    /// </summary>
    public partial class AutoUpdateWindow : Window
    {
        /// <summary>
        /// Конструктор класса.
        /// </summary>
        public AutoUpdateWindow()
        {
            InitializeComponent();
        }

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int GetWindowLong(IntPtr hWnd,
            [MarshalAs(UnmanagedType.I4)]
            int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Обработка события загрузки окна.
        /// </summary>
        /// <param name="sender">объект, инициировавший событие</param>
        /// <param name="e">аргументы события загрузки окна</param>
        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            // The window handle exists only once the window is loaded, so the change happens here
            // rather than in the constructor.
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            // Reads the value at index -16 and writes it back with bit 0x00080000 cleared; all
            // other bits are kept.
            SetWindowLong(hwnd, -16, GetWindowLong(hwnd, -16) & ~0x00080000);
            this.Activate();
        }
    }
}
