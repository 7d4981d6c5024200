using Velviria.Models.Dtos;
using Velviria.Models.Entities;

namespace Velviria.Modules.Accountant.Data.Models;

/// <summary>
/// A row of the document list: the document (as a DocDto, so merging and hiding rows work on it)
/// and its lines. For a document made by merging, the lines are those merged into it.
/// </summary>
public class DocListDto : DocDto
{
    public int Id => Doc.Id;
    public int UId => Doc.UId;
    public bool IsCreateFromMerge => Doc.IsCreateFromMerge;
    public string Desc => Doc.Desc;
    public string UserName => Doc.User?.Name;
    public new List<AccDocArticles> Articles { get; set; } = new();

    public DocListDto(AccDocs doc, List<AccDocArticles> lines)
    {
        Doc = doc;
        Articles = lines;
        base.Articles = lines.Select(a => new DocArticleDto { Article = a }).ToList();
    }
}
