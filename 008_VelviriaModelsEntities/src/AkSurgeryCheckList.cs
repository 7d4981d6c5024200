/*
 * Holds one surgery's checklist as eight string fields, from FinancialWithdrawal to
 * SurgicalConsentForm. The class sets no format for any of them.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class AkSurgeryCheckList :EntityDef
    {

        /// <summary>
        /// SurgeryId is the link behind the single SurgeryCheckList navigation on AkSurgery.
        /// </summary>
        public int SurgeryId { get; set; }
        
        public AkSurgery Surgery { get; set; }

        public string FinancialWithdrawal { get; set; }

        public string SubmittingTestResult { get; set; }

        public string ConfirmingTestResult { get; set; }

        public string CTScan { get; set; }

        public string Sonography { get; set; }

        public string Radiology { get; set; }

        public string ConsultantForm { get; set; }

        public string SurgicalConsentForm { get; set; }
    }
}
