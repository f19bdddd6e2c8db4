/*
 * Code-behind for the business-entity page that forwards grid and editor events of its tables to
 * an IViewModelOrganization, which does the saving and code lookups. Validate-row handlers pass
 * the grid's event args to a Save method for each table. Cell-changing handlers either clear a
 * pollutant id or report the newly entered code. Preview mouse and key handlers call
 * BeforeTableFocused before any grid reacts to the input. The view model is assigned before
 * InitializeComponent, and the parameterless constructor supplies a ViewModelOrganization.
 */
using System.Windows;
using System.Windows.Input;
using PelveRel.ViewModel.Organization;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;

namespace PelveRel.View
{
    /// <summary>
    /// Вкладка "Хозяйствующий субъект" 
    /// </summary>
    public partial class PageOrganization
    {
                /// <summary>
                /// Typed as the interface, so any implementation can be injected through the
                /// constructor.
                /// </summary>
                public IViewModelOrganization ViewModel { get; set; }

        public PageOrganization(IViewModelOrganization viewModel)
        {
            if (viewModel == null)
                throw new System.ArgumentNullException("viewModel");
            // Set before InitializeComponent, so the property already holds the view model while
            // the XAML-defined controls are created.
            ViewModel = viewModel;
            InitializeComponent();
        }

        public PageOrganization()
            : this(new ViewModelOrganization())
        {
        }

  
    
        #region ОКВЭД

        ///изменяются главные Pk в таблице ОКВЭД
        private void TableView_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            // Only edits of the key column matter here; other OKVED columns pass through
            // untouched.
            if (e.Column.FieldName == "Id")
            {
                // Keeps the key the row had before the edit in CurrentOkved.OldId; when the cell
                // was empty there is no previous key and nothing is stored.
                if (e.OldValue != null)
                    ViewModel.CurrentOkved.OldId = e.OldValue.ToString();
            }
        }
        #endregion


        #region таблица "ДАННЫЕ ОБ ИСТОЧНИКАХ ВЫБРОСОВ В АТМОСФЕРНЫЙ ВОЗДУХ"
        
        private void TableViewAeroPollution_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            ///установить PolId для выбранного кода
            if (e.Column.FieldName == "PolCode")
            {
                // Clearing the code also clears PolId; any other value is cast to int and passed
                // to AeroCodeChanged, so the column must hold integers.
                if (e.Value == null)
                    ViewModel.CurrentAeroPollutant.PolId = null;
                else
                    ViewModel.AeroCodeChanged((int)e.Value);
            }
        }

        ///валидация строки таблицы Данные об источниках выбросов в атмосферный воздух
        private void AeroPollution_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveAeroPollutant(e);
        }
        #endregion


        #region таблица "ДАННЫЕ ОБ ИСТОЧНИКАХ ВЫБРОСОВ В ВОДНЫЕ ОБЪЕТЫ, СТОЧНЫХ ВОДАХ"
        private void TableViewAquaPollution_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            // Same rule as the air table, applied to CurrentAquaPollutant through AquaCodeChanged.
            if (e.Column.FieldName == "PolCode")
            {
                if (e.Value == null)
                    ViewModel.CurrentAquaPollutant.PolId = null;
                else
                    ViewModel.AquaCodeChanged((int)e.Value);
            }
        }

        private void AquaPollution_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveAquaPollutant(e);
        }
        #endregion


        #region таблица "ДАННЫЕ ОБ ИСТОЧНИКАХ ОБРАЗОВАНИЯ, ОБЕЗВРЕЖИВАНИЯ, УТИЛИЗАЦИИ, РАЗМЕЩЕНИЯ ОПАСНЫХ ОТХОДОВ"
        ///изменения в строке таблицы мегаклассификатора отходов и классов опасности 
        private void tableViewWastePollution_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (e.Column.FieldName == "Class")
            {
                // Without braces, the following call is the body of this if: SetWSTypeInCalcs runs
                // only for a row that already has an Id and only when the byte class value
                // actually differs from the old one.
                if (ViewModel.CurrentWastePollutant.Id != null && (byte)e.Value != (byte)e.OldValue)

                ViewModel.SetWSTypeInCalcs();
            }

            if (e.Column.FieldName == "PolCodeStr")
            {
                // Both waste code columns share WasteCodeChanged and pass the previous code as a
                // string, or null if there was none; the second argument is 0 for PolCodeStr and 1
                // for PolCode2002Str.
                if (e.Value == null)
                    ViewModel.CurrentWastePollutant.PolId = null;
                else
                    ViewModel.WasteCodeChanged(e.OldValue == null ? null : e.OldValue.ToString(), 0);
            }

            if (e.Column.FieldName == "PolCode2002Str")
            {
                if (e.Value == null)
                    ViewModel.CurrentWastePollutant.PolId2002 = null;
                else
                    ViewModel.WasteCodeChanged(e.OldValue == null ? null : e.OldValue.ToString(), 1);
            }

        }

        private void tableViewWastePollution_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveWastePollutant(e);
        }

        private void tableViewWastePollution_InvalidRowException(object sender, DevExpress.Xpf.Grid.InvalidRowExceptionEventArgs e)
        {
            // Runs only when the current waste row fails IsValid; otherwise the grid's own
            // handling of the invalid row is left unchanged.
            if (!(DataContext as ViewModelOrganization).CurrentWastePollutant.IsValid(null, null))
            {
                e.ErrorText = ViewModel.CurrentWastePollutant.Error;
                e.WindowCaption = "Ошибка";
                DXMessageBox.Show(e.ErrorText, e.WindowCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                // The error has already been shown in the message box above, so NoAction keeps the
                // grid from adding its own error display.
                e.ExceptionMode = DevExpress.Xpf.Grid.ExceptionMode.NoAction;
            }
        }
        #endregion

        #region таблица "Удельные выбросы при сжигании топлива"

        private void tableViewSpecificEmiss_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveSpecificEmiss(e);
        }
        #endregion

        #region таблица "Общий объем производства продукции в натуральном выражении"

        private void tableViewProductionValue_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveProductionValue(e);
        }
        #endregion

        #region таблица "Содержание серы в жидком топливе"

        private void tableViewFuelSulfur_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveFuelSulfur(e);
        }
        #endregion

        #region таблица "Объекты размещения отходов, эксплуатируемых данным предприятием"

        private void tableViewUtilWaste_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            // Both object-of-waste tables share SaveObjWaste and SaveObjWasteOrgPol; the second
            // argument is 1 for the utilisation tables and 2 for the collection tables.
            ViewModel.SaveObjWaste(e, 1);
        }
        
        private void tableViewUtilWasteOrgPol_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveObjWasteOrgPol(e, 1);
        }

        private void tableViewCollectWaste_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveObjWaste(e, 2);
        }
        
        private void tableViewCollectWasteOrgPol_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveObjWasteOrgPol(e, 2);
        }

        #endregion

        /// <summary>
        /// Preview events fire before the grid handles the click, so BeforeTableFocused runs before
        /// the grid takes focus or starts an edit.
        /// </summary>
        private void tview_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ViewModel.BeforeTableFocused();
        }

        private void tview_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ViewModel.BeforeTableFocused();            
        }

        #region Признаки "индивидуальный предприниматель" и "обособленное подразделение"

        private void chbFindivid_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            // Both flag checkboxes go through ChangeFlag, each with its own view-model command.
            ChangeFlag(chbFindivid, ViewModel.ChangeFindivid);
        }

        private void chbSepDivision_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            ChangeFlag(chbSepDivision, ViewModel.ChangeSepDivision);
        }

        /// <summary>
        /// Команда чистит зависящие от признака поля, поэтому выполняется, только когда признак меняет
        /// пользователь (фокус в поле), а не при загрузке организации; признак сначала пишется в модель.
        /// </summary>
        private static void ChangeFlag(DevExpress.Xpf.Editors.CheckEdit edit, ICommand command)
        {
            if (!edit.IsKeyboardFocusWithin) return;
            // Pushing the binding by hand makes the command see the new checkbox value rather than
            // the value the model held before the click.
            edit.GetBindingExpression(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty).UpdateSource();
            command.Execute(null);
        }

        #endregion

        /// <summary>
        /// Кнопка "Удалить вложение" вкладки вложений.
        /// </summary>
        private void attachDelete_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            // The command is executed with a null parameter, so the view model decides by itself
            // which attachment to remove.
            ViewModel.delAttach(null);
        }

    }
}
