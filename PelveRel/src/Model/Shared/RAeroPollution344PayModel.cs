/*
 * Loads the air pollutant reference lists from the business layer on first read and keeps them in
 * static fields for the rest of the process. Data projects each record into an AeroPollutionFinder
 * row that carries both the 344 and the 913 codes and names for the search window. DataN maps
 * records into AeroPollution344Model, and Data344 and Data913 are filtered views of DataN, split
 * by IsAP2016. Each getter loads only while its field is null, so if a loader returns null, the
 * next read calls the business layer again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Shared
{
    /// <summary>
    /// Отдает справочники загрязняющих веществ атмосферного воздуха (344 и 913); двойник RAquaPollution344PayModel.
    /// </summary>
    public static class RAeroPollution344PayModel
    {
        /// <summary>
        /// Stays null until the first read of Data; after that the same enumerable is returned on
        /// every read.
        /// </summary>
        private static IEnumerable<AeroPollutionFinder> _Data;
        public static IEnumerable<AeroPollutionFinder> Data
        {
            get
            {
                // The projection copies the ids, codes and names for both the 344 and 913 sets,
                // plus MapBeginDate and Class; CodeStr and IsExists are not set here and keep
                // their defaults (null and false).
                if (_Data == null)
                    _Data = TheBusinessLayer.GeneralLogic
                            .GetAeroPollution344Pay<AeroPollutionFinder>(t => t.Select(a => new AeroPollutionFinder
                                                                                            {
                                                                                                Id = a.Id,
                                                                                                Id344 = a.Id344,
                                                                                                Id913 = a.Id913,
                                                                                                Code = a.Code,
                                                                                                Code344 = a.Code344,
                                                                                                Code913 = a.Code913,
                                                                                                Name = a.Name,
                                                                                                Name344 = a.Name344,
                                                                                                Name913 = a.Name913,
                                                                                                MapBeginDate = a.MapBeginDate,
                                                                                                Class = a.Class
                                                                                            }));
                return _Data;
            }
        }

        private static IEnumerable<AeroPollution344Model> _DataN;
        public static IEnumerable<AeroPollution344Model> DataN
        {
            get
            {
                // Pol344Id, PolCode344 and PolName344 come from the record's own Id, Code and
                // Name, and Pol913Id comes from Aero2016Id, so each row links one 344 entry to the
                // record that Aero2016Id names.
                if (_DataN == null)
                    _DataN = TheBusinessLayer.GeneralLogic.GetAeroPollution344(t => t.Select(a => new AeroPollution344Model
                                                                                                {
                                                                                                    Pol344Id = a.Id,
                                                                                                    PolCode344 = a.Code,
                                                                                                    PolName344 = a.Name,
                                                                                                    IsAP2016 = a.IsAP2016,
                                                                                                    Pol913Id = a.Aero2016Id
                                                                                                }));
                return _DataN;
            }
        }

        private static IEnumerable<AeroPollution344Model> _Data344;
        public static IEnumerable<AeroPollution344Model> Data344
        {
            get
            {
                // Where builds a deferred query over DataN, so DataN is loaded here if needed, but
                // the IsAP2016 filter itself runs again each time Data344 is enumerated.
                if (_Data344 == null)
                    _Data344 = DataN.Where(t => !t.IsAP2016);
                return _Data344;
            }
        }

        private static IEnumerable<AeroPollution344Model> _Data913;
        public static IEnumerable<AeroPollution344Model> Data913
        {
            get
            {
                // Complement of Data344: every DataN row falls into exactly one of the two lists,
                // depending on IsAP2016.
                if (_Data913 == null)
                    _Data913 = DataN.Where(t => t.IsAP2016);
                return _Data913;
            }
        }
    }

    /// <summary>
    /// Загрязняющее вещество атмосферного воздуха со связкой '344' - '913'.
    /// </summary>
    public class AeroPollution344Model
    {
        public string Pol344Id { get; set; }
        public string Pol913Id { get; set; }
        public int PolCode344 { get; set; }
        public string PolName344 { get; set; }
        /// <summary>
        /// Chooses which filtered list the row appears in: false puts it in Data344, true in
        /// Data913.
        /// </summary>
        public bool IsAP2016 { get; set; }
    }

    /// <summary>
    /// Строка справочника загрязняющих веществ атмосферного воздуха для окна поиска.
    /// </summary>
    public class AeroPollutionFinder : ModelBase, IPollutionFinder
    {
        /// <summary>
        /// Backing field for IsChecked, the only property here that raises PropertyChanged, and it
        /// does so only when the value actually changes.
        /// </summary>
        private bool isChecked;

        [Cancel, StopNotify]
        public string Id { get; set; }
        [Cancel, StopNotify]
        public string Id344 { get; set; }
        [Cancel, StopNotify]
        public string Id913 { get; set; }
        [Cancel, StopNotify]
        public int Code { get; set; }
        [Cancel, StopNotify]
        public string CodeStr { get; set; }
        [Cancel, StopNotify]
        public string Name { get; set; }
        [Cancel, StopNotify]
        public int? Code344 { get; set; }
        [Cancel, StopNotify]
        public string Name344 { get; set; }
        [Cancel, StopNotify]
        public int? Code913 { get; set; }
        [Cancel, StopNotify]
        public string Name913 { get; set; }
        [Cancel, StopNotify]
        public DateTime? MapBeginDate { get; set; }
        [Cancel, StopNotify]
        public byte? Class { get; set; }
        /// <summary>
        /// Выбрано/не выбрано
        /// </summary>
        public bool IsChecked { get => isChecked; set { if (isChecked != value) { isChecked = value; RaisePropertyChanged("IsChecked"); } } }
        [Cancel, StopNotify]
        public bool IsExists { get; set; }
    }
}
