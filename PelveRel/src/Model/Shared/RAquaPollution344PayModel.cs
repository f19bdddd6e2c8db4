/*
 * Loads two lists of water pollutants from the business layer on first use and keeps them for the
 * life of the process, together with the row types they are projected into. Data projects each
 * source row into an AquaPollutionFinder holding the general, '344' and '913' ids, codes and
 * names. DataN projects rows from a separate query into AquaPollution344Model. Data344 and Data913
 * are built on DataN and split it by IsAQP2016, so reading either one loads DataN first.
 * AquaPollutionFinder raises change notifications only for its '913' fields and IsChecked.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Shared
{
    /// <summary>
    /// Отдает справочники загрязняющих веществ (344 и 913).
    /// </summary>
    public static class RAquaPollution344PayModel
    {
        /// <summary>
        /// Backing cache for Data: null means not loaded yet; once it is set, no code here resets
        /// it, so later changes to the source are not seen until the process restarts.
        /// </summary>
        private static IEnumerable<AquaPollutionFinder> _Data;
        public static IEnumerable<AquaPollutionFinder> Data 
        { 
            get
            {
                // The load runs on the first get that finds the cache null; if the business-layer
                // call returns null, every later get calls it again. CodeStr, Class, IsChecked and
                // IsExists are not set by the projection, so they keep their defaults (null, null,
                // false, false).
                if (_Data == null)
                    _Data = TheBusinessLayer.GeneralLogic
                            .GetAquaPollution344Pay<AquaPollutionFinder>(t => t.Select(a => new AquaPollutionFinder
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
                                                                                            })
                            );
                return _Data;
            }
        }
        /// <summary>
        /// Backing cache for DataN, which Data344 and Data913 both read from, so it is loaded
        /// before either of them.
        /// </summary>
        private static IEnumerable<AquaPollution344Model> _DataN;
        
        public static IEnumerable<AquaPollution344Model> DataN 
        { 
            get
            {
                // The source Id, Code and Name become the '344' fields, and Aqua2016Id becomes
                // Pol913Id, so each row carries its '344' identity plus the id of its linked '913'
                // row.
                if (_DataN == null)
                    _DataN = TheBusinessLayer.GeneralLogic.GetAquaPollution344(t => t.Select(a => new AquaPollution344Model
                                                                                                {
                                                                                                    Pol344Id = a.Id,
                                                                                                    PolCode344 = a.Code,
                                                                                                    PolName344 = a.Name,
                                                                                                    IsAQP2016 = a.IsAQP2016,
                                                                                                    Pol913Id = a.Aqua2016Id,
                                                                                                    
                                                                                                })
                                                                );
                return _DataN;
            }
        }
        /// <summary>
        /// Stores a LINQ Where query over DataN, not a copied list; the filter runs again each time
        /// the sequence is enumerated.
        /// </summary>
        private static IEnumerable<AquaPollution344Model> _Data344;

        public static IEnumerable<AquaPollution344Model> Data344
        {
            get
            {
                // Keeps only rows with IsAQP2016 false. Because the flag is a plain bool, each
                // DataN row ends up in exactly one of Data344 or Data913.
                if (_Data344 == null)
                    _Data344 = DataN.Where(t => !t.IsAQP2016);
                return _Data344;
            }
        }
        private static IEnumerable<AquaPollution344Model> _Data913;

        public static IEnumerable<AquaPollution344Model> Data913
        {
            get
            {
                // The complement of Data344: only rows with IsAQP2016 true, also evaluated lazily
                // on each enumeration.
                if (_Data913 == null)
                    _Data913 = DataN.Where(t => t.IsAQP2016);
                return _Data913;
            }
        }

    }
    #region Связка между справочниками (344 и 913)
    /// <summary>
    /// Модель данных одного загрязняющего вещества со связкой '344' - '913'.
    /// </summary>
    public class AquaPollution344Model
    {
        /// <summary>
        /// Id строки '344'.
        /// </summary>
        public string Pol344Id { get; set; }
        /// <summary>
        /// Id строки '913'.
        /// </summary>
        public string Pol913Id { get; set; }

        /// <summary>
        /// Код '344'.
        /// </summary>
        public int PolCode344 { get; set; }
        /// <summary>
        /// Наименование '344'.
        /// </summary>
        public string PolName344 { get; set; }
        /// <summary>
        /// Decides which list a row falls into: true puts it in Data913, false puts it in Data344.
        /// </summary>
        public bool IsAQP2016 { get; set; }

        
    }
    #endregion
    #region Справочник загрязняющих веществ (344)
    /// <summary>
    /// Модель данных одного Загрязняющего вещества.
    /// </summary>
    public class AquaPollutionFinder : ModelBase, IPollutionFinder
    {
        /// <summary>
        /// Backing fields for the '913' properties, whose setters raise a change notification only
        /// when the new value differs. For the nullable code, assigning null over null, or 5 over
        /// 5, raises nothing.
        /// </summary>
        private string id913;
        private int? code913;
        private string name913;

        /// <summary>
        /// Id строки.
        /// </summary>
        [Cancel, StopNotify]
        public string Id { get; set; }
        /// <summary>
        /// Id строки '344'.
        /// </summary>
        [Cancel, StopNotify]
        public string Id344 { get; set; }
        /// <summary>
        /// Id строки '913'.
        /// </summary>
        public string Id913 { get => id913; set { if (id913 != value) { id913 = value; RaisePropertyChanged("Id913"); } } }

        /// <summary>
        /// Код.
        /// </summary>
        [Cancel, StopNotify]
        public int Code { get; set; }
        /// <summary>
        /// Код в строковом виде.
        /// </summary>
        [Cancel, StopNotify]
        public string CodeStr { get; set; }
        /// <summary>
        /// Наименование.
        /// </summary>
        [Cancel, StopNotify]
        public string Name { get; set; }
        /// <summary>
        /// Код '344'.
        /// </summary>
        [Cancel, StopNotify]
        public int? Code344 { get; set; }
        /// <summary>
        /// Наименование '344'.
        /// </summary>

        [Cancel, StopNotify]
        public string Name344 { get; set; }
        /// <summary>
        /// Код '913'.
        /// </summary>
        public int? Code913 { get => code913; set { if (code913 != value) { code913 = value; RaisePropertyChanged("Code913"); } } }
        /// <summary>
        /// Наименование '913'.
        /// </summary>
        public string Name913 { get => name913; set { if (name913 != value) { name913 = value; RaisePropertyChanged("Name913"); } } }
        /// <summary>
        /// Дата применения Данных из справочника.
        /// </summary>
        [Cancel, StopNotify]
        public DateTime? MapBeginDate { get; set; }
        /// <summary>
        /// Вид загрязняющего вещества.
        /// </summary>
        [Cancel, StopNotify]
        public byte? Class { get; set; }

        /// <summary>
        /// Backing field for the selection flag; only a real change from false to true or back
        /// raises the IsChecked notification.
        /// </summary>
        private bool isChecked;
        /// <summary>
        /// Выбрано/не выбрано
        /// </summary>
        public bool IsChecked { get => isChecked; set { if (isChecked != value) { isChecked = value; RaisePropertyChanged("IsChecked"); } } }
        /// <summary>
        /// Существует/не существует
        /// </summary>
        [Cancel, StopNotify]
        public bool IsExists { get; set; }
    }
    #endregion
}
