/*
 * Links a joined report model and its selected row to the shared report tree. The SelectPage
 * command reads the selected row, turns its numeric Type into a report-tree node type and asks the
 * shared report instance to select that node by the row's Id. Each property setter raises a change
 * notice only when the new value differs.
 */
namespace PelveRel.ViewModel.RptWaste
{
    public class ViewModelRptJoin : ViewModelBase
    {
        #region Поля и свойства

        private Model.RptWaste.RptJoinModel rptJoin;
        public Model.RptWaste.RptJoinModel Model
        {
            get { return rptJoin; }
            set
            {
                if (rptJoin != value)
                {
                    rptJoin = value;
                    RaisePropertyChanged("Model");
                }
            }
        }

        #endregion

        #region Конструкторы
        /// <summary>
        /// SelectPage is created here, so every instance has the command ready before any binding
        /// reads it.
        /// </summary>
        public ViewModelRptJoin(Model.RptWaste.RptJoinModel model)
        {
            Model = model;
            SelectPage = new DalsaZo.RelayCommand(selectPage);
        }

        /// <summary>
        /// Delegates to the main constructor with a model built from a null byte? and a null
        /// argument.
        /// </summary>
        public ViewModelRptJoin()
            : this(new Model.RptWaste.RptJoinModel(default(byte?), null))
        {
        }
        #endregion

        #region Поля и свойства

        private Model.RptWaste.RptJoinRowModel currentRpt;


        /// <summary>
        /// Holds the selected row; while it is null, SelectPage does nothing.
        /// </summary>
        public Model.RptWaste.RptJoinRowModel CurrentRpt
        {
            get { return currentRpt; }
            set
            {
                if (currentRpt != value)
                {
                    currentRpt = value;
                    RaisePropertyChanged("CurrentRpt");
                }
            }
        }
        #endregion

        #region Имена отчетов

        private System.Windows.Input.ICommand selectPageCommand;
        public System.Windows.Input.ICommand SelectPage
        {
            get { return selectPageCommand; }
            protected set
            {
                if (selectPageCommand != value)
                {
                    selectPageCommand = value;
                    RaisePropertyChanged("SelectPage");
                }
            }
        }
        private void selectPage(object param)
        {
            // This null check is required because FindTypeInReportTree reads CurrentRpt.Type
            // without checking it.
            if (CurrentRpt != null)
                ReportTree.ViewModelReport.ReportInstance.Model.SelectNode(FindTypeInReportTree(), CurrentRpt.Id);
        }
        private Utils.TypeInReportTree FindTypeInReportTree()
        {
            // For example, Type 3 maps to Rpt2TP, while an unlisted value such as 2 maps to None,
            // and None is still passed to SelectNode with the row's Id.
            switch (CurrentRpt.Type)
            {
                case 1:
                    return Utils.TypeInReportTree.RptTechWaste;
                case 4:
                    return Utils.TypeInReportTree.RptMSP;
                case 3:
                    return Utils.TypeInReportTree.Rpt2TP;
                case 25:
                    return Utils.TypeInReportTree.Rpt2TPRecult;
                case 15:
                    return Utils.TypeInReportTree.RptGoods;
                case 16:
                    return Utils.TypeInReportTree.RptGoodsUtil;
                case 14:
                    return Utils.TypeInReportTree.RptCalcUtil;
                default:
                    return Utils.TypeInReportTree.None;
            }
        }
        #endregion
    }
}
