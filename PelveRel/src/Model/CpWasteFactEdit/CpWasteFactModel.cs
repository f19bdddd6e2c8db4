namespace PelveRel.Model.CpWasteFactEdit
{
    using System.Collections.Generic;
    using System.Linq;

    using FenbeZa.BusinessLayer.ApplicationFacade;

    using PelveRel.Model.Shared.Calculate;

    /// <summary>
    /// Окно вида отхода: текущий отход (Facts[CurrentFact]) с лимитами, пересчет вместе с остальными отходами раздела, сохранение и переход к соседним.
    /// </summary>
    public class CpWasteFactModel : ModelBase
    {
        public List<CpWasteFactRowModel> Facts { get; set; }

        public int CurrentFact { get; set; }

        public CpWasteFactRowModel Fact { get { return Facts[CurrentFact]; } }

        [Cancel, StopNotify]
        public bool IsChanged { get; set; }

        /// <summary>
        /// За время работы окна сохранен хотя бы один отход.
        /// </summary>
        public bool IsChangeAnyRecord { get; set; }

        /// <summary>
        /// Загружает лимиты текущего отхода с размещением по каждому.
        /// </summary>
        public void LoadFact()
        {
            Fact.LoadDocuments();
            IsChanged = false;
            RaisePropertyChanged("Fact");
            RaisePropertyChanged("CurrentFact");
        }

        /// <summary>
        /// Пересчитывает отходы раздела относительно текущего (без сохранения); false - отход не заполнен.
        /// </summary>
        public bool RefreshData()
        {
            if (!Fact.IsValid()) return false;
            Facts.Where(f => f.ListDocumentWasteFact == null).ToList().ForEach(f => f.LoadDocuments());
            TheBusinessLayer.CpWastePaymentLogic.CLLoadDocs(Facts.SelectMany(f => f.ListDocumentWasteFact).GroupBy(d => d.Id).Select(g => g.First()).ToList());
            TheBusinessLayer.CpWasteFactLogic.RecalcFacts(Facts.Cast<ICpWasteFact>().ToList(), Fact.Id);
            IsChanged = true;
            RaisePropertyChanged("Fact");
            return true;
        }

        /// <summary>
        /// Накопленный отход на начало периода по прошлым периодам.
        /// </summary>
        public void RefreshBpAccumWaste()
        {
            Fact.BpAccumWaste = TheBusinessLayer.CpWasteFactLogic.CalcAccumWasteinLastPeriods(Fact.CpTotalOkatoId, Fact.OrgPolId, Fact.CObjectId, Fact.CobjectTerrId);
            IsChanged = true;
            RaisePropertyChanged("Fact");
        }

        public void SaveFact()
        {
            TheBusinessLayer.CpWasteFactLogic.CreateOrUpdate(Fact);
            Fact.ListDocumentWasteFact.ForEach(d => TheBusinessLayer.CpWasteFactLogic.CreateOrUpdateDoc(Fact.Id, d.Id, d.PDdf));
            TheBusinessLayer.CpWasteFactLogic.DeleteInvalidDocs(Fact.Id, Fact.ListDocumentWasteFact.Select(d => d.Id).ToList());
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
