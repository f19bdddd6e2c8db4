/*
 * Code-behind for the export preview window; it only loads the XAML layout.
 */
using System.Windows;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using PelveRel.Utils;

namespace PelveRel.View
{
    /// <summary>
    /// Interaction logic for frmExportPreview.xaml
    /// </summary>
    public partial class frmExportPreview : Window
    {
        public frmExportPreview()
        {
            InitializeComponent();
        }
    }
}
