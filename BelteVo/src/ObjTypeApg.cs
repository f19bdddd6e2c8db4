/*
 * Groups the pollution rows of one object type under a TotalOkato parent and a MainCalc, holding
 * shared coefficients and sums beside a list of ApgPollution children and a list of document ids.
 * AddNewApgPollution creates rows linked back to this instance and its MainCalc, while
 * AddApgPollution takes rows built elsewhere. Rows are found by position or by AGF_ID and removed
 * by AGF_ID. The list getters hand out the live lists, so a caller's changes affect this instance
 * directly.
 */
using System;
using System.Collections.Generic;

namespace BelteVo
{
    class ObjTypeApg : IObjTypeApg
    {
        #region вспомагательные функции
        public string OBT_ID { get; set; }
        public int PollutionType { get; set; }
        public int DocCount { get; set; }
        public string OBJ_ID { get; set; }
        public string TOK_ID { get; set; }
        public string MC_ID { get; set; }
        public double CF_PA { get; set; }
        public double CF_UA { get; set; }
        public double CF_K { get; set; }
        public double CF_KI { get; set; }

        public double SUMRSG1 { get; set; }
        public double SUMRSG2 { get; set; }
        public double SUMLIMG { get; set; }
        public double SUMAPG { get; set; }

        //system fields
        private MainCalc MainCalc;
        private TotalOkato Parent;

        /// <summary>
        /// Every constructor creates both lists, so they start empty rather than null;
        /// AddApgPollution and GetPollutionCount still cope with a null pollution list.
        /// </summary>
        private List<ApgPollution> ApgPollutions;
        private List<String> Documents;


        public ITotalOkato GetParent()
        {
            return this.Parent;
        }

        public IMainCalc GetMainCalc()
        {
            return this.MainCalc;
        }	
        #endregion

        #region сохранение в базу, загрузка из базы, заливка из формы, заливка из структуры
        /// <summary>
        /// Leaves both links null, so rows later made through AddNewApgPollution get no MainCalc
        /// either.
        /// </summary>
        public ObjTypeApg()
        {
            this.MainCalc = null;
            this.Parent = null;
            this.PollutionType = 0;

            this.ApgPollutions = new List<ApgPollution>();
            this.Documents = new List<string>();
        }

        public ObjTypeApg(MainCalc CalcData, TotalOkato OkatoData)
        {
            this.PollutionType = 0;
            if (CalcData != null)
            {
                this.MC_ID = CalcData.MC_ID;
                this.MainCalc = CalcData;
            }
            if (OkatoData != null)
            {
                this.TOK_ID = OkatoData.TOK_ID;
                this.Parent = OkatoData;
            }

            this.ApgPollutions = new List<ApgPollution>();
            this.Documents = new List<string>();
        }

        /// <summary>
        /// ObjTypeData must not be null. A non-null CalcData or OkatoData supplies MC_ID or TOK_ID
        /// and becomes the stored link; otherwise the id comes from ObjTypeData.
        /// </summary>
        public ObjTypeApg(IObjTypeApg ObjTypeData, MainCalc CalcData, TotalOkato OkatoData)
        {

            this.OBT_ID = ObjTypeData.OBT_ID;
            this.CF_PA = ObjTypeData.CF_PA;
            this.CF_UA = ObjTypeData.CF_UA;
            this.CF_K = ObjTypeData.CF_K;
            this.CF_KI = ObjTypeData.CF_KI;
            this.PollutionType = ObjTypeData.PollutionType;
            this.OBJ_ID = ObjTypeData.OBJ_ID;
            this.SUMRSG1 = ObjTypeData.SUMRSG1;
            this.SUMRSG2 = ObjTypeData.SUMRSG2;
            this.SUMLIMG = ObjTypeData.SUMLIMG;

            if (CalcData != null) 
            {
                this.MC_ID = CalcData.MC_ID;
                this.MainCalc = CalcData;
            }
            else 
            {   
                this.MC_ID = ObjTypeData.MC_ID;
            }
            if (OkatoData != null)
            {
                this.TOK_ID = OkatoData.TOK_ID;
                this.Parent = OkatoData;
            }
            else 
            {
                this.TOK_ID = ObjTypeData.TOK_ID;
            }

            // Children and documents are not carried over from ObjTypeData; they have to be added
            // again after construction.
            this.ApgPollutions = new List<ApgPollution>();
            this.Documents = new List<string>();
        }

        public List<String> GetDocuments()
        {
            return this.Documents;
        }

        public IApgPollution AddNewApgPollution()
        {
            // The new row takes this instance as parent, so its OBT_ID matches this one, and its
            // MC_ID comes from the shared MainCalc when that is set.
            ApgPollution NewApgPollution = new ApgPollution(this.MainCalc, this);
            this.AddApgPollution(NewApgPollution);
            return NewApgPollution;
        }

        public int GetPollutionCount()
        {
            if (this.ApgPollutions == null) return 0;
            return this.ApgPollutions.Count;
        }
        public IApgPollution GetPollutionByNum(int NumInList)
        {
            // Indices at or beyond Count return null rather than throwing.
            if (NumInList >= this.ApgPollutions.Count) return null;
            return this.ApgPollutions[NumInList];
        }

        public IApgPollution GetPollutionById(string POL_ID)
        {
            // Linear scan on AGF_ID; the first match wins when ids repeat, and no match gives
            // null.
            foreach (ApgPollution Row in this.ApgPollutions)
            {
                if (Row.AGF_ID == POL_ID)
                {
                    return Row;
                }
            }
            return null;
        }

        public void AddApgPollution(ApgPollution NewApgPollutionData)
        {
            if (this.ApgPollutions == null)
            {
                this.ApgPollutions = new List<ApgPollution>();
            }
            // No duplicate check is made, so the same row can be added twice.
            this.ApgPollutions.Add(NewApgPollutionData);
        }

        public List<ApgPollution> GetApgPollutions()
        {
            return this.ApgPollutions;
        }

        ///  удаляет все загрязнения
        public void ClearPollutions()
        {
            if (this.ApgPollutions != null) this.ApgPollutions.Clear();
        }

        public bool DeletePollutionById(string POL_ID)
        {
            ApgPollution DelPolModel = null; 

            for (int i = 0; i < this.GetPollutionCount(); i++)
            {
                if (POL_ID == this.ApgPollutions[i].AGF_ID)
                {
                    DelPolModel = this.ApgPollutions[i];
                    break;
                }
            }
            // When no AGF_ID matches, DelPolModel stays null and Remove looks for a null entry, so
            // the list normally stays unchanged. Only the first match is removed, and true is
            // returned either way.
            this.ApgPollutions.Remove(DelPolModel);

            return true;
        }

        public bool ClearDocuments()
        {
            bool Result = true;

            this.Documents.Clear();

            return Result;
        }

        public bool AddDocument(string DOC_ID)
        {
            bool Result = true;

            // Duplicate ids are appended again, and the result is always true.
            this.Documents.Add(DOC_ID);

            return Result;
        }
        #endregion
    }
}
