// The game's own missing type: a one-shot flag; Set raises it, Get reads it and lowers it again.
public class Trigger
{
    private bool value;

    public Trigger(bool value)
    {
        this.value = value;
    }

    public void Set()
    {
        value = true;
    }

    public bool Get()
    {
        bool raised = value;
        value = false;
        return raised;
    }
}
