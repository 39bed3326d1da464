/*
 * Stores one Name and a string Value under an EnumSettings Type, with no Delete field.
 */
namespace Model;

public class Setting
{
    public int SettingId { get; set; }
    public EnumSettings Type { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Value { get; set; } = string.Empty;
    public DateTime? Created { get; set; }
    public DateTime? Updated { get; set; }
}
