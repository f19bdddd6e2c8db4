/*
 * Loads the joined emission fact rows for one CpTotalOkatoId and exposes them as a notifying list
 * property. GetData hands the query to a CpVehiclesEmissFactShared instance, then publishes its
 * DataInJoin result through ListCpVehiclesEmissFact.
 */
using PelveRel.Model.Shared.Calculate;
using System.Collections.Generic;
using System.Windows;
#region using DraroRo;
using DraroRo;
#endregion
#region using DalsaZo;
using DalsaZo;
#endregion
#region using DalsaZo.Control;
#endregion

namespace PelveRel.Model.CpVehiclesEmissEdit
{

    /// <summary>
    /// Модель редактирования сведения о выбросах загрязняющих веществ передвижным источником и продукции.
    /// </summary>
    public class  CpVehiclesEmissFactJoinModel : ModelBase

    {

        #region FactData: PelveRel.Model.CpVehiclesEmissEdit.CpVehiclesEmissFactListData

        /// <summary>
        /// fact data
        /// </summary>
        PelveRel.Model.Shared.Calculate.CpVehiclesEmissFactShared factData;

        /// <summary>
        /// Replaced as a whole on each GetData. The reference check means that assigning the same
        /// List instance again raises no notification, so changes inside that list are not
        /// announced through this property.
        /// </summary>
        public System.Collections.Generic.List<PelveRel.Model.Shared.Calculate.CpVehiclesEmissFactRowModel> ListCpVehiclesEmissFact
        {
            get { return _listCpVehiclesEmissFact; }
            set
            {
                if (_listCpVehiclesEmissFact != value)
                {
                    _listCpVehiclesEmissFact = value;
                    RaisePropertyChanged("ListCpVehiclesEmissFact");
                }
            }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Collections.Generic.List<PelveRel.Model.Shared.Calculate.CpVehiclesEmissFactRowModel>  _listCpVehiclesEmissFact =default( System.Collections.Generic.List<PelveRel.Model.Shared.Calculate.CpVehiclesEmissFactRowModel>);

        /// <summary>
        /// Выборка 
        /// </summary>
        /// <param name="CpTotalOkatoId"></param>

        public void GetData(string CpTotalOkatoId)
        {
            // The shared loader is created on the first call and reused for later ones.
            if (factData == null)
                factData = new PelveRel.Model.Shared.Calculate.CpVehiclesEmissFactShared();
            factData.GetDataInJoin(CpTotalOkatoId);
            // The list is read from factData after GetDataInJoin returns, so it reflects the
            // CpTotalOkatoId of the latest call.
            this.ListCpVehiclesEmissFact = factData.DataInJoin;
        }

        #endregion
        
    }
}
