/*
 * Caches the unit-of-measure directory from the business layer in a static list sorted by Name,
 * loaded the first time Data is read. Instances hold the chosen unit's Id and name next to that
 * shared list.
 */
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;
using System.Security.Cryptography;
using FenbeZa.BusinessLayer;
using System.Windows;

namespace PelveRel.Model.Shared
{
    public class UnitMeasureModel
    {
        /// <summary>
        /// The backing field is public. Setting it to null makes the next read of Data reload from
        /// the business layer.
        /// </summary>
        public static List<UnitMeasureRowModel> _data { get; set; }

        public static List<UnitMeasureRowModel> Data
        {
            get 
            {
                if (_data == null) 
                    _data = TheBusinessLayer.GeneralLogic.GetAllUnitMeasure(t => t.Select(a => new UnitMeasureRowModel
                    {
                        Id = a.Id,
                        Name = a.Name,
                        Code = a.Code,
                        OKEI = a.OKEI
                   }).OrderBy(t1=>t1.Name));
                return _data; 
            }
        }
        public string SelectedId { get; set; } //Идентификатор выбранной единицы измерения
        public string SelectedName { get; set; } //Наименование выбранной единицы измерения
    }

    public class UnitMeasureRowModel : RowModelBase
    {
        /// <summary>
        /// Not filled by the Data query, so rows from Data leave it null.
        /// </summary>
        public string Note { get; set; }
        public int OKEI { get; set; }
    }
}
