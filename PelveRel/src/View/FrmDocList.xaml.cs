using System.Windows;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;

namespace PelveRel.View
{
    /// <summary>
    /// Interaction logic for frmDocList.xaml
    /// </summary>
    public partial class frmDocList : Window
    {
        /// <summary>
        /// Only loads the XAML; this window has no code-behind logic.
        /// </summary>
        public frmDocList()
        {
            InitializeComponent();
        }
    }
}
