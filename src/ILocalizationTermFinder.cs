/// <summary>
/// Implemented by objects that register their UI strings as localization terms.
/// </summary>
public interface ILocalizationTermFinder
{
    void AddLocalizationTerms();
}
