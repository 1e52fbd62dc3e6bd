// The game's summary of a save slot as the save slot panel lists it.
public interface ISaveSlot
{
    bool disabled { get; }
    string night { get; }
    string location { get; }
    string date { get; }
    string difficulty { get; }
}
