/*
 * GetData fetches the placement rows of one OKATO total from CpWasteFactShared and publishes them
 * through ListCpWasteFact.
 */
namespace PelveRel.Model.CpWasteFactEdit
{
    using System.Collections.Generic;

    using PelveRel.Model.Shared.Calculate;

    /// <summary>
    /// Размещение отходов всех разделов итога по ОКАТО.
    /// </summary>
    public class CpWasteFactJoinModel : ModelBase
    {
        List<CpWasteFactRowModel> listCpWasteFact;
        public List<CpWasteFactRowModel> ListCpWasteFact
        {
            get { return listCpWasteFact; }
            // The check compares list references, not contents, so only a different list instance
            // raises the notification; reassigning the same list stays silent.
            set { if (listCpWasteFact != value) { listCpWasteFact = value; RaisePropertyChanged("ListCpWasteFact"); } }
        }

        public void GetData(string cpTotalOkatoId)
        {
            ListCpWasteFact = new CpWasteFactShared().GetDataInJoin(cpTotalOkatoId);
        }
    }
}
