// The game's own missing type: an animatronic's controller, which LocationManager keeps while active and asks to run.
public interface IAnimatronicController
{
    bool TryRun();
}
