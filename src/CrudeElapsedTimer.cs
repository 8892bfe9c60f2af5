/// <summary>
/// Counts whole periods of game time: Advance adds the frame time, TimeOutCount tells how many
/// periods have passed since the last Reset (or since construction).
/// </summary>
public class CrudeElapsedTimer
{
    private readonly float mPeriod;
    private float mElapsed;

    public CrudeElapsedTimer(float seconds)
    {
        mPeriod = seconds;
    }

    /// <summary>Whole periods elapsed; a period of 0 or less is always timed out.</summary>
    public int TimeOutCount
    {
        get
        {
            if (mPeriod <= 0f)
            {
                return int.MaxValue;
            }
            return (int)(mElapsed / mPeriod);
        }
    }

    public void Advance(float dt)
    {
        mElapsed += dt;
    }

    public void Reset()
    {
        mElapsed = 0f;
    }
}
