/*
 * Main window that takes its own view model as data context and passes the three injected pages to
 * it as frames.
 */
using System.Windows;
using PelveRel.ViewModel;

namespace PelveRel.View
{
    public partial class FrmMain : Window
    {
        //конструктор
        public FrmMain(PageReestr viewReestr, PageCalculate viewCalc, PageReport viewReport)
        {
            DataContext = new ViewModelFrmMain();

            InitializeComponent();
            // Read after InitializeComponent, so the client version is appended to the title set
            // in XAML.
            Title = Title + @" " + DalsaZo.CommonHelper.ClientVersion;
            (DataContext as ViewModelFrmMain).InnerReestrFrame = viewReestr;
	        (DataContext as ViewModelFrmMain).InnerCalculateFrame = viewCalc;
            (DataContext as ViewModelFrmMain).InnerReportFrame = viewReport;

            System.GC.Collect();  
        }
    }
}
