/*
 * Defines the operations a POS device connector offers to the rest of the program. These cover
 * initialisation with an HspLogger, document creation, reading and writing departments and taxes,
 * bank lists, reports, pairing and device control. Most operations report only success or failure
 * as a bool, while CreateDocument returns a DocumentResponse.
 */
using Telbetra.Pos.BaseLibrary.Models;

namespace Telbetra.Pos.BaseLibrary
{
    public interface IPosConnector
    {

        /// <summary>
        /// appName and appVersiyon are null when the caller omits them.
        /// </summary>
        void Init(HspLogger logger, string appName = null, string appVersiyon = null);
  
        DocumentResponse CreateDocument(DocumentRequest model);

        BankList GetBankList();
  
        OkcDepartmantList GetDepartments();
  
        OkcTaxList GetTaxes();
  
        BankList GetYemekList();
  
        bool LastCopy();

        bool LastFisCopy(OkcZFisBilgi model);

        bool LoadParams();
 
        bool Ping();

        bool OpenDrawer();

        bool SendEndOfDay();

        bool SendEkuReport(OkcZFisBilgi model);

        bool SendEkuOzetReport(OkcZFisBilgi model);

        bool SendXReport(OkcZFisBilgi model);

        bool SendZReport(OkcZFisBilgi model);

        bool SetDepartments(OkcDepartmantList model);
      
        bool SetTaxes(OkcTaxList model);

        /// <summary>
        /// The address and port are passed as strings and default to null.
        /// </summary>
        void StartIngenicoServer(string ip = null, string port = null);

        bool StartPair_Ingenico();

        bool StartPair(string ip, int port, string serial);

        bool UploadLogo();

        bool VoidDocument();

        bool Close();

        bool Reboot();
    }
}
