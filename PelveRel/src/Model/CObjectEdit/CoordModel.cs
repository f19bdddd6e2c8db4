/*
 * Holds one vertex of a line-shaped section: its identifier, point type, X and Y coordinates and
 * position in the sequence. Each setter stores a value and raises a change notification only when
 * it differs from the current one, so bound editors get no redundant events. IsValid checks that
 * the type and both coordinates are non-zero and reports each failure through the shared
 * error-info helpers.
 */
using System.Diagnostics;
using PelveRel.Model.Shared;
using DevExpress.XtraEditors.DXErrorProvider;
using System;

namespace PelveRel.Model.CObjectEdit
{
    /// <summary>
    /// Модель вершины участка объекта (типа LineString)
    /// </summary>
    public class CoordModel : ModelBase
    {
        /// <summary>
        /// Id
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _Id;
        public string Id
        {
            get { return _Id; }
            set
            {
                // Comparing first avoids raising PropertyChanged when the same value is assigned
                // again.
                if (_Id != value)
                {
                    _Id = value;
                    RaisePropertyChanged("Id");
                }
            }
        }

        /// <summary>
        /// Тип вершины
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte _Type;
        public byte Type
        {
            get { return _Type; }
            set
            {
                if (_Type != value)
                {
                    _Type = value;
                    RaisePropertyChanged("Type");
                }
            }
        }

        /// <summary>
        /// X вершины
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _X;
        public decimal X
        {
            get { return _X; }
            set
            {
                // Decimal equality ignores scale. For example, setting 1.00m over a stored 1.0m is
                // treated as no change, so no event is raised and the stored value keeps its old
                // scale.
                if (_X != value)
                {
                    _X = value;
                    RaisePropertyChanged("X");
                }
            }
        }

        /// <summary>
        /// Y вершины
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _Y;
        public decimal Y
        {
            get { return _Y; }
            set
            {
                if (_Y != value)
                {
                    _Y = value;
                    RaisePropertyChanged("Y");
                }
            }
        }

        /// <summary>
        /// Порядок вершины
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte _Order;
        /// <summary>
        /// A byte limits a vertex's position to 0–255.
        /// </summary>
        public byte Order
        {
            get { return _Order; }
            set
            {
                if (_Order != value)
                {
                    _Order = value;
                    RaisePropertyChanged("Order");
                }
            }
        }

        /// <summary>
        /// All three checks always run, so one call can report several errors. The return value
        /// covers every field, even when propertyName limits which messages are written.
        /// </summary>
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool isValid = true;
            // A null name becomes string.Empty, so the checks below receive the same value as a
            // call that names no property.
            if (propertyName == null)
                propertyName = string.Empty;

            // A Type of 0 is the default for a new vertex, so it counts as not chosen.
            if (Type == 0)
            {
                isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "Type" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = "Тип точки - обязательное поле." });
            }
            // A coordinate of exactly zero counts as missing. For example, X = 0, Y = 55.7 and
            // Type = 1 returns false with one error, which the message calls longitude.
            if (X == decimal.Zero)
            {
                isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "X" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = "Долгота - обязательное поле." });
            }
            if (Y == decimal.Zero)
            {
                isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "Y" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = "Широта - обязательное поле." });
            }

            // Order and Id are not checked, so a vertex with an empty Id can still pass.
            return isValid;
        }
    }
}
