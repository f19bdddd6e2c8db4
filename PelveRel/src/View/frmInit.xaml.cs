/*
 * Progress window for database creation. The model is set as DataContext before
 * InitializeComponent, so XAML bindings find it when loading, and App reads it back through
 * DataContext.
 */
using System.Windows;
using DevExpress.Xpf.Core;
using System.Windows.Controls;

namespace PelveRel.View
{
    /// <summary>
    /// Interaction logic for frmInit.xaml
    /// </summary>
    public partial class frmInit : Window
    {
        public frmInit()
        {
            DataContext = new Model.frmInitModel();
            InitializeComponent();
        }
    }
}
