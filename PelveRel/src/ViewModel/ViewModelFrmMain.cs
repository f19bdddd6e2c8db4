/*
 * Backs the main window. It holds the three tab pages, exposes the menu and toolbar commands as
 * RelayCommands, and guards every tab switch. Changing SelectedTabIndex first saves the page being
 * left, and stays on that page when the save returns an empty result. Otherwise it sets the
 * organization view's read-only flag and runs the new page's SelectObject. The creation commands
 * open modal dialogs owned by the main window and, on success, reload or extend the tree of the
 * calculation or report page. Most handlers use the page properties without null checks, so the
 * pages must be assigned before the commands run.
 */
using System;
using System.Windows;
using System.Windows.Input;
using PelveRel.View;
using DalsaZo;
using DevExpress.Xpf.Core;
using PelveRel.Model;
using PelveRel.Model.CalculateTree;
using PelveRel.ViewModel.CalcPaymentFunctions;
using PelveRel.Utils;
using PelveRel.Model.Shared;
using FenbeZa.BusinessLayer.ApplicationFacade;
using FenbeZa.BusinessLayer;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;
using System.Linq;
using DraroRo;
using PelveRel.Model.About;
using System.Windows.Controls;
using PelveRel.Properties;
using System.Diagnostics;

namespace PelveRel.ViewModel
{
  /// <summary>
  /// ViewModel главной формы
  /// </summary>
  public class ViewModelFrmMain : ViewModelBase
  {
    /// <summary>
    /// Wires each command to its handler. Only the five creation commands get an availability
    /// check; the other eleven are built without one.
    /// </summary>
    public ViewModelFrmMain() : base()
    {
      this.CreateCalcPayment = new RelayCommand(this.createCalcPayment, this.canCreateCalcPayment);
      this.CreateCorrectedCalcPayment = new RelayCommand(this.createCorrectedCalcPayment, this.canExecute);
      this.CreateCalcPaymentFromExist = new RelayCommand(this.createCalcPaymentFromExist, this.canExecute);
      this.CreateReport = new RelayCommand(this.createReport, this.canCreateReport);
      this.CreateReportFromExist = new RelayCommand(this.createReportFromExist, this.canExecuteRpt);
      this.ExportXML = new RelayCommand(this.exportXML);
      this.Options = new RelayCommand(this.options);
      this.InstallCertPers = new RelayCommand(this.installCertPers);
      this.InstallCertFc = new RelayCommand(this.installCertFc);
      this.Help = new RelayCommand(this.help);
      this.Faq = new RelayCommand(this.faq);
      this.Exit = new RelayCommand(this.exit);
      this.CheckUpdate = new RelayCommand(this.checkUpdate);
      this.GetCert = new RelayCommand(this.getCert);
      this.About = new RelayCommand(this.about);
      this.FormClose = new RelayCommand(this.formClose);
    }

    /// <summary>
    /// The register page, shown at tab index 0. Its selected object supplies the organization id by
    /// default and is the target of the single-object XML export kinds.
    /// </summary>
    private PageReestr _InnerReestrFrame;
    public PageReestr InnerReestrFrame
    {
      get { return _InnerReestrFrame; }
      set
      {
        if (_InnerReestrFrame != value)
        {
          _InnerReestrFrame = value;
          RaisePropertyChanged("InnerReestrFrame");
        }
      }
    }

    /// <summary>
    /// The calculation page, at tab index 1. It is saved when tab 1 is left, and the calculation
    /// commands reload and select nodes in its tree.
    /// </summary>
    private PageCalculate _InnerCalculateFrame;
    public PageCalculate InnerCalculateFrame
    {
      get { return _InnerCalculateFrame; }
      set
      {
        if (_InnerCalculateFrame != value)
        {
          _InnerCalculateFrame = value;
          RaisePropertyChanged("InnerCalculateFrame");
        }
      }
    }

    /// <summary>
    /// The report page, at tab index 2. createReportFromExist inserts new items into its tree, and
    /// canExecuteRpt checks its selection.
    /// </summary>
    private PageReport _InnerReportFrame;
    public PageReport InnerReportFrame
    {
      get { return _InnerReportFrame; }
      set
      {
        if (_InnerReportFrame != value)
        {
          _InnerReportFrame = value;
          RaisePropertyChanged("InnerReportFrame");
        }
      }
    }

    /// <summary>
    /// Backing value for the tab index. It starts at 0, the register tab, because an int defaults
    /// to zero.
    /// </summary>
    private int _SelectedTabIndex { get; set; }
    public int SelectedTabIndex
    {
      get
      {
        return _SelectedTabIndex;
      }
      set
      {
        // The switch runs only when the index actually changes. Setting the current value does
        // nothing and raises no notification.
        if ((SelectedTabIndex != value) && (_SelectedTabIndex != value))
        {
          // Non-empty starting value. If the page being left cannot save, or the old index is not
          // 0 to 2, the switch still proceeds. Only a save that returns null or empty blocks it.
          string sResult = "dummy";
          switch (_SelectedTabIndex)
          {
            case 0:
              // A page is saved only when its canSave allows it. After a non-empty result, its
              // InnerFrame is set to null before the tab changes.
              if (InnerReestrFrame.ViewModel.canSave(null))
                sResult = InnerReestrFrame.ViewModel.SaveInView();
              if (!string.IsNullOrEmpty(sResult))
                InnerReestrFrame.ViewModel.InnerFrame = null;
              break;
            case 1:
              if (InnerCalculateFrame.ViewModel.canSave(null))
                sResult = InnerCalculateFrame.ViewModel.SaveInView();
              if (!string.IsNullOrEmpty(sResult))
                InnerCalculateFrame.ViewModel.InnerFrame = null;
              break;
            case 2:
              if (InnerReportFrame.ViewModel.canSave(null))
                sResult = InnerReportFrame.ViewModel.SaveInView();
              if (!string.IsNullOrEmpty(sResult))
                InnerReportFrame.ViewModel.InnerFrame = null;
              break;
          }

          // An empty save result keeps the old tab. _SelectedTabIndex is left unchanged and no
          // PropertyChanged is raised for this attempt.
          if (string.IsNullOrEmpty(sResult))
            return;

          // The new index is stored before SelectObject runs, so code that reads SelectedTabIndex,
          // such as GetCurrentOrgId, already sees the new tab.
          _SelectedTabIndex = value;
          switch (_SelectedTabIndex)
          {
            case 0:
              // Organization details are editable only on the register tab. Entering the
              // calculation or report tab makes them read-only.
              AppHelper.viewOrganization.ViewModel.Model.IsReadOnly = false;
              InnerReestrFrame.ViewModel.SelectObject.Execute(null);
              break;
            case 1:
              AppHelper.viewOrganization.ViewModel.Model.IsReadOnly = true;
              InnerCalculateFrame.ViewModel.SelectObject.Execute(null);
              // Each time the calculation tab is entered, CLInit is called again on the business
              // layer after the page selects its object.
              ApplicationFacade.TheBusinessLayer.GeneralLogic.CLInit();
              break;
            case 2:
              AppHelper.viewOrganization.ViewModel.Model.IsReadOnly = true;
              InnerReportFrame.ViewModel.SelectObject.Execute(null);
              break;
          }

          // The notification is raised only after a completed switch, so bindings never see an
          // index whose page failed to save.
          RaisePropertyChanged("SelectedTabIndex");
        }
      }
    }

    #region Явные команды View
    private ICommand _CreateCalcPayment;
    public ICommand CreateCalcPayment
    {
      get
      {
        return this._CreateCalcPayment;
      }

      protected set
      {
        if (this._CreateCalcPayment != value)
        {
          this._CreateCalcPayment = value;
          this.RaisePropertyChanged("CreateCalcPayment");
        }
      }
    }
    /// <summary>
    /// Opens the creation dialog for the current organization. After OK with a new id, it moves to
    /// the calculation tab, reloads the tree, expands the organization node and selects the new
    /// calculation.
    /// </summary>
    private void createCalcPayment(object param)
    {
      PageCalcPaymentCreation frmCalcPaymentCreation = new PageCalcPaymentCreation();
      frmCalcPaymentCreation.ViewModel.Model = new CalcPaymentCreationModel();
      // The organization is read from the tab that is active when the command runs, before any tab
      // switch below.
      frmCalcPaymentCreation.ViewModel.Model.OrganizationId = this.GetCurrentOrgId();
      frmCalcPaymentCreation.Owner = System.Windows.Application.Current.MainWindow;
      // Makes sure CLMain exists before the dialog opens. Normally entering tab 1 does this
      // through CLInit.
      if (Common.CLMain == null)
        ApplicationFacade.TheBusinessLayer.GeneralLogic.CLInit();
      // ShowDialog returns a nullable bool, and its Value is read directly. A dialog that ends
      // without a result id leads to no tree change.
      if ((frmCalcPaymentCreation.ShowDialog().Value) && (!string.IsNullOrEmpty(frmCalcPaymentCreation.ViewModel.Id)))
      {
        // The switch goes through the guarded setter, so the page being left may save first. If
        // that save returns empty, the tab stays where it was, yet the calculation tree below is
        // still reloaded.
        if (SelectedTabIndex != 1)
          SelectedTabIndex = 1;
        InnerCalculateFrame.ViewModel.Model.GetDataForTree();
        // Single throws unless exactly one root node carries the organization id and exactly one
        // of its children carries the new id. The reloaded tree must therefore contain both.
        TreeViewItemCalcModel orgModel = InnerCalculateFrame.ViewModel.Model.CalculateTreeView.Single(node => node.Id == frmCalcPaymentCreation.ViewModel.Model.OrganizationId);
        orgModel.IsExpanded = true;
        InnerCalculateFrame.ViewModel.Model.SelectedObject = orgModel.Contents.Single(t => t.Id == frmCalcPaymentCreation.ViewModel.Id);
        InnerCalculateFrame.ViewModel.Model.SelectedObject.IsSelected = true;
      }
      GC.Collect();
    }

    /// <summary>
    /// Enabled when the calculation page exists and the register tree has at least one node with a
    /// current selection.
    /// </summary>
    public bool canCreateCalcPayment(object parameter)
    {
      return ((InnerCalculateFrame != null) && (InnerReestrFrame.ViewModel.Model.SelectedObject != null) &&
              (InnerReestrFrame.ViewModel.Model.ReestrTreeView.Count > 0));
    }

    private ICommand _CreateCorrectedCalcPayment;
    public ICommand CreateCorrectedCalcPayment
    {
      get
      {
        return this._CreateCorrectedCalcPayment;
      }

      protected set
      {
        if (this._CreateCorrectedCalcPayment != value)
        {
          this._CreateCorrectedCalcPayment = value;
          this.RaisePropertyChanged("CreateCorrectedCalcPayment");
        }
      }
    }
    /// <summary>
    /// Confirms with the user, then asks the business layer to build a corrected calculation from
    /// the one selected on the calculation page. On success it reports and, if still on that tab,
    /// reloads the tree.
    /// </summary>
    private void createCorrectedCalcPayment(object parameter)
    {
      CalcPaymentRowModel cpRowModel = new CalcPaymentShared().GetDataForFunctions(InnerCalculateFrame.ViewModel.Model.SelectedObject.Id);
      // The header describes the source calculation by organization, period, correction number and
      // type name. It is reused in both the question and the success message.
      string header = CommonHelper.Concat(" ", cpRowModel.OrgName, cpRowModel.RptPeriodName, cpRowModel.NumbCorRpt.ToString(),
                    cpRowModel.RpnName);
      if (DXMessageBox.Show("Создать корректирующий расчет по " + header + "?", "Вопрос",
          System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.OK)
      {
        try
        {
          string sResError = string.Empty;
          // If the call returns false, the method ends without a message and sResError is not
          // displayed. Only exceptions reach the error box below.
          if (ApplicationFacade.TheBusinessLayer.CalculateLogic.CreateCorrectedOrFromExistCalculatePayment(
            InnerCalculateFrame.ViewModel.Model.SelectedObject.Id, 1, null, null, out sResError))
          {
            DXMessageBox.Show("Корректирующий расчет создан:\n" + header + ".",
                "Информация", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
            // ActionType Insert and ParentType Organization are set before GetDataForTree, the
            // same pair createCalcPaymentFromExist uses after a copy.
            if (SelectedTabIndex == 1)
            {
              InnerCalculateFrame.ViewModel.Model.ActionType = Utils.Action.Insert;
              InnerCalculateFrame.ViewModel.Model.ParentType = TypeInCalculateTree.Organization;
              InnerCalculateFrame.ViewModel.Model.GetDataForTree();
            }
          }
        }
        catch (Exception e)
        {
          DXMessageBox.Show(e.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
      }
      GC.Collect();
    }

    private ICommand _CreateCalcPaymentFromExist;
    public ICommand CreateCalcPaymentFromExist
    {
      get
      {
        return this._CreateCalcPaymentFromExist;
      }

      protected set
      {
        if (this._CreateCalcPaymentFromExist != value)
        {
          this._CreateCalcPaymentFromExist = value;
          this.RaisePropertyChanged("CreateCalcPaymentFromExist");
        }
      }
    }
    /// <summary>
    /// Fills the copy dialog in calculation mode (Type 0) from the selected calculation's root,
    /// then reloads the calculation tree if a new id came back.
    /// </summary>
    public void createCalcPaymentFromExist(object param)
    {
      PageCalcPaymentCreationFromExist wndCalcPaymentFromExist = new PageCalcPaymentCreationFromExist();
      // Type is set after the view model exists, so its IsCP and DescrTitle notifications are
      // raised by hand for bindings to read them again.
      wndCalcPaymentFromExist.ViewModel.Model.Type = 0;
      wndCalcPaymentFromExist.ViewModel.RaisePropertyChanged("IsCP");
      wndCalcPaymentFromExist.ViewModel.RaisePropertyChanged("DescrTitle");
      // A correction is copied from its RootCalcPayment. A node whose RootCalcPayment is null is
      // used itself.
      CalcPaymentRowModel cp = new CalcPaymentShared()
                                           .GetDataForFunctions(InnerCalculateFrame.ViewModel.Model.SelectedObject.RootCalcPayment ?? InnerCalculateFrame.ViewModel.Model.SelectedObject.Id);
      wndCalcPaymentFromExist.ViewModel.Model.SrcId = cp.Id;
      // Note has three lines: organization, year with period, and type name. When TypeDoc is 2, "
      // корректирующий №" and the correction number are added to the second line.
      wndCalcPaymentFromExist.ViewModel.Model.Note = cp.OrgName + Environment.NewLine + cp.RptYear.ToString() + " г. " + cp.RptPeriodName;
      if (cp.TypeDoc == 2)
        wndCalcPaymentFromExist.ViewModel.Model.Note += " корректирующий №" + cp.NumbCorRpt.ToString();
      wndCalcPaymentFromExist.ViewModel.Model.Note += Environment.NewLine + cp.RpnName;
      wndCalcPaymentFromExist.ViewModel.Model.OrgName = cp.OrgName;
      wndCalcPaymentFromExist.ViewModel.Model.RpnName = cp.RpnName;
      wndCalcPaymentFromExist.ViewModel.Model.CalcNumbCorRpt = cp.NumbCorRpt.ToString();
      wndCalcPaymentFromExist.Owner = System.Windows.Application.Current.MainWindow;
      // Unlike createCalcPayment, this neither changes tab nor selects the new item; it only
      // reloads the tree.
      if ((wndCalcPaymentFromExist.ShowDialog().Value) && (!string.IsNullOrEmpty(wndCalcPaymentFromExist.ViewModel.Id)))
      {
        InnerCalculateFrame.ViewModel.Model.ActionType = Utils.Action.Insert;
        InnerCalculateFrame.ViewModel.Model.ParentType = TypeInCalculateTree.Organization;
        InnerCalculateFrame.ViewModel.Model.GetDataForTree();
      }
      GC.Collect();
    }

    /// <summary>
    /// The shared check for the correction and copy commands. It requires the calculation tab to be
    /// active and a selected node whose TypeInTree is not NonExist.
    /// </summary>
    public bool canExecute(object parameter)
    {
      var selObj = InnerCalculateFrame != null ? InnerCalculateFrame.ViewModel.Model.SelectedObject : null;
      // selObj is read through InnerCalculateFrame only when the frame is set, so CanExecute may be
      // queried before the frame is assigned.
      return (((SelectedTabIndex == 1) && (InnerCalculateFrame != null) && (selObj != null) &&
              (selObj.TypeInTree != TypeInCalculateTree.NonExist)));
    }

    private ICommand _CreateReport;
    public ICommand CreateReport
    {
      get
      {
        return this._CreateReport;
      }

      protected set
      {
        if (this._CreateReport != value)
        {
          this._CreateReport = value;
          this.RaisePropertyChanged("CreateReport");
        }
      }
    }
    public void createReport(object param)
    {
    }

    /// <summary>
    /// Needs the report page and a register tree with at least one node. No selection is required.
    /// </summary>
    public bool canCreateReport(object parameter)
    {
      return ((InnerReportFrame != null) && (InnerReestrFrame.ViewModel.Model.ReestrTreeView.Count > 0));
    }

    private ICommand _CreateReportFromExist;
    public ICommand CreateReportFromExist
    {
      get
      {
        return this._CreateReportFromExist;
      }

      protected set
      {
        if (this._CreateReportFromExist != value)
        {
          this._CreateReportFromExist = value;
          this.RaisePropertyChanged("CreateReportFromExist");
        }
      }
    }
    /// <summary>
    /// Opens the copy dialog seeded from the selected report. On OK it adds the new id to the
    /// report tree under the group that matches the report's Type. A Type other than 3, 4 or 25
    /// adds nothing.
    /// </summary>
    public void createReportFromExist(object param)
    {
      RptRowModelBase rpt2TPModel = new Rpt2TPShared().GetDataForFunctions(InnerReportFrame.ViewModel.Model.SelectedObject.Id);
      // The model is filled in completely before the view model and page are built, unlike
      // createCalcPaymentFromExist, which sets Type afterwards and raises notifications.
      PageCalcPaymentCreationFromExist wndCalcPaymentFromExist =
        new PageCalcPaymentCreationFromExist(new ViewModelCalcPaymentCreationFromExist(new CalcPaymentCreationFromExistModel
        {
          SrcId = rpt2TPModel.Id,
          Type = rpt2TPModel.Type,
          Note = rpt2TPModel.OrgName + Environment.NewLine + rpt2TPModel.DocYear.ToString() + " г." + Environment.NewLine + rpt2TPModel.RpnName,
          OrgName = rpt2TPModel.OrgName,
          RpnName = rpt2TPModel.RpnName
        }));
      wndCalcPaymentFromExist.Owner = System.Windows.Application.Current.MainWindow;
      // This success test does not check for an empty Id, unlike the calculation dialogs.
      if (wndCalcPaymentFromExist.ShowDialog().Value)
      {
        InnerReportFrame.ViewModel.Model.ActionType = Utils.Action.Insert;
        // NewTypeInTree is taken from the node selected before the dialog opened. Each case passes
        // AddTreeItem the group type, its caption and the child type. For example, Type 25 adds a
        // Rpt2TPRecult item under Rpt2TPRecultAll.
        InnerReportFrame.ViewModel.Model.NewTypeInTree = InnerReportFrame.ViewModel.Model.SelectedObject.TypeInTree;
        switch (rpt2TPModel.Type)
        {
          case 3: InnerReportFrame.ViewModel.AddTreeItem(wndCalcPaymentFromExist.ViewModel.Id, TypeInReportTree.Rpt2TPAll, "2-ТП (отходы)", TypeInReportTree.Rpt2TP); break;
          case 4: InnerReportFrame.ViewModel.AddTreeItem(wndCalcPaymentFromExist.ViewModel.Id, TypeInReportTree.RptMSPAll, "Отчетность МСП по отходам", TypeInReportTree.RptMSP); break;
          case 25: InnerReportFrame.ViewModel.AddTreeItem(wndCalcPaymentFromExist.ViewModel.Id, TypeInReportTree.Rpt2TPRecultAll, "2-ТП (рекультивация)", TypeInReportTree.Rpt2TPRecult); break;
        }
      }
    }

    /// <summary>
    /// Allowed only on the report tab, and only for a selected Rpt2TP, Rpt2TPRecult or RptMSP node,
    /// the three child kinds createReportFromExist can add back.
    /// </summary>
    public bool canExecuteRpt(object parameter)
    {
      var selObj = InnerReportFrame != null ? InnerReportFrame.ViewModel.Model.SelectedObject : null;
      return (((SelectedTabIndex == 2) && (InnerReportFrame != null) && (selObj != null) &&
              ((selObj.TypeInTree == TypeInReportTree.Rpt2TP) || (selObj.TypeInTree == TypeInReportTree.Rpt2TPRecult) || (selObj.TypeInTree == TypeInReportTree.RptMSP))));
    }

    private ICommand _ExportXML;
    public ICommand ExportXML
    {
      get
      {
        return this._ExportXML;
      }

      protected set
      {
        if (this._ExportXML != value)
        {
          this._ExportXML = value;
          this.RaisePropertyChanged("ExportXML");
        }
      }
    }
    /// <summary>
    /// The command parameter carries the export kind as text that must parse to a byte. Any failure
    /// is caught and shown in the error box: a null parameter, a value such as "300" that overflows
    /// a byte, or a missing selection.
    /// </summary>
    public void exportXML(object param)
    {
      try
      {
        var frmExportXML = new View.frmExportXML();
        byte type = Byte.Parse(param.ToString());
        // Kinds 2 and 20 export one object: the one selected in the register tree.
        frmExportXML.DataContext = new Model.ExportXMLRptExtModel(type, type == 2 || type == 20 ? this.InnerReestrFrame.ViewModel.Model.SelectedObject.Id : this.GetCurrentOrgId());
        frmExportXML.Owner = Application.Current.MainWindow;
        frmExportXML.ShowDialog();
      }
      catch (Exception e)
      {
        DXMessageBox.Show(e.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
      }
    }

    /// <summary>
    /// Returns the RootOrg of the selected node on the active tab. Index 0 and any unexpected index
    /// fall back to the register page. It throws if that page has no selection.
    /// </summary>
    private string GetCurrentOrgId()
    {
      switch (SelectedTabIndex)
      {
        case 1: return this.InnerCalculateFrame.ViewModel.Model.SelectedObject.RootOrg;
        case 2: return this.InnerReportFrame.ViewModel.Model.SelectedObject.RootOrg;
        default: return this.InnerReestrFrame.ViewModel.Model.SelectedObject.RootOrg;
      }
    }

    private ICommand _Options;
    public ICommand Options
    {
      get
      {
        return this._Options;
      }

      protected set
      {
        if (this._Options != value)
        {
          this._Options = value;
          this.RaisePropertyChanged("Options");
        }
      }
    }
    /// <summary>
    /// Each opening gets a fresh OptionsModel, so no dialog state carries over between uses.
    /// </summary>
    public void options(object param)
    {
      frmOptions frmOptions = new frmOptions();
      frmOptions.DataContext = new OptionsModel();
      frmOptions.Owner = Application.Current.MainWindow;
      frmOptions.ShowDialog();
    }

    private ICommand _InstallCertFc;
    public ICommand InstallCertFc
    {
      get
      {
        return this._InstallCertFc;
      }

      protected set
      {
        if (this._InstallCertFc != value)
        {
          this._InstallCertFc = value;
          this.RaisePropertyChanged("InstallCertFc");
        }
      }
    }
    /// <summary>
    /// Runs a helper executable from the application folder with a hidden window, waits for it, and
    /// turns its exit code into a message. Code 0 reports success, codes 1 to 3 name the
    /// certificate that failed, and any other code shows nothing.
    /// </summary>
    public void installCertFc(object param)
    {
      string errorInfo = "Не удалось установить сертификат ";
      // Points the user to a log file. Its path is DesktopPath and LogFileName joined without a
      // separator, so DesktopPath must end with one.
      string resultFileInfo = Environment.NewLine + "Подробное описание ошибки см. в файле:" + Environment.NewLine +
                              CommonHelper.DesktopPath + CryptoLogic.LogFileName;
      ProcessStartInfo pStartInfo = new ProcessStartInfo(CommonHelper.AppPath + "RennoRio.exe");
      pStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
      try
      {
        // When the launch is refused, Process.Start throws Win32Exception. The catch below ignores
        // one native code and rethrows every other to the command's caller.
        var certInstProcess = Process.Start(pStartInfo);

        // WaitForExit blocks the calling UI thread until the helper finishes.
        certInstProcess.WaitForExit();
        switch (certInstProcess.ExitCode)
        {
          case 1: MessageBox.Show(errorInfo + "Головной удостоверяющий центр" + resultFileInfo, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error); break;
          case 2: MessageBox.Show(errorInfo + "УЦ НОРДСЕРТ" + resultFileInfo, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error); break;
          case 3: MessageBox.Show(errorInfo + "ФС по надзору в сфере природопользования" + resultFileInfo, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error); break;
          case 0: MessageBox.Show("Сертификат Росприроднадзора успешно установлен", "", MessageBoxButton.OK, MessageBoxImage.Asterisk); break;
        }
      }
      catch (System.ComponentModel.Win32Exception Ex)
      {
        if (Ex.NativeErrorCode != 0x000004C7) //если окно запроса не было отменено оператором
          throw;
      }
    }

    private ICommand _InstallCertPers;
    public ICommand InstallCertPers
    {
      get
      {
        return this._InstallCertPers;
      }

      protected set
      {
        if (this._InstallCertPers != value)
        {
          this._InstallCertPers = value;
          this.RaisePropertyChanged("InstallCertPers");
        }
      }
    }
    /// <summary>
    /// Opens the certificate installation dialog modally with a new CryptoInstallModel each time.
    /// </summary>
    public void installCertPers(object param)
    {
      frmCryptoInstall frmInstallCert = new frmCryptoInstall();
      frmInstallCert.DataContext = new CryptoInstallModel();
      frmInstallCert.Owner = Application.Current.MainWindow;
      frmInstallCert.ShowDialog();
    }
    #endregion

    /// <summary>
    /// Recomputed on every read: true once the register page exists and its tree has at least one
    /// node. Nothing in this class raises PropertyChanged for it.
    /// </summary>
    public bool IsOtherTabVisible
    {
      get
      {
        return (InnerReestrFrame != null) && (InnerReestrFrame.ViewModel.Model.ReestrTreeView.Count > 0);
      }
    }

    #region Menu
    /// <summary>
    /// Команда выхода из программы
    /// </summary>
    private ICommand _Exit;
    public ICommand Exit
    {
      get
      {
        return this._Exit;
      }

      protected set
      {
        if (this._Exit != value)
        {
          this._Exit = value;
          this.RaisePropertyChanged("Exit");
        }
      }
    }
    /// <summary>
    /// Выход из программы
    /// </summary>
    /// <param name="param">Параметр выполняемой команды</param>
    private void exit(object param)
    {
      Application.Current.Shutdown();
    }

    /// <summary>
    /// Команда вызова справки
    /// </summary>
    private ICommand _Help;
    public ICommand Help
    {
      get
      {
        return this._Help;
      }

      protected set
      {
        if (this._Help != value)
        {
          this._Help = value;
          this.RaisePropertyChanged("Help");
        }
      }
    }
    /// <summary>
    /// Вызов справки
    /// </summary>
    /// <param name="param">Параметр выполняемой команды</param>
    private void help(object param)
    {
      try
      {
        // The help file is started by relative name, so it resolves against the current working
        // directory. If it cannot be opened, the message and inner exception are shown.
        System.Diagnostics.Process.Start("PelveRel.chm");
      }
      catch (Exception Ex)
      {
        DXMessageBox.Show(Ex.Message + System.Environment.NewLine + Ex.InnerException, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
      }
    }

    /// <summary>
    /// Команда вызова справки
    /// </summary>
    private ICommand _Faq;
    public ICommand Faq
    {
      get
      {
        return this._Faq;
      }

      protected set
      {
        if (this._Faq != value)
        {
          this._Faq = value;
          this.RaisePropertyChanged("Faq");
        }
      }
    }
    /// <summary>
    /// Вызов справки
    /// </summary>
    /// <param name="param">Параметр выполняемой команды</param>
    private void faq(object param)
    {
      CommonHelper.OpenUrl("https://help.fsrpn.ru/faq/index/");
    }

    private ICommand _CheckUpdate;
    /// <summary>
    /// Команда запуска автообновления модуля
    /// </summary>
    public ICommand CheckUpdate
    {
      get
      {
        return this._CheckUpdate;
      }

      protected set
      {
        if (this._CheckUpdate != value)
        {
          this._CheckUpdate = value;
          this.RaisePropertyChanged("CheckUpdate");
        }
      }
    }
    /// <summary>
    /// Проверка обновлений
    /// </summary>
    /// <param name="param">Параметр выполняемой команды</param>
    private void checkUpdate(object param)
    {
      try
      {
        // The up-to-date message appears only when AutoUpdate returns true. A false return shows
        // nothing, and exceptions are shown as warnings.
        if(ApplicationFacade.TheBusinessLayer.UpdateLogic.AutoUpdate(AppHelper.GetProxy()))
          DXMessageBox.Show("Установлена последняя версия.", "Обновление Модуля природопользователя",
            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
      }
      catch (Exception Ex)
      {
        DXMessageBox.Show(Ex.Message, "Ошибка обновления",
            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
      }
    }

    private ICommand _GetCert;
    /// <summary>
    /// Команда открытия документации по выпуску сертификатов
    /// </summary>
    public ICommand GetCert
    {
      get
      {
        return this._GetCert;
      }

      protected set
      {
        if (this._GetCert != value)
        {
          this._GetCert = value;
          this.RaisePropertyChanged("GetCert");
        }
      }
    }
    /// <summary>
    /// Открытие документации по выпуску сертификатов
    /// </summary>
    /// <param name="param">Параметр выполняемой команды</param>
    private void getCert(object param)
    {
      CommonHelper.OpenUrl("http://www.fcao.ru/udostoveryayushchij");
    }

    private ICommand _About;
    /// <summary>
    /// Команда вызова формы 'О программе'
    /// </summary>
    public ICommand About
    {
      get
      {
        return this._About;
      }

      protected set
      {
        if (this._About != value)
        {
          this._About = value;
          this.RaisePropertyChanged("About");
        }
      }
    }
    /// <summary>
    /// Вызов формы 'О программе'
    /// </summary>
    /// <param name="param">Параметр выполняемой команды</param>
    private void about(object param)
    {
      // Opens the about dialog modally over the main window with a new AboutModel.
      PageAbout frmAbout = new PageAbout();
      frmAbout.DataContext = new AboutModel();
      frmAbout.Owner = Application.Current.MainWindow;
      frmAbout.ShowDialog();
    }
    #endregion

    private ICommand _FormClose;
    public ICommand FormClose
    {
      get
      {
        return this._FormClose;
      }
      set
      {
        if (this._FormClose != value)
        {
          this._FormClose = value;
          this.RaisePropertyChanged("FormClose");
        }
      }
    }
    /// <summary>
    /// Stores the first column width of each page's named grid as one setting, joined with "#", for
    /// example "250#300#280". All three pages and grids must exist, or this throws.
    /// </summary>
    public void formClose(object param)
    {
      Grid grdReestr = InnerReestrFrame.FindName("grdReestr") as Grid;
      Grid grdCalculate = InnerCalculateFrame.FindName("grdCalculate") as Grid;
      Grid grdReport = InnerReportFrame.FindName("grdReport") as Grid;
      var res = grdReestr.ColumnDefinitions[0].Width.ToString()
        + "#" + grdCalculate.ColumnDefinitions[0].Width.ToString()
        + "#" + grdReport.ColumnDefinitions[0].Width.ToString();
      // Settings are written to disk only when the combined string differs from the stored one.
      if (Settings.Default.TreeWidth != res)
      {
        Settings.Default.TreeWidth = res;
        Settings.Default.Save();
      }
    }
  }
}
