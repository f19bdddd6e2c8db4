/*
 * Builds one list of rows for an organisation from two sources, PooLogic points and PonLogic
 * points, each included according to a constructor flag. Rows from the first source get a type
 * name from the OrgEmission type list and a rank number. Rows from the second carry only Id, Note
 * and Process and are appended after them.
 */
using PelveRel.Model.Shared;
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;

namespace PelveRel.Model.PooEdit
{
	/// <summary>
    /// Модель объединения ПСОВ и ПОЛ НВ
	/// </summary>
	public class PooJoinModel : ModelBase
	{
        /// <summary>
        /// Список значений типа объединённого ПСОВ и ПОЛ
        /// </summary>
        private List<EntypesRowModel> TypeNameList { get; set; }


		/// <summary>
        /// Список объединённого ПСОВ и ПОЛ
		/// </summary>
        public List<PooRowModel> PooList
	    {
	        get { return _pooList; }
            set
            {
                if (_pooList != value)
                {
                    _pooList = value;
                    RaisePropertyChanged("PooList");
                }
            }
	    }
	    private List<PooRowModel> _pooList;


	    /// <summary>
        /// Конструктор
	    /// </summary>
        public PooJoinModel(string orgId, bool getPoo, bool getPon)
        {
            PooList = new List<PooRowModel>();

            if (getPoo)
            {
                TypeNameList = EntypesModel.GetData(EKindObject.OrgEmission);

                // AddRange changes the existing list without calling the PooList setter, so no
                // change notification is raised for these rows.
                PooList.AddRange(
                    TheBusinessLayer.PooLogic.GetPoosByOrg(orgId, t => t.Select(a => new PooRowModel
                    {
                        Id = a.Id,
                        Note = a.Note,
                        Type = a.Type,
                        Num = a.MovNum,
                        StatNum = a.Num,
                        Process = a.Process
                    })));

                // This loop runs before the PonLogic rows are appended, so only rows that came
                // with a Type go through the type-name lookup.
                foreach (var prm in PooList)
                {
                    prm.TypeName = TypeNameList.Find(t1 => t1.Code == prm.Type).Name;
                    // Type 6 keeps its MovNum; any other type with a StatNum shows that number
                    // instead, e.g. StatNum 15 gives Num "15".
                    if (prm.Type != 6 && prm.StatNum != null)
                        prm.Num = prm.StatNum.ToString();
                }
            }

            if (getPon) 
                PooList.AddRange(
                    TheBusinessLayer.PonLogic.GetPonsByOrg(orgId, t => t.Select(a => new PooRowModel
                    {
                        Id = a.Id,
                        Note = a.Note,
                        Process = a.Process
                    })));
                
        }
	}
}
