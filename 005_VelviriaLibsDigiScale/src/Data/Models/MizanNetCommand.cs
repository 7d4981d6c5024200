/*
 * Holds one set of command strings for a scale, one nullable string per command kind, linked to
 * its scale through ScaleId and the Scale reference.
 */
namespace Velviria.Libs.DigiScale.Data.Models;

public class MizanNetCommand
{
    public int CommandId { get; set; }

    public int ScaleId { get; set; }

    public string? DeptCommand { get; set; } = null;

    public string? Mgcommand { get; set; } = null;

    public string? TaxCommand { get; set; } = null;

    public string? PluCommand { get; set; } = null;

    public string? KeyCommand { get; set; } = null;

    public string? PasswordCommand { get; set; } = null;

    public string? ShopnameCommand { get; set; } = null;

    public string? ReadBufferCommand { get; set; } = null;

    /// <summary>
    /// The null! only silences nullable warnings, so this stays null on a new object until a scale
    /// is assigned or loaded.
    /// </summary>
    public virtual MizanNetScale Scale { get; set; } = null!;
}
