namespace PelveRel.Properties
{
    /// <summary>
    /// Пользовательские настройки программы (user.config); значения по умолчанию - в атрибутах и в App.config.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UpdatePath
        {
            get { return (string)this["UpdatePath"]; }
            set { this["UpdatePath"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsAutoUpdate
        {
            get { return (bool)this["IsAutoUpdate"]; }
            set { this["IsAutoUpdate"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Version
        {
            get { return (string)this["Version"]; }
            set { this["Version"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CalcUseMGFon
        {
            get { return (bool)this["CalcUseMGFon"]; }
            set { this["CalcUseMGFon"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CalcUseLowCoeffOnForeignObjs
        {
            get { return (bool)this["CalcUseLowCoeffOnForeignObjs"]; }
            set { this["CalcUseLowCoeffOnForeignObjs"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SignAllCalcPages
        {
            get { return (bool)this["SignAllCalcPages"]; }
            set { this["SignAllCalcPages"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SeparateWastePollutions
        {
            get { return (bool)this["SeparateWastePollutions"]; }
            set { this["SeparateWastePollutions"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CalcCreateSeparateWthoutLimits
        {
            get { return (bool)this["CalcCreateSeparateWthoutLimits"]; }
            set { this["CalcCreateSeparateWthoutLimits"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CalcConstLimit
        {
            get { return (bool)this["CalcConstLimit"]; }
            set { this["CalcConstLimit"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseCommonOkatoMsk
        {
            get { return (bool)this["UseCommonOkatoMsk"]; }
            set { this["UseCommonOkatoMsk"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CommonOkatoMskId
        {
            get { return (string)this["CommonOkatoMskId"]; }
            set { this["CommonOkatoMskId"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CalcUseHighCfFbMining
        {
            get { return (bool)this["CalcUseHighCfFbMining"]; }
            set { this["CalcUseHighCfFbMining"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CalcUseHighCfFbProcessing
        {
            get { return (bool)this["CalcUseHighCfFbProcessing"]; }
            set { this["CalcUseHighCfFbProcessing"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CalcUseHighCfFbOther
        {
            get { return (bool)this["CalcUseHighCfFbOther"]; }
            set { this["CalcUseHighCfFbOther"] = value; }
        }

        /// <summary>
        /// Ширины деревьев реестра, расчетов и отчетов через '#'.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("250#300#280")]
        public string TreeWidth
        {
            get { return (string)this["TreeWidth"]; }
            set { this["TreeWidth"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string XLSExportPath
        {
            get { return (string)this["XLSExportPath"]; }
            set { this["XLSExportPath"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ProxyEnabled
        {
            get { return (bool)this["ProxyEnabled"]; }
            set { this["ProxyEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProxyServer
        {
            get { return (string)this["ProxyServer"]; }
            set { this["ProxyServer"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ProxyPort
        {
            get { return (int)this["ProxyPort"]; }
            set { this["ProxyPort"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProxyUser
        {
            get { return (string)this["ProxyUser"]; }
            set { this["ProxyUser"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProxyPass
        {
            get { return (string)this["ProxyPass"]; }
            set { this["ProxyPass"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CertificateSerial
        {
            get { return (string)this["CertificateSerial"]; }
            set { this["CertificateSerial"] = value; }
        }
    }
}
