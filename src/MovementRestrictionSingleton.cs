/// <summary>
/// Singleton that exposes one tunable float, restricted_OCDRC, with a default of 0.1.
/// </summary>
public class MovementRestrictionSingleton : SingletonMB<MovementRestrictionSingleton>
{
	public float restricted_OCDRC = 0.1f;
}
