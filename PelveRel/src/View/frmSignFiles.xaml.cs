/*
 * Defines a Frame that drops its back history after each navigation, and a window whose
 * constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace PelveRel.View {
  internal class AdiNoNavigationFrame : Frame {
    public AdiNoNavigationFrame() {
      this.Navigated += new System.Windows.Navigation.NavigatedEventHandler(this.AdiNoNavigationFrameNavigated);
    }

    private void AdiNoNavigationFrameNavigated(object sender, NavigationEventArgs e) {
      // Removing the newest back entry on every navigation keeps the back stack empty, so back
      // navigation has nowhere to return.
      this.NavigationService.RemoveBackEntry();
    }
  }

  public partial class frmSignFiles : Window {
    //---------------------------------------------
    public frmSignFiles() {
      InitializeComponent();
    }
  }
}
