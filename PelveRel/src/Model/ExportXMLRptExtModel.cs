/*
 * Prepares the export of several report and application kinds, selected by the byte Type passed to
 * the base class. The constructor sets the title and, for types 20 and 23, a list of option codes.
 * For types 2 and 20 it takes the organization from an object looked up by expId; for other types
 * it loads every organization so the user can pick one. OrgId drives Inn. Str1, Str2, Str3, Sum
 * and Num mean different things for each type. export runs IsValid first. For types 20 to 23 it
 * then puts the form values at the front of AttachedFiles before calling ExportBase. Type 20
 * leaves out one agency from ListRPN by a fixed id.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using PelveRel.Model.Shared;
using FenbeZa.BusinessLayer.ApplicationFacade;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;
using DevExpress.Xpf.Core;

#endregion

namespace PelveRel.Model
{
    /// <summary>
    ///Модель экспорта отчетов и заявлений
    /// </summary>
    public class ExportXMLRptExtModel : ExportXMLBaseModel
    {
        /// <summary>
        ///Показывает список организаций
        /// </summary>
        public List<OrganizationRowModel> ListOrganization
        {
            get => _listOrganization;
            // Notifies only when a different list reference is assigned; changing the items of the
            // same list raises nothing.
            set
            {
                if (value != _listOrganization)
                {
                    _listOrganization = value;
                    RaisePropertyChanged("ListOrganization");
                }
            }
        }

        /// <summary>
        ///Показывает список видов росприроднадзоров
        /// </summary>
        public List<RPNAgencyRowModel> ListRPN => Type == 20
            ? RPNAgencyModel.DataValidByDate.Where(t => t.Id != "597C32989B024C538EF9ED7553ABE266").ToList()
            : RPNAgencyModel.DataValidByDate;

        /// <summary>
        ///Показывает список типов
        /// </summary>
        public List<EntypesRowModel> TypeList
        {
            get => _typeList;
            // The constructor sets this list only for types 20 and 23; for other types it stays
            // null.
            set
            {
                if (value != _typeList)
                {
                    _typeList = value;
                    RaisePropertyChanged("TypeList");
                }
            }
        }

        /// <summary>
        /// Its meaning depends on Type. For 21 it holds the act number and for 22 the payment
        /// document details, and both types require it. For 20 and 23 the constructor puts fixed
        /// caption text here.
        /// </summary>
        public string Str1
        {
            get => _str1;
            set
            {
                if (_str1 != value)
                {
                    _str1 = value;
                    RaisePropertyChanged("Str1");
                }
            }
        }

        /// <summary>
        /// Used only by type 22, which requires it as the eco-fee calculation details and places it
        /// second in AttachedFiles.
        /// </summary>
        public string Str2
        {
            get => _str2;
            set
            {
                if (_str2 != value)
                {
                    _str2 = value;
                    RaisePropertyChanged("Str2");
                }
            }
        }

        /// <summary>
        /// Used only by type 22, which requires it as the return reason and places it third in
        /// AttachedFiles.
        /// </summary>
        public string Str3
        {
            get => _str3;
            set
            {
                if (_str3 != value)
                {
                    _str3 = value;
                    RaisePropertyChanged("Str3");
                }
            }
        }

        /// <summary>
        ///Свойство суммы
        /// </summary>
        public decimal Sum
        {
            // Types 21 and 22 require a nonzero amount. export writes it with decimal.ToString(),
            // so the text follows the current culture's decimal separator.
            get => _sum;
            set
            {
                if (_sum != value)
                {
                    _sum = value;
                    RaisePropertyChanged("Sum");
                }
            }
        }

        /// <summary>
        ///Свойство типа
        /// </summary>
        public byte Num
        {
            // Holds the selected TypeList code for types 20 and 23 and the attachment count for
            // type 22. Zero means "not chosen", and IsValid rejects it for types 20, 22 and 23.
            get => _num;
            set
            {
                if (_num != value)
                {
                    _num = value;
                    RaisePropertyChanged("Num");
                }
            }
        }

        // Конструктор
        public ExportXMLRptExtModel(byte type, string expId) : base(type)
        {
            // Every type not listed falls through to the generic inventory title, so an unexpected
            // type still builds a usable form.
            switch (type)
            {
                case 2:
                    Title = "Экспорт ОРО";
                    break;
                case 5:
                    Title = "Отчет инвентаризации документов";
                    break;
                case 12:
                    Title = "Отчет инвентаризации источников выбросов";
                    break;
                case 19:
                    Title = "Отчет об объектах утилизации и местах сбора отходов от использования товаров";
                    break;
                case 20:
                    Title = "Заявка для постановки объекта на учет";
                    Str1 = "Тип заявки (Актуализация или Исключение если указан код объекта, иначе Регистрация)";
                    TypeList = new List<EntypesRowModel>();
                    // If the object's Code projects to null, the only choice offered is
                    // Registration (1). Otherwise the choices are Actualization (2) and Exclusion
                    // (3).
                    if (ApplicationFacade.TheBusinessLayer.CObjectLogic.GetCObject(expId, t => t.Code) == null)
                        TypeList.Add(new EntypesRowModel()
                        {
                            Code=1,
                            Name="Регистрация"
                        });
                    else
                    {
                        TypeList.Add(new EntypesRowModel()
                        {
                            Code=2,
                            Name="Актуализация"
                        });
                        TypeList.Add(new EntypesRowModel()
                        {
                            Code=3,
                            Name="Исключение"
                        });
                    }
                            
                    // The first option is preselected, so type 20 starts with a nonzero Num,
                    // either 1 or 2. Type 23 gets no preselection, so its Num stays 0 until the
                    // user picks an option.
                    Num = TypeList[0].Code;
                    break;
                case 21:
                    Title = "Заявление о зачете суммы излишне уплаченного (взысканного) экологического сбора";
                    break;
                case 22:
                    Title = "Заявление о возврате суммы излишне уплаченного (взысканного) экологического сбора";
                    break;
                case 23:
                    Title = "Заявление о проведении совместной сверки расчетов суммы экологического сбора";
                    Str1 = "Прошу направить акт";
                    TypeList = new List<EntypesRowModel>
                    {
                        new EntypesRowModel
                        {
                            Code = 1,
                            Name = "выдать лично на руки"
                        },
                        new EntypesRowModel
                        {
                            Code = 2,
                            Name = "отправить почтой"
                        },
                        new EntypesRowModel
                        {
                            Code = 3,
                            Name = "отправить по телекоммуникационным каналам связи"
                        }
                    };
                    break;
                default:
                    Title = "Отчет инвентаризации";
                    break;
            }
            // DocDate starts at today's date with no time part, so Year starts at the current
            // year.
            ExpId = expId;
            DocDate = DateTime.Now.Date;
            // For these two types expId is an object id, not an organization id. The organization
            // id is written to _OrgId directly, bypassing the OrgId setter. ListOrganization stays
            // null, and Inn comes from the object's organization.
            if (type == 2 || type == 20)
            {
                var tmp = ApplicationFacade.TheBusinessLayer.CObjectLogic.GetCObject(expId, o => new CObjectSharedRowModel
                {
                    Id = o.OrganizationId,
                    Name = o.Organization.Inn
                });
                _OrgId = tmp.Id;
                Inn = tmp.Name;
            }
            else
            {
                // For every other type expId is compared against organization ids. The full list
                // is loaded and then replaced by a copy sorted by short name.
                ListOrganization = ApplicationFacade.TheBusinessLayer.OrganizationLogic.GetOrganizations(
                    t => t.Select(a => new OrganizationRowModel
                    {
                        Id = a.Id,
                        Sname = a.Sname,
                        Fname = a.Fname,
                        Inn = a.Inn
                    }));

                ListOrganization = ListOrganization.OrderBy(t => t.Sname).ToList();

                // The preselection goes through the OrgId setter, so Inn is filled from the
                // matching row. If expId matches no organization, OrgId stays null and IsValid
                // reports the payer as missing.
                if (ListOrganization.Any(t => t.Id == expId))
                    OrgId = expId;
            }

            // Only the three application types 21, 22 and 23 are marked for encryption.
            if (type > 20 && type < 24)
                IsEncrypt = true;

            // The command is created last, after all fields it reads have been initialized.
            Export = new RelayCommand(export);
        }

        /// <summary>
        ///Показывает год документа
        /// </summary>
        public short Year
        {
            // Derived from DocDate, so there is no separate backing field.
            get => Convert.ToInt16(DocDate.Year);
            set
            {
                if (Year != value)
                {
                    // Setting a year resets the date to 1 January of that year, so any month and
                    // day are lost; for example, setting 2020 gives 2020-01-01.
                    DocDate = new DateTime(value, 1, 1);
                    RaisePropertyChanged("Year");
                }
            }
        }

        /// <summary>
        ///Показывает основную организацию для расчета
        /// </summary>
        private string _OrgId { get; set; }

        public string OrgId
        {
            get => _OrgId;
            set
            {
                // Find returns null when the id is not in ListOrganization, and Inn is then
                // cleared. The list is null for types 2 and 20.
                if (OrgId != value)
                {
                    _OrgId = value;
                    Inn = ListOrganization?.Find(t => t.Id == value)?.Inn;
                    RaisePropertyChanged("OrgId");
                }
            }
        }

        /// <summary>
        ///Метод экспорта отчета
        /// </summary>
        /// <param name="param"></param>
        public void export(object param)
        {
            // An invalid form is not exported; the base Error text is shown in a message box
            // instead.
            if (IsValid())
            {
                // Types 20 to 23 need a list to prepend into. An existing list is kept, and its
                // user files end up after the inserted values.
                if (Type > 19 && Type < 24 && AttachedFiles == null)
                    AttachedFiles = new List<string>();
                switch (Type)
                {
                    // The values are inserted at position 0 in a fixed order. For type 21 the
                    // front of the list becomes [Str1, Sum]; for type 22 it becomes [Str1, Str2,
                    // Str3, Num, Sum]; for types 20 and 23 it is just [Num].
                    case 21:
                        AttachedFiles.InsertRange(0, new List<string>
                        {
                            Str1, Sum.ToString()
                        });
                        break;
                    case 22:
                        AttachedFiles.InsertRange(0, new List<string>
                        {
                            Str1,
                            Str2,
                            Str3, Num.ToString(),
                            Sum.ToString()
                        });
                        break;
                    case 20:
                    case 23:
                        AttachedFiles.Insert(0, Num.ToString());
                        break;
                }
                ExportBase();
            }
            else
                DXMessageBox.Show(Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Runs every check instead of stopping at the first failure, so one call can add several
        /// messages to errorInfo. Each message is added only when IsNeedToWriteInfo accepts the
        /// given key list for propertyName. A null propertyName is turned into an empty string
        /// before being passed.
        /// </summary>
        public override bool IsValid(DevExpress.XtraEditors.DXErrorProvider.ErrorInfo errorInfo = null,
            string propertyName = null)
        {
            var isValid = true;
            if (propertyName == null)
                propertyName = string.Empty;

            // A missing OrgId gives a fixed "payer required" message without a lookup. Otherwise
            // GetError is called with flag 1 for types 21 to 23 and 0 for the rest. Any non-null
            // result counts as an error and is reported under the "ExpId" key.
            var tmp = OrgId != null
                ? ApplicationFacade.TheBusinessLayer.OrganizationLogic.GetError(OrgId,
                    (byte) ((Type > 20) && (Type < 24) ? 1 : 0))
                : "Плательщик - обязательное поле";

            if (tmp != null)
            {
                isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(errorInfo, new[] {string.Empty, "ExpId"}, propertyName))
                    ErrorInfoBuilder.AddInfo(
                        errorInfo, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo
                        {
                            ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
                            ErrorText = tmp
                        });
            }

            // The agency is required for every type, whatever its other fields.
            if (RPNId == null)
            {
                isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(errorInfo, new[] { string.Empty, "RpnId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(
                        errorInfo, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo
                        {
                            ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
                            ErrorText = "Орган Росприроднадзора - обязательное поле"
                        });
            }

            // Only type 20 needs the application type here; a preselected Num passes unless it was
            // reset to 0.
            if (Type == 20 && Num == 0)
            {
                isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(errorInfo, new[] {string.Empty, "Num"}, propertyName))
                    ErrorInfoBuilder.AddInfo(
                        errorInfo, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo
                        {
                            ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
                            ErrorText = "Тип заявки - обязательное поле"
                        });
            }

            // Type 21 needs both the act number and a nonzero offset amount; the two problems are
            // reported separately.
            if (Type == 21)
            {
                if (string.IsNullOrEmpty(Str1))
                {
                    isValid = false;
                    if (ErrorInfoBuilder.IsNeedToWriteInfo(errorInfo, new[] { string.Empty, "Str1" }, propertyName))
                        ErrorInfoBuilder.AddInfo(
                            errorInfo, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo
                            {
                                ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
                                ErrorText = "Номер акта - обязательное поле"
                            });
                }

                if (Sum == 0)
                {
                    isValid = false;
                    if (ErrorInfoBuilder.IsNeedToWriteInfo(errorInfo, new[] { string.Empty, "Sum" }, propertyName))
                        ErrorInfoBuilder.AddInfo(
                            errorInfo, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo
                            {
                                ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
                                ErrorText = "Сумма зачета, руб - обязательное поле"
                            });
                }
            }

            // Type 22 has five independent checks, one for each value that export will prepend.
            // Leaving everything empty therefore adds five messages.
            if (Type == 22)
            {
                if (string.IsNullOrEmpty(Str1))
                {
                    isValid = false;
                    if (ErrorInfoBuilder.IsNeedToWriteInfo(errorInfo, new[] { string.Empty, "Str1" }, propertyName))
                        ErrorInfoBuilder.AddInfo(
                            errorInfo, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo
                            {
                                ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
                                ErrorText = "Реквизиты платежных документов - обязательное поле"
                            });
                }
                
                if (string.IsNullOrEmpty(Str2))
                {
                    isValid = false;
                    if (ErrorInfoBuilder.IsNeedToWriteInfo(errorInfo, new[] { string.Empty, "Str2" }, propertyName))
                        ErrorInfoBuilder.AddInfo(
                            errorInfo, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo
                            {
                                ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
                                ErrorText = "Реквизиты расчета экосбора - обязательное поле"
                            });
                }

                if (string.IsNullOrEmpty(Str3))
                {
                    isValid = false;
                    if (ErrorInfoBuilder.IsNeedToWriteInfo(errorInfo, new[] { string.Empty, "Str3" }, propertyName))
                        ErrorInfoBuilder.AddInfo(
                            errorInfo, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo
                            {
                                ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
                                ErrorText = "Причина возврата - обязательное поле"
                            });
                }

                if (Sum == 0)
                {
                    isValid = false;
                    if (ErrorInfoBuilder.IsNeedToWriteInfo(errorInfo, new[] { string.Empty, "Sum" }, propertyName))
                        ErrorInfoBuilder.AddInfo(
                            errorInfo, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo
                            {
                                ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
                                ErrorText = "Сумма возврата, руб - обязательное поле"
                            });
                }

                if (Num == 0)
                {
                    isValid = false;
                    if (ErrorInfoBuilder.IsNeedToWriteInfo(errorInfo, new[] {string.Empty, "Num"}, propertyName))
                        ErrorInfoBuilder.AddInfo(
                            errorInfo, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo
                            {
                                ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
                                ErrorText = "Количество вложений - обязательное поле"
                            });
                }
            }

            // Type 23 has no preselected delivery option, so this check fails until the user
            // chooses one.
            if (Type == 23 && Num == 0)
            {
                isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(errorInfo, new[] {string.Empty, "Num"}, propertyName))
                    ErrorInfoBuilder.AddInfo(
                        errorInfo, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo
                        {
                            ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
                            ErrorText = "Прошу направить акт - обязательное поле"
                        });
            }

            // Returns true only when none of the checks above cleared the flag.
            return isValid;
        }

        #region Приватные поля

        /// <summary>
        /// The private backing fields behind the notifying properties are hidden from the
        /// debugger's variable views, so the properties are what a debugger shows.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<OrganizationRowModel> _listOrganization;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<EntypesRowModel> _typeList;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _str1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _str2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _str3;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _sum;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte _num;

        #endregion
    }
}
