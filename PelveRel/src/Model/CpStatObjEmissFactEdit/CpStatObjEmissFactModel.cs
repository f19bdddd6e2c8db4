namespace PelveRel.Model.CpStatObjEmissFactEdit
{
    using System.Collections.Generic;
    using System.Linq;

    using FenbeZa.BusinessLayer.ApplicationFacade;

    using PelveRel.Model.Shared.Calculate;

    /// <summary>
    /// Окно выброса вещества: текущий выброс (Facts[CurrentFact]) с его документами, пересчет, сохранение и переход к соседним выбросам раздела.
    /// </summary>
    public class CpStatObjEmissFactModel : ModelBase
    {
        /// <summary>
        /// Выбросы раздела, по которым ходит окно.
        /// </summary>
        public List<CpStatObjEmissFactRowModel> Facts { get; set; }

        /// <summary>
        /// Номер текущего выброса в Facts.
        /// </summary>
        public int CurrentFact { get; set; }

        public CpStatObjEmissFactRowModel Fact { get { return Facts[CurrentFact]; } }

        [Cancel, StopNotify]
        public bool IsChanged { get; set; }

        /// <summary>
        /// За время работы окна сохранен хотя бы один выброс.
        /// </summary>
        public bool IsChangeAnyRecord { get; set; }

        /// <summary>
        /// Загружает документы текущего выброса с принятыми по ним выбросами.
        /// </summary>
        public void LoadFact()
        {
            Fact.LoadDocuments();
            IsChanged = false;
            RaisePropertyChanged("Fact");
            RaisePropertyChanged("CurrentFact");
        }

        /// <summary>
        /// Пересчитывает текущий выброс по его документам (без сохранения); false - выброс не заполнен.
        /// </summary>
        public bool RefreshData()
        {
            if (!Fact.IsValid()) return false;
            TheBusinessLayer.CpStatObjEmissLogic.CLLoadDocs(Fact.ListDocumentEmissFact);
            TheBusinessLayer.CpStatObjEmissFactLogic.RecalcFact(Fact);
            IsChanged = true;
            RaisePropertyChanged("Fact");
            return true;
        }

        /// <summary>
        /// Сохраняет текущий выброс и принятые выбросы по его документам.
        /// </summary>
        public void SaveFact()
        {
            TheBusinessLayer.CpStatObjEmissFactLogic.CreateOrUpdate(Fact);
            Fact.ListDocumentEmissFact.ForEach(d => TheBusinessLayer.CpStatObjEmissFactLogic.CreateOrUpdateDoc(Fact.Id, d.Id, d.PDdf, d.VSdf));
            TheBusinessLayer.CpStatObjEmissFactLogic.DeleteInvalidDocs(Fact.Id, Fact.ListDocumentEmissFact.Select(d => d.Id).ToList());
            IsChanged = false;
        }

        public void RightFactMove()
        {
            CurrentFact++;
            LoadFact();
        }

        public void LeftFactMove()
        {
            CurrentFact--;
            LoadFact();
        }
    }
}
