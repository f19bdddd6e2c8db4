using System.Windows.Input;

using PelveRel.Model.CpWaterFactEdit;

namespace PelveRel.ViewModel.CpWaterFact
{
	/// <summary>
	/// Интерфейс, описывающий загрузку модели данных строки перечня сводных данных для расчета платежей
	/// за НВОС
	/// </summary>
	public interface IViewModelCpWaterFact
	{
		/// <summary>
        /// Модель данных строки перечня сводных данных для расчета платежей за НВОС
		/// (загружаемое поле)
		/// </summary>
        CpWaterFactModel Model { get; set; }
        /// <summary>
        /// Команда с сохранением строки перечня сводных данных для расчета платежей за НВОС.
        /// </summary>
		ICommand SaveEmissFact { get; }
        /// <summary>
        /// Команда отмены изменений строки данных для расчета платежей за НВОС.
        /// </summary>
		ICommand CancelEmissFact { get; }
        /// <summary>
        /// Команда изменения строки данных для расчета платежей за НВОС.
        /// </summary>
		ICommand ChangeEmissFact { get; }
			
		/// <summary>
		/// Moves the editor to the next row of the discharge summary list. Save or cancel the
		/// current row first, so unsaved edits are not left behind.
		/// </summary>
		ICommand RightFact { get; }
		/// <summary>
		/// Moves the editor to the previous row, with the same rule as RightFact.
		/// </summary>
		ICommand LeftFact { get; }

    }

    /// <summary>
    /// Интерфейс, описывающий загрузку данных в модель данных строки перечня сводных данных 
    /// для расчета платежей за НВОС
    /// При этом имется в виду, кроме загрузки, например, списка ингредиентов по сточным водам, 
    /// поиска этих ингредиентов и хранения выбранного ингредиента, 
    /// для использования при вызове окна выбора ингредиента. То есть это ВСЕ необходимое для работы 
    /// строки перечня сводных данных, кроме самих данных строки, хранящихся в модели данных строки 
    /// перечня сводных данных для расчета платежей за НВОС
    /// </summary>
    public interface IViewModelCpWaterFactJoin
    {
        /// <summary>
        /// Модель данных строки перечня сводных данных для расчета платежей за НВОС
        /// </summary>
        CpWaterFactJoinModel Model { get; set; }
        /// <summary>
        /// Команда вызова окна выбора ингредиентов
        /// </summary>
        ICommand SelectPage { get; }
        /// <summary>
        /// Текущая строка перечня сводных данных
        /// </summary>
        Model.Shared.Calculate.CpWaterFactRowModel CurrentFact { get; set; }
    }
}

namespace PelveRel.ViewModel.CpWaterFact
{
    using System.Windows;
    using DalsaZo;
    using PelveRel.Utils;

    /// <summary>
    /// Окно сброса вещества с переходом по сбросам выпуска; команды получают окно параметром.
    /// </summary>
    public class ViewModelCpWaterFact : ViewModelBase, IViewModelCpWaterFact
    {
        CpWaterFactModel model;
        public CpWaterFactModel Model
        {
            get { return model; }
            set { if (model != value) { model = value; RaisePropertyChanged("Model"); } }
        }

        public ICommand SaveEmissFact { get; private set; }
        public ICommand CancelEmissFact { get; private set; }
        public ICommand ChangeEmissFact { get; private set; }
        public ICommand RightFact { get; private set; }
        public ICommand LeftFact { get; private set; }

        public ViewModelCpWaterFact(CpWaterFactModel model)
        {
            Model = model;
            SaveEmissFact = new RelayCommand(saveEmissFact, p => Model.IsChanged);
            CancelEmissFact = new RelayCommand(cancelEmissFact);
            ChangeEmissFact = new RelayCommand(p => Model.RefreshData());
            RightFact = new RelayCommand(p => MoveFact(Model.RightFactMove), p => Model.CurrentFact < Model.Facts.Count - 1);
            LeftFact = new RelayCommand(p => MoveFact(Model.LeftFactMove), p => Model.CurrentFact >= 1);
        }

        public ViewModelCpWaterFact() : this(new CpWaterFactModel()) { }

        /// <summary>
        /// Окно закрывается с DialogResult true, только если изменения сохранены; ошибка пересчета оставляет окно открытым.
        /// </summary>
        void saveEmissFact(object data)
        {
            var window = (Window)data;
            if (Model.IsChanged)
            {
                try
                {
                    if (!beforeSave()) return;
                    window.DialogResult = true;
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }
            }
            else
                window.DialogResult = false;
            window.Close();
        }

        void cancelEmissFact(object data)
        {
            ((Window)data).DialogResult = false;
            ((Window)data).Close();
        }

        /// <summary>
        /// Несохраненные изменения при переходе предлагается сохранить; неудачное сохранение переход отменяет.
        /// </summary>
        void MoveFact(System.Action move)
        {
            if (Model.IsChanged && AppHelper.GetQuestionSaveFactMessageBox() == MessageBoxResult.Yes && !beforeSave())
                return;
            move();
        }

        bool beforeSave()
        {
            if (!Model.RefreshData()) return false;
            Model.SaveFact();
            Model.IsChangeAnyRecord = true;
            return true;
        }
    }
}
