/*
 * Window that keeps a search view model in its ViewModel property. Pressing Return in its table
 * runs the view model's Apply command, just as the OK button would.
 */
using System;
using System.Windows;
using System.Windows.Input;
using PelveRel.ViewModel.Finder;

namespace PelveRel.View.FindPages
{
    /// <summary>
    /// Логика взаимодействия для FindPageAeroPollution.xaml
    /// </summary>
    public partial class FindPageAeroPollution : System.Windows.Window
    {
        public IViewModelFindBase ViewModel { get; set; }

        public FindPageAeroPollution(IViewModelFindBase viewModel)
        {
            // The view model is checked and assigned before InitializeComponent, so ViewModel is
            // already set when the XAML markup loads.
            if (viewModel == null) throw new ArgumentNullException("viewModel");
            ViewModel = viewModel;
            InitializeComponent();
        }

        private void PreviewKeyDownTable(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Focus goes to btnOk before Apply runs, and the window itself is passed as the
                // command parameter.
                btnOk.Focus();
                ViewModel.Apply.Execute(this);
            }
        }
    }
}
