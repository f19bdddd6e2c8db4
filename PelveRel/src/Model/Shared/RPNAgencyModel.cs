/*
 * Loads the agency directory once from the business layer into a static list, ordered by end date
 * descending and then by FName. It also exposes three filtered views derived from that list. Each
 * view is cached the first time it is read, so it reflects Data as it stood then, and nothing here
 * resets any of the caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;
using FenbeZa.BusinessLayer;
using System.Security.Cryptography;
using System.Windows;
using System.Data;

namespace PelveRel.Model.Shared
{
    public class RPNAgencyModel
    {
        /// <summary>
        /// Lazily filled cache: null means the directory has not been loaded yet.
        /// </summary>
        private static List<RPNAgencyRowModel> _Data { get; set; }
        public static List<RPNAgencyRowModel> Data
        {
            get
            {
                if (_Data == null)
                {
                    // A missing EndDate becomes 31 Dec 9999, so open-ended agencies sort ahead of
                    // dated ones under the descending order. Rows with equal dates are then
                    // ordered by FName.
                    _Data = TheBusinessLayer.GeneralLogic.GetAllRPNAgency(t => t.Select(a => new RPNAgencyRowModel
                    {
                        Id = a.Id,
                        FName = a.FName,
                        SName = a.SName,
                        Type = a.RpnType,
                        Code = a.Code,
                        EndDate = a.EndDate ?? new DateTime(9999, 12, 31)
                    }).OrderByDescending(t1 => t1.EndDate).ThenBy(t2 => t2.FName));
                }
                return _Data;


            }
        }

        private static List<RPNAgencyRowModel> _DataWithoutFS { get; set; }
        public static List<RPNAgencyRowModel> DataWithoutFS
        {
            get
            {
                // Drops one fixed Id and every row whose Type is 5.
                if (_DataWithoutFS == null)
                    _DataWithoutFS = Data.FindAll(t => t.Id != "0E14FA6D490A4495AB079F23AF99E908" && t.Type != 5); //Роспотреьнадзор
                return _DataWithoutFS;
            }
        }

        private static List<RPNAgencyRowModel> _DataMSP { get; set; }
        public static List<RPNAgencyRowModel> DataMSP
        {
            get
            {
                // Keeps rows whose Code lies outside 14..15: codes 13 and 16 stay, while 14 and 15
                // go. Rows with no Code are dropped as well.
                if (_DataMSP == null)
                    _DataMSP = Data.FindAll(t => t.Id != "0E14FA6D490A4495AB079F23AF99E908" && t.Code != null && (t.Code < 14 || t.Code > 15)); //Роспотреьнадзор
                return _DataMSP;
            }
        }

        private static List<RPNAgencyRowModel> _DataValidByDate { get; set; }
        public static List<RPNAgencyRowModel> DataValidByDate
        {
            get
            {
                // The date test runs once, against the clock at the first read. Rows carrying the
                // 9999 placeholder pass it, and rows without a Code are excluded.
                if (_DataValidByDate == null)
                    _DataValidByDate = Data.FindAll(t => t.Id != "0E14FA6D490A4495AB079F23AF99E908" && t.Code != null && DateTime.Now < t.EndDate); //Роспотреьнадзор
                return _DataValidByDate;
            }
        }

    }

    public class RPNAgencyRowModel 
    {
        public string Id { get; set; }
        public string FName { get; set; }
        public string SName { get; set; }
        public byte Type { get; set; }
        public int? Code { get; set; }
        public DateTime EndDate { get; set; }
    }

}
