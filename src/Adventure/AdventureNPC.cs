// The game's own missing type: a character of the adventure that the game drives (animatronics, children, NPCs).
public class AdventureNPC : AdventureCharacter
{
}
