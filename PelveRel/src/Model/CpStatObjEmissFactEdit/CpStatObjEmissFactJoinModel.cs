namespace PelveRel.Model.CpStatObjEmissFactEdit
{
    using System.Collections.Generic;

    using PelveRel.Model.Shared.Calculate;

    /// <summary>
    /// Выбросы всех разделов итога по ОКАТО: стационарными объектами или при сжигании ПНГ.
    /// </summary>
    public class CpStatObjEmissFactJoinModel : ModelBase
    {
        List<CpStatObjEmissFactRowModel> listCpStatObjEmissFact;
        public List<CpStatObjEmissFactRowModel> ListCpStatObjEmissFact
        {
            get { return listCpStatObjEmissFact; }
            set { if (listCpStatObjEmissFact != value) { listCpStatObjEmissFact = value; RaisePropertyChanged("ListCpStatObjEmissFact"); } }
        }

        /// <summary>
        /// apgEmiss: 0 - стационарные объекты, иначе - сжигание ПНГ.
        /// </summary>
        public void GetData(string cpTotalOkatoId, byte apgEmiss)
        {
            ListCpStatObjEmissFact = new CpStatObjEmissFactShared().GetDataInJoin(cpTotalOkatoId, apgEmiss);
        }
    }
}
