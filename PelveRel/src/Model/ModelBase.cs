/*
 * Base for the editable models. It raises PropertyChanged and answers both IDataErrorInfo and
 * DevExpress IDXDataErrorInfo by calling the virtual IsValid with an ErrorInfo to fill. It also
 * gives grid rows IEditableObject support by taking a snapshot of the properties marked [Cancel]
 * and restoring it. Derived rows override only IsValid; every error path goes through it, passing
 * a null name for the whole row and a column name for one cell.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using DevExpress.XtraEditors.DXErrorProvider;

namespace PelveRel.Model
{
    /// <summary>
    /// База моделей: уведомление об изменении, проверка (IDataErrorInfo/IDXDataErrorInfo через IsValid) и редактирование строки (IEditableObject).
    /// </summary>
    public class ModelBase : INotifyPropertyChanged, IDataErrorInfo, IDXDataErrorInfo, IEditableObject
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void RaisePropertyChanged(string fieldName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(fieldName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static void Raise()
        {
        }

        bool isReadOnly;
        /// <summary>
        /// Только чтение.
        /// </summary>
        [Cancel]
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set { if (isReadOnly != value) { isReadOnly = value; RaisePropertyChanged("IsReadOnly"); } }
        }

        /// <summary>
        /// Проверка модели (propertyName = null - вся модель); сообщения пишутся в info, если он задан.
        /// </summary>
        public virtual bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            return true;
        }

        /// <summary>
        /// Текст всех ошибок модели.
        /// </summary>
        public string Error
        {
            get { return GetErrorText(null); }
        }

        public string this[string columnName]
        {
            get { return GetErrorText(columnName); }
        }

        /// <summary>
        /// A new ErrorInfo is created on each call, so text from earlier checks never carries over.
        /// The row-level Error passes null and gets all the messages.
        /// </summary>
        string GetErrorText(string propertyName)
        {
            ErrorInfo info = new ErrorInfo();
            IsValid(info, propertyName);
            return info.ErrorText;
        }

        public void GetPropertyError(string propertyName, ErrorInfo info)
        {
            IsValid(info, propertyName);
        }

        public void GetError(ErrorInfo info)
        {
            IsValid(info);
        }

        Dictionary<PropertyInfo, object> editValues;

        /// <summary>
        /// Запоминает значения свойств, помеченных [Cancel].
        /// </summary>
        public virtual void BeginEdit()
        {
            // The snapshot is rebuilt by reflection on every call, so a second BeginEdit replaces
            // the first.
            editValues = CancelProperties().ToDictionary(p => p, p => p.GetValue(this, null));
        }

        /// <summary>
        /// Восстанавливает значения, запомненные в BeginEdit.
        /// </summary>
        public virtual void CancelEdit()
        {
            if (editValues == null) return;
            // Values are written back through the public setters, so each restored property raises
            // PropertyChanged when its value differs. The snapshot is then dropped, which makes a
            // second CancelEdit do nothing.
            foreach (var v in editValues) v.Key.SetValue(this, v.Value, null);
            editValues = null;
        }

        public virtual void EndEdit()
        {
            editValues = null;
        }

        IEnumerable<PropertyInfo> CancelProperties()
        {
            // A property qualifies only if it is public and non-static, has a getter and a public
            // setter, takes no index parameters and carries [Cancel], including an inherited one.
            return GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.GetSetMethod() != null
                    && p.GetCustomAttributes(typeof(CancelAttribute), true).Any());
        }
    }
}
