using System.Diagnostics;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DevExpress.Xpf.Grid;
using PelveRel.Model.PooEdit;
using PelveRel.Utils;
using PelveRel.ViewModel.ReestrTree;
using DalsaZo;

namespace PelveRel.ViewModel.Poo
{
    /// <summary>
    /// ViewModel для ПОН
    /// </summary>
    public class ViewModelPon : ViewModelBase, ISave
    {
        /// <summary>
        /// Возвращает или задает модель ПОН
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PonModel ponModel;

        public PonModel Model
        {
            get => this.ponModel;
            set
            {
                if (this.ponModel != value)
                {
                    this.ponModel = value;
                    this.RaisePropertyChanged(nameof (Model));
                }
            }
        }

        /// <summary>
        /// Создает экземпляр класса ViewModelPon
        /// </summary>
        public ViewModelPon() : this(new PonModel())
        {
        }

        /// <summary>
        /// Создает экземпляр класса ViewModelPon
        /// </summary>
        /// <param name="model">модель ПОН</param>
        public ViewModelPon(PonModel model)
        {
            this.Model = model;
        }

        /// <summary>
        /// Возвращает или задает признак изменения данных в модели ПОН
        /// </summary>
        public bool IsChanged
        {
            // Reads straight through to the model, so the model's flag is the single source of
            // truth for unsaved changes.
            get { return this.Model.IsChanged; }
            set
            {
                // The setter never stores the value; it only raises a change notification so
                // bindings re-read the model's flag.
                if (this.IsChanged != value) {
                    this.RaisePropertyChanged(nameof (IsChanged));
                }
            }
        }

        /// <summary>
        /// Сохраняет данные модели в БД
        /// </summary>
        /// <returns>идентификатор объекта в БД</returns>
        public string Save()
        {
            // Starts from the current id so an invalid model returns its existing id unchanged and
            // nothing is written.
            string id = this.Model.Id;
            if (this.Model.IsValid(null, null))
            {
                // The model is written only when IsValid passes, and the id returned by the
                // business layer replaces the old one, which matters for a new record.
                id = TheBusinessLayer.PonLogic.CreateOrUpdate(this.Model.Id, this.Model);
                // Cleared only after a successful write; if CreateOrUpdate throws, the model stays
                // marked as changed.
                this.Model.IsChanged = false;
            }
            return id;
        }
    }
}
