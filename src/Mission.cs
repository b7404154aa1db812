/// <summary>
/// Holds a mission's text, its value and a count, all set once by the constructor.
/// </summary>
public class Mission 
{
    public string missionText;
    public int missionValue;
    public int count;

    public Mission(string missionText, int missionValue, int count)
    {
        this.missionText = missionText;
        this.missionValue = missionValue;
        this.count = count;
    }
}
