/*
 * Extends the shared document find request with a Subject string.
 */
using Velviria.Models.Dtos;

namespace Velviria.Projects.Argon.Data.Models
{
    public class ArgonDocFindRequest : DocFindRequest
    {
        public string Subject { get; set; }
    }
}
