using System;
using System.Linq;
using DevExpress.XtraEditors.DXErrorProvider;

namespace PelveRel.Model
{
    /// <summary>
    /// Сбор сообщений проверки моделей в ErrorInfo.
    /// </summary>
    public static class ErrorInfoBuilder
    {
        /// <summary>
        /// Писать ли сообщение: info задан и проверяемое свойство (пустая строка - вся модель) входит в fields.
        /// </summary>
        public static bool IsNeedToWriteInfo(ErrorInfo info, string[] fields, string propertyName)
        {
            return info != null && fields.Contains(propertyName ?? string.Empty);
        }

        /// <summary>
        /// Добавляет текст addInfo к info (через separator, по умолчанию - перевод строки); тип ошибки - наиболее серьезный из двух.
        /// </summary>
        public static void AddInfo(ErrorInfo info, ErrorInfo addInfo, string separator = null)
        {
            if (info == null || addInfo == null) return;
            info.ErrorText = string.IsNullOrEmpty(info.ErrorText) ? addInfo.ErrorText : info.ErrorText + (separator ?? Environment.NewLine) + addInfo.ErrorText;
            if (addInfo.ErrorType > info.ErrorType) info.ErrorType = addInfo.ErrorType;
        }
    }
}
