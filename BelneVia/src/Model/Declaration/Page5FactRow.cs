/*
 * Holds one numbered line of declaration page 5 and flattens it into a fixed-width object array
 * through GetRow. Callers fill the properties, then call GetRow to get the cells in column order.
 * CorSumm decides whether every amount and coefficient column is filled or only the leading
 * identifiers and the four trailing totals. Both shapes have 27 cells, so a consumer can index
 * them the same way either way.
 */
using System;
using System.Security;

namespace BelneVia.Model.Declaration
{
    public class Page5FactRow
    {
        public short LineNum { get; set; }

        public string ApName { get; set; }


        /// <summary>
        /// A plain backing field: the PDV accessors store and return it with no checks or
        /// conversion.
        /// </summary>
        private decimal? _PDV;
        public decimal? PDV
        {
            get
            {
                return _PDV;
            }
            set
            {
                _PDV = value;
            }
        }

        public decimal? VSV { get; set; }
        public decimal? SBG { get; set; }
        public decimal? PDSG { get; set; }
        public decimal? LimG { get; set; }
        public decimal? SVLimG { get; set; }
        public decimal? NPlata { get; set; }
        public decimal? CfNd { get; set; }
        public decimal? CfVr { get; set; }
        public decimal? CfSr { get; set; }
        /// <summary>
        /// Unlike the other coefficients, CfPa is not nullable, so its cell always holds a number;
        /// when it is never set, the cell holds 0.
        /// </summary>
        public decimal CfPa { get; set; }
        public decimal? CfSs { get; set; }

        public decimal? SumRsg1 { get; set; }
        public decimal? SumRsg2 { get; set; }
        public decimal? SumLimG { get; set; }

        /// <summary>
        /// SEmiss is also non-nullable, so the last cell of either row shape is never null.
        /// </summary>
        public decimal SEmiss { get; set; }

        /// <summary>
        /// GetRow emits no cell for OrgPolId in either branch.
        /// </summary>
        public string OrgPolId { get; set; }

        /// <summary>
        /// A value of exactly 1 selects the reduced row in GetRow; 0 or any other value gives the
        /// full row.
        /// </summary>
        public byte CorSumm { get; set; }

        /// <summary>
        /// Nullable amounts with no value become null cells when boxed, so an unset amount and a
        /// placeholder column look the same to a consumer.
        /// </summary>
        public Object[] GetRow()
        {
            if (CorSumm != 1)
            {
                // The null entries are columns this row never fills, and they fix the later
                // positions. SumRsg1 has to stay at index 23, so removing or adding a null shifts
                // every cell after it. CfSs comes before CfPa here, which is the reverse of their
                // property order.
                return new Object[] { LineNum, ApName, 
                                                    PDV, 
                                                             VSV
                                                    
                                                , SBG
                                                    
                                                             , PDSG
                                                             , null
                                                             , null
                                                             , null
                                                             , LimG 
                                                    
                                                             , null
                                                             , null
                                                             , null
                                                             , SVLimG 
                                                             , null
                                                             , null
                                                             , NPlata
                                                             , CfNd
                                                             , CfVr
                                                             , CfSr
                                                             , CfSs
                                                             , CfPa
                                                             , null
                                                             
                                                    
                                                    
                                                    
                                      , SumRsg1
                                      , SumRsg2
                                      , SumLimG, SEmiss
                                    };
            }
            else 
            {
                // Keeps LineNum, ApName and the four totals at the same indexes as the full row,
                // 0–1 and 23–26. The 21 nulls blank every column between them.
                return new Object[] { LineNum, ApName, null
                                                             , null , null
                                                             , null , null
                                                             , null , null
                                                             , null , null
                                                             , null , null
                                                             , null , null
                                                             , null , null
                                                             , null , null
                                                             , null , null
                                      , null , null
                                                    
                                      , SumRsg1
                                      , SumRsg2
                                      , SumLimG, SEmiss
                                    };
            }
        }
        
    }
}
