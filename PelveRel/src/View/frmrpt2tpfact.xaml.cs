using System.Windows;
using DevExpress.Xpf.Grid;
using PelveRel.ViewModel.RptWaste;
using DevExpress.Xpf.Core;

namespace PelveRel.View
{
    /// <summary>
    /// Interaction logic for frmRpt2TpFact.xaml
    /// </summary>
    public partial class frmRpt2TPFact : Window
    {
        /// <summary>
        /// Конструктор формы 
        /// </summary>
        public frmRpt2TPFact()
        {
            // No data context is set here, so it must come from the XAML or the caller.
            InitializeComponent();
        }
    }
}
