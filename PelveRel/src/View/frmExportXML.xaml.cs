/*
 * Code-behind for the XML export window; it keeps the log text box scrolled to its last line as
 * text is added.
 */
using System.Windows;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using System.Windows.Controls;

namespace PelveRel.View
{
    /// <summary>
    /// Interaction logic for frmExportXML.xaml
    /// </summary>
    public partial class frmExportXML : Window
    {
        public frmExportXML()
        {
            InitializeComponent();
        }

        private void Log_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // EditCore is cast with "as" and checked, so scrolling happens only when the inner
            // editor is a WPF TextBox.
            if ((((TextEdit)sender).EditCore as TextBox) != null) (((TextEdit)sender).EditCore as TextBox).ScrollToEnd();
        }
    }
}
