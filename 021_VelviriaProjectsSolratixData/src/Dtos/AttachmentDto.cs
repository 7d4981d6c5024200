/*
 * Wraps a patient attachment with a Row number, a converted creation date and a file name cut from
 * DocUrl.
 */
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class AttachmentDto
    {
        public AkPatientAttachments Attachment { get; set; }

        public string Date => Attachment.CreatedAt.ConvertMiladiToShamsi();

        public int Row { get; set; }

        public string FileName => GetFileNameFromUrl(Attachment.DocUrl);

        /// <summary>
        /// Keeps the text between the last "/" and the last ".", minus its final 36 characters, so
        /// "x/ab" plus 36 characters plus ".pdf" gives "ab"; a shorter name makes Substring throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string GetFileNameFromUrl(string docUrl)
        {
            var urlSplited = docUrl.Substring(docUrl.LastIndexOf("/") + 1, docUrl.LastIndexOf(".") - docUrl.LastIndexOf("/") - 1);
            return urlSplited.Substring(0, urlSplited.Length - 36);
        }
    }
}
