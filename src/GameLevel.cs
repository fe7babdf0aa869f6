/// <summary>
/// A player level and the experience needed to reach it from the level below. The third value
/// is only kept; nothing reads it.
/// </summary>
public class GameLevel
{
    public int level;
    public int xpLvlUp;
    public int reward;

    public GameLevel(int level, int xpLvlUp, int reward)
    {
        this.level = level;
        this.xpLvlUp = xpLvlUp;
        this.reward = reward;
    }
}
