using PelveRel.Model.DocumentCtrlEdit;
using PelveRel.Utils;
using PelveRel.ViewModel.ReestrTree;
using DalsaZo;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.ViewModel.DocumentCtrl
{
    /// <summary>
    /// ViewModel для контрольного талона объекта 2019.1
    /// </summary>
    public class ViewModelDocumentCtrl20191 : ViewModelDocumentBase, ISave
    {
        /// <summary>
        /// Создает экземпляр класса ViewModelDocumentCtrl20191
        /// </summary>
        /// <param name="model">модель контрольного талона объекта 2019.1</param>
        public ViewModelDocumentCtrl20191(DocumentCtrlModel model)
        {
            this.Model = model;
        }

        /// <summary>
        /// Создает экземпляр класса ViewModelDocumentCtrl20191
        /// </summary>
        public ViewModelDocumentCtrl20191() : this(new DocumentCtrlModel())
        {
        }

        /// <summary>
        /// Сохраняет данные модели контрольного талона объекта 2019.1 в БД
        /// </summary>
        /// <returns>идентификатор контрольного талона объекта 2019.1 в БД</returns>
        public string Save()
        {
            // Nothing is written when the model is invalid, and the change flag stays set.
            if (this.Model.IsValid(null, null))
            {
                TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdate(this.Model);
                this.Model.IsChanged = false;
            }
            // Returns the model's Id after the write, so the business layer must put any new id
            // onto the model itself.
            return this.Model.Id;
        }
    }
}
