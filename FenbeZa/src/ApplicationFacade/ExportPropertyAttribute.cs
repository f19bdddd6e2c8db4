using System;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Marks a report data property that is exported, with its column caption.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExportPropertyAttribute : Attribute
    {
        public string Caption { get; set; }
    }
}
