/*
 * Connects the static phone-dialing events to inspector UnityEvents while the component is
 * enabled, and forwards its own public calls to MechanicPhoneDialing. When a dialed number equals
 * NumberToMatch, it reports the number as valid to the dialing singleton and then raises
 * OnPhoneNumberDialed.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UIElements;

public class MechanicPhoneDialingListener : MonoBehaviour
{
    public string NumberToMatch;

    public UnityEvent OnPhoneOpened;
    public UnityEvent OnPhoneClosed;
    public UnityEvent OnPhoneNumberDialed;

    protected virtual void OnEnable()
    {
        MechanicPhoneDialing.PhoneOpened.AddListener(PhoneOpened);
        MechanicPhoneDialing.PhoneClosed.AddListener(PhoneClosed);
        MechanicPhoneDialing.PhoneNumberDialed.AddListener(ListenForNumber);
    }

    /// <summary>
    /// Removes the handlers that OnEnable added, so a disabled listener stops reacting to the
    /// shared static events.
    /// </summary>
    protected virtual void OnDisable()
    {
        MechanicPhoneDialing.PhoneOpened.RemoveListener(PhoneOpened);
        MechanicPhoneDialing.PhoneClosed.RemoveListener(PhoneClosed);
        MechanicPhoneDialing.PhoneNumberDialed.RemoveListener(ListenForNumber);
    }

    public void ClosePhone()
    {
        MechanicPhoneDialing.ClosePhone();
    }

    public void OpenPhone()
    {
        MechanicPhoneDialing.OpenPhone();
    }

    public void PhoneCallEnded()
    {
        MechanicPhoneDialing.CallEnd();
    }

    public void PhoneCallInvalid()
    {
        MechanicPhoneDialing.CallInvalid();
    }

    public void DoJumpscare(string Jumpscare)
    {
        MechanicPhoneDialing.DoJumpscare(Jumpscare);
    }

    private void PhoneOpened()
    {
        OnPhoneOpened?.Invoke();
    }

    private void PhoneClosed()
    {
        OnPhoneClosed?.Invoke();
    }

    private void ListenForNumber(string numbers)
    {
        if (CheckIfNumberMatched(ref numbers))
        {
            // The number is reported as valid before the local event fires, so the dialing side
            // learns of the match first.
            SingletonMB<MechanicPhoneDialing>.Instance?.NumberReceivedValid();
            OnPhoneNumberDialed?.Invoke();
        }
    }

    /// <summary>
    /// Compares the strings character by character and case-sensitively after checking that the
    /// lengths match, so "5551234" never matches "555123". The string is only read, even though it
    /// is passed by ref.
    /// </summary>
    private bool CheckIfNumberMatched(ref string numbers)
    {
        if(NumberToMatch.Length == numbers.Length)
        {
            for(int i = 0; i < numbers.Length; i++)
            {
                if(NumberToMatch[i] != numbers[i])
                {
                    return false;
                }
            }
            return true;
        }

        return false;
    }
}
