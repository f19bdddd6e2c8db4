using System.Windows;

namespace PelveRel.View
{
    /// <summary>
    ///     "About program form"
    /// </summary>
    public partial class PageAbout : Window
    {
        /// <summary>
        ///     Конструктор формы
        /// </summary>
        public PageAbout()
        {
            // This only loads the XAML. The window has no code-behind logic.
            InitializeComponent();
        }
    }
}
