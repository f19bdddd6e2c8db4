namespace PelveRel.Model.CpWaterFactEdit
{
    using System.Collections.Generic;
    using System.Linq;

    using FenbeZa.BusinessLayer.ApplicationFacade;

    using PelveRel.Model.Shared.Calculate;

    /// <summary>
    /// Окно сброса вещества: текущий сброс (Facts[CurrentFact]) с разрешениями, пересчет, сохранение и переход к соседним сбросам выпуска.
    /// </summary>
    public class CpWaterFactModel : ModelBase
    {
        public List<CpWaterFactRowModel> Facts { get; set; }

        public int CurrentFact { get; set; }

        public CpWaterFactRowModel Fact { get { return Facts[CurrentFact]; } }

        [Cancel, StopNotify]
        public bool IsChanged { get; set; }

        /// <summary>
        /// За время работы окна сохранен хотя бы один сброс.
        /// </summary>
        public bool IsChangeAnyRecord { get; set; }

        /// <summary>
        /// Загружает разрешения текущего сброса с записанными по ним сбросами и пересчитывает его.
        /// </summary>
        public void LoadFact()
        {
            TheBusinessLayer.CpWaterPaymentLogic.CLLoadDocs(TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByCpWaterFact(Fact.Id, Fact.CObjectId, q => q).Cast<ICpFactDocumentData>().ToList());
            Fact.ListDocumentWaterFact = null;
            TheBusinessLayer.CalculateLogic.GetWaterFactAfterChange(Fact.CObjectId, Fact, true, false);
            IsChanged = false;
            RaisePropertyChanged("Fact");
            RaisePropertyChanged("CurrentFact");
        }

        /// <summary>
        /// Пересчитывает текущий сброс по его разрешениям (без сохранения); false - сброс не заполнен.
        /// </summary>
        public bool RefreshData()
        {
            if (!Fact.IsValid()) return false;
            TheBusinessLayer.CpWaterPaymentLogic.CLLoadDocs(Fact.ListDocumentWaterFact);
            TheBusinessLayer.CalculateLogic.GetWaterFactAfterChange(Fact.CObjectId, Fact, Fact.CalcMode == 1, true);
            IsChanged = true;
            RaisePropertyChanged("Fact");
            return true;
        }

        public void SaveFact()
        {
            TheBusinessLayer.CpWaterFactLogic.CreateOrUpdate(Fact);
            Fact.ListDocumentWaterFact.ForEach(d => TheBusinessLayer.CpWaterFactLogic.CreateOrUpdateDoc(Fact.Id, d.Id, d.PDdf, d.VSdf));
            TheBusinessLayer.CpWaterFactLogic.DeleteInvalidDocs(Fact.Id, Fact.ListDocumentWaterFact.Select(d => d.Id).ToList());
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
