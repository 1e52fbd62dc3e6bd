/// <summary>
/// Data-only SingletonMB component holding an audio tag and a chance increase value.
/// </summary>
public class AudoClipAccompanimentManager : SingletonMB<AudoClipAccompanimentManager>
{
    public string audioTag;
    public float increaseChance;
}
