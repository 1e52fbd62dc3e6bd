// The game's own missing type: an object that the mouse can click and point at.
public interface IClickable
{
    void Click();
    void Enter();
}
