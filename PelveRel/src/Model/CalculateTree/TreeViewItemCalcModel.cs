using System.Collections.Generic;
using PelveRel.Utils;

namespace PelveRel.Model.CalculateTree
{
    /// <summary>
    /// Элемент дерева расчетов: организация, расчет, итог по ОКАТО, группа или раздел расчета.
    /// </summary>
    public class TreeViewItemCalcModel : TreeViewItemBaseModel
    {
        [Cancel, StopNotify]
        public TypeInCalculateTree TypeInTree { get; set; }

        [Cancel, StopNotify]
        public List<TreeViewItemCalcModel> Contents { get; set; }

        /// <summary>
        /// Расчет, к которому относится элемент (null у организации и самого расчета).
        /// </summary>
        [Cancel, StopNotify]
        public string RootCalcPayment { get; set; }

        /// <summary>
        /// Итог по ОКАТО, к которому относится элемент (null выше разделов расчета).
        /// </summary>
        [Cancel, StopNotify]
        public string RootCpTotalOkato { get; set; }

        bool isCloseCalcPayment;
        /// <summary>
        /// Расчет закрыт.
        /// </summary>
        public bool IsCloseCalcPayment
        {
            get { return isCloseCalcPayment; }
            set { if (isCloseCalcPayment != value) { isCloseCalcPayment = value; RaisePropertyChanged("IsCloseCalcPayment"); } }
        }

        string image;
        /// <summary>
        /// Значок элемента (pack URI).
        /// </summary>
        public string Image
        {
            get { return image; }
            set { if (image != value) { image = value; RaisePropertyChanged("Image"); } }
        }
    }
}
