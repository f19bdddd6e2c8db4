using System.IO;
using System.Windows;
using System.Windows.Input;
using PelveRel.Model.DocumentCtrlEdit;
using PelveRel.Utils;
using DalsaZo;

namespace PelveRel.ViewModel.DocumentCtrl
{
    /// <summary>
    /// База ViewModel документов об объектах размещения и выпусках: модель документа, признак изменения,
    /// инициализация строки объекта документа, удаление вложения
    /// </summary>
    public class ViewModelDocumentBase : ViewModelBase, IViewModelDocumentBase, ISave
    {
        private DocumentCtrlModel model;
        /// <summary>
        /// Модель данных документа
        /// </summary>
        public DocumentCtrlModel Model
        {
            get { return model; }
            set
            {
                if (model != value)
                {
                    model = value;
                    RaisePropertyChanged("Model");
                }
            }
        }

        /// <summary>
        /// Флаг "Данные изменены" - флаг модели документа
        /// </summary>
        public bool IsChanged
        {
            get { return Model.IsChanged; }
            set { Model.IsChanged = value; }
        }

        /// <summary>
        /// Команда инициализации строки объекта документа (выпуска/площадки/объекта размещения)
        /// </summary>
        public ICommand InitDocCobject { get; private set; }

        /// <summary>
        /// Команда удаления вложенного файла документа
        /// </summary>
        public ICommand DelAttach { get; private set; }

        public ViewModelDocumentBase()
        {
            InitDocCobject = new RelayCommand(initDocCobject);
            DelAttach = new RelayCommand(delAttach);
        }

        private void initDocCobject(object param)
        {
            if (Model.CurrentDocCobject != null)
                Model.CurrentDocCobject.DocId = Model.Id;
        }

        /// <summary>
        /// Перед переходом в таблицу несохраненный документ сохраняется через реестр, чтобы строки писались к сохраненному документу
        /// </summary>
        public void BeforeTableFocused()
        {
            if (IsChanged) ReestrTree.ViewModelReestr.ReestrInstance.SaveInView();
        }

        /// <summary>
        /// Удаление вложенного файла документа
        /// </summary>
        public void delAttach(object param)
        {
            if (AppHelper.GetQuestionDeleteWithNoteMessageBox("вложение") != MessageBoxResult.Yes)
                return;
            if (File.Exists(Model.AttachFileName))
                File.Delete(Model.AttachFileName);
            Model.IsAttachSet = false;
        }
    }
}
