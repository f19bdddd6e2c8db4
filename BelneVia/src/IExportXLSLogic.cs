/*
 * Declares export operations that each take an identifier and a target file name and return
 * nothing, so callers see results only through side effects or exceptions; one further member
 * turns an identifier and a type code into a string.
 */
using BelneVia.Model;
using SpreadsheetGear;
using DalsaZo;

namespace BelneVia
{
    public interface IExportXLSLogic
    {
        void Export(string cpId, string fileName);
        void ExportApg(string cpId, string fileName);
        void Export2TP(string RepId, string fileName);
        void Export2TPRecult(string rptId, string fileName);
        void ExportMSP(string RepId, string fileName);
        void ExportCObjWaste(string objId, string fileName);
        void ExportGoods(string rptId, string fileName);
        void ExportGoods2018(string rptId, string fileName);
        void ExportGoodsUtil(string rptId, string fileName);
        void ExportGoodsUtil2018(string rptId, string fileName);
        void ExportCalcUtil(string rptId, string fileName);
        void ExportCalcUtil2018(string rptId, string fileName);
        void ExportObjTerr(string objId, string fileName);
        /// <summary>
        /// A byte type limits the codes that can be passed to 0 through 255.
        /// </summary>
        string GetFileName(string id, byte type);
    }
}
