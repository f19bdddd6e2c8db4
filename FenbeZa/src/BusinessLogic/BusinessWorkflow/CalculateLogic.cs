/*
 * Loads report documents for a cobject or an organization over a date range and attaches to each
 * one the distinct OrgPollutant ids taken from its EmissPollutants. It then works out each
 * document's report interval and keeps only the documents that meet the calculation period of a
 * CpTotalOkato's CalcPayment. Payment coefficients are looked up by code as the latest value dated
 * on or before a date, and the private helpers pick the air or water pay rate in force for an org
 * pollutant. Public methods open their own MainContext, while the private helpers use the caller's
 * context.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DalsaZo;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using BelteVo;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
	public partial class CalculateLogic
	{
		// уникальный индефикатор единицы измерения (Тона)
		public const string UnitMeasureId = "49A434C3FD904512B257DE4028BB22A9";

		// коэффициенты платы
		public const string CFSPAIR = "CF5_AIR";
		public const string CFSPWS = "CF5_WS";
		public const string CFSPAQ = "CF5_AQ";
		public const string CFPA = "CF_PA";
		public const string CFWF = "CF_WF";
		public const string CFUA = "CF_UA";
		public const string CFFB1 = "CF_FB1";
		public const string CFFB2 = "CF_FB2";
		public const string CFPI1 = "CF_PI1";
		public const string CFPI2 = "CF_PI2";

		public List<ICpFactDocumentData> GetDocuments20074ByCobject(string cobjId, DateTime beginRptDate, DateTime endRptDate)
		{
			using (var mainContext = new MainContext())
			{
				List<ICpFactDocumentData> retValue = new List<ICpFactDocumentData>(TheBusinessLayer.DocumentCtrlLogic.GetDocuments20074ByCobject<ReportDocumentData>(cobjId, beginRptDate, endRptDate, a => a.Select(ReportDocumentData.FromDoc)).ToList());
				retValue.ForEach(delegate(ICpFactDocumentData doc)
				{
					// Runs one query per document and matches only EmissPollutants whose DocObj
					// belongs to this document and to the same cobject. The ids are distinct
					// within the query but are appended to whatever OrgPollutionId already holds.
					doc.OrgPollutionId.AddRange(mainContext.EmissPollutants.Where(emissPol => emissPol.DocObj != null && emissPol.DocObj.Doc.Id == doc.Id && emissPol.DocObj.CObject.Id == cobjId).Select(emissPol => emissPol.OrgPollutant.Id).Distinct().ToList());
				});

				return retValue;
			}
		}

		public List<ICpFactDocumentData> GetDocuments20074ByOrganization(string orgId, DateTime beginRptDate, DateTime endRptDate)
		{
			using (var mainContext = new MainContext())
			{
				List<ICpFactDocumentData> retValue = new List<ICpFactDocumentData>(TheBusinessLayer.DocumentCtrlLogic.GetDocuments20074ByOrganization<ReportDocumentData>(orgId, beginRptDate, endRptDate, a => a.Select(ReportDocumentData.FromDoc)).ToList());
				retValue.ForEach(delegate(ICpFactDocumentData doc)
				{
					// Unlike the cobject variant, this matches on emissPol.Doc directly and does
					// not filter by cobject.
					doc.OrgPollutionId.AddRange(mainContext.EmissPollutants.Where(emissPol => emissPol.Doc != null && emissPol.Doc.Id == doc.Id).Select(emissPol => emissPol.OrgPollutant.Id).Distinct().ToList());
				});

				return retValue;
			}
		}

		/// <summary>
		/// The caller's list is replaced through ref by a new filtered list. First throws when no
		/// CpTotalOkato has this id.
		/// </summary>
		public void GetDocumentsInCalcPayment(string cpTotalOkatoId, ref List<ICpFactDocumentData> docs)
		{
			List<DateTime> datesList = new List<DateTime>();

			using (var mainContext = new MainContext())
			{
				var calcPayment = mainContext.CpTotalOkatos.First(t => t.Id == cpTotalOkatoId).CalcPayment;
				CalcPeriod calcPeriod = new CalcPeriod((int)calcPayment.RptYear, calcPayment.RptPeriod);

				foreach (var ctrlDoc in docs)
				{
					if (ctrlDoc.ExtBDate != null) datesList.Add((System.DateTime)ctrlDoc.ExtBDate);
					if (ctrlDoc.ExtEDate != null) datesList.Add((System.DateTime)ctrlDoc.ExtEDate);
					if (ctrlDoc.BeginDate != null) datesList.Add((System.DateTime)ctrlDoc.BeginDate);
					if (ctrlDoc.EndDate != null) datesList.Add((System.DateTime)ctrlDoc.EndDate);

					// A document with no dates keeps its existing report dates. Example: ExtBDate
					// 1 Feb, EndDate 30 Jun and StopDate 1 May give a begin of 1 Feb and an end of
					// 30 Apr.
					if (datesList.Count > 0)
					{
						ctrlDoc.ReportBeginDate = datesList.Min();
						ctrlDoc.ReportEndDate = (ctrlDoc.StopDate == null) ? datesList.Max() : ((System.DateTime)ctrlDoc.StopDate).AddDays(-1);

						// datesList is shared by every iteration, so without this clear one
						// document's dates would leak into the next.
						datesList.Clear();
					}
				}

				// Keeps a document when Common.Max of its begin and the period begin is not after
				// Common.Min of its end and the period end.
				docs = docs.Where(t => Common.Max(t.ReportBeginDate, calcPeriod.Begin) <= Common.Min(t.ReportEndDate, calcPeriod.End)).ToList();
			}
		}

		public decimal GetPayCoeffValueByCode(DateTime reportBeginDate, string code)
		{
			using (var mainContext = new MainContext())
			{
				// Picks the coefficient whose Code matches and orders its values newest first,
				// limited to those dated on or before reportBeginDate.
				List<PayCoeffValueEntity> payCoeffValues =
					mainContext.PayCoeffValues.Where(t => t.PayCoeffId == mainContext.PayCoeffs.FirstOrDefault(f => f.Code == code).Id &&
															t.Date <= reportBeginDate).OrderByDescending(t => t.Date).ToList();

				// Returns 1 when no value qualifies.
				return payCoeffValues.Count() > 0 ? payCoeffValues.FirstOrDefault().Value : 1M;
			}
		}

		public List<decimal> GetCfPaList(DateTime beginDate)
		{
			// The list holds 1 followed by the coefficient value in force at beginDate.
			return (new List<decimal> { 1M, GetPayCoeffValueByCode(beginDate, CFPA) });
		}

		public List<decimal> GetCfUaList(DateTime beginDate)
		{
			return (new List<decimal> { 1M, GetPayCoeffValueByCode(beginDate, CFUA) });
		}

		public List<decimal> GetCfFbList(DateTime beginDate)
		{
			// Calls through TheBusinessLayer.CalculateLogic rather than through this instance.
			return (new List<decimal> { TheBusinessLayer.CalculateLogic.GetPayCoeffValueByCode(beginDate, CFFB1), TheBusinessLayer.CalculateLogic.GetPayCoeffValueByCode(beginDate, CFFB2) });
		}

		private AeroPayEntity GetAeroPayForFact(MainContext mainContext, string orgPollutantId, DateTime beginDate)
		{
			OrgPollutantEntity orgPollutant = mainContext.OrgPollutants.SingleOrDefault(e => e.Id == orgPollutantId);
			// Returns null when the pollutant is missing or has no AeroPollution344.
			// SingleOrDefault throws if the id matches more than one row.
			if (orgPollutant == null || orgPollutant.AeroPollution344 == null) return null;

			// Of the rates whose range contains beginDate, where a null EndDate means open-ended,
			// takes the one with the latest Date.
			return mainContext.AeroPays.Where(t => t.AeroPollution344.Id == orgPollutant.AeroPollution344.Id && t.Date <= beginDate && (beginDate <= t.EndDate || t.EndDate == null)).OrderByDescending(t => t.Date).FirstOrDefault();
		}

		private AquaPayEntity GetAquaPayForFact(MainContext mainContext, string orgPollutantId, DateTime beginDate)
		{
			OrgPollutantEntity orgPollutant = mainContext.OrgPollutants.SingleOrDefault(e => e.Id == orgPollutantId);
			// Has the same null rules and selection as the air lookup, but for AquaPollution344.
			if (orgPollutant == null || orgPollutant.AquaPollution344 == null) return null;
			return mainContext.AquaPays.Where(t => t.AquaPollution344.Id == orgPollutant.AquaPollution344.Id && t.Date <= beginDate && (beginDate <= t.EndDate || t.EndDate == null)).OrderByDescending(t => t.Date).FirstOrDefault();
		}
	}




}
