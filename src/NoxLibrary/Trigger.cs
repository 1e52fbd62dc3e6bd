// The Nox framework (NoxLibrary): Trigger, a flag that is set once and read once.
namespace NoxLibrary
{
    public class Trigger
    {
        bool m_IsSet;

        public Trigger(bool isSet) { m_IsSet = isSet; }

        public void Set() => m_IsSet = true;

        // Whether it was set since the last read; reading clears it.
        public bool Get()
        {
            bool wasSet = m_IsSet;
            m_IsSet = false;
            return wasSet;
        }
    }
}
