using System.Windows.Controls;
using PelveRel.Model;
using PelveRel.Utils;

namespace PelveRel.ViewModel
{
    /// <summary>
    /// Base for main window view models whose InnerFrame shows the selected tree item; the frame's
    /// DataContext decides whether anything can be saved.
    /// </summary>
    public abstract class ViewModelUnderFrmMain : ViewModelBase
    {
        private TreeViewBaseModel mModel;
        private UserControl mInnerFrame;
        private bool mIsNetVer;

        /// <summary>
        /// Модель объекта "Страничка" или "Объект" в дереве
        /// </summary>
        public TreeViewBaseModel Model
        {
            get { return mModel; }
            set
            {
                if (mModel != value)
                {
                    mModel = value;
                    RaisePropertyChanged("Model");
                }
            }
        }

        /// <summary>
        /// Свойство символизирующее доступность версии программы для сетевой версии
        /// </summary>
        public bool IsNetVer { get { return mIsNetVer; }
            set
            {
                if (mIsNetVer != value)
                {
                    mIsNetVer = value;
                    RaisePropertyChanged("IsNetVer");
                }
            }
        }
        /// <summary>
        /// UserControl для отображения данных в соответствии с выделенным объектом или страницей в дереве.
        /// </summary>
        public UserControl InnerFrame {
            get { return mInnerFrame; }
            set
            {
                if (mInnerFrame != value)
                {
                    mInnerFrame = value;
                    RaisePropertyChanged("InnerFrame");
                }
            }
        }

        public ViewModelUnderFrmMain(TreeViewBaseModel model )
        {
            Model = model;
            IsNetVer = false;
        }

        #region Methods

        /// <summary>
        /// Метод, определяющий, была ли данная страничка изменена
        /// </summary>
        public bool canSave(object param)
        {
            if (InnerFrame == null) return false;
            // Only a DataContext that implements ISave and reports IsChanged counts as changed; a
            // missing frame or any other DataContext means nothing to save.
            return InnerFrame.DataContext is ISave && (InnerFrame.DataContext as ISave).IsChanged;
        }

        protected bool canCancel(object param)
        {
            // Cancel is offered exactly when there are unsaved changes.
            return canSave(null);
        }

        protected void cancel(object param)
        {
            // Model must be set here; a null Model throws before the reselection runs.
            this.Model.ActionType = Action.None;
            selectObject(null);
        }

        protected void beforeSelectObject( object param)
        {
            // Pending changes are saved without asking before another object is selected.
            if (canSave(null)) save(null);          
        }
        #endregion

        #region Abstract

        /// <summary>
        /// Выполнет метод "Ставим страницу объекта".
        /// </summary>       
        protected abstract void selectObject(object param);

        /// <summary>
        /// Выполняет метод "Сохранить введеные данные"
        /// </summary>
        /// <returns>Возвращает пустую строку если все, заполнено верно, иначе сообщение о ошибке</returns>
        public abstract string SaveInView();
        /// <summary>
        /// Метод "Сохранить в базе данных", если возникнут ошибки - "SQLError"
        /// </summary>
        public abstract void save(object param);
        #endregion

        #region Virtual Methods

        /// <summary>
        /// Метод, определяющий, был ли создан объект
        /// Предварительно проверяет "была ли модель изменена"
        /// </summary>
        public virtual bool AllowAddObject()
        {
            if (!canSave(null)) return true;

            // SaveInView runs here even when Model is null. The method returns true when nothing
            // changed or Model is null; otherwise the result is true only if SaveInView returned a
            // non-empty message.
            bool result = !string.IsNullOrEmpty(SaveInView());
            return Model == null ? true : result;            
        }

        #endregion

    }
}
