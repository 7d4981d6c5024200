/*
 * Wraps a turn as a post-up entry with a Row, a converted date, the status description, and the
 * checklist type, risk and background-file flags.
 */
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class PostUpDto
    {
        public AkTurns PostUp { get; set; }

        public string Date => PostUp.Date.ConvertMiladiToShamsi();

        /// <summary>
        /// Null when there is no checklist or no type; the two flags below fall back to false in
        /// the same way.
        /// </summary>
        public string PostUpType => PostUp.PostupCheckList?.CheckListType?.GetDescription();

        public string Status => PostUp.TurnStatus.GetDescription();

        public bool HasRisk => PostUp.PostupCheckList?.HasRisk ?? false;

        public bool HasFile => PostUp.PostupCheckList?.HasBackgroundFile ?? false;

        public int Row { get; set; }
    }
}
