using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using PelveRel.ViewModel;
using PelveRel.Model.Shared;

namespace PelveRel.Model.PooEdit
{
	/// <summary>
	/// Модель для редактирования точки НВ
	/// </summary>
	public class PonModel : PooModelBase, IPonData, ISave
	{
        /// <summary>
        /// Получить данные точки НВ
        /// </summary>
        /// <param name="Id">Идентификатор</param>
        public void GetData(string Id)
		{
            // GetPon projects the record into a temporary PonModel. Its values are then copied
            // into this instance, so existing bindings to this object stay in place.
            var data = TheBusinessLayer.PonLogic.GetPon(Id, pon => new PonModel { Id = pon.Id, Process = pon.Process, Note = pon.Note, Value = pon.Value, OrgId = pon.OrganizationId, CObjectId = pon.CObjectId });
			ChangeExisting(data);
        }

        /// <summary>
        /// Поменять на существующую
        /// </summary>
        void ChangeExisting(PonModel pon)
        {
            Id = pon.Id;
            OrgId = pon.OrgId;
            CObjectId = pon.CObjectId;
            Process = pon.Process;
            Note = pon.Note;
            Value = pon.Value;

            // Runs only after OrgId and CObjectId are set, since the refresh may depend on them.
            RefreshCObjects();
            // Reset last, so a freshly loaded point reads as unchanged whatever the setters above
            // did.
            IsChanged = false;
        }

        /// <summary>
        /// Начать новую точку НВ
        /// </summary>
        /// <param name="orgId">Идентификатор организации, которой будет принадлежать данная точка</param>
        public void CreateNew(string orgId)
        {
            Id = null;
            OrgId = orgId;
            CObjectId = null;
            Process = null;
            Note = null;
            Value = null;
            // A new point is always editable. ChangeExisting leaves IsReadOnly untouched.
            IsReadOnly = false;

            RefreshCObjects();
            // Set to true so an empty new point still counts as unsaved.
            IsChanged = true;
        }
	}
}
