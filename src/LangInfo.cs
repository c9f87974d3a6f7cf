namespace NivalisTrainer;

/// <summary>A language the mod offers: its code names its translation file, Sample is a letter of its script.</summary>
internal sealed record LangInfo(string Code, string NativeName, string EnglishName, char Sample);
