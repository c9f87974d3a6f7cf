namespace NivalisTrainer;

/// <summary>One person's relationship values, a slot per track of TrainerMod.Tracks; null where the save holds none.</summary>
internal sealed class RelationshipEntry
{
    internal RelationshipEntry(string person) => Name = person;

    internal string Name;
    internal readonly int?[] Values = new int?[TrainerMod.Tracks.Length];
    internal bool Met;
}
