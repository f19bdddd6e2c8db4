using System.Windows;

namespace PelveRel.View
{
    /// <summary>
    ///     Options Form Partial Class
    /// </summary>
    public partial class frmOptions : Window
    {
        /// <summary>
        ///     Конструктор формы 
        /// </summary>
        public frmOptions()
        {
            // This only loads the XAML. The form has no code-behind logic.
            InitializeComponent();
        }
    }
}
