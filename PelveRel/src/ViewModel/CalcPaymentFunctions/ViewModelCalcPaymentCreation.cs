/*
 * View model for the dialog that creates a payment calculation. The dialog window is passed as the
 * command parameter. On execution the command validates the model and shows a wait cursor on that
 * window. It then asks the business layer to create the calculation, stores the returned
 * identifier in Id, closes the dialog with a positive result and reports the chosen year and
 * period. Errors are shown in a message box, and the cursor is always restored.
 */
using PelveRel.Model;
using PelveRel.Utils;
using FenbeZa.BusinessLayer;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;
using DevExpress.Xpf.Core;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace PelveRel.ViewModel.CalcPaymentFunctions {
    public class ViewModelCalcPaymentCreation : ViewModelBase {
        private CalcPaymentCreationModel _model;

        public CalcPaymentCreationModel Model {
            get { return _model; }
            set {
                if (_model != value) {
                    _model = value;
                    RaisePropertyChanged("Model");
                }
            }
        }

        private string _id;
        public string Id {
            get { return _id; }
            set {
                if (_id != value) {
                    _id = value;
                    RaisePropertyChanged("Id");
                }
            }
        }

        public ViewModelCalcPaymentCreation(CalcPaymentCreationModel model) {
            Model = model;
            CreateCalcPayment = new RelayCommand(createCalcPayment);
        }

        public ViewModelCalcPaymentCreation()
            : this(new CalcPaymentCreationModel()) { }

        private ICommand _createCalcPayment;
        public ICommand CreateCalcPayment {
            get { return _createCalcPayment; }
            protected set {
                if (_createCalcPayment != value) {
                    _createCalcPayment = value;
                    RaisePropertyChanged("CreateCalcPayment");
                }
            }
        }

        private void createCalcPayment(Object param) {
            // If validation fails, the model's Error text is shown and nothing is created. The
            // cursor is never changed in that case.
            if (!Model.IsValid(null, null)) {
                DXMessageBox.Show(Model.Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            (param as Window).Cursor = Cursors.Wait;
            try {
                // A missing year falls back to the current calendar year, cast to Int16, and a
                // missing period falls back to code 0. The returned identifier is kept in Id for
                // whoever opened the dialog.
                Id = ApplicationFacade.TheBusinessLayer.CalculateLogic.CreateCalculatePayment(Model.OrganizationId, Model.RpnId, Model.Year ?? (Int16)DateTime.Now.Year, Model.Period ?? 0);
                (param as Window).DialogResult = true;
                (param as Window).Close();
                // This runs after the window has closed. Single needs exactly one period entry
                // whose code equals the period used, otherwise it throws and the catch below shows
                // the error.
                DXMessageBox.Show(String.Format("Расчет создан за год: {0}, период: {1}.", Model.Year, Model.ListRptPeriod.Single(p => p.Code == (Model.Period ?? 0)).Name), "Информация", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex) {
                DXMessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            } finally {
                (param as Window).Cursor = Cursors.Arrow;
            }
        }
    }
}
