/*
 * Reads and writes water-discharge fact rows and their linked permit-document rows through Entity
 * Framework, and recalculates one fact with an external calculation engine. Each method opens its
 * own short-lived MainContext, so no tracked entity is shared between calls, and read-only methods
 * switch off change detection. CreateOrUpdate sends an empty Id to Create and any other Id to
 * Update, and rewraps database errors with a readable message. GetCalcData builds the rows that
 * RecalcFact works on. RecalcFact loads one fact into the engine, feeds it previous-quarter and
 * current document values, runs the calculation and copies the results back onto the fact and its
 * documents.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;
using BelteVo;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
	//класс, содержащий методы для работы с учетно-расчетной формой
	public class CpWaterFactLogic : ICpWaterFactLogic
	{
		//Шаблонный метод возвращения учетно-расчетной формы inner join цвс inner join цвс
		public T GetCpWaterFact<T>(string cpFactId, Func<CpWaterFactEntity, T> projectionMethod)
		{
			// Find returns null when no row has this key, so projectionMethod must accept a null
			// entity.
			using (var context = new MainContext())
			{ 
				context.Configuration.AutoDetectChangesEnabled = false;
				// The projection runs while the context is still open, so it can read navigation
				// properties of the found entity.
				return projectionMethod(context.CpWaterFacts.Find(cpFactId));
			}
		}

		//Шаблонный метод возвращения коллекции учетно-расчетной формы inner join цвс inner join цвс 
		public List<T> GetCpWaterFacts<T>(Func<IQueryable<CpWaterFactEntity>, IQueryable<T>> projectionMethod)
		{
			using (var context = new MainContext())
			{
				context.Configuration.AutoDetectChangesEnabled = false;
				// ToList materializes the query inside the using block; returning the IQueryable
				// would leave it bound to a disposed context.
				return projectionMethod(context.CpWaterFacts).ToList();
			}
		}

		//Шаблонный метод возвращения коллекции учетно-расчетной формы inner join цвс по плательщику
		public List<T> GetCpWaterFactsFilter<T>(string cpId, Func<IQueryable<CpWaterFactEntity>, IQueryable<T>> projectionMethod)
		{
			using (var context = new MainContext())
			{
				context.Configuration.AutoDetectChangesEnabled = false;
				// The rows of one payment are ordered by LineNum before the projection, so a
				// projection that sorts again replaces this order.
				return projectionMethod(context.CpWaterFacts.Where(t => t.CpWaterPaymentId == cpId).OrderBy(t => t.LineNum)).ToList();
			}
		}

		//Шаблонный метод возвращения коллекции учетно-расчетной формы по его паспорту для формы просмотра норм ПДВ
		public List<T> GetCpWaterFactsFilterOkatoId<T>(string okatoId, Func<IQueryable<CpWaterFactEntity>, IQueryable<T>> projectionMethod)
		{
			using (var context = new MainContext())
			{
				context.Configuration.AutoDetectChangesEnabled = false;
				// Filters through the payment's CpTotalOkatoId and sorts by the pollutant name
				// reached through OrgPollutant and AquaPollution.
				return projectionMethod(context.CpWaterFacts.Where(t => t.CpWaterPayment.CpTotalOkatoId == okatoId).OrderBy(f =>f.OrgPollutant.AquaPollution.Name)).ToList();
			}
		}

		// Создать или обновить факт выброса загрязнений
		public void CreateOrUpdate(FenbeZa.BusinessLayer.ApplicationFacade.ICpWaterFact data)
		{
			try
			{
				// A null or empty Id marks a row that is not stored yet.
				if (string.IsNullOrEmpty(data.Id))
				{
					// Создаём
					Create(data);
				}
				else
				{
					// Обновляем существующий
					Update(data);
				}
			}
			catch (DbEntityValidationException e)
			{
				// Rethrows with the message of the first validation error instead of the generic
				// one; the inner exception is kept but the error collection is not.
				throw new DbEntityValidationException(e.EntityValidationErrors.First() != null && e.EntityValidationErrors.First().ValidationErrors.First() != null ? e.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : e.Message, e.InnerException);
			}
			catch (DbUpdateException e)
			{
				// When the innermost database message names the UK_CP_WATER_FACT constraint, the
				// message becomes a Russian text about a duplicate outlet and pollutant; otherwise
				// the original message is kept.
				throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException !=null && e.InnerException.InnerException.Message.Contains("UK_CP_WATER_FACT") ? "Нарушение уникальности в сбросе загрязняющих веществ в водные объекты: Выпуск, Наименование загрязняющее вещество." : e.Message, e.InnerException);
			}
			catch (Exception e)
			{ 
				// Any other exception is rethrown as a plain Exception with the same message and
				// inner exception, so callers no longer see its specific type.
				throw new Exception(e.Message, e.InnerException);
			}
		}

		/// Создать новый факт выброса загрязняющих веществ
		public void Create(FenbeZa.BusinessLayer.ApplicationFacade.ICpWaterFact data)
		{
			using (var context = new MainContext())
			{
				// The key comes from Common.NewGuid before any field is filled.
				var cpWaterFactEntity = new CpWaterFactEntity
				{
					Id = Common.NewGuid()
				};

				//определить номер строки
				data.LineNum = GetNextLineNumberInCpWaterFact(data.CpWaterPaymentId);

				FillFields(data, ref cpWaterFactEntity);

				context.CpWaterFacts.Add(cpWaterFactEntity);
				context.SaveChanges();
				// The generated key is written back, so a later CreateOrUpdate with the same
				// object goes to Update.
				data.Id = cpWaterFactEntity.Id;
			}
		}

		/// Обновить факт выброса загрязняющих веществ
		public void Update(FenbeZa.BusinessLayer.ApplicationFacade.ICpWaterFact data)
		{
			using (var context = new MainContext())
			{
				// Find returns a tracked entity, and change detection stays on here, so
				// SaveChanges writes what FillFields sets.
				var cpWaterFactEntity = context.CpWaterFacts.Find(data.Id);

				// Every copied field is overwritten, including LineNum and CpWaterPaymentId, so
				// data must carry their stored values.
				FillFields(data, ref cpWaterFactEntity);

				context.SaveChanges();
			}
		}

		//Удалить факт выброса загрязняющего вещества
		public void Delete(string cpFactId)
		{
			using (var context = new MainContext())
			{
				// The row is looked up by key and removed; SaveChanges issues the delete.
				context.CpWaterFacts.Remove(context.CpWaterFacts.Find(cpFactId));
				context.SaveChanges();
			}
		}

		//Скопировать и вставить учетно-расчетную форма
		private void FillFields(ICpWaterFact data, ref CpWaterFactEntity cpWaterFactEntity)
		{
			// Copies scalar fields one to one, mapping OrgPolId to OrgPollutantId; fields such as
			// NPlataSL, SumSL and Dp that RecalcFact sets on data are not stored here.
			cpWaterFactEntity.CfFb = data.CfFb;
			cpWaterFactEntity.CfSp = data.CfSp;
			cpWaterFactEntity.CfSs = data.CfSs;
			cpWaterFactEntity.CfSr = data.CfSr;
			cpWaterFactEntity.LimG = data.LimG;
			cpWaterFactEntity.SLim = data.SLim;
			cpWaterFactEntity.SPDS = data.SPDS;
			cpWaterFactEntity.SBG = data.SBG;
			cpWaterFactEntity.PDS = data.PDS;
			cpWaterFactEntity.PDSG = data.PDSG;
			cpWaterFactEntity.SSvLim = data.SSvLim;
			cpWaterFactEntity.SVLimG = data.SVLimG;
			cpWaterFactEntity.SWater = data.SWater;
			cpWaterFactEntity.NPlataVSS = data.NPlataVSS;
			cpWaterFactEntity.NPlataPDS = data.NPlataPDS;
			cpWaterFactEntity.VSS = data.VSS;
			cpWaterFactEntity.Eu = data.Eu;
			cpWaterFactEntity.LineNum = data.LineNum;
			cpWaterFactEntity.CpWaterPaymentId = data.CpWaterPaymentId;
			cpWaterFactEntity.OrgPollutantId = data.OrgPolId;

			// Режим расчёта
			cpWaterFactEntity.CalcMode = data.CalcMode;
		}

		//Создать документ разрешения на выброс загрязняющего вещества в приложении
		public void CreateOrUpdateDoc(string cpFactId, string docId, decimal pdsg, decimal limg)
		{
			using (var context = new MainContext())
			{
				// Only the existence check uses this context; UpdateDoc and AddDoc each open their
				// own context to write.
				if (context.CpWaterFactDocs.Any(t => t.CpWaterFact.Id == cpFactId && t.Doc.Id == docId))
				{
					UpdateDoc(cpFactId, docId, pdsg, limg);
				}
				else
				{
					AddDoc(cpFactId, docId, pdsg, limg);
				}
			}
		}

		//Добавить документ разрешения на выброс загрязняющего вещества в приложении
		public void AddDoc(string cpFactId, string docId, decimal pdsg, decimal limg)
		{
			using (var context = new MainContext())
			{
				// The new link is added through the fact's document collection, with both Doc and
				// CpWaterFact set from this context.
				CpWaterFactEntity cpWaterFact = context.CpWaterFacts.Find(cpFactId);
				cpWaterFact.CpWaterFactDocs.Add(
					new CpWaterFactDocEntity
					{
						Doc=context.Docs.Find(docId),
						CpWaterFact=cpWaterFact, 
						LimG=limg, 
						PDSG=pdsg
					});
				context.SaveChanges();
				}
			}

		//Обновить документ разрешения на выброс загрязняющего вещества в приложении
		public void UpdateDoc(string cpFactId, string docId, decimal PDSG, decimal LimG)
		{
			using (var context = new MainContext())
			{
				// Finds the link by its two key values, fact Id first and document Id second.
				CpWaterFactDocEntity cpWaterFactDoc = context.CpWaterFactDocs.Find(cpFactId, docId);
				cpWaterFactDoc.LimG = LimG;
				cpWaterFactDoc.PDSG = PDSG;
				context.SaveChanges();
			}
		}

		//Проверить существует ли документ разрешения на выброс загрязняющего вещества в приложении
		public bool ExistsDoc(string cpFactId, string docId)
		{
			using (var context = new MainContext())
			{
				context.Configuration.AutoDetectChangesEnabled = false;
				return context.CpWaterFactDocs.Any(t => t.CpWaterFact.Id == cpFactId && t.Doc.Id == docId);
			}
		}

		//Удалить документ разрешения на выброс загрязняющего вещества в приложении
		public void DeleteDoc(string cpFactId, string docId)
		{
			using (var context = new MainContext())
			{
				// Uses the same two-part key as UpdateDoc.
				context.CpWaterFactDocs.Remove(context.CpWaterFactDocs.Find(cpFactId, docId));
				context.SaveChanges();
			}
		}

		//Удалить не действующие документы разрешения на выброс загрязняющего вещества в приложении
		public void DeleteInvalidDocs(string cpFactId, List<string> DocIdList)
		{
			using (var context = new MainContext())
			{
				// DocIdList holds the document ids to keep; every link of the fact whose document
				// is not in it is removed, and an empty list removes all of them.
				foreach (CpWaterFactDocEntity doc in context.CpWaterFactDocs.Where(t => t.CpWaterFact.Id == cpFactId && !DocIdList.Contains(t.Doc.Id)))
				{
					context.CpWaterFactDocs.Remove(doc);
				}
				context.SaveChanges();
			}
		}

		//Удалить все документы разрешения на выброс загрязняющего вещества в приложении
		public void DeleteDocs(string cpFactId)
		{
			using (var context = new MainContext())
			{
				// Clear acts on the fact's document collection, and SaveChanges then writes the
				// removal of each link.
				context.CpWaterFacts.Find(cpFactId).CpWaterFactDocs.Clear();
				context.SaveChanges();
			}
		}

		/// Подобрать номер строки для факта
		public short GetNextLineNumberInCpWaterFact(string cpId)
		{
			using (var context = new MainContext())
			{
				context.Configuration.AutoDetectChangesEnabled = false;
				var linNums = context.CpWaterFacts.Where(t => t.CpWaterPaymentId == cpId);

				return (short)(linNums.Any() ?linNums.Max(t => t.LineNum) + 1 : 1);
			}
		}

		/// Строки выпуска по веществу для расчета: сохраненные факты или новый факт, если их нет
		public List<ICpWaterFact> GetCalcData(string cpWaterPaymentId, string orgPolId)
		{
			using (var context = new MainContext())
			{
				context.Configuration.AutoDetectChangesEnabled = false;
				CpWaterPaymentEntity payment = context.CpWaterPayments.Find(cpWaterPaymentId);
				// ToList runs the query first, so the projection to ReportCpWaterFactData and Eu
				// ?? 0 happen in memory; only the listed fields are copied.
				List<ICpWaterFact> facts = context.CpWaterFacts.Where(t => t.CpWaterPaymentId == cpWaterPaymentId && t.OrgPollutantId == orgPolId).ToList()
					.Select(t => (ICpWaterFact)new ReportCpWaterFactData { Id = t.Id, LineNum = t.LineNum, SBG = t.SBG, PDSG = t.PDSG, LimG = t.LimG, Eu = t.Eu ?? 0, CalcMode = t.CalcMode }).ToList();
				if (!facts.Any())
				{
					// With no stored fact, a single blank row with a null Id is returned so the
					// caller still has one line to calculate.
					facts.Add(new ReportCpWaterFactData());
				}
				foreach (ICpWaterFact f in facts)
				{
					// The payment context is set on every row, the blank one included; the payment
					// must exist, since a null payment throws here.
					f.CpWaterPaymentId = cpWaterPaymentId;
					f.OrgPolId = orgPolId;
					f.CpTotalOkatoId = payment.CpTotalOkatoId;
					f.CalcPaymentId = payment.CpTotalOkato.CalcPaymentId;
					f.CObjectId = payment.CObjectId;
					f.RptPeriod = payment.CpTotalOkato.CalcPayment.RptPeriod;
				}
				return facts;
			}
		}

		//Пересчитать сезонный факт
		public void RecalcFact(ICpWaterFact f)
		{
			// The water object is looked up in the engine by the payment id.
			IMainCalc calc = Common.CLMain.GetMainCalc();
			IObjTypeWater objTypeWater = calc.GetObjTypeWaterById(f.CpWaterPaymentId);

			while(objTypeWater.GetPollutionCount() > 0) objTypeWater.DeletePollutionById(objTypeWater.GetPollutionByNum(0).WEF_ID);

			// The loop above empties the object's pollution list by deleting its first entry until
			// none is left, so only this new pollution is calculated.
			IWaterPollution mainCalcPollution = objTypeWater.AddNewWaterPollution();
			
			// Данные
			mainCalcPollution.WEF_ID = f.Id ?? Common.NewGuid();
			// WEF_ID is the fact Id, or a new guid for an unsaved row; it is the key for reading
			// back both the pollution result and each document result.
			mainCalcPollution.AQ_ID = f.OrgPolId;
			
			using (var context = new MainContext())
			{
				context.Configuration.AutoDetectChangesEnabled = false;
				CalcPaymentEntity calcPayment = context.CalcPayments.Find(f.CalcPaymentId);
				OrgPollutantEntity orgPollutant = context.OrgPollutants.Find(f.OrgPolId);

				// The pollutant must exist; a null from Find would throw here.
				mainCalcPollution.AQ_ID = orgPollutant.Id;
				// Если нет вещества в СИ, то это вещество не МВФ. В расчёт МВФ можно добавить только вещество из СИ.
				if (orgPollutant.AquaPollution != null)
				{
					mainCalcPollution.AQUA_ID = orgPollutant.AquaPollutionId;
					mainCalcPollution.CodeRfi = orgPollutant.AquaPollution.CodeRfi;
				}
				// Uses Aqua2016Id when the payment's RptYear is after 2015, otherwise
				// AquaPollution344Id.
				mainCalcPollution.AQUA344_ID = calcPayment.RptYear > 2015 ? orgPollutant.Aqua2016Id : orgPollutant.AquaPollution344Id;
				// A missing NDate is sent as DateTime.MinValue.
				mainCalcPollution.POL_NDATE = orgPollutant.NDate ?? DateTime.MinValue;
				mainCalcPollution.SBG = Convert.ToDouble(f.SBG);

				// PDSG, LimG and Eu are passed only when CalcMode is 1; otherwise those fields
				// keep the values AddNewWaterPollution gave them.
				if (f.CalcMode == 1) // Если режим расчёта - расчётный
				{
					// Параметры расчета МВФ
					mainCalcPollution.PDSG = Convert.ToDouble(f.PDSG);
					mainCalcPollution.WTF_LIMG = Convert.ToDouble(f.LimG);
					mainCalcPollution.EU = Convert.ToDouble(f.Eu);
				}
				mainCalcPollution.CALC_MODE = (int)f.CalcMode;

				// Additional document facts are cleared first so none from an earlier call remain.
				calc.ClearAdditionalCalcDocFacts();

				//Если квартал отчетный и это не первый квартал, то загружаем документы, заполняем дополнительные документы для обработки КР
				if (calcPayment.RptPeriod > 1 && calcPayment.RptPeriod < 5) // Если отчётный квартал
				{
					// Выбираем документы из предыдущих кварталов
					List<string> cpList = new List<string>();
					// Walks each earlier quarter of the year; for RptPeriod 3 that is quarters 1
					// and 2, and the block is entered only for RptPeriod 2 to 4.
					for (byte i = 1; i < calcPayment.RptPeriod; i++) // Циклично рассматриваем каждый квартал
					{
						List<string> HistoryRpnIdList = TheBusinessLayer.CalculateLogic.GetHistoryRpnIds(calcPayment.RPNId, calcPayment.RptYear, i); // Получаем список Id предыдущих корректировок для конкретного квартала
						// History rows are sorted by TypeDoc, then NumbCorRpt, so the last one is
						// the final correction; a quarter without history adds nothing.
						List<CalcPaymentEntity> cpHistoryList = context.CalcPayments.Where(cp => cp.RptYear == calcPayment.RptYear && cp.RptPeriod == i && cp.OrganizationId == calcPayment.OrganizationId && HistoryRpnIdList.Contains(cp.RPNId)).OrderBy(cp => cp.TypeDoc).ThenBy(cp => cp.NumbCorRpt).ToList(); // Получаем историю РНП для конкретного квартала
						if (cpHistoryList.Any())
						{
							cpList.Add(cpHistoryList.Last().Id); // Сохраняем Id конечной корректировки
						}
					}

					string okato = context.CpTotalOkatos.Find(f.CpTotalOkatoId).OkatoId;
					// The query stays deferred until the next line but one reads its Ids; it
					// matches the same pollutant, object and OkatoId in the chosen earlier
					// payments.
					var CpWaterFactEntityPrevQuarts = context.CpWaterFacts.Where(t => t.OrgPollutantId == f.OrgPolId && t.CpWaterPayment.CObjectId == f.CObjectId && t.CpWaterPayment.CpTotalOkato.OkatoId == okato && cpList.Any(t1 => t1 == t.CpWaterPayment.CpTotalOkato.CalcPaymentId)); // Получаем коллекцию сезонных фактов из предыдущих кварталов, относящихся к текущему веществу
					HashSet<string> DocIdList = new HashSet<string>(f.ListDocumentWaterFact.Select(t => t.Id));
					HashSet<string> PrevFactIdList = new HashSet<string>(CpWaterFactEntityPrevQuarts.Select(t => t.Id));
					// Only links of earlier-quarter facts whose document is still among the fact's
					// current documents are fed to the engine.
					foreach (CpWaterFactDocEntity factDoc in context.CpWaterFactDocs.Where(t => DocIdList.Contains(t.DocId) && PrevFactIdList.Contains(t.CpWaterFactId)))
					{
						IDocFact newCalcMainDoc= calc.AddNewAddCalcDocFactData();
						// Additional facts are keyed by the earlier fact's pollutant id, while
						// current facts below use WEF_ID.
						newCalcMainDoc.POL_ID = factDoc.CpWaterFact.OrgPollutantId;
						newCalcMainDoc.DOC_ID = factDoc.DocId;
						// The stored PDSG and LimG of the earlier link become RSG1 and RSG2.
						newCalcMainDoc.RSG1 = Convert.ToDouble(factDoc.PDSG); // Введённое ранее значение нормативно разрешённой концентрации
						newCalcMainDoc.RSG2 = Convert.ToDouble(factDoc.LimG); // Введённое ранее значение лимита выброса вещества
					}
				}

				// Current document facts are rebuilt from f.ListDocumentWaterFact, with PDdf as
				// RSG1 and VSdf as RSG2.
				calc.ClearCurrentCalcDocFacts();

				foreach (ICpFactDocumentData doc in f.ListDocumentWaterFact)
				{
					IDocFact newCalcMainDoc = calc.AddNewCurCalcDocFactData();
					newCalcMainDoc.POL_ID = mainCalcPollution.WEF_ID;
					newCalcMainDoc.DOC_ID = doc.Id;
					newCalcMainDoc.RSG1 = Convert.ToDouble(doc.PDdf);
					newCalcMainDoc.RSG2 = Convert.ToDouble(doc.VSdf);
				}
			}
			
			// Runs the engine for this pollution only, identified by WEF_ID.
			Common.CLMain.DoCalculation(0, 4, EntityType.EPollution, mainCalcPollution.WEF_ID);
			
			// Подменим объект на посчитанный
			IWaterPollution mainCalcPolAfter = calc.GetCalculatedData().GetWaterPollutionById(mainCalcPollution.WEF_ID);
			
			// Results are read from the calculated data by the same WEF_ID and copied onto f.
			f.PDS = (decimal) mainCalcPolAfter.PDS;
			f.VSS = (decimal) mainCalcPolAfter.VSS;
			f.PDSG = (decimal) mainCalcPolAfter.PDSG;
			f.LimG = Convert.ToDecimal(mainCalcPolAfter.WTF_LIMG);
			f.SVLimG = Convert.ToDecimal(mainCalcPolAfter.SVLIMG);
			// SVLimG is capped at this value; SSvLim and SWater below are capped at
			// 9999999999999.99.
			if (f.SVLimG > 99999999999999.999999999999m) f.SVLimG = 99999999999999.999999999999m;
			f.NPlataPDS = Convert.ToDecimal(mainCalcPolAfter.NPLATA_PDS);
			f.NPlataVSS = Convert.ToDecimal(mainCalcPolAfter.NPLATA_VSS);
			f.NPlataSL = Convert.ToDecimal(mainCalcPolAfter.NPLATA_SL);
			f.CfSp = Convert.ToDecimal(mainCalcPolAfter.CF_SP);
			f.CfSs = Convert.ToDecimal(mainCalcPolAfter.CF_SS);
			f.CfFb = Convert.ToDecimal(mainCalcPolAfter.CF_FB);
			f.CfSr = Convert.ToDecimal(mainCalcPolAfter.CF_SR);
			f.SPDS = Convert.ToDecimal(mainCalcPolAfter.SPDS);
			f.SLim = Convert.ToDecimal(mainCalcPolAfter.SLIM);
			f.SSvLim = Convert.ToDecimal(mainCalcPolAfter.SSVLIM);
			if (f.SSvLim > 9999999999999.99m) f.SSvLim = 9999999999999.99m;
			f.SWater = Convert.ToDecimal(mainCalcPolAfter.S_WATER);
			if (f.SWater > 9999999999999.99m) f.SWater = 9999999999999.99m;
			f.SumSL = Convert.ToDecimal(mainCalcPolAfter.SUMSL);
			f.Dp = mainCalcPolAfter.DP;
			f.Eu = Convert.ToDecimal(mainCalcPolAfter.EU);
			// The Calc and LIMpss copies hold the values exactly as calculated.
			f.EuCalc = f.Eu;

			f.LIMpssPDV = f.PDS;
			f.LIMpssVSV = f.VSS;
			f.PDSGCalc = f.PDSG;
			f.LimGCalc = f.LimG;
			f.SVLimGCalc = f.SVLimG;
			
			// Documents without a result for this pollution are collected and removed after the
			// loop, since removing from a List while enumerating it throws.
			List<string> factsDocWithError = new List<string>();
			foreach (ICpFactDocumentData doc in f.ListDocumentWaterFact)
			{
				IDocFact dfact = calc.GetCalculatedData().GetDocFactData(doc.Id, mainCalcPollution.WEF_ID);
				
				if (dfact == null)
				{
					factsDocWithError.Add(doc.Id);
					continue;
				}
				
				doc.Dpd = dfact.DPD;
				doc.Epd = Convert.ToDecimal(dfact.EPD);
				doc.PDV_Dpl = Convert.ToDecimal(dfact.PDV_Dpl);
				doc.PDV_Dpld = dfact.PDV_Dpld;
				doc.PDV_LIMp = Convert.ToDecimal(dfact.PDV_LIMp);
				doc.PDV_LIMpf = Convert.ToDecimal(dfact.PDV_LIMpf);
				doc.PDV_LIMfk = Convert.ToDecimal(dfact.PDV_LIMfk);
				doc.PDV_LIMps = Convert.ToDecimal(dfact.PDV_LIMps);
				// The engine's chosen RSG1 and RSG2 replace the entered PDdf and VSdf.
				doc.PDdf = Convert.ToDecimal(dfact.RSG1); // RSG заменил выбранным
				doc.VSV_Dpl = Convert.ToDecimal(dfact.VSV_Dpl);
				doc.VSV_Dpld = dfact.VSV_Dpld;
				doc.VSV_LIMp = Convert.ToDecimal(dfact.VSV_LIMp);
				doc.VSV_LIMpf = Convert.ToDecimal(dfact.VSV_LIMpf);
				doc.VSV_LIMfk = Convert.ToDecimal(dfact.VSV_LIMfk);
				doc.VSV_LIMps = Convert.ToDecimal(dfact.VSV_LIMps);
				doc.VSdf = Convert.ToDecimal(dfact.RSG2); // RSG заменил выбранным
				doc.SLdf = Convert.ToDecimal(dfact.SLIM);

				doc.IsByYearPDV = dfact.PDV_ISBYYEAR;
				doc.IsByYearVSV = dfact.VSV_ISBYYEAR;
			}

			foreach (string id in factsDocWithError)
			{
				// Find returns the first document with that Id, so each collected Id removes one
				// entry.
				f.ListDocumentWaterFact.Remove(f.ListDocumentWaterFact.Find(t => t.Id == id));
			}
		}
	}
}
