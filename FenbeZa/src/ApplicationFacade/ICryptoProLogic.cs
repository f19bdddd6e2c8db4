namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Steps for preparing a signed and encrypted report. Install methods return false on failure,
    /// while the sign and encrypt methods throw.
    /// </summary>
    public interface ICryptoProLogic
    {
        /// <summary>
        /// Получить путь к csptest.exe
        /// </summary>
        /// <returns>Путь к csptest.exe</returns>
        string GetCryptoProPath();
        
        /// <summary>
        /// Установить сертефикат ФС в хранилище.
        /// </summary>
        /// <param name="DrivePath">Путь к папке с сертефиатом.</param>
        /// <returns>true/false</returns>
        bool InstallCertFc(string DrivePath);

        /// <summary>
        /// Устанавливает сертефикат УЦ в хранилище.
        /// </summary>
        /// <param name="DrivePath">Путь к папке с сертефикатом</param>
        /// <returns>true/false</returns>
        bool InstallCertUc(string DrivePath);

        /// <summary>
        /// Устанавливает пользовательский ключ и сертификат
        /// </summary>
        /// <param name="DrivePath">Путь сертификата</param>
        /// <param name="CspTestPath">Путь к утилите CSPTest</param>
        /// <param name="ContainerName">путь к папке ключей</param>
        /// <returns>true/false</returns>
        bool InstallCertPersonal(string DrivePath, string CspTestPath, string ContainerName);
        
        
        /// <summary>
        /// Проверяет наличие закрытого ключа на флешке
        /// </summary>
        /// <param name="ContainerName">Путь папки с закрытым ключом на флешке</param>
        /// <returns>Путь к папке закрытого ключа. Иначе NULL</returns>
        string IsFlashDriveInstalled(string ContainerName);

        /// <summary>
        /// Узнаем тип криптопровайдера
        /// </summary>
        byte GetCryptoProviderType();


        /// <summary>
        /// Подписывает жмл документ
        /// </summary>
        /// <param name="CryptoProviderType">Тип криптопровайдера</param>
        /// <param name="UserCert">Сертификат</param>
        /// <param name="XmlFileName">Путь к временному хмл документу</param>
        void SignXML(byte CryptoProviderType, X509Certificate2 UserCert, string XmlFileName);
        /// <summary>
        /// Шифрует и подписывает хмл документ
        /// </summary>
        void EncryptXML(X509Certificate2 cert);
        /// <summary>
        /// Получить сертификат РПН.
        /// </summary>
        X509Certificate2 GetRPNCertificate();
        
        /// <summary>
        /// Сохранить файл в нужную директорию.
        /// </summary>
        void SaveEncryptedFileTo(string fName);

        /// <summary>
        /// Очистить мусор
        /// </summary>
        void Cleanup();

    }
}
