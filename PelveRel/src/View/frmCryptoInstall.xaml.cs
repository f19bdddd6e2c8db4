using System.Windows;
using PelveRel.Model;

namespace PelveRel.View
{
    /// <summary>
    /// Логика взаимодействия для frmCryptoInstall.xaml
    /// </summary>
    public partial class frmCryptoInstall : Window
    {
        /// <summary>
        /// Crypto container install window; the markup holds the container name editor.
        /// </summary>
        public frmCryptoInstall()
        {
            InitializeComponent();
        }
    }
}
