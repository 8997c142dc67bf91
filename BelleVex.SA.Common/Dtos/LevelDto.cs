namespace BelleVex.SA.Common.Dtos;

/// <summary>
/// A level that tickets can be rated on.
/// </summary>
public class LevelDto : MainDto
{
    public string Name { get; set; }
    public string Description { get; set; }
    public string Language { get; set; }
    public string Category { get; set; }
    public string LevelCode { get; set; }
    public string LevelInfo { get; set; }
    public double? Sorting { get; set; }
}
