/*
 * While armed, checks every frame whether Oswald is moving and not hiding while Bonnie is not
 * chasing. If so, it adds noise, disarms itself and raises OnAlarm.
 */
using UnityEngine;
using UnityEngine.Events;

public class PIZ_Night4_Alarm : MonoBehaviour
{
	[SerializeField]
	private UnityEvent OnAlarm;
	private bool armed = false;

	public void SetArmed()
	{
		armed = true;
	}

	public void SetUnarmed()
	{
		armed = false;
	}

	protected void Update()
	{
		if (armed)
		{
			// When BonnieController is missing this comparison is false, so no alarm can fire.
			if (SingletonMB<BonnieController>.Instance?.IsChasingMode == false)
			{
				var gm = SingletonMB<GameManager>.Instance;
				if (gm?.Oswald.IsMoving == true && gm?.Oswald.IsNotHiding == true)
				{
					NoiseSystemCommands.AddNoise(100f);

					armed = false;

					OnAlarm?.Invoke();
				}
			}
		}
	}
}
