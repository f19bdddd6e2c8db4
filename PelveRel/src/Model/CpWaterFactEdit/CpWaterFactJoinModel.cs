/*
 * GetData fetches the discharge rows of all outlets of one OKATO total from CpWaterFactShared and
 * publishes them through ListCpWaterFact.
 */
namespace PelveRel.Model.CpWaterFactEdit
{
    using System.Collections.Generic;

    using PelveRel.Model.Shared.Calculate;

    /// <summary>
    /// Сбросы всех выпусков итога по ОКАТО.
    /// </summary>
    public class CpWaterFactJoinModel : ModelBase
    {
        List<CpWaterFactRowModel> listCpWaterFact;
        public List<CpWaterFactRowModel> ListCpWaterFact
        {
            get { return listCpWaterFact; }
            // Only a different list instance raises the notification, because the comparison is by
            // reference; reassigning the same list stays silent.
            set { if (listCpWaterFact != value) { listCpWaterFact = value; RaisePropertyChanged("ListCpWaterFact"); } }
        }

        public void GetData(string cpTotalOkatoId)
        {
            ListCpWaterFact = new CpWaterFactShared().GetDataInJoin(cpTotalOkatoId);
        }
    }
}
