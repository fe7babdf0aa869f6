/// <summary>
/// The computer's strategy: the constants that AI.AIWeightFunc multiplies its board features by.
/// A positive weight is a bonus and a negative one a penalty, except Head, Head_mul and ChainDist,
/// which AI subtracts itself. Field_start and Field_middle weigh each point of the computer's own
/// track while the heads are full and after.
/// </summary>
public class Weights
{
    public float Head_mul = 0.3f;
    public float Head = 1f;
    public float Holes = -0.5f;
    public float Fill = 2f;
    public float Tower = -0.2f;
    public float Onenemybase = 0.5f;
    public float Onenemybase_e = 1f;
    public float NearHome = 0.05f;
    public float Danger_start = -0.3f;
    public float Danger_end = -0.6f;
    public float Danger_add = -1f;
    public float Pair = 1.5f;
    public float ChainDist = 0.02f;
    public float MovInHome = -0.2f;
    public float Pass = 0.3f;
    public float Length = -0.05f;
    public float Home = 0.5f;
    public float Home_middle = 1f;
    public float Home_end = 2f;
    public float Throw = 5f;
    public float Rand = 0.1f;

    public float[] Field_start = new float[24] {
        0f, 0.2f, 0.4f, 0.6f, 0.8f, 1f, 0.8f, 0.6f, 0.4f, 0.3f, 0.2f, 0.1f,
        0.3f, 0.3f, 0.3f, 0.3f, 0.3f, 0.3f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f
    };

    public float[] Field_middle = new float[24] {
        0f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 0.8f, 0.9f, 1f, 1.1f,
        1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.7f, 2f, 2f, 2f, 2f, 2f, 2f
    };
}
